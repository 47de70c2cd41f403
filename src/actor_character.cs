using UnityEngine;

/// <summary>
/// A character sold in the shop: its naked model, one skin per armour, and its card.
/// </summary>
public class actor_character : MonoBehaviour {
	public Transform naked;
	public Transform[] skins;
	public shop_item_descriptor shop_item;
}
