using UnityEngine;

/// <summary>
/// A breakable brush: the sword or a bomb cuts it, and it is gone.
/// </summary>
public class brush : MonoBehaviour {

	public void destroy() {
		gameObject.SetActive(false);
		Debug.Log(gameObject.name + " cut");
	}
}
