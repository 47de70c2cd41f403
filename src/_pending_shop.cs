// Placeholder declarations so src/ compiles until the shop parts (issue 4) are written: delete each one when its real file lands.
using UnityEngine;

public class actor : MonoBehaviour {
	public void set_dress(bool b) { throw new System.NotImplementedException(); }
	public void set_shield(int id) { throw new System.NotImplementedException(); }
	public void set_weapon(int id) { throw new System.NotImplementedException(); }
	public void set_shop(bool b) { throw new System.NotImplementedException(); }
	public void wear_shield() { throw new System.NotImplementedException(); }
	public void wear_weapon() { throw new System.NotImplementedException(); }
	public void wear_lamp() { throw new System.NotImplementedException(); }
	public void wear_nothing() { throw new System.NotImplementedException(); }
	public void wear_shovel() { throw new System.NotImplementedException(); }
	public void play_anim(string a) { throw new System.NotImplementedException(); }
	public void set_init_anim(string a) { throw new System.NotImplementedException(); }
}
public class actor_character : MonoBehaviour { public Transform naked; public Transform[] skins; public shop_item_descriptor shop_item; }
public class actor_shop_items : MonoBehaviour { public Transform[] characters, armours, shields, weapons; }
public class actor_weapon : MonoBehaviour { public bool has_magnet, never_loose; public int damage; public shop_item_descriptor shop_item; }
public class actor_shield : MonoBehaviour { public bool has_magnet, never_loose; public float duration_time; public shop_item_descriptor shop_item; }
public class actor_armour : MonoBehaviour { public bool has_magnet; public shop_item_descriptor shop_item; }
public class gray_id : MonoBehaviour { public int _id; }
[System.Serializable]
public class shop_item_descriptor {
	public string sku, title, short_description, long_description, price, discount_amount;
	public int sku_id, background, icon;
	public float coins_price, completion_percentage, collectible_price, daily_price;
	public int completion_done, completion_tobedone;
	public bool bought, bought_update, buy_short, consumable, discounted, completion, skippable, prize, deployed, title_only;
}
