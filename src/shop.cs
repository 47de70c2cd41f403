/*
 * Runs the in-game shop: enter builds a backdrop, an info card and a row of 3D items for the
 * chosen category page, plus a preview character on a turntable. set_page_items fills per-slot
 * arrays (items, grays, descriptors, start positions), which set_indices,
 * update_shop_item_descriptor and Update then read through the slot index kept in
 * index[current_page]. Update animates the row. Dragging outside the row turns the character, and
 * dragging the row scrolls it and snaps it to a slot. Buying, skipping and selecting change player
 * data, then refresh the card, the gray owned markers and the character.
 */
using UnityEngine;
using UnityEngine.UI;

public class shop : MonoBehaviour {
	/// <summary>
	/// Page numbers double as indexes into the six-slot offset, index, offset_dmp and target_offset
	/// arrays, so slot 0 belongs to no page.
	/// </summary>
	private const int UI_PAGE_ARMOUR = 1;
	private const int UI_PAGE_SHIELD = 2;
	private const int UI_PAGE_WEAPON = 3;
	private const int UI_PAGE_MAGNET = 4;
	private const int UI_PAGE_CHARACTERS = 5;

	/// <summary>
	/// Button codes read from fn[0] in button_click; the five page buttons share the page numbers.
	/// </summary>
	private const int UI_BTN_ARMOUR = 1;
	private const int UI_BTN_SHIELD = 2;
	private const int UI_BTN_WEAPON = 3;
	private const int UI_BTN_MAGNET = 4;
	private const int UI_BTN_CHARACTERS = 5;
	/// <summary>
	/// Base for the card's override icon: update_shop_item_descriptor adds the page number, so the
	/// armour page gives 9 and the weapon page 11.
	/// </summary>
	private const int UI_A_BTN_ARMOUR = 8;
	private const int UI_A_BTN_AR = 99;
	private const int UI_A_BTN_LEGENDA = 10000;

	/// <summary>
	/// Which part of the screen a press belongs to: the item row when the row's BoxCollider is hit,
	/// otherwise the character turntable; NONE is set when a tap lands on a slot marker.
	/// </summary>
	private const int UI_AREA_NONE = 0;
	private const int UI_AREA_CHARACTER = 1;
	private const int UI_AREA_ITEMS = 2;

	/// <summary>
	/// Seconds left before the jafar clip plays; enter resets it to 0.5 and Update counts it down.
	/// </summary>
	private float welcome_wait = 0.5f;

	public AudioClip jafar;
	public Camera camera;
	public Transform prefab_shop_env;
	public Transform prefab_shop_item;
	public Transform item_shadow_prefab;
	public Transform item_current_gray_prefab;
	public Sprite[] icons;

	private game _game;
	private input input_class;
	private float man_dmp;
	private Transform _man;
	private Transform _shop_env;
	private Transform _shop_mini;
	private Image _shop_mini_icon;
	private Transform _shop_mini_buttons;
	private Text _shop_mini_title;
	private Transform _items;
	private Transform _current;
	private game_data _gamedata;
	private parameters parms;

	/// <summary>
	/// Press state: drag_start is the world point of the first touch, drag_offset_start and
	/// drag_angle_start the row offset and turntable angle (in whole turns) at that moment, and
	/// drag_area the area the press began in.
	/// </summary>
	private Vector3 drag_start;
	private float drag_time;
	private float drag_offset_start;
	private float drag_angle_start;
	private int drag_area;
	/// <summary>
	/// Turntable yaw in degrees, applied negated to _man every frame.
	/// </summary>
	private float man_angle;
	private float target_angle;
	private float angle_dmp;
	/// <summary>
	/// Per-page scroll state indexed by page number: offset is the shown row offset, target_offset
	/// the value it is damped toward, offset_dmp the SmoothDamp velocity, and index the slot shown
	/// on the info card.
	/// </summary>
	private float[] offset;
	private int[] index;
	private float[] offset_dmp;
	private float[] target_offset;

	/// <summary>
	/// Per-slot data for the current page, filled by set_page_items; slot i is the i-th source
	/// prefab, so a page can hold at most 100 items.
	/// </summary>
	private Vector3[] start_positions;
	private float[] start_angles;
	private Transform[] items;
	private Transform[] grays;
	private Transform legenda;
	private Transform btn_ar;
	private shop_item_descriptor[] descriptors;
	private int items_count;

	private Vector2 swipe;
	private Vector2 prev_pos;
	private bool pressed;
	private bool swiped;
	private Transform canvas;
	private Transform ar_canvas;
	private RectTransform area_characters;
	private RectTransform area_items;
	private float item_index;
	private float character_index;
	private Transform chr;
	private bool _first_update;
	private shop_item _shop_item;
	private float swipe_time;
	private shop_item_descriptor descriptor;
	
