/*
 * Builds and drives the in-game Unity canvas HUD. Start clones fixed pools of ten slots each for
 * items, weapons and collectibles, and one debug row per named _keys value, giving each button
 * this canvas and camera. update_items hides every pooled slot, then shows and positions the slots
 * that match entries of the passed item array, going by key state and counts in the shared
 * game_data singleton. button_click turns integer codes into description, map, save or debug-panel
 * actions. Update decays two slide phases whose sine offsets the inventory and status panels;
 * inventory_on and inventory_off swap visible panels and restart those slides. Start must run
 * first, since it sets _gamedata and _explorer.
 */
using UnityEngine;
using UnityEngine.UI;

public class hud : MonoBehaviour
{
    public Transform    prefab_memtest;
    /// <summary>
    /// Row prefabs for the debug panels: keytest rows are made in Start, coltest rows in
    /// set_debug_collectibles and jumptest rows in set_debug_jumps.
    /// </summary>
    public Transform    prefab_coltest;
    public Transform    prefab_keytest;
    public Transform    prefab_jumptest;
    /// <summary>
    /// Slot prefabs, each cloned ten times in Start to fill the items, weapons and collectibles
    /// pools.
    /// </summary>
    public Transform    prefab_item;
    public Transform    prefab_weapon;
    public Transform    prefab_collectible;
    public Transform    btn_inventory;
    public Transform    inventory;
    public Transform    inventory_weapons;
    public Transform    inventory_items;
    public Transform    inventory_collectibles;
    public Transform    inventory_map;
    public Text         map_name;
    public Text         map_floor;
    public Transform    btn_map;
    public Transform    btn_inv;
    public Transform    lifebar;
    public Transform    coins;
    public Transform    keys;
    public Transform    tutorial;
    public Transform    joypad;
    public Transform    joypad_btn_menu;
    public Transform    item_pnl;
    public Transform    mesh_map;
    /// <summary>
    /// Its Camera component is given to every canvas_button created here, along with this object's
    /// Canvas.
    /// </summary>
    public Transform    camera;
    public Transform    joypad_item;
    public Transform    joypad_lever;
    public hud_island_name island_name;

