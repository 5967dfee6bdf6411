using UnityEngine;

/// <summary>
/// Plays the clip of the AudioSource beside it, unless sounds are muted.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class PlaySound : MonoBehaviour
{
	public void Play()
	{
		if (Mute.AreSoundsEnabled()) {
			GetComponent<AudioSource>().Play();
		}
	}
	
	/// <summary>
	/// Cuts the sound short if it is playing.
	/// </summary>
	public void Interrupt()
	{
		GetComponent<AudioSource>().Stop();
	}
}
