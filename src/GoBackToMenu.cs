using UnityEngine;

/**
 * Returns from the game to the menu of the current level sequence
 */
public class GoBackToMenu : MonoBehaviour
{
    private void OnClick()
    {
        TryGotoMenu();
    }

    /// <summary>
    /// Works only during the game screen with game input on, so it is ignored during transitions or
    /// menus.
    /// </summary>
    public static void TryGotoMenu()
    {
        if (MenuManager.GameInputEnabled && MenuManager.CurrentScreen == MenuManager.Screens.Game)
            MenuManager.GotoMenu(
                LevelSequenceController.controller.CurrentLevelSequence,
                LevelSequenceController.controller.CurrentLevelIndex);
	}
}
