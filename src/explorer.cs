/*
 * Drives the hero's world each frame. On its first Update it registers itself in game_data, hides
 * every room and enters the start island. After that it zeroes game time during freezes, finishes
 * delayed door or stair arrivals and types dialog text letter by letter. Rooms are shown one at a
 * time through show_room, which also reparents and places the hero and refocuses the camera.
 * door_enter and stair_enter only record the spot and start a timer; arrive later calls place from
 * Update. Keys and dialog state live in game_data, shared with the scripts that start dialogs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the hero's world: parent of the hero, the HUD and the camera. Keeps the current island and room, the keys, the
/// dialog in progress, freezes and moves the hero between rooms and islands.
/// </summary>
public class explorer : MonoBehaviour {
	public Transform islands;
	public _island_type start_island = _island_type.ISLAND_ONE;
	public Text dialog_text;
	public float letters_per_second = 30f;

	game_data _gamedata;
	game _game;
	player _player;
	hud _hud;
	camera _camera;

	island current_island;
	room current_room;
	door current_door;
	stair current_stair;

	bool dialog_on = false;
	float letter_time = 0f;
	float freeze_time = 0f;
	float enter_time = 0f;

	bool started = false;

	// Runs on the first update, once every other script of the scene has started.
	void start () {
		started = true;
		_gamedata = game_data.Instance();
		_gamedata._explorer = this;
		_game = _gamedata._game;
		_player = GetComponentInChildren<player>();
		_hud = GetComponentInChildren<hud>();
		_camera = GetComponentInChildren<camera>();

		// Every room is hidden, inactive ones included, so that only the room chosen by
		// enter_island stays visible.
		foreach(room r in islands.GetComponentsInChildren<room>(true))
			r.gameObject.SetActive(false);
		enter_island(start_island);

		_player.initialize(false);
		_hud.set_debug_collectibles(_game.get_items());
		_hud.set_debug_jumps();
		if(dialog_text != null)
			dialog_text.gameObject.SetActive(false);
	}

	public room get_room() { return current_room; }
	public island get_island() { return current_island; }
	public game get_game() { return _game; }
	public camera get_camera() { return _camera; }
	public player get_player() { return _player; }
	public door get_door() { return current_door; }
	public stair get_stair() { return current_stair; }

	public island_jump[] get_jumps() {
		return islands.GetComponentsInChildren<island_jump>(true);
	}

	/// <summary>
	/// The enum value indexes plr_data.keys, which holds 256 entries.
	/// </summary>
	public bool get_key(_keys k) {
		return _gamedata.plr_data.keys[(int)k];
	}

	/// <summary>
	/// With save false only memory changes; with save true all player data is written through the
	/// save wrapper.
	/// </summary>
	public void set_key(_keys k, bool on, bool save) {
		_gamedata.plr_data.keys[(int)k] = on;
		if(save)
			_gamedata.plr_data.save(_gamedata.get_save_wrapper());
	}

	public void freeze(float t) {
		freeze_time = t;
	}

	/// <summary>
	/// _keys.none sets no key. A key set here is saved at once, and a positive t also freezes game
	/// time for t seconds.
	/// </summary>
	public void book_check(_keys k, float t) {
		if(k != _keys.none)
			set_key(k, true, true);
		if(t > 0f)
			freeze(t);
	}

	public void enter_inventory() {
		if(_hud.get_inventory_on()) {
			_hud.inventory_off();
		} else {
			_hud.update_items(_game.get_items());
			_hud.inventory_on();
		}
	}

	/// <summary>
	/// fn[0] selects the action and fn[1] carries its argument; any other code does nothing.
	/// </summary>
	public void button_click(int[] fn) {
		switch(fn[0]) {
		case 2:
			enter_inventory();
			break;
		case 10:
			// An inventory weapon: hold that item.
			_gamedata.plr_data.current_item = fn[1];
			_player.changed_item((ItemType)fn[1]);
			_hud.update_items(_game.get_items());
			break;
		case 40:
			// A debug jump row: enter that island.
			enter_island((_island_type)fn[1]);
			_player.enter_room_from_stair();
			break;
		}
	}

	/// <summary>
	/// The previous room is hidden only when it differs from r, so showing the same room again
	/// keeps it active. The island is the room's direct parent, and its name is shown only when the
	/// island changes.
	/// </summary>
	void show_room(room r, Transform spot) {
		if(current_room != null && current_room != r)
			current_room.gameObject.SetActive(false);
		r.gameObject.SetActive(true);
		current_room = r;

		island isl = r.transform.parent.GetComponent<island>();
		if(isl != current_island) {
			current_island = isl;
			_hud.show_island_name(_gamedata.get_string(isl.title), _gamedata.get_string("str_floor") + " " + r.floor);
		}

		_player.transform.SetParent(transform);
		_player.transform.position = spot.position;
		_player.transform.rotation = spot.rotation;
		_camera.focus_on_target(_player.transform, 0.001f, true);
	}

	/// <summary>
	/// For each island whose type matches, the hero goes into its first room, at start_point or
	/// else at the room's own transform. Door and stair are cleared, so a later place() restarts at
	/// the island. A type with no match changes nothing.
	/// </summary>
	void enter_island(_island_type t) {
		foreach(island isl in islands.GetComponentsInChildren<island>(true)) {
			if(isl.type == t) {
				room r = isl.GetComponentsInChildren<room>(true)[0];
				current_door = null;
				current_stair = null;
				show_room(r, isl.start_point != null ? isl.start_point : r.transform);
			}
		}
	}

	// The hero arrives through a door: it stands in front of it, facing out of it.
	public void door_enter(door d) {
		current_door = d;
		current_stair = null;
		// arrive() runs from Update once this half second has run down; it counts Time.deltaTime,
		// so a freeze does not delay it.
		enter_time = 0.5f;
	}

	public void stair_enter(stair s) {
		current_stair = s;
		current_door = null;
		enter_time = 0.5f;
	}

	public void island_enter(door d) {
		enter_island((_island_type)d.external_link);
		_player.enter_room_from_door();
	}

	public void island_enter(stair s) {
		enter_island((_island_type)s.external_link);
		_player.enter_room_from_stair();
	}

	// Puts the hero in front of the door or stair it came through, or at the island's start.
	void place() {
		Transform spot = current_door != null ? current_door.transform : current_stair != null ? current_stair.transform : null;
		if(spot == null) {
			enter_island(current_island.type);
			return;
		}
		room r = null;
		// The loop climbs the parents from the spot and stops at the first room it finds, so it
		// needs a room above the spot.
		for(Transform t = spot; r == null; t = t.parent)
			r = t.GetComponent<room>();
		show_room(r, spot);
		// This sets the hero one unit along the spot's forward axis, in front of the door or stair
		// rather than on it, overriding the position show_room set.
		_player.transform.position = spot.position + spot.forward;
	}

	void arrive() {
		place();
		if(current_door != null)
			_player.enter_room_from_door();
		else
			_player.enter_room_from_stair();
	}

	/// <summary>
	/// Hearts are refilled from game_params and the hero is put back where it last arrived. Then
	/// respawn is sent to this object and all its children.
	/// </summary>
	public void die() {
		_gamedata.plr_data.lives = _gamedata.game_params.player_lives;
		place();
		_player.initialize(true);
		_player.enter_room_from_stair();
		BroadcastMessage("respawn");
	}

	public bool get_dialog_on() {
		return dialog_on;
	}

	public void start_dialog() {
		// The first source that is set wins, in this order: npc, item, info, door, dungeon object.
		// With none set, id stays null.
		string id = null;
		if(_gamedata.dialog_npc != null)
			id = _gamedata.dialog_npc.get_dialog();
		else if(_gamedata.dialog_item != null)
			id = _gamedata.dialog_item.description_dialog;
		else if(_gamedata.dialog_info != null)
			id = _gamedata.dialog_info.dialog;
		else if(_gamedata.dialog_door != null)
			id = _gamedata.dialog_door.on_closed_dialog;
		else if(_gamedata.dialog_dobj != null)
			id = _gamedata.dialog_dobj.on_interact_fail_dialog;

		dialog_on = true;
		split_dialog(_gamedata.get_dialog(id));
	}

	// Sentences are separated by '|'.
	public void split_dialog(string text) {
		// For example, "Hi|Bye" gives two sentences. A current_letter of 0 already shows the first
		// letter.
		_gamedata.dialog_sentences = text.Split('|');
		_gamedata.current_sentence = 0;
		_gamedata.current_letter = 0;
		_gamedata.sentence_over = false;
		letter_time = 0f;
	}

	public void end_dialog() {
		dialog_on = false;
		_gamedata.dialog_npc = null;
		_gamedata.dialog_item = null;
		_gamedata.dialog_info = null;
		_gamedata.dialog_door = null;
		_gamedata.dialog_dobj = null;
		_gamedata.dialog_is_question = false;
		_gamedata.dialog_is_autoquestion = false;
		if(dialog_text != null)
			dialog_text.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update () {
		if(!started)
			start();
		_gamedata.life_time_delta = Time.deltaTime;
		// During a freeze, scripts reading life_time_delta see zero game time, while
		// Time.deltaTime still runs the freeze, the arrival and the typing.
		if(freeze_time > 0f) {
			freeze_time -= Time.deltaTime;
			_gamedata.life_time_delta = 0f;
		}

		if(enter_time > 0f) {
			enter_time -= Time.deltaTime;
			if(enter_time <= 0f)
				arrive();
		}

		if(dialog_on) {
			string sentence = _gamedata.dialog_sentences[_gamedata.current_sentence];
			// letter_time gathers fractional letters. At 30 letters per second and 1/60 s frames
			// it adds 0.5 a frame, so one letter appears every second frame; with dialog_fast it
			// adds 1.5, giving three letters per two frames.
			letter_time += Time.deltaTime * letters_per_second * (_gamedata.dialog_fast ? 3f : 1f);
			if(letter_time >= 1f) {
				_gamedata.current_letter += Mathf.FloorToInt(letter_time);
				letter_time -= Mathf.FloorToInt(letter_time);
			}
			// current_letter is an index capped at the last character, so Substring(0,
			// current_letter + 1) stays within the sentence. Reaching the cap marks the sentence
			// over.
			if(_gamedata.current_letter >= sentence.Length - 1) {
				_gamedata.current_letter = sentence.Length - 1;
				_gamedata.sentence_over = true;
			}
			if(dialog_text != null) {
				dialog_text.gameObject.SetActive(true);
				dialog_text.text = sentence.Substring(0, _gamedata.current_letter + 1);
			}
		}
	}
}
