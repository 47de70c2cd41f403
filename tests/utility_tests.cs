/*
 * Covers pieces outside the play screens: naps_save slots and their round trip through
 * PlayerPrefs, the state_machine's order of enter, update and exit calls with delayed changes, the
 * timing of the shovel sparkle effect's events under freeze, and which platform-specific HUD
 * objects remain. The constructor gives each test its own temporary prefs file and clears the loop
 * and game data, but starts no scene, so tests that need one call host.start themselves. Dispose
 * restores the console output and the culture captured on construction, since two tests change
 * them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("scene")]
public class utility_tests : IDisposable {
	CultureInfo culture = CultureInfo.CurrentCulture;

	public utility_tests() {
		PlayerPrefs.path = Path.GetTempFileName();
		PlayerLoop.Reset();
		game_data.reset();
	}

	public void Dispose() {
		PlayerLoop.output = Console.Out;
		CultureInfo.CurrentCulture = culture;
	}

	[Fact]
	public void save_slots_flush_to_prefs_and_load_back() {
		naps_save s = new naps_save();
		s.set_current_slot(1);
		// Values go to slot 1; reading coins without a slot later returns 0.
		s.SetInt("coins", 42);
		s.SetFloat("time", 1.5f);
		s.SetString("name", "hero");
		// more keys of one kind than 512, and a float saved under a culture with a decimal comma
		for(int i = 0; i < 600; i++)
			s.SetInt("k" + i, i);
		Assert.True(s.get_need_save());
		// Flushed under a decimal-comma culture and read under en-US, so 1.5 must come back
		// unchanged.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		s.flush();
		Assert.False(s.get_need_save());

		PlayerLoop.Reset();
		CultureInfo.CurrentCulture = new CultureInfo("en-US");
		naps_save t = new naps_save();
		// All 600 keys survive, including the last one past 512.
		Assert.Equal(599, t.GetInt("k599", 1));
		Assert.Equal(0, t.GetInt("coins"));
		Assert.Equal(42, t.GetInt("coins", 1));
		Assert.Equal(1.5f, t.GetFloat("time", 1));
		Assert.Equal("hero", t.GetString("name", 1));
		Assert.Equal(0, t.GetInt("missing", 1));
		Assert.Equal("", t.GetString("missing", 1));
	}

	[Fact]
	public void state_machine_enters_initial_state_and_changes_after_delay() {
		List<string> log = new List<string>();
		state_machine sm = new state_machine();
		sm.init(0, 3);
		sm.set_state(0, () => log.Add("enter0"), () => log.Add("update0"), () => log.Add("exit0"));
		sm.set_state(1, () => log.Add("enter1"), () => log.Add("update1"), () => log.Add("exit1"));
		sm.set_state(2, null, () => log.Add("update2"), null);

		// The first update only enters state 0. The delayed change needs both 0.25 steps before it
		// switches, with exit0 and enter1 in the same call.
		sm.update(0f);
		Assert.Equal(new[] { "enter0" }, log);
		sm.change_state_delayed(1, 0.5f);
		sm.update(0.25f);
		Assert.Equal(0, sm.get_state());
		sm.update(0.25f);
		Assert.Equal(1, sm.get_state());
		Assert.Equal(new[] { "enter0", "update0", "update0", "exit0", "enter1" }, log);
		sm.update(0f);
		// The next update(0f) adds no entry to the log.
		Assert.Equal(5, log.Count);

		// a state without an enter callback is still entered
		sm.change_state(2);
		Assert.Equal(2, sm.get_state());
		Assert.Equal(1, sm.get_prev_state());
		sm.update(0.1f);
		Assert.Equal("update2", log[log.Count - 1]);
	}

	[Fact]
	public void the_shovels_sparkles_fire_their_events_loop_and_stop_while_frozen() {
		StringWriter log = new StringWriter();
		PlayerLoop.output = log;
		host.start();
		game_data gd = game_data.Instance();
		// the effect's prefab holds an AudioSource of its own, which plays the sounds
		host.scene.hero.GetComponent<player>().prefab_shovel_sparkles.gameObject.AddComponent<AudioSource>();
		gd._explorer.set_key(_keys.item_shovel, true, false);
		gd._explorer.button_click(new int[] { 10, (int)ItemType.Itm_Shovel });
		host.run("hold E 1");
		// Splitting the log on a phrase gives one more piece than it has occurrences.
		int count(string what) { return log.ToString().Split(what).Length - 1; }
		for(int i = 0; i < 30 && count("plays") == 0; i++)
			host.frames(1);

		// Once the first play appears, a twinkle follows 10 frames after the sparkle, and a second
		// sparkle and spark come 10 frames after that.
		Assert.Equal(1, count("plays snd_sparkle"));
		host.frames(10);
		Assert.Equal(1, count("plays snd_twinkle"));
		host.frames(10);
		Assert.Equal(2, count("plays snd_sparkle"));
		Assert.Equal(2, count("spark(Clone) spawned"));
		gd._explorer.freeze(1f);
		host.frames(30);
		Assert.Equal(1, count("plays snd_twinkle"));
		host.frames(11);
		// 30 frozen frames add no twinkle; the second one comes within 11 frames after that.
		Assert.Equal(2, count("plays snd_twinkle"));
	}

	[Fact]
	public void only_the_android_platform_object_stays() {
		host.start();
		host.frames(1);
		Assert.True(host.scene.hud.Find("android_only"));
		// The android_only object is still in the HUD and pc_only has been removed.
		Assert.Null(host.scene.hud.Find("pc_only"));
	}
}
