/*
 * Drives the player character in a Unity scene. It builds the visible model from saved character,
 * armour, weapon and shield choices, and turns joypad input into movement, sword swings, item use,
 * carrying, block pushing and interaction with stairs, doors, chests, NPCs and info objects. A
 * state machine built in initialize holds numbered states (play, fall, falling, dead, dialog, info
 * dialog, door in/out, stair in/out); Update ticks it and runs the per-frame timers. Trigger and
 * controller-collision callbacks record what the player stands in or over, and the play state
 * reads those fields. Animation behaviours call back into this class through delegates that Update
 * re-wires every frame.
 */
using UnityEngine;

public class player : MonoBehaviour
{
	public camera _camera;

	public Transform prefab_shovel_particle;
	public Transform prefab_shovel_sparkles;

	public Transform dummy;

	public Transform attached_shield;
	public Transform attached_sword;
	public Transform attached_sword_rest;

	/// <summary>
	/// Instantiated character model, created by generate_character and parented under this
	/// transform as "_man_"; man is looked up by that name.
	/// </summary>
	private Transform	chr;

	private bool		initialized			= false;

	/// <summary>
	/// Set when the item button starts a use; while set, releasing the button finishes that use
	/// (fires an arrow, or leaves the shield pose) and then clears it.
	/// </summary>
	private bool		item_action;

	/// <summary>
	/// Footstep surface for this frame: LateUpdate resets it to unknown and OnControllerColliderHit
	/// fills it from the touched renderer's material.
	/// </summary>
	private material_type	ground_material;

	/// <summary>
	/// Countdown in seconds; at zero, controls sheathes the sword and hides the shield. Sword
	/// swings and shield use set it to 3.
	/// </summary>
	private float		hide_weapons		= 0.0f;

	/// <summary>
	/// Velocity carried over on ice, added to each move and decayed and clamped in controls.
	/// </summary>
	private Vector3		inertia			= new Vector3 (0.0f, 0.0f, 0.0f);
	private Vector3		move			= new Vector3 (0.0f, 0.0f, 0.0f);
	/// <summary>
	/// Set by animation events to mark a window in which a new sword swing or bomb launch may
	/// interrupt the current animation.
	/// </summary>
	private bool		break_anim_enabled	= false;
	/// <summary>
	/// While true, collisions tests the sword sphere every frame; turning it on empties the hit
	/// list.
	/// </summary>
	private bool		hit_enabled;
	/// <summary>
	/// Seconds of hit-pause after the sword strikes an enemy, lever or brush; while positive,
	/// Update sets the animator speed to zero and controls suppresses push-back movement.
	/// </summary>
	private float		impact_time			= 0.0f;
	/// <summary>
	/// After a dialog ends it is set to 0.5 seconds; controls will not start an NPC conversation
	/// again until it runs down.
	/// </summary>
	private float		delay_dialog		= 0.0f;

	/// <summary>
	/// Set by animation events; while true, hitme ignores damage.
	/// </summary>
	private bool		invulnerable_enabled	= false;

	private Vector3		last_move;

	/// <summary>
	/// Push-back strength from 1 down to 0, decayed in Update at twice the game time step once
	/// hit_time is over; controls turns it into a displacement along push_back_angle when there is
	/// no stick input.
	/// </summary>
	private float		push_back			= 0.0f;
	private float		push_back_force;
	private float		push_back_angle		= 0.0f;
	private float		dmp_angle			= 0.0f;
	/// <summary>
	/// run_factor follows run_factor_target through SmoothDamp, with run_factor_dmp as its
	/// velocity; it is fed to the animator's "run" float and used as footstep volume.
	/// </summary>
	private float		run_factor			= 0.0f;
	private float		run_factor_dmp		= 0.0f;
	private float		run_factor_target	= 0.0f;

	private Animator		animator;
	private CharacterController	controller;
	private Bounds			bounds;

	private bool			idle				= false;
	private explorer		_explorer			= null;	

	private bool slow_terrain					= false;
	private bool fall_terrain					= false;
	private float zone_weight					= 0.0f;
	private bool ice_terrain					= false;

	private bool shovel_terrain					= false;
	private zone shovel_zone					= null;

	private zone camera_zone					= null;
	
	private bool pressed						= false;
	
	private Vector2 start_analogic;
	private input _input;

	private virtual_joypad joypad;

	/// <summary>
	/// Full-path hashes of Animator states, compared with
	/// GetCurrentAnimatorStateInfo(0).fullPathHash to learn the current pose.
	/// </summary>
	private int ht_idle, ht_idle_lamp, ht_idle_carry;
	private int ht_push_idle, ht_push, ht_punch;
	private int ht_shield, ht_bow, ht_shovel;

	/// <summary>
	/// Yaw the stair-out state forces each frame; set to the stair's yaw plus 180 when the player
	/// takes a stair.
	/// </summary>
	private float entering_rotation;
	private Vector3 safe_position;
	/// <summary>
	/// Remaining invulnerability in seconds after taking damage; Update blinks the model and counts
	/// it down.
	/// </summary>
	private float invulnerable_time				= 0.0f;
	/// <summary>
	/// Countdown used by the dead and fall states before calling the explorer's die.
	/// </summary>
	private float timer				= 0.0f;

	private carryable carry_object				= null;
	private bomb carry_bomb						= null;

	private moveable_block pushing_block		= null;
	private ground_switch touching_switch		= null;
	/// <summary>
	/// Local position of the player when a block push started; the block's offset is added to it to
	/// get where the player must stand.
	/// </summary>
	private Vector3 pushing_origins;

	/// <summary>
	/// Stair, NPC and door the player is currently over, set in OnTriggerStay and cleared on any
	/// trigger exit.
	/// </summary>
	private stair  over_stair					= null;
	private stair  over_npc						= null;
	private door   over_door					= null;
	private door entering_door					= null;


	private state_machine _state_machine 	= null;
	private game_data _gamedata				= null;

	private Transform man;
	private anim_extra _anim_extra;

	private AudioSource 		audio_source;

	/// <summary>
	/// Fixed 32-slot list of transforms already struck by the current swing; a null entry is a free
	/// slot.
	/// </summary>
	private Transform [] hit_list				= null;
	private int hit_count						= 0;

	private int swd_anim = 0;

	/// <summary>
	/// Renderers of the current model and the material instances taken from them, at most 8 each;
	/// Update writes the hit tint into every one of them.
	/// </summary>
	private MeshRenderer [] _mr;
	private int num_mr;
	private SkinnedMeshRenderer [] _smr;
	private int num_smr;
	private int num_mtl;
	private Material [] material;
	/// <summary>
	/// Hit flash strength from 1 down to 0; tints materials, pauses the animator and blocks
	/// push-back decay while positive.
	/// </summary>
	private float hit_time				= 0.0f;

	private bool lantern_out = false;

	/// <summary>
	/// Vertical distance fallen since last standing on ground, summed each frame the controller is
	/// airborne.
	/// </summary>
	private float meters_down			= 0.0f;

	private item collect = null;

	public float get_meters_down() { return meters_down; }

	/// <summary>
	/// Returns the live array, not a copy, so callers see and can change the same slots.
	/// </summary>
	public Transform[] get_hit_list()
	{
		return hit_list;
	}

	/// <summary>
	/// Nulls every slot, so the next swing can strike each target again.
	/// </summary>
	public void clear_hit_list()
	{
		for( int i = 0; i < hit_list.Length; i++)
			hit_list[i] = null;
	}
	    
	/// <summary>
	/// Linear search by reference; a null argument matches any free slot.
	/// </summary>
	public bool find_hit_list(Transform t)
	{
		bool found = false;

		for( int i = 0; i < hit_list.Length; i++)
			if( hit_list[i] == t)
			{
				found = true;
				break;
			}

		return found;
	}

	/// <summary>
	/// Frees only the first matching slot; duplicates are not expected since add_to_hit_list
	/// refuses them.
	/// </summary>
	public void remove_from_hit_list(Transform t)
	{
		for( int i = 0; i < hit_list.Length; i++)
			if( hit_list[i] == t)
			{
				 hit_list[i] = null;
				 break;
			}
	}
	
	public int count_hit_list()
	{
		int c = 0;
		
		for( int i = 0; i < hit_list.Length; i++)
			if( hit_list[i] != null )
				c++;

		return c;
	}
	
	/// <summary>
	/// Ignores a transform that is already listed, then stores it in the first free slot. If all 32
	/// slots are taken the transform is not recorded and may be struck again on a later frame of
	/// the same swing.
	/// </summary>
	public void add_to_hit_list(Transform t)
	{
		bool found = false;
		
		for( int i = 0; i < hit_list.Length; i++)
			if( hit_list[i] == t)
			{
				found = true;
				break;
			}

		if(!found)
			for( int i = 0; i < hit_list.Length; i++)
				if( hit_list[i] == null)
				{
					hit_list[i] = t;
					break;
				}
	}

	/// <summary>
	/// Ensures an AudioSource exists on this object, adding one if needed, so play_sound has a
	/// source to use.
	/// </summary>
	void Start ()
	{
		if(gameObject.GetComponent<AudioSource>() == null)
			gameObject.AddComponent<AudioSource>();
		
		audio_source				= gameObject.GetComponent<AudioSource>();
	}

	public int get_state()
	{
		return _state_machine.get_state();
	}

	/// <summary>
	/// With the lantern as current item the shield model is left as it is; in every other case it
	/// is deactivated.
	/// </summary>
	public void hide_shield()
	{
		if(_gamedata.plr_data.current_item == (int)ItemType.Itm_Lantern)
			return;
		
		if(attached_shield != null)
			attached_shield.gameObject.SetActive(false);
	}

	public void show_shield()
	{
		if(_gamedata.plr_data.current_item == (int)ItemType.Itm_Lantern)
			return;
		
		if(attached_shield != null)
			attached_shield.gameObject.SetActive(true);
	}

	/// <summary>
	/// Switches the hand-held sword off and the resting sword on; show_sword does the reverse.
	/// </summary>
	public void hide_sword()
	{
		if(attached_sword != null && attached_sword.gameObject.activeSelf)
			attached_sword.gameObject.SetActive(false);

		if(attached_sword_rest != null)
			attached_sword_rest.gameObject.SetActive(true);
	}

