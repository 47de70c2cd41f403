using UnityEngine;

/// <summary>
/// An island the debug panel can jump to.
/// </summary>
public class island_jump : MonoBehaviour {
	public _island_type jump;
}
