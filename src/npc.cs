using UnityEngine;

/// <summary>
/// A person: talks when faced in range, says its trigger dialog once when the hero walks into its trigger,
/// and may ask for an item (a yes/no question) and give another in return.
/// </summary>
public class npc : MonoBehaviour {
	public Transform _instance;

	public string dialog;
	public string trigger_dialog;
	// Asked while the trade is not done; answered with button 3 (yes), or at its end when auto_question.
	public string dialog_question;
	public bool auto_question = false;
	public string dialog_yesitem;
	public string dialog_given;
	public string dialog_noitem;

	public float talk_range = 1.5f;

	public ItemType wanted_item = ItemType.Itm_Empty;
	public int wanted_count = 1;
	public ItemType gift_item = ItemType.Itm_Empty;
	public int gift_count = 1;

	bool trigger_dialog_done = false;
	bool is_trigger_dialog = false;
	bool transaction_done = false;

	// Use this for initialization
	void Start () {
		if(_instance == null)
			_instance = transform;
	}

	public float get_talk_range()
	{
		return talk_range;
	}

	bool asks()
	{
		return wanted_item != ItemType.Itm_Empty && !transaction_done && dialog_question != null && dialog_question.Length > 0;
	}

	public bool ready_to_dialog()
	{
		return trigger_dialog != null && trigger_dialog.Length > 0 && _instance.gameObject.activeInHierarchy;
	}

	public bool get_trigger_dialog_done()
	{
		return trigger_dialog_done;
	}

	public bool get_is_trigger_dialog()
	{
		return is_trigger_dialog;
	}

	public void start_dialog(bool trigger = false)
	{
		game_data _gamedata = game_data.Instance();

		is_trigger_dialog = trigger;
		if(trigger)
			trigger_dialog_done = true;

		_gamedata.dialog_is_question = !trigger && asks() && !auto_question;
		_gamedata.dialog_is_autoquestion = !trigger && asks() && auto_question;
	}

	// The dialog id that applies now.
	public string get_dialog()
	{
		if(is_trigger_dialog)
			return trigger_dialog;
		if(asks())
			return dialog_question;
		return dialog;
	}

	// 1: the hero had the wanted item, it is taken and the gift given; 2: the hero lacks it; 0: already done.
	public int try_transaction()
	{
		if(transaction_done)
			return 0;

		game_data _gamedata = game_data.Instance();
		if(_gamedata.plr_data.collectibles_count[(int)wanted_item] < wanted_count)
			return 2;

		_gamedata._game.consume_item((int)wanted_item, wanted_count);

		if(gift_item != ItemType.Itm_Empty)
		{
			_gamedata.plr_data.collectibles_count[(int)gift_item] += gift_count;

			item gift = _gamedata._game.get_item((int)gift_item);
			if(gift != null && gift.key != _keys.none)
				_gamedata._explorer.set_key(gift.key, true, false);
		}

		transaction_done = true;
		return 1;
	}
}
