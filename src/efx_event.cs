using UnityEngine;

/// <summary>
/// One event of a simple_efx timeline: at frame (30 per second) it spawns prefab (under parent when set) and plays sound.
/// </summary>
[System.Serializable]
public class efx_event {
	public float frame;
	public Transform prefab;
	public Transform parent;
	public AudioClip sound;
	public bool internal_done;
}
