// Stand-in for the Unity engine's Animation, AnimationCurve, ParticleSystem and AudioSource: they record what plays;
// a clip ends after its length (1 s where no clip data), Loop clips never end.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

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
		internal bool Playing { get { return start >= 0 && (wrap == WrapMode.Loop || wrap == WrapMode.PingPong || wrap == WrapMode.ClampForever || Time.time - start < length); } }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public WrapMode wrapMode;
		public AnimationClip[] clips = new AnimationClip[0];
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public void AddClip(AnimationClip c, string name) { clips = Append(clips, c); states[name] = StateFor(c, name); }
		static AnimationClip[] Append(AnimationClip[] a, AnimationClip c) { AnimationClip[] n = new AnimationClip[a.Length + 1]; a.CopyTo(n, 0); n[a.Length] = c; return n; }
		AnimationState StateFor(AnimationClip c, string name)
		{
			return new AnimationState { name = name, length = c != null && c.length > 0 ? c.length : 1f, wrap = c != null && c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
		}
		public AnimationState this[string name]
		{
			get
			{
				if (!states.TryGetValue(name, out AnimationState s))
				{
					AnimationClip c = Array.Find(clips, k => k != null && k.name == name) ?? (clip != null && clip.name == name ? clip : null);
					if (c == null) return null;
					states[name] = s = StateFor(c, name);
				}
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
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		// Hermite between keys, clamped outside them.
		public float Evaluate(float t)
		{
			if (keys.Length == 0) return 0;
			if (t <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (t > b.time) continue;
				float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
				return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
			}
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
		public bool loop, mute;
		public float volume = 1f;
		float start = -1;
		public void Play() { start = Time.time; Engine.Played.Add("sound " + (clip != null ? clip.name : name)); }
		public void Stop() { start = -1; }
		public bool isPlaying { get { return start >= 0 && (loop || Time.time - start < (clip != null && clip.length > 0 ? clip.length : 1f)); } }
	}
}
