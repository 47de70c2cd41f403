using UnityEngine;

/// <summary>
/// Animator state events: at the normalized times set per state it calls the actor's commands; a time below 0 is unused.
/// Looping states fire their events again on each loop.
/// </summary>
public class anim_extra_state_machine : StateMachineBehaviour {

	public delegate void bool_command(bool b);
	public delegate void break_command(bool b, float t);
	public delegate void int_command(int i);
	public delegate void exit_delegate(AnimatorStateInfo st);

	public GameObject actor;

	public bool_command HitCommand;
	public bool_command InvulnerableCommand;
	public break_command BreakCommand;
	public int_command StepCommand;
	public int_command ActionCommand;
	public exit_delegate ExitDelegate;

	public float hit_on = -1f;
	public float hit_off = -1f;
	public float invulnerable_on = -1f;
	public float invulnerable_off = -1f;
	public float break_on = -1f;
	public float[] steps;
	public float action_at = -1f;
	public int action_id = 0;

	private float last_time;
	private bool hit, invulnerable, broken;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		last_time = -0.0001f;
		hit = invulnerable = broken = false;
		fire(stateInfo);
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		fire(stateInfo);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Windows still open when the state is left are closed.
		if(hit && HitCommand != null)
			HitCommand(false);
		if(invulnerable && InvulnerableCommand != null)
			InvulnerableCommand(false);
		if(broken && BreakCommand != null)
			BreakCommand(false, stateInfo.normalizedTime);
		hit = invulnerable = broken = false;

		if(ExitDelegate != null)
			ExitDelegate(stateInfo);
	}

	// True when the time e (of each loop) was reached since the last call.
	bool crossed(float e, float t) {
		return e >= 0f && Mathf.Floor(t - e) > Mathf.Floor(last_time - e);
	}

	void fire(AnimatorStateInfo st) {
		float t = st.normalizedTime;

		if(crossed(hit_on, t) && HitCommand != null) {
			hit = true;
			HitCommand(true);
		}
		if(crossed(hit_off, t) && HitCommand != null) {
			hit = false;
			HitCommand(false);
		}
		if(crossed(invulnerable_on, t) && InvulnerableCommand != null) {
			invulnerable = true;
			InvulnerableCommand(true);
		}
		if(crossed(invulnerable_off, t) && InvulnerableCommand != null) {
			invulnerable = false;
			InvulnerableCommand(false);
		}
		if(crossed(break_on, t) && BreakCommand != null) {
			broken = true;
			BreakCommand(true, t);
		}
		if(steps != null && StepCommand != null)
			for(int i = 0; i < steps.Length; i++)
				if(crossed(steps[i], t))
					StepCommand(i);
		if(crossed(action_at, t) && ActionCommand != null)
			ActionCommand(action_id);

		last_time = t;
	}
}
