/*
 * Keeps the item catalogue as the item components under this object, read on the first get_items
 * and cached. Items are looked up by type or key with a linear scan that returns the first match
 * or null. Counts and hearts live in game_data's player data and are lowered here, clamped at
 * zero.
 */
using UnityEngine;

/// <summary>
/// The running game, on the GameObject named "game": the items catalogue (its child item components), hearts, keys and sounds.
/// </summary>
public class game : MonoBehaviour {
	public AudioClip snd_shovel_dig;
	public AudioClip snd_shovel_fail;

	item[] items;
	AudioSource audio_source;

	public parameters get_parms() {
		return gameObject.GetComponent<parameters>();
	}

	public item[] get_items() {
		// Inactive children are included. The cache is never rebuilt, so item children added later
		// are not seen.
		if(items == null)
			items = gameObject.GetComponentsInChildren<item>(true);
		return items;
	}

	public item get_item(int type) {
		item[] itms = get_items();
		for(int i = 0; i < itms.Length; i++)
			if((int)itms[i].type == type)
				return itms[i];
		return null;
	}

	public item get_item_by_key(_keys key) {
		item[] itms = get_items();
		for(int i = 0; i < itms.Length; i++)
			if(itms[i].key == key)
				return itms[i];
		return null;
	}

	public void consume_item(int type, int n) {
		int[] count = game_data.Instance().plr_data.collectibles_count;
		// For example, a count of 1 minus 3 gives 0, not -2.
		count[type] = Mathf.Max(0, count[type] - n);
	}

	public int get_dungeon_keys() {
		return game_data.Instance().plr_data.collectibles_count[(int)ItemType.Itm_Key];
	}

	public void consume_dungeon_key() {
		consume_item((int)ItemType.Itm_Key, 1);
	}

	public void heart_decrease(int n) {
		player_data pd = game_data.Instance().plr_data;
		pd.lives = Mathf.Max(0, pd.lives - n);
	}

	public void play_sound(AudioClip clip) {
		if(audio_source == null)
			audio_source = gameObject.GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
		if(clip != null)
			audio_source.PlayOneShot(clip);
	}
}
