using UnityEngine;

/// <summary>
/// A lever: each operate flips it, turning its handle and switching its target on or off.
/// </summary>
public class lever : MonoBehaviour {

	public bool on = false;
	public Transform handle;
	public GameObject target;

	public void operate() {
		on = !on;

		if(handle != null)
			handle.localRotation = Quaternion.Euler(0f, 0f, on ? -45f : 45f);

		if(target != null)
			target.SetActive(!target.activeSelf);

		Debug.Log(gameObject.name + (on ? " on" : " off"));
	}
}
