// Placeholder declarations so src/ compiles until the hero's interactions (issue 6) are written: delete each one when its real file lands.
using UnityEngine;

public class object_info : MonoBehaviour {
	public enum ObjectType { none, platform, falling_ground }
	public enum ExternalType { none = 0, island_one, island_two }
	public ObjectType type;
	public bool hit_player_bottom_platform;
}
public class door : MonoBehaviour {
	public bool need_click, need_key, memorize;
	public _keys need_boss_key, release_key_on_opening;
	public object_info.ExternalType external_link;
	public Transform linked_door;
	public string on_closed_dialog;
	public void open() { throw new System.NotImplementedException(); }
	public bool get_done() { throw new System.NotImplementedException(); }
	public void set_done(bool b) { throw new System.NotImplementedException(); }
	public void save() { throw new System.NotImplementedException(); }
}
public class stair : MonoBehaviour { public Transform linked_stair; public bool real_stair, must_look; public object_info.ExternalType external_link; }
public class npc : MonoBehaviour {
	public Transform _instance;
	public string dialog_yesitem, dialog_given, dialog_noitem;
	public string get_dialog() { throw new System.NotImplementedException(); }
	public float get_talk_range() { throw new System.NotImplementedException(); }
	public bool ready_to_dialog() { throw new System.NotImplementedException(); }
	public bool get_trigger_dialog_done() { throw new System.NotImplementedException(); }
	public bool get_is_trigger_dialog() { throw new System.NotImplementedException(); }
	public void start_dialog(bool trigger = false) { throw new System.NotImplementedException(); }
	public int try_transaction() { throw new System.NotImplementedException(); }
}
public class info : MonoBehaviour { public string dialog; }
public class chest : MonoBehaviour {
	public Transform _instance;
	public void open(bool b) { throw new System.NotImplementedException(); }
	public bool get_done() { throw new System.NotImplementedException(); }
}
public class dungeon_object : MonoBehaviour {
	public Transform _instance;
	public state_machine _state_machine;
	public string on_interact_fail_dialog;
	public object_info get_obj_info() { throw new System.NotImplementedException(); }
	public object_info.ObjectType get_type() { throw new System.NotImplementedException(); }
	public bool get_done() { throw new System.NotImplementedException(); }
	public bool interact() { throw new System.NotImplementedException(); }
}
public class carryable : MonoBehaviour {
	public Transform _instance;
	public void grab(Vector3 v) { throw new System.NotImplementedException(); }
	public void launch() { throw new System.NotImplementedException(); }
	public void release(Vector3 v) { throw new System.NotImplementedException(); }
	public bool grabbable() { throw new System.NotImplementedException(); }
	public void destroy() { throw new System.NotImplementedException(); }
}
public class carryable_info : MonoBehaviour { public bool launchable; }
public class moveable_block : MonoBehaviour {
	public bool push(Vector3 d) { throw new System.NotImplementedException(); }
	public bool get_pushing() { throw new System.NotImplementedException(); }
	public Vector2 get_offset() { throw new System.NotImplementedException(); }
	public Transform get_real_transform() { throw new System.NotImplementedException(); }
}
public class ground_switch : MonoBehaviour { }
