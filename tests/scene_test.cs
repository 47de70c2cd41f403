using System.IO;
using UnityEngine;
using Xunit;

// Each test starts the example's hero screen afresh, with prefs of its own.
[Collection("scene")]
public class scene_test {
	protected game_data gd;

	public scene_test() {
		PlayerPrefs.path = Path.GetTempFileName();
		restart();
	}

	// A new start of the program on the same prefs.
	protected void restart() {
		PlayerLoop.Reset();
		game_data.reset();
		host.start();
		gd = game_data.Instance();
	}
}
