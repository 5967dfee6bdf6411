/*
 * Opens a web address for the current puzzle after the base click delay, built from the level's
 * id, pack name and level number.
 */
using UnityEngine;

public class OpenPuzzleLinkButton : OpenExternalLinkButton 
{	
	private static string GetLinkToCurrentPuzzle()
	{
        BoardData levelData = LevelSequenceController.controller.CurrentLevelData;
        string packName = ObjectCache.Instance.menuLevelSequences.GetCurrentPackName();
        string levelNumber = ObjectCache.Instance.menuLevelSequences.GetLevelNumberForCurrentLevel();
        
        // {0:X8} writes the level id as eight uppercase hex digits, so 255 becomes 000000FF; the
        // pack name is escaped so it fits in the query.
        string link = string.Format("http://puzzles.example/puzzle.php?puzzleid={0:X8}&packname={1}&levelnumber={2}",
                                    levelData.LevelId, System.Uri.EscapeDataString(packName), levelNumber);
        
	    return link;
	}
	
    protected override void OpenExternalLink()
    {
        Application.OpenURL(GetLinkToCurrentPuzzle());
        Debug.Log("Opening: " + GetLinkToCurrentPuzzle());
    }
}
