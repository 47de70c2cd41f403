using UnityEngine;

/// <summary>
/// A character model: shows and hides its dress and held parts (children "dress", "shields", "weapons", "lamp",
/// "shovel", "shadow") and plays its animations. The shield and weapon show while game_data's wear flags are on.
/// </summary>
public class actor : MonoBehaviour {
	int shield_id = -1;
	int weapon_id = -1;
	bool lamp;
	bool shovel;
	string init_anim;

	public void set_dress(bool on) {
		show("dress", on);
	}

	public void set_shield(int id) {
		shield_id = id;
		refresh();
	}

	public void set_weapon(int id) {
		weapon_id = id;
		refresh();
	}

	// In the shop the model stands on the shop's own item shadow, so its ground shadow hides.
	public void set_shop(bool on) {
		show("shadow", !on);
	}

	public void wear_shield() {
		wear(true, game_data.Instance().wear_weapon, false, false);
	}

	public void wear_weapon() {
		wear(game_data.Instance().wear_shield, true, false, false);
	}

	public void wear_lamp() {
		wear(game_data.Instance().wear_shield, false, true, false);
	}

	public void wear_shovel() {
		wear(false, false, false, true);
	}

	public void wear_nothing() {
		wear(false, false, false, false);
	}

	public void play_anim(string name) {
		GetComponent<Animator>().Play(name, -1, 0f);
	}

	// The page's resting animation: it plays now and again whenever the model falls back to Idle.
	public void set_init_anim(string name) {
		init_anim = name;
		play_anim(name);
	}

	// Update is called once per frame
	void Update () {
		if(init_anim != null && GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.Idle")) {
			play_anim(init_anim);
		}
	}

	void wear(bool s, bool w, bool l, bool sh) {
		game_data.Instance().wear_shield = s;
		game_data.Instance().wear_weapon = w;
		lamp = l;
		shovel = sh;
		refresh();
	}

	void refresh() {
		game_data gd = game_data.Instance();
		pick("shields", gd.wear_shield ? shield_id : -1);
		pick("weapons", gd.wear_weapon ? weapon_id : -1);
		show("lamp", lamp);
		show("shovel", shovel);
	}

	// Shows the set's child number id and hides the others; -1 hides the whole set.
	void pick(string set, int id) {
		Transform t = transform.Find(set);
		if(t == null)
			return;
		t.gameObject.SetActive(id >= 0);
		for(int i = 0; i < t.childCount; i++) {
			t.GetChild(i).gameObject.SetActive(i == id);
		}
	}

	void show(string part, bool on) {
		Transform t = transform.Find(part);
		if(t != null)
			t.gameObject.SetActive(on);
	}
}
