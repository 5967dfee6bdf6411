/*
 * Handles taps on the news image. It ignores presses and clicks until NewsFeedDisplay raises
 * finishedTransitioningIn; after that it tints gray while pressed, and on a click it raises
 * clickedOpenLink and then opens the server-supplied link, falling back to the more-games link.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(MeshRenderer))]
public class NewsFeedOpenLink : MonoBehaviour
{
    //---------------------------------------
    // Inspector
    //---------------------------------------		
    public MeshRenderer meshRenderer;

    //---------------------------------------
    // Variables
    //---------------------------------------
    private bool hasNewsFeedDisplayFinishedTransitioningIn;

    //---------------------------------------
    // Events
    //---------------------------------------
    public static event Action clickedOpenLink;

    //---------------------------------------
    // Setup/Teardown
    //---------------------------------------
    void Awake()
    {
        // Removed in OnDestroy, because the static event would otherwise keep calling this
        // destroyed component.
        NewsFeedDisplay.finishedTransitioningIn += OnNewsFeedDisplayFinishedTransitioningIn;
    }

    void OnDestroy()
    {
        NewsFeedDisplay.finishedTransitioningIn -= OnNewsFeedDisplayFinishedTransitioningIn;
    }

    void OnNewsFeedDisplayFinishedTransitioningIn()
    {
        hasNewsFeedDisplayFinishedTransitioningIn = true;
    }

    //---------------------------------------
    // Input
    //---------------------------------------
    void OnClick()
    {
        if (!hasNewsFeedDisplayFinishedTransitioningIn)
        {
            return;
        }

        // The display listens to this event and starts its exit transition before the URL opens.
        if (clickedOpenLink != null)
        {
            clickedOpenLink();
        }

        Application.OpenURL(
          ServerValues.GetString("OMIT_ICLOUD_NFEED_HREF_KEY", OpenMoreGamesLinkButton.MoreGamesLink));
    }

    void OnPress(bool isPressed)
    {
        if (!hasNewsFeedDisplayFinishedTransitioningIn)
        {
            return;
        }

        if (!isPressed)
        {
            meshRenderer.material.SetColor("_Color", Color.white);
        }
        else
        {
            meshRenderer.material.SetColor("_Color", Color.gray);
        }
    }
}