	public void show_sword()
	{
		if(attached_sword != null)
			attached_sword.gameObject.SetActive(true);

		if(attached_sword_rest != null)
			attached_sword_rest.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets the weapon on the model's actor and makes it worn, but the drawn sword stays hidden
	/// until a swing calls show_sword.
	/// </summary>
	public void wear_weapon(int wp)
	{
		if(chr != null)
		{
			chr.gameObject.GetComponent<actor>().set_weapon(wp);
			chr.gameObject.GetComponent<actor>().wear_weapon();

			hide_sword();
		}
	}

	/// <summary>
	/// Rebuilds the model from saved data: the character index picks an actor_character from the
	/// shop list and the armour index picks one of its skins. Any previous model is destroyed
	/// first. Shield and weapon are only fitted when the explorer holds the matching item key,
	/// otherwise -1 is passed. Renderers are gathered from the root, or from direct children only
	/// if the root has none, and their per-object materials are stored for the hit tint.
	/// </summary>
	public void generate_character()
	{
		game _game = _explorer.get_game();
		parameters _parms = _game.get_parms();
		Transform[] characters = _parms.gameObject.GetComponent<actor_shop_items>().characters;
		actor_character a = characters[_gamedata.plr_data.current_character].gameObject.GetComponent<actor_character>();

		if(chr != null)
		{
			Destroy(chr.gameObject);
			chr = null;
		}

		chr = Instantiate( a.skins[_gamedata.plr_data.current_armour] , new Vector3 (0, 0, 0), Quaternion.Euler(0.0f, 180.0f, 0.0f) );

		int w = _gamedata.plr_data.current_weapon;
		int s = _gamedata.plr_data.current_shield;

		chr.gameObject.GetComponent<actor>().set_dress( true );

		chr.transform.parent					= transform;
		chr.transform.localPosition				= new Vector3 (0.0f, 0.0f, 0.0f);
		chr.transform.localScale				= new Vector3 (1.0f, 1.0f, 1.0f);
		chr.transform.localRotation				= Quaternion.Euler (0.0f, 0.0f, 0.0f);

		// initialize and Update look the model up by this name, so it must stay in step with those
		// Find calls.
		chr.name = "_man_";

		if( _explorer.get_key(_keys.item_shield) )
			chr.gameObject.GetComponent<actor>().set_shield( s );
		else
			chr.gameObject.GetComponent<actor>().set_shield( -1 );

		if( _explorer.get_key(_keys.item_sword) )
			chr.gameObject.GetComponent<actor>().set_weapon( w );
		else
			chr.gameObject.GetComponent<actor>().set_weapon( -1 );

		chr.gameObject.GetComponent<actor>().set_shop( false );

		// At most 8 renderers of each kind fit; the model is assumed not to have more direct
		// children with renderers than that.
		_mr = new MeshRenderer[8];
		num_mr = 0;

		_smr = new SkinnedMeshRenderer[8];
		num_smr = 0;
		
		MeshRenderer _m = chr.gameObject.GetComponent<MeshRenderer>();				
		if( _m != null )
			_mr[num_mr++] = _m;
		else
		for( int i = 0; i < chr.transform.childCount; i++ )
		{
			_m = chr.transform.GetChild(i).gameObject.GetComponent<MeshRenderer>();
			if( _m != null )
				_mr[num_mr++] = _m;
		}
			
		SkinnedMeshRenderer _s = chr.gameObject.GetComponent<SkinnedMeshRenderer>();				
		if( _s != null )
			_smr[num_smr++] = _s;
		else
		for( int i = 0; i < chr.transform.childCount; i++ )
		{
			_s = chr.transform.GetChild(i).gameObject.GetComponent<SkinnedMeshRenderer>();
			if( _s != null )
				_smr[num_smr++] = _s;
		}

		// The previous model's instanced materials go with it.
		for( int i = 0; i < num_mtl; i++ )
			Destroy( material[i] );
		num_mtl = 0;
		// Reading .material on a renderer gives it its own material copy, so tinting one model
		// never touches shared assets; those copies are the ones destroyed on the next rebuild.
		material			= new Material[8];

		for( int i = 0; i < num_mr; i++ )
			material[num_mtl++] = _mr[i].material;
		for( int i = 0; i < num_smr; i++ )
			material[num_mtl++] = _smr[i].material;
	}

	public Bounds get_bounds()
	{
		return controller.bounds;
	}
	
	/// <summary>
	/// Called for the first spawn and for each respawn. Every call resets the hit list, rebuilds
	/// the model and clears zone and stair/door/NPC references; if no "_man_" child is found after
	/// the rebuild it stops there. Cached components, animator hashes and the state machine are
	/// only set up once, guarded by initialized, and the hashes and state machine only when that
	/// first call is not a respawn.
	/// </summary>
	public void initialize(bool respawning)
	{
		_gamedata = game_data.Instance();
		_explorer = transform.parent.GetComponent<explorer>();

		hit_list = new Transform[32];
		hit_count = 0;

		generate_character();

		man = transform.Find("_man_");

		if(man == null)
			return;

		slow_terrain					= false;
		ice_terrain					= false;
		shovel_zone 					= null;
		camera_zone						= null;
		
		over_door 						= null;
		over_stair 						= null;
		over_npc 						= null;

		meters_down			= 0.0f;
		
		// controller is still null on the very first call; it is fetched further down.
		if(controller != null)
			controller.enabled			=true;

		if(respawning)
		{
			Debug.Log("respawning");
			// A zero move makes the controller refresh its collision state at the spawn point.
			controller.Move(new Vector3 (0, 0, 0) );

			push_back = 0;
			push_back_angle = 0;
			pushing_block = null;

			invulnerable_time = 0;

			hide_shield();
		}
		
		hide_sword();

		_anim_extra = gameObject.GetComponent<anim_extra> ();
		// Applies the saved current item so the model holds the right prop and the shield shows or
		// hides.
		changed_item( (ItemType)_gamedata.plr_data.current_item );

		if(initialized)
			return;

		initialized	= true;

		_input = gameObject.GetComponent<input>();

		animator = man.gameObject.GetComponent<Animator>();
		joypad				= gameObject.GetComponent<virtual_joypad>();

		if(!respawning)
		{
		controller				= gameObject.GetComponent<CharacterController>();
		bounds					= controller.bounds;

		ht_shovel = Animator.StringToHash("Base Layer.Shovel");
		ht_bow = Animator.StringToHash("Base Layer.Bow");
		ht_shield = Animator.StringToHash("Base Layer.Shield");

		ht_idle = Animator.StringToHash("Base Layer.Idle");
		ht_idle_lamp = Animator.StringToHash("Base Layer.IdleLamp");
		ht_idle_carry = Animator.StringToHash("Base Layer.IdleCarry");
		ht_push_idle = Animator.StringToHash("Base Layer.Push_Idle");
		ht_push = Animator.StringToHash("Base Layer.Push");
		ht_punch = Animator.StringToHash("Base Layer.Punch");
		
		// States 0..10 are registered; state 1 is left without handlers. The play state is 0, dead
		// is 2, dialog 3, info dialog 4, door in 5, door out 6, stair out 7, stair in 8, fall 9
		// and falling 10.
		_state_machine						= new state_machine();
		_state_machine.						init(0, 11);
		_state_machine.						set_state(0, state_play_enter, state_play_update, state_play_exit);
		_state_machine.						set_state(9, state_fall_enter, state_fall_update, state_fall_exit);
		_state_machine.						set_state(10, state_falling_enter, state_falling_update, state_falling_exit);
		_state_machine.						set_state(2, state_dead_enter, state_dead_update, state_dead_exit);
		_state_machine.						set_state(3, state_dialog_enter, state_dialog_update, state_dialog_exit);
		_state_machine.						set_state(4, state_dialog_info_enter, state_dialog_info_update, state_dialog_info_exit);
		_state_machine.						set_state(5, state_doorin_enter, state_doorin_update, state_doorin_exit);
		_state_machine.						set_state(6, state_doorout_enter, state_doorout_update, state_doorout_exit);
		_state_machine.						set_state(8, state_stairin_enter, state_stairin_update, state_stairin_exit);
		_state_machine.						set_state(7, state_stairout_enter, state_stairout_update, state_stairout_exit);
	
		}

		// Snaps the camera onto the player with a very small second argument so it starts on the
		// spawn point.
		controller.Move(new Vector3 (0, 0, 0) );
		_camera.focus_on_target( transform, 0.001f, true );
	}

	/// <summary>
	/// True only with lives left and the play state (0) active; any other state, including dialogs
	/// and transitions, counts as not alive.
	/// </summary>
	public bool is_alive()
	{
		if(_gamedata.plr_data.lives > 0)
		if(_state_machine.get_state() == 0)
			return true;

		return false;
	}

	/// <summary>
	/// Starts the door-in state, passing 0.5 with it; its update returns to play once the state
	/// timer is at or below zero.
	/// </summary>
	public void enter_room_from_door()
	{
		_state_machine.change_state(5, 0.5f);
	}

	public void enter_room_from_stair()
	{
		_state_machine.change_state(8, 0.5f);
	}
	
	/// <summary>
	/// Walks in at full run blend; a door that needs a click also plays the closing sound.
	/// </summary>
	private void state_doorin_enter()
	{
		run_factor						= 1.0f;
		run_factor_target				= 1.0f;

		if(_explorer.get_door() != null)
		if(_explorer.get_door().need_click)
			_gamedata._game.play_sound( _gamedata.game_params.snd_close_door );

		animator.SetFloat("run", run_factor);
		controller.Move (new Vector3 (0, 0, 0) );
	}

	/// <summary>
	/// Moves forward at half speed along the player's facing, plus gravity, until the state timer
	/// runs out, then returns to play. Example: player_speed 4 and a 0.016 step give 4 * 0.5 *
	/// 0.016 = 0.032 units per frame.
	/// </summary>
	private void state_doorin_update()
	{
		animator.speed				= 1.0f;

		move						= new Vector3 (0, 0, 0.5f);
		move 						= transform.localToWorldMatrix * move;
		move						*= _gamedata.game_params.player_speed * _gamedata.life_time_delta;
		move.y						= -_gamedata.game_params.player_gravity * _gamedata.life_time_delta;

		controller.Move(move);

		animator.SetFloat("run", run_factor);

		if(_state_machine.get_timer() <= 0)
			_state_machine.change_state(0, 0);
	}
	
	private void state_doorin_exit()
	{
	    run_factor						= 0.0f;
		run_factor_target				= 0.0f;
	}

	/// <summary>
	/// A door that needs a click leaves the player standing still; a walk-through door keeps them
	/// running out at full speed.
	/// </summary>
	private void state_doorout_enter()
	{
		if(entering_door.need_click)
		{
		    run_factor						= 0.0f;
			run_factor_target				= 0.0f;
		}
		else
		{
			run_factor					= 1.0f;
			run_factor_target			= 1.0f;
		}

		animator.SetFloat("run", run_factor);
	}

	/// <summary>
	/// No exit here; the state ends when something else changes it, such as the explorer after the
	/// room switch.
	/// </summary>
	private void state_doorout_update()
	{
		animator.speed					= 1.0f;

		if(!entering_door.need_click)
		{
			move							= new Vector3 (0, 0, 1);
			move							= transform.localToWorldMatrix * move;
			move							*= _gamedata.game_params.player_speed * _gamedata.life_time_delta;
			move.y							= -_gamedata.game_params.player_gravity * _gamedata.life_time_delta;
	
			controller.Move(move);
		}
		
		animator.SetFloat("run", run_factor);
	}
	
	private void state_doorout_exit()
	{
		run_factor						= 0.0f;
		run_factor_target				= 0.0f;
	}

	/// <summary>
	/// Plays the closing sound for doors and for stairs that are not real stairs; real stairs stay
	/// silent.
	/// </summary>
	private void state_stairin_enter()
	{
		if(_explorer.get_door() != null)
			_gamedata._game.play_sound( _gamedata.game_params.snd_close_door );
		else if(_explorer.get_stair() != null)
		if(!_explorer.get_stair().real_stair)
			_gamedata._game.play_sound( _gamedata.game_params.snd_close_door );
	}

	private void state_stairin_update()
	{
		if(_state_machine.get_timer() <= 0)
			_state_machine.change_state(0, 0);
	}
	
	private void state_stairin_exit()
	{

	}

	private void state_stairout_enter()
	{
		run_factor						= 0.0f;
		run_factor_target				= 0.0f;

		animator.SetFloat("run", run_factor);
	}

	/// <summary>
	/// Holds the yaw chosen when the stair was taken, whatever else turns the transform during the
	/// switch.
	/// </summary>
	private void state_stairout_update()
	{
		Vector3 a							= transform.rotation.eulerAngles;
		a.y									= entering_rotation;
		transform.rotation					= Quaternion.Euler(a);
	}
	
	/// <summary>
	/// Clears the room being left once the stair-out state ends.
	/// </summary>
	private void state_stairout_exit()
	{
		_explorer.get_room().clean();
	}

	/// <summary>
	/// Back in play, the model is shown in full (a blink may have hidden it) and weapons are put
	/// away.
	/// </summary>
	private void state_play_enter()
	{
		entering_door					= null;
		set_rendering(true);
		hide_shield();
		hide_sword();
	}

	/// <summary>
	/// The play state's work each frame: input and movement first, then contact tests with the
	/// updated position.
	/// </summary>
	private void state_play_update()
	{
		if(man == null)
			return;

		controls();
		collisions();
	}
	
	private void state_play_exit()
	{

	}

	/// <summary>
	/// Toggles every child of the model except those whose name contains "SWIPE", so those objects
	/// keep their own active state through blinks.
	/// </summary>
	private void set_rendering(bool a)
	{
		if(a)
		{
			foreach(Transform child in chr.transform)
			{
				if(child.gameObject.name.Contains("SWIPE"))
					continue;

				child.gameObject.SetActive(true);	
			}
		}
		else
		{
			foreach(Transform child in chr.transform)
			{
				if(child.gameObject.name.Contains("SWIPE"))
					continue;
				
				child.gameObject.SetActive(false);	
			}
		}
	}

	/// <summary>
	/// Info dialog: a single touch of button 0 either shows the rest of the sentence at once or
	/// moves on. Example with 3 sentences: on sentence 2 with the sentence over, the next touch
	/// ends the dialog.
	/// </summary>
	private void state_dialog_info_enter()
	{
		_gamedata._explorer.start_dialog();
		run_factor						= 0.0f;
	}

	private void state_dialog_info_update()
	{
		if(joypad.get_button_single_touch(0) )
		{
			if(_gamedata.sentence_over)
			{
				if(_gamedata.current_sentence < _gamedata.dialog_sentences.Length-1)
				{
					_gamedata.current_sentence++;
					_gamedata.current_letter = 0;
					_gamedata.sentence_over = false;
				}
				else
					end_dialog();
			}
			else
				_gamedata.current_letter = _gamedata.dialog_sentences[_gamedata.current_sentence].Length-1;
		}
	}

	/// <summary>
	/// Turns the player toward the NPC. The yaw is -atan2(dz, dx) in degrees plus 90: an NPC
	/// straight along +z gives -90 + 90 = 0, one along +x gives 0 + 90 = 90.
	/// </summary>
	private void state_dialog_enter()
	{
		_gamedata._explorer.start_dialog();
		run_factor						= 0.0f;

		if(_gamedata.dialog_npc != null)
		{
			Vector3 h					= _gamedata.dialog_npc._instance.transform.position - transform.position;
			float angle				= -(Mathf.Atan2(h.z, h.x)) * 180.0f/Mathf.PI + 90.0f;
			Vector3 rot					= transform.rotation.eulerAngles;
			rot.y						= angle;
			transform.rotation			= Quaternion.Euler(rot);
		}
		
		// An empty object left at the last trigger NPC's position is removed before a new one may
		// be made.
		if(_gamedata.dummy_dialog_target != null)
		{
			Destroy(_gamedata.dummy_dialog_target.gameObject);
			_gamedata.dummy_dialog_target = null;
		}

		// For a dialog started by walking into an NPC, an empty object at the NPC's position
		// becomes the camera target, and the exit handlers refocus the camera on the player.
		if(_gamedata.dialog_npc != null)
		if(_gamedata.dialog_npc.get_is_trigger_dialog())
		{
			_gamedata.dummy_dialog_target = new GameObject();
			_gamedata.dummy_dialog_target.transform.position = _gamedata.dialog_npc._instance.transform.position;
			_camera.focus_on_target(_gamedata.dummy_dialog_target.transform, 0.125f);
		}
	}

	private void state_dialog_info_exit()
	{
		_camera.focus_on_target(transform, 0.125f);
	}

	/// <summary>
	/// Holding button 0 speeds up the text. For a question, buttons 3 or 1 on the last, fully shown
	/// sentence run the NPC's transaction and pick the follow-up text from its result: 0 the
	/// yes-item line, 1 the given line, 2 the no-item line.
	/// </summary>
	private void state_dialog_update()
	{
		if(joypad.get_button_pressed(0))
			_gamedata.dialog_fast = true;
		else
			_gamedata.dialog_fast = false;

		if(_gamedata.dialog_is_question)
		{
			if(joypad.get_button_single_touch(3) || joypad.get_button_single_touch(1))
			{
				if(_gamedata.sentence_over)
				if(_gamedata.current_sentence >= _gamedata.dialog_sentences.Length-1)
				{
					Debug.Log("YES");
					
					if(_gamedata.dialog_npc != null)
					{
						int answer = _gamedata.dialog_npc.try_transaction();
						
						Debug.Log("answer " + answer.ToString());
						
						_gamedata.dialog_is_question = false;
						
						switch(answer)
						{
						case 0:
							_explorer.split_dialog( _gamedata.get_dialog(_gamedata.dialog_npc.dialog_yesitem) );
							break;
						case 1:
							_explorer.split_dialog( _gamedata.get_dialog(_gamedata.dialog_npc.dialog_given) );
							break;
						case 2:
							_explorer.split_dialog( _gamedata.get_dialog(_gamedata.dialog_npc.dialog_noitem) );
							break;
						}
					}
				}
			}
		}
		
		// Buttons 4 or 0 show the rest of the sentence or advance. On the last sentence a question
		// takes the no-item branch; an automatic question runs the transaction and only result 1
		// leads to more text, while 0 and 2 end the dialog.
		if(joypad.get_button_single_touch(4) || joypad.get_button_single_touch(0))
		{
			if(_gamedata.sentence_over)
			{
				if(_gamedata.current_sentence < _gamedata.dialog_sentences.Length-1)
				{
					_gamedata.current_sentence++;
					_gamedata.current_letter = 0;
					_gamedata.sentence_over = false;
				}
				else if(_gamedata.dialog_is_question)
				{
					Debug.Log("NO");
					
					_gamedata.dialog_is_question = false;
					_explorer.split_dialog( _gamedata.get_dialog(_gamedata.dialog_npc.dialog_noitem) );
				}
				else if(_gamedata.dialog_is_autoquestion)
				{
					int answer = _gamedata.dialog_npc.try_transaction();
					
					Debug.Log("answer " + answer.ToString());

					
					_gamedata.dialog_is_autoquestion = false;

					switch( answer )
					{
					case 0:
						end_dialog();
						break;
					case 1:
						_explorer.split_dialog( _gamedata.get_dialog(_gamedata.dialog_npc.dialog_given) );
						break;
					case 2:
						end_dialog();
						break;
					}
				}
				else
					end_dialog();
			}
			else
				_gamedata.current_letter = _gamedata.dialog_sentences[_gamedata.current_sentence].Length-1;
		}
	}

	/// <summary>
	/// Also used by other code; it sets the short delay so the same button press cannot reopen a
	/// conversation at once.
	/// </summary>
	public void end_dialog()
	{
		_gamedata._explorer.end_dialog();

		delay_dialog = 0.5f;

		_state_machine.change_state(0, 0);
	}
	private void state_dialog_exit()
	{
		animator.Play("Idle");
		_camera.focus_on_target(transform, 0.125f);
	}

	/// <summary>
	/// Disables the controller so the body no longer moves or collides, forces lives to 0,
	/// broadcasts "dead" under the explorer and starts the 1.5-second countdown to die().
	/// </summary>
	private void state_dead_enter()
	{
		controller.enabled				= false;


		_gamedata.plr_data.lives		= 0;
		animator.Play("Die");

		timer							= 1.5f;
		_explorer.BroadcastMessage("dead");
	}
	
	/// <summary>
	/// Counts down with the game time step, so a paused game also pauses the death timer; die() is
	/// called once, when the timer crosses zero.
	/// </summary>
	private void state_dead_update()
	{
		if(timer > 0)
		{
			timer						-= _gamedata.life_time_delta;
			
			if(timer <= 0)
			{
				_explorer.die();
			}
		}
	}
	
	private void state_dead_exit()
	{
		controller.enabled				= true;
	}

	private void state_falling_enter()
	{
		animator.Play("Falling");
	}
	
	/// <summary>
	/// Only gravity moves the player while falling. In the air, meters_down grows and passing
	/// player_diefade_fall_meters with lives left kills at once. On landing, a drop shorter than
	/// player_die_fall_meters returns to play and resets the counter, anything longer goes to the
	/// dead state.
	/// </summary>
	private void state_falling_update()
	{
		Vector3 m					= new Vector3 (0, 0, 0);
		m.y						= -_gamedata.game_params.player_gravity;

		Vector3 previous			= transform.position;

		controller.Move(m * _gamedata.life_time_delta);

		if(!controller.isGrounded)
		{
			meters_down += Mathf.Abs( transform.position.y - previous.y );

			if(_gamedata.plr_data.lives > 0)
			if(meters_down >= _gamedata.game_params.player_diefade_fall_meters)
			{
				_gamedata.plr_data.lives = 0;
				_explorer.die();
			}
		}
		else
		{
			if(meters_down < _gamedata.game_params.player_die_fall_meters)
			{
				_state_machine.change_state(0, 0);
				meters_down = 0.0f;
			}
			else
			{
				_state_machine.change_state(2, 0);
				_gamedata.plr_data.lives = 0;
			}
		}
	}
	
	private void state_falling_exit()
	{
		animator.Play("Idle");
	}

	/// <summary>
	/// Entered from fall zones or collapsing ground: plays the death animation, broadcasts "dead"
	/// and waits 3 seconds before die(), while gravity keeps pulling the body down.
	/// </summary>
	private void state_fall_enter()
	{
		animator.Play("Die");
		timer						= 3;
		_explorer.BroadcastMessage("dead");
	}

	private void state_fall_update()
	{
		Vector3 m					= new Vector3 (0, 0, 0);
		m.y						= -_gamedata.game_params.player_gravity;

		controller.Move(m * _gamedata.life_time_delta);

		if(timer > 0)
		{
			timer						-= _gamedata.life_time_delta;
			
			if(timer <= 0)
			{
				_explorer.die();
			}
		}
	}
	
	private void state_fall_exit()
	{

	}

	/// <summary>
	/// Called through the animation behaviours' ActionCommand; only action 0 is handled. Effects
	/// spawn 0.7 units along the shield's local x axis. Inside a shovel zone the zone is dug at the
	/// player's position, otherwise sparkles and a fail sound play.
	/// </summary>
	public void action(int act)
	{
		switch(act)
		{
		case 0:
			if(attached_shield == null)
			{
				Debug.LogError("no attached shield transform");
				break;
			}

			if(shovel_zone != null)
			{
				Transform o = Instantiate(prefab_shovel_particle, new Vector3 (0, 0, 0), Quaternion.Euler(0, 180, 0));
				o.transform.position			= attached_shield.transform.TransformPoint( 0.7f, 0, 0);
				o.transform.localRotation		= prefab_shovel_particle.transform.localRotation;

				shovel_zone.dig( transform.position );

				play_sound( _gamedata._game.snd_shovel_dig );
			}
			else
			{
				Transform o = Instantiate(prefab_shovel_sparkles, new Vector3 (0, 0, 0), Quaternion.Euler(0, 180, 0));
				o.transform.position			= attached_shield.transform.TransformPoint( 0.7f, 0, 0);
				o.transform.localRotation		= prefab_shovel_particle.transform.localRotation;

				play_sound( _gamedata._game.snd_shovel_fail );
			}

			break;
		}
	}

	/// <summary>
	/// Footstep event from animation. Nothing plays while the player is not trying to move; volume
	/// follows run_factor and pitch is jittered, 0.925..1.0 for most surfaces and 0.75..1.0 for
	/// grass, stone and unknown ground.
	/// </summary>
	public void step(int ft)
	{
			if(run_factor_target > 0)
			{
				switch(ground_material)
				{
				case material_type.peat:
					play_sound( _gamedata.game_params.step_peat, run_factor, false, 1.0f - Random.value*0.075f );
					break;
				case material_type.grass:
					play_sound( _gamedata.game_params.step_grass, run_factor, false, 0.75f + Random.value*0.25f );
					break;
				case material_type.water:
					play_sound( _gamedata.game_params.step_water, run_factor, false, 1.0f - Random.value*0.075f );
					break;
				case material_type.wood:
					play_sound( _gamedata.game_params.step_wood, run_factor, false, 1.0f - Random.value*0.075f );
					break;
				case material_type.metal:
					play_sound( _gamedata.game_params.step_metal, run_factor, false, 1.0f - Random.value*0.075f );
					break;
				case material_type.ice:
					play_sound( _gamedata.game_params.step_ice, run_factor, false, 1.0f - Random.value*0.075f );
					break;
				case material_type.stone:
					play_sound( _gamedata.game_params.step_stone, run_factor, false, 0.75f + Random.value*0.25f );
					break;
				case material_type.sand:
					play_sound( _gamedata.game_params.step_sand, run_factor, false, 1.0f - Random.value*0.075f );
					break;
				default:
					play_sound( _gamedata.game_params.step_stone, run_factor, false, 0.75f + Random.value*0.25f );
					break;
				}

			}
	}

	/// <summary>
	/// Zero or negative volume is raised to 0.01. The clip plays once on the shared source, and the
	/// volume, loop and pitch values are written onto that source.
	/// </summary>
	public void play_sound(AudioClip clip, float v = 1.0f, bool loop = false, float pitch = 1.0f)
	{
		if(v <= 0)
			v = 0.01f;
		
		if(clip != null)
		if(audio_source != null)
		{
			audio_source.PlayOneShot(clip);
			audio_source.volume		= v;
			audio_source.loop		= loop;
			audio_source.pitch		= pitch;
		}
	}

	/// <summary>
	/// ExitDelegate from the animation behaviours: leaving the shovel state hides the shield model
	/// again.
	/// </summary>
	public void exit_anim_state(AnimatorStateInfo st)
	{
	
		if( st.fullPathHash ==  ht_shovel)
		{
			hide_shield();
		}
	}

	/// <summary>
	/// The time argument is accepted but not used.
	/// </summary>
	public void break_anim_enable(bool _b, float t)
	{
		break_anim_enabled = _b;
	}

	public void invulnerable_enable(bool _b)
	{
		invulnerable_enabled = _b;
	}

	public void hit_enable(bool _b)
	{
		if(_b)
			clear_hit_list();
		
		hit_enabled = _b;
	}

	/// <summary>
	/// First, while alive, a small sphere 2 units above the feet looks for platform objects flagged
	/// to hit the player from below; touching one sends the player to the dead state. Then, during
	/// a sword hit window, the sword's sphere collider is tested in world space and each new
	/// collider is struck once per swing.
	/// </summary>
	private void collisions()
	{
		if(is_alive())
		{
			Vector3 plr_coll_point = transform.position;
			plr_coll_point.y += 2.0f;

			Collider[] plrHitColliders = Physics.OverlapSphere(plr_coll_point, 0.125f);
			for(int i = 0; i < plrHitColliders.Length; i++)
			{
				dungeon_object dobj = plrHitColliders[i].gameObject.GetComponent<dungeon_object>();
				if(dobj == null)
				if(plrHitColliders[i].transform.parent != null)
					dobj = plrHitColliders[i].transform.parent.gameObject.GetComponent<dungeon_object>();
	
				if(dobj != null)
				{
					if(dobj.get_type() == object_info.ObjectType.platform)
					if(dobj.get_obj_info().hit_player_bottom_platform)
					{
						
						_state_machine.change_state(2, 0);
					}
				}
			}
		}

		if(attached_sword != null)
		if(hit_enabled)
		{
			SphereCollider swd = attached_sword.gameObject.GetComponent<SphereCollider>();
			
			Vector3 trans_center = attached_sword.transform.TransformPoint(swd.center);
			// dummy is moved to the sword sphere's world centre each frame the sword is live.
			dummy.transform.position = trans_center;
			
			Collider[] hitColliders = Physics.OverlapSphere(trans_center, swd.radius);

			for(int i = 0; i < hitColliders.Length; i++)
			{
				if(hitColliders[i].transform == attached_sword)
					continue;
				if(hitColliders[i].gameObject == gameObject)
					continue;

				// Colliders whose physics material name contains "NOSWORD" are never struck.
				if(hitColliders[i].material.name.Contains("NOSWORD"))
					continue;

				if(find_hit_list(hitColliders[i].GetComponent<Collider>().transform))
					continue;

				add_to_hit_list(hitColliders[i].GetComponent<Collider>().transform);

				chasing_enemy enmy = hitColliders[i].GetComponent<Collider>().gameObject.GetComponent<chasing_enemy>();
				if(enmy == null)
				if(hitColliders[i].GetComponent<Collider>().transform.parent != null)
					enmy = hitColliders[i].GetComponent<Collider>().transform.parent.gameObject.GetComponent<chasing_enemy>();

				if(enmy != null)
				{
					impact_time = _gamedata.game_params.player_impact_time;

					// The returned flag picks the success or failure effect and sound; the hit
					// pause is applied either way.
					bool success						= enmy.hit(1, true);

					Transform p								= Instantiate(success ? _gamedata.game_params.hit_prefab : _gamedata.game_params.hit_fail_prefab, new Vector3 (0, 0, 0), Quaternion.Euler(0, 180, 0));
					p.transform.position					= trans_center;
					p.transform.rotation					= success ? _gamedata.game_params.hit_prefab.rotation : _gamedata.game_params.hit_fail_prefab.rotation;

					play_sound( success ? _gamedata.game_params.snd_hit : _gamedata.game_params.snd_hit_fail );
				}

				lever lv = hitColliders[i].GetComponent<Collider>().gameObject.GetComponent<lever>();
				if(lv == null)
				if(hitColliders[i].GetComponent<Collider>().transform.parent != null)
					lv = hitColliders[i].GetComponent<Collider>().transform.parent.gameObject.GetComponent<lever>();
		
				if(lv != null)
				{
					impact_time = _gamedata.game_params.player_impact_time;
					
					lv.operate();

					// The lever's own transform is listed too, so a lever hit through a child
					// collider and again through its root is only operated once.
					add_to_hit_list(lv.gameObject.transform);
				}
			}

			Vector3 plr_c							= transform.position;
			// Breakable brushes are searched in a radius from the player that reaches past the
			// sword tip: sword centre 1.2 units away with radius 0.3 gives 1.5.
			brush _brush							= _explorer.get_room().hit_brush( plr_c, Vector3.Distance(plr_c, trans_center) + swd.radius );
			if(_brush != null)
			{
				_brush.destroy();

				impact_time = _gamedata.game_params.player_impact_time;
			}
		}
	}

	/// <summary>
	/// Lets a thrown or dropped bomb clear the carry slot when it goes off.
	/// </summary>
	public void bomb_exploded()
	{
		carry_bomb = null;
	}

	/// <summary>
	/// Play-state input handling, returning early whenever a high-priority action starts. Falling
	/// too far switches to the falling state. A pushed block drags the player with it; otherwise
	/// item use, the button-0 interactions (drop or throw, stairs, doors, NPCs, info, chests,
	/// dungeon objects, grabbing, pushing, sword), aiming and walking are tried in that order. The
	/// final move, gravity and fall distance are applied at the end.
	/// </summary>
	private void controls()
	{
		bool pressed					= true;

		// meters_down is built up further down from frames spent airborne.
		if(meters_down >= _gamedata.game_params.player_start_fall_meters)
		{
			_state_machine.change_state(10, 0);
			return;
		}

		var st							= animator.GetCurrentAnimatorStateInfo(0);
		move							= new Vector3 (0, 0, 0);

		if(hide_weapons > 0.0f)
		{
			hide_weapons				-= _gamedata.life_time_delta;
			
			if(hide_weapons <= 0.0f)
			{
				hide_sword();
				hide_shield();
			}
		}

		// A block that stopped pushing releases the player. While pushing, the player is placed at
		// the start position plus the block's 2D offset mapped to x and z: origins (2,0,3) with
		// offset (0.5,0) puts them at (2.5,0,3).
		if(pushing_block != null)
		{
			if(!pushing_block.get_pushing())
				pushing_block = null;
			else
			{
				if(st.fullPathHash != ht_push)
					animator.Play("Push");

				Vector3 forced				= new Vector3(pushing_block.get_offset().x, 0, pushing_block.get_offset().y) + pushing_origins;
				Vector3 fdistance			= forced - transform.localPosition;
				controller.Move(fdistance);
			}
		}
		else
		{
		Vector3 rot						= transform.localEulerAngles;
		
		Vector2 axis					= joypad.get_axis();

		item it = _explorer.get_game().get_item(_gamedata.plr_data.current_item);


		// Items start only from a plain idle or lantern idle pose with empty hands, on a single
		// touch of button 1.
		if(st.fullPathHash == ht_idle || st.fullPathHash == ht_idle_lamp)
		if(carry_object == null)
		if(carry_bomb == null)
		if(joypad.get_button_single_touch(1))
		{
			Debug.Log("use plr item " + _gamedata.plr_data.current_item.ToString());

			item_action = true;

			switch(_gamedata.plr_data.current_item)
			{
			case (int)ItemType.Itm_Lantern:
				// Toggles the lantern between held and put away and switches to the matching idle
				// pose.
				lantern_out ^= true;

				if( lantern_out ) 
					chr.gameObject.GetComponent<actor>().wear_lamp();
				else
					chr.gameObject.GetComponent<actor>().wear_nothing();

				if( lantern_out )
				{
					if(st.fullPathHash != ht_idle_lamp)
						animator.Play("IdleLamp");
				}
				else
				{
					if(st.fullPathHash != ht_idle)
						animator.Play("Idle");
				}
				break;
			case (int)ItemType.Itm_Shovel:
				
				if(st.fullPathHash != ht_shovel)
				{
					animator.Play("Shovel");
					// The shovel has no release step, so the use flag is cleared at once.
					item_action = false;
					chr.gameObject.GetComponent<actor>().wear_shovel();
					show_shield();
				}

				break;
			case (int)ItemType.Itm_Bow:
				if(st.fullPathHash != ht_bow)
				{
					animator.Play("Bow");
				}
				break;
			case (int)ItemType.Itm_Shield:

				show_sword();
				show_shield();

				hide_weapons			= 3.0f;

				if(st.fullPathHash != ht_shield)
				{
					animator.Play("Shield");
				}
				break;
			case (int)ItemType.Itm_Bomb:

				if(carry_bomb == null)
				if(_gamedata.plr_data.collectibles_count[(int)it.type] > 0)
				{
					Transform bombprefab		= _gamedata._game.get_item((int)ItemType.Itm_Bomb).ammo_prefab;
					if(bombprefab != null)
					{
						hide_sword();
						hide_shield();

						Debug.Log(bombprefab.gameObject.name);
						Transform x					= Instantiate( bombprefab, new Vector3 (0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0.0f) );
						Debug.Log(x.gameObject.name);

						carry_bomb					= x.gameObject.GetComponent<bomb>();
						carry_bomb.transform.SetParent(chr.transform.Find("Bip001"));
						carry_bomb.transform.localPosition				= new Vector3(0.0f, 0.3f, 0.0f);
						carry_bomb.grab(new Vector3(0.0f, 0.0f, 1.2f));

						animator.SetBool("carry", true);
						animator.Play("IdleCarry");
					}
				}

				break;
			}
		}

		// Holding button 1 with the shield up keeps resetting the 3-second weapon timer.
		if(joypad.get_button_pressed(1) && item_action)
		{
			switch(_gamedata.plr_data.current_item)
			{
			case (int)ItemType.Itm_Bow:
				break;
			case (int)ItemType.Itm_Shield:
				hide_weapons			= 3.0f;
				break;
			}
		}

		// Releasing button 1 finishes the use: the bow spends one arrow from stock, if any, and
		// spawns it 0.75 units above the feet with the player's rotation, then returns to idle.
		if(!joypad.get_button_pressed(1))
		if(item_action)
		{
			switch(_gamedata.plr_data.current_item)
			{
			case (int)ItemType.Itm_Bow:
				if(item_action)
				if(_gamedata.plr_data.collectibles_count[_gamedata.plr_data.current_item] > 0)
				{
					_explorer.get_game().consume_item( _gamedata.plr_data.current_item, 1 );

					Transform arr					= _explorer.get_game().get_item( (int)ItemType.Itm_Bow ).ammo_prefab;

					Transform t						= Instantiate( arr, new Vector3 (0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0.0f) );
					Vector3 p						= transform.position;
					p.y								+= 0.75f;
					t.position							= p;
					t.rotation							= transform.rotation;
					t.localScale						= arr.localScale;

					t.gameObject.GetComponent<arrow>().set_launcher(transform);
				}

				animator.Play(ht_idle);
				break;
			case (int)ItemType.Itm_Shield:
				animator.Play(ht_idle);
				break;
			}
			item_action						= false;
			run_factor						= run_factor_target = 0.0f;
		}
		
		
		bool dialog_started = false;
		
		
		// Button 0 runs a chain of interactions; the first one that takes effect returns, so
		// carried items, then stairs, then doors take priority over the rest.
		if(joypad.get_button_single_touch(0))
		{
			if(carry_bomb != null)
			{
				carry_bomb.transform.SetParent( _explorer.get_room().transform);
				carry_bomb.transform.localRotation = transform.localRotation;
				
				Vector3 release_position					= transform.position;

				// Stick pushed past sqrMagnitude 0.25 (a length of 0.5) throws the bomb when in an
				// idle pose or in a break window; otherwise it is dropped 0.3 units above the
				// feet.
				if(axis.sqrMagnitude > 0.25f)
				if(st.fullPathHash == ht_idle || st.fullPathHash == ht_idle_carry || st.fullPathHash == ht_idle_lamp || break_anim_enabled)
				{
					carry_bomb.gameObject.GetComponent<bomb>().launch();

					// Both throwing and dropping start a small push-back of 0.5 along the facing.
					push_back						= 0.5f;
					push_back_angle					= transform.localRotation.eulerAngles.y;

					carry_bomb = null;

					Debug.Log("bomb launched");
					animator.Play("Launch");

					return;
				}

				release_position.y							+= 0.3f;
				carry_bomb.gameObject.GetComponent<bomb>().release(release_position);
				
				push_back						= 0.5f;
				push_back_angle					= transform.localRotation.eulerAngles.y;
				
				carry_bomb = null;

				Debug.Log("bomb dropped");
				animator.SetBool("carry", false);
				animator.Play("Idle");

				return;
			}

			if(carry_object != null)
			if(carry_object.gameObject.GetComponent<carryable>().grabbable())
			{
				carry_object.transform.SetParent( _explorer.get_room().transform);
				carry_object.transform.localRotation = transform.localRotation;
			
				Vector3 release_position				= transform.position;

				// Objects without carryable_info can be thrown; those with it use its launchable
				// flag. Push-back here points opposite the facing.
				bool launchable = true;
				if(carry_object._instance.gameObject.GetComponent<carryable_info>() != null)
					launchable = carry_object._instance.gameObject.GetComponent<carryable_info>().launchable;

				if(axis.sqrMagnitude > 0.25f)
				if(st.fullPathHash == ht_idle || st.fullPathHash == ht_idle_carry || st.fullPathHash == ht_idle_lamp)
				if(launchable)
				{
					carry_object.gameObject.GetComponent<carryable>().launch();

					push_back						= 0.5f;
					push_back_angle					= transform.localRotation.eulerAngles.y + 180;
					carry_object = null;

					animator.Play("Launch");
					return;
				}

				carry_object.gameObject.GetComponent<carryable>().release(release_position);
			
				push_back						= 0.5f;
				push_back_angle					= transform.localRotation.eulerAngles.y + 180;
				carry_object = null;

				animator.SetBool("carry", false);
				animator.Play("Idle");
				return;
			}

			// Taking an active stair: the stair-out state starts and the yaw is set to face away
			// from the stair. A linked stair or door sends the explorer there; with no link, the
			// explorer's island_enter is used.
			if(carry_bomb == null)
			if(carry_object == null)
			if(over_stair != null)
			if(over_stair.gameObject.activeSelf)
			{
				_state_machine.change_state(7, 0.5f);
				entering_rotation					 = over_stair.transform.rotation.eulerAngles.y + 180;

				if(over_stair.linked_stair != null)
				{
					_gamedata._game.play_sound( over_stair.real_stair ? _gamedata.game_params.snd_climb_stair : _gamedata.game_params.snd_open_door );

					if(over_stair.linked_stair.gameObject.GetComponent<stair>() != null)
						_gamedata._explorer.stair_enter(over_stair.linked_stair.gameObject.GetComponent<stair>());
					else if(over_stair.linked_stair.gameObject.GetComponent<door>() != null)
						_gamedata._explorer.door_enter(over_stair.linked_stair.gameObject.GetComponent<door>());
				}
				else
					_gamedata._explorer.island_enter( over_stair.gameObject.GetComponent<stair>() );

				return;
			}
				
			// Doors here are the ones needing a click, recorded as over_door in OnTriggerStay.
			if(carry_object == null)
			if(carry_bomb == null)
			if(over_door != null)
			if(over_door.gameObject.activeSelf)
			{
				_gamedata._game.play_sound( _gamedata.game_params.snd_open_door );

				door_enter(over_door);

				return;
			}

			// Forward probe for info objects, doors and carryables: a sphere of radius 0.5 cast
			// 0.5 units forward from half a unit above the feet.
			Vector3 eyes					= transform.position;
			Vector3 forward					= new Vector3(0, 0, 1);
			forward 						= transform.localToWorldMatrix * forward;
			eyes.y							+= 0.5f;

			Ray ray							= new Ray(eyes, forward);
			RaycastHit[] hits;
			
			hits							= Physics.SphereCastAll(ray, 0.5f, 0.5f);
			
			bool stop_talking				= false;

			// NPCs are tested by distance and facing, not by the cast, and only once the
			// post-dialog delay has run out.
			npc[] room_npcs					= _explorer.get_room().get_npcs();
			if(delay_dialog <= 0)
			if(room_npcs != null)
			for(int i = 0; i < room_npcs.Length; i++)
			if(room_npcs[i].gameObject.activeSelf)
				if(room_npcs[i]._instance.gameObject.activeSelf)
				if(Vector3.Distance(transform.position, room_npcs[i]._instance.transform.position) < room_npcs[i].get_talk_range() )
				{
					// A negative dot product means opposite facings; with the character ahead of the
					// hero they face each other, which is required to start talking.
					float rel = Vector3.Dot(room_npcs[i]._instance.transform.forward, transform.forward);
					if(rel < 0.0f && Vector3.Dot(room_npcs[i]._instance.transform.position - transform.position, transform.forward) > 0.0f)
					{
						_gamedata.dialog_npc		= room_npcs[i];
						room_npcs[i].start_dialog();
						
						_state_machine.change_state(3, 0);
						stop_talking				= true;
						break;
					}
				}
			
			bool stop_talking_info				= false;
			for(int i = 0; i < hits.Length; i++)
			{
				RaycastHit h				= hits[i];

				if(h.collider.transform == transform)
					continue;

				info objinfo					= h.collider.gameObject.GetComponent<info>();
				if(objinfo == null)
				if(h.collider.transform.parent != null)
					objinfo = h.collider.transform.parent.gameObject.GetComponent<info>();

				// Each info object hit sets the dialog target and camera angle, so with several
				// hits the last one wins. The angle is -atan2(dz, dx) in degrees plus 180, then
				// taken modulo 180: an object straight along +x gives 180 and then 0.
				if(objinfo != null)
				{
						_gamedata.dialog_info			= objinfo;
						
						float angle					= -(Mathf.Atan2(objinfo.transform.localPosition.z - transform.localPosition.z, objinfo.transform.localPosition.x - transform.localPosition.x)) * 180.0f/Mathf.PI + 180.0f;
						angle %= 180.0f;

						_camera.setups[1].offset_angle = angle;

						_state_machine.change_state(4, 0);

						stop_talking_info				= true;
				}
			}
				
		
			bool chest_opened					= false;

			// A chest within 1.25 units opens only when the player faces it, with a dot product of
			// facings below -0.3.
			chest chst = _explorer.get_room().hit_chest( transform.position, 1.25f );
			if(chst != null)
				if(!chst.get_done())
				{
					float rel = Vector3.Dot(chst._instance.transform.forward, transform.forward);
					if(rel < -0.3f)
					{
						chst.open(false);
						chest_opened					= true;
					}
				}

			bool dungeon_event					= false;
			
			// A dungeon object near the player gets an interaction; if that fails, its failure
			// dialog is shown when it has one.
			dungeon_object dungeon_event_obj	= _explorer.get_room().interact_dungeon_object( transform.position );
			if(dungeon_event_obj != null)
			if(!dungeon_event_obj.get_done())
			{
				dungeon_event = dungeon_event_obj.interact();
				if(!dungeon_event)
					start_object_dialog(dungeon_event_obj);
			}

			bool stop_and_open					= false;
			
			for(int i = 0; i < hits.Length; i++)
			{
				RaycastHit h				= hits[i];
				if(h.collider.transform != transform)
				{
					Transform first_door		= h.collider.transform;
					// Climbs from the hit collider to the object directly under the room root,
					// where a door component is expected.
					while(first_door.transform.parent != null && first_door.transform.parent != _explorer.get_room().transform )
						first_door				= first_door.transform.parent;

					door dr						= first_door.gameObject.GetComponent<door>();

					if(dr != null)
					if(!dr.get_done())
					if( 
						(dr.need_key && _gamedata._game.get_dungeon_keys() > 0 && dr.need_boss_key == _keys.none) ||
						(dr.need_key && dr.need_boss_key != _keys.none && _gamedata._explorer.get_key(dr.need_boss_key)) )
					{
				        stop_and_open			= true;
						
							if(_explorer.get_camera() != null)
								_explorer.get_camera().focus_on_target( dr.transform, 0.125f );
							_explorer.freeze(1.5f);

							dr.open();
							
							if(dr.release_key_on_opening != _keys.none)
							if(dr.need_key || dr.need_boss_key != _keys.none)
								_explorer.set_key(dr.release_key_on_opening, true, true);

							if(dr.memorize)
							{
								dr.set_done(true);
								dr.save();
							}

							if(dr.need_key && dr.need_boss_key == _keys.none)
								_gamedata._game.consume_dungeon_key();
							else if(dr.need_boss_key != _keys.none)
							{
								item boss_item = _gamedata._game.get_item_by_key( dr.need_boss_key );
								if(boss_item != null)
									_gamedata._game.consume_item((int)boss_item.type, 1);
							}

							_explorer.book_check( _keys.none, 0.0f );
					}
					else
					{
						// A locked door with no way to open it shows its closed-door dialog, if
						// any.
						stop_and_open		= start_door_dialog(dr);
					}
				}
			}

			///////////////////////////////////
			// collect

			bool stop_grabbing			= false;

			// Grabbing takes the first grabbable object in the cast, parents it to the "Bip001"
			// bone and starts the carry pose; not allowed over a stair.
			if( over_stair == null )
			if( carry_object == null )
			for(int i = 0; i < hits.Length; i++)
			{
				RaycastHit h				= hits[i];
				if(h.collider.transform != transform)
				{
					carryable cr			= h.collider.gameObject.GetComponent<carryable>();
					if(cr == null)
					if(h.collider.transform.parent != null)
						cr = h.collider.transform.parent.gameObject.GetComponent<carryable>();

					if(cr != null)
					if(cr.grabbable())
					{
						hide_sword();
						hide_shield();

						stop_grabbing	= true;

						cr.transform.SetParent(chr.transform.Find("Bip001"));
						carry_object = cr;

						cr.grab( new Vector3(0, 0, 1) );
						
						animator.SetBool("carry", true);
						animator.Play("IdleCarry");
						break;
					}
				}
			}

			forward.Normalize();
			bool stop_pushing = false;
			moveable_block[] room_mvbls	= _explorer.get_room().get_moveables();
			// Blocks count only when one of their colliders is within 0.6 units, none of this runs
			// with the lantern out or the hands full.
			Collider[] focusing_mvbls = Physics.OverlapSphere(transform.position, 0.6f);

			if( _gamedata.plr_data.current_item != (int)ItemType.Itm_Lantern || !lantern_out)
			if(carry_object == null)
			if(carry_bomb == null)
			if(over_stair == null)
			if(room_mvbls != null)
			for(int i = 0; i < room_mvbls.Length; i++)
			{
			
			Transform t			= room_mvbls[i].get_real_transform().transform;

			bool found = false;
			for(int j = 0; j < focusing_mvbls.Length; j++)
			if(focusing_mvbls[j].gameObject == t.gameObject)
			{
				found = true;
				break;
			}

			if(!found)
				continue;

			Vector3 d			= t.transform.position - transform.position;
			d.Normalize();

			Vector3 a			= transform.localRotation.eulerAngles;
			// a.y is the yaw toward the block, using the same -atan2 + 90 form as the NPC turn.
			a.y		= -(Mathf.Atan2(d.z, d.x)) * 180.0f/Mathf.PI + 90.0f;
			a.y					%= 360.0f;

				int wdir			= -1;
				float distAngle		= 35.0f;
				float minAngle		= 360.0f;
				
				Vector3 f = transform.forward;
				// The block must lie ahead, within the cosine 0.75 of the facing.
				if(Vector3.Dot(d, f) < 0.75f)
					continue;
				
				// The yaw snaps to the nearest of 0, 90, 180 or 270 within 35 degrees. Example:
				// yaw 80 is 10 from 90, so wdir 1 pushes along +x and the player turns to 90. At
				// 45 every axis is more than 35 away and no push starts.
				float anDist		= Mathf.Abs( Mathf.DeltaAngle(a.y, 0) );
				if(anDist <= distAngle)
				if(anDist < minAngle)
				{
					minAngle		= anDist;
					wdir			= 0;
				}

				anDist				= Mathf.Abs( Mathf.DeltaAngle(a.y, 90) );
				if(anDist <= distAngle)
				if(anDist < minAngle)
				{
					minAngle		= anDist;
					wdir			= 1;
				}

				anDist				= Mathf.Abs( Mathf.DeltaAngle(a.y, 180) );
				if(anDist <= distAngle)
				if(anDist < minAngle)
				{
					minAngle		= anDist;
					wdir			= 2;
				}

				anDist				= Mathf.Abs( Mathf.DeltaAngle(a.y, 270) );
				if(anDist <= distAngle)
				if(anDist < minAngle)
				{
					minAngle		= anDist;
					wdir			= 3;
				}

				if(wdir != -1)
				{
					a.y					= wdir * 90;

					stop_pushing		= true;
					bool pushing			= false;

					switch(wdir)
					{
					case 0:
						pushing			= room_mvbls[i].push( new Vector3(0, 0, 1) );
						break;
					case 1:
						pushing			= room_mvbls[i].push( new Vector3(1, 0, 0) );
						break;
					case 2:
						pushing			= room_mvbls[i].push( new Vector3(0, 0, -1) );
						break;
					case 3:
						pushing			= room_mvbls[i].push( new Vector3(-1, 0, 0) );
						break;
					}

					pushing_block		= room_mvbls[i];

					pushing_origins		= transform.localPosition;

					animator.Play("Push");
					Debug.Log("push " + wdir.ToString());

					hide_sword();
					hide_shield();
					transform.localRotation	= Quaternion.Euler(a);

					return;
				}
			}

			// A sword swing needs the sword key, no stair, none of the earlier interactions
			// started this press, empty hands, and an idle pose or break window.
			if(!dungeon_event)
			if(!stop_and_open)
			if ( !chest_opened )
					if (_explorer.get_key(_keys.item_sword))
					if (over_stair == null)
					if(!stop_pushing)
					{
                        if (st.fullPathHash == ht_idle || st.fullPathHash == ht_idle_lamp || break_anim_enabled)
                        {
							if (carry_object == null)
							if (carry_bomb == null)
							if (pushing_block == null)
							if(!stop_talking)
							if(!stop_and_open)
							if(!stop_grabbing)
							if(!stop_talking_info)
							{
									show_sword();
									if(_gamedata.plr_data.current_item == (int)ItemType.Itm_Shield)
										show_shield();
									else
										hide_shield();

									hide_weapons			= 3.0f;

									// Swings alternate between Sword1 and Sword2 through swd_anim
									// modulo 2.
									switch(swd_anim)
									{
									case 0:
										animator.Play("Sword1");
										break_anim_enabled = false;
										break;
									case 1:
										animator.Play("Sword2");
										break_anim_enabled = false;
										break;
									}

									pressed = true;

									swd_anim++;
									swd_anim %= 2;

									// Auto-aim: among enemies within 3 units, the nearest whose
									// direction is within 45 degrees of the facing sets the new
									// yaw. d points from enemy to player, so 180 is added to get
									// the yaw toward the enemy.
									chasing_enemy[] enemies	= _explorer.get_room().get_enemies();
									float anEm				= 1000.0f;
									float anEmAngle			= -1000.0f;

									if(enemies != null)
									for(int i = 0; i < enemies.Length; i++)
									{
										Vector3 d			= transform.position - enemies[i]._instance.transform.position;
										float a				= -(Mathf.Atan2(d.z, d.x)) * 180.0f/Mathf.PI + 90.0f + 180.0f;

										if(d.magnitude < 3.0f)
										if(d.magnitude < anEm)
										{
											float anDist		= Mathf.Abs( Mathf.DeltaAngle(transform.rotation.eulerAngles.y, a) );
											if(anDist < 45.0f)
											{
												anEm		= d.magnitude;
												anEmAngle	= a;
											}
										}
									}

									if(anEmAngle != -1000.0f)
									{
										transform.rotation		= Quaternion.Euler(0.0f, anEmAngle, 0.0f);
									}

									return;
							}

						}
				}
		}

		// Aiming the shield or bow: the stick angle is made camera-relative with the camera's
		// offset angle and becomes the yaw, plus 180 for the model.
		if(axis.sqrMagnitude > 0.25f)
		if(st.fullPathHash == ht_shield || st.fullPathHash == ht_bow)
		{
			float ca					=  _camera.get_offset_angle();
			float an					= -(Mathf.Atan2(axis.y, axis.x)) * 180.0f/Mathf.PI + 90.0f + ca + 180.0f;
			
			if(Mathf.DeltaAngle(rot.y, an) < 30)
			{
				rot.y					= an;
			}
			else
			{
				rot.y					= an;
				dmp_angle				= 0.0f;
			}
			
			rot.y += 180.0f;
			transform.localEulerAngles	= rot;
		}


		// Free movement runs only from idle-like poses or a break window, and never while pushing.
		if(pushing_block == null)
		if(st.fullPathHash == ht_push_idle 
			|| st.fullPathHash == ht_idle_lamp
			|| st.fullPathHash == ht_idle_carry
			|| st.fullPathHash == ht_idle
			|| break_anim_enabled)
		{
			// With the lantern out, unlit braziers (state 0) found within 0.5 units, on the
			// collider or up to two parents, are lit.
			if(_gamedata.plr_data.current_item == (int)ItemType.Itm_Lantern && lantern_out)
			{
				Collider[] col									= Physics.OverlapSphere(transform.position, 0.5f);
				for(int i = 0; i < col.Length; i++)
				{
					brazier b									= col[i].gameObject.GetComponent<brazier>();
					if(b == null)
					if(col[i].transform.parent != null)
						b = col[i].transform.parent.gameObject.GetComponent<brazier>();

					if(b == null)
					if(col[i].transform.parent != null)
					if(col[i].transform.parent.parent != null)
						b = col[i].transform.parent.parent.gameObject.GetComponent<brazier>();
				
					if(b != null)
				    if(b._state_machine.get_state() == 0)
						b.activate(false);
				}
			}

			// First frame without movement: the run target drops to zero and the right idle pose
			// for carrying, lantern or empty hands is started.
			if(!idle)
			{
				run_factor_target				= 0.0f;

				if(st.fullPathHash != ht_idle_carry
					|| st.fullPathHash != ht_idle
					|| st.fullPathHash != ht_idle_lamp
					|| break_anim_enabled)
				{
					if(carry_object != null
						|| carry_bomb != null)
					{
						if(st.fullPathHash != ht_idle_carry)
							animator.Play("IdleCarry");
					}
					else
					{
						item cur_item = _explorer.get_game().get_item(_gamedata.plr_data.current_item);
						if(cur_item != null)
						{
							if(cur_item.type == ItemType.Itm_Lantern && lantern_out)
							{
								if(st.fullPathHash != ht_idle_lamp)
									animator.Play("IdleLamp");
							}
							else
							{
								if(st.fullPathHash != ht_idle)
									animator.Play("Idle");
							}
						}
						else
						{
							if(st.fullPathHash != ht_idle)
								animator.Play("Idle");
						}
					}
				}
			}

			if(axis.sqrMagnitude > 0.25f)
			{
				// Run blend follows stick strength: (0.6, 0.8) gives 1.0, (0.5, 0.5) gives 0.5. In
				// the air the run blend target is zero.
				run_factor_target			= axis.sqrMagnitude;
			
				if(!controller.isGrounded)
					run_factor_target		= 0.0f;

				float ca					=  _camera.get_offset_angle();
				float an					= -(Mathf.Atan2(axis.y, axis.x)) * 180.0f/Mathf.PI + 90.0f + ca + 180.0f;
				
				if(Mathf.DeltaAngle(rot.y, an) < 30)
				{
					rot.y					= an;
				}
				else
				{
					rot.y					= an;
					dmp_angle				= 0.0f;
				}
				
				rot.y += 180.0f;
				transform.localEulerAngles	= rot;

				// Move direction is the sine and cosine of -an times the constant, giving a unit
				// vector on the ground plane.
				move						= new Vector3 (Mathf.Sin(-an * 0.0174444445f), 0, -(Mathf.Cos(-an * 0.0174444445f)));
				

				
				// Speed scale: slow zones use the zone weight, and carrying and a lit lantern each
				// halve it. Example: speed 4, full stick, carrying with the lantern out gives 4 *
				// 1 * 0.25 = 1.
				float terrain_weight = 1.0f;
				
				if(slow_terrain)
				terrain_weight *= zone_weight;

				if(carry_object != null)
					terrain_weight *= 0.5f;

				if(_gamedata.plr_data.current_item == (int)ItemType.Itm_Lantern && lantern_out)
					terrain_weight *= 0.5f;
				
				move						*= _gamedata.game_params.player_speed * axis.sqrMagnitude * terrain_weight;

				last_move					= move;

				move.y						= -_gamedata.game_params.player_gravity;
				
				idle						= false;
			}
			else
			{
				idle						= true;
				
				// With no stick input and no hit or impact pause, push-back drives the move: force
				// is sin(push_back * 3.14 / 2) times push_back_force, so push_back 1 gives nearly
				// the full force and 0.5 about 0.71 of it.
				if(hit_time <= 0)
				if(impact_time <= 0)
				{
					float force				= Mathf.Sin(push_back*3.14f/2) * push_back_force;
					if(push_back <= 0)
						force					= 0;

					move					= new Vector3(Mathf.Cos( (-push_back_angle + 90) * 0.0174444445f) * force, 0, Mathf.Sin( (-push_back_angle + 90) * 0.0174444445f) * force);

					move.y						= -_gamedata.game_params.player_gravity;
				}
			}
		}

		// On ice, each move adds to inertia scaled by 1 / ((1 - weight) * 100): weight 0.5 divides
		// by 50. Inertia decays by 0.997 each frame and is clamped to 1.25 on x and z.
		if(ice_terrain)
		{
			inertia					+= move / ((1.0f - zone_weight) * 100.0f);
			move					+= inertia;
			inertia					*= 0.997f;
			inertia.y				= 0;

			inertia.x = Mathf.Clamp(inertia.x, -1.25f, 1.25f);
			inertia.z = Mathf.Clamp(inertia.z, -1.25f, 1.25f);
		}
		
		safe_position						= transform.position;

		// SmoothDamp eases run_factor to its target with a 0.125 s smoothing time.
		run_factor = Mathf.SmoothDamp(run_factor, run_factor_target, ref run_factor_dmp, 0.125f, 500.0f);

		}
		
		chasing_enemy[] enmys	= _explorer.get_room().get_enemies();

		// Airborne frames keep only the vertical part of the move, so the player cannot steer
		// while falling.
		if(controller.isGrounded == false)
		{
			move.z					= move.x					= 0;
		}

		Vector3 plr_previous		= transform.position;

		controller.Move(move * _gamedata.life_time_delta);

		if(!controller.isGrounded)
		{
			// Leaving the ground reparents the player from any platform to the explorer, and the
			// drop is added to meters_down; touching ground resets it.
			transform.SetParent(_gamedata._explorer.transform);
			meters_down += Mathf.Abs( transform.position.y - plr_previous.y );
		}
		else
		{
			meters_down = 0.0f;
		}

		// Animator flags for lamp and carry are re-derived from the current item and carry slots
		// every frame.
		item held_item = _explorer.get_game().get_item(_gamedata.plr_data.current_item);
		if(held_item != null)
		{
			if(held_item.type == ItemType.Itm_Lantern && lantern_out)
				animator.SetBool("lamp", true);
			else
				animator.SetBool("lamp", false);
		}
		else
			animator.SetBool("lamp", false);


		if(carry_bomb != null || carry_object != null)
		{
			animator.SetBool("carry", true);
		}
		else
		{
			animator.SetBool("carry", false);
		}
	}
	
	/// <summary>
	/// Switches the held prop for the newly chosen item: empty hands and the shovel hide the
	/// shield, the lantern shows or hides the lamp by lantern_out and shows the shield, every other
	/// item wears the shield. Resetting idle lets controls pick the matching idle pose on the next
	/// frame.
	/// </summary>
	public void changed_item(ItemType wp)
	{
		idle = false;

		switch(wp)
		{
		case ItemType.Itm_Empty:
			chr.gameObject.GetComponent<actor>().wear_nothing();
			hide_shield();
			break;
		case ItemType.Itm_Lantern:
			
			if(lantern_out)
				chr.gameObject.GetComponent<actor>().wear_lamp();
			else
				chr.gameObject.GetComponent<actor>().wear_nothing();

			show_shield();
			break;
		case ItemType.Itm_Shovel:
			chr.gameObject.GetComponent<actor>().wear_shovel();
			hide_shield();
			break;
		default:
			chr.gameObject.GetComponent<actor>().wear_shield();
			break;
		}
	}
	
	private void FixedUpdate()
    {

    }

	/// <summary>
	/// Runs after the frame's physics callbacks: the ground type is cleared so the next controller
	/// hits set it afresh, and stair or NPC references whose objects were deactivated are dropped.
	/// </summary>
	void LateUpdate()
	{
		ground_material = material_type.unknown;

		if(over_stair != null)
		if(!over_stair.gameObject.activeSelf)
			over_stair = null;

		if(over_npc != null)
		if(!over_npc.gameObject.activeSelf)
			over_npc = null;
	}

	/// <summary>
	/// Per-frame driver. The hit tint's alpha follows hit_time, and the animation behaviours are
	/// re-wired because the model and animator can be rebuilt at any time. A zero or negative game
	/// time step freezes the animator and skips the rest. Otherwise the state machine is ticked
	/// with the game time step, and the hit and impact pauses set the animator speed.
	/// </summary>
	void Update()
	{
		for(int i = 0; i < num_mtl; i++)
		{
			if(material[i] != null)
			{
				Color hit_color						= _gamedata.game_params.plr_hit_color;
				hit_color.a							*= hit_time;
				material[i].SetColor("_HitColor", hit_color);
			}
		}

		man = transform.Find("_man_");

		if(man == null)
			return;

		animator = man.GetComponent<Animator>();
		
		anim_extra_state_machine[] anims	= animator.GetBehaviours<anim_extra_state_machine>();
		for(int i = 0; i < anims.Length; i++)
		{
			anims[i].actor				= gameObject;

			anims[i].HitCommand			= hit_enable;
			anims[i].InvulnerableCommand= invulnerable_enable;
			anims[i].BreakCommand		= break_anim_enable;
			anims[i].StepCommand		= step;
			anims[i].ActionCommand		= action;
			anims[i].ExitDelegate		= exit_anim_state;
		}

		if(_gamedata.life_time_delta <= 0)
		{
			animator.speed				= 0.0f;
			return;
		}

		animator.speed				= impact_time > 0 || hit_time > 0 ? 0.0f : 1.0f;

		var st						= animator.GetCurrentAnimatorStateInfo(0);

		if(!_explorer.get_dialog_on())
		if(joypad.get_button_single_touch(2))
		{
			// Opening the inventory outside dialogs sets tutorial bit 4 on first use and saves.
			if( (_gamedata.plr_data.tutorial_mask & 4) == 0)
			{
				_gamedata.plr_data.tutorial_mask |= 4;
				_gamedata.plr_data.save_basic(_gamedata.get_save_wrapper());
			}

			_explorer.enter_inventory();
		}

		_state_machine.update(_gamedata.life_time_delta);
		animator.SetFloat("run", run_factor);

		if(delay_dialog > 0)
			delay_dialog			-= Time.deltaTime;

		if(impact_time > 0)
		{
			impact_time				-= Time.deltaTime;

			if(impact_time < 0)
				impact_time = 0.0f;
		}

		if(invulnerable_time > 0.0f)
		{
			// Blink: k = floor(t * 60), and bit 4 of k flips every 4 counts, so the model toggles
			// every 1/15 s. At t = 1.0, k = 60 has bit 4 set and the model is hidden; at 0.95, k =
			// 57 has it clear and the model shows.
			int k					= Mathf.FloorToInt(invulnerable_time * 15 * 4);
			if( (k & 4) != 0)
				set_rendering(false);
			else
				set_rendering(true);

			invulnerable_time -= _gamedata.life_time_delta;

			if(invulnerable_time <= 0.0f)
				set_rendering(true);
		}

		if(hit_time > 0)
		{
			// Falls from 1 to 0 over enemy_impact_time seconds of real time.
			hit_time				-= Time.deltaTime * (1.0f / _gamedata.game_params.enemy_impact_time);
			
			if(hit_time < 0)
				hit_time = 0.0f;
		}
		
		if(hit_time <= 0)
			if(push_back > 0)
				push_back			-= _gamedata.life_time_delta * 2;

	}

	/// <summary>
	/// Records the surface under the player for footsteps. Once water is found this frame it is
	/// kept, so water wins over other surfaces touched in the same frame.
	/// </summary>
	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		moveable_block move			= null;

		if(hit.gameObject.GetComponent<Renderer>() != null)
		{
			Material mat				= hit.gameObject.GetComponent<Renderer>().sharedMaterial;

			if(mat != null)
			if(ground_material != material_type.water)
				ground_material				= _gamedata.game_params.get_material_type(mat);
		}
	}

