/*
 * Shows a news image as an overlay. TransitionIn waits until the menu is on the level-pack screen
 * with input enabled, slides the panel in from the left while fading in a half-transparent black
 * background, and then fades in the close button after a delay. Close and open-link events from
 * the two button components call AttemptTransitionOut, which sends a metric, marks the item seen,
 * and slides the panel out to the right before destroying the object. isTransitioning keeps
 * transitions from overlapping, and displayState records the phase so that resuming the app can
 * finish a half-done entry or exit at once.
 */
using UnityEngine;
using System.Collections;
using System;

public class NewsFeedDisplay : MonoBehaviour
{
    /// <summary>
    /// Phase of the panel; only OnApplicationGainedFocus reads it, and it acts only on TRANS_IN and
    /// TRANS_OUT.
    /// </summary>
    private enum DisplayState
    {
        HIDDEN,
        TRANS_IN,
        HOLDING,
        TRANS_OUT
    }
    private DisplayState displayState;

    public MeshRenderer newsRenderer;
    public MeshRenderer closeButtonRenderer;
    public MeshRenderer backgroundRenderer;
    public Collider backgroundInputBlocker;

    /// <summary>
    /// True while either coroutine runs, and while it is true DisplayTexture and
    /// AttemptTransitionOut do nothing, so a close during the entry slide is ignored.
    /// </summary>
    private bool isTransitioning;
    /// <summary>
    /// Becomes true only once the close button is fully visible, and OnNewsFeedClose ignores clicks
    /// until then.
    /// </summary>
    private bool hasCloseButtonTransitionedIn;

    /// <summary>
    /// Times are in seconds: transInDelay is waited before the slide and closeButtonTransInDelay
    /// after it.
    /// </summary>
    public float transInDelay = 0.4f;
    public float transTime = 0.3f;
    public float closeButtonTransInDelay = 2.0f;
    public float closeButtonTransTime = 0.3f;

    /// <summary>
    /// Raised when the panel reaches HOLDING, from TransitionIn or SnapToHoldDisplayState;
    /// NewsFeedOpenLink waits for it before accepting clicks.
    /// </summary>
    public static event Action finishedTransitioningIn;

    void Awake()
    {
        displayState = DisplayState.HIDDEN;

        if (HackUtils.WillForceNeedsFeedToDisplay && !isTransitioning)
        {
            StartCoroutine(ForceNewsFeedToDisplay());
        }

        // The blocker stays off until TransitionIn actually starts showing the panel.
        backgroundInputBlocker.enabled = false;
        // These are static events that outlive this object, so OnDestroy must remove both
        // handlers.
        NewsFeedCloseButton.clickedClose += OnNewsFeedClose;
        NewsFeedOpenLink.clickedOpenLink += OnNewsFeedOpen;
    }

    void OnDestroy()
    {
        NewsFeedCloseButton.clickedClose -= OnNewsFeedClose;
        NewsFeedOpenLink.clickedOpenLink -= OnNewsFeedOpen;
    }

    void OnNewsFeedClose()
    {
        if (hasCloseButtonTransitionedIn)
        {
            AttemptTransitionOut("ClosedNewsfeedItem");
        }
    }

    void OnNewsFeedOpen()
    {
        AttemptTransitionOut("OpenedNewsfeedItem");
    }

    /// <summary>
    /// Both exit routes pass through here, with the metric name telling close from open; the item
    /// is marked seen before the exit slide begins.
    /// </summary>
    void AttemptTransitionOut(string metricEventName)
    {
        if (!isTransitioning)
        {
            TrackNewsFeedEvent(metricEventName);
            ServerValues.MarkNewsFeedAsSeen();
            StartCoroutine(TransitionOut());
        }
    }

