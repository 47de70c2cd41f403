using UnityEngine;

/// <summary>
/// A shield sold in the shop: its powers, how long it blocks, and its card.
/// </summary>
public class actor_shield : MonoBehaviour {
	public bool has_magnet;
	public bool never_loose;
	public float duration_time = 1f;
	public shop_item_descriptor shop_item;
}
