/*
 * Builds the hero's scene in one pass and hands back the roots that the other builders fill.
 * build() makes an inactive prefabs root for templates, a game object with the item catalogue and
 * tuning components, and an explorer tree with two islands, three rooms, the camera, the hero and
 * the HUD. actions_scene and interactions_scene then place their objects through the public
 * Transform fields. The order matters: the catalogue and the HUD must exist before
 * actions_scene.build, which finds Itm_Bow and Itm_Bomb under game and hangs its watch panel on
 * s.hud.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds what the hero's scene and its prefabs would hold: the "game" object with its items catalogue, the explorer with
/// the hero, the HUD and the camera, and the islands with their rooms.
/// </summary>
public class hero_scene {
	/// <summary>
	/// Filled by build() and read by actions_scene, interactions_scene and host; prefabs parents
	/// every template so they all stay inactive.
	/// </summary>
	public Transform game, explorer, hero, hud, canvas, cam, prefabs;
	public Transform islands, island_one, island_two, room_a, room_b, room_c;

	/// <summary>
	/// With false the child takes on its parent's rotation and scale; local_position is then
	/// measured from the parent, or from the world when parent is null.
	/// </summary>
	public static GameObject make(string name, Transform parent, Vector3 local_position) {
		GameObject g = new GameObject(name);
		if(parent != null)
			g.transform.SetParent(parent, false);
		g.transform.localPosition = local_position;
		return g;
	}

	// A UI rect at (x, y) from its parent's centre, in pixels.
	public static GameObject ui(string name, Transform parent, float x, float y, float w = 60, float h = 30) {
		GameObject g = make(name, parent, new Vector3(x, y, 0));
		RectTransform rt = g.AddComponent<RectTransform>();
		// w and h default to 60 by 30; button passes its size for both, so buttons are square.
		rt.sizeDelta = new Vector2(w, h);
		return g;
	}

	public static Text text(string name, Transform parent, float x, float y) {
		return ui(name, parent, x, y).AddComponent<Text>();
	}

	/// <summary>
	/// Only stores receiver, function_id and data on the canvas_button; what a click does with them
	/// is up to canvas_button. A null receiver is passed by the slot and collectible templates.
	/// </summary>
	public static canvas_button button(string name, Transform parent, float x, float y, Transform receiver, int function_id, int data = 0, float size = 60) {
		GameObject g = ui(name, parent, x, y, size, size);
		g.AddComponent<Image>();
		canvas_button b = g.AddComponent<canvas_button>();
		b.receiver = receiver;
		b.function_id = function_id;
		b.data = data;
		return b;
	}

	/// <summary>
	/// The entry is named after its type, which is how actions_scene later finds Itm_Bow and
	/// Itm_Bomb with s.game.Find; its icon is a fresh Sprite with the same name.
	/// </summary>
	static item add_item(Transform game, ItemType type, _keys key, string dialog, bool hud_inventory, bool itm_collectible, bool npc_collectible, bool rechargeable) {
		item it = make(type.ToString(), game, Vector3.zero).AddComponent<item>();
		it.type = type;
		it.key = key;
		it.description_dialog = dialog;
		it.hud_inventory = hud_inventory;
		it.itm_collectible = itm_collectible;
		it.npc_collectible = npc_collectible;
		it.rechargeable = rechargeable;
		it.icon = new Sprite();
		it.icon.name = type.ToString();
		return it;
	}

	/// <summary>
	/// A 30 by 30 slot template: a button carrying function_id, a 10 by 10 check in its upper right
	/// at (10, 10), and an info strip 20 below holding the value text.
	/// </summary>
	static hud_item slot_prefab(string name, Transform prefabs, int function_id) {
		GameObject g = ui(name, prefabs, 0, 0, 30, 30);
		hud_item hi = g.AddComponent<hud_item>();
		hi.image = button("wpn", g.transform, 0, 0, null, function_id, 0, 30).transform;
		hi.check = ui("check", g.transform, 10, 10, 10, 10).transform;
		hi.info = ui("info", g.transform, 0, -20, 30, 10).transform;
		hi.value = text("value", hi.info, 0, 0);
		return hi;
	}

	/// <summary>
	/// The floor's box is centred at y -0.5 with height 1, so its top is at y 0 and it spans x and
	/// z from -20 to 20 around the island's origin; objects placed at y 0 stand on it.
	/// </summary>
	static room make_room(string name, Transform island, int floor) {
		room r = make(name, island, Vector3.zero).AddComponent<room>();
		r.floor = floor;
		GameObject fl = make("floor", r.transform, new Vector3(0, -0.5f, 0));
		fl.AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);
		fl.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "stone" };
		return r;
	}

	/// <summary>
	/// Steps run in dependency order: the camera exists before the hero takes it as _camera, and
	/// the catalogue and HUD exist before the two builders use them.
	/// </summary>
	public static hero_scene build() {
		hero_scene s = new hero_scene();
		s.prefabs = make("prefabs", null, Vector3.zero).transform;
		// Deactivating the root keeps every template under it inactive in the hierarchy, so their
		// scripts don't run while they only serve as templates.
		s.prefabs.gameObject.SetActive(false);

		// game: the items catalogue, parameters and tuning
		s.game = make("game", null, Vector3.zero).transform;
		// actions_scene later fetches game and game_params from this one object with GetComponent.
		s.game.gameObject.AddComponent<game>();
		s.game.gameObject.AddComponent<game_params>();
		s.game.gameObject.AddComponent<parameters>();
		// The four flags are hud_inventory, itm_collectible, npc_collectible and rechargeable;
		// only the bow and the bomb are rechargeable, the two that actions_scene gives an ammo
		// prefab.
		add_item(s.game, ItemType.ITEM_COIN, _keys.none, "dlg_coin", true, false, true, false);
		add_item(s.game, ItemType.Itm_Gem, _keys.item_gem, "dlg_gem", true, true, false, false);
		add_item(s.game, ItemType.Itm_Key, _keys.none, "dlg_key", true, false, true, false);
		add_item(s.game, ItemType.Itm_BossKey, _keys.boss_key, "dlg_boss_key", true, true, false, false);
		add_item(s.game, ItemType.Itm_Shield, _keys.item_shield, "dlg_shield", true, false, false, false);
		add_item(s.game, ItemType.Itm_Lantern, _keys.item_lantern, "dlg_lantern", true, false, false, false);
		add_item(s.game, ItemType.Itm_Shovel, _keys.item_shovel, "dlg_shovel", true, false, false, false);
		add_item(s.game, ItemType.Itm_Bow, _keys.item_bow, "dlg_bow", true, false, false, true);
		add_item(s.game, ItemType.Itm_Bomb, _keys.item_bomb, "dlg_bomb", true, false, false, true);
		// The shop's items go into the same catalogue under game.
		shop_scene.make_shop_items(s.game);

		// explorer: islands with rooms, the hero, the camera and the HUD
		s.explorer = make("explorer", null, Vector3.zero).transform;
		s.islands = make("islands", s.explorer, Vector3.zero).transform;
		// Each island carries an island_jump naming its own type; island two sits 100 along x from
		// island one.
		island one = make("island_one", s.islands, Vector3.zero).AddComponent<island>();
		one.title = "str_island_one";
		one.type = _island_type.ISLAND_ONE;
		one.gameObject.AddComponent<island_jump>().jump = _island_type.ISLAND_ONE;
		island two = make("island_two", s.islands, new Vector3(100, 0, 0)).AddComponent<island>();
		two.title = "str_island_two";
		two.type = _island_type.ISLAND_TWO;
		two.gameObject.AddComponent<island_jump>().jump = _island_type.ISLAND_TWO;
		s.island_one = one.transform;
		s.island_two = two.transform;
		// room_a and room_b both sit at island one's origin, on floors 1 and 2; room_c is on
		// island two's floor 1.
		s.room_a = make_room("room_a", s.island_one, 1).transform;
		s.room_b = make_room("room_b", s.island_one, 2).transform;
		s.room_c = make_room("room_c", s.island_two, 1).transform;

		s.cam = make("camera", s.explorer, new Vector3(0, 8, -8)).transform;
		s.cam.gameObject.AddComponent<Camera>();
		camera c = s.cam.gameObject.AddComponent<camera>();
		// Two default camera_setup entries.
		c.setups = new camera_setup[] { new camera_setup(), new camera_setup() };

		s.hero = make("hero", s.explorer, Vector3.zero).transform;
		CharacterController cc = s.hero.gameObject.AddComponent<CharacterController>();
		// With the default capsule height of 2, a centre at y 1 puts its bottom on the floor's top
		// at y 0.
		cc.center = new Vector3(0, 1, 0);
		player p = s.hero.gameObject.AddComponent<player>();
		s.hero.gameObject.AddComponent<input>();
		s.hero.gameObject.AddComponent<virtual_joypad>();
		p._camera = c;
		// The dummy sits under explorer, not under the hero, so it doesn't follow the hero's
		// transform.
		p.dummy = make("dummy", s.explorer, Vector3.zero).transform;

		// The HUD is built before the two builders because actions_scene adds its watch panel to
		// s.hud.
		build_hud(s);
		actions_scene.build(s);
		interactions_scene.build(s);

		// The explorer sets up the HUD and the hero on its first update, once every script has started.
		explorer ex = s.explorer.gameObject.AddComponent<explorer>();
		ex.islands = s.islands;
		ex.dialog_text = text("dialog", s.hud, 0, -250);
		return s;
	}

	static void build_hud(hero_scene s) {
		// The HUD sits at half the screen size and spans the whole screen, so its centre is the
		// screen centre and every offset below is measured from it; on a 1280 by 720 screen,
		// btn_debug at (600, 330) lands at (1240, 690).
		s.hud = ui("hud", s.explorer, Screen.width / 2, Screen.height / 2, Screen.width, Screen.height).transform;
		s.hud.gameObject.AddComponent<Canvas>();
		hud h = s.hud.gameObject.AddComponent<hud>();
		h.camera = s.cam;

		// prefabs
		h.prefab_item = slot_prefab("item", s.prefabs, 20).transform;
		h.prefab_weapon = slot_prefab("weapon", s.prefabs, 10).transform;
		GameObject col = ui("collectible", s.prefabs, 0, 0, 30, 30);
		h.prefab_collectible = col.transform;
		hud_collectible hc = col.AddComponent<hud_collectible>();
		hc.image = button("itm", col.transform, 0, 0, null, 0, 0, 30).transform;
		hc.info = ui("info", col.transform, 0, -20, 30, 10).transform;
		hc.value = text("value", hc.info, 0, 0);
		GameObject kt = ui("keytest", s.prefabs, 0, 0, 200, 30);
		keytest k = kt.AddComponent<keytest>();
		k.text = text("text", kt.transform, 0, 0);
		// The keytest buttons send functions 1 and 2 back to the keytest object itself; coltest
		// does the same below.
		button("btn", kt.transform, 120, 0, kt.transform, 1, 0, 28);
		button("btn_add", kt.transform, 150, 0, kt.transform, 2, 0, 28);
		h.prefab_keytest = kt.transform;
		GameObject ct = ui("coltest", s.prefabs, 0, 0, 200, 30);
		coltest co = ct.AddComponent<coltest>();
		co.text = text("text", ct.transform, 0, 0);
		button("btn_add", ct.transform, 120, 0, ct.transform, 1, 0, 28);
		button("btn_sub", ct.transform, 150, 0, ct.transform, 2, 0, 28);
		h.prefab_coltest = ct.transform;
		GameObject jt = ui("jumptest", s.prefabs, 0, 0, 200, 50);
		jt.AddComponent<Image>();
		// The jumptest panel is itself a button for function 40, with no receiver set.
		jt.AddComponent<canvas_button>().function_id = 40;
		jt.AddComponent<jumptest>().text = text("text", jt.transform, 0, 0);
		h.prefab_jumptest = jt.transform;

		// the play view
		h.lifebar = ui("lifebar", s.hud, -500, 300).transform;
		h.coins = ui("coins", s.hud, -45, -45).transform;
		h.coins.gameObject.AddComponent<RawImage>();
		text("text", h.coins, 40, 0);
		h.coins.gameObject.AddComponent<hud_coins>();
		h.keys = ui("keys", s.hud, -45, -120).transform;
		h.tutorial = ui("tutorial", s.hud, 0, 300).transform;
		h.joypad = ui("joypad", s.hud, 0, 0).transform;
		// btn_menu sends function 2 to the explorer; btn_inv in the inventory sends the same.
		h.joypad_btn_menu = button("btn_menu", h.joypad, 560, -300, s.explorer, 2).transform;
		h.joypad_item = ui("item", h.joypad, 480, -300).transform;
		h.joypad_item.gameObject.AddComponent<Image>();
		h.joypad_lever = ui("lever", s.hud, -560, -300).transform;
		// No separate inventory button is made; the menu button serves as both.
		h.btn_inventory = h.joypad_btn_menu;
		h.item_pnl = ui("item_pnl", s.hud, 480, -250).transform;
		text("count", h.item_pnl, 0, 0);
		h.island_name = ui("island_name", s.hud, 0, 200, 300, 60).AddComponent<hud_island_name>();
		h.island_name.title = text("title", h.island_name.transform, 0, 10);
		h.island_name.subtitle = text("subtitle", h.island_name.transform, 0, -20);
		h.hud_map_name = text("map_name", s.hud, -500, 330);
		h.hud_map_floor = text("map_floor", s.hud, -400, 330);

		// the inventory
		h.inventory = ui("inventory", s.hud, 0, 0, 600, 600).transform;
		h.inventory_weapons = ui("weapons", h.inventory, -120, 0).transform;
		h.inventory_items = ui("items", h.inventory, 0, -80).transform;
		// The collectibles panel hangs from the HUD, not from the inventory, so hiding the
		// inventory leaves it shown; that is why it is deactivated on its own below.
		h.inventory_collectibles = ui("collectibles", s.hud, 120, 0).transform;
		h.inventory_map = ui("map", h.inventory, 0, 200).transform;
		h.map_name = text("name", h.inventory_map, 0, 0);
		h.map_floor = text("floor", h.inventory_map, 0, -30);
		h.mesh_map = ui("mesh_map", s.hud, 0, 0).transform;
		// btn_map sends function 1 to the HUD, and the description's close button sends 21.
		h.btn_map = button("btn_map", h.inventory, 250, 250, s.hud, 1).transform;
		h.btn_inv = button("btn_inv", h.inventory, 250, 180, s.explorer, 2).transform;
		h.hud_item_description = ui("item_description", s.hud, 0, -200, 400, 100).transform;
		text("text", ui("description", h.hud_item_description, 0, 0, 300, 80).transform, 0, 0);
		ui("itm", h.hud_item_description, -170, 0).AddComponent<Image>();
		button("close", h.hud_item_description, 180, 30, s.hud, 21, 0, 20);
		// The inventory, the collectibles panel and the item description start hidden.
		h.inventory.gameObject.SetActive(false);
		h.inventory_collectibles.gameObject.SetActive(false);
		h.hud_item_description.gameObject.SetActive(false);

		// the debug panels
		button("btn_debug", s.hud, 600, 330, s.hud, 30, 0, 30);
		h.dbg_mems = ui("dbg_mems", s.hud, 0, 0).transform;
		h.dbg_keys = ui("dbg_keys", s.hud, -400, -80).transform;
		h.dbg_collectibles = ui("dbg_collectibles", s.hud, -100, 250).transform;
		h.dbg_jumps = ui("dbg_jumps", s.hud, 250, 250).transform;
		h.dbg_save = button("dbg_save", s.hud, 500, 330, s.hud, 3, 0, 30).transform;

		// platform objects: platform_specific keeps only the one marked android
		GameObject android = ui("android_only", s.hud, 400, -330, 200, 30);
		// One marker is flagged android and the other pc.
		android.AddComponent<platform_specific>().android = true;
		text("text", android.transform, 0, 0).text = "android build";
		GameObject pc = ui("pc_only", s.hud, 400, -300, 200, 30);
		pc.AddComponent<platform_specific>().pc = true;
		text("text", pc.transform, 0, 0).text = "pc build";
	}
}
