/*
 * Opens the social page link through DeviceUtils after the base class's click delay.
 */
using UnityEngine;

public class OpenFacebookLinkButton : OpenExternalLinkButton 
{
	private const string PUZZLE_RETREAT_FB_PAGE_LINK = "http://www.facebook.com/pages/ExamplePage/000000000000000?v=wall";
	
	protected override void OpenExternalLink()
	{
        DeviceUtils.OpenFacebookLink();
    }
}