	/// <summary>
	/// Leaving an enemy clears its contact flag. Leaving a zone in state 0 or 1 ends its slow, ice,
	/// shovel or camera effect. Any trigger exit clears the stair, NPC and door references, which
	/// OnTriggerStay sets again while the player is still inside one.
	/// </summary>
	void OnTriggerExit(Collider _hit)
	{
		chasing_enemy enm				= _hit.gameObject.GetComponent<chasing_enemy>();
		if(enm == null)
		if(_hit.transform.parent != null)
			enm = _hit.transform.parent.gameObject.GetComponent<chasing_enemy>();

		if(enm != null)
		{
			enm.colliding_with_player = false;
		}


		zone zn				= _hit.gameObject.GetComponent<zone>();
		if(zn == null)
		if(_hit.transform.parent != null)
			zn = _hit.transform.parent.gameObject.GetComponent<zone>();
		
		if(zn != null)
		if(zn._state_machine.get_state() == 1 || zn._state_machine.get_state() == 0)
		{
			switch(zn.type)
			{
			case ZoneType.Slow:
				slow_terrain					 = false;
				break;
			case ZoneType.Ice:
				ice_terrain					 = false;
				break;
			case ZoneType.Shovel:
				shovel_zone						= null;
				break;
			case ZoneType.Camera:
				camera_zone						= null;
				break;
			}
		}


		
		over_stair = null;
		over_npc = null;
		over_door = null;
	}

