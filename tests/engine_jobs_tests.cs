using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("scene")]
public class engine_jobs_tests {
	public engine_jobs_tests() {
		PlayerPrefs.path = Path.GetTempFileName();
		PlayerLoop.Reset();
		game_data.reset();
	}

	[Fact]
	public void save_slots_flush_to_prefs_and_load_back() {
		naps_save s = new naps_save();
		s.set_current_slot(1);
		s.SetInt("coins", 42);
		s.SetFloat("time", 1.5f);
		s.SetString("name", "hero");
		Assert.True(s.get_need_save());
		s.flush();
		Assert.False(s.get_need_save());

		PlayerLoop.Reset();
		naps_save t = new naps_save();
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
		sm.init(0, 2);
		sm.set_state(0, () => log.Add("enter0"), () => log.Add("update0"), () => log.Add("exit0"));
		sm.set_state(1, () => log.Add("enter1"), () => log.Add("update1"), () => log.Add("exit1"));

		sm.update(0f);
		Assert.Equal(new[] { "enter0" }, log);
		sm.change_state_delayed(1, 0.5f);
		sm.update(0.25f);
		Assert.Equal(0, sm.get_state());
		sm.update(0.25f);
		Assert.Equal(1, sm.get_state());
		Assert.Equal(new[] { "enter0", "update0", "update0", "exit0", "enter1" }, log);
		sm.update(0f);
		Assert.Equal(5, log.Count);
	}

	[Fact]
	public void effect_timeline_spawns_at_its_frame_loops_and_stops_while_frozen() {
		GameObject prefabs = new GameObject("prefabs");
		prefabs.SetActive(false);
		GameObject prefab = new GameObject("spark");
		prefab.transform.SetParent(prefabs.transform);
		simple_efx efx = new GameObject("efx").AddComponent<simple_efx>();
		efx.events = new efx_event[] { new efx_event { frame = 3, prefab = prefab.transform } };
		efx.frames = 6;
		game_data gd = game_data.Instance();

		int sparks() { return Object.FindObjectsOfType<Transform>().Length - 1; }
		gd.life_time_delta = 0f;
		for(int i = 0; i < 10; i++)
			PlayerLoop.RunFrame();
		Assert.Equal(0, sparks());

		gd.life_time_delta = 1f / 30f;
		for(int i = 0; i < 3; i++)
			PlayerLoop.RunFrame();
		Assert.Equal(0, sparks());
		PlayerLoop.RunFrame();
		PlayerLoop.RunFrame();
		Assert.Equal(1, sparks());
		for(int i = 0; i < 6; i++)
			PlayerLoop.RunFrame();
		Assert.Equal(2, sparks());
	}

	[Fact]
	public void platform_object_is_removed_unless_android() {
		GameObject pc = new GameObject("pc_only");
		pc.AddComponent<platform_specific>().pc = true;
		GameObject android = new GameObject("android_only");
		android.AddComponent<platform_specific>().android = true;
		PlayerLoop.RunFrame();
		PlayerLoop.RunFrame();
		Assert.False(pc);
		Assert.True(android);
	}
}
