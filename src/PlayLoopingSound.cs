using UnityEngine;

/// <summary>
/// Loops the clip of the AudioSource beside it from Play until Stop; muting stops it too.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class PlayLoopingSound : MonoBehaviour
{
	private bool playing;
	
	protected void Awake()
	{
		Mute.muteChanged += UpdateSource;
	}
	
	protected void OnDestroy()
	{
		Mute.muteChanged -= UpdateSource;
	}
	
	public void Play()
	{
		playing = true;
		UpdateSource();
	}
	
	public void Stop()
	{
		playing = false;
		UpdateSource();
	}
	
	private void UpdateSource()
	{
		AudioSource source = GetComponent<AudioSource>();
		source.loop = true;
		if (playing && Mute.AreSoundsEnabled()) {
			if (!source.isPlaying) {
				source.Play();
			}
		} else {
			source.Stop();
		}
	}
}
