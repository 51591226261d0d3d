// A stand-in for the Unity engine, written from what the scripts call, not the engine:
// animations keep which clip plays and since when; nothing is posed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2 }

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		public float speed = 1f;
		internal AnimationClip clip;
	}

	public class Animation : Behaviour
	{
		List<AnimationClip> clips = new List<AnimationClip> ();
		List<string> names = new List<string> ();
		[NonSerialized] Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState> ();
		[NonSerialized] string playing;
		[NonSerialized] float playedAt;

		public void AddClip (AnimationClip clip, string newName)
		{
			clips.Add (clip);
			names.Add (newName);
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!states.TryGetValue (name, out state) && names.Contains (name))
					states[name] = state = new AnimationState { clip = clips[names.IndexOf (name)] };
				return state;
			}
		}

		public void Play (string name)
		{
			if (this[name] == null)
				return;
			playing = name;
			playedAt = Time.time;
		}

		public void CrossFade (string name, float fadeLength) { Play (name); }

		// A clip that doesn't loop stops playing when its length has passed.
		public bool IsPlaying (string name)
		{
			return playing == name && (this[name].clip.wrapMode == WrapMode.Loop || Time.time - playedAt < this[name].clip.length);
		}
	}
}