    /// <summary>
    /// Debug containers, hidden at the end of Start and shown or hidden together by button code 30.
    /// </summary>
    public Transform    dbg_mems;
    public Transform    dbg_keys;
    public Transform    dbg_collectibles;
    public Transform    dbg_jumps;
    public Transform    dbg_save;
    public Text         hud_map_name;
    public Text         hud_map_floor;
    public Transform    hud_item_description;
    /// <summary>
    /// One keytest per named _keys value in 1..250, in ascending numeric order; it is left
    /// unassigned when no value in that range is named.
    /// </summary>
    keytest[]           g_keys;
    coltest[]           g_cols;
    jumptest[]          g_jumps;
    /// <summary>
    /// Fixed pools of ten slots each, reused by update_items instead of instantiating, so at most
    /// ten of each kind can be placed.
    /// </summary>
    Transform[]         weapons;
    Transform[]         items;
    Transform[]         collectibles;
    game_data           _gamedata;
    explorer            _explorer;
    /// <summary>
    /// Slide phases set to 1 by inventory_on and inventory_off and decayed to 0 in Update at 5 per
    /// second; Update feeds their sine into panel offsets.
    /// </summary>
    float               items_in;
    float               stuff_in;
    /// <summary>
    /// Index of the first visible keytest row, moved by 20 with PageUp/PageDown and by 1 with the
    /// scroll wheel.
    /// </summary>
    int                 cur_keys_offset;
    /// <summary>
    /// Flipped by button code 1 to choose between map_on and map_off.
    /// </summary>
    bool                map_status;
    // Start is called before the first frame update
    void Start()
    {
        _gamedata = game_data.Instance();
        // The explorer is read from the parent object, so the HUD has to sit directly under the
        // object that carries it; otherwise GetComponent returns null.
        _explorer = transform.parent.gameObject.GetComponent<explorer>();
        
        // collectibles
        collectibles = new Transform[10];
        for (int r = 0; r < collectibles.Length; r++)
        {
            Transform rInst = Instantiate(prefab_collectible,new Vector3(0,0,0),new Quaternion(0,0,0,0));
            collectibles[r] = rInst;
            // SetParent keeps the world transform by default, which alters local scale and
            // rotation; the next two lines reset them to unit scale and identity.
            rInst.SetParent(inventory_collectibles.transform);
            rInst.transform.localScale = new Vector3(1,1,1);
            // Instantiate received an all-zero quaternion, so the identity rotation is set here
            // after parenting.
            rInst.transform.localRotation = new Quaternion(0,0,0,1);
            // The child button must be named "itm" in the collectible prefab, or Find returns
            // null; item and weapon prefabs use a child named "wpn".
            rInst.transform.Find("itm").gameObject.GetComponent<canvas_button>().canvas = gameObject.GetComponent<Canvas>();
            rInst.transform.Find("itm").gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();
        }

        // items
        items = new Transform[10];
        for (int r = 0;r < items.Length; r++)
        {
            Transform rInst = Instantiate(prefab_item,new Vector3(0,0,0),new Quaternion(0,0,0,0));
            items[r] = rInst;
            rInst.SetParent(inventory_items.transform);
            items[r].transform.Find("wpn").gameObject.GetComponent<canvas_button>().canvas = gameObject.GetComponent<Canvas>();
            items[r].transform.Find("wpn").gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();
            rInst.transform.localScale = new Vector3(1,1,1);
            rInst.transform.localRotation = new Quaternion(0,0,0,1);
        }

        // weapons
        weapons = new Transform[10];
        for (int r = 0;r < weapons.Length; r++)
        {
            Transform rInst = Instantiate(prefab_weapon,new Vector3(0,0,0),new Quaternion(0,0,0,0));
            weapons[r] = rInst;
            rInst.SetParent(inventory_weapons.transform);
            weapons[r].transform.Find("wpn").gameObject.GetComponent<canvas_button>().canvas = gameObject.GetComponent<Canvas>();
            weapons[r].transform.Find("wpn").gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();
            rInst.transform.localScale = new Vector3(1,1,1);
            rInst.transform.localRotation = new Quaternion(0,0,0,1);
        }
        dbg_save.gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();

        // keytests
        int num_keys = 0;
        // A value counts as named when its ToString differs from its digits: C# returns the number
        // text for an enum value with no member, so (_keys)7 gives "7" unless some member equals
        // 7. Value 0 is never checked.
        for (int r = 1; r < 251; r++)
        {
            _keys k = (_keys)r;
            if (k.ToString() != null && k.ToString().Length > 0 && k.ToString().Equals(r.ToString()) == false)
            {
                num_keys++;
            }
        }

        // The first pass only counts, to size g_keys; this second pass repeats the same test so
        // each named key gets exactly one slot.
        if (num_keys > 0)
        {
            int pos_test = 0;
            float pos_y = 0;
            float pos_x = 0;

            g_keys = new keytest[num_keys];
            for (int r = 1; r < 251; r++)
            {
                _keys k = (_keys)r;
                if (k.ToString() != null && k.ToString().Length > 0 && k.ToString().Equals(r.ToString()) == false)
                {
                    Transform ti = Instantiate(prefab_keytest,new Vector3(0,0,0),new Quaternion(0,0,0,0));
                    ti.transform.SetParent(dbg_keys.transform);
                    RectTransform rto = ti.GetComponent<RectTransform>();
                    Vector2 posr = rto.anchoredPosition;
                    rto.transform.localScale = new Vector3(1,1,1);
                    ti.transform.Find("btn").gameObject.GetComponent<canvas_button>().canvas = gameObject.GetComponent<Canvas>();
                    ti.transform.Find("btn").gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();

                    ti.transform.Find("btn_add").gameObject.GetComponent<canvas_button>().canvas = gameObject.GetComponent<Canvas>();
                    ti.transform.Find("btn_add").gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();
                    
                    posr.x = pos_x;
                    posr.y = pos_y;
                    // Rows stack 30 units downward at x 0: the first row at y 0, the third at y
                    // -60.
                    pos_y += -30;

                    rto.anchoredPosition3D = new Vector3(posr.x,posr.y,0);
                    g_keys[pos_test] = ti.gameObject.GetComponent<keytest>();
                    // This link lets update_items attach rechargeable items to the row of their
                    // key.
                    g_keys[pos_test].operates_on_key = k;

                    pos_test++;
                }
            }
        }
        // All debug panels start hidden; button code 30 reveals them.
        dbg_collectibles.gameObject.SetActive(false);
        dbg_jumps.gameObject.SetActive(false);
        dbg_keys.gameObject.SetActive(false);
        dbg_save.gameObject.SetActive(false);
    }

