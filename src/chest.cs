using UnityEngine;

/// <summary>
/// A chest: opened once, faced head on; its item is counted and shown with the collect dialog.
/// </summary>
public class chest : MonoBehaviour {
	public Transform _instance;
	// The lid, hidden once open.
	public Transform lid;

	public ItemType content = ItemType.ITEM_COIN;
	public int amount = 1;

	bool done = false;

	// Use this for initialization
	void Start () {
		if(_instance == null)
			_instance = transform;
	}

	public bool get_done()
	{
		return done;
	}

	// silent: only shown open, nothing given.
	public void open(bool silent)
	{
		if(done)
			return;

		done = true;

		if(lid != null)
			lid.gameObject.SetActive(false);

		Debug.Log(name + " opened");

		if(silent)
			return;

		game_data _gamedata = game_data.Instance();
		_gamedata.plr_data.collectibles_count[(int)content] += amount;

		item it = _gamedata._game.get_item((int)content);
		if(it == null)
			return;

		if(it.key != _keys.none)
			_gamedata._explorer.set_key(it.key, true, false);

		_gamedata._explorer.get_player().start_collect_dialog(it);
	}
}
