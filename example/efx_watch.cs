using UnityEngine;

/// <summary>
/// The host's view of an effect, as the rendered screen would show it: it prints when its object appears and each
/// sound that the object's AudioSource plays, and removes the object after life seconds of game time, as a finished
/// particle effect goes.
/// </summary>
public class efx_watch : MonoBehaviour {
	public float life;

	void Start () {
		Debug.Log(name + " spawned at frame " + Time.frameCount);
	}

	void LateUpdate () {
		AudioSource a = GetComponent<AudioSource>();
		if(a != null && a.lastOneShot != null) {
			Debug.Log(name + " plays " + a.lastOneShot.name + " at frame " + Time.frameCount);
			a.lastOneShot = null;
		}
		life -= game_data.Instance().life_time_delta;
		if(life <= 0f)
			Destroy(gameObject);
	}
}
