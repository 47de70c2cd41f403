/*
 * Walks the hero through room-scale play in the built scene: carrying and throwing the pot,
 * pushing the block, doors and stairs between rooms and islands, keyed and boss doors, dialogs and
 * trades, chests, pickups, the moving platform and falling ground. Each test chains script lines
 * in order through run. Positions are checked with near, and rooms by identity against
 * host.scene's room transforms. Several tests call restart partway through to show which opened
 * doors are still open after a new start on the same prefs.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class interactions_tests : scene_test {
	/// <summary>
	/// Adds no frames of its own between lines, unlike the helper in shop_tests.
	/// </summary>
	void run(params string[] lines) {
		foreach(string l in lines)
			host.run(l);
	}

	Transform hero { get { return host.scene.hero; } }
	player plr { get { return hero.GetComponent<player>(); } }
	/// <summary>
	/// The dialog's current text, which grows as letters are revealed.
	/// </summary>
	string said { get { return host.scene.hud.Find("dialog").GetComponent<Text>().text; } }

	T in_room<T>(Transform room, string name) where T : Component {
		return room.Find(name).GetComponent<T>();
	}

	static void near(Vector3 want, Vector3 got) {
		// Allows 0.2 units of error, and the message prints both vectors when it fails.
		Assert.True((want - got).magnitude < 0.2f, "want " + want + " got " + got);
	}

	// Puts the hero in the room of a door, as the door's link would, then walks it out.
	void arrive(door d) {
		gd._explorer.door_enter(d);
		host.frames(40);
	}

	[Fact]
	public void carry_picks_up_the_pot_sets_it_down_and_throws_it() {
		Transform pot = host.scene.room_a.Find("pot");
		run("hold A 40", "hold Space 1");
		// Holding A for 40 frames reaches the pot, and Space lifts it, putting it under the Bip001
		// bone.
		Assert.Equal("Bip001", pot.parent.name);

		run("hold Space 1");
		Assert.Same(host.scene.room_a, pot.parent);
		// The next Space sets it down in room_a one unit to the hero's left, the way he faces.
		Assert.Equal(hero.position.x - 1f, pot.position.x, 0);

		run("frames 20", "hold Space 1");
		Assert.Equal("Bip001", pot.parent.name);
		run("hold A+Space 1", "frames 30");
		// A+Space throws it; the pot's bool conversion turns false once it is destroyed, and the
		// hero is back in state 0.
		Assert.False(pot);
		Assert.Equal(0, plr.get_state());
	}

	[Fact]
	public void a_carried_pot_is_lost_when_hit_and_through_a_door() {
		Transform pot = host.scene.room_a.Find("pot");
		run("hold A 40", "hold Space 1");
		// A hit with zero damage is enough to destroy the carried pot by the next frame.
		plr.hitme(0f);
		host.frames(1);
		Assert.False(pot);

		restart();
		pot = host.scene.room_a.Find("pot");
		run("hold A 40", "hold Space 1");
		// Placed next to the door into room_b, the hero walks through while carrying; the pot is
		// gone and the room has changed.
		hero.position = new Vector3(-6, 0, -16);
		run("hold A 25", "frames 40");
		Assert.False(pot);
		Assert.Same(host.scene.room_b, gd._explorer.get_room().transform);
	}

	[Fact]
	public void push_moves_the_block_one_step_and_the_hero_follows() {
		Transform block = host.scene.room_a.Find("block");
		run("hold W 30", "hold A 50");
		float gap = hero.position.x - block.position.x;
		// Three pushes in a row: the hero ends each as close to the block as he began it.
		run("hold Space 1", "frames 20", "hold Space 1", "frames 20", "hold Space 1", "frames 20");
		near(new Vector3(-10, 0.5f, 4), block.position);
		// The block ends near -10,0.5,4, and the gap after three pushes equals the gap before them
		// to 2 decimals.
		Assert.Equal(gap, hero.position.x - block.position.x, 2);
		run("hold D 10");
		// Walking right afterwards carries him past x -8, away from the block.
		Assert.True(hero.position.x > -8f);
	}

	[Fact]
	public void doors_stairs_and_the_other_island_lead_where_they_are_linked() {
		run("hold S 120", "hold A 60", "frames 60");
		Assert.Same(host.scene.room_b, gd._explorer.get_room().transform);
		// The first route leads into room_b near -6,0,0.
		near(new Vector3(-6, 0, 0), hero.position);

		// Reaching the stairs does not change the room by itself; Space uses them and brings the
		// hero to room_a near -6,0,-16.
		run("hold W 30", "hold A 30", "frames 10");
		Assert.Same(host.scene.room_b, gd._explorer.get_room().transform);
		run("hold Space 1", "frames 60");
		Assert.Same(host.scene.room_a, gd._explorer.get_room().transform);
		near(new Vector3(-6, 0, -16), hero.position);

		hero.position = new Vector3(-10, 0, -12);
		run("hold A 15", "hold Space 1", "frames 40");
		Assert.Same(host.scene.room_b, gd._explorer.get_room().transform);
		// Another door from -10,0,-12 leads to room_b near -7,0,-4.
		near(new Vector3(-7, 0, -4), hero.position);

		run("hold S 30", "hold A 30", "frames 60");
		Assert.Same(host.scene.room_c, gd._explorer.get_room().transform);
		// The next door reaches room_c on the other island and updates the island title; a door
		// there leads back to room_a.
		Assert.Equal("Stone Island", host.scene.hud.Find("island_name/title").GetComponent<Text>().text);
		run("hold A 45", "hold Space 1", "frames 30");
		Assert.Same(host.scene.room_a, gd._explorer.get_room().transform);
	}

	[Fact]
	public void a_keyed_door_says_it_is_locked_opens_with_a_key_and_stays_open() {
		door d = in_room<door>(host.scene.room_b, "key_door");
		arrive(in_room<door>(host.scene.room_b, "door_b"));
		run("hold W 60", "hold A 30", "hold Space 1", "frames 40");
		// Without a key, Space at the door opens the "The door is locked." dialog. The next two
		// presses move past it, and the door stays closed.
		Assert.Equal("The door is locked.", said);
		run("hold Space 1", "frames 40", "hold Space 1", "frames 20");
		Assert.False(d.get_done());

		// With two keys the door opens, and get_dungeon_keys then reads 1.
		gd.plr_data.collectibles_count[(int)ItemType.Itm_Key] = 2;
		run("hold Space 1", "frames 50");
		Assert.True(d.get_done());
		Assert.Equal(1, gd._game.get_dungeon_keys());
		run("hold A 20", "frames 40");
		Assert.Same(host.scene.room_a, gd._explorer.get_room().transform);

		restart();
		d = in_room<door>(host.scene.room_b, "key_door");
		arrive(in_room<door>(host.scene.room_b, "door_b"));
		// After a restart the door is still done and its closed model is hidden, so the opened
		// state survived in the prefs.
		Assert.True(d.get_done());
		Assert.False(d.closed_model.gameObject.activeSelf);
	}

	[Fact]
	public void the_boss_door_opens_with_its_key_and_releases_the_gate() {
		dungeon_object gate = in_room<dungeon_object>(host.scene.room_a, "sealed_gate");
		run("hold W 120", "hold A 50", "hold Space 1", "frames 40");
		// The sealed gate in room_a only speaks at first and stays shut.
		Assert.Equal("A sealed gate.", said);
		run("hold Space 1", "frames 60", "hold Space 1", "frames 20");
		Assert.False(gate.get_done());

		door d = in_room<door>(host.scene.room_b, "boss_door");
		gd.plr_data.collectibles_count[(int)ItemType.Itm_Key] = 1;
		gd.plr_data.collectibles_count[(int)ItemType.Itm_BossKey] = 1;
		arrive(in_room<door>(host.scene.room_b, "door_b"));
		run("hold W 90", "hold A 30", "hold Space 1", "frames 50");
		Assert.Equal("A great door.", said);
		run("hold Space 1", "frames 40", "hold Space 1", "frames 20");
		// An ordinary key and a BossKey in stock are not enough: the door stays shut until the
		// boss_key flag is set.
		Assert.False(d.get_done());

		gd._explorer.set_key(_keys.boss_key, true, false);
		run("hold Space 1", "frames 50");
		Assert.True(d.get_done());
		// Opening the door uses up the BossKey, leaves one dungeon key and sets the door_open
		// flag.
		Assert.Equal(0, gd.plr_data.collectibles_count[(int)ItemType.Itm_BossKey]);
		Assert.Equal(1, gd._game.get_dungeon_keys());
		Assert.True(gd._explorer.get_key(_keys.door_open));

		run("hold A 20", "frames 40");
		hero.position = new Vector3(-5, 0, 16);
		run("hold A 5", "hold Space 1", "frames 5");
		Assert.True(gate.get_done());
		// Once door_open is set, Space at the gate opens it and deactivates its object.
		Assert.False(gate.gameObject.activeSelf);
	}

	[Fact]
	public void people_talk_letter_by_letter_and_trade_on_yes() {
		npc man = in_room<npc>(host.scene.room_a, "old_man");
		hero.position = new Vector3(-4, 0, 8);
		run("hold A 10", "hold Space 1");
		// State 3 is talking, and the man asks a question.
		Assert.Equal(3, plr.get_state());
		Assert.True(gd.dialog_is_question);
		int shown = said.Length;
		run("frames 3");
		// Three frames reveal three more letters of the line.
		Assert.Equal("I lost my gem.".Substring(0, shown + 3), said);
		run("hold Space 1");
		// Space completes the line at once.
		Assert.Equal("I lost my gem.", said);
		run("hold Space 1", "frames 40", "hold Y 1");
		// Answering yes without the gem gives a reply starting with "C", and the talk then ends in
		// state 0.
		Assert.Equal("C", said.Substring(0, 1));
		run("frames 40", "hold Space 1", "frames 20");
		Assert.Equal(0, plr.get_state());

		gd.plr_data.collectibles_count[(int)ItemType.Itm_Gem] = 1;
		run("hold Space 1", "frames 20", "hold Space 1", "frames 40", "hold Y 1", "frames 60");
		Assert.Equal("My gem! Take this key to the great door.", said);
		// With the gem, yes trades it for a BossKey and sets boss_key; try_transaction then
		// returns 0.
		Assert.Equal(0, gd.plr_data.collectibles_count[(int)ItemType.Itm_Gem]);
		Assert.Equal(1, gd.plr_data.collectibles_count[(int)ItemType.Itm_BossKey]);
		Assert.True(gd._explorer.get_key(_keys.boss_key));
		Assert.Equal(0, man.try_transaction());
		run("hold Space 1", "frames 20", "hold Space 1", "frames 40");
		Assert.Equal("Thank you again for the gem.", said);
		// Later talks give a thanks line that is no longer a question.
		Assert.False(gd.dialog_is_question);
	}

	[Fact]
	public void the_trigger_dialog_starts_once_and_the_sign_speaks() {
		hero.position = new Vector3(-5, 0, -8);
		run("hold A 20", "frames 40");
		Assert.Equal(3, plr.get_state());
		// Walking onto the trigger at -5,-8 starts the dialog without any button.
		Assert.Equal("Halt, stranger!", said);
		run("hold Space 1", "frames 50", "hold Space 1", "frames 20");
		Assert.Equal(0, plr.get_state());
		run("hold A 5", "frames 20");
		// Walking on after the dialog closes does not start it again.
		Assert.Equal(0, plr.get_state());

		hero.position = new Vector3(-4, 0, -4);
		run("hold A 15", "hold Space 1", "frames 20");
		// The sign puts the hero in state 4, not the talking state 3.
		Assert.Equal(4, plr.get_state());
		Assert.Equal("Green Island.", said);
	}

	[Fact]
	public void a_chest_faced_head_on_opens_once_and_pickups_count() {
		chest c = in_room<chest>(host.scene.room_a, "chest");
		hero.position = new Vector3(-3, 0, 12);
		run("hold D 1", "hold Space 1");
		// At -3,12 facing right after one frame of D, Space does not open the chest. Facing left
		// it does, and gives one key.
		Assert.False(c.get_done());
		run("hold A 20", "hold Space 1", "frames 60");
		Assert.True(c.get_done());
		Assert.Equal(1, gd.plr_data.collectibles_count[(int)ItemType.Itm_Key]);
		Assert.Equal("A key. It opens a locked door.", said);
		run("hold Space 1", "frames 20", "hold A 1", "hold Space 1", "frames 20");
		// Further presses add no second key.
		Assert.Equal(1, gd.plr_data.collectibles_count[(int)ItemType.Itm_Key]);

		hero.position = new Vector3(-3, 0, -12);
		run("hold A 15");
		Assert.Equal(1, gd.plr_data.collectibles_count[(int)ItemType.ITEM_COIN]);
		// Walking over the coin picks it up without stopping the hero.
		Assert.Equal(0, plr.get_state());
		run("hold A 15", "frames 60");
		Assert.Equal(1, gd.plr_data.collectibles_count[(int)ItemType.Itm_Gem]);
		// The gem pickup shows its description in the dialog, with its quotes as plain characters.
		Assert.Equal("A \"gem\". Someone may want it.", said);
	}

	[Fact]
	public void the_platform_carries_the_hero_and_falling_ground_gives_way() {
		run("hold S 120", "hold A 60", "frames 60", "hold S 60", "hold A 30", "frames 90");
		Transform platform = host.scene.room_c.Find("platform");
		run("hold W 22", "hold A 40", "frames 200");
		// Once the hero steps on, he is parented to the platform, which carries him to 94,0,10.
		Assert.Same(platform, hero.parent);
		near(new Vector3(94, 0, 10), platform.position);
		run("hold D 10", "frames 120");
		// Stepping off puts him back under the explorer while the platform stays where it stopped.
		Assert.Same(host.scene.explorer, hero.parent);
		near(new Vector3(94, 0, 10), platform.position);

		run("hold S 105", "hold A 30", "frames 20");
		Assert.Equal(1, in_room<dungeon_object>(host.scene.room_c, "falling_ground")._state_machine.get_state());
		// Falling ground's state machine moves to 1, and the hero enters state 9, the same state
		// the pit at 10,8 gives in actions_tests.
		Assert.Equal(9, plr.get_state());
	}
}
