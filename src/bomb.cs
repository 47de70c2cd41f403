using UnityEngine;

/// <summary>
/// A bomb: lit when grabbed, carried, thrown or dropped; it falls until it rests on something solid and explodes
/// when its fuse has burnt, cutting brushes and hurting enemies around it, and one bomb is used up.
/// </summary>
public class bomb : MonoBehaviour {

	public float fuse = 3f;
	public float blast_radius = 2.5f;
	public int damage = 2;
	public float launch_speed = 5f;
	public float launch_up = 3f;
	public float gravity = 10f;
	public float radius = 0.25f;

	private bool held = false;
	private bool falling = false;
	private float timer;
	private Vector3 hold;
	private Vector3 velocity;

	public void grab(Vector3 p) {
		hold = p;
		held = true;
		falling = false;
		timer = fuse;
	}

	public void launch() {
		held = false;
		falling = true;
		velocity = transform.forward * launch_speed + new Vector3(0f, launch_up, 0f);
	}

	public void release(Vector3 p) {
		held = false;
		falling = true;
		transform.position = p;
		velocity = Vector3.zero;
	}

	void Update () {
		float dt = game_data.Instance().life_time_delta;
		if(dt <= 0f)
			return;

		// Lifted from where it was taken to the carry point.
		if(held)
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, hold, 4f * dt);

		if(falling) {
			velocity.y -= gravity * dt;
			transform.position += velocity * dt;

			if(velocity.y < 0f) {
				Collider[] cols = Physics.OverlapSphere(transform.position, radius);
				for(int i = 0; i < cols.Length; i++)
					if(!cols[i].isTrigger && cols[i].gameObject.GetComponent<CharacterController>() == null)
						falling = false;
			}
		}

		timer -= dt;
		if(timer <= 0f)
			explode();
	}

	void explode() {
		game_data _gamedata = game_data.Instance();
		room rm = _gamedata._explorer.get_room();
		Vector3 p = transform.position;

		Debug.Log("bomb exploded");

		brush b = rm.hit_brush(p, blast_radius);
		while(b != null) {
			b.destroy();
			b = rm.hit_brush(p, blast_radius);
		}

		chasing_enemy[] enemies = rm.get_enemies();
		if(enemies != null)
		for(int i = 0; i < enemies.Length; i++)
			if(enemies[i].gameObject.activeSelf)
			if(Vector3.Distance(enemies[i]._instance.position, p) < blast_radius)
				enemies[i].hit(damage, false);

		_gamedata._game.consume_item((int)ItemType.Itm_Bomb, 1);

		if(held)
			_gamedata._explorer.get_player().bomb_exploded();

		Destroy(gameObject);
	}
}
