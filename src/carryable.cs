using UnityEngine;

/// <summary>
/// Something the hero carries over its head (a pot): thrown, it flies ahead and breaks where it lands; set down, it lies
/// in front of the hero.
/// </summary>
public class carryable : MonoBehaviour {
	public Transform _instance;
	public float throw_speed = 6f;
	public float drop_distance = 1f;

	// 0 lying, 1 carried, 2 flying.
	int state = 0;
	Vector3 velocity;
	float ground_y;

	// Use this for initialization
	void Start () {
		if(_instance == null)
			_instance = transform;
	}

	void set_colliders(bool on)
	{
		foreach(Collider c in GetComponentsInChildren<Collider>())
			c.enabled = on;
	}

	public bool grabbable()
	{
		return state != 2;
	}

	public void grab(Vector3 offset)
	{
		ground_y					= transform.position.y;
		state						= 1;
		set_colliders(false);
		transform.localPosition		= offset;
		transform.localRotation		= Quaternion.identity;
		Debug.Log(name + " carried");
	}

	public void launch()
	{
		state						= 2;
		velocity					= transform.forward * throw_speed + Vector3.up * 2f;
		Debug.Log(name + " thrown");
	}

	public void release(Vector3 p)
	{
		state						= 0;
		transform.position			= p + transform.forward * drop_distance;
		set_colliders(true);
		Debug.Log(name + " set down");
	}

	public void destroy()
	{
		Debug.Log(name + " breaks");
		Destroy(gameObject);
	}

	// Update is called once per frame
	void Update () {
		if(state != 2)
			return;

		game_data _gamedata			= game_data.Instance();
		velocity.y					-= _gamedata.game_params.player_gravity * _gamedata.life_time_delta;
		transform.position			+= velocity * _gamedata.life_time_delta;

		if(transform.position.y <= ground_y)
		{
			state					= 0;
			destroy();
		}
	}
}
