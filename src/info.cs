using UnityEngine;

/// <summary>
/// A sign: facing it and pressing the button shows its dialog.
/// </summary>
public class info : MonoBehaviour {
	public string dialog;
}
