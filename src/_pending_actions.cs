// Placeholder declarations so src/ compiles until the hero's actions (issue 5) are written: delete each one when its real file lands.
using UnityEngine;

public class anim_extra : MonoBehaviour { }
public class anim_extra_state_machine : StateMachineBehaviour {
	public GameObject actor;
	public System.Action<bool> HitCommand;
	public System.Action<bool> InvulnerableCommand;
	public System.Action<bool, float> BreakCommand;
	public System.Action<int> StepCommand;
	public System.Action<int> ActionCommand;
	public System.Action<AnimatorStateInfo> ExitDelegate;
}
public class zone : MonoBehaviour { public ZoneType type; public float weight; public state_machine _state_machine; public void dig(Vector3 p) { throw new System.NotImplementedException(); } }
public class chasing_enemy : MonoBehaviour { public Transform _instance; public bool colliding_with_player; public bool hit(int dmg, bool from_player) { throw new System.NotImplementedException(); } }
public class lever : MonoBehaviour { public void operate() { throw new System.NotImplementedException(); } }
public class brush : MonoBehaviour { public void destroy() { throw new System.NotImplementedException(); } }
public class brazier : MonoBehaviour { public state_machine _state_machine; public void activate(bool b) { throw new System.NotImplementedException(); } }
public class arrow : MonoBehaviour { public void set_launcher(Transform t) { throw new System.NotImplementedException(); } }
public class bullet : MonoBehaviour { public void set_launcher(Transform t) { throw new System.NotImplementedException(); } public void revert() { throw new System.NotImplementedException(); } }
public class bomb : MonoBehaviour {
	public void grab(Vector3 v) { throw new System.NotImplementedException(); }
	public void launch() { throw new System.NotImplementedException(); }
	public void release(Vector3 v) { throw new System.NotImplementedException(); }
}
[System.Serializable]
public class efx_event { public float frame; public Transform prefab; public Transform parent; public AudioClip sound; public bool internal_done; }
