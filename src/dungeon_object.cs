using UnityEngine;

/// <summary>
/// An object of a dungeon room, its kind in its object_info: a platform carrying the hero from path point to path point,
/// falling ground that gives way under the hero (state 1), or an object the hero interacts with (it needs a key, else it
/// fails and says on_interact_fail_dialog).
/// </summary>
public class dungeon_object : MonoBehaviour {
	public Transform _instance;
	public string on_interact_fail_dialog;

	public _keys need_key = _keys.none;
	public path_point[] points;
	public float speed = 2f;
	public float fall_delay = 0.5f;

	public state_machine _state_machine = null;

	bool done = false;
	int point = 0;

	// Use this for initialization
	void Start () {
		if(_instance == null)
			_instance = transform;

		_state_machine = new state_machine();
		_state_machine.init(0, 2);
		_state_machine.set_state(0, state_idle_enter, state_idle_update, null);
		_state_machine.set_state(1, state_done_enter, state_done_update, null);
	}

	public object_info get_obj_info()
	{
		return GetComponent<object_info>();
	}

	public object_info.ObjectType get_type()
	{
		return get_obj_info().type;
	}

	public bool get_done()
	{
		return done;
	}

	public bool interact()
	{
		if(get_type() != object_info.ObjectType.interactive)
			return false;

		if(need_key != _keys.none && !game_data.Instance()._explorer.get_key(need_key))
			return false;

		done = true;
		_state_machine.change_state(1, 0);
		return true;
	}

	void state_idle_enter()
	{
	}

	// A platform heads for its next point, where it waits the point's pause.
	void state_idle_update()
	{
		if(get_type() != object_info.ObjectType.platform || points == null || points.Length == 0)
			return;

		Vector3 target		= points[point].transform.position;
		transform.position	= Vector3.MoveTowards(transform.position, target, speed * game_data.Instance().life_time_delta);

		if(transform.position == target)
		{
			Debug.Log(name + " at " + target);
			_state_machine.change_state(1, points[point].pause);
		}
	}

	void state_done_enter()
	{
		switch(get_type())
		{
		case object_info.ObjectType.falling_ground:
			foreach(Collider c in GetComponentsInChildren<Collider>())
				if(!c.isTrigger)
					c.enabled = false;
			Debug.Log(name + " gives way");
			break;
		case object_info.ObjectType.interactive:
			Debug.Log(name + " opens");
			_instance.gameObject.SetActive(false);
			break;
		}
	}

	// A platform waits at its point until the hero is aboard.
	void state_done_update()
	{
		if(get_type() == object_info.ObjectType.platform && _state_machine.get_timer() <= 0)
		if(game_data.Instance()._explorer.get_player().transform.parent == _instance)
		{
			point = (point + 1) % points.Length;
			_state_machine.change_state(0, 0);
		}
	}

	// Update is called once per frame
	void Update () {
		_state_machine.update(game_data.Instance().life_time_delta);
	}

	void OnTriggerEnter(Collider c)
	{
		if(c.GetComponent<player>() != null)
		if(get_type() == object_info.ObjectType.falling_ground)
		if(_state_machine.get_state() == 0)
			_state_machine.change_state_delayed(1, fall_delay);
	}

	// The hero stepping off a platform is no longer carried.
	void OnTriggerExit(Collider c)
	{
		if(c.GetComponent<player>() != null)
		if(c.transform.parent == _instance)
			c.transform.SetParent(game_data.Instance()._explorer.transform);
	}
}
