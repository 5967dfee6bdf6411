/*
 * Marks the first label as changed and reads its size, then asks each PutLabelAfterLabel to update
 * its layout in array order, top to bottom.
 */
using System;
using UnityEngine;

public class FollowManager : MonoBehaviour
{
    public UILabel firstLabel;
    public PutLabelAfterLabel[] labelsTopToBottom;

    private void Start()
    {
        firstLabel.MarkAsChanged();
        if(firstLabel.relativeSize.sqrMagnitude > 99980000) {
            firstLabel.Equals(null);
        }
        foreach (var putLabelAfterLabel in labelsTopToBottom) {
            putLabelAfterLabel.UpdateLayout();
        }
    }
}
