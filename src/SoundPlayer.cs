/*
 * Keeps one audio object alive across scene loads and plays a one-shot clip chosen by a name
 * string, unless sound_on is false.
 */
using UnityEngine;
using System.Collections.Generic;
public class SoundPlayer : MonoBehaviour {
	public bool sound_on = true;
	public AudioClip pick_move;
	public AudioClip hero_hurt;
	public AudioClip foe_hurt;
	public AudioClip echo;
	public AudioClip win;
	public AudioClip lose;
	
	private AudioSource source;
	private static Dictionary<string, int> an;
	
	/// <summary>
	/// Static, so all instances share it: the first Awake keeps its object, and every later
	/// instance destroys its own object.
	/// </summary>
	private static bool this_object_created=false;
	void Awake(){
		if(this_object_created==true){
            Destroy(gameObject);
            return;
        }
        this_object_created = true;
        DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	void Start () {
		source = GetComponent<AudioSource>();
	}

	public void Play(string sound){
		if(!sound_on){
			return;
		}
		// Any name other than these three plays nothing.
		switch(sound){
		case "click":
			source.PlayOneShot(pick_move);
			break;
		case "echo":
			source.PlayOneShot(echo);
			break;
		case "victory":
			source.PlayOneShot(win);
			break;
		}
	}
}
