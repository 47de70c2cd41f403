/// <summary>
/// Key values: none as zero, then nine names ending at door_open.
/// </summary>
public enum _keys {
	none = 0,
	item_sword,
	item_shield,
	item_lantern,
	item_shovel,
	item_bow,
	item_bomb,
	item_gem,
	boss_key,
	door_open
}
