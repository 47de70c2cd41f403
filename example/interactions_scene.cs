/*
 * Places the hero's interactive objects in the three rooms and links them. Helpers build turned
 * boxes, doors and stairs whose trigger sits beside a solid leaf or wall, objects typed by
 * object_info, and pickups. build then pairs door_a with door_b and stair_a with stair_b, sends
 * every other room_b door to door_a, and points island_door and stair_c at the other island. The
 * items form a chain: the old man trades the room's gem for the boss key, and the boss door, once
 * opened, releases the key the sealed gate needs.
 */
using UnityEngine;

/// <summary>
/// The hero's interactions in the scene, west of the start (x from -4 to -18), each on its own row:
/// room_a: sealed gate (z 16), chest (12), old man (8), block (4), pot (0), sign (-4), guard (-8), coin, gem and stair (-12),
/// door to room_b (-16). room_b: doors at x -8 facing east: walk-through (0), click (4), key (8), boss key (12),
/// stair (-4), to the other island (-8). room_c: stair back to island one (0), platform (4), falling ground (-4).
/// </summary>
public static class interactions_scene {
	/// <summary>
	/// turn is in degrees about y; centre and size are in the turned frame, so with 90 a local z
	/// offset becomes a world x offset and the object faces east.
	/// </summary>
	static GameObject box(string name, Transform parent, Vector3 p, Vector3 centre, Vector3 size, bool trigger, float turn = 0f) {
		GameObject g = hero_scene.make(name, parent, p);
		g.transform.localRotation = Quaternion.Euler(0, turn, 0);
		BoxCollider b = g.AddComponent<BoxCollider>();
		b.center = centre;
		b.size = size;
		b.isTrigger = trigger;
		return g;
	}

	// A door facing east (+x) at x -8: its trigger is behind the closed leaf, or in front of it for a click door.
	static door make_door(string name, Transform room, float z, bool leaf, bool click) {
		// Turned 90, local z becomes x: a walk-through trigger spans x -8.7 to -8.1, west of a
		// leaf from -8 to -7.8; a click trigger spans -8.1 to -7.3, east of a leaf from -8.2 to
		// -8.
		door d = box(name, room, new Vector3(-8, 0, z), new Vector3(0, 1, click ? 0.3f : -0.4f), new Vector3(1.4f, 2, click ? 0.8f : 0.6f), true, 90).AddComponent<door>();
		d.need_click = click;
		// Only doors built with a leaf get a closed_model; door_a, door_b and island_door have
		// none.
		if(leaf)
			d.closed_model = box("leaf", d.transform, Vector3.zero, new Vector3(0, 1, click ? -0.1f : 0.1f), new Vector3(1.4f, 2, 0.2f), false).transform;
		return d;
	}

	// A stair facing east, its trigger in front of a wall.
	static stair make_stair(string name, Transform room, Vector3 p) {
		// The trigger spans local z -0.1 to 0.7, just east of the wall from -0.2 to 0.
		stair s = box(name, room, p, new Vector3(0, 1, 0.3f), new Vector3(3, 2, 0.8f), true, 90).AddComponent<stair>();
		box("wall", s.transform, Vector3.zero, new Vector3(0, 1, -0.1f), new Vector3(3, 2, 0.2f), false);
		return s;
	}

	static dungeon_object make_object(string name, Transform room, Vector3 p, object_info.ObjectType type) {
		GameObject g = hero_scene.make(name, room, p);
		// The object_info carrying the type goes on first; the dungeon_object is returned for the
		// caller to set up.
		g.AddComponent<object_info>().type = type;
		return g.AddComponent<dungeon_object>();
	}

	/// <summary>
	/// A 0.3 radius trigger; special marks the gem but not the coin.
	/// </summary>
	static item pickup(string name, Transform room, Vector3 p, ItemType type, _keys key, bool special, string dialog) {
		GameObject g = hero_scene.make(name, room, p);
		SphereCollider c = g.AddComponent<SphereCollider>();
		c.radius = 0.3f;
		c.isTrigger = true;
		item it = g.AddComponent<item>();
		it.type = type;
		it.key = key;
		it.special = special;
		it.description_dialog = dialog;
		return it;
	}

