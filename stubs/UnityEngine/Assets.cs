// A plain stand-in for the Unity engine: sprites, audio clips and the audio source. Clips and
// sprites are blank placeholders with names; as the sound device's stand-in, each play writes one
// line naming the clip to standard output.
using System;

namespace UnityEngine
{
	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public AudioClip clip { get; set; }
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = clip;
			PlayOneShot(clip);
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip) {
				Console.WriteLine("♪ " + clip.name);
			}
		}
	}
}
