using UnityEngine;

/// <summary>
/// What a turret's script would do in the scene: fires its bullet prefab from its muzzle along its facing every period seconds.
/// </summary>
public class bullet_launcher : MonoBehaviour {
	public Transform prefab;
	public float period = 2f;
	public Vector3 muzzle = new Vector3(0f, 0.75f, 0f);
	float timer = 1f;

	void Update () {
		timer -= game_data.Instance().life_time_delta;
		if(timer > 0f)
			return;
		timer = period;
		Transform b = Instantiate(prefab, transform.TransformPoint(muzzle), transform.rotation);
		b.SetParent(transform.parent);
		b.GetComponent<bullet>().set_launcher(transform);
	}
}
