/*
 * Holds one flag, launchable, which is true unless set otherwise.
 */
using UnityEngine;

public class carryable_info : MonoBehaviour {
	public bool launchable = true;
}