	/// <summary>
	/// generate_character compares these two to decide whether the preview model must be rebuilt.
	/// </summary>
	private int current_page;
	private int previous_page;
	private actor_shop_items shop_items;
	
	/// <summary>
	/// Must run before Update, which relies on every child and component looked up here. A repeated
	/// call destroys the backdrop and info card made by the previous one before building new ones.
	/// </summary>
	public void enter() {
		welcome_wait = 0.5f;
		
		_first_update = true;
		_man = transform.Find("_man_");
		_items = transform.Find("items");
		_current = _items.transform.Find("selected");
		_gamedata = game_data.Instance();
		_game = GameObject.Find("game").GetComponent<game>();
		input_class = gameObject.GetComponent<input>();
		parms = _game.get_parms();
		
		camera.gameObject.SetActive(true);
		canvas = transform.Find("canvas");
		ar_canvas = transform.Find("ar_canvas");
		btn_ar = canvas.transform.Find("btn_ar");

		legenda = canvas.transform.Find("legenda");
		_shop_mini = canvas.transform.Find("shop_mini");
		_shop_mini_buttons = _shop_mini.transform.Find("buttons");
		_shop_mini_icon = _shop_mini.transform.Find("icon").gameObject.GetComponent<Image>();
		_shop_mini_title = _shop_mini.transform.Find("title").gameObject.GetComponent<Text>();
		_shop_mini_buttons.gameObject.SetActive(false);
		
		if(_shop_env != null) {
			Destroy(_shop_env.gameObject);
			_shop_env = null;
		}
		
		_shop_env = Instantiate(prefab_shop_env, prefab_shop_env.transform.localPosition, new Quaternion(0f,0f,0f,1f));
		_shop_env.transform.parent = transform;
		_shop_env.transform.localPosition = prefab_shop_env.transform.localPosition;
		_shop_env.transform.localRotation = prefab_shop_env.transform.localRotation;
		
		if(_shop_item != null) {
			Destroy(_shop_item.gameObject);
			_shop_item = null;
		}
		
		Transform shop_item = Instantiate(prefab_shop_item, new Vector3(0f,0f,0f), new Quaternion(0f,0f,0f,1f));
		shop_item.gameObject.SetActive(false);
		shop_item.transform.parent = canvas.transform;
		
		// The card is pinned to the canvas's top-right corner by its anchors and sits 220 units
		// left of and 130 below it.
		RectTransform rect = shop_item.GetComponent<RectTransform>();
		Vector2 pos = rect.anchoredPosition;
		rect.anchorMin = new Vector2(1f,1f);
		rect.anchorMax = new Vector2(1f,1f);
		rect.pivot = new Vector2(0.5f,0.5f);
		rect.transform.localScale = new Vector3(1f,1f,1f);
		rect.anchoredPosition = new Vector2(-220f, -130f);
		
		shop_item.gameObject.GetComponent<canvas_button>().canvas = null;
		shop_item.gameObject.GetComponent<canvas_button>().camera = null;
		_shop_item = shop_item.gameObject.GetComponent<shop_item>();
		_shop_item.set_size(140f);
		
		// The card starts with a locally built descriptor; update_shop_item_descriptor swaps in
		// the selected item's descriptor from set_page_items below and again on the first Update.
		descriptor = new shop_item_descriptor();
		descriptor.coins_price = 15000f;
		descriptor.title = "pippo";
		descriptor.short_description = "item";
		descriptor.long_description = "this item blah blah";
		
		_shop_item.descriptor = descriptor;
		
		_shop_item.init();
		_shop_item._id = 0;
		_shop_item.receiver = transform;
		_shop_item.gameObject.SetActive(true);
		
		start_positions = new Vector3[100];
		start_angles = new float[100];
		items = new Transform[100];
		grays = new Transform[100];
		descriptors = new shop_item_descriptor [100];
		offset = new float[6];
		index = new int[6];
		offset_dmp = new float[6];
		target_offset = new float[6];
		
		// previous_page 0 matches no page, so the first generate_character always builds a model.
		previous_page = 0;
		current_page = 1;
		shop_items = parms.gameObject.GetComponent<actor_shop_items>();
		
		// set_page_items already calls set_indices and generate_character; the calls after it run
		// them again, and the model is rebuilt once more because the armour page always rebuilds.
		clear_items();
		set_page_items();
		generate_character();
		set_indices();
	}
	
	/// <summary>
	/// Folds the mini panel if it is open; nothing else is torn down.
	/// </summary>
	public void close() {
		if(_shop_mini != null && _shop_mini.gameObject.activeSelf) {
			_shop_mini.gameObject.GetComponent<short_shop_item>().fold();
		}
	}

	// Use this for initialization
	void Start () {
	}
	
	public void button_buy_charge(int _id) {
	}
	
