using UnityEngine;
using System.Collections;

/// <summary>
/// Covers the screen while MenuManager swaps the menu for a game: the overlay fades in showing the
/// level being loaded, a loading display shows while the object cache grows, and the overlay fades
/// out once the level is built, after at least minWaitTime under cover.
/// </summary>
public class MenuTransition : MonoBehaviour
{
	/// <summary>
	/// A full-screen widget covering the screen.
	/// </summary>
	public UIWidget overlay;
	/// <summary>
	/// Shows the pack name and level number of the level being loaded.
	/// </summary>
	public UILabel levelLabel;
	/// <summary>
	/// Shown while the object cache has to grow for the level.
	/// </summary>
	public GameObject loadingDisplay;
	public float fadeInTime = 0.5f;
	public float fadeOutTime = 0.5f;
	/// <summary>
	/// The shortest time the screen stays covered; MenuManager spends the spare part of it loading
	/// the object cache.
	/// </summary>
	public float minWaitTime = 0.5f;
	
	private float coveredSince;
	
	public IEnumerator BeginLoadLevel(LevelSequence sequence, int levelIndex)
	{
		loadingDisplay.SetActive(false);
		levelLabel.text = string.Format(Strings.LevelProgressDisplayName, sequence.Name, (levelIndex + 1).ToString());
		yield return StartCoroutine(LevelTransition.Fade(overlay, 0, 1, fadeInTime));
		coveredSince = Time.time;
	}
	
	public IEnumerator ShowLoading()
	{
		loadingDisplay.SetActive(true);
		// One frame so the loading display is on screen before the blocking load.
		yield return null;
	}
	
	public IEnumerator WaitWhileLoading(float loadTime)
	{
		yield return new WaitForSeconds(loadTime);
	}
	
	public IEnumerator FinishLoadLevel()
	{
		while (Time.time - coveredSince < minWaitTime) {
			yield return null;
		}
		loadingDisplay.SetActive(false);
		levelLabel.text = string.Empty;
		yield return StartCoroutine(LevelTransition.Fade(overlay, 1, 0, fadeOutTime));
	}
}
