using UnityEngine;

public class shop_button : MonoBehaviour {
	private game_data _gamedata;
	private Transform dot;
	
	// Use this for initialization
	void Start () {
		// Cached once. The dot child is looked up by name and may be null.
		_gamedata = game_data.Instance();
		
		dot = transform.Find("dot");
	}
	
	// Update is called once per frame
	void Update () {
	}
}