	/// <summary>
	/// Does nothing when the sku is already owned or the coins are below the price. Otherwise the
	/// price, truncated to an int, is subtracted, ownership is recorded and saved, and the slot's
	/// gray marker is shown; the marker is found through the card's _id, which
	/// update_shop_item_descriptor sets to the slot. Example: price 15000 with 20000 coins leaves
	/// 5000.
	/// </summary>
	public void button_buy(Transform caller) {
		shop_item si = caller.GetComponent<shop_item>();
		int[] count = _gamedata.plr_data.collectibles_count;
		if(_gamedata.plr_data.check_bought(si.descriptor.sku_id) || count[(int)ItemType.ITEM_COIN] < si.descriptor.coins_price) {
			return;
		}
		count[(int)ItemType.ITEM_COIN] -= (int)si.descriptor.coins_price;
		_gamedata.plr_data.set_bought(si.descriptor.sku_id);
		_gamedata.plr_data.save(_gamedata.get_save_wrapper());
		grays[si._id].gameObject.SetActive(true);
		si.descriptor.bought_update = true;
	}
	
	// A skippable task's skip button: its coins price completes the task.
	public void button_skip(Transform caller) {
		shop_item si = caller.GetComponent<shop_item>();
		int[] count = _gamedata.plr_data.collectibles_count;
		// With too few coins nothing happens; the price is truncated to an int before it is
		// subtracted.
		if(count[(int)ItemType.ITEM_COIN] >= si.descriptor.coins_price) {
			count[(int)ItemType.ITEM_COIN] -= (int)si.descriptor.coins_price;
			si.skip_off();
		}
	}
	
	/// <summary>
	/// Equips _id on the current page, then set_indices copies it into index[current_page] before
	/// generate_character reads that index.
	/// </summary>
	public void button_set(int _id) {
		assign_current_id(_id);
		set_indices();
		generate_character();
	}
	
	public void fold_all(int _exclude) {
	}
	
	/// <summary>
	/// Outside the characters page the preview uses the player's own character; on it, the browsed
	/// slot.
	/// </summary>
	private void generate_character() {
		int id = index[current_page];
		if(current_page != UI_PAGE_CHARACTERS) {
			id = _gamedata.plr_data.current_character;
		}
		
		// The model is rebuilt on a page change and on every call on the armour and characters
		// pages, where the browsed slot picks the mesh itself; staying on any other page keeps the
		// model and only swaps gear.
		if(current_page != previous_page || current_page == UI_PAGE_ARMOUR || current_page == UI_PAGE_CHARACTERS) {
			actor_character cha = parms.gameObject.GetComponent<actor_shop_items>().characters[id].gameObject.GetComponent<actor_character>();
			
			if(chr != null) {
				Destroy(chr.gameObject);
				chr = null;
			}
			
			// The skin comes from the browsed slot on the armour page and from the equipped armour
			// elsewhere; the characters page uses the naked model instead.
			int sk = index[current_page];
			if(current_page != UI_PAGE_ARMOUR) {
				sk = _gamedata.plr_data.current_armour;
			}
			chr = Instantiate((current_page == UI_PAGE_CHARACTERS) ? cha.naked : cha.skins[sk], new Vector3(0f, 0f, 0f), Quaternion.Euler(0f,180f,0f));
		}
		
		// Shield and weapon follow the browsed slot on their own pages and the equipped ones
		// elsewhere.
		int id_shi = _gamedata.plr_data.current_shield;
		if(current_page == UI_PAGE_SHIELD) {
			id_shi = index[current_page];
		}

		int id_wea = _gamedata.plr_data.current_weapon;
		if(current_page == UI_PAGE_WEAPON) {
			id_wea = index[current_page];
		}
		
		if(current_page == UI_PAGE_CHARACTERS) {
			chr.gameObject.GetComponent<actor>().set_dress(false);
		}
		chr.gameObject.GetComponent<actor>().set_shield(id_shi);
		chr.gameObject.GetComponent<actor>().set_weapon(id_wea);
		chr.gameObject.GetComponent<actor>().set_shop(true);
		// The model was kept here, so the new gear is worn and its shop animation played at once.
		// Example: picking another shield on the shield page calls set_shield with the new slot,
		// then wear_shield and plays shop_shield.
		if(current_page == previous_page) {
			if(current_page == UI_PAGE_SHIELD) {
				chr.gameObject.GetComponent<actor>().wear_shield();
				chr.gameObject.GetComponent<actor>().play_anim("shop_shield");
			}

			if(current_page == UI_PAGE_WEAPON) {
				chr.gameObject.GetComponent<actor>().wear_weapon();
				chr.gameObject.GetComponent<actor>().play_anim("shop_sword");
			}
		}
		
		// A freshly built model gets its start animation for the page and is placed at the
		// turntable origin; the magnet page shares the sword animation.
		if(current_page != previous_page || current_page == UI_PAGE_ARMOUR || current_page == UI_PAGE_CHARACTERS) {
			switch(current_page) {
			case UI_PAGE_ARMOUR:
				chr.gameObject.GetComponent<actor>().set_init_anim("shop_armour");
				break;
			case UI_PAGE_SHIELD:
				chr.gameObject.GetComponent<actor>().set_init_anim("shop_shield");
				break;
			case UI_PAGE_WEAPON:
			case UI_PAGE_MAGNET:
				chr.gameObject.GetComponent<actor>().set_init_anim("shop_sword");
				break;
			case UI_PAGE_CHARACTERS:
				chr.gameObject.GetComponent<actor>().set_init_anim("shop_naked");
				break;
			}
			chr.transform.parent = _man;
			chr.transform.localPosition = new Vector3(0f,0f,0f);
			chr.transform.localRotation = Quaternion.Euler(0f,0f,0f);
			chr.name = "character";
		}
		
		// Updated last because both rebuild checks above compare against the page of the previous
		// call.
		previous_page = current_page;
	}
	
