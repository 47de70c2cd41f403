/*
 * Runs numbered states, each with optional enter, update and exit callbacks stored in arrays
 * indexed by state number. init allocates the arrays and must come before set_state. The first
 * update enters the initial state; after that, each update with positive dt runs the current
 * state's callback, counts the state timer down and fires any pending delayed change.
 */
using UnityEngine;

public class state_machine {
	
	int initial_state;

	public delegate void state_enter();
	public delegate void state_exit();
	public delegate void state_update();

	public state_exit[] state_exit_methods;
	public state_update[] state_update_methods;
	public state_enter[] state_enter_methods;

	int current_state;
	int prev_state;

	float timer = 0f;

	float delay = 0f;
	int delay_next_state;
	float delay_next_timer = 0f;

	bool initialized = false;

	/// <summary>
	/// current_state -1 means no state, so the next update enters the initial state without calling
	/// any exit callback.
	/// </summary>
	public void reset() {
		current_state = -1;
		prev_state = -1;
		initialized = false;
	}

	public void set_initial_state(int st) {
		initial_state = st;
	}

	public void set_state(int st, state_enter ent, state_update upd, state_exit ext) {
		state_enter_methods[st] = ent;
		state_update_methods[st] = upd;
		state_exit_methods[st] = ext;
	}

	public float get_timer() {
		return timer;
	}

	public int get_state() {
		return current_state;
	}
	public int get_prev_state() {
		return this.prev_state;
	}

	/// <summary>
	/// A positive delay stores one pending change, replacing any earlier one; otherwise the change
	/// happens now. Example: a delay of 0.5 with dt 0.2 fires on the third update, when delay
	/// reaches -0.1.
	/// </summary>
	public void change_state_delayed(int next_state, float dltime, float time = 0f) {
		if(dltime > 0f) {
			delay_next_state = next_state;
			delay_next_timer = time;
			delay = dltime;
		} else {
			change_state(next_state, time);
		}
	}

	/// <summary>
	/// prev_state takes current_state even when the change is refused, so a call for the current
	/// state makes both equal and runs no callbacks. The exit callback runs before the enter
	/// callback.
	/// </summary>
	public void change_state(int next_state, float time = 0f) {
		prev_state = current_state;
		if(prev_state != -1 && state_exit_methods != null && prev_state < state_exit_methods.Length && prev_state != next_state && state_exit_methods[prev_state] != null) {
			state_exit_methods[prev_state]();
		}

		// The state switches to any target below num_states; its enter callback runs when it has one.
		if(next_state != -1 && state_enter_methods != null && prev_state != next_state && next_state < state_enter_methods.Length) {
			if(state_enter_methods[next_state] != null)
				state_enter_methods[next_state]();
			current_state = next_state;
			// timer is what get_timer reports, and update counts it down while the state's update
			// callback exists.
			timer = time;
		}
	}

	public void init(int init_state, int num_states) {
		state_enter_methods = new state_enter[num_states]; //state_enter_methods
		state_exit_methods = new state_exit[num_states]; //state_exit_methods
		state_update_methods = new state_update[num_states]; //state_update_methods

		this.initial_state = init_state;
		this.current_state = -1;
		this.prev_state = -1;

		initialized = false;
	}

	public void start() {
	}

	void Start () {
	}

	public void initialize() {
		if(!initialized) {
			change_state(initial_state, 0f);
			initialized = true;
		}
	}
	
	public void update (float dt) {
		initialize();

		// The timer counts down only while it is positive, so it stops at the first value at or
		// below zero.
		if(dt > 0f && initialized && current_state != -1 && state_update_methods != null && current_state < state_update_methods.Length && state_update_methods[current_state] != null) {
			state_update_methods[current_state]();
			if(timer > 0f) {
				timer -= dt;
			}
		}

		if(dt > 0f && delay > 0f) {
			delay -= dt;
			if(delay <= 0f) {
				change_state(delay_next_state, delay_next_timer);
			}
		}
	}
}