    /// <summary>
    /// Adds one coltest row under dbg_collectibles for each item that is an NPC collectible or
    /// rechargeable, in array order, using the same count-then-fill passes and 30-unit spacing as
    /// the key rows.
    /// </summary>
    public void set_debug_collectibles(item[] _items)
    {
        int num_collectibles = 0;
        for (int rc = 0; rc < _items.Length; rc++)
        {
            if (_items[rc].npc_collectible == true || _items[rc].rechargeable == true)
            {
                num_collectibles++;
            }
        }
        if (num_collectibles > 0)
        {
            int pos_test = 0;
            float pos_y = 0;
            float pos_x = 0;

            g_cols = new coltest[num_collectibles];
            for (int rc = 0; rc < _items.Length; rc++)
            {
                if (_items[rc].npc_collectible == true || _items[rc].rechargeable == true)
                {
                    Transform ti = Instantiate(prefab_coltest,new Vector3(0,0,0),new Quaternion(0,0,0,0));
                    ti.transform.SetParent(dbg_collectibles.transform);
                    RectTransform rto = ti.GetComponent<RectTransform>();
                    Vector2 posr = rto.anchoredPosition;
                    rto.transform.localScale = new Vector3(1,1,1);
                    ti.transform.Find("btn_add").gameObject.GetComponent<canvas_button>().canvas = gameObject.GetComponent<Canvas>();
                    ti.transform.Find("btn_add").gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();
                    ti.transform.Find("btn_sub").gameObject.GetComponent<canvas_button>().canvas = gameObject.GetComponent<Canvas>();
                    ti.transform.Find("btn_sub").gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();
                    posr.x = pos_x;
                    posr.y = pos_y;
                    pos_y += -30;

                    rto.anchoredPosition3D = new Vector3(posr.x,posr.y,0);
                    g_cols[pos_test] = ti.gameObject.GetComponent<coltest>();
                    // The row is bound to the item's type, not to its index in _items.
                    g_cols[pos_test].type = _items[rc].type;

                    pos_test++;
                }
            }
        }
    }

    public void show_island_name(string t, string s)
    {
        // The label object is activated before show so that an object hidden earlier can display
        // again; hide_island_name only calls hide.
        island_name.gameObject.SetActive(true);
        island_name.show(t,s);
    }

    public void hide_island_name()
    {
        island_name.hide();
    }

