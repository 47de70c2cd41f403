using UnityEngine;

[System.Serializable]
public class camera_setup {
	public Vector3 offset = new Vector3(0f, 8f, -8f);
	public float offset_angle;
}

/// <summary>
/// Follows its target from the current setup's offset, turned by offset_angle; setup 1 is used while a sign is read.
/// </summary>
public class camera : MonoBehaviour {
	public camera_setup[] setups;

	Transform target;
	float damping = 0.125f;

	public void focus_on_target(Transform t, float d, bool immediate = false) {
		target = t;
		damping = d;
		if(immediate)
			transform.position = wanted();
	}

	camera_setup setup() {
		return setups[game_data.Instance().dialog_info != null && setups.Length > 1 ? 1 : 0];
	}

	public float get_offset_angle() {
		return setup().offset_angle;
	}

	Vector3 wanted() {
		return target.position + Quaternion.Euler(0f, setup().offset_angle, 0f) * setup().offset;
	}

	void LateUpdate () {
		if(target == null)
			return;
		transform.position = Vector3.Lerp(transform.position, wanted(), Mathf.Clamp01(Time.deltaTime / damping));
		transform.rotation = Quaternion.LookRotation(target.position - transform.position);
	}
}
