using UnityEngine;

public class path_point : MonoBehaviour {

	public bool look_at_player;
	/// <summary>
	/// Default pause is 1.
	/// </summary>
	public float pause=1;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