	/// <summary>
	/// The magnet page has no equipped field, so nothing is stored for it.
	/// </summary>
	private void assign_current_id(int _id) {
		switch(current_page) {
		case UI_PAGE_ARMOUR:
			_gamedata.plr_data.current_armour = _id;
			break;
		case UI_PAGE_SHIELD:
			_gamedata.plr_data.current_shield = _id;
			break;
		case UI_PAGE_WEAPON:
			_gamedata.plr_data.current_weapon = _id;
			break;
		case UI_PAGE_CHARACTERS:
			_gamedata.plr_data.current_character = _id;
			break;
		}
	}
	
	/// <summary>
	/// Destroy only takes effect at the end of the frame, so childCount and the child indexes stay
	/// fixed while this loop runs.
	/// </summary>
	private void clear_items() {
		// get them by name then
		for(int i = 0; i < _items.childCount; i++) {
			Transform transf = _items.GetChild(i);
			
			if(transf.name.Contains("selected")) {
				continue;
			}
			
			Destroy(transf.gameObject);
		}
	}
	
	/// <summary>
	/// Loads the equipped slot of the current page into index[current_page] and moves the selected
	/// marker over it with the row's 0.4 spacing, so slot 2 puts it at x 0.4. The magnet page
	/// leaves index untouched.
	/// </summary>
	private void set_indices() {

		legenda.gameObject.SetActive(false);

		switch(current_page) {
		case UI_PAGE_ARMOUR:
			index[current_page] = _gamedata.plr_data.current_armour;
			_current.transform.localPosition = new Vector3(-0.4f + _gamedata.plr_data.current_armour * 0.4f, 0f, -0.1f);
			break;
		case UI_PAGE_SHIELD:
			index[current_page] = _gamedata.plr_data.current_shield;
			_current.transform.localPosition = new Vector3(-0.4f + _gamedata.plr_data.current_shield * 0.4f, 0f, -0.1f);
			break;
		case UI_PAGE_WEAPON:
			index[current_page] = _gamedata.plr_data.current_weapon;
			_current.transform.localPosition = new Vector3(-0.4f + _gamedata.plr_data.current_weapon * 0.4f, 0f, -0.1f);
			break;
		case UI_PAGE_CHARACTERS:
			index[current_page] = _gamedata.plr_data.current_character;
			_current.transform.localPosition = new Vector3(-0.4f + _gamedata.plr_data.current_character * 0.4f, 0f, -0.1f);
			_shop_mini.gameObject.GetComponent<short_shop_item>().alert = false;
			break;
		}
		_shop_mini.gameObject.GetComponent<short_shop_item>().fold();
		
		// Row target for that slot: slot 3 gives -0.6, which Update turns into a row x of 0.2 -
		// 0.6 = -0.4 once the damping settles.
		target_offset[current_page] = -(index[current_page] * 0.2f);
		
		update_shop_item_descriptor();
	}
	
