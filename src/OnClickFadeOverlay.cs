using UnityEngine;
using System.Collections;

/// <summary>
/// Fades an overlay sprite in while a button is held and out on release, click or a drag past a
/// device-based distance.
/// </summary>
public class OnClickFadeOverlay : MonoBehaviour 
{
	/**
	 ************ Fields ************ 
	 */
	
	public UISprite overlay;
	public float maxAlpha = .3f;
	public float fadeOutSpeed = .2f;
	private bool isFading = false;
	/*
	 * Since this script might be called within another script
	 * while another fade is occurring.
	 */
	private float alphaValue;
	/// <summary>
	/// Never assigned, so it stays 0 and a fade-in takes zero time, jumping straight to maxAlpha.
	/// </summary>
	private float fadeInSpeed;
	
	/*
	 * This is used to allow part of the button to highlight, 
	 * while also allowing the object to be dragged off of the button,
	 * so the entire fade cancels. this is most useful for buttons next to a scrollview
	 */
	private float totalDragDist = 0;
	private bool pressCancelled;
	private float unhighlightDragDist = 10.0f;
	/*
	 ************ Unity Functions ************ 
	 */
	
	protected virtual void Awake()
	{
		// The device-based threshold replaces the default of 10 before any drag can be measured.
		unhighlightDragDist = DeviceDiagnosis.Instance.GetMinDragDistanceForDevice();
	}
	
	protected virtual void Start()
	{
		ClearDragDistance();
		// Overlays are cleared after scene transitions so a highlight held during a transition
		// does not stay visible.
		LevelTransition.levelTransitionComplete += ClearOverlay;
		MenuManager.loadGameTransitionComplete  += ClearOverlay;
	}

    protected void ClearDragDistance()
    {
        totalDragDist = 0;
    }
		
	protected virtual void OnDestroy()
	{
		// Unsubscribing from the static events keeps a destroyed component from being called
		// later.
		LevelTransition.levelTransitionComplete -= ClearOverlay;
		MenuManager.loadGameTransitionComplete  -= ClearOverlay;
	}
	
	protected void ClearOverlay()
	{
		CancelAllFades();
		Color newColor = overlay.color;
		newColor.a = 0;
		overlay.color = newColor;
	}
	
	/**
	 ************ Events ************ 
	 */
	
	protected virtual void OnPress (bool isPressed)
	{
		// Each press or release restarts the drag count, so a drag cancels only the current press.
		totalDragDist = 0;
		pressCancelled = false;
		
		if(isPressed)
		{
		    //Make sure input is enabled, since we can drag onto buttons to get overlays to focus
		    if(MenuManager.GameInputEnabled || MenuManager.MenuInputEnabled)
		    {
    		    CancelAllFades();
                OnPressDown();
    		}
		}
		else
		{
		    // Release always fades out, even when input is disabled, so a highlight cannot stick.
		    CancelAllFades();
            OnPressUp();
		}
	}
    
    protected void OnPressDown()
    {
        StartCoroutine(StartFade(maxAlpha));
    }
    
    protected void OnPressUp()
    {
        StartCoroutine(StartFade(0));
    }
	
	protected void OnDrag(Vector2 delta)
	{
		if(!pressCancelled)
		{
			totalDragDist += delta.magnitude;
			// Once the drag passes the threshold the press is marked cancelled, and later drags in
			// the same press are ignored.
			if(totalDragDist > unhighlightDragDist)
			{
				pressCancelled = true;
				CancelAllFades();
				StartCoroutine(StartFade(0));
			}
		}
	}
	
	private void CancelAllFades()
	{
		StopAllCoroutines();
		isFading = false;
	}
	
	private IEnumerator StartFade(float alphaTarget)
	{
		isFading = true;
		
		float t=0;
		float initAlpha = this.alphaValue;
		// Fade time scales with the distance left to cover. With fadeOutSpeed 0.2, fading out from
		// 0.3 takes 0.3 * 0.2 = 0.06 s.
		float percentToFade =  Mathf.Abs(alphaTarget - this.alphaValue);
		
		float fadeTime = percentToFade * ((alphaTarget==0) ? fadeOutSpeed : fadeInSpeed);
		Color c = overlay.color;
		// isFading is cleared by CancelAllFades, which ends this loop early without snapping to
		// the target.
		while(t < fadeTime && isFading)
		{
			this.alphaValue = Mathf.Lerp(initAlpha, alphaTarget, t/fadeTime);
			c.a = this.alphaValue;
			overlay.color = c;
			overlay.MarkAsChanged();
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		//Need to make absolutely that the overlay ends at the correct alpha value
		if(isFading)
		{
			this.alphaValue = alphaTarget;
			c.a = this.alphaValue;
			overlay.color = c;
			overlay.MarkAsChanged();
		}
		
		isFading = false;
	}
	
	protected virtual void OnClick()
	{
		CancelAllFades();
		StartCoroutine(StartFade(0));
	}
}
