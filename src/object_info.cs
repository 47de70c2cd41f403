using UnityEngine;

public class object_info : MonoBehaviour {

	public enum ObjectType { none, platform, falling_ground, interactive }

	// Values follow _island_type: island_one = (int)_island_type.ISLAND_ONE.
	public enum ExternalType { none = 0, island_one, island_two }

	public ObjectType type = ObjectType.none;
	// A platform that crushes the hero standing under it.
	public bool hit_player_bottom_platform = false;
}