    /// <summary>
    /// Adds one jumptest row per explorer jump whose target is not ISLAND_NONE, spaced 60 units
    /// apart; needs _explorer, which Start sets.
    /// </summary>
    public void set_debug_jumps()
    {
        island_jump[] jumps = _explorer.get_jumps();
        int num_jumps = 0;
        for (int rc = 0; rc < jumps.Length; rc++)
        {
            if (jumps[rc].jump != _island_type.ISLAND_NONE)
            {
                num_jumps++;
            }
        }
        
        if (num_jumps > 0)
        {
            int pos_test = 0;
            float pos_y = 0;
            float pos_x = 0;

            g_jumps = new jumptest[num_jumps];
            for (int rc = 0; rc < jumps.Length; rc++)
            {
                if (jumps[rc].jump != _island_type.ISLAND_NONE)
                {
                    Transform ti = Instantiate(prefab_jumptest,new Vector3(0,0,0),new Quaternion(0,0,0,0));
                    ti.transform.SetParent(dbg_jumps.transform);
                    RectTransform rto = ti.GetComponent<RectTransform>();
                    Vector2 posr = rto.anchoredPosition;
                    rto.transform.localScale = new Vector3(1,1,1);
                    ti.gameObject.GetComponent<canvas_button>().canvas = gameObject.GetComponent<Canvas>();
                    ti.gameObject.GetComponent<canvas_button>().camera = camera.gameObject.GetComponent<Camera>();
                    // The target island type travels as the button's int data, and the row's jump
                    // field holds the same island type.
                    ti.gameObject.GetComponent<canvas_button>().data = (int)jumps[rc].jump;
                    posr.x = pos_x;
                    posr.y = pos_y;
                    pos_y += -60;

                    rto.anchoredPosition3D = new Vector3(posr.x,posr.y,0);
                    g_jumps[pos_test] = ti.gameObject.GetComponent<jumptest>();
                    g_jumps[pos_test].jump = jumps[rc].jump;

                    pos_test++;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds three pools from itms. Each block hides its ten slots, counts matches to centre the
    /// layout, then fills slots 0, 1, 2 in array order. Items row: itm_collectible entries shown in
    /// inventory whose key is held and switched on, that are not NPC collectibles, with a count
    /// above 0. Collectibles column: NPC collectibles with a count above 0, showing that count.
    /// Weapons column: inventory entries that are neither kind of collectible and whose key is on.
    /// </summary>
    public void update_items(item[] itms)
    {
        int pos;

        if (items != null)
        {
            int num_items = 0;
        
            for (int r = 0; r < items.Length; r++)
            {
                items[r].gameObject.SetActive(false);
            }

            for (int i = 0; i < itms.Length; i++)
            {
                if (_gamedata._explorer.get_key(itms[i].key) == true &&
                    _gamedata.plr_data.collectibles_count[(int)itms[i].type] > 0)
                {
                    if (itms[i].hud_inventory == true && itms[i].itm_collectible == true)
                    {
                        num_items++;
                    }
                }
            }

            pos = 0;
            for (int r = 0;r < itms.Length; r++)
            {
                // The fill test adds the NPC flag and key_is_on checks below; a slot is used only
                // when every nested test passes.
                if (itms[r].hud_inventory == true && itms[r].itm_collectible == true && _gamedata._explorer.get_key(itms[r].key) == true)
                {
                    if (itms[r].npc_collectible == false)
                    {
                        if (_gamedata.key_is_on((int)itms[r].key) == true)
                        {
                            if (_gamedata.plr_data.collectibles_count[(int)itms[r].type] > 0)
                            {
                                hud_item itm = items[pos].gameObject.GetComponent<hud_item>();
                                if (itms[r].icon != null)
                                {
                                    itm.image.gameObject.GetComponent<Image>().sprite = itms[r].icon;
                                }
                                // Item slot clicks are sent to this HUD with the item type as
                                // data, while weapon slots send theirs to the explorer.
                                itm.image.gameObject.GetComponent<canvas_button>().receiver = transform;
                                itm.image.gameObject.GetComponent<canvas_button>().data = (int)itms[r].type;
                                RectTransform rt = items[pos].gameObject.GetComponent<RectTransform>();
                                // Centres the row on x 0: with num_items 3, x = -50 + 150 -
                                // pos*100 gives 100, 0 and -100 for slots 0, 1, 2.
                                rt.anchoredPosition3D = new Vector3(-50 + (num_items / 2f * 100) - pos*100,0,0);
                                items[pos].gameObject.SetActive(true);

                                pos++;
                            }
                        }
                    }
                }
            }
        }

        // collectibles
        if (collectibles != null)
        {
            // clear
            int num_collectibles = 0;
            for (int i = 0; i < collectibles.Length; i++)
            {
                collectibles[i].gameObject.SetActive(false);
            }

            // count
            for (int i = 0; i < itms.Length; i++)
            {
                if (_gamedata.plr_data.collectibles_count[(int)itms[i].type] <= 0)
                {
                    continue;
                }
                if (itms[i].hud_inventory == true && itms[i].npc_collectible == true)
                {
                    num_collectibles++;
                }
            }

            // fill
            pos = 0;
            for (int r = 0;r < itms.Length; r++)
            {
                if (itms[r].hud_inventory == true && itms[r].npc_collectible == true)
                {
                    if (_gamedata.plr_data.collectibles_count[(int)itms[r].type] > 0)
                    {
                        hud_collectible itm = collectibles[pos].gameObject.GetComponent<hud_collectible>();
                        if (itms[r].icon != null)
                        {
                            itm.image.gameObject.GetComponent<Image>().sprite = itms[r].icon;
                        }
                        itm.info.gameObject.SetActive(true);
                        itm.value.text = _gamedata.plr_data.collectibles_count[(int)itms[r].type].ToString();
                        RectTransform rt = collectibles[pos].gameObject.GetComponent<RectTransform>();
                        // Same centring, but vertical: with 2 collectibles, y = -50 + 100 -
                        // pos*100 gives 50 and -50.
                        rt.anchoredPosition3D = new Vector3(0,-50 + (num_collectibles / 2f * 100) - pos*100,0);
                        collectibles[pos].gameObject.SetActive(true);

                        pos++;
                    }
                }
            }
        }

        if (weapons != null)
        {
            int num_weapons = 0;
            for (int r = 0; r < weapons.Length; r++)
            {
                weapons[r].gameObject.SetActive(false);
            }

            for (int i = 0; i < itms.Length; i++)
            {
                if (_gamedata.key_is_on((int)itms[i].key) == true)
                {
                    if (itms[i].hud_inventory == true && itms[i].npc_collectible == false && itms[i].itm_collectible == false)
                    {
                        num_weapons++;
                    }
                }
            }

            // Each rechargeable item is passed to the first keytest row whose key matches; break
            // stops at that row. This reads g_keys, so it depends on the rows built in Start.
            for (int i = 0; i < itms.Length; i++)
            {
                if (itms[i].rechargeable == true)
                {
                    for (int j = 0; j < g_keys.Length; j++)
                    {
                        if (g_keys[j].operates_on_key == itms[i].key)
                        {
                            g_keys[j].associate_item(itms[i]);
                            break;
                        }
                    }
                }
            }

            // The joypad item icon is cleared first and shown again only when the current item is
            // among the weapons placed below and has an icon.
            joypad_item.gameObject.GetComponent<Image>().sprite = null;
            joypad_item.gameObject.SetActive(false);

            pos = 0;
            for (int r = 0;r < itms.Length; r++)
            {
                if (itms[r].hud_inventory == true)
                {

                    if (itms[r].npc_collectible == true || itms[r].itm_collectible == true)
                        continue;

                    if (_gamedata.key_is_on((int)itms[r].key) == false)
                        continue;

                    // The slot is fetched after the filters above, so pos reaches 10 only when
                    // more than 10 weapons are shown.
                    hud_item itm = weapons[pos].gameObject.GetComponent<hud_item>();

                    if (itms[r].icon != null)
                    {
                        itm.image.gameObject.GetComponent<Image>().sprite = itms[r].icon;
                    }
                    itm.check.gameObject.SetActive(false);
                    
                    // The charge count is shown only for rechargeable entries and only while no
                    // dialog is open.
                    if ((itms[r].rechargeable == true) && _gamedata._explorer.get_dialog_on() == false)
                    {
                        itm.info.gameObject.SetActive(true);
                        itm.value.text = _gamedata.plr_data.collectibles_count[(int)itms[r].type].ToString();
                    }
                    else
                    {
                        itm.info.gameObject.SetActive(false);
                    }

                    // current_item is stored as an int, so it is cast to collectible_type for
                    // comparison; the matching slot gets the check mark.
                    if (itms[r].type == (collectible_type)_gamedata.plr_data.current_item)
                    {
                        itm.check.gameObject.SetActive(true);
                        if (itms[r].icon != null)
                        {
                            joypad_item.gameObject.GetComponent<Image>().sprite = itms[r].icon;
                            joypad_item.gameObject.SetActive(true);
                        }
                        else
                        {
                            joypad_item.gameObject.SetActive(false);
                        }
                    }

                    itm.image.gameObject.GetComponent<canvas_button>().receiver = _explorer.transform;
                    itm.image.gameObject.GetComponent<canvas_button>().data = (int)itms[r].type;
                    RectTransform rt = weapons[pos].gameObject.GetComponent<RectTransform>();
                    // Same vertical centring as the collectibles, keyed on num_weapons.
                    rt.anchoredPosition3D = new Vector3(0,-50 + (num_weapons / 2f * 100) - pos*100,0);
                    weapons[pos].gameObject.SetActive(true);

                    pos++;
                }
            }
        }
    }

    /// <summary>
    /// Shows the description panel for an item type. The item's dialog text is wrapped in rich-text
    /// colour tags: text outside quotes is black, and quoted text, quote marks included, is red.
    /// Straight quotes and the left and right curly double quotes (8220, 8221) all toggle. A null
    /// item leaves the panel as it is.
    /// </summary>
    public void item_description_on(int type)
    {
        item itm;

        itm = _gamedata._game.get_item(type);
        if (itm != null)
        {
            string dl = _gamedata.get_dialog(itm.description_dialog);
            
            // black
            string txt = "<color=#000000ff>";
            char c;
            bool marked = false;

            // Trace for a "b" c: <color=#000000ff>a
            // </color><color=#ff0000ff>"b"</color><color=#000000ff> c</color>. The opening quote
            // falls through to the shared append after the red tag opens; the closing quote is
            // appended before the black tag and then skips it.
            for (int i = 0; i < dl.Length; i++)
            {
                c = dl[i];
                if (c == '"' || c == 8220 || c == 8221)
                {
                    marked = !marked;
                    if (marked)
                    {
                        // black
                        txt += "</color>";
                        
                        // red
                        txt += "<color=#ff0000ff>";
                    }
                    else
                    {
                        txt += c;

                        // black
                        txt += "</color>";
                        txt += "<color=#000000ff>";
                        continue;
                    }
                }
                txt += c;
            }
            // Closes whichever colour is still open; with an odd number of quotes the red run
            // lasts to the end of the text.
            txt += "</color>";
            // Relies on the child paths description/text and itm existing under the panel.
            hud_item_description.transform.Find("description").transform.Find("text").gameObject.GetComponent<Text>().text = txt;
            hud_item_description.transform.Find("itm").gameObject.GetComponent<Image>().sprite = itm.icon;
            hud_item_description.gameObject.SetActive(true);
        }
    }

    public void item_description_off()
    {
        hud_item_description.gameObject.SetActive(false);
    }
    public void button_click(int[] fn)
    {
        // fn[0] picks the action, and any other code does nothing. Code 20 also reads fn[1] as an
        // item type, so it needs at least two entries.
        switch (fn[0])
        {
            case 21:
                item_description_off();
                break;
            case 20:
                if (hud_item_description.gameObject.activeSelf == true)
                {
                    item_description_off();
                }
                else
                {
                    item_description_on(fn[1]);
                }
                break;
            case 1:
                // map_status is toggled here, and map_on and map_off are called only from this
                // case.
                map_status = !map_status;
                if (map_status == true)
                    map_on();
                else
                    map_off();
                break;
            case 3:
                // Saves the player data using the wrapper supplied by game_data.
                _gamedata.plr_data.save(_gamedata.get_save_wrapper());
                break;
            case 30:
                // The visibility of dbg_keys decides the state of all four panels, so they always
                // switch together.
                if (dbg_keys.gameObject.activeSelf == true)
                {
                    dbg_collectibles.gameObject.SetActive(false);
                    dbg_jumps.gameObject.SetActive(false);
                    dbg_keys.gameObject.SetActive(false);
                    dbg_save.gameObject.SetActive(false);
                }
                else
                {
                    dbg_collectibles.gameObject.SetActive(true);
                    dbg_jumps.gameObject.SetActive(true);
                    dbg_keys.gameObject.SetActive(true);
                    dbg_save.gameObject.SetActive(true);
                }
                // Both pages are refreshed on every toggle, whether the panels were opened or
                // closed.
                update_keys_page();
                update_collectibles_page();
                break;
        }
    }

    void update_collectibles_page()
    {
 
    }

    /// <summary>
    /// Shows at most 20 keytest rows starting at cur_keys_offset and hides the rest, then shifts
    /// the panel so that row lands at y -80. With 45 rows and offset 20, rows 20..39 show; the
    /// panel moves to -80 + 600 = 520, and row 20, at local -600, sits at -80.
    /// </summary>
    void update_keys_page()
    {
        int rows = 20;
        for (int r = 0; r < g_keys.Length; r++)
        {
            g_keys[r].gameObject.SetActive(false);
        }
        for (int r = cur_keys_offset; r < cur_keys_offset+rows; r++)
        {
            if (r >= g_keys.Length)
            {
                break;
            }
            g_keys[r].gameObject.SetActive(true);
        }

        RectTransform rt = dbg_keys.gameObject.GetComponent<RectTransform>();
        Vector3 pos = rt.anchoredPosition3D;
        rt.anchoredPosition3D = new Vector3(pos.x,-80+(cur_keys_offset*30),0);

        // update_items is rerun so rechargeable items are attached to the rows again.
        update_items(_gamedata._game.get_items());
    }
    public void dead()
    {
        // dead and respawn hide and restore the same three controls.
        joypad.gameObject.SetActive(false);
        joypad_lever.gameObject.SetActive(false);
        btn_inventory.gameObject.SetActive(false);
    }

    public void respawn()
    {
        joypad.gameObject.SetActive(true);
        joypad_lever.gameObject.SetActive(true);
        btn_inventory.gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (items_in > 0)
        {
            // From 1 it takes 0.2 seconds to reach 0, the clamp stopping any overshoot.
            items_in -= Time.deltaTime * 5;
            if (items_in < 0)
            {
                items_in = 0;
            }
        }

        if (stuff_in > 0)
        {
            stuff_in -= Time.deltaTime * 5;
            if (stuff_in < 0)
            {
                stuff_in = 0;
            }
        }

        if (dbg_keys.gameObject.activeSelf == true)
        {
            if (Input.GetKeyDown(KeyCode.PageDown))
            {
                // PageDown advances only while the offset is below Length-20: with 45 rows it goes
                // 0, 20, 40 and stops, and the last page shows rows 40..44.
                if (cur_keys_offset < g_keys.Length-20)
                {
                    cur_keys_offset += 20;
                }
                update_keys_page();
            }
            if (Input.GetKeyDown(KeyCode.PageUp))
            {
                if (cur_keys_offset >= 20)
                {
                    cur_keys_offset -= 20;
                }
                else
                {
                    cur_keys_offset = 0;
                }
                update_keys_page();
            }

            // Moves one row for each frame in which the wheel axis is nonzero, rather than one row
            // per wheel notch.
            if (Input.GetAxis("Mouse ScrollWheel") < 0)
            {
                if (cur_keys_offset < g_keys.Length)
                {
                    cur_keys_offset += 1;
                }
                update_keys_page();
            }
            else if (Input.GetAxis("Mouse ScrollWheel") > 0)
            {
                if (cur_keys_offset > 0)
                {
                    cur_keys_offset -= 1;
                }
                update_keys_page();
            }
        }

        RectTransform rti =inventory_weapons.gameObject.GetComponent<RectTransform>();
        // At phase 1, sin is about 0.841, so the weapons panel starts near x 6 and eases to -120,
        // collectibles go from about -6 to 120, and items from about y 21 to -80.
        rti.anchoredPosition3D = new Vector3(-120 + Mathf.Sin(items_in) * 150,0,0);
        rti =inventory_collectibles.gameObject.GetComponent<RectTransform>();
        rti.anchoredPosition3D = new Vector3(120+Mathf.Sin(items_in) * -150,0,0);
        rti = inventory_items.gameObject.GetComponent<RectTransform>();
        rti.anchoredPosition3D = new Vector3(0,-80 - Mathf.Sin(items_in) * -120,0);


        rti = coins.gameObject.GetComponent<RectTransform>();
        // Coins and keys slide from about x 81 to -45 and the joypad from about 168 to 0 as
        // stuff_in decays.
        rti.anchoredPosition3D = new Vector3(Mathf.Sin(stuff_in) * 150 - 45,-45,0);
        rti = keys.gameObject.GetComponent<RectTransform>();
        rti.anchoredPosition3D = new Vector3(Mathf.Sin(stuff_in) * 150 - 45,-120,0);

        rti = joypad.gameObject.GetComponent<RectTransform>();
        rti.anchoredPosition3D = new Vector3(Mathf.Sin(stuff_in) * 200,0,0);

        item itm = _gamedata._game.get_item(_gamedata.plr_data.current_item);

        // The count panel shows only while the current item is rechargeable; checking activeSelf
        // first avoids a SetActive call every frame.
        if (itm != null && itm.rechargeable == true)
        {
            if (item_pnl.gameObject.activeSelf == false)
            {
                item_pnl.gameObject.SetActive(true);
            }
            item_pnl.transform.GetChild(0).gameObject.GetComponent<Text>().text = _gamedata.plr_data.collectibles_count[(int)itm.type].ToString();
        }
        else
        {
            if (item_pnl.gameObject.activeSelf == true)
            {
                item_pnl.gameObject.SetActive(false);
            }
        }

        // The joypad menu button is hidden for as long as a dialog is open.
        if (_explorer.get_dialog_on() == true)
        {
            joypad_btn_menu.gameObject.SetActive(false);
        }
        else
        {
            joypad_btn_menu.gameObject.SetActive(true);
        }
    }


    public void map_on()
    {
    }
    public void map_off()
    {
    }
    public bool get_inventory_on()
    {
        return inventory.gameObject.activeSelf;
    }
    /// <summary>
    /// Closes the inventory and map, brings back the in-game widgets, and sets stuff_in to 1 so
    /// coins, keys and joypad slide back in.
    /// </summary>
    public void inventory_off()
    {
        item_description_off();
        mesh_map.gameObject.SetActive(false);
        inventory_map.gameObject.SetActive(false);
        inventory_collectibles.gameObject.SetActive(false);
        lifebar.gameObject.SetActive(true);
        coins.gameObject.SetActive(true);
        keys.gameObject.SetActive(true);
        joypad.gameObject.SetActive(true);
        joypad_lever.gameObject.SetActive(true);
        tutorial.gameObject.SetActive(true);
        inventory.gameObject.SetActive(false);
        stuff_in = 1;
    }
    /// <summary>
    /// Opens the inventory and map, hides the in-game widgets, and sets items_in to 1 so the
    /// inventory panels slide into place.
    /// </summary>
    public void inventory_on()
    {
        item_description_off();
        mesh_map.gameObject.SetActive(true);
        inventory_map.gameObject.SetActive(true);
        // The map labels come from the explorer's current island title and room, both looked up
        // through game_data's string table.
        map_name.text = _gamedata.get_string(_gamedata._explorer.get_island().title);
        // The floor label reads as the localized "str_floor" text, a space, then the room's floor
        // value.
        map_floor.text = _gamedata.get_string("str_floor") + " "+ _gamedata._explorer.get_room().floor;

        inventory_collectibles.gameObject.SetActive(true);
        lifebar.gameObject.SetActive(false);
        coins.gameObject.SetActive(false);
        keys.gameObject.SetActive(false);
        joypad.gameObject.SetActive(false);
        joypad_lever.gameObject.SetActive(false);
        tutorial.gameObject.SetActive(false);
        inventory.gameObject.SetActive(true);
        items_in = 1;
    }
}
