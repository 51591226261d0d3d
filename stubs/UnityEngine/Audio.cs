// A stand-in for the Unity engine, written from what the scripts call, not the engine:
// clips have a length and sources keep time; no sound is output.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create (string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		float vol = 1f;
		public float pitch = 1f;
		[NonSerialized] float playedAt = float.NegativeInfinity;

		public float volume { get { return vol; } set { vol = Mathf.Clamp01 (value); } }

		public void Play () { playedAt = Time.time; }
		public float time { get { return Time.time - playedAt; } }

		// Until the clip's length has passed since Play.
		public bool isPlaying { get { return clip != null && Time.time - playedAt < clip.length; } }
	}
}
