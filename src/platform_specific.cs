/*
 * Fetches the game_data instance on start, then destroys its own game object unless android is
 * set.
 */
using UnityEngine;

public class platform_specific : MonoBehaviour {

	public bool pc;
	public bool ios;
	public bool android;
	public bool amazon;
	public bool wp8;
	
	game_data _gamedata;

	void Start () {
		_gamedata = game_data.Instance();
		
		if (!android) Destroy (gameObject);
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
