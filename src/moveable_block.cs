using UnityEngine;

/// <summary>
/// A block the hero pushes one step at a time along an axis, when the next place is free.
/// </summary>
public class moveable_block : MonoBehaviour {
	// The model with the collider; the object itself when none.
	public Transform block;
	public float step = 1f;
	public float push_time = 0.5f;

	bool pushing = false;
	Vector3 from;
	Vector3 dir;
	float time;

	public Transform get_real_transform()
	{
		return block != null ? block : transform;
	}

	public bool get_pushing()
	{
		return pushing;
	}

	// How far the block has gone in the current push, x and z.
	public Vector2 get_offset()
	{
		Vector3 o = transform.position - from;
		return new Vector2(o.x, o.z);
	}

	public bool push(Vector3 d)
	{
		if(pushing)
			return false;

		Vector3 target = get_real_transform().position + d * step;
		foreach(Collider c in Physics.OverlapSphere(target, step * 0.45f))
			if(!c.isTrigger && c.transform != get_real_transform())
			{
				Debug.Log(name + " blocked by " + c.name);
				return false;
			}

		pushing		= true;
		from		= transform.position;
		dir			= d;
		time		= 0f;
		return true;
	}

	// Update is called once per frame
	void Update () {
		if(!pushing)
			return;

		// The push ends a frame after the block arrives, so the hero, who reads the offset
		// before or after this update, follows it the whole step.
		if(time >= push_time)
		{
			pushing = false;
			Debug.Log(name + " pushed to " + transform.position);
			return;
		}

		time					+= game_data.Instance().life_time_delta;
		transform.position		= from + dir * step * Mathf.Min(time / push_time, 1f);
	}
}
