using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's view of the hero, as text: where it is, its animation and play state, hearts and last sound.
/// </summary>
public class hero_watch : MonoBehaviour {
	public player hero;
	public Text pos, anim, state, hearts, sound;
	public string[] anims;

	static readonly string[] states = { "play", "", "dead", "dialog", "info", "door in", "door out", "stair out", "stair in", "pit", "falling" };

	void LateUpdate () {
		Transform man = hero.transform.Find("_man_");
		if(man == null)
			return;
		Vector3 p = hero.transform.position;
		pos.text = Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y) + " " + Mathf.RoundToInt(p.z);
		int h = man.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).fullPathHash;
		foreach(string a in anims)
			if(Animator.StringToHash("Base Layer." + a) == h)
				anim.text = a;
		int s = hero.get_state();
		state.text = s >= 0 && s < states.Length ? states[s] : s.ToString();
		hearts.text = "hearts " + game_data.Instance().plr_data.lives;
		AudioClip c = hero.GetComponent<AudioSource>().lastOneShot;
		sound.text = c != null ? c.name : "";
	}
}
