using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class shop_tests : scene_test {
	// The row rests with its chosen slot at x 640, slots 80 px apart: drag it at y 50, tap its markers at y 98.
	const string next_item = "drag 640 50 580 50 3";

	void run(params string[] lines) {
		foreach(string l in lines) {
			host.run(l);
			host.frames(10);
		}
	}

	Transform shop { get { return host.shop_root; } }
	Transform model { get { return shop.Find("_man_/character"); } }
	string card(string child) { return shop.Find("canvas/shop_item(Clone)/" + child).GetComponent<Text>().text; }
	bool shown(string path) { return shop.Find(path).gameObject.activeSelf; }
	string skin { get { return model.Find("body").GetComponent<SkinnedMeshRenderer>().sharedMaterial.name; } }
	int coins { get { return gd.plr_data.collectibles_count[(int)ItemType.ITEM_COIN]; } }

	bool marker_shown(int slot) {
		foreach(gray_id g in shop.Find("items").GetComponentsInChildren<gray_id>(true))
			if(g._id == slot && g) return g.gameObject.activeSelf;
		return false;
	}

	[Fact]
	public void shop_pages_swipe_turn_wear_buy_and_set() {
		gd.plr_data.collectibles_count[(int)ItemType.ITEM_COIN] = 5;
		// the chain mail has no sku: its sku comes from its name
		Transform chain = host.scene.game.GetComponent<actor_shop_items>().armours[1];
		chain.name = "id_1";
		chain.GetComponent<actor_armour>().shop_item.sku = "";
		run("shop");
		Assert.Equal("Tunic", card("title"));
		Assert.Equal("skin_0_0", skin);
		run("click btn_legenda");
		Assert.True(shown("canvas/legenda"));
		run("click btn_legenda");
		Assert.False(shown("canvas/legenda"));

		run(next_item);
		Assert.Equal("Chain mail", card("title"));
		Assert.Equal("3", card("coins_price"));
		Assert.False(shown("canvas/shop_item(Clone)/armour_info/magnet"));
		run("drag 640 450 740 450 3");
		Assert.NotEqual(0f, shop.Find("_man_").localEulerAngles.y);
		// a turn that ends over the row still only turns the character
		float turned = shop.Find("_man_").localEulerAngles.y;
		run("drag 640 300 480 50 3");
		Assert.Equal("Chain mail", card("title"));
		Assert.NotEqual(turned, shop.Find("_man_").localEulerAngles.y);

		run("click buy_short");
		Assert.Equal(2, coins);
		Assert.True(gd.plr_data.check_bought(1));
		Assert.True(marker_shown(1));
		run(next_item, "click buy_short");
		Assert.Equal("Wing mail", card("title"));
		Assert.True(shown("canvas/shop_item(Clone)/armour_info/magnet"));
		Assert.Equal(2, coins);
		Assert.False(gd.plr_data.check_bought(2));
		Assert.False(marker_shown(2));

		// a tap on the owned slot's marker wears it; set on the card does the same
		run("drag 560 98 560 98 1");
		Assert.Equal(1, gd.plr_data.current_armour);
		Assert.Equal("skin_0_1", skin);
		run("click btn_armour", "drag 700 50 760 50 3", "click set_short");
		Assert.Equal("Tunic", card("title"));
		Assert.Equal(0, gd.plr_data.current_armour);
		Assert.Equal("skin_0_0", skin);

		run("click btn_shields", next_item);
		Assert.Equal("Iron shield", card("title"));
		Assert.Equal("3", card("shield_info/duration/text"));
		Assert.True(shown("canvas/shop_item(Clone)/shield_info/neverloose"));
		Assert.True(model.Find("shields/shield_1").gameObject.activeSelf);
		run("click btn_weapons", next_item);
		Assert.Equal("2", card("weapon_info/power/text"));
		run("click btn_characters");
		Assert.Equal("Hero", card("title"));
		Assert.False(model.Find("dress").gameObject.activeSelf);
		Assert.False(model.Find("shields").gameObject.activeSelf);

		// the magnet page (its button is not on this screen) has no goods: the old row is left alone
		Transform old = shop.Find("items/naked_1(Clone)");
		shop.GetComponent<shop>().button_click(new int[] { 4 });
		host.frames(2);
		Quaternion sway = old.localRotation;
		host.frames(5);
		Assert.Equal(sway, old.localRotation);
		run("game");

		restart();
		Assert.True(gd.plr_data.check_bought(1));
		Assert.Equal(2, coins);
	}

	// Records what the cards and the mini shop send to the shop.
	class charge_spy : MonoBehaviour {
		public int charge = -1;
		void button_buy_charge(int _id) { charge = _id; }
	}

	[Fact]
	public void shop_card_folds_skips_and_mini_shop_opens() {
		gd.plr_data.collectibles_count[(int)ItemType.ITEM_COIN] = 5;
		run("shop");
		charge_spy s = shop.gameObject.AddComponent<charge_spy>();
		RectTransform task = (RectTransform)shop.Find("canvas/task");
		shop_item it = task.GetComponent<shop_item>();
		Assert.Equal(100f, task.sizeDelta.y);
		run("click task");
		Assert.True(it.get_unfolded());
		Assert.Equal(200f, task.sizeDelta.y);
		Assert.True(shown("canvas/task/long_description"));
		Assert.True(shown("canvas/task/skip"));

		// the skip button lies on the card: only the button (priority 0) is handled, the card stays open
		run("click skip");
		Assert.True(it.get_unfolded());
		Assert.Equal("5 / 5", task.Find("completion/txt").GetComponent<Text>().text);
		Assert.Equal(3, coins);
		Assert.False(shown("canvas/task/skip"));
		run("click task/info");
		Assert.True(shown("canvas/legenda"));
		run("click task");
		Assert.False(it.get_unfolded());
		Assert.Equal(100f, task.sizeDelta.y);

		RectTransform mini = (RectTransform)shop.Find("canvas/shop_mini");
		run("click shop_mini/icon");
		Assert.True(shown("canvas/shop_mini/buttons"));
		Assert.True(mini.sizeDelta.y >= 240f);
		run("click buy_short_b");
		Assert.Equal(1, s.charge);
		run("click shop_mini/icon");
		Assert.False(shown("canvas/shop_mini/buttons"));
		Assert.Equal(60f, mini.sizeDelta.y);

		// a discounted card keeps its banner
		it.descriptor.discounted = true;
		it.descriptor.discount_amount = "-50%";
		it.init();
		host.frames(2);
		Assert.True(shown("canvas/task/discount"));
		Assert.Equal("-50%", task.Find("discount/txt").GetComponent<Text>().text);

		// a mini shop unfolded before its first frame stays open
		Transform other = shop_scene.build();
		other.GetComponent<shop>().enabled = false;
		short_shop_item m = other.Find("canvas/shop_mini").GetComponent<short_shop_item>();
		m.unfold();
		host.frames(10);
		Assert.True(m.get_unfolded());
		Assert.True(other.Find("canvas/shop_mini/buttons").gameObject.activeSelf);
	}

	[Fact]
	public void actor_shows_held_parts_by_wear_flags() {
		run("shop", "click btn_shields");
		actor a = model.GetComponent<actor>();
		a.set_shield(2);
		a.wear_shovel();
		Assert.False(model.Find("shields").gameObject.activeSelf);
		Assert.True(model.Find("shovel").gameObject.activeSelf);
		a.wear_lamp();
		Assert.False(model.Find("shovel").gameObject.activeSelf);
		Assert.True(model.Find("lamp").gameObject.activeSelf);
		Assert.False(model.Find("shields").gameObject.activeSelf);
		a.wear_shield();
		Assert.False(model.Find("lamp").gameObject.activeSelf);
		Assert.True(model.Find("shields/shield_2").gameObject.activeSelf);
		Assert.False(model.Find("shields/shield_0").gameObject.activeSelf);
		Assert.False(model.Find("weapons").gameObject.activeSelf);

		// a one-shot showcase falls back to the page's resting animation, not to Idle
		a.set_init_anim("shop_armour");
		a.play_anim("shop_sword");
		host.frames(20);
		Assert.True(model.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("shop_armour"));
	}
}
