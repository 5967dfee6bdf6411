using UnityEngine;

/// <summary>
/// Controls buttons that when pressed load given screen.
/// </summary>
[RequireComponent(typeof(UIButton))]
public class LoadScreenButton : MonoBehaviour 
{
    public MenuManager.Screens screenToLoad;

    /// <summary> When clicked - load given screen, if menu input is enabled </summary>
    protected void OnClick()
    {
        // This also works on the title screen, where the level menu input may still be disabled.
        if (MenuManager.MenuInputEnabled || MenuManager.TitleScreenInputEnabled)
        {
            MenuManager.LoadMenu(screenToLoad);
        }
    }
}
