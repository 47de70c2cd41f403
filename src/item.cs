using UnityEngine;

/// <summary>
/// An item: in the game's catalogue it describes a type; lying in a room it is a pickup that counts up when the hero touches it.
/// </summary>
public class item : MonoBehaviour {
	public ItemType type;
	public _keys key;
	public Sprite icon;
	public bool hud_inventory;
	public bool itm_collectible;
	public bool npc_collectible;
	public bool rechargeable;
	public string description_dialog;
	public Transform ammo_prefab;

	public int amount = 1;
	public bool special;

	float collect_time = 0f;
	bool collected = false;

	void OnTriggerEnter(Collider c) {
		player p = c.gameObject.GetComponent<player>();
		if(p == null || collected)
			return;

		game_data _gamedata = game_data.Instance();
		collected = true;
		_gamedata.plr_data.collectibles_count[(int)type] += amount;
		if(key != _keys.none)
			_gamedata._explorer.set_key(key, true, false);

		// The pickup rises over the hero for a second, then disappears.
		collect_time = 1f;
		if(special)
			p.start_collect_dialog(this);
		else
			p.push_current_collectible(this);
	}

	public void speedup() {
		collect_time = Mathf.Min(collect_time, 0.1f);
	}

	// Update is called once per frame
	void Update () {
		if(collect_time > 0f) {
			transform.position += new Vector3(0f, Time.deltaTime * 2f, 0f);
			collect_time -= Time.deltaTime;
			if(collect_time <= 0f)
				gameObject.SetActive(false);
		}
	}
}
