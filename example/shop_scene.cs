/*
 * Builds a shop scene in code using hero_scene's make, ui, text and button helpers. build makes
 * the root with its shop, input and audio components, the camera, stand, item row, inactive
 * prefabs and canvas. make_shop_items fills a given game object with goods, each with a card from
 * card. Every character gets one naked model and one skin per armour from model. Neither public
 * method calls the other, so goods and shop are built separately.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds what the shop's scene and prefabs would hold: the shop with its character stand, item row, canvas (page
/// buttons, legend, mini shop, coins, a task card) and camera, the card, env, shadow and gray-marker prefabs; and the
/// goods on the "game" object (parameters' actor_shop_items), whose character skins are also the hero's models.
/// </summary>
public static class shop_scene {
	/// <summary>
	/// model adds each of these to every animator as a looping state with length argument 1.
	/// </summary>
	static readonly string[] loops = { "Idle", "IdleLamp", "IdleCarry", "Push_Idle", "Falling", "Shield", "Bow", "shop_armour", "shop_naked" };
	/// <summary>
	/// These are added as one-shot states: Die with length 1, the rest with 0.5.
	/// </summary>
	static readonly string[] once = { "Sword1", "Sword2", "Shovel", "Launch", "Collect", "Die", "Punch", "Push", "shop_shield", "shop_sword" };

	/// <summary>
	/// The sku is "id_" plus the number, so 3 gives "id_3". Only number 0 starts bought, so each
	/// page's first item is owned from the start.
	/// </summary>
	static shop_item_descriptor card(int sku, string title, string text, float coins) {
		shop_item_descriptor d = new shop_item_descriptor();
		d.sku = "id_" + sku;
		d.title = title;
		d.short_description = text;
		d.coins_price = coins;
		d.bought = sku == 0;
		return d;
	}

	/// <summary>
	/// Each part gets its own new Standard material, named the same as the part.
	/// </summary>
	static GameObject thing(string name, Transform parent, Vector3 p) {
		GameObject g = hero_scene.make(name, parent, p);
		g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = name };
		return g;
	}

	// A character model: body, dress, ground shadow, the bone things are carried on, the held parts and an animator.
	static Transform model(string name, Transform parent, int shields, int weapons, bool naked) {
		GameObject g = hero_scene.make(name, parent, Vector3.zero);
		g.AddComponent<actor>();
		Animator a = g.AddComponent<Animator>();
		// Idle is also the state actor.Update watches to replay its resting animation.
		a.defaultState = "Idle";
		foreach(string s in loops)
			a.AddState(s, 1f, true);
		foreach(string s in once)
			a.AddState(s, s == "Die" ? 1f : 0.5f, false);
		hero_scene.make("body", g.transform, Vector3.zero).AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = name };
		thing("dress", g.transform, Vector3.zero);
		thing("shadow", g.transform, Vector3.zero);
		hero_scene.make("Bip001", g.transform, new Vector3(0, 1.2f, 0.3f));
		Transform sh = hero_scene.make("shields", g.transform, new Vector3(-0.3f, 0.8f, 0)).transform;
		// Shields and weapons each get one hidden child per item, numbered from 0, because
		// actor.pick shows child i for id i.
		for(int i = 0; i < shields; i++)
			thing("shield_" + i, sh, Vector3.zero).SetActive(false);
		Transform wp = hero_scene.make("weapons", g.transform, new Vector3(0.3f, 0.8f, 0)).transform;
		for(int i = 0; i < weapons; i++)
			thing("weapon_" + i, wp, Vector3.zero).SetActive(false);
		thing("lamp", g.transform, new Vector3(0.3f, 0.8f, 0)).SetActive(false);
		thing("shovel", g.transform, new Vector3(0.3f, 0.8f, 0)).SetActive(false);
		// Only naked models get Wings.
		if(naked)
			hero_scene.make("Wings", g.transform, new Vector3(0, 1f, -0.2f)).AddComponent<SkinnedMeshRenderer>();
		return g.transform;
	}

	// The goods, page by page; sku 0 of each page is the starting gear.
	public static void make_shop_items(Transform game) {
		// The goods hang under an inactive object, so none of them shows.
		Transform goods = hero_scene.make("shop_items", game, Vector3.zero).transform;
		goods.gameObject.SetActive(false);
		// An actor_shop_items already on game is reused; otherwise one is added.
		actor_shop_items si = game.GetComponent<actor_shop_items>() ?? game.gameObject.AddComponent<actor_shop_items>();

		string[] armours = { "Tunic", "Chain mail", "Wing mail" };
		// Prices line up with the names by index; the same holds for the shield and weapon prices.
		float[] armour_prices = { 0, 3, 9 };
		si.armours = new Transform[armours.Length];
		for(int i = 0; i < armours.Length; i++) {
			actor_armour a = thing("armour_" + i, goods, Vector3.zero).AddComponent<actor_armour>();
			// Only the third armour has a magnet.
			a.has_magnet = i == 2;
			a.shop_item = card(i, armours[i], "armour", armour_prices[i]);
			si.armours[i] = a.transform;
		}

		string[] shields = { "Wooden shield", "Iron shield", "Magic shield" };
		float[] shield_prices = { 0, 4, 10 };
		si.shields = new Transform[shields.Length];
		for(int i = 0; i < shields.Length; i++) {
			actor_shield s = thing("shield_" + i, goods, Vector3.zero).AddComponent<actor_shield>();
			// Every shield but the first is never lost. duration_time runs 1, 3, 5 for i = 0, 1,
			// 2.
			s.never_loose = i > 0;
			s.has_magnet = i == 2;
			s.duration_time = 1 + i * 2;
			// Sku numbers: 0 for the first shield, then 2 + i, giving id_0, id_3, id_4. Armours
			// use id_0..id_2, weapons id_0, id_5, id_6, and characters id_0, id_7.
			s.shop_item = card(i == 0 ? 0 : 2 + i, shields[i], "shield", shield_prices[i]);
			si.shields[i] = s.transform;
		}

		string[] weapons = { "Short sword", "Long sword", "Fire sword" };
		float[] weapon_prices = { 0, 5, 12 };
		si.weapons = new Transform[weapons.Length];
		for(int i = 0; i < weapons.Length; i++) {
			actor_weapon w = thing("weapon_" + i, goods, Vector3.zero).AddComponent<actor_weapon>();
			w.never_loose = i > 0;
			w.has_magnet = i == 2;
			// Damage doubles per step: 1, 2, 4.
			w.damage = 1 << i;
			w.shop_item = card(i == 0 ? 0 : 4 + i, weapons[i], "weapon", weapon_prices[i]);
			si.weapons[i] = w.transform;
		}

		string[] characters = { "Hero", "Nomad" };
		si.characters = new Transform[characters.Length];
		for(int i = 0; i < characters.Length; i++) {
			actor_character c = hero_scene.make("character_" + i, goods, Vector3.zero).AddComponent<actor_character>();
			// Each model gets as many shield and weapon children as those pages have items, so a
			// page index can be passed straight to set_shield or set_weapon.
			c.naked = model("naked_" + i, c.transform, shields.Length, weapons.Length, true);
			c.skins = new Transform[armours.Length];
			for(int k = 0; k < armours.Length; k++)
				c.skins[k] = model("skin_" + i + "_" + k, c.transform, shields.Length, weapons.Length, false);
			// Price i * 8: the first character is free, the second costs 8.
			c.shop_item = card(i == 0 ? 0 : 6 + i, characters[i], "character", i * 8);
			si.characters[i] = c.transform;
		}
	}

	// The card prefab: every child shop_item.init looks up; buttons come before the card itself (priority 0 over 1).
	static Transform card_prefab(Transform prefabs) {
		GameObject g = hero_scene.ui("shop_item", prefabs, 0, 0, 400, 140);
		g.AddComponent<Image>();
		shop_item it = g.AddComponent<shop_item>();
		// Fourteen placeholder sprites, icon_0 to icon_13.
		it.icons = new Sprite[14];
		for(int i = 0; i < it.icons.Length; i++)
			it.icons[i] = new Sprite { name = "icon_" + i };
		it.backs = new Sprite[] { new Sprite { name = "back" } };
		// A click on the card body is queued with the card too, because canvas_button's
		// GetComponentInParent also finds a shop_item on its own object.
		g.AddComponent<canvas_button>().priority = 1;
		Transform t = g.transform;
		hero_scene.text("title", t, -40, 45);
		hero_scene.text("title_big", t, 0, 0);
		hero_scene.text("short_description", t, -40, 15);
		hero_scene.text("long_description", t, -40, -15);
		hero_scene.ui("icon", t, -150, 0, 80, 80).AddComponent<Image>();
		hero_scene.ui("halo_icn", t, -150, 0, 90, 90).AddComponent<Image>();
		hero_scene.ui("halo_title", t, -40, 45).AddComponent<Image>();
		hero_scene.text("price", t, 140, 45);
		hero_scene.text("coins_price", t, 140, 45);
		hero_scene.text("coll_price", t, 140, 45);
		hero_scene.text("daily_price", t, 140, 45);
		// Function ids by index: buy and buy_short 101, set_short 102, get and get_short 100, skip
		// and skip_short 103.
		int[] fn = { 101, 101, 102, 100, 100, 103, 103 };
		string[] names = { "buy", "buy_short", "set_short", "get", "get_short", "skip", "skip_short" };
		for(int i = 0; i < names.Length; i++)
			hero_scene.button(names[i], t, 140, names[i].Contains("short") ? -40 : -75, null, fn[i], 0, 40);
		// info uses function id 10000, the same id as the canvas's btn_legenda.
		hero_scene.button("info", t, 180, 55, null, 10000, 0, 20);
		Transform completion = hero_scene.ui("completion", t, -40, 15, 200, 20).transform;
		hero_scene.ui("timer", completion, 0, 0, 200, 10).AddComponent<Image>();
		hero_scene.text("txt", completion, 0, 0);
		Transform discount = hero_scene.ui("discount", t, 150, 80).transform;
		hero_scene.text("txt", discount, 0, 0);
		// The discount's timer text sits one level deeper, under discount/timer.
		hero_scene.text("txt", hero_scene.ui("timer", discount, 0, -20).transform, 0, 0);
		Transform armour = hero_scene.ui("armour_info", t, -40, -45, 200, 30).transform;
		hero_scene.ui("magnet", armour, -60, 0, 30, 30).AddComponent<Image>();
		// Both info blocks share one layout. The weapon block holds a "power" text and the shield
		// block a "duration" text.
		foreach(string n in new string[] { "weapon_info", "shield_info" }) {
			Transform info = hero_scene.ui(n, t, -40, -45, 200, 30).transform;
			hero_scene.ui("magnet", info, -60, 0, 30, 30).AddComponent<Image>();
			hero_scene.ui("neverloose", info, -20, 0, 30, 30).AddComponent<Image>();
			hero_scene.text("text", hero_scene.ui(n == "weapon_info" ? "power" : "duration", info, 40, 0).transform, 0, 0);
		}
		// owl_info and char_info are made with no children.
		hero_scene.ui("owl_info", t, -40, -45, 200, 30);
		hero_scene.ui("char_info", t, -40, -45, 200, 30);
		return t;
	}

	static void mini_shop(Transform canvas, Transform shop) {
		GameObject g = hero_scene.ui("shop_mini", canvas, -400, 330, 200, 60);
		short_shop_item m = g.AddComponent<short_shop_item>();
		// The panel's own buttons report to the panel, not to the shop root.
		m.receiver = shop;
		m.alert = true;
		hero_scene.text("title", g.transform, 20, 0).text = "Charges";
		Transform icon = hero_scene.button("icon", g.transform, -70, 0, g.transform, 0, 0, 50).transform;
		hero_scene.ui("dot", icon, 20, 20, 10, 10).AddComponent<Image>();
		Transform buttons = hero_scene.ui("buttons", g.transform, 0, -60, 200, 120).transform;
		string[] abc = { "a", "b", "c" };
		for(int i = 0; i < 3; i++) {
			// Buttons a, b and c sit at 40, 0 and -40, with function ids 200 to 202 and data 0 to
			// 2. Each sits beside its price of 2, 5 or 10.
			hero_scene.button("buy_short_" + abc[i], buttons, -40, 40 - i * 40, g.transform, 200 + i, i, 36);
			hero_scene.text("coins_price_" + abc[i], buttons, 40, 40 - i * 40).text = (new int[] { 2, 5, 10 })[i].ToString();
		}
	}

	// The shop screen under one root: the stand "_man_", the row "items" (scale 0.5: a slot is 0.2 wide), the canvas at
	// the screen's centre, and the camera at (0, 0.5, -2.5) looking along +z. On screen the chosen slot rests at x 640,
	// slots are 80 px apart; the row is dragged at y 50 and its owned markers are tapped at y 98.
	public static Transform build() {
		Transform root = hero_scene.make("shop", null, Vector3.zero).transform;
		Transform prefabs = hero_scene.make("prefabs", root, Vector3.zero).transform;
		// The templates never show. The task card copied from one at the end is active, because
		// its new parent is.
		prefabs.gameObject.SetActive(false);
		shop s = root.gameObject.AddComponent<shop>();
		root.gameObject.AddComponent<input>();
		root.gameObject.AddComponent<AudioSource>();
		s.jafar = new AudioClip { name = "welcome" };
		// Index 0 is "none"; armour, shields and weapons follow at 1 to 3.
		s.icons = new Sprite[] { new Sprite { name = "none" }, new Sprite { name = "armour" }, new Sprite { name = "shields" }, new Sprite { name = "weapons" } };

		GameObject cam = hero_scene.make("shop_camera", root, new Vector3(0, 0.5f, -2.5f));
		s.camera = cam.AddComponent<Camera>();
		cam.SetActive(false);

		hero_scene.make("_man_", root, Vector3.zero);
		Transform items = hero_scene.make("items", root, new Vector3(0.2f, -0.15f, -1)).transform;
		items.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		BoxCollider row = items.gameObject.AddComponent<BoxCollider>();
		// At the row's 0.5 scale this box covers 1 by 0.3 by 0.2 in world units.
		row.size = new Vector3(2, 0.6f, 0.4f);
		// Local x -0.4 at scale 0.5, plus the row's x of 0.2, puts the marker at world x 0, on the
		// camera's axis.
		thing("selected", items, new Vector3(-0.4f, 0, -0.1f));

		s.prefab_shop_env = thing("shop_env", prefabs, new Vector3(0, 0, 1)).transform;
		s.item_shadow_prefab = thing("item_shadow", prefabs, Vector3.zero).transform;
		GameObject gray = thing("item_current_gray", prefabs, Vector3.zero);
		// Each gray marker copy gets a sphere collider of radius 0.1 and a gray_id.
		gray.AddComponent<SphereCollider>().radius = 0.1f;
		gray.AddComponent<gray_id>();
		s.item_current_gray_prefab = gray.transform;
		s.prefab_shop_item = card_prefab(prefabs);

		// The canvas rect is sized from Screen at build time.
		Transform canvas = hero_scene.ui("canvas", root, Screen.width / 2, Screen.height / 2, Screen.width, Screen.height).transform;
		canvas.gameObject.AddComponent<Canvas>();
		// The empty fourth entry makes no button but still counts in the spacing. Characters land
		// at 200 - 4 * 80 = -120, with function id 5; the other pages get ids 1 to 3.
		string[] pages = { "btn_armour", "btn_shields", "btn_weapons", "", "btn_characters" };
		for(int i = 0; i < pages.Length; i++)
			if(pages[i].Length > 0)
				hero_scene.button(pages[i], canvas, -590, 200 - i * 80, root, i + 1);
		hero_scene.button("btn_legenda", canvas, -590, -240, root, 10000);
		// btn_ar sends function id 99 to the root.
		hero_scene.button("btn_ar", canvas, 590, -310, root, 99);
		GameObject legenda = hero_scene.ui("legenda", canvas, 0, 0, 500, 200);
		hero_scene.text("text", legenda.transform, 0, 0).text = "magnet: pulls coins in / never-lose: kept when hit / power: damage / duration: seconds";
		mini_shop(canvas, root);
		GameObject coins = hero_scene.ui("coins", canvas, 560, 320);
		coins.AddComponent<RawImage>();
		hero_scene.text("text", coins.transform, 40, 0);
		coins.AddComponent<hud_coins>();

		// a task card that unfolds to its long text and can be skipped
		Transform task = Object.Instantiate(s.prefab_shop_item, canvas);
		task.name = "task";
		// The copy is offset 420 to the right of the canvas anchor.
		task.GetComponent<RectTransform>().anchoredPosition = new Vector2(420, 0);
		shop_item ti = task.GetComponent<shop_item>();
		ti.receiver = root;
		// completion_percentage is set by hand to match 2 of 5 done; it is not computed from those
		// counts.
		ti.descriptor = new shop_item_descriptor { title = "Gem hunt", short_description = "Find 5 gems", long_description = "Find five gems on the islands, or skip the hunt for coins.",
			sku_id = 100, coins_price = 2, completion = true, completion_done = 2, completion_tobedone = 5, completion_percentage = 0.4f, skippable = true };

		hero_scene.make("ar_canvas", root, Vector3.zero).AddComponent<RectTransform>();
		return root;
	}
}
