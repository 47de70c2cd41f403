using UnityEngine;

/// <summary>
/// The pointer: mouse buttons and position.
/// </summary>
public class input : MonoBehaviour {
	public bool get_click(int i) {
		return Input.GetMouseButton(i);
	}

	public Vector2 get_click_pos() {
		return Input.mousePosition;
	}
}
