/*
 * Sets the attached UILabel's right-to-left flag and pivot from the current language, first on
 * Start and again whenever Localisation raises LanguageDidChange.
 */
using System;
using UnityEngine;

public class LanguageAlign : MonoBehaviour
{
    public UIWidget.Pivot leftToRightPivot = UIWidget.Pivot.Left;
    public UIWidget.Pivot rightToLeftPivot = UIWidget.Pivot.Right;

	void Start()
    {
        UpdateAlignment();
        // Subscribes after the first update so later language switches realign the label.
        Localisation.LanguageDidChange += new Action<SystemLanguage>(LanguageUpdated);
	}

    private void UpdateAlignment()
    {
        UILabel lbl = GetComponent<UILabel>();
        // Without a UILabel on the object nothing changes.
        if (lbl != null)
        {
            if (Localisation.IsLanguageRightToLeft())
            {
                lbl.multiLineRTL = true;
                lbl.pivot = rightToLeftPivot;
            }
            else
            {
                lbl.multiLineRTL = false;
                lbl.pivot = leftToRightPivot;
            }
        }
    }

    void OnDestroy()
    {
        // Delegate equality compares target and method, so this new delegate removes the one added
        // in Start and stops events reaching a destroyed object.
        Localisation.LanguageDidChange -= new Action<SystemLanguage>(LanguageUpdated);
    }

    private void LanguageUpdated(SystemLanguage language)
    {
        UpdateAlignment();
    }
}
