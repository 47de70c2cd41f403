using UnityEngine;

/// <summary>
/// An arrow: flies straight ahead from its launcher, strikes the first enemy it meets, stops at anything solid and
/// is gone after its range.
/// </summary>
public class arrow : MonoBehaviour {

	public float speed = 12f;
	public float range = 20f;
	public float radius = 0.25f;
	public int damage = 1;

	private Transform launcher;
	private float travelled = 0f;

	public void set_launcher(Transform t) {
		launcher = t;
	}

	void Update () {
		float dt = game_data.Instance().life_time_delta;
		if(dt <= 0f)
			return;

		transform.position += transform.forward * speed * dt;
		travelled += speed * dt;

		Collider[] cols = Physics.OverlapSphere(transform.position, radius);
		for(int i = 0; i < cols.Length; i++) {
			bool own = false;
			for(Transform t = cols[i].transform; t != null; t = t.parent)
				if(t == launcher)
					own = true;
			if(own)
				continue;

			chasing_enemy enmy = cols[i].gameObject.GetComponent<chasing_enemy>();
			if(enmy == null)
			if(cols[i].transform.parent != null)
				enmy = cols[i].transform.parent.gameObject.GetComponent<chasing_enemy>();

			if(enmy != null) {
				enmy.hit(damage, true);
				Destroy(gameObject);
				return;
			}

			if(!cols[i].isTrigger) {
				Destroy(gameObject);
				return;
			}
		}

		if(travelled >= range)
			Destroy(gameObject);
	}
}
