using UnityEngine;

/// <summary>
/// Marks an actor whose animator states carry anim_extra_state_machine events.
/// </summary>
public class anim_extra : MonoBehaviour {
}
