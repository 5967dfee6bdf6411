/*
 * Opens the more-games link via AndroidUtils after the base click delay. MoreGamesLink returns a
 * fixed desktop address in the editor, otherwise a server value defaulting to GameConfiguration's
 * link.
 */
using UnityEngine;

public class OpenMoreGamesLinkButton : OpenExternalLinkButton 
{
	/**
	 ************ Constants ************ 
	 */
	private const string desktop_TC2Page = "http://www.more-games.example/";
	
	protected override void OpenExternalLink()
	{
		AndroidUtils.OpenMoreGamesLink();
	}

    public static string MoreGamesLink
    {
        get
        {
            if (Application.isEditor)
            {
                return desktop_TC2Page;
            }

            return ServerValues.GetString("OMIT_ICLOUD_MORE_GAMES_LINK_KEY", GameConfiguration.GetMoreGamesLink());
        }
    }    
}
