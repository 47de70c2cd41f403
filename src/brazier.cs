using UnityEngine;

/// <summary>
/// A brazier: state 0 unlit, 1 lit (its fire shown). activate lights it, with its sound unless quiet.
/// </summary>
public class brazier : MonoBehaviour {

	public Transform fire;
	public AudioClip snd_light;

	public state_machine _state_machine;

	private bool quiet = false;

	// Use this for initialization
	void Start () {
		_state_machine = new state_machine();
		_state_machine.init(0, 2);
		_state_machine.set_state(0, state_unlit_enter, null, null);
		_state_machine.set_state(1, state_lit_enter, null, null);
		_state_machine.initialize();
	}

	void Update () {
		_state_machine.update(game_data.Instance().life_time_delta);
	}

	void state_unlit_enter() {
		if(fire != null)
			fire.gameObject.SetActive(false);
	}

	void state_lit_enter() {
		if(fire != null)
			fire.gameObject.SetActive(true);

		if(!quiet)
			game_data.Instance()._game.play_sound(snd_light);

		Debug.Log(gameObject.name + " lit");
	}

	public void activate(bool _quiet) {
		quiet = _quiet;
		_state_machine.change_state(1);
	}
}
