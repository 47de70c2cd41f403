/*
 * Checks the heads-up display against game data in the built scene: the coin counter and its
 * animation, the inventory rows and the item panel, item descriptions, the save button and the
 * debug panels. Each test writes values into gd.plr_data or through the explorer, advances frames
 * or runs scripted holds and clicks, then reads Text, Image, RawImage and hud_item components by
 * path under host.scene.hud. The helpers at and shown keep these lookups short. One test rebuilds
 * the scene by hand so that it starts with extra catalogue entries.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class hud_tests : scene_test {
	Transform hud { get { return host.scene.hud; } }

	/// <summary>
	/// Resolves a slash-separated path under the HUD and returns the first component of type T on
	/// that object.
	/// </summary>
	T at<T>(string path) where T : Component {
		return hud.Find(path).GetComponent<T>();
	}

	/// <summary>
	/// The hud_item components found under a panel, which stand for the slots a row shows.
	/// </summary>
	hud_item[] shown(string panel) {
		return hud.Find(panel).GetComponentsInChildren<hud_item>();
	}

	[Fact]
	public void coin_counter_shows_coins_and_animates_with_game_time() {
		gd.plr_data.collectibles_count[(int)ItemType.ITEM_COIN] = 7;
		host.frames(1);
		Rect sheet = at<RawImage>("coins").uvRect;
		host.frames(2);
		Assert.Equal("7", at<Text>("coins/text").text);
		// Combining uvRect x with y × 4 gives one number per sheet position, so a different number
		// after two frames means the coin animation moved.
		Assert.NotEqual(sheet.x + sheet.y * 4, at<RawImage>("coins").uvRect.x + at<RawImage>("coins").uvRect.y * 4);

		gd._explorer.freeze(1f);
		host.frames(1);
		sheet = at<RawImage>("coins").uvRect;
		host.frames(5);
		// While the game is frozen the rectangle stays the same over 5 frames, so the animation
		// follows game time and not the frame count.
		Assert.Equal(sheet, at<RawImage>("coins").uvRect);
	}

	[Fact]
	public void inventory_opens_shows_the_stock_and_picks_a_weapon() {
		gd._explorer.set_key(_keys.item_bow, true, false);
		gd._explorer.set_key(_keys.item_lantern, true, false);
		gd._explorer.set_key(_keys.item_gem, true, false);
		gd.plr_data.collectibles_count[(int)ItemType.Itm_Bow] = 5;
		gd.plr_data.collectibles_count[(int)ItemType.Itm_Gem] = 1;
		gd.plr_data.collectibles_count[(int)ItemType.ITEM_COIN] = 12;
		gd.plr_data.current_item = (int)ItemType.Itm_Bow;
		host.frames(1);
		Assert.True(at<Transform>("item_pnl").gameObject.activeSelf);
		// With the bow current and 5 in stock, the item panel is shown and reads "5".
		Assert.Equal("5", at<Text>("item_pnl/count").text);

		host.run("hold I 1");
		host.frames(10);
		Assert.True(at<Transform>("inventory").gameObject.activeSelf);
		// Opening the inventory sets bit 4 of tutorial_mask, and a fresh naps_save reads 4 back,
		// so the flag has been written to the prefs.
		Assert.Equal(4, gd.plr_data.tutorial_mask & 4);
		Assert.Equal(4, new naps_save().GetInt("tutorial_mask"));
		Assert.Equal("Green Island", at<Text>("inventory/map/name").text);
		Assert.Equal("Floor 1", at<Text>("inventory/map/floor").text);
		// The items row holds only the gem. The collectibles panel holds a single text, the coin
		// count.
		Assert.Single(shown("inventory/items"));
		Assert.Equal(new[] { "12" }, hud.Find("collectibles").GetComponentsInChildren<Text>().Select(t => t.text));

		hud_item[] weapons = shown("inventory/weapons");
		Assert.Equal(2, weapons.Length);
		// Two weapons are unlocked, bow and lantern; the bow is the one with its check shown, and
		// it displays its stock.
		hud_item bow = weapons.Single(w => w.check.gameObject.activeSelf);
		Assert.Equal("Itm_Bow", bow.image.GetComponent<Image>().sprite.name);
		Assert.Equal("5", bow.value.text);

		hud_item lantern = weapons.Single(w => w != bow);
		// Clicking the lantern makes it current, puts its sprite on the joypad button and hides
		// the item panel.
		host.click(lantern.image.position);
		Assert.Equal((int)ItemType.Itm_Lantern, gd.plr_data.current_item);
		Assert.Equal("Itm_Lantern", at<Image>("joypad/item").sprite.name);
		Assert.False(at<Transform>("item_pnl").gameObject.activeSelf);

		host.run("hold I 1");
		Assert.False(at<Transform>("inventory").gameObject.activeSelf);

		gd.dialog_item = gd._game.get_item((int)ItemType.Itm_Gem);
		gd._explorer.start_dialog();
		host.frames(1);
		// A dialog started for the gem hides the joypad's menu button.
		Assert.False(at<Transform>("joypad/btn_menu").gameObject.activeSelf);
	}

	[Fact]
	public void ten_weapons_and_ten_items_fill_their_rows_and_later_entries_are_skipped() {
		// the catalogue holds more entries than the rows have slots
		PlayerLoop.Reset();
		game_data.reset();
		// Built by hand instead of through restart, so the extra copies exist before the first
		// frame runs.
		host.scene = hero_scene.build();
		for(int i = 0; i < 5; i++)
			Object.Instantiate(host.scene.game.Find("Itm_Shield"), host.scene.game);
		for(int i = 0; i < 9; i++)
			Object.Instantiate(host.scene.game.Find("Itm_Gem"), host.scene.game);
		Object.Instantiate(host.scene.game.Find("Itm_BossKey"), host.scene.game);
		host.frames(1);
		// Fetched again after the first frame because reset dropped the instance gd held before.
		gd = game_data.Instance();
		foreach(_keys k in new[] { _keys.item_shield, _keys.item_lantern, _keys.item_shovel, _keys.item_bow, _keys.item_bomb, _keys.item_gem, _keys.boss_key })
			gd._explorer.set_key(k, true, false);
		// The gem is the only item given a nonzero count; the rows still stop at ten slots each.
		gd.plr_data.collectibles_count[(int)ItemType.Itm_Gem] = 1;

		host.run("hold I 1");
		host.frames(10);
		Assert.Equal(10, shown("inventory/weapons").Length);
		Assert.Equal(10, shown("inventory/items").Length);
	}

	[Fact]
	public void tapping_an_item_shows_its_description_with_quotes_in_red() {
		gd._explorer.set_key(_keys.item_gem, true, false);
		gd.plr_data.collectibles_count[(int)ItemType.Itm_Gem] = 1;
		host.run("hold I 1");
		host.frames(10);
		// item(Clone) is the instantiated slot; clicking its wpn child opens the description
		// panel.
		host.run("click inventory/items/item(Clone)/wpn");
		Assert.True(at<Transform>("item_description").gameObject.activeSelf);
		// The quoted word gets its own red color span and the text on each side gets a black one.
		Assert.Equal("<color=#000000ff>A </color><color=#ff0000ff>\"gem\"</color><color=#000000ff>. Someone may want it.</color>",
			at<Text>("item_description/description/text").text);

		host.run("click item_description/close");
		Assert.False(at<Transform>("item_description").gameObject.activeSelf);
	}

	[Fact]
	public void save_button_keeps_progress_over_a_restart() {
		gd.plr_data.collectibles_count[(int)ItemType.ITEM_COIN] = 33;
		gd._explorer.set_key(_keys.item_bow, true, false);
		gd.plr_data.current_item = (int)ItemType.Itm_Bow;
		host.run("click btn_debug");
		// Saves from the debug panel; restart then starts again on the same prefs file, so only
		// values that were written come back.
		host.run("click dbg_save");

		restart();
		Assert.Equal(33, gd.plr_data.collectibles_count[(int)ItemType.ITEM_COIN]);
		Assert.True(gd._explorer.get_key(_keys.item_bow));
		Assert.Equal((int)ItemType.Itm_Bow, gd.plr_data.current_item);
	}

	[Fact]
	public void debug_panels_toggle_keys_change_counts_and_jump() {
		host.run("click btn_debug");
		keytest[] keys = hud.Find("dbg_keys").GetComponentsInChildren<keytest>();
		// One toggle per _keys value, minus one.
		Assert.Equal(System.Enum.GetValues(typeof(_keys)).Length - 1, keys.Length);
		keytest bow = keys.Single(k => k.operates_on_key == _keys.item_bow);
		host.click(bow.transform.Find("btn").position);
		Assert.True(gd._explorer.get_key(_keys.item_bow));
		host.click(bow.transform.Find("btn").position);
		Assert.False(gd._explorer.get_key(_keys.item_bow));

		host.run("hold PageDown 1");
		// PageDown leaves the first toggle visible. One frame of scrolling down hides it, and
		// PageUp brings it back.
		Assert.True(keys[0].gameObject.activeSelf);
		Input.SetAxis("Mouse ScrollWheel", -1);
		host.frames(1);
		Input.SetAxis("Mouse ScrollWheel", 0);
		Assert.False(keys[0].gameObject.activeSelf);
		host.run("hold PageUp 1");
		Assert.True(keys[0].gameObject.activeSelf);

		coltest coins = hud.Find("dbg_collectibles").GetComponentsInChildren<coltest>().Single(c => c.type == ItemType.ITEM_COIN);
		host.click(coins.transform.Find("btn_add").position);
		host.click(coins.transform.Find("btn_add").position);
		host.click(coins.transform.Find("btn_sub").position);
		// Starting from zero coins, two adds and one subtract leave 1.
		Assert.Equal(1, gd.plr_data.collectibles_count[(int)ItemType.ITEM_COIN]);

		jumptest two = hud.Find("dbg_jumps").GetComponentsInChildren<jumptest>().Single(j => j.jump == _island_type.ISLAND_TWO);
		host.click(two.transform.position);
		Assert.Equal(_island_type.ISLAND_TWO, gd._explorer.get_island().type);
		// The jump sets the current island to two, and the island title changes with it.
		Assert.Equal("Stone Island", at<Text>("island_name/title").text);
	}
}
