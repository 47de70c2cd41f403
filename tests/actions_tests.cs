/*
 * Drives the hero through scripted key holds and frame steps in the built scene, then checks where
 * he ends up, which animation state and footstep sound are current, and what the game data counts
 * afterwards. Most checks start with put, which places and turns the hero directly. The
 * constructor sends everything the frame loop prints into a StringWriter, so tests can search the
 * log for messages about respawns, bounced bullets and dropped bombs. Dispose sends that output
 * back to the console. Each test begins from the fresh start that scene_test gives it.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class actions_tests : scene_test, IDisposable {
	player hero;
	/// <summary>
	/// Holds all output printed during one test; Contains searches the whole text, so a message
	/// printed early still matches later.
	/// </summary>
	StringWriter log = new StringWriter();

	public actions_tests() {
		// Runs after the base constructor has already restarted the scene, so output from that
		// start is not captured here.
		PlayerLoop.output = log;
		hero = host.scene.hero.GetComponent<player>();
	}

	public void Dispose() {
		// The output is static, so without this reset later tests in the collection would keep
		// writing into this test's writer.
		PlayerLoop.output = Console.Out;
	}

	GameObject thing(string name) {
		return host.scene.room_a.Find(name).gameObject;
	}

	Vector3 pos { get { return hero.transform.position; } }

	/// <summary>
	/// Writes the position and yaw directly, then runs one frame before the caller's next scripted
	/// step.
	/// </summary>
	void put(float x, float z, float yaw) {
		hero.transform.position = new Vector3(x, 0, z);
		hero.transform.rotation = Quaternion.Euler(0, yaw, 0);
		host.frames(1);
	}

	/// <summary>
	/// Compares the current full path hash with the hash of "Base Layer." plus each listed state
	/// name; a state outside the list yields "?" rather than an exception.
	/// </summary>
	string anim() {
		int h = hero.transform.Find("_man_").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).fullPathHash;
		foreach(string s in new string[] { "Idle", "IdleLamp", "IdleCarry", "Sword1", "Sword2", "Shovel", "Bow", "Shield", "Launch", "Die", "Falling" })
			if(Animator.StringToHash("Base Layer." + s) == h)
				return s;
		return "?";
	}

	string sound() {
		AudioClip c = hero.GetComponent<AudioSource>().lastOneShot;
		// Null when no one-shot has played, which Assert.Equal can compare directly.
		return c != null ? c.name : null;
	}

	int count(ItemType t) {
		return gd.plr_data.collectibles_count[(int)t];
	}

	void hold_item(ItemType t) {
		// The item's key is granted first, then the explorer's button handler gets 10 paired with
		// the item's number, the same pair the sparkles test uses.
		gd._explorer.set_key(gd._game.get_item((int)t).key, true, false);
		gd._explorer.button_click(new int[] { 10, (int)t });
	}

	[Fact]
	public void stick_walks_slow_ice_fall_and_footsteps() {
		host.run("hold D 30");
		// After 30 frames of D from the origin the hero is near x 4 on the z 0 line and faces +x
		// (yaw 90).
		Assert.InRange(pos.x, 3.7f, 4.3f);
		Assert.InRange(pos.z, -0.1f, 0.1f);
		Assert.Equal(90f, hero.transform.eulerAngles.y, 0);
		Assert.Equal("step_stone", sound());
		host.run("hold D 15");
		Assert.Equal("step_grass", sound());

		put(9.5f, 0, 90);
		host.run("hold D 10");
		// From x 9.5 the same 10 frames cover only 0.6 to 0.8 units, much less than on the first
		// stretch.
		Assert.InRange(pos.x - 9.5f, 0.6f, 0.8f);

		put(13, 0, 90);
		host.run("hold D 5");
		// After D is released the hero still moves more than 0.2 units in 10 frames: the ice keeps
		// him sliding.
		float x = pos.x;
		host.frames(10);
		Assert.True(pos.x > x + 0.2f);

		put(19.5f, 0, 90);
		host.run("hold D 10");
		// State 10 plus the Falling animation marks the fall; 60 frames later the log reports the
		// respawn and he is back at the origin.
		Assert.Equal(10, hero.get_state());
		Assert.Equal("Falling", anim());
		host.frames(60);
		Assert.Contains("respawning", log.ToString());
		Assert.True(pos.magnitude < 0.01f);
	}

	[Fact]
	public void sword_alternates_aims_and_strikes_once_per_swing() {
		gd._explorer.set_key(_keys.item_sword, true, false);
		lever lv = thing("lever").GetComponent<lever>();
		// Facing +z toward the lever, the first swing plays Sword1 and turns it on and the second
		// plays Sword2 and turns it off, so each swing toggles it once.
		put(6.3f, 4, 0);
		host.run("hold Space 1");
		Assert.Equal("Sword1", anim());
		host.frames(20);
		Assert.True(lv.on);
		Assert.False(thing("gate").activeSelf);
		host.run("hold Space 1");
		Assert.Equal("Sword2", anim());
		host.frames(20);
		Assert.False(lv.on);

		put(8.1f, 4, 90);
		host.run("hold Space 1");
		host.frames(20);
		Assert.False(thing("brush").activeSelf);

		chasing_enemy e = thing("enemy").GetComponent<chasing_enemy>();
		put(10, 0, 0);
		// The enemy stands 1.3 units away, 0.5 rad off the hero's +z facing; the swing turns him
		// to about 28.6 degrees (0.5 × 57.3) and costs the enemy health down to 1.
		e.transform.position = new Vector3(10 + 1.3f * Mathf.Sin(0.5f), 0, 1.3f * Mathf.Cos(0.5f));
		host.run("hold Space 1");
		Assert.Equal(0.5f * Mathf.Rad2Deg, hero.transform.eulerAngles.y, 0);
		host.frames(20);
		Assert.Equal(1, e.health);
	}

	[Fact]
	public void lantern_shovel_shield_bow_bomb() {
		hold_item(ItemType.Itm_Lantern);
		put(5, -4, 90);
		host.run("hold E 1");
		Assert.Equal("IdleLamp", anim());
		brazier bz = thing("brazier").GetComponent<brazier>();
		Assert.Equal(0, bz._state_machine.get_state());
		host.run("hold D 10");
		// Walking 10 frames with the lamp raised takes the brazier's state machine from 0 to 1.
		Assert.Equal(1, bz._state_machine.get_state());
		host.run("hold E 1");

		hold_item(ItemType.Itm_Shovel);
		put(2, -4, 90);
		host.run("hold E 1");
		host.frames(20);
		Assert.Equal("snd_shovel_fail", sound());
		put(10, -4, 90);
		host.run("hold E 1");
		host.frames(20);
		host.run("hold E 1");
		host.frames(20);
		// Digging at x 2 gives the fail sound; two digs at x 10 bring the coin count to 10.
		Assert.Equal(10, count(ItemType.ITEM_COIN));

		hold_item(ItemType.Itm_Shield);
		put(8, -8, 90);
		// E is held by hand so the shield stays raised until the log reports the bounce, for at
		// most 90 frames.
		Input.SetKey(KeyCode.E, true);
		for(int i = 0; i < 90 && !log.ToString().Contains("bullet sent back"); i++)
			host.frames(1);
		Input.SetKey(KeyCode.E, false);
		host.frames(60);
		Assert.Equal(3, gd.plr_data.lives);
		Assert.False(thing("turret").activeSelf);

		hold_item(ItemType.Itm_Bow);
		// With two arrows in stock, three frames of E spend one, and the shot leaves the enemy at
		// 1 health.
		gd.plr_data.collectibles_count[(int)ItemType.Itm_Bow] = 2;
		put(11, 5, 90);
		host.run("hold E 3");
		Assert.Equal(1, count(ItemType.Itm_Bow));
		host.frames(15);
		Assert.Equal(1, thing("enemy").GetComponent<chasing_enemy>().health);

		hold_item(ItemType.Itm_Bomb);
		gd.plr_data.collectibles_count[(int)ItemType.Itm_Bomb] = 2;
		put(12, -4, 90);
		host.run("hold E 1");
		Assert.Equal("IdleCarry", anim());
		// E lifts the bomb (IdleCarry) and D+Space throws it (Launch); the blast removes brush_2
		// and one bomb is left. The next lift followed by Space alone drops the last bomb.
		host.run("hold D+Space 1");
		Assert.Equal("Launch", anim());
		host.frames(100);
		Assert.False(thing("brush_2").activeSelf);
		Assert.Equal(1, count(ItemType.Itm_Bomb));
		host.run("hold E 1");
		host.run("hold Space 1");
		host.frames(100);
		Assert.Contains("bomb dropped", log.ToString());
		Assert.Equal(0, count(ItemType.Itm_Bomb));
	}

	[Fact]
	public void hits_blink_kill_respawn_and_pits() {
		Transform joypad = host.scene.hud.Find("joypad");
		GameObject body = hero.transform.Find("_man_/body").gameObject;
		// Lives are 2 right after the hero is placed at 6,8. Within 20 frames the body is hidden
		// at least once while lives stay at 2.
		put(6, 8, 0);
		Assert.Equal(2, gd.plr_data.lives);
		bool blinked = false;
		for(int i = 0; i < 20; i++) {
			host.frames(1);
			blinked |= !body.activeSelf;
		}
		Assert.True(blinked);
		Assert.Equal(2, gd.plr_data.lives);
		host.frames(45);
		// After 45 more frames lives reach 0, the state is 2 and the joypad is hidden. After
		// another 60 frames the hero is back at the origin with 3 lives and the joypad returns.
		Assert.Equal(0, gd.plr_data.lives);
		Assert.Equal(2, hero.get_state());
		Assert.False(joypad.gameObject.activeSelf);
		host.frames(60);
		Assert.Equal(3, gd.plr_data.lives);
		Assert.True(joypad.gameObject.activeSelf);
		Assert.True(pos.magnitude < 0.01f);

		put(12, 0, 90);
		thing("enemy").transform.position = new Vector3(13, 0, 0);
		host.frames(30);
		Assert.Equal(2, gd.plr_data.lives);
		// An enemy placed one unit ahead costs one life within 30 frames and leaves the hero below
		// x 11.5, behind where he started.
		Assert.True(pos.x < 11.5f);

		put(8, -8, 90);
		for(int i = 0; i < 90 && gd.plr_data.lives == 2; i++)
			host.frames(1);
		Assert.Equal(1, gd.plr_data.lives);

		put(10, 8, 0);
		// The spot at 10,8 puts him in state 9 at once. After 120 frames he has 3 lives and is in
		// state 0 again.
		Assert.Equal(9, hero.get_state());
		host.frames(120);
		Assert.Equal(3, gd.plr_data.lives);
		Assert.Equal(0, hero.get_state());
	}
}
