/*
 * Plays a timed list of effect events. Each event fires once when the elapsed time reaches its
 * frame at 30 frames per second, spawning its prefab at this object or under its parent and
 * playing its sound. When frames is positive the list loops with that length, and time advances
 * only while game_data reports a positive life_time_delta.
 */
using UnityEngine;

public class simple_efx : MonoBehaviour {


	public efx_event[] events;
	public float frames;
	private float frame;

	private AudioSource audio_source;

	private game_data _gamedata;

	void Start () {
		// An AudioSource already on the effect is used; otherwise one is added.
		audio_source = this.gameObject.GetComponent<AudioSource>();
		if(audio_source == null) {
			audio_source = this.gameObject.AddComponent<AudioSource>();
		}
		_gamedata = game_data.Instance();
	}
	
	void Update () {
		if(_gamedata != null && this._gamedata.life_time_delta > 0f) {
			for(int i=0; i<events.Length; i++) {
				efx_event e = events[i];
				if(e.internal_done)
					continue;

				// Example: an event at frame 15 fires after 0.5 seconds.
				if(frame >= e.frame / 30f) {
					if(e.prefab != null) {
						Transform t = Instantiate(e.prefab, new Vector3(0f,0f,0f), Quaternion.Euler(0f,0f,0f));
						if(e.parent == null) {
							t.transform.position = this.transform.position;
						} else {
							t.transform.SetParent(e.parent);
							t.transform.localPosition = new Vector3(0f,0f,0f);
						}
						t.transform.localRotation = Quaternion.Euler(0f,0f,0f);
					}
					if(e.sound != null) {
						// Pitch is randomised between 0.9 and 1.1.
						play_sound(e.sound,1f,false,0.9f + Random.value * 0.2f);
					}

					e.internal_done = true;
				}
			}
			frame += Time.deltaTime;
			// Example: frames 60 loops every 2 seconds, so at 2.01 all events rearm and time wraps
			// to 0.01. With frames 0, each event fires only once.
			if(frames > 0f && frame >= frames / 30f) {
				for(int i=0; i<events.Length; i++)
					events[i].internal_done = false;
				
				frame %= frames / 30f;
			}
		}
	}

	public void play_sound(AudioClip clip, float v = 1f, bool loop = false, float pitch = 1f) {
		// A volume of zero or less is raised to 0.01.
		if(v <= 0f)
			v = 0.01f;
		
		if(clip != null && audio_source != null) {
			this.audio_source.PlayOneShot(clip);
			this.audio_source.volume = v;
			this.audio_source.loop = loop;
			this.audio_source.pitch = pitch;
		}
	}
}
