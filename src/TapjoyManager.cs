/*
 * Declares Tapjoy view kinds and display ad sizes, and each size carries its pixel dimensions as a
 * Description attribute.
 */
using UnityEngine;
using System.ComponentModel;
using TapjoyUnity;

public enum TapjoyViewType
{
    OFFERWALL,
    FULL_SCREEN_AD,
    DAILY_REWARD_AD,
    VIDEO_AD,
}

public enum TapjoyDisplayAdSize
{
    [Description("320x50")]  SIZE_320X50,
    [Description("640x100")] SIZE_640X100,
    [Description("768x90")]  SIZE_768X90,
}
