/*
 * A lazily created singleton shared by the scripts. The first Instance() builds it and loads
 * player data from the save. While _game is unset, each call looks for the GameObject named "game"
 * to get the game and its game_params. Strings and dialogs are read on first use from key=value
 * text files in the program's base directory and cached. The dialog fields are set by the scripts
 * that start a dialog and cleared by the explorer's end_dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's shared state: player data, the running game and explorer, the frame's game time and the dialog in progress.
/// </summary>
public class game_data {
	static game_data instance;

	public player_data plr_data;
	public game_params game_params;
	public game _game;
	public explorer _explorer;

	public float life_time_delta;

	public npc dialog_npc;
	public item dialog_item;
	public info dialog_info;
	public door dialog_door;
	public dungeon_object dialog_dobj;
	public string[] dialog_sentences;
	public int current_sentence;
	public int current_letter;
	public bool sentence_over;
	public bool dialog_fast;
	public bool dialog_is_question;
	public bool dialog_is_autoquestion;
	public GameObject dummy_dialog_target;

	public float fade_white;
	public float drag_time;
	public bool wear_shield = true;
	public bool wear_weapon = true;

	naps_save save_wrapper;
	Dictionary<string, string> strings;
	Dictionary<string, string> dialogs;

	public static game_data Instance() {
		if(instance == null) {
			instance = new game_data();
			instance.plr_data = new player_data();
			instance.plr_data.load(instance.get_save_wrapper());
		}
		// The lookup is retried on every call until it succeeds, so calls made before the game
		// object exists still return the instance.
		if(instance._game == null) {
			GameObject g = GameObject.Find("game");
			if(g) {
				instance._game = g.GetComponent<game>();
				instance.game_params = g.GetComponent<game_params>();
			}
		}
		return instance;
	}

	// A new start of the program: the next Instance() reads the save again.
	public static void reset() {
		instance = null;
	}

	public naps_save get_save_wrapper() {
		if(save_wrapper == null)
			save_wrapper = new naps_save();
		return save_wrapper;
	}

	static Dictionary<string, string> load_table(string file) {
		Dictionary<string, string> table = new Dictionary<string, string>();
		foreach(string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, file))) {
			int eq = line.IndexOf('=');
			// Lines that start with # are skipped, as are lines with no '=' or with '=' first. A
			// later duplicate key overwrites an earlier one. For example, "title = Hello" maps
			// title to Hello.
			if(eq > 0 && !line.StartsWith("#"))
				table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
		}
		return table;
	}

	public string get_string(string id) {
		if(strings == null)
			strings = load_table("strings.txt");
		string s;
		// An unknown id comes back unchanged, so a missing entry shows its id, and null gives
		// null.
		return id != null && strings.TryGetValue(id, out s) ? s : id;
	}

	public string get_dialog(string id) {
		if(dialogs == null)
			dialogs = load_table("dialogs.txt");
		string s;
		return id != null && dialogs.TryGetValue(id, out s) ? s : id;
	}

	public bool key_is_on(int key) {
		// key is the int value of a _keys entry.
		return plr_data.keys[key];
	}
}