	public zone get_camera_zone()
	{
		return camera_zone;
	}

	/// <summary>
	/// Runs only in the play state. Platforms become the player's parent so it rides them. A linked
	/// stair flagged must_look needs the player facing it (dot below -0.6). NPCs that trigger
	/// dialog on contact start it when no dialog target is set. Click doors that are open or
	/// keyless become over_door. Collapsing ground in state 1 and fall zones start the fall state.
	/// Other zones set their terrain effect.
	/// </summary>
	void OnTriggerStay(Collider _hit)
	{
		if(_state_machine.get_state() != 0)
			return;
		
		dungeon_object dobj = _hit.gameObject.GetComponent<dungeon_object>();
		if(dobj == null)
		if(_hit.transform.parent != null)
			dobj = _hit.transform.parent.gameObject.GetComponent<dungeon_object>();

		if(dobj != null)
		{
			if(dobj.get_obj_info().type == object_info.ObjectType.platform)
				transform.SetParent(dobj._instance.transform);
		}



		chasing_enemy enm				= _hit.gameObject.GetComponent<chasing_enemy>();
		if(enm == null)
		if(_hit.transform.parent != null)
			enm = _hit.transform.parent.gameObject.GetComponent<chasing_enemy>();

		if(enm != null)
		{
			enm.colliding_with_player = true;
		}


		stair str					= _hit.gameObject.GetComponent<stair>();
		if(str == null)
		if(_hit.GetComponent<Collider>().transform.parent != null)
			str = _hit.GetComponent<Collider>().transform.parent.gameObject.GetComponent<stair>();

		if(str != null)
		if( str.external_link != object_info.ExternalType.none || str.linked_stair != null)
		{
			float df = Vector3.Dot(_hit.transform.forward, transform.forward);
			if(!str.must_look || df < -0.6f)
				over_stair				= str;
			else
				over_stair				= null;
		}
	
		if( _gamedata.dialog_npc == null )
		if( _gamedata.dialog_item == null )
		if( _gamedata.dialog_info == null )
		if( _gamedata.dialog_door == null )
		{
			npc n				= _hit.gameObject.GetComponent<npc>();
			if(n == null)
			if(_hit.GetComponent<Collider>().transform.parent != null)
				n = _hit.GetComponent<Collider>().transform.parent.gameObject.GetComponent<npc>();

			if(n != null)
			if(n.ready_to_dialog() )
			if(!n.get_trigger_dialog_done())
			{
				_gamedata.dialog_npc		= n;
				n.start_dialog(true);

				_state_machine.change_state(3, 0);
			}
		}

		door dr						= _hit.gameObject.GetComponent<door>();
		if(dr == null)
		if(_hit.GetComponent<Collider>().transform.parent != null)
			dr = _hit.GetComponent<Collider>().transform.parent.gameObject.GetComponent<door>();

		if(dr != null)
		if(dr.external_link != object_info.ExternalType.none || dr.linked_door != null)
		{
			if(dr.need_click)
				if(!dr.need_key || dr.get_done() )
					over_door				= dr;
		}

		dungeon_object dobj_ground_falling = _hit.gameObject.GetComponent<dungeon_object>();
		if(dobj_ground_falling != null)
		if(dobj_ground_falling.get_type() == object_info.ObjectType.falling_ground)
		if(dobj_ground_falling._state_machine.get_state() == 1)
		{
			_state_machine.change_state(9, 0);
		}

		zone zn				= _hit.gameObject.GetComponent<zone>();
		if(zn == null)
		if(_hit.transform.parent != null)
			zn = _hit.transform.parent.gameObject.GetComponent<zone>();
		
		if(zn != null)
		if(zn._state_machine.get_state() == 1 || zn._state_machine.get_state() == 0)
		{
			switch(zn.type)
			{
			case ZoneType.Fall:
				_state_machine.change_state(9, 0);
				break;
			case ZoneType.Hit:
				hitme();
				break;
			case ZoneType.Slow:
				slow_terrain					 = true;
				zone_weight						= zn.weight;
				break;
			case ZoneType.Ice:
				ice_terrain						 = true;
				zone_weight						= zn.weight;
				break;
			case ZoneType.Shovel:
				shovel_zone						= zn;
				break;
			case ZoneType.Camera:
				camera_zone						= zn;
				break;
			}
		}

	}

