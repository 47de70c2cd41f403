using UnityEngine;

/// <summary>
/// What the shop sells, page by page: characters, armours, shields and weapons.
/// </summary>
public class actor_shop_items : MonoBehaviour {
	public Transform[] characters;
	public Transform[] armours;
	public Transform[] shields;
	public Transform[] weapons;
}
