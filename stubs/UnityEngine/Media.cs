// Stand-in for the Unity engine's Animation, AnimationCurve, ParticleSystem and AudioSource: they record what plays;
// a clip ends after its length (1 s where no clip data), Loop clips never end.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0 }

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		internal float start = -1, length = 1f;
		internal WrapMode wrap;
		public string name { get; internal set; }
		public float normalizedTime { get { return start < 0 ? 0 : (Time.time - start) / length; } }
		internal bool Playing { get { return start >= 0 && (wrap == WrapMode.Loop || wrap == WrapMode.PingPong || Time.time - start < length); } }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public WrapMode wrapMode;
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public void AddClip(AnimationClip c, string name) { states[name] = StateFor(c, name); }
		AnimationState StateFor(AnimationClip c, string name)
		{
			return new AnimationState { name = name, length = c.length > 0 ? c.length : 1f, wrap = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
		}
		public AnimationState this[string name]
		{
			get
			{
				if (!states.TryGetValue(name, out AnimationState s) && clip != null && clip.name == name) states[name] = s = StateFor(clip, name);
				return s;
			}
		}
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) { Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!"); return false; }
			foreach (AnimationState o in states.Values) o.start = -1;
			s.start = Time.time;
			Engine.Played.Add("animation " + name);
			return true;
		}
		public void Stop() { foreach (AnimationState o in states.Values) o.start = -1; }
		public bool IsPlaying(string name) { return states.TryGetValue(name, out AnimationState s) && s.Playing; }
		public bool isPlaying { get { foreach (AnimationState s in states.Values) if (s.Playing) return true; return false; } }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];
		// Straight lines between keys, held flat outside them.
		public float Evaluate(float t)
		{
			// Keyframes carry no tangents here, so the curve is made of straight segments. Unity
			// interpolates each span using the keys' tangents.
			if (keys.Length == 0) return 0;
			if (t <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (t <= keys[i].time)
					return Mathf.Lerp(keys[i - 1].value, keys[i].value, (t - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			return keys[keys.Length - 1].value;
		}
	}

	public class ParticleSystemRenderer : Renderer { }

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop;
		float start = -1;
		public void Play() { start = Time.time; Engine.Played.Add("particles " + name); }
		public void Stop() { start = -1; }
		public bool isPlaying { get { return start >= 0 && (loop || Time.time - start < duration); } }
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		float start = -1;
		public void Play() { start = Time.time; Engine.Played.Add("sound " + (clip != null ? clip.name : name)); }
		public void Stop() { start = -1; }
		/// <summary>
		/// A source with no clip counts as playing for one second here. In Unity, Play without a
		/// clip produces no playback.
		/// </summary>
		public bool isPlaying { get { return start >= 0 && (loop || Time.time - start < (clip != null && clip.length > 0 ? clip.length : 1f)); } }
	}
}
