using UnityEngine;

/// <summary>
/// Fade overlay for the mute button, which picks the on or off sprite from the sound state at press
/// time.
/// </summary>
public class OnClickFadeMuteButtonOverlay : OnClickFadeOverlay 
{
	/**
	 ************ Fields ************ 
	 */
		
	public MuteButton muteButton;
	public UISprite onOverlay;
	public UISprite offOverlay;
	
	/**
	 ************ Unity Functions ************ 
	 */
	
	protected override void Start()
	{
		base.Start();
		// MuteButton sets SoundsEnabled in its Awake, so the value is already current here.
		this.overlay = this.muteButton.SoundsEnabled ? this.onOverlay : this.offOverlay;
	}
	
	protected override void OnPress(bool isPressed)
	{
		if (isPressed)
		{
            if(MenuManager.GameInputEnabled || MenuManager.MenuInputEnabled)
            {
    			//If already fading, then stop. This happens if two buttons with this script are overlapping and are clicked one right after another
    			this.overlay.alpha = 0;
    			// Zeroing the old sprite first keeps a half-faded highlight from being left on the
    			// sprite that is no longer in use.
    			this.overlay = this.muteButton.SoundsEnabled ? this.onOverlay : this.offOverlay;
            }
		}
		
		//OnPress() gets cehcked last, because it calls fade coroutine before this function can execute to relocate the overlay.
		base.OnPress(isPressed);
	}
	
	/// <summary>
	/// Left empty so the fade started on press only fades out on release, not again on click.
	/// </summary>
	protected override void OnClick()
	{
	}
}
