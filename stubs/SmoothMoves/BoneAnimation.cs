// Stand-in for SmoothMoves' BoneAnimation (a bone-animated sprite rig): records the clip it plays; with no clip data here, a clip ends after a default length.
using UnityEngine;

namespace SmoothMoves
{
	public class BoneAnimation : MonoBehaviour
	{
		/// <summary>Length of every clip, as no clip data exists; Loop and PingPong clips never end.</summary>
		public const float DefaultClipLength = 0.5f;

		public WrapMode wrapMode = WrapMode.Default;

		string clip;
		float startTime;

		/// <summary>The clip playing now, or null (for the host's display).</summary>
		public string playingClip { get { return isPlaying ? clip : null; } }

		public bool isPlaying
		{
			get { return clip != null && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || Time.time - startTime < DefaultClipLength); }
		}

		public bool IsPlaying(string name) { return isPlaying && clip == name; }

		/// <summary>Starts the clip; one that is already playing goes on without rewinding.</summary>
		public void Play(string name)
		{
			if (IsPlaying(name)) return;
			clip = name;
			startTime = Time.time;
		}

		public void CrossFade(string name) { Play(name); }
		public void Stop() { clip = null; }
		public void Stop(string name) { if (clip == name) clip = null; }
	}
}
