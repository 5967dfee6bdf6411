using UnityEngine;

/// <summary>
/// The sounds of menu buttons (MenuSoundsButton). The release sound may be left empty.
/// </summary>
public class MenuSounds : MonoBehaviour
{
	public PlaySound buttonPressSound;
	public PlaySound buttonReleaseSound;
	public PlaySound buttonClickSound;
	
	private static MenuSounds instance;
	
	public static MenuSounds Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(MenuSounds)) as MenuSounds;
			}
			return instance;
		}
	}
	
	public void OnButtonPress()
	{
		Play(buttonPressSound);
	}
	
	public void OnButtonRelease()
	{
		Play(buttonReleaseSound);
	}
	
	public void OnButtonClick()
	{
		Play(buttonClickSound);
	}
	
	private void Play(PlaySound sound)
	{
		if (sound != null) {
			sound.Play();
		}
	}
}
