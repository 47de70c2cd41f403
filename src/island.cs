using UnityEngine;

/// <summary>
/// An island: its rooms are its children; the hero enters it at start_point.
/// </summary>
public class island : MonoBehaviour {
	public string title;
	public _island_type type;
	public Transform start_point;
}
