using UnityEngine;

/// <summary>
/// The joypad: the stick on W/A/S/D and buttons 0 to 4 on Space, E, I, Y and N.
/// </summary>
public class virtual_joypad : MonoBehaviour {
	public KeyCode[] buttons = { KeyCode.Space, KeyCode.E, KeyCode.I, KeyCode.Y, KeyCode.N };

	public Vector2 get_axis() {
		Vector2 axis = new Vector2(0f, 0f);
		if(Input.GetKey(KeyCode.D)) axis.x += 1f;
		if(Input.GetKey(KeyCode.A)) axis.x -= 1f;
		if(Input.GetKey(KeyCode.W)) axis.y += 1f;
		if(Input.GetKey(KeyCode.S)) axis.y -= 1f;
		return axis.sqrMagnitude > 1f ? axis.normalized : axis;
	}

	public bool get_button_pressed(int i) {
		return Input.GetKey(buttons[i]);
	}

	// True only in the frame the button goes down.
	public bool get_button_single_touch(int i) {
		return Input.GetKeyDown(buttons[i]);
	}
}
