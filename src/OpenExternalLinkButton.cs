/*
 * Base for buttons that open an outside link. When touches are allowed, a click either shows a
 * no-connection alert or starts a coroutine. That coroutine interrupts any hand hint, waits three
 * fixed-update steps, then calls the overridable OpenExternalLink. A HandyHint that is found is
 * cached and asked to retrigger when the app resumes.
 */
using System;
using UnityEngine;
using System.Collections;

public class OpenExternalLinkButton : MonoBehaviour
{
    HandyHint handyHint;

    private void TryAndFindHandyHint()
    {
        if (handyHint == null)
            handyHint = FindObjectOfType(typeof(HandyHint)) as HandyHint;
    }
    
    private void StopHandyHintIfFound()
    {
        if (handyHint != null)
            handyHint.InteruptHandHint();
    }

    void Start()
    {
        TryAndFindHandyHint();
    }

    void OnApplicationPause(bool paused)
    {
        if (!paused && handyHint != null)
        {
            handyHint.CheckToRetriggerHandHint();
        }
    }

    void OnClick()
    {
        if (MenuManager.AnyTouchesEnabled)
        {
            if (!DeviceUtils.IsInternetReachable())
            {
                Alert.ShowInfoAlert(Strings.CannotConnectTitle, Strings.CannotConnectMessage, Strings.InfoDialogDismiss);
            }
            else
            {
                // Stopping the pending coroutine first means two quick clicks restart the wait
                // instead of queuing two opens.
                StopAllCoroutines();
                StartCoroutine(OpenExternalLinkCoroutine());
            }
        }
    }

    private IEnumerator OpenExternalLinkCoroutine()
    {
        TryAndFindHandyHint();
        StopHandyHintIfFound();

        int framesToWait = 3;

        while (framesToWait > 0)
        {
            yield return new WaitForFixedUpdate();
            framesToWait--;
        }

        OpenExternalLink();
    }
    
    protected virtual void OpenExternalLink()
    {
        throw new Exception("OpenExternalLink must be overridden in child class");
    }

}
