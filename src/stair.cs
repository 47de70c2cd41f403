using UnityEngine;

/// <summary>
/// A stair (or a doorway used like one): its trigger lets the hero take it with the button.
/// </summary>
public class stair : MonoBehaviour {
	// The stair or door it leads to; none with an external link to another island.
	public Transform linked_stair;
	public bool real_stair = true;
	public object_info.ExternalType external_link = object_info.ExternalType.none;
	// Taken only when the hero faces into it.
	public bool must_look = false;
}
