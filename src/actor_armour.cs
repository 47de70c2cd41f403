using UnityEngine;

/// <summary>
/// An armour sold in the shop: its power and its card.
/// </summary>
public class actor_armour : MonoBehaviour {
	public bool has_magnet;
	public shop_item_descriptor shop_item;
}