	/// <summary>
	/// Walk-through doors (no click needed) that are open or need no key are entered on contact,
	/// but only in the play state while game time is running.
	/// </summary>
	void OnTriggerEnter(Collider hit)
	{

		if(_state_machine.get_state() == 0)
		if(_gamedata.life_time_delta > 0)
		{
			door dr							= hit.gameObject.GetComponent<door>();
			if(dr == null)
			if(hit.transform.parent != null)
				dr = hit.transform.parent.gameObject.GetComponent<door>();

			if(dr != null)
			if((!dr.need_key && dr.need_boss_key == _keys.none) || dr.get_done() )
			if(!dr.need_click)
					door_enter(dr);
		}
	}

	/// <summary>
	/// Carried objects are destroyed rather than taken along. Doors leading off the map and linked
	/// doors both start the door-out state with 2.5 and clear the room; the link then hands over to
	/// the explorer as a door or stair entry.
	/// </summary>
	public void door_enter(door dor)
	{
		entering_door				= dor;

		if(carry_object != null)
		{
			carry_object.destroy();
			carry_object = null;
		}

		if(dor.external_link != object_info.ExternalType.none)
		{
					
			_state_machine.change_state(6, 2.5f);
			_explorer.get_room().clean();
			_gamedata._explorer.island_enter( dor.gameObject.GetComponent<door>() );
		}
		else
		if(dor.linked_door != null)
		{
			_state_machine.change_state(6, 2.5f);
			_explorer.get_room().clean();

			if(dor.linked_door.gameObject.GetComponent<door>() != null)
				_gamedata._explorer.door_enter(dor.linked_door.gameObject.GetComponent<door>());
			else if(dor.linked_door.gameObject.GetComponent<stair>() != null)
				_gamedata._explorer.stair_enter(dor.linked_door.gameObject.GetComponent<stair>());
		}
	}

