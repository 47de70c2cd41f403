using UnityEngine;

/// <summary>
/// A weapon sold in the shop: its powers and its card.
/// </summary>
public class actor_weapon : MonoBehaviour {
	public bool has_magnet;
	public bool never_loose;
	public int damage = 1;
	public shop_item_descriptor shop_item;
}
