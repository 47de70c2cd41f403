/// <summary>
/// What a shop card shows and sells: sku, texts, prices, ownership and the progress of a task.
/// </summary>
[System.Serializable]
public class shop_item_descriptor {
	public string sku;
	public int sku_id;
	public string title;
	public string short_description;
	public string long_description;
	public float coins_price;
	public string price = "";
	public float collectible_price;
	public float daily_price;
	public bool bought;
	public bool bought_update;
	public bool buy_short;
	public bool consumable;
	public bool discounted;
	public string discount_amount;
	public bool completion;
	public float completion_percentage;
	public int completion_done;
	public int completion_tobedone;
	public bool skippable;
	public bool prize;
	public bool deployed;
	public bool title_only;
	public int background;
	public int icon;
}
