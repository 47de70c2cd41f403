using UnityEngine;

/// <summary>
/// A room of an island: its people, enemies, blocks, brushes, chests and dungeon objects are its descendants.
/// </summary>
public class room : MonoBehaviour {
	public int floor;

	public npc[] get_npcs() {
		return GetComponentsInChildren<npc>();
	}

	public chasing_enemy[] get_enemies() {
		return GetComponentsInChildren<chasing_enemy>();
	}

	public moveable_block[] get_moveables() {
		return GetComponentsInChildren<moveable_block>();
	}

	public brush hit_brush(Vector3 p, float r) {
		brush found = null;
		float best = r;
		foreach(brush b in GetComponentsInChildren<brush>()) {
			float d = Vector3.Distance(p, b.transform.position);
			if(d <= best) {
				best = d;
				found = b;
			}
		}
		return found;
	}

	public chest hit_chest(Vector3 p, float r) {
		foreach(chest c in GetComponentsInChildren<chest>())
			if(Vector3.Distance(p, c._instance.position) <= r)
				return c;
		return null;
	}

	// The dungeon object the hero stands at, within a metre.
	public dungeon_object interact_dungeon_object(Vector3 p) {
		foreach(dungeon_object d in GetComponentsInChildren<dungeon_object>())
			if(Vector3.Distance(p, d._instance.position) <= 1f)
				return d;
		return null;
	}

	// Tidies the room being left: what was thrown, dropped or shot in it goes.
	public void clean() {
		foreach(bomb b in FindObjectsOfType<bomb>())
			Destroy(b.gameObject);
		foreach(arrow a in FindObjectsOfType<arrow>())
			Destroy(a.gameObject);
	}
}
