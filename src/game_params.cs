using UnityEngine;

/// <summary>
/// The game's tuning values and shared clips and prefabs, on the GameObject named "game".
/// </summary>
public class game_params : MonoBehaviour {
	public float player_speed = 4f;
	public float player_gravity = 10f;
	public float player_start_fall_meters = 0.5f;
	public float player_die_fall_meters = 6f;
	public float player_diefade_fall_meters = 12f;
	public float player_impact_time = 0.1f;
	public float enemy_impact_time = 0.25f;
	public int player_lives = 3;
	public Color plr_hit_color = new Color(1f, 0f, 0f, 1f);

	public Transform hit_prefab;
	public Transform hit_fail_prefab;

	public AudioClip snd_hit;
	public AudioClip snd_hit_fail;
	public AudioClip snd_open_door;
	public AudioClip snd_close_door;
	public AudioClip snd_climb_stair;
	public AudioClip snd_tada;

	public AudioClip step_peat;
	public AudioClip step_grass;
	public AudioClip step_water;
	public AudioClip step_wood;
	public AudioClip step_metal;
	public AudioClip step_ice;
	public AudioClip step_stone;
	public AudioClip step_sand;

	// Materials are named after their type, e.g. "grass" or "stone_floor".
	public material_type get_material_type(Material m) {
		foreach(material_type t in System.Enum.GetValues(typeof(material_type)))
			if(t != material_type.unknown && m.name.ToLower().Contains(t.ToString()))
				return t;
		return material_type.unknown;
	}
}
