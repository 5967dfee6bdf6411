/*
 * Fades a positive or negative marker sprite on a cell. A counter tracks overlapping will-be-used
 * requests, so the positive marker fades in on the first request and fades out only when the last
 * one is marked used. Each fade runs as a coroutine guarded by the shared isFading flag. Every
 * public call stops running coroutines before starting a new fade, and CancelFade clears that flag
 * so a running loop exits without snapping to its target. A board restart hides both markers at
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MarkCellAsUsed : MonoBehaviour {
	
	public SmoothMoves.Sprite positiveMarker;
	public SmoothMoves.Sprite negativeMarker;
	
	public bool MarkedAsWillBeUsed {
		get {
			return willBeUsedCount > 0;
		}
	}
	
	private bool isFading = false;
	
	private int willBeUsedCount = 0;
	
	private float successFadeIn = 0.1f;
	private float successFadeOut = 0.5f;
	private float noSucessFadeIn = 0.05f;
	private float noSuccessHoldFactor = 1.25f;
	private float noSucessFadeOut = 0.75f;
	private float longFadeOut = 1f;
	
	private void Start() {
		Board.OnPerformRestart += OnPerformRestart;
	}
	
	private void OnDestroy() {
		Board.OnPerformRestart -= OnPerformRestart;
	}
	
	private void OnPerformRestart() {
		CancelFade();
	}
	
	public void MarkWillBeUsed() {
		if(willBeUsedCount == 0) {
			StopAllCoroutines();
			// CancelFade zeroes the alpha of both markers before the fade-in starts.
			CancelFade();
			StartCoroutine(FadeMarker(positiveMarker, 1f, successFadeIn));
		}
		willBeUsedCount++;
	}
	
	public void MarkAsUsed() {
		// With a count of 2, the first call leaves 1 and changes nothing. The second call reaches
		// 0 and starts the fade.
		if(--willBeUsedCount == 0) {
			StopAllCoroutines();
			CancelFade();
			StartCoroutine(FadeMarker(positiveMarker, 0f, successFadeIn));
		}
	}
	
	public void MarkAsUnused() {
		willBeUsedCount = 0;
		StopAllCoroutines();
		isFading = false;
		CancelFade();
		StartCoroutine(FadeMarker(positiveMarker, 0f, successFadeOut));
	}
	
	public void FadeInPositiveMarker(float delayBetweenEachCell) {
		StopAllCoroutines();
		// The hold is the per-cell delay times 1.25. For example, a 0.2 s delay gives a 0.25 s
		// hold between the 0.05 s fade-in and the 0.75 s fade-out.
		StartCoroutine(FadeMarkerInAndOut(positiveMarker, 1f, noSucessFadeIn, delayBetweenEachCell * noSuccessHoldFactor, noSucessFadeOut));
	}
	
	public void FadeOutPositiveMarker() {
		StopAllCoroutines();
		StartCoroutine(FadeMarker(positiveMarker, 0f, noSucessFadeOut));
	}
	
	public void FadeInNegativeMarker(float delayBetweenEachCell) {
		StopAllCoroutines();
		StartCoroutine(FadeMarkerInAndOut(negativeMarker, 1f, noSucessFadeIn, delayBetweenEachCell * noSuccessHoldFactor, noSucessFadeOut));
	}
	
	public void FadeOutNegativeMarker() {
		StopAllCoroutines();
		StartCoroutine(FadeMarker(negativeMarker, 0f, longFadeOut));
	}
	
	private void CancelFade() {
		isFading = false;
		positiveMarker.SetColor(new Color(1,1,1,0));
		negativeMarker.SetColor(new Color(1,1,1,0));
	}
	
	private IEnumerator FadeMarker(SmoothMoves.Sprite targetMarker, float alphaTarget, float fadeDuration) {
		isFading = true;
		
		float t = 0;
		Color origColor = targetMarker.color;
		// The lerp fraction stays below 1 inside the loop, so the check after it sets the exact
		// target colour, unless a cancel cleared isFading mid-fade.
		while(t < fadeDuration && isFading) {
			targetMarker.SetColor(Color.Lerp(origColor, new Color(1,1,1, alphaTarget), t / fadeDuration));
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		if(isFading) {
			targetMarker.SetColor(new Color(1,1,1, alphaTarget));
		}
		
		isFading = false;
	}
	
	private IEnumerator FadeMarkerInAndOut(SmoothMoves.Sprite targetMarker, float alphaTarget, float fadeInDuration, float holdDuration, float fadeOutDuration) {
		isFading = true;
		
		float t = 0;
		Color startingColour = targetMarker.color;
		Color targetColour = Color.clear;
		
		while(t < fadeInDuration && isFading) {
			targetMarker.SetColor(Color.Lerp(startingColour, new Color(1,1,1, alphaTarget), t / fadeInDuration));
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		if(isFading) {
			targetMarker.SetColor(new Color(1,1,1, alphaTarget));
		}
		
		t = 0;
		while(t < holdDuration && isFading) {
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		t = 0;
		// The fade-out starts from the colour the fade-in and hold left and ends at Color.clear
		// rather than transparent white.
		Color holdColor = targetMarker.color;
		while(t < fadeOutDuration && isFading) {
			targetMarker.SetColor(Color.Lerp(holdColor, targetColour, t / fadeOutDuration));
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		if(isFading) {
			targetMarker.SetColor(targetColour);
		}
		
		isFading = false;
	}
}
