/*
 * Turns clicks on the news feed close button into the static clickedClose event, and tints the
 * button's material gray while it is pressed and white on release.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(MeshRenderer))]
public class NewsFeedCloseButton : MonoBehaviour
{
    public MeshRenderer meshRenderer;

    //--------------
    // Events 
    //--------------
    public static event Action clickedClose;

    //--------------
    // Input
    //--------------
    void OnClick()
    {
        if (clickedClose != null)
        {
            clickedClose();
        }
    }

    void OnPress(bool isPressed)
    {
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