    // Handle iOS backing out of the app and returning to it,
    // After having where the app's newsfeed had: "TRANS_IN",
    // "HOLDING", and "TRANS_OUT" where the app may not have been
    // seen fully by the player. Since the app isn't fully killed
    // off, this will bring it to a sane state upon reopening.
    protected void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            OnApplicationGainedFocus();
        }
    }

    /// <summary>
    /// On a resume mid-entry, the entry coroutine is stopped and the panel jumps to its held look,
    /// sending the render metric TransitionIn would have sent; on a resume mid-exit, the rest of
    /// the slide is skipped. HIDDEN and HOLDING need nothing.
    /// </summary>
    void OnApplicationGainedFocus()
    {
        if (displayState == DisplayState.TRANS_IN)
        {
            StopAllCoroutines();
            SnapToHoldDisplayState();
            TrackNewsFeedEvent("RenderedNewsfeedItem");
        }
        else if (displayState == DisplayState.TRANS_OUT)
        {
            DestroyNewsFeed();
        }
    }

    /// <summary>
    /// Sends nothing when there is no news feed id, and reports a missing language code as
    /// "undefined".
    /// </summary>
    static void TrackNewsFeedEvent(string eventName)
    {
        var id = ServerValues.NewsFeedId;
        if (id != null)
        {
            var languageCode = ServerValues.NewsFeedLanguageCode;
            // The array alternates parameter names and their values.
            GameMetrics.SendEvent(eventName, new string[] {
        "id", id,
        "screenWidth", ScreenUtil.Size.x.ToString(),
        "screenHeight", ScreenUtil.Size.y.ToString(),
        "languageCode", languageCode == null ? "undefined" : languageCode
      });
        }
    }

    /// <summary>
    /// A call made while a transition is running is dropped, not queued.
    /// </summary>
    public void DisplayTexture(Texture2D texture, Vector2 imageSize)
    {
        if (!isTransitioning)
        {
            StartCoroutine(TransitionIn(texture, imageSize));
        }
    }

    // Always displays the test newsfeed, useful for testing
    IEnumerator ForceNewsFeedToDisplay()
    {
        var url = ServerValues.GetString("OMIT_ICLOUD_NFEED_IMG_URL_KEY", null);

        if (!string.IsNullOrEmpty(url))
        {
            // Polls once per frame, first until ServerValues exists and then until the texture
            // request finishes; the image size comes from server integers that default to 0.
            while (!ServerValues.HasInstance)
            {
                yield return new WaitForEndOfFrame();
            }

            ServerValues.RequestTexture(url);

            while (ServerValues.IsRequestingTexture)
            {
                yield return new WaitForEndOfFrame();
            }

            // If the request ends without a ready texture, nothing is shown.
            if (ServerValues.IsTextureReady)
            {
                DisplayTexture(ServerValues.LastRequestedTexture, new Vector2(
          ServerValues.GetInt("OMIT_ICLOUD_NFEED_IMG_WIDTH_KEY", 0),
          ServerValues.GetInt("OMIT_ICLOUD_NFEED_IMG_HEIGHT_KEY", 0)));
            }
        }
        yield return null;
    }

    IEnumerator TransitionIn(Texture2D texture, Vector2 imageSize)
    {
        // Set before the menu wait, so a second DisplayTexture made while the menu is still busy
        // is dropped.
        isTransitioning = true;

        // Wait for MenuManager to be intialised to make sure newsfeed isn't over a popup
        while (!MenuManager.HasInitialised ||
               MenuManager.CurrentScreen != MenuManager.Screens.LevelPacks ||
               !MenuManager.MenuInputEnabled)
        {
            yield return new WaitForEndOfFrame();
        }

        backgroundInputBlocker.enabled = true;
        newsRenderer.gameObject.SetActive(true);

        // The panel starts 1.5 units left of its resting local origin, and TransitionOut later
        // moves it 1.5 units to the right.
        Vector3 initPos = new Vector3(-1.5f, 0f, 0f);
        Vector3 finalPos = Vector3.zero;
        transform.localPosition = initPos;

        SetupTextureDisplay(texture, imageSize);

        Color newsInitColor = Color.clear;
        Color newsFinalColor = Color.black.WithAlpha(0.5f);
        // The close button starts as transparent white, so it stays invisible during the slide.
        Color closeButtonInitColor = Color.white;
        closeButtonInitColor.a = 0f;

        closeButtonRenderer.material.SetColor("_Color", closeButtonInitColor);
        backgroundRenderer.material.SetColor("_Color", newsInitColor);
        backgroundRenderer.enabled = true;

        yield return new WaitForSeconds(transInDelay);

        displayState = DisplayState.TRANS_IN;
        // t accumulates frame time, so t / transTime climbs to 1 or just past it; Lerp clamps
        // values above 1, and the end values are set again after the loop. For example, with
        // transTime 0.3 and 0.1 s frames, the fractions are about 0.33, 0.67 and 1.0.
        float t = 0f;
        while (t < transTime)
        {
            t += Time.deltaTime;
            backgroundRenderer.material.SetColor("_Color", Color.Lerp(newsInitColor, newsFinalColor, t / transTime));
            transform.localPosition = Vector3.Lerp(initPos, finalPos, t / transTime);
            yield return new WaitForEndOfFrame();
        }
        backgroundRenderer.material.SetColor("_Color", newsFinalColor);
        transform.localPosition = finalPos;

        // Cleared before the close button appears, so an exit through the open link is possible
        // from here, while close clicks still wait for hasCloseButtonTransitionedIn.
        isTransitioning = false;
        displayState = DisplayState.HOLDING;

        TrackNewsFeedEvent("RenderedNewsfeedItem");

        if (finishedTransitioningIn != null)
        {
            finishedTransitioningIn();
        }

        yield return new WaitForSeconds(closeButtonTransInDelay);

        closeButtonRenderer.enabled = true;
        closeButtonRenderer.gameObject.SetActive(true);

        Color closeButtonFinalColor = Color.white;
        t = 0f;

        while (t < closeButtonTransTime)
        {
            t += Time.deltaTime;
            closeButtonRenderer.material.SetColor("_Color", Color.Lerp(newsInitColor, closeButtonFinalColor, t / closeButtonTransTime));
            yield return new WaitForEndOfFrame();
        }

        closeButtonRenderer.material.SetColor("_Color", closeButtonFinalColor);
        hasCloseButtonTransitionedIn = true;

        yield return null;
    }

    /// <summary>
    /// Starts from the held pose wherever the panel is. Because Destroy takes effect only at the
    /// end of the frame, the reset after DestroyNewsFeed still runs.
    /// </summary>
    IEnumerator TransitionOut()
    {
        isTransitioning = true;

        Vector3 initPos = Vector3.zero;
        Vector3 finalPos = new Vector3(1.5f, 0f, 0f);
        transform.localPosition = initPos;

        Color initColor = Color.black.WithAlpha(0.5f);
        Color finalColor = Color.clear;

        backgroundRenderer.material.SetColor("_Color", initColor);
        // Set before the first yield, so a resume during the slide destroys the panel straight
        // away.
        displayState = DisplayState.TRANS_OUT;

        float t = 0f;
        while (t < transTime)
        {
            t += Time.deltaTime;
            backgroundRenderer.material.SetColor("_Color", Color.Lerp(initColor, finalColor, t / transTime));
            transform.localPosition = Vector3.Lerp(initPos, finalPos, t / transTime);
            yield return new WaitForEndOfFrame();
        }

        backgroundRenderer.material.SetColor("_Color", finalColor);
        backgroundRenderer.enabled = false;

        DestroyNewsFeed();
        isTransitioning = false;

        yield return null;
    }

    /// <summary>
    /// Applies the end values TransitionIn would reach, including the faded-in close button, with
    /// no delays. It does not set the texture; it depends on TransitionIn having called
    /// SetupTextureDisplay before TRANS_IN was set.
    /// </summary>
    void SnapToHoldDisplayState()
    {
        backgroundRenderer.enabled = true;
        backgroundRenderer.material.SetColor("_Color", Color.black.WithAlpha(0.5f));
        transform.localPosition = Vector3.zero;

        closeButtonRenderer.enabled = true;
        closeButtonRenderer.gameObject.SetActive(true);
        closeButtonRenderer.material.SetColor("_Color", Color.white);
        hasCloseButtonTransitionedIn = true;

        isTransitioning = false;

        if (finishedTransitioningIn != null)
        {
            finishedTransitioningIn();
        }

        displayState = DisplayState.HOLDING;
    }

    void DestroyNewsFeed()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Scales the image quad to one unit per half screen height: an imageSize.y of 512 with
    /// ScreenUtil.Height 1024 gives 512 / 512 = a Y scale of 1. The close button is placed at half
    /// the quad's scale in x and y, and 0.05 nearer in z.
    /// </summary>
    void SetupTextureDisplay(Texture2D texture, Vector2 imageSize)
    {
        newsRenderer.material.mainTexture = texture;

        GeometryUtils.SetLocalScaleX(newsRenderer.transform, imageSize.x / (ScreenUtil.Height * 0.50f));
        GeometryUtils.SetLocalScaleY(newsRenderer.transform, imageSize.y / (ScreenUtil.Height * 0.50f));

        closeButtonRenderer.transform.localPosition = new Vector3(
          newsRenderer.transform.localScale.x / 2f,
          newsRenderer.transform.localScale.y / 2f,
          newsRenderer.transform.localPosition.z - 0.05f
        );
    }
}
