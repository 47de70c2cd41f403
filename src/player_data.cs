/*
 * Holds the player's progress and moves it to and from a naps_save store under fixed names. save
 * writes hearts, each item count as col_i and each key as key_i (0 or 1), then save_basic writes
 * the rest along with a saved flag and flushes. load does nothing until that flag has been saved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's progress: counts by item type, the held item and the worn gear, hearts, tutorial bits, keys and bought skus.
/// </summary>
public class player_data {
	/// <summary>
	/// One count per item type, indexed by the enum value.
	/// </summary>
	public int[] collectibles_count = new int[(int)ItemType.ITEM_COUNT];
	public int current_item;
	public int current_character;
	public int current_armour;
	public int current_shield;
	public int current_weapon;
	public int lives = 3;
	public int tutorial_mask;
	public bool[] keys = new bool[256];

	// Sku 0 is the starting gear, owned from the start.
	List<int> bought = new List<int> { 0 };

	public bool check_bought(int sku_id) {
		return bought.Contains(sku_id);
	}

	public void set_bought(int sku_id) {
		if(!bought.Contains(sku_id))
			bought.Add(sku_id);
	}

	public void save_basic(naps_save s) {
		s.SetInt("saved", 1);
		s.SetInt("tutorial_mask", tutorial_mask);
		s.SetInt("current_item", current_item);
		s.SetInt("current_character", current_character);
		s.SetInt("current_armour", current_armour);
		s.SetInt("current_shield", current_shield);
		s.SetInt("current_weapon", current_weapon);
		// Skus are stored comma-separated, for example "0,4,7".
		s.SetString("bought", string.Join(",", bought));
		s.flush();
	}

	public void save(naps_save s) {
		s.SetInt("lives", lives);
		for(int i = 0; i < collectibles_count.Length; i++)
			s.SetInt("col_" + i, collectibles_count[i]);
		for(int i = 0; i < keys.Length; i++)
			s.SetInt("key_" + i, keys[i] ? 1 : 0);
		save_basic(s);
	}

	public void load(naps_save s) {
		if(s.GetInt("saved") == 0)
			return;
		tutorial_mask = s.GetInt("tutorial_mask");
		current_item = s.GetInt("current_item");
		current_character = s.GetInt("current_character");
		current_armour = s.GetInt("current_armour");
		current_shield = s.GetInt("current_shield");
		current_weapon = s.GetInt("current_weapon");
		// set_bought skips duplicates, so the starting sku 0 is kept only once.
		foreach(string b in s.GetString("bought").Split(',', StringSplitOptions.RemoveEmptyEntries))
			set_bought(int.Parse(b));
		// A saved zero keeps the current hearts, 3 by default.
		if(s.GetInt("lives") > 0)
			lives = s.GetInt("lives");
		for(int i = 0; i < collectibles_count.Length; i++)
			collectibles_count[i] = s.GetInt("col_" + i);
		for(int i = 0; i < keys.Length; i++)
			keys[i] = s.GetInt("key_" + i) != 0;
	}
}
