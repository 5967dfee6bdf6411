using UnityEngine;

/// <summary>
/// Shows the muted or unmuted object to match the global mute state, and toggles that state on
/// click.
/// </summary>
public class MuteButton : MonoBehaviour 
{
	/**
	 ************ Fields ************ 
	 */
		
	public GameObject muted;
	public GameObject unmuted;
	
	private bool soundsEnabled = true;
	
	public bool SoundsEnabled
	{
		get
		{
			return this.soundsEnabled;
		}
	}
	
	/**
	 ************ Unity Functions ************ 
	 */
	
	protected void Awake()
	{
		EvalMute();
	}
	
	protected void Start()
	{
		EvalMute();
	}
	
	/*
	 * In case the mute settings are changed elsewhere,
	 * check it every frame and change the menu accordingly
	 */
	protected void Update()
	{
		// The cached flag only drives a redraw when it differs from the global state, so the
		// objects are not re-activated every frame.
		if (this.soundsEnabled != Mute.AreSoundsEnabled())
			EvalMute();
	}
	
	private void EvalMute()
	{
		if (Mute.AreSoundsEnabled())
		{
			muted.SetActive(false);
			unmuted.SetActive(true);
			soundsEnabled = true;
		}
		else
		{
			muted.SetActive(true);
			unmuted.SetActive(false);
			soundsEnabled = false;
		}
	}
	
	/// <summary>
	/// The displayed state is refreshed by Update on a later frame, not here.
	/// </summary>
	private void OnClick()
	{
       if(MenuManager.AnyTouchesEnabled)
       {
		    Mute.ToggleMute();	
       }
	}
}