	/// <summary>
	/// Points the info card at the descriptor and slot of index[current_page], so that index must
	/// be a filled slot of the current page.
	/// </summary>
	private void update_shop_item_descriptor() {
		legenda.gameObject.SetActive(false);
		
		_shop_item.descriptor = descriptors[index[current_page]];
		
		_shop_item.override_icon = UI_A_BTN_ARMOUR + current_page;
		_shop_item.init();
		_shop_item._id = index[current_page];
		
		// All five info panels are hidden, then only the current page's panel is shown and filled
		// from the row item's component; the characters and magnet pages show none.
		Transform info = _shop_item.transform.Find("armour_info");
		Transform info_w = _shop_item.transform.Find("weapon_info");
		Transform info_s = _shop_item.transform.Find("shield_info");
		Transform info_o = _shop_item.transform.Find("owl_info");
		Transform info_c = _shop_item.transform.Find("char_info");
		info.gameObject.SetActive(false);
		info_w.gameObject.SetActive(false);
		info_s.gameObject.SetActive(false);
		info_o.gameObject.SetActive(false);
		info_c.gameObject.SetActive(false);
		
		Transform shown_item = items[index[current_page]];
		actor_weapon aw = shown_item.gameObject.GetComponent<actor_weapon>();
		actor_shield ash = shown_item.gameObject.GetComponent<actor_shield>();
		actor_armour aa = shown_item.gameObject.GetComponent<actor_armour>();
		switch(current_page) {
		case UI_PAGE_CHARACTERS:
			break;
		case UI_PAGE_ARMOUR:
			info.gameObject.SetActive(true);
			
			if(aa != null) {
				// check magnet, and other magic powers!
				info.transform.Find("magnet").gameObject.SetActive(aa.has_magnet);
			}
			break;
		case UI_PAGE_WEAPON:
			info_w.gameObject.SetActive(true);
			
			if(aw != null) {
				// check magnet, and other magic powers!
				info_w.transform.Find("magnet").gameObject.SetActive(aw.has_magnet);
				info_w.transform.Find("neverloose").gameObject.SetActive(aw.never_loose);
				info_w.transform.Find("power").transform.Find("text").gameObject.GetComponent<Text>().text = aw.damage.ToString();
			}
			break;
		case UI_PAGE_SHIELD:
			info_s.gameObject.SetActive(true);
			
			if(ash != null) {
				// check magnet, and other magic powers!
				info_s.transform.Find("magnet").gameObject.SetActive(ash.has_magnet);
				info_s.transform.Find("neverloose").gameObject.SetActive(ash.never_loose);
				info_s.transform.Find("duration").transform.Find("text").gameObject.GetComponent<Text>().text = ash.duration_time.ToString();
			}
			break;
		}
	}
	
	public void mini_folded() {
	}
	