	public static void build(hero_scene s) {
		Transform a = s.room_a, b = s.room_b, c = s.room_c;

		// room_a
		dungeon_object gate = make_object("sealed_gate", a, new Vector3(-6, 0, 16), object_info.ObjectType.interactive);
		box("body", gate.transform, Vector3.zero, new Vector3(0, 1, 0), new Vector3(0.6f, 2, 0.6f), false);
		// The door_open key is released when the boss door opens.
		gate.need_key = _keys.door_open;
		gate.on_interact_fail_dialog = "dlg_gate_fail";

		chest ch = box("chest", a, new Vector3(-6, 0, 12), new Vector3(0, 0.5f, 0), Vector3.one, false, 90).AddComponent<chest>();
		ch.lid = hero_scene.make("lid", ch.transform, new Vector3(0, 1, 0)).transform;
		// The chest holds Itm_Key; key_door and boss_door both set need_key.
		ch.content = ItemType.Itm_Key;

		npc man = box("old_man", a, new Vector3(-6, 0, 8), new Vector3(0, 1, 0), new Vector3(0.8f, 2, 0.8f), false, 90).AddComponent<npc>();
		man.dialog = "dlg_old_man";
		man.dialog_question = "dlg_old_man_question";
		man.dialog_yesitem = "dlg_old_man_yesitem";
		man.dialog_given = "dlg_old_man_given";
		man.dialog_noitem = "dlg_old_man_noitem";
		// The gem is the pickup placed further down in this room; the boss key given back is what
		// boss_door asks for.
		man.wanted_item = ItemType.Itm_Gem;
		man.gift_item = ItemType.Itm_BossKey;

		// The collider is centred on the object at y 0.5, so the unit block rests on the floor.
		box("block", a, new Vector3(-7, 0.5f, 4), Vector3.zero, Vector3.one, false).AddComponent<moveable_block>();

		GameObject pot = hero_scene.make("pot", a, new Vector3(-6, 0, 0));
		SphereCollider pc = pot.AddComponent<SphereCollider>();
		pc.center = new Vector3(0, 0.4f, 0);
		pc.radius = 0.4f;
		pot.AddComponent<carryable>();
		// The pot's sphere is solid, not a trigger.
		pot.AddComponent<carryable_info>().launchable = true;

		box("sign", a, new Vector3(-6, 0, -4), new Vector3(0, 0.75f, 0), new Vector3(0.3f, 1.5f, 1), false).AddComponent<info>().dialog = "dlg_sign";

		GameObject gd = hero_scene.make("guard", a, new Vector3(-10, 0, -8));
		gd.transform.localRotation = Quaternion.Euler(0, 90, 0);
		SphereCollider gt = gd.AddComponent<SphereCollider>();
		gt.center = new Vector3(0, 1, 0);
		// A 2.5 radius trigger around the guard gives the trigger_dialog reach; the body box is
		// what blocks movement.
		gt.radius = 2.5f;
		gt.isTrigger = true;
		box("body", gd.transform, Vector3.zero, new Vector3(0, 1, 0), new Vector3(0.8f, 2, 0.8f), false);
		npc guard = gd.AddComponent<npc>();
		guard.dialog = "dlg_guard";
		guard.trigger_dialog = "dlg_guard";

		pickup("coin", a, new Vector3(-5, 0.5f, -12), ItemType.ITEM_COIN, _keys.none, false, "dlg_coin");
		pickup("gem", a, new Vector3(-7, 0.5f, -12), ItemType.Itm_Gem, _keys.item_gem, true, "dlg_gem");
		stair sa = make_stair("stair_a", a, new Vector3(-12, 0, -12));
		door da = make_door("door_a", a, -16, false, false);

		// room_b
		door db = make_door("door_b", b, 0, false, false);
		// Only door_a and door_b point at each other; the click, key and boss doors below lead to
		// door_a, but nothing leads back to them.
		da.linked_door = db.transform;
		db.linked_door = da.transform;
		make_door("click_door", b, 4, true, true).linked_door = da.transform;
		door dk = make_door("key_door", b, 8, true, false);
		dk.need_key = true;
		dk.memorize = true;
		dk.on_closed_dialog = "dlg_locked";
		dk.linked_door = da.transform;
		door dboss = make_door("boss_door", b, 12, true, false);
		dboss.need_key = true;
		dboss.need_boss_key = _keys.boss_key;
		dboss.release_key_on_opening = _keys.door_open;
		dboss.memorize = true;
		dboss.on_closed_dialog = "dlg_boss_locked";
		dboss.linked_door = da.transform;
		stair sb = make_stair("stair_b", b, new Vector3(-8, 0, -4));
		sa.linked_stair = sb.transform;
		sb.linked_stair = sa.transform;
		// island_door has no linked door; it leads out to island two instead.
		make_door("island_door", b, -8, false, false).external_link = object_info.ExternalType.island_two;

		// room_c
		stair sc = make_stair("stair_c", c, new Vector3(-6, 0, 0));
		// stair_c has no linked stair; it leads out to island one.
		sc.real_stair = false;
		sc.must_look = true;
		sc.external_link = object_info.ExternalType.island_one;

		dungeon_object pf = make_object("platform", c, new Vector3(-6, 0, 4), object_info.ObjectType.platform);
		// The trigger box spans y 0 to 1 above the slab, whose top is at y 0 (centre -0.1, height
		// 0.2).
		BoxCollider pt = pf.gameObject.AddComponent<BoxCollider>();
		pt.center = new Vector3(0, 0.5f, 0);
		pt.size = new Vector3(2, 1, 2);
		pt.isTrigger = true;
		box("slab", pf.transform, Vector3.zero, new Vector3(0, -0.1f, 0), new Vector3(2, 0.2f, 2), false);
		// The two points are 6 apart along z, from the platform's start at z 4 to z 10.
		pf.points = new path_point[] {
			hero_scene.make("point_0", c, new Vector3(-6, 0, 4)).AddComponent<path_point>(),
			hero_scene.make("point_1", c, new Vector3(-6, 0, 10)).AddComponent<path_point>() };
		pf.speed = 1f;
		// Both ends get the same pause of 2.
		pf.points[0].pause = pf.points[1].pause = 2f;

		dungeon_object fg = make_object("falling_ground", c, new Vector3(-6, 0, -4), object_info.ObjectType.falling_ground);
		// Same layout as the platform: a 2 by 1 by 2 trigger over a solid tile, with no path
		// points.
		BoxCollider ft = fg.gameObject.AddComponent<BoxCollider>();
		ft.center = new Vector3(0, 0.5f, 0);
		ft.size = new Vector3(2, 1, 2);
		ft.isTrigger = true;
		box("tile", fg.transform, Vector3.zero, new Vector3(0, -0.1f, 0), new Vector3(2, 0.2f, 2), false);
	}
}
