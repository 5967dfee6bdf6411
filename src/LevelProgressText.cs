/*
 * Shows the current level's display name in a label that fades in after a level appears, holds,
 * then dims to a faded colour, and fades fully out when all dispensers activate. Static events are
 * subscribed in Awake and removed in OnDestroy. The show and hide coroutines share showingProgress
 * and isFadingOut, and each entry point either stops running coroutines or is skipped by these
 * flags, so one animation at a time sets the label colour.
 */
using UnityEngine;
using System.Collections;

public class LevelProgressText : MonoBehaviour {
	public UILabel text;
	public MenuLevelSequences menuLevelSequences;
	public float delayBeforeStarting = 1.0f;
	public float fadeInTime = 0.2f;
	public float fadeOutTime = 0.5f;
	public float quickFadeOutTime = 0.5f;
	public float displayDuration = 8.0f;
	private bool showingProgress = false;
	private bool isFadingOut = false;
	
	public Color invisible = new Color(1, 1, 1, 0);
	public Color onColor = new Color(1, 1, 1, 1);
	public Color fadedColor = new Color(1, 1, 1, 0.4f);
	
	void Awake() {
		MenuManager.loadGameTransitionComplete += ShowProgress;
		LevelTransition.levelTransitionComplete += ShowProgress;
		LevelBuilder.boardLoadedEvent += HideProgress;
		LevelProgressMonitor.allDispensersActivated += HideProgressAnimated;
		MenuManager.goToTutorial += OnGoToTutorial;
		
		text.color = invisible;
		text.MarkAsChanged();
	}
	
	void OnDestroy() {
		MenuManager.loadGameTransitionComplete -= ShowProgress;
		LevelTransition.levelTransitionComplete -= ShowProgress;
		LevelBuilder.boardLoadedEvent -= HideProgress;
		LevelProgressMonitor.allDispensersActivated -= HideProgressAnimated;
		MenuManager.goToTutorial -= OnGoToTutorial;
		// Also removed here in case the tutorial handler swap is still pending when the object is
		// destroyed.
		LevelBuilder.boardLoadedEvent -= OnBoardLoadedShowTutorialProgress;
	}
	
	/// <summary>
	/// On resume, a label that is already showing restarts its animation; otherwise the normal show
	/// is attempted.
	/// </summary>
	void OnApplicationPause(bool paused) {
		if (!paused) {
			//attempt to restore the animation in case iOS screwed it up when being backgrounded
			if (showingProgress) {
				ShowProgressOnResume();
			} else {
				ShowProgress();
			}
		}
	}
	
	void ShowProgressOnResume() {
		//have to invalidate the animation invisible because hideAnimated gets called in the background, so the animations
		//currently are not blocked on resume
		if (MenuManager.CurrentScreen != MenuManager.Screens.Title && 
			!isFadingOut && !TransitionsManager.Instance.IsLevelTransitionAnimating) {
			StopAllCoroutines();
			StartCoroutine(ShowProgressCoroutine(true));	
		}
	}
	
	void ShowProgress() {
		if (MenuManager.CurrentScreen != MenuManager.Screens.Title && 
			!showingProgress && !TransitionsManager.Instance.IsLevelTransitionAnimating) {
			StartCoroutine(ShowProgressCoroutine());
		}
	}
	
	void HideProgress() {
		showingProgress = false;
		StopAllCoroutines();
		text.color = invisible;
		text.MarkAsChanged();
	}
	
	void OnGoToTutorial() {
		HideProgress();
		
		// Swaps handlers so the next board load shows the label instead of hiding it;
		// OnBoardLoadedShowTutorialProgress then puts HideProgress back, making the swap one-shot.
		LevelBuilder.boardLoadedEvent -= HideProgress;
		LevelBuilder.boardLoadedEvent += OnBoardLoadedShowTutorialProgress;
	}
	
	void OnBoardLoadedShowTutorialProgress() {
		LevelBuilder.boardLoadedEvent -= OnBoardLoadedShowTutorialProgress;
		ShowProgress();
		
		LevelBuilder.boardLoadedEvent += HideProgress;
	}
	
	void HideProgressAnimated() {
		if (!isFadingOut) {
			StopAllCoroutines();
			StartCoroutine(HideProgressCoroutine());
		}
	}
	
	IEnumerator HideProgressCoroutine() {
		// Starts part way along the fade, where it reaches the current alpha. Example: alpha 0.4
		// with quickFadeOutTime 0.5 gives t = 0.3, so the fade takes 0.2 s, not the full time.
		float t = showingProgress ? (quickFadeOutTime * (1 - text.color.a)) : 0;
		
		// showingProgress stays true during the hide so ShowProgress cannot start over the fade;
		// isFadingOut makes a second HideProgressAnimated a no-op.
		showingProgress = true;
		isFadingOut = true;
		while(t < quickFadeOutTime && showingProgress) {
			t += Time.deltaTime;
			float lerpAmount = Mathf.Clamp01(t / quickFadeOutTime);
			text.color = Color.Lerp(onColor, invisible, lerpAmount);
			text.MarkAsChanged();
			
			yield return new WaitForEndOfFrame();
		}
		
		if (isFadingOut) {
			text.color = invisible;
			text.MarkAsChanged();
			
			showingProgress = false;
			isFadingOut = false;
		}
	}

	
	IEnumerator ShowProgressCoroutine(bool isResuming = false) {
		showingProgress = true;
		isFadingOut = false;
		
		float t = 0;	
		
		// On resume the current colour is kept through the start delay; the fade in still lerps
		// from invisible, since t is zero either way.
		if (!isResuming) {
			text.color = invisible;
			t = 0;
		}
		
		text.text = menuLevelSequences.GetDisplayNameForCurrentLevel();
		text.MarkAsChanged();
		text.MakePixelPerfect();
		
		yield return new WaitForSeconds(delayBeforeStarting);
		
		//fade in progress
		while(t < fadeInTime && showingProgress) {
			t += Time.deltaTime;
			text.color = Color.Lerp(invisible, onColor, Mathf.Clamp01(t / fadeInTime));
			text.MarkAsChanged();
			yield return new WaitForEndOfFrame();
		}
		
		//wait to fade out progress
		if (showingProgress) {
			yield return new WaitForSeconds(displayDuration);
			t = 0;
		}
		
		//fade out progress
		float lerpAmount = 0.0f;
		while(t < fadeOutTime && showingProgress) {
			t += Time.deltaTime;
			lerpAmount = Mathf.Clamp01(t / fadeOutTime);
			text.color = Color.Lerp(onColor, fadedColor, lerpAmount);
			text.MarkAsChanged();
			yield return new WaitForEndOfFrame();
		}
		
		// Leaves the label dimmed with showingProgress still true, so ShowProgress does nothing
		// until HideProgress or a hide animation clears it.
		if (showingProgress) {
			text.color = fadedColor;
			text.MarkAsChanged();
		}
	}
}
