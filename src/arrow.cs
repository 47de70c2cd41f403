using System.Collections.Generic;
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

	// Moves a shot ahead for the frame's game time and gives what it meets, less its launcher; nothing while frozen.
	public static List<Collider> fly(Transform shot, Transform launcher, float speed, float radius, ref float travelled) {
		List<Collider> met = new List<Collider>();
		float dt = game_data.Instance().life_time_delta;
		if(dt <= 0f)
			return met;

		shot.position += shot.forward * speed * dt;
		travelled += speed * dt;

		foreach(Collider c in Physics.OverlapSphere(shot.position, radius)) {
			bool own = false;
			for(Transform t = c.transform; t != null; t = t.parent)
				if(t == launcher)
					own = true;
			if(!own)
				met.Add(c);
		}
		return met;
	}

	void Update () {
		List<Collider> cols = fly(transform, launcher, speed, radius, ref travelled);
		for(int i = 0; i < cols.Count; i++) {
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
