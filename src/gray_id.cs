using UnityEngine;

/// <summary>
/// The slot number of an owned item's gray marker in the shop row.
/// </summary>
public class gray_id : MonoBehaviour {
	public int _id;
}