	/// <summary>
	/// Only acts on the armour page, where it turns on every wing renderer of the preview model.
	/// </summary>
	public void mini_unfolded() {
		if(current_page == UI_PAGE_ARMOUR) {
			// show the wings according to item
			Transform[] items = chr.GetComponentsInChildren<Transform>();
			foreach(Transform item in items) {
				if(item.name.Contains("Wings")) {
					item.gameObject.GetComponent<SkinnedMeshRenderer>().enabled = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the row for current_page after clear_items has removed the old one. Each slot gets
	/// the item, a shadow and a gray owned marker at x = -0.4 + i * 0.4, so slots 0, 1 and 2 sit at
	/// -0.4, 0 and 0.4. The magnet page has no source array, so items_count stays 0.
	/// </summary>
	private void set_page_items() {
		Transform[] transfs = null;
		items_count = 0;
		
		_shop_mini.gameObject.SetActive(true);
		switch(current_page) {
		case UI_PAGE_ARMOUR:
			transfs = shop_items.armours;
			_shop_mini_icon.sprite = icons[1];
			break;
		case UI_PAGE_SHIELD:
			transfs = shop_items.shields;
			_shop_mini_icon.sprite = icons[2];
			break;
		case UI_PAGE_WEAPON:
			transfs = shop_items.weapons;
			_shop_mini_icon.sprite = icons[3];
			break;
		case UI_PAGE_CHARACTERS:
			transfs = shop_items.characters;
			_shop_mini.gameObject.SetActive(false);
			break;
		}
		
		if(transfs != null) {
			for(int i = 0; i < transfs.Length; i++) {
				Transform transf = null;
				Vector3 sca = new Vector3(1f,1f,1f);
				
				if(current_page == UI_PAGE_MAGNET) {
					sca = new Vector3(1.5f,1.5f,1.5f);
				}
				
				// Character slots show naked models at 0.75 scale with wings hidden, each started
				// at a random point of its idle animation so the row does not move in step.
				if(current_page == UI_PAGE_CHARACTERS) {
					_gamedata.wear_shield = false;
					_gamedata.wear_weapon = false;
					
					actor_character cha = transfs[i].gameObject.GetComponent<actor_character>();
					transf = Instantiate(
						cha.naked, 
						new Vector3(0f,0f,0f),
						Quaternion.Euler(0f,180f,0f));
					transf.gameObject.GetComponent<actor>().set_dress(false);
					transf.gameObject.GetComponent<actor>().set_shop(true);
					
					sca = new Vector3(0.75f,0.75f,0.75f);
					Transform[] items = transf.GetComponentsInChildren<Transform>();
					foreach(Transform item in items) {
						if(item.name.Contains("Wings")) {
							item.gameObject.GetComponent<SkinnedMeshRenderer>().enabled = false;
						}
					}
					
					Animator anima = transf.GetComponent<Animator>();
					anima.Play("Idle",-1,Random.value);
					
					Animation anim = transf.gameObject.GetComponent<Animation>();
					if(anim != null) {
						foreach(AnimationState state in anim) {
							// Each legacy animation state gets a speed between 0.75 and 1.25 and a
							// start time within the first 4 seconds.
							state.speed = 0.75f + Random.value * 0.5f;
							state.time = Random.value * 4f;
						}
					}
				}
				else {
					transf = Instantiate(transfs[i], 
						new Vector3(-0.4f + i * 0.4f, 0f, 0f),
						new Quaternion(0f,0f,0f,1f));
				}
				
				transf.transform.parent = _items.transform;
				transf.transform.localPosition = new Vector3(-0.4f + i * 0.4f, 0f, 0f);
				transf.transform.localRotation = new Quaternion(0f,0f,0f,1f);
				transf.transform.localScale = sca;

				// Copies with a legacy Animation play their shop clip when they have one, with the
				// same random speed and time as above.
				Animation anim2 = transf.gameObject.GetComponent<Animation>();
				if(anim2 != null) {
					AnimationClip clip = anim2.GetClip("shop");
					if(clip != null) {
						anim2.Play("shop");
					}
					
					foreach(AnimationState state in anim2) {
						state.speed = 0.75f + Random.value * 0.5f;
						state.time = Random.value * 4f;
					}
				}
				
				// The shadow sits 0.05 below the slot and keeps the prefab's own rotation and
				// scale.
				Transform item_shadow = Instantiate(item_shadow_prefab, 
					new Vector3(-0.4f + i * 0.4f, 0f, 0f),
					new Quaternion(0f,0f,0f,1f));
				item_shadow.transform.parent = _items.transform;
				item_shadow.transform.localPosition = new Vector3(-0.4f + i * 0.4f, -0.05f, 0f);
				item_shadow.transform.localRotation = item_shadow_prefab.localRotation;
				item_shadow.transform.localScale = item_shadow_prefab.localScale;
				
				actor_weapon aw = transf.gameObject.GetComponent<actor_weapon>();
				actor_shield ash = transf.gameObject.GetComponent<actor_shield>();
				actor_armour aa = transf.gameObject.GetComponent<actor_armour>();
				actor_character ac = transfs[i].gameObject.GetComponent<actor_character>();
				
				// The marker stores its slot in gray_id so Update can map a tap on it back to the
				// slot; its z of -0.099 sits next to the selected marker's -0.1.
				Transform item_gray = Instantiate(item_current_gray_prefab, 
					new Vector3(0f,0f,0f),
					new Quaternion(0f,0f,0f,1f));
				item_gray.gameObject.GetComponent<gray_id>()._id = i;
				
				item_gray.transform.parent = _items.transform;
				item_gray.transform.localPosition = new Vector3(-0.4f + i * 0.4f, 0f, -0.099f);
				item_gray.transform.localRotation = item_current_gray_prefab.localRotation;
				item_gray.transform.localScale = item_current_gray_prefab.localScale;
				
				// Gameplay components on the copies are disabled and only their descriptor is
				// kept; when several are present the later check wins. The character descriptor is
				// read from the source prefab, since the row shows its naked model instead.
				if(aw != null) {
					aw.enabled = false;
					descriptors[i] = aw.shop_item;
				}
				if(ash != null) {
					ash.enabled = false;
					// Shields are lifted to y 0.125; start_positions records this, so the bobbing
					// keeps the lift.
					transf.transform.localPosition = new Vector3(-0.4f + i * 0.4f, 0.125f, 0f);
					descriptors[i] = ash.shop_item;
				}
				if(aa != null) {
					aa.enabled = false;
					descriptors[i] = aa.shop_item;
				}
				if(ac != null) {
					descriptors[i] = ac.shop_item;
				}
				
				// If a descriptor has no sku, the instance name without its clone suffix is used
				// instead. The sku must be "id_" followed by an integer, or int.Parse throws.
				if(descriptors[i].sku == null || descriptors[i].sku.Length <= 0) {
					descriptors[i].sku = transf.gameObject.name.Replace("(Clone)", string.Empty);
				}
				if(descriptors[i].sku != null && descriptors[i].sku.Length > 0) {
					// Example: sku id_12 becomes 12. Every occurrence of id_ is removed, not only
					// a prefix.
					string str = descriptors[i].sku.Replace("id_", string.Empty);
					descriptors[i].sku_id = int.Parse(str);
				}
				
				// The gray marker stays visible only for items the player already owns.
				if(!_gamedata.plr_data.check_bought(descriptors[i].sku_id)) {
					item_gray.gameObject.SetActive(false);
				}
				descriptors[i].buy_short = true;
				
				items[i] = transf.transform;
				grays[i] = item_gray.transform;
				
				start_positions[i] = transf.transform.localPosition;
				// Random phase from 0 to 360, added to the time in Update's sine terms so the
				// items sway out of step.
				start_angles[i] = Random.value * 360f;
			}
			
			items_count = transfs.Length;
		}
		
		// generate_character sees a page change here when the page differs from the last one, so
		// switching pages rebuilds the model.
		set_indices();
		generate_character();
	}
	
	public void legenda_show_hide() {
		if(legenda.gameObject.activeSelf) {
			legenda.gameObject.SetActive(false);
		}
		else {
			legenda.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Ignored while the white fade runs. Each page button clears the row before set_page_items
	/// builds the new one.
	/// </summary>
	public void button_click(int[] fn) {
		if(_gamedata.fade_white > 0f) {
			return;
		}
		
		switch(fn[0]) {
		case UI_A_BTN_LEGENDA:
			legenda_show_hide();
			break;
		case UI_BTN_ARMOUR:
			
			clear_items();
			
			current_page = UI_PAGE_ARMOUR;
			set_page_items();
			break;
		case UI_BTN_SHIELD:
			clear_items();
			
			current_page = UI_PAGE_SHIELD;
			set_page_items();
			break;
		case UI_BTN_WEAPON:
			clear_items();
			
			current_page = UI_PAGE_WEAPON;
			set_page_items();
			break;
		case UI_BTN_MAGNET:
			clear_items();
			
			current_page = UI_PAGE_MAGNET;
			set_page_items();
			break;
		case UI_BTN_CHARACTERS:
			clear_items();
			
			current_page = UI_PAGE_CHARACTERS;
			set_page_items();
			break;
		case UI_A_BTN_AR:
			break;
		}
	}
	
	
	// Update is called once per frame
	void Update () {
		// The clip plays once, on the frame the countdown crosses zero; the outer check then stays
		// false until enter resets it.
		if(welcome_wait > 0f) {
			welcome_wait -= Time.deltaTime;
			if(welcome_wait <= 0f) {
				gameObject.GetComponent<AudioSource>().PlayOneShot(jafar);
			}
		}
		
		// The card is refreshed once more on the first frame after enter.
		if(_first_update) {
			update_shop_item_descriptor();
			_first_update = false;
		}
		
		// Row x is 0.2 plus the page's offset, so an offset of -0.4 puts the row at -0.2.
		Vector3 row_position = _items.transform.localPosition;
		row_position.x = 0.2f + offset[current_page];
		_items.transform.localPosition = row_position;

		// Each item sways up to 10 degrees of yaw and bobs up to 0.025 above its start, driven by
		// real time so the time scale does not affect it; positions are rewritten from
		// start_positions every frame.
		for(int i = 0; i < items_count; i++) {
			Transform transf = items[i];
			transf.transform.localRotation = Quaternion.Euler(
				0,
				Mathf.Sin(Time.realtimeSinceStartup+start_angles[i]) * 10f,
				0);
			
			Vector3 start_pos = start_positions[i];
			start_pos.y += Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup/1.75f+start_angles[i]) * 0.025f);
			
			transf.transform.localPosition = start_pos;
		}

		Vector2 treshold = new Vector2(
			parms.player_swipe_h_threshold,
			parms.player_swipe_v_threshold);
		
		// The click is projected to the row's depth; if the ray hits the row's BoxCollider within
		// 10 units, the hit point replaces it and the press counts as a row press.
		Camera cam = this.camera;
		Vector3 screen = cam.WorldToScreenPoint(_items.transform.position);
		Vector2 click = input_class.get_click_pos();
		Vector3 world_click = cam.ScreenToWorldPoint(new Vector3(click.x, click.y, screen.z - cam.nearClipPlane));
		Ray ray_click = cam.ScreenPointToRay(new Vector3(click.x, click.y, 100f));
		
		RaycastHit hit;
		BoxCollider col = _items.GetComponent<BoxCollider>();
		int type = UI_AREA_CHARACTER;
		
		if(col.Raycast(ray_click, out hit, 10f)) {
			world_click = hit.point;
			
			type = UI_AREA_ITEMS;
		}
		// A drag keeps the area it began in, wherever the finger moves.
		if(pressed) {
			type = drag_area;
		}
		
		// On the first frame of a press the start values for the area are stored, then the tap is
		// tested against the row's marker objects.
		if(input_class.get_click(0) == true) {
			if(pressed == false) {
				drag_start = world_click;
				_gamedata.drag_time = 0f;
				
				switch(type) {
				case UI_AREA_CHARACTER:
					drag_angle_start = man_angle / 360f;
					break;
				case UI_AREA_ITEMS:
					drag_offset_start = offset[current_page];
					target_offset[current_page] = offset[current_page];
					break;
				}
				
				pressed = true;
				drag_area = type;
				prev_pos = click;
				swipe = new Vector2(0f,0f);
				swiped = false;
				swipe_time = 0f;
				
				// A tap on a child whose name contains current and that has a SphereCollider
				// equips that child's slot and ends the press, so the tap does not also drag.
				for(int i = 0; i < _items.childCount; i++) {
					Transform transf = _items.GetChild(i);
					
					if(transf.name.Contains("current") == false) {
						continue;
					}
					
					SphereCollider co = transf.GetComponent<SphereCollider>();
					if(co != null && co.Raycast(ray_click, out hit, 10f)) {
						int id = transf.gameObject.GetComponent<gray_id>()._id;
						
						assign_current_id(id);
						set_indices();
						generate_character();
						
						type = UI_AREA_NONE;
						pressed = false;
						break;
					}
				}
			}
			else {
				swipe_time += Time.deltaTime;
				
				// swipe sums pixel movement as previous minus current, so a drag to the right
				// makes swipe.x negative.
				swipe.x += prev_pos.x - click.x;
				swipe.y += prev_pos.y - click.y;
				prev_pos = click;

				switch(type) {
				case UI_AREA_CHARACTER:
					// The angle is kept in turns, one world unit of horizontal drag being a full
					// turn. Example: starting at 90 degrees (0.25) and dragging 0.5 right gives
					// 0.75, so 270 degrees.
					target_angle = (world_click.x - drag_start.x) + drag_angle_start;
					man_angle = target_angle * 360f;
					angle_dmp = 0.0f;
					break;
				case UI_AREA_ITEMS:
					// The row follows the finger one to one, and the damping velocity is zeroed so
					// the glide after release starts from rest.
					target_offset[current_page] = (world_click.x - drag_start.x) + drag_offset_start;
					offset[current_page] = target_offset[current_page];
					offset_dmp[current_page] = 0.0f;
					break;
				}
				
				if(swiped == false) {
					Vector2 diff = swipe;
					diff.x /= Screen.width;
					diff.y /= Screen.height;
					
					// Screen size in centimetres from pixels over dpi: 1080 pixels at 432 dpi is
					// 2.5 inches, 6.35 cm. A dpi of 0 gives infinity by float division, and these
					// values are only used inside the check below.
					float width_cm = Screen.width/Screen.dpi * 2.54f;
					float height_cm = Screen.height/Screen.dpi * 2.54f;
					
					// Where dpi is known the swipe is converted from screen fractions to
					// centimetres and the centimetre thresholds are taken; otherwise the plain
					// thresholds stay.
					if(Screen.dpi != 0) {
						// we are on mobile
						diff.x *= width_cm;
						diff.y *= height_cm;
						
						treshold = new Vector2(
							parms.player_swipe_h_threshold_cm,
							parms.player_swipe_v_threshold_cm);
					}
					else {
						treshold = new Vector2(
							parms.player_swipe_h_threshold,
							parms.player_swipe_v_threshold);
					}
				}
			}
		}
		else {
			// On release of a row drag the shown slot snaps. A move of more than 0.1 sets it to
			// floor(-target / 0.2), plus one when the row moved left. Example: from -0.2 to -0.55,
			// 2.75 floors to 2 and the left move gives 3; from -0.2 to -0.09 it floors to 0.
			// Smaller moves keep the old slot.
			if(pressed == true && swiped == false) {
				if(type == UI_AREA_ITEMS) {
					int old_index = index[current_page];
					
					if(Mathf.Abs(offset[current_page] - drag_offset_start) > 0.1f) {
						index[current_page] = Mathf.FloorToInt(-target_offset[current_page] / 0.2f);
						if(offset[current_page] < drag_offset_start) {
							index[current_page]++;
						}
					}
					
					// Limited to the filled slots of the page.
					index[current_page] = Mathf.Clamp(index[current_page],0,items_count-1);
					
					if(index[current_page] != old_index) {
						generate_character();
					}
					
					update_shop_item_descriptor();
					// The row then glides to the slot's offset through the SmoothDamp below.
					target_offset[current_page] = -(index[current_page] * 0.2f);
				}
			}
			pressed = false;
			swipe = new Vector2(0f,0f);
			swiped = false;
			
			// While nothing is pressed the offset eases toward its target with a smooth time of
			// 0.125 seconds and a top speed of 500.
			offset[current_page] = Mathf.SmoothDamp(offset[current_page], target_offset[current_page], ref offset_dmp[current_page], 0.125f, 500f);
		}
		
		// The turntable rotation is applied every frame, pressed or not.
		_man.transform.localRotation = Quaternion.Euler(0f, -man_angle, 0f);
	}
}
