using UnityEngine;
using System.Collections;

/// <summary>
/// The move from one level of a sequence to the next: the overlay fades in over the solved board,
/// the next level is loaded under it, and the overlay fades out. levelTransitionComplete is raised
/// at the end, after which the transition destroys itself.
/// </summary>
public class LevelTransition : MonoBehaviour
{
	public static event System.Action levelTransitionComplete;
	
	/// <summary>
	/// A full-screen widget covering the board.
	/// </summary>
	public UIWidget overlay;
	public float fadeOutTime = 0.4f;
	public float fadeInTime = 0.4f;
	
	public bool IsRunning { get; private set; }
	
	public void Begin(LevelSequence sequence, int index)
	{
		IsRunning = true;
		StartCoroutine(Run(sequence, index));
	}
	
	private IEnumerator Run(LevelSequence sequence, int index)
	{
		yield return StartCoroutine(Fade(overlay, 0, 1, fadeOutTime));
		LevelSequenceController.LoadLevelInSequence(sequence, index);
		yield return StartCoroutine(Fade(overlay, 1, 0, fadeInTime));
		
		IsRunning = false;
		if (levelTransitionComplete != null) {
			levelTransitionComplete();
		}
		Destroy(gameObject);
	}
	
	/// <summary>Fades the overlay's alpha from one value to another (the menu transition fades the same way).</summary>
	public static IEnumerator Fade(UIWidget overlay, float from, float to, float duration)
	{
		float t = 0;
		while (t < duration) {
			t += Time.deltaTime;
			overlay.alpha = Mathf.Lerp(from, to, t / duration);
			yield return null;
		}
		overlay.alpha = to;
	}
}
