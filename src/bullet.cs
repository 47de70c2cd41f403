using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bullet: flies ahead from its launcher and hurts the hero; sent back (revert) it flies to the one who fired it
/// and strikes an enemy it meets. It is gone at anything solid and after its range.
/// </summary>
public class bullet : MonoBehaviour {

	public float speed = 6f;
	public float range = 20f;
	public float radius = 0.25f;
	public float damage = 1f;
	public float push_force = 3f;

	private Transform launcher;
	private Transform origin;
	private float travelled = 0f;

	// The previous launcher is kept as the target of a revert.
	public void set_launcher(Transform t) {
		origin = launcher;
		launcher = t;
	}

	public void revert() {
		if(origin == null)
			return;

		Vector3 d = origin.position - transform.position;
		d.y = 0f;
		transform.rotation = Quaternion.Euler(0f, Mathf.Atan2(d.x, d.z) * 180.0f/Mathf.PI, 0f);
		travelled = 0f;
		Debug.Log("bullet sent back");
	}

	void Update () {
		List<Collider> cols = arrow.fly(transform, launcher, speed, radius, ref travelled);
		for(int i = 0; i < cols.Count; i++) {
			player plr = cols[i].gameObject.GetComponent<player>();
			if(plr != null) {
				// A shield block reverts the bullet, which then flies on.
				if(plr.hitme(damage, transform, transform.rotation.eulerAngles.y - plr.transform.rotation.eulerAngles.y, push_force))
					return;
				Destroy(gameObject);
				return;
			}

			chasing_enemy enmy = cols[i].gameObject.GetComponent<chasing_enemy>();
			if(enmy == null)
			if(cols[i].transform.parent != null)
				enmy = cols[i].transform.parent.gameObject.GetComponent<chasing_enemy>();

			if(enmy != null)
				enmy.hit(1, false);

			if(enmy != null || !cols[i].isTrigger) {
				Destroy(gameObject);
				return;
			}
		}

		if(travelled >= range)
			Destroy(gameObject);
	}
}
