/*
 * Destroys the whole GameObject when the screen ratio is at or below 0.625323, and otherwise
 * removes only this component.
 */
using UnityEngine;

public class DestroyOnAwakeOnUnsupportedScreenRatios : MonoBehaviour
{
    private void Awake()
    {
        float currentRatio = ScreenUtil.CurrentRatio;
        float maxUnsupportedRatio = 0.625323f;
        if (currentRatio <= maxUnsupportedRatio) {
            Destroy(gameObject);
        } else {
            Destroy(this);
        }
    }
}