	/// <summary>
	/// A collectible still shown from before is sped up before the new one takes its place.
	/// </summary>
	public void push_current_collectible(item col)
	{
		if(collect != null)
		if(collect.gameObject.activeSelf)
			collect.speedup();

		collect				= col;
	}
	
	/// <summary>
	/// Turns the player by the camera direction: yaw is atan2(dx, dz) in degrees plus 180, so a
	/// camera straight along +z gives 180. The item becomes the only dialog target before the
	/// dialog state starts.
	/// </summary>
	public void start_collect_dialog(item it)
	{
		Vector3 h					= _explorer.get_camera().transform.position - transform.position;
		float angle				= Mathf.Atan2(h.x, h.z) * 180.0f/3.14f + 180.0f;
		Vector3 rot					= transform.rotation.eulerAngles;
		rot.y						= angle;
		transform.rotation			= Quaternion.Euler(rot);

		_gamedata.dialog_item = it;

		_gamedata.dialog_npc = null;
		_gamedata.dialog_info = null;
		_gamedata.dialog_door = null;
		_gamedata.dialog_dobj = null;

		play_sound(_gamedata.game_params.snd_tada);
		animator.Play("Collect");
		_state_machine.change_state(3, 0);
	}

	/// <summary>
	/// Starts the dialog state only if the object has a failure dialog, making it the only dialog
	/// target; returns whether a dialog began.
	/// </summary>
	public bool start_object_dialog(dungeon_object dob)
	{
		if(dob.on_interact_fail_dialog != null && dob.on_interact_fail_dialog.Length > 0)
		{
			_gamedata.dialog_dobj			= dob;

			_gamedata.dialog_door = null;
			_gamedata.dialog_npc = null;
			_gamedata.dialog_info = null;
			_gamedata.dialog_item = null;

			_state_machine.change_state(3, 0);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Same pattern for a door's closed-door dialog; the result also stops controls from opening
	/// the door or swinging.
	/// </summary>
	public bool start_door_dialog(door dr)
	{
		if(dr.on_closed_dialog != null && dr.on_closed_dialog.Length > 0)
		{
			_gamedata.dialog_door			= dr;

			_gamedata.dialog_dobj = null;
			_gamedata.dialog_npc = null;
			_gamedata.dialog_info = null;
			_gamedata.dialog_item = null;

			_state_machine.change_state(3, 0);
			return true;
		}

		return false;
	}

	/// <summary>
	/// With the shield up, a bullet is sent back to its launcher and the player is pushed back with
	/// force 1 and flashes, taking no damage; only this case returns true. Otherwise the hit
	/// removes floor(dmg) hearts (1.5 removes 1), destroys any carried object, starts push-back and
	/// one second of invulnerability, and enters the dead state once lives run out.
	/// </summary>
	public bool hitme(float dmg = 1.0f, Transform hitter = null, float pb_angle = 0.0f, float pb_force = 0.0f)
	{
		var st									= animator.GetCurrentAnimatorStateInfo(0);
		if(st.fullPathHash ==  ht_shield)
		{
			bullet bul = hitter != null ? hitter.gameObject.GetComponent<bullet>() : null;
			if(bul != null)
			{
				bul.set_launcher(transform);
				bul.revert();
				
				push_back						= 1;
				push_back_force					= 1;
				hit_time						= 1;

				push_back_angle					= transform.localRotation.eulerAngles.y + pb_angle;

				return true;
			}
		}

		
		// During invulnerability, an animation's invulnerable window or after death further hits
		// are ignored.
		if(invulnerable_time > 0 || invulnerable_enabled)
			return false;
			
		if(_gamedata.plr_data.lives <= 0)
			return false;

		if(carry_object != null)
		{
			carry_object.destroy();
			carry_object = null;
		}

		hit_time						= 1;

		_explorer.get_game().heart_decrease( Mathf.FloorToInt(dmg) );
		
		push_back						= 1;
		push_back_force					= pb_force;
		push_back_angle					= transform.localRotation.eulerAngles.y + pb_angle;

		invulnerable_time				= 1.0f;

		if(_gamedata.plr_data.lives <= 0)
		{
			_state_machine.change_state(2, 0);
		}

		return false;
	}
	
	

}
