// A stand-in for the Unity engine, not Unity: an animator with one layer of timed states set by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public int fullPathHash, shortNameHash, nameHash;
		public float normalizedTime, length;
		public bool loop;

		public bool IsName(string name)
		{
			int h = Animator.StringToHash(name);
			return h == fullPathHash || h == shortNameHash;
		}
	}

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

		internal StateMachineBehaviour copy() { return (StateMachineBehaviour)MemberwiseClone(); }
	}

	public class Animator : Behaviour
	{
		[Serializable]
		internal class anim_state
		{
			public string name;
			public float length;
			public bool loop;
			public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		}

		static List<Animator> all = new List<Animator>();
		public string defaultState;
		public float speed = 1f;
		[SerializeField] List<anim_state> states = new List<anim_state>();

		// Run time, not copied: the current state and its time, the state the behaviours last entered.
		anim_state cur, entered;
		float time, entered_time;
		bool fresh = true;
		Dictionary<string, float> parms = new Dictionary<string, float>();
		List<StateMachineBehaviour> originals = new List<StateMachineBehaviour>(), copies = new List<StateMachineBehaviour>();

		public Animator() { all.Add(this); }

		public void AddState(string name, float length, bool loop)
		{
			states.Add(new anim_state { name = name, length = length, loop = loop });
		}

		public void AddBehaviour(string state, StateMachineBehaviour b)
		{
			anim_state s = find(state);
			if(s == null)
				throw new ArgumentException("Animator has no state " + state);
			s.behaviours.Add(b);
		}

		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach(char ch in name)
				h = (h ^ ch) * 16777619;
			return (int)h;
		}

		anim_state find(string name) { return states.Find(s => s.name == name); }

		anim_state home { get { return find(defaultState) ?? (states.Count > 0 ? states[0] : null); } }

		anim_state current { get { return cur ?? (cur = home); } }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			go(find(stateName), normalizedTime);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			go(states.Find(s => StringToHash(s.name) == stateNameHash || StringToHash("Base Layer." + s.name) == stateNameHash), normalizedTime);
		}

		void go(anim_state s, float normalizedTime)
		{
			bool keep = float.IsNegativeInfinity(normalizedTime);
			if(s == null) {
				Debug.LogError("Animator.GotoState: State could not be found");
				return;
			}
			if(s == current && keep)
				return;
			cur = s;
			time = keep ? 0f : normalizedTime * s.length;
			fresh = true;
		}

		/// <summary>
		/// Parameters are only stored here: no transition reads them, whereas in Unity they drive
		/// the transitions set up in the controller.
		/// </summary>
		public void SetFloat(string name, float value) { parms[name] = value; }
		public void SetBool(string name, bool value) { parms[name] = value ? 1f : 0f; }

		AnimatorStateInfo info(anim_state s, float t)
		{
			int full = StringToHash("Base Layer." + s.name);
			return new AnimatorStateInfo { fullPathHash = full, nameHash = full, shortNameHash = StringToHash(s.name),
				normalizedTime = s.length > 0f ? t / s.length : 1f, length = s.length, loop = s.loop };
		}

		/// <summary>
		/// The layer index is ignored, since this animator has one layer only; Unity reports the
		/// state of the layer that is asked for.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return current == null ? new AnimatorStateInfo() : info(cur, time);
		}

		// Each animator gets its own copy of each behaviour of the shared configuration, made on first use.
		StateMachineBehaviour mine(StateMachineBehaviour b)
		{
			int i = originals.FindIndex(o => (object)o == b);
			if(i < 0) {
				originals.Add(b);
				copies.Add(b.copy());
				i = copies.Count - 1;
			}
			return copies[i];
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			List<T> r = new List<T>();
			foreach(anim_state s in states)
				foreach(StateMachineBehaviour b in s.behaviours) {
					T m = mine(b) as T;
					if(m != null && !r.Exists(x => (object)x == m))
						r.Add(m);
				}
			return r.ToArray();
		}

		// kind: 0 enter, 1 update, 2 exit.
		void fire(anim_state s, float t, int kind)
		{
			AnimatorStateInfo st = info(s, t);
			for(int i = 0; i < s.behaviours.Count; i++) {
				StateMachineBehaviour m = mine(s.behaviours[i]);
				if(kind == 0) m.OnStateEnter(this, st, 0);
				else if(kind == 1) m.OnStateUpdate(this, st, 0);
				else m.OnStateExit(this, st, 0);
			}
		}

		void advance(float dt)
		{
			anim_state s = current;
			if(s == null)
				return;
			time += dt * speed;
			if(fresh) {
				fresh = false;
				if(entered != null)
					fire(entered, entered_time, 2);
				entered = s;
				fire(s, time, 0);
			} else
				fire(s, time, 1);
			entered_time = time;
			anim_state h = home;
			// A state that does not loop goes back to the default state once its length has run
			// out, whether or not any transition is set; Unity leaves a state only through a
			// transition it has.
			if(!fresh && cur == s && !s.loop && time >= s.length && h != s) {
				cur = entered = h;
				time = 0f;
				fire(s, entered_time, 2);
				entered_time = 0f;
				fire(h, 0f, 0);
			}
		}

		// Called by the frame loop after the physics messages.
		internal static void update_all(float dt)
		{
			all.RemoveAll(a => !a);
			foreach(Animator a in all.ToArray())
				if(a && a.enabled && a.gameObject.activeInHierarchy)
					a.advance(dt);
		}
	}
}
