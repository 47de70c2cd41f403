using UnityEngine;

/// <summary>
/// An enemy that walks to the hero when it is within range and hurts it on contact; hits take its health and it dies
/// (is deactivated) at zero.
/// </summary>
public class chasing_enemy : MonoBehaviour {

	public Transform _instance;

	public int health = 2;
	public float speed = 1.5f;
	public float range = 5f;
	public float damage = 1f;
	public float push_force = 4f;
	public float recover_time = 0.5f;

	public bool colliding_with_player = false;

	private float hurt = 0f;
	private float rest = 0f;
	private Vector3 knock;

	// Use this for initialization
	void Start () {
		if(_instance == null)
			_instance = transform;
	}

	void Update () {
		game_data _gamedata = game_data.Instance();
		float dt = _gamedata.life_time_delta;
		if(dt <= 0f)
			return;

		player p = _gamedata._explorer.get_player();
		Vector3 d = p.transform.position - _instance.position;
		d.y = 0f;
		float an = Mathf.Atan2(d.x, d.z) * 180.0f/Mathf.PI;

		// After taking a hit it slides back along knock; after striking it rests; neither chases.
		if(hurt > 0f) {
			hurt -= dt;
			_instance.position += knock * dt;
			return;
		}
		if(rest > 0f) {
			rest -= dt;
			return;
		}

		if(!p.is_alive())
			return;

		if(colliding_with_player) {
			// Knock-back away from the enemy, as an angle relative to the hero's facing.
			p.hitme(damage, transform, an - p.transform.rotation.eulerAngles.y, push_force);
			rest = recover_time;
			return;
		}

		if(d.magnitude < range && d.magnitude > 0.01f) {
			_instance.rotation = Quaternion.Euler(0f, an, 0f);
			_instance.position += d.normalized * Mathf.Min(speed * dt, d.magnitude);
		}
	}

	public bool hit(int dmg, bool from_player) {
		if(hurt > 0f)
			return false;

		health -= dmg;
		hurt = recover_time;
		knock = Vector3.zero;

		// The hero's own blows throw the enemy back away from it.
		if(from_player) {
			knock = _instance.position - game_data.Instance()._explorer.get_player().transform.position;
			knock.y = 0f;
			knock = knock.normalized * 2f;
		}

		Debug.Log(gameObject.name + " hit, health " + health);

		if(health <= 0)
			gameObject.SetActive(false);

		return true;
	}
}
