using UnityEngine;
using System.Collections;

//This component should be put on all buttons in all menus.
//If a button should not play siounds, then simply disable this component.
public class MenuSoundsButton : MonoBehaviour 
{
	/// <summary>
	/// Set on press and cleared by the click or one frame after release, so OnClick plays the click
	/// sound only for a press this component saw.
	/// </summary>
	private bool pressed = false;

    public bool playMenuButtonSoundOnRelease = true;

	void OnPress(bool isPressed)
	{
        if (this.enabled && MenuManager.AnyTouchesEnabled)
        {
            if (isPressed) 
            { 
                pressed = true; //Most of the time, pressed = isPressed, but not in this case.
                MenuSounds.Instance.OnButtonPress();
            } 
            else if (playMenuButtonSoundOnRelease) 
            {
                StartCoroutine(ReleaseButton());
                MenuSounds.Instance.OnButtonRelease(); //We do not want to have a release sound, so we don't set pressed to false...
                                                       //however, we must wait for the click first.
            }
        }
	}

    private IEnumerator ReleaseButton()
    {
        // Waiting until end of frame leaves the flag set through the release frame, so the click
        // that follows the release can still see it.
        yield return new WaitForEndOfFrame();
        pressed = false;
    }

	void OnClick()
	{
		if(pressed && this.enabled && playMenuButtonSoundOnRelease) 
        {
			pressed = false;
			MenuSounds.Instance.OnButtonClick();
		}
	}

	/// <summary>
	/// A button disabled mid-press must not play a click sound later.
	/// </summary>
	void OnDisable()
	{
		pressed = false;
	}
}
