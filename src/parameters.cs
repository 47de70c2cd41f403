using UnityEngine;


public class parameters : MonoBehaviour {

	/// <summary>
	/// These are fractions, for example 0.075 of a dimension.
	/// </summary>
	public float player_swipe_h_threshold = 0.075f;
	public float player_swipe_v_threshold = 0.125f;
		
	/// <summary>
	/// The same thresholds given in centimetres.
	/// </summary>
	public float player_swipe_h_threshold_cm=0.5f;
	public float player_swipe_v_threshold_cm=0.5f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
