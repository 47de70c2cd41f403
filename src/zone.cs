using UnityEngine;

/// <summary>
/// A trigger area that changes how the hero moves or what happens to it (see ZoneType). States: 0 untouched, 1 dug
/// (both active). A shovel zone gives up what is buried in it on the first dig.
/// </summary>
public class zone : MonoBehaviour {

	public ZoneType type;
	public float weight = 0.5f;
	public Transform buried;

	public state_machine _state_machine;

	private Vector3 dig_position;

	// Use this for initialization
	void Start () {
		_state_machine = new state_machine();
		_state_machine.init(0, 2);
		_state_machine.set_state(0, state_idle_enter, null, null);
		_state_machine.set_state(1, state_dug_enter, null, null);
		_state_machine.initialize();
	}

	void Update () {
		_state_machine.update(game_data.Instance().life_time_delta);
	}

	void state_idle_enter() {
	}

	void state_dug_enter() {
		if(buried == null)
			return;

		// The buried thing comes out a little above the spot that was dug, in the zone's room.
		Transform t = Instantiate(buried, dig_position + new Vector3(0f, 0.5f, 0f), Quaternion.Euler(0f, 0f, 0f));
		t.SetParent(transform.parent);
		Debug.Log("dug out " + buried.name);
	}

	public void dig(Vector3 p) {
		dig_position = p;
		_state_machine.change_state(1);
	}
}
