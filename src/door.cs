using UnityEngine;

/// <summary>
/// A door: walked through on touch, or on the button (need_click); keyed doors open with a dungeon key or a boss key.
/// </summary>
public class door : MonoBehaviour {
	public bool need_click = false;
	public bool need_key = false;
	public _keys need_boss_key = _keys.none;
	public _keys release_key_on_opening = _keys.none;
	// An opened door is saved and stays open after a restart.
	public bool memorize = false;
	public object_info.ExternalType external_link = object_info.ExternalType.none;
	// The door or stair it leads to.
	public Transform linked_door;
	public string on_closed_dialog;
	// The closed leaf that blocks the way; hidden once open.
	public Transform closed_model;

	bool done = false;

	// Use this for initialization
	void Start () {
		if(memorize && game_data.Instance().get_save_wrapper().GetInt(save_key()) == 1)
			open();
	}

	string save_key()
	{
		return "door_" + transform.parent.name + "_" + name;
	}

	public void open()
	{
		done = true;

		if(closed_model != null)
			closed_model.gameObject.SetActive(false);

		Debug.Log(name + " opened");
	}

	public bool get_done()
	{
		return done;
	}

	public void set_done(bool d)
	{
		done = d;
	}

	public void save()
	{
		naps_save s = game_data.Instance().get_save_wrapper();
		s.SetInt(save_key(), done ? 1 : 0);
		s.flush();
	}
}
