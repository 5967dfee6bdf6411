/*
 * Keeps the mute button's collider enabled only on screens listed in screensToEnableOn, rechecking
 * on each MenuManager screen change and once in Start for the screen already showing; OnDestroy
 * unsubscribes from the static event.
 */
using UnityEngine;

public class EnableMuteButtonOnScreenChange : MonoBehaviour
{
    public Collider muteButtonCollider;
    public MenuManager.Screens[] screensToEnableOn;

    #region Start and OnDestroy

    private void Start()
    {
        MenuManager.screenChanged += ScreenChanged;
        ScreenChanged();
    }

    private void OnDestroy()
    {
        MenuManager.screenChanged -= ScreenChanged;
    }

    #endregion

    private bool CanEnableOnCurrentScreen()
    {
        foreach (var screen in screensToEnableOn) {
            if (screen == MenuManager.CurrentScreen) {
                return true;
            }
        }
        return false;
    }

    private void ScreenChanged()
    {
        // The collider changes only when its current state differs from what the current screen
        // needs.
        if (!muteButtonCollider.enabled && CanEnableOnCurrentScreen()) {
            muteButtonCollider.enabled = true;
            muteButtonCollider.gameObject.transform.collider.enabled = true;
        } else if (muteButtonCollider.enabled && !CanEnableOnCurrentScreen()) {
            muteButtonCollider.enabled = false;
            muteButtonCollider.gameObject.transform.collider.enabled = false;
        }
    }
}
