/*
 * Marks an object with a component that has no members or behaviour.
 */
using UnityEngine;

public class ground_switch : MonoBehaviour {
}
