/*
 * Places promo bundle buttons on the level packs screen: for each prefab it decides whether the
 * bundle is due, instantiates the button and stacks that bundle's level pack buttons inside the
 * button's container. Start builds the bundleDisplayButtons list once; first-time bundles are
 * created with their own widgets disabled and revealed a second later, with particles and sound,
 * by ShowBundleWithDelay. Store and iCloud updates resync the list, adding at most one bundle and
 * removing those no longer showable, while a promo expiry removes one. Removal returns packs to
 * the table before destroying the button, whose destruction event triggers a table reposition.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof (LevelPacksScreen))]
public class BundleDisplaySystem : MonoBehaviour
{
    public BundleDisplayButton[] bundleDisplayButtonPrefabs;
    private LevelPacksScreen levelPacksScreen;
    private List<BundleDisplayButton> bundleDisplayButtons;
    private List<BundleDisplayButton> bundleButtonsToShow;
    /// <summary>
    /// Set by ShowBundleButton; Start and both resync paths start ShowBundleWithDelay when it is
    /// true.
    /// </summary>
    private bool willDelayBundleShow;
    /// <summary>
    /// Keeps the list-building resync branch from running while Start is executing.
    /// </summary>
    private bool isInitialising;
    private float verticalPackPadding = 20f;
    private float levelPackHeight = 176f;
    private static string SORT_INDEX_TO_DISPLAY_AFTER_WELCOME_B = "02";

    /// <summary>
    /// The events are static, so they are unsubscribed in OnDestroy to stop them calling into a
    /// destroyed system.
    /// </summary>
    private void Awake()
    {
        StoreKit.storeKitUpdated += Resync;
        iCloudSync.iCloudUpdated += Resync;
        PromoPurchase.promoPurchaseExpired += PromoPurchaseExpired;
		BundleDisplayButton.onDestroyEvent += BundleDestroyed;
    }

    private void OnDestroy()
    {
        StoreKit.storeKitUpdated -= Resync;
        iCloudSync.iCloudUpdated -= Resync;
        PromoPurchase.promoPurchaseExpired -= PromoPurchaseExpired;
		BundleDisplayButton.onDestroyEvent -= BundleDestroyed;
    }
    
    private bool WasLastLevelJustCompletedInSequenceOrDoesNotHaveTriggerSequence(LevelSequence triggerSequence) {
        return triggerSequence == null || triggerSequence.completedLastLevelThisSession;
    }
    
    /// <summary>
    /// True when there is no trigger sequence or its last level was completed this session, and no
    /// hide time is queued yet; once EnableBundle queues one, this turns false.
    /// </summary>
    private bool HasJustFinishedTriggerLevelAndNeedsToShow(LevelSequence triggerSequence, 
            string bundleId) {
        return WasLastLevelJustCompletedInSequenceOrDoesNotHaveTriggerSequence(triggerSequence)
                && !PromoBundles.HasQueuedBundleHideTimeBeenSet(bundleId);
    }
    
    /// <summary>
    /// Records a first appearance by tracking event and queued hide time unless the prefab needs a
    /// server check. CreateBundle has already moved the packs under the button, so all widgets are
    /// disabled and the packs' widgets re-enabled, hiding only the bundle frame until the delayed
    /// reveal.
    /// </summary>
    private BundleDisplayButton EnableBundle(string bundleId, bool isFirstTime) {
        
        bool bundleRequiresServerCheck = false;
        // Stays false when no prefab carries this id.
        foreach (BundleDisplayButton button in bundleDisplayButtonPrefabs) {
            if (button.skuIdentifier == bundleId) {
                bundleRequiresServerCheck = button.requiresServerCheck;
                break;
            }
        }
        if (isFirstTime && !bundleRequiresServerCheck) {
            PromoBundles.TrackBundleEvent("BundleAppeared", bundleId);
            PromoBundles.QueueBundleHideTime(bundleId);
        }
        
        BundleDisplayButton bundleButton = CreateBundle(bundleId);
        UIWidget[] bundleWidgets = bundleButton.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in bundleWidgets) {
            widget.enabled = false;
        }
        string[] bundleContents = PromoBundles.GetBundleContents(bundleId);
        for (int i=0 ; i<bundleContents.Length ; i++) {
            MenuButtonLevelPack levelPackButton = 
                    levelPacksScreen.GetMenuButtonWithProductIdentifier(bundleContents[i]);
            UIWidget[] levelPackWidgets = levelPackButton.gameObject.GetComponentsInChildren<UIWidget>();
            foreach (UIWidget widget in levelPackWidgets) {
                widget.enabled = true;
            }
        }
        return bundleButton;
    }
    
    /// <summary>
    /// The first call after the pending list was cleared starts a new batch; each button goes into
    /// the permanent list and into the batch for ShowBundleWithDelay.
    /// </summary>
    private void ShowBundleButton(string bundleId, bool isFirstTimeEver) {
        if (bundleButtonsToShow == null) {
            bundleButtonsToShow = new List<BundleDisplayButton>();
            willDelayBundleShow = true;
        }
        BundleDisplayButton bundleButton = EnableBundle(bundleId, isFirstTimeEver);
        bundleDisplayButtons.Add(bundleButton);
        bundleButtonsToShow.Add(bundleButton);
    }
    
    /// <summary>
    /// Runs once per prefab, in array order: a prefab sharing content with a listed bundle, or
    /// server-checked and not on sale, is skipped. A showable due bundle appears as a first
    /// appearance; a queued unexpired one, or a due server-checked one, is created visible at once;
    /// a due but unshowable one is marked for a later visit.
    /// </summary>
    private void Start()
    {
        isInitialising = true;
        levelPacksScreen = GetComponent<LevelPacksScreen>();
        if (bundleDisplayButtons == null) {
            bundleDisplayButtons = new List<BundleDisplayButton>();
            foreach (BundleDisplayButton bundleDisplayButtonPrefab in bundleDisplayButtonPrefabs) {
                string bundleId = bundleDisplayButtonPrefab.skuIdentifier;
                LevelSequence triggerSequence = ObjectCache.Instance.menuLevelSequences.
                        GetLevelSequenceWithIdentifier(bundleDisplayButtonPrefab.triggerLevelSequenceId);
                if (DoesBundleContentsConflictWithExistingAvailableBundleContents(bundleDisplayButtonPrefab, bundleDisplayButtons))
                    continue;
                
                if (bundleDisplayButtonPrefab.requiresServerCheck && !ServerValues.IsProductOnSale(bundleId, false)) {
                    continue;
                } else {
                    if (PromoPurchase.IsShowable(bundleId)) {
                        if (NeedsToShowBundle(bundleId, triggerSequence) && !bundleDisplayButtonPrefab.requiresServerCheck) {
                            ShowBundleButton(bundleId, true);
                        } else if (IsBundleQueuedButNotExpired(bundleId) || (NeedsToShowBundle(bundleId, triggerSequence) && bundleDisplayButtonPrefab.requiresServerCheck)) {
                            // for going to the queued bundle when leaving a level or level sequence
                            bundleDisplayButtons.Add( CreateBundle(bundleId) );
                        }
                    } else if (HasJustFinishedTriggerLevelAndNeedsToShow(triggerSequence, bundleId)) {
                        // need to mark this for next time we go to the pack screen
                        PromoBundles.MarkNeedToShowBundle(bundleId);
                    }
                }
            }
            // Repositions after all buttons exist; the delayed reveal repositions again once
            // widgets are enabled.
            levelPacksScreen.RepositionTable();
            if (willDelayBundleShow) {
                StartCoroutine(ShowBundleWithDelay());
            }
        }
        isInitialising = false;
    }

    /// <summary>
    /// Returns true on the first product shared with a bundle already in bundleDisplayButtons, so
    /// earlier prefabs win: with {a,b} listed, a prefab holding {b,c} is skipped. Null contents or
    /// no list yet give false.
    /// </summary>
    private bool DoesBundleContentsConflictWithExistingAvailableBundleContents(BundleDisplayButton bundleButtonInQuestion, List<BundleDisplayButton> dislayingBundleButtons)
    {
        string bundleId = bundleButtonInQuestion.skuIdentifier;
        string[] questionBundleContents = PromoBundles.GetBundleContents(bundleId);
        if(questionBundleContents == null || bundleDisplayButtons == null)
            return false;
        
        foreach (string item in questionBundleContents) 
        {
            foreach (BundleDisplayButton bundleDisplayButton in bundleDisplayButtons) 
            {
                string[] bundleContents = PromoBundles.GetBundleContents( bundleDisplayButton.skuIdentifier );
                if(bundleContents != null)
                {
                   foreach (string bundleContent in bundleContents) 
                    {
                        if (bundleContent.Equals( item )) 
                        {
                            return true;
                        }
                    } 
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Due either because the trigger was just finished or because an earlier visit called
    /// MarkNeedToShowBundle.
    /// </summary>
    private bool NeedsToShowBundle(string bundleId, LevelSequence triggerSequence) {
        return HasJustFinishedTriggerLevelAndNeedsToShow(triggerSequence, bundleId)
            || PromoBundles.NeedToShowBundle(bundleId);
    }
    
    private bool IsBundleQueuedButNotExpired(string bundleId) {
        return PromoBundles.HasQueuedBundleHideTimeBeenSet(bundleId)
            && DeviceUtils.SecondsSinceEpoch < PromoBundles.GetQueuedBundleHideTime(bundleId);
    }
    
    /// <summary>
    /// Particles play only when set, and sound only alongside them; clearing the pending list
    /// afterwards lets the next ShowBundleButton start a new batch.
    /// </summary>
    private IEnumerator ShowBundleWithDelay() {
        yield return new WaitForSeconds(1f);
        if (bundleButtonsToShow != null) {
            foreach (BundleDisplayButton bundleButton in bundleButtonsToShow) {
                if (bundleButton.firstAppearParticles != null) {
                    bundleButton.firstAppearParticles.Play();
                    if (bundleButton.playSound != null) 
                        bundleButton.playSound.Play();
                }
                UIWidget[] widgets = bundleButton.GetComponentsInChildren<UIWidget>();
                foreach(UIWidget widget in widgets) {
                    widget.enabled = true;
                }
            }
            levelPacksScreen.RepositionTable();
            bundleButtonsToShow = null;
        }
    }
    
    /// <summary>
    /// Instantiates the matching prefab next to the first content pack, prefixes its name, sets up
    /// its promotion and moves each content pack into its container; content order sets both
    /// connector index and stack position.
    /// </summary>
    private BundleDisplayButton CreateBundle(string bundleId) {
        string[] bundleContents = PromoBundles.GetBundleContents(bundleId);
        
        D.Assert(bundleContents != null && bundleContents.Length >= 1, 
                    "Contents of Bundle with productId [" + bundleId + "] must not be null or empty!");
        
        MenuButtonLevelPack levelPackButton1 = levelPacksScreen.GetMenuButtonWithProductIdentifier(bundleContents[0]);
        
        //find prefab of right bundle
        BundleDisplayButton bundleDisplayButtonPrefab = null;
        foreach (BundleDisplayButton prefab in bundleDisplayButtonPrefabs) {
            if (prefab.skuIdentifier == bundleId) {
                bundleDisplayButtonPrefab = prefab;
                break;
            }
        }
        
        D.Assert(bundleDisplayButtonPrefab != null, 
                "Button prefab does not exist for bundle id " + bundleId);
        
        BundleDisplayButton buttonBundle = Instantiate(bundleDisplayButtonPrefab, 
                Vector3.zero, Quaternion.identity) as BundleDisplayButton;
        // Setting Transform.parent keeps the world transform, which is why localScale is reset to
        // one after SetPromotion.
        buttonBundle.transform.parent = levelPackButton1.transform.parent;
        
        MenuButtonLevelPack levelPackButtonForSortPosition = levelPacksScreen
                .GetMenuButtonWithProductIdentifier(buttonBundle.triggerLevelSequenceId);

        string levelGroupSortStuff = string.Empty;
        if (levelPackButtonForSortPosition != null) {
            // Takes the first two characters of the level pack button whose product identifier
            // equals the trigger sequence id, so that name must have at least two characters; with
            // no such button the fixed prefix is used.
            levelGroupSortStuff = levelPackButtonForSortPosition.name.Substring(0, 2);
        } else {
            levelGroupSortStuff = SORT_INDEX_TO_DISPLAY_AFTER_WELCOME_B;
        }
        buttonBundle.transform.name = string.Format("{0}{1}",
                levelGroupSortStuff, buttonBundle.transform.name);

        buttonBundle.SetPromotion(bundleId);
        buttonBundle.transform.localScale = Vector3.one;
        
        // reposition level packs
        float yPos = buttonBundle.levelPackContainer.transform.localPosition.y;
        List<MenuButtonLevelPack> levelButtonPacks = new List<MenuButtonLevelPack>();
        for (int i=0 ; i<bundleContents.Length ; i++) {
            MenuButtonLevelPack levelPackButton = 
                    levelPacksScreen.GetMenuButtonWithProductIdentifier(bundleContents[i]);
            levelButtonPacks.Add(levelPackButton);
            levelPackButton.transform.parent = buttonBundle.levelPackContainer.transform;
            buttonBundle.UpdateConnectorColor(i, levelPackButton.GetSpriteColor());
            Vector3 organisePosition = levelPackButton.transform.localPosition;
            organisePosition.x = 0f;
            // Packs are spaced by their height plus half the padding, each centred half a height
            // below its slot: with yPos 0 they sit at -88, -274 and -460.
            organisePosition.y = yPos - (levelPackHeight + verticalPackPadding / 2) * i - levelPackHeight / 2;
            levelPackButton.transform.localPosition = organisePosition;
        }

        return buttonBundle;
    }

    /// <summary>
    /// With a list, adds at most one newly due bundle, then removes buttons whose product is no
    /// longer showable and refreshes labels on the rest; the i-- after RemoveAt keeps the next
    /// button from being skipped.
    /// </summary>
    private void Resync() {
        if (bundleDisplayButtons != null ) {
            CheckToShowNewBundlesFromResync();
            //If bundle no longer should be displayed just destroy and reset level packs
            for (int i=0; i<bundleDisplayButtons.Count; i++) {
                if ( !PromoPurchase.IsShowable( bundleDisplayButtons[i].GetProductIdentifier() ) ) {
                    DeparentLevelPacksAndDestroy(bundleDisplayButtons[i]);
                    bundleDisplayButtons.RemoveAt(i);
                    i--;
                }
                else {
					//reset the label price
					bundleDisplayButtons[i].UpdateLabels( bundleDisplayButtons[i].GetProductIdentifier() );
				}
            }
        } else if (!willDelayBundleShow && !isInitialising && levelPacksScreen != null) {
            // Only reached before Start built the list and while no delayed show is waiting; before
            // Start has the screen, Start itself shows what is due.
            CheckToShowBundleFromResync();
        }
    }
    
    /// <summary>
    /// Removes only the first button for this product, marks the bundle removed with force, then
    /// stops.
    /// </summary>
    private void PromoPurchaseExpired(string bundleIdentifier) {
        if (bundleDisplayButtons != null) {
            for (int i=0 ; i<bundleDisplayButtons.Count ; i++) {
                if (bundleDisplayButtons[i].GetProductIdentifier().Equals(bundleIdentifier)) {
                    DeparentLevelPacksAndDestroy(bundleDisplayButtons[i]);
                    PromoBundles.MarkBundleRemovedWithForce(bundleIdentifier);
                    bundleDisplayButtons.RemoveAt(i);
					return;
                }
            }
        }
    }
    
    /// <summary>
    /// Builds a fresh list holding only the first prefab, in array order, that is showable and
    /// marked as needing to show; party animation and first-appearance tracking apply only when no
    /// hide time was queued yet.
    /// </summary>
    private void CheckToShowBundleFromResync() {
        bundleDisplayButtons = new List<BundleDisplayButton>();
        foreach (BundleDisplayButton bundleDisplayButtonPrefab in bundleDisplayButtonPrefabs) {
            string bundleId = bundleDisplayButtonPrefab.skuIdentifier;
            if (PromoPurchase.IsShowable(bundleId) && PromoBundles.NeedToShowBundle(bundleId)) {
                bool showPartyAnimation = !PromoBundles.HasQueuedBundleHideTimeBeenSet(bundleId);
                ShowBundleButton(bundleId, showPartyAnimation);
                break;
            }
        }
        levelPacksScreen.RepositionTable();
        if (willDelayBundleShow) {
            StartCoroutine(ShowBundleWithDelay());
        }
    }
    
    /// <summary>
    /// The currency code is cached only together with a non-empty price.
    /// </summary>
    private static void TryCacheBundlePrice(string bundleId) {
		string priceToCache = StoreKit.GetFormattedPrice(bundleId);
        if ( !string.IsNullOrEmpty(priceToCache) ) {
            StoreKit.GetInstance().SetCachedPrice(bundleId, priceToCache);
			string currencyCodeToCache = StoreKit.GetCurrencyCode(bundleId);
			if ( !string.IsNullOrEmpty(currencyCodeToCache) )
				StoreKit.GetInstance().SetCachedCurrencyCode(bundleId, currencyCodeToCache);
        }
    }
    
    /// <summary>
    /// Caches prices prefab by prefab and stops at the first showable, marked bundle not yet
    /// listed, so later prefabs get no price cached on that pass.
    /// </summary>
    private void CheckToShowNewBundlesFromResync() {
        foreach (BundleDisplayButton bundleDisplayButtonPrefab in bundleDisplayButtonPrefabs) {
            string bundleId = bundleDisplayButtonPrefab.skuIdentifier;
            TryCacheBundlePrice(bundleId);
            if (!DoesBundleDisplayButtonExistAlready(bundleId) && PromoPurchase.IsShowable(bundleId)
                    && PromoBundles.NeedToShowBundle(bundleId)) {
                bool showPartyAnimation = !PromoBundles.HasQueuedBundleHideTimeBeenSet(bundleId);
                ShowBundleButton(bundleId, showPartyAnimation);
                break;
            }
        }
        levelPacksScreen.RepositionTable();
        if (willDelayBundleShow) {
            StartCoroutine(ShowBundleWithDelay());
        }
    }
    
    /// <summary>
    /// Needs bundleDisplayButtons to exist; its only caller runs after Resync checked that.
    /// </summary>
    private bool DoesBundleDisplayButtonExistAlready(string bundleId) {
        foreach (BundleDisplayButton bundleDisplayButton in bundleDisplayButtons) {
            if (bundleDisplayButton.GetProductIdentifier().Equals(bundleId)) {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Moves each content pack back under the bundle's parent, where the first pack lived when the
    /// bundle was made, so the packs outlive the button; without a parent they are destroyed with
    /// it.
    /// </summary>
    private void DeparentLevelPacksAndDestroy(BundleDisplayButton bundleButton) {
        string[] bundleContents = PromoBundles.GetBundleContents(bundleButton.GetProductIdentifier());
        foreach (string productId in bundleContents) {
            MenuButtonLevelPack levelPackButton = 
                    levelPacksScreen.GetMenuButtonWithProductIdentifier(productId);
            if (bundleButton.transform.parent != null) {
                levelPackButton.transform.parent = bundleButton.transform.parent;
            }
        }
        // Destroy completes at the end of the frame; the button's OnDestroy then raises the event
        // handled by BundleDestroyed.
        Destroy(bundleButton.gameObject);
    }
    
	private void BundleDestroyed()
	{
		// levelPacksScreen is assigned in Start, so a bundle destroyed before then skips the
		// reposition.
		if (levelPacksScreen != null) {
			levelPacksScreen.RepositionTable();
		}
	}
}
