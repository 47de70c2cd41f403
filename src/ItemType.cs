/*
 * Item kinds numbered from zero; collectible_type names the same enum.
 */
global using collectible_type = ItemType;

public enum ItemType {
	Itm_Empty = 0,
	ITEM_COIN,
	Itm_Sword,
	Itm_Shield,
	Itm_Lantern,
	Itm_Shovel,
	Itm_Bow,
	Itm_Bomb,
	Itm_Key,
	Itm_BossKey,
	Itm_Gem,
	ITEM_COUNT
}
