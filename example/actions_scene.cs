using UnityEngine;

/// <summary>
/// Builds what the hero's actions need: the hero's sword and hand points, the animator events of its models, the
/// effects, sounds and ammo, and in room_a (x from 4 to 18) four lanes: z 0 grass, slow and ice ground (walk on to the
/// edge at x 20); z 4 a gate opened by a lever, a brush and an enemy; z -4 a brazier, a shovel zone and a brush for
/// bombs; z -8 a turret firing along the lane; z 8 a hit zone and a pit.
/// </summary>
public static class actions_scene {
	static readonly string[] anims = { "Idle", "IdleLamp", "IdleCarry", "Push", "Push_Idle", "Falling", "Sword1", "Sword2",
		"Shield", "Bow", "Shovel", "Launch", "Collect", "Die", "Punch" };

	static AudioClip clip(string name) {
		return new AudioClip { name = name };
	}

	static GameObject thing(string name, Transform parent, Vector3 p, string material) {
		GameObject g = hero_scene.make(name, parent, p);
		g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = material };
		return g;
	}

	static GameObject block(string name, Transform parent, Vector3 p, Vector3 size, bool trigger, string material) {
		GameObject g = thing(name, parent, p, material);
		BoxCollider b = g.AddComponent<BoxCollider>();
		b.size = size;
		b.isTrigger = trigger;
		return g;
	}

	static SphereCollider ball(GameObject g, float y, float r, bool trigger) {
		SphereCollider c = g.AddComponent<SphereCollider>();
		c.center = new Vector3(0, y, 0);
		c.radius = r;
		c.isTrigger = trigger;
		return c;
	}

	static zone make_zone(string name, Transform room, Vector3 p, ZoneType type, float weight) {
		zone z = block(name, room, p, new Vector3(2, 1, 2), true, name).AddComponent<zone>();
		z.type = type;
		z.weight = weight;
		return z;
	}

	static chasing_enemy enemy(string name, Transform room, Vector3 p, int health, float speed, float range) {
		GameObject g = thing(name, room, p, name);
		ball(g, 0.6f, 0.6f, true);
		chasing_enemy e = g.AddComponent<chasing_enemy>();
		e.health = health;
		e.speed = speed;
		e.range = range;
		return e;
	}

	static anim_extra_state_machine events(Animator a, string state) {
		anim_extra_state_machine m = ScriptableObject.CreateInstance<anim_extra_state_machine>();
		a.AddBehaviour(state, m);
		return m;
	}

	// The events the controller asset would give each state of a hero model.
	static void animator_events(Animator a) {
		foreach(string s in new string[] { "Idle", "IdleLamp", "IdleCarry" })
			events(a, s).steps = new float[] { 0.25f, 0.75f };
		foreach(string s in new string[] { "Sword1", "Sword2" }) {
			anim_extra_state_machine m = events(a, s);
			m.hit_on = 0.2f;
			m.hit_off = 0.6f;
			m.break_on = 0.8f;
		}
		events(a, "Shovel").action_at = 0.5f;
		events(a, "Launch").break_on = 0.5f;
		anim_extra_state_machine d = events(a, "Die");
		d.invulnerable_on = 0f;
	}

	public static void build(hero_scene s) {
		Transform room = s.room_a;

		// tuning: effects and sounds
		game_params gp = s.game.GetComponent<game_params>();
		gp.hit_prefab = hero_scene.make("hit", s.prefabs, Vector3.zero).transform;
		gp.hit_fail_prefab = hero_scene.make("hit_fail", s.prefabs, Vector3.zero).transform;
		gp.snd_hit = clip("snd_hit");
		gp.snd_hit_fail = clip("snd_hit_fail");
		gp.step_peat = clip("step_peat");
		gp.step_grass = clip("step_grass");
		gp.step_water = clip("step_water");
		gp.step_wood = clip("step_wood");
		gp.step_metal = clip("step_metal");
		gp.step_ice = clip("step_ice");
		gp.step_stone = clip("step_stone");
		gp.step_sand = clip("step_sand");
		game g = s.game.GetComponent<game>();
		g.snd_shovel_dig = clip("snd_shovel_dig");
		g.snd_shovel_fail = clip("snd_shovel_fail");

		// ammo
		GameObject arr = hero_scene.make("arrow", s.prefabs, Vector3.zero);
		arr.AddComponent<arrow>();
		s.game.Find("Itm_Bow").GetComponent<item>().ammo_prefab = arr.transform;
		GameObject bmb = thing("bomb", s.prefabs, Vector3.zero, "bomb");
		bmb.AddComponent<bomb>();
		s.game.Find("Itm_Bomb").GetComponent<item>().ammo_prefab = bmb.transform;

		// the hero: its sword reach, hand points and the models' animator events
		player p = s.hero.GetComponent<player>();
		s.hero.gameObject.AddComponent<anim_extra>();
		GameObject sword = hero_scene.make("sword", s.hero, new Vector3(0.3f, 1, 0.5f));
		SphereCollider reach = ball(sword, 0, 0.5f, true);
		reach.center = new Vector3(-0.3f, 0, 0.3f);
		reach.enabled = false;
		p.attached_sword = sword.transform;
		p.attached_sword_rest = hero_scene.make("sword_rest", s.hero, new Vector3(0, 1.2f, -0.3f)).transform;
		p.attached_shield = hero_scene.make("hand", s.hero, new Vector3(-0.3f, 0.8f, 0.2f)).transform;
		p.prefab_shovel_particle = hero_scene.make("shovel_dirt", s.prefabs, Vector3.zero).transform;
		// the sparkles of a dig outside a shovel zone: a timeline that loops every 20 frames, a spark and a sound at
		// frame 0, another at frame 10
		GameObject spark = hero_scene.make("spark", s.prefabs, Vector3.zero);
		spark.AddComponent<efx_watch>().life = 0.3f;
		GameObject sparkles = hero_scene.make("shovel_sparkles", s.prefabs, Vector3.zero);
		simple_efx efx = sparkles.AddComponent<simple_efx>();
		efx.events = new efx_event[] {
			new efx_event { frame = 0, prefab = spark.transform, sound = clip("snd_sparkle") },
			new efx_event { frame = 10, prefab = spark.transform, sound = clip("snd_twinkle") } };
		efx.frames = 20;
		sparkles.AddComponent<efx_watch>().life = 1.9f;
		p.prefab_shovel_sparkles = sparkles.transform;
		foreach(Transform c in s.game.GetComponent<actor_shop_items>().characters)
			foreach(Transform skin in c.GetComponent<actor_character>().skins)
				animator_events(skin.GetComponent<Animator>());

		// lane z 0: grass, slow and ice ground
		block("grass", room, new Vector3(6, -0.49f, 0), new Vector3(4, 1, 2), false, "grass");
		make_zone("slow", room, new Vector3(10, 0.5f, 0), ZoneType.Slow, 0.5f);
		make_zone("ice", room, new Vector3(14, 0.5f, 0), ZoneType.Ice, 0.9f);

		// lane z 4: a gate the lever opens, a brush, an enemy
		GameObject gate = block("gate", room, new Vector3(7, 1, 4), new Vector3(0.4f, 2, 2), false, "wood");
		lever lv = block("lever", room, new Vector3(6, 0.5f, 5), new Vector3(0.4f, 1, 0.4f), false, "metal").AddComponent<lever>();
		lv.handle = hero_scene.make("handle", lv.transform, new Vector3(0, 0.5f, 0)).transform;
		lv.target = gate;
		block("brush", room, new Vector3(9, 0.5f, 4), new Vector3(0.8f, 1, 0.8f), false, "grass").AddComponent<brush>();
		enemy("enemy", room, new Vector3(15, 0, 5), 2, 1.5f, 3.5f);

		// lane z -4: a brazier, a shovel zone with a coin bag buried, a brush to blow up
		brazier bz = thing("brazier", room, new Vector3(6, 0, -4), "metal").AddComponent<brazier>();
		ball(bz.gameObject, 0.5f, 0.5f, true);
		bz.fire = hero_scene.make("fire", bz.transform, new Vector3(0, 1, 0)).transform;
		GameObject bag = thing("coin_bag", s.prefabs, Vector3.zero, "gold");
		ball(bag, 0.3f, 0.3f, true);
		item coins = bag.AddComponent<item>();
		coins.type = ItemType.ITEM_COIN;
		coins.amount = 10;
		make_zone("soft_ground", room, new Vector3(10, 0.5f, -4), ZoneType.Shovel, 0f).buried = bag.transform;
		block("brush_2", room, new Vector3(16, 0.5f, -4), new Vector3(0.8f, 1, 0.8f), false, "grass").AddComponent<brush>();

		// lane z -8: a turret firing west along the lane; its own bullet sent back takes it down
		GameObject bul = thing("bullet", s.prefabs, Vector3.zero, "bullet");
		bul.AddComponent<bullet>();
		chasing_enemy turret = enemy("turret", room, new Vector3(18, 0, -8), 1, 0f, 0f);
		turret.transform.rotation = Quaternion.Euler(0, -90, 0);
		bullet_launcher bl = turret.gameObject.AddComponent<bullet_launcher>();
		bl.prefab = bul.transform;

		// lane z 8: a hit zone and a pit
		make_zone("thorns", room, new Vector3(6, 0.5f, 8), ZoneType.Hit, 0f);
		make_zone("pit", room, new Vector3(10, 0.5f, 8), ZoneType.Fall, 0f);

		// the host's text view of the hero
		GameObject w = hero_scene.ui("watch", s.hud, -500, 0);
		hero_watch hw = w.AddComponent<hero_watch>();
		hw.hero = p;
		hw.anims = anims;
		hw.pos = hero_scene.text("pos", w.transform, 0, 0);
		hw.anim = hero_scene.text("anim", w.transform, 0, -20);
		hw.state = hero_scene.text("state", w.transform, 0, -40);
		hw.hearts = hero_scene.text("hearts", w.transform, 0, -60);
		hw.sound = hero_scene.text("sound", w.transform, 0, -80);
	}
}
