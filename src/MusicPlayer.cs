/*
 * Keeps a single music player alive across scene loads and switches tracks by name, without
 * restarting a track that is already playing.
 */
using UnityEngine;

// -----------------------------------------------------------------------------

public class MusicPlayer : MonoBehaviour
{
	string last_song_played = string.Empty;
	public AudioClip music_town;
	public AudioClip music_adventure;
	public AudioClip music_battle;
	AudioSource source;
	static bool this_object_created = false;

	public bool music_on = true;

	// -------------------------------------------------------------------------

	void Awake()
	{
		// A second copy that appears on a later scene load destroys itself, so the first instance
		// keeps playing.
		if (this_object_created) {
			Destroy(this.gameObject);
		} else {
			this_object_created = true;
			DontDestroyOnLoad(this.gameObject);
			source = GetComponent<AudioSource>();
		}
	}

	// -------------------------------------------------------------------------
	
	public void Play(string song) {
		if (!music_on) {
			return;
		}
		// A repeated non-empty name while playing returns early. An unknown name reaches the
		// default branch and stops playback.
		if ((song != string.Empty) && (song == last_song_played) && source.isPlaying) {
			return;
		} else {
			last_song_played = song;
		}

		switch (song) { // Assumes valid songs.
			case "town": 
				source.clip = music_town;
				source.Play();
				break;
			case "adventure":
				source.clip = music_adventure;
				source.Play();
				break;
			case "battle":
				source.clip = music_battle;
				source.Play();
				break;
			default: source.Stop(); break;
		}
	}
}
