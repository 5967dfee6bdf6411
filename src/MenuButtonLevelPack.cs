/*
 * Drives a menu button for one level pack, showing its name, difficulty, price and description
 * while locked, and a grid of level icons, a completion tick and coloured overlays once bought.
 * Callers hand it a LevelSequence, badge colours and overlay prefabs, and a tick prefab, then call
 * Sync, which reads purchase and completion state and refreshes the tick, the face and the badge
 * in that order. Resync runs on store and cloud update events; when a pack newly becomes bought or
 * completed it redraws behind a white flash, otherwise it only redraws the face. A click opens
 * level select for a bought pack or starts a purchase, with a confirmation dialog first for a
 * refunded one.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class MenuButtonLevelPack : MonoBehaviour
{
	public UIPanel mainPanel;
	public UILabel label;
	public UILabel price;
	public UILabel difficulty;
	public UILabel description;
	public UISprite sprite;
	public UISprite whiteFlashOverLay;
	public UISprite difficultyBorder;
		
	/// <summary>
	/// Bought buttons raise the label to 54 because price and description are cleared; locked
	/// buttons keep it at 34 to leave room for them.
	/// </summary>
	private const float UNLOCKED_LABEL_Y_POS = 54.0f;
	private const float LOCKED_LABEL_Y_POS = 34.0f;
	/// <summary>
	/// Both description heights are -18, so the available/unavailable choice made in
	/// UpdateButtonFace lands on the same spot.
	/// </summary>
	private const float UNAVAILABLE_DESCRIPTION_Y_POS = -18.0f;
	private const float AVAILABLE_DESCRIPTION_Y_POS = -18.0f;
	
    /// <summary>
    /// Price width limit in local units; a price rendered wider than this moves to
    /// pricePositionWhenLong.
    /// </summary>
    public const float WIDTH_OF_LONG_PRICE = 120f;

	public UIAtlas atlasWithIncompleteSprite;
	public string completeSprite = "MenuPackComplete";
	public string incompleteSprite = "MenuPackIncomplete";

	public LevelPackIconsMesh levelPackIconsMeshPrefab;
	public float zOffsetIconsMesh = -20.0f;
	public float yOffsetLevelIcons = -24.0f;

	private LevelPackIconsMesh levelPackIconsMesh;
	private LevelSequence levelSequence;

    public Vector3 pricePositionWhenShort = new Vector3();
    public Vector3 pricePositionWhenLong = new Vector3();

    /// <summary>
    /// Cached from the last Sync or Resync so Resync can tell when either flag has just turned from
    /// false to true.
    /// </summary>
    private bool hasCompleted = false;
    private bool hasPurchased = false;
	/// <summary>
	/// Set while UpdateButtonAnimated runs, so overlapping events start only one flash.
	/// </summary>
	private bool isFlashingButton = false;

    private Vector3 tickPosition;
    private UISprite tickPrefab;
    /// <summary>
    /// Final tick scale; PlayTickAnim starts at a quarter of it and overshoots to 1.25 times it.
    /// </summary>
    private Vector3 tickTargetScale = new Vector3(86f, 67f, 1.0f);
    private bool isTickAnimating = false;

    private UISprite purchasedOverlay;
    private UISprite unpurchasedOverlay;
    private UISprite unpurchasedOverlayPrefab;
    private UISprite purchasedOverlayPrefab;
    private Vector3 unpurchasedOverlayPosition;
    private Vector3 purchasedOverlayPosition;
    
    private UISprite tick;
    private LevelSequenceColors sequenceColorRef;
	
	public LevelSequence GetLevelSequence
	{
		get { return this.levelSequence; }
	}

	private int packNumber
	{
		get { return this.levelSequence.packNumber; }
	}
	
	/// <summary>
	/// Must be called before Sync, OnClick or UpdateColorBadge, which use levelSequence without a
	/// null check; only Resync checks it.
	/// </summary>
	public void SetLevelSequence(LevelSequence sequence)
	{
		this.levelSequence = sequence;
	}

    /// <summary>
    /// Only stores references; the overlays themselves are instantiated lazily by
    /// UpdateUnpurchasedOverlay and UpdatePurchaseDisplay.
    /// </summary>
    public void SetUpColorBadge(LevelSequenceColors colors, UISprite unpurchasedOverlayPrefab, Vector3 unpurchasedOverlayPosition, UISprite purchasedOverlayPrefab, Vector3 purchasedOverlayPosition)
    {
        sequenceColorRef = colors;
        this.unpurchasedOverlayPrefab = unpurchasedOverlayPrefab;
        this.purchasedOverlayPrefab = purchasedOverlayPrefab;
        this.unpurchasedOverlayPosition = unpurchasedOverlayPosition;
        this.purchasedOverlayPosition = purchasedOverlayPosition;
    }
    
    public void SetupCompletionTick(UISprite tickPrefab, Vector3 tickPosition)
    {
        this.tickPrefab = tickPrefab;
        this.tickPosition = tickPosition;
    }

    /// <summary>
    /// The parameter shadows the field, but purchase state comes from the hasPurchased field, so
    /// that field must be set first, as Sync and Resync do. The tick shows only when the pack is
    /// both completed and bought.
    /// </summary>
    void UpdateTick(bool hasCompleted)
    {
        if(hasCompleted && hasPurchased)
        {
            // The just-completed flag is cleared here so the pop animation plays once; later calls
            // take the else branch and show the tick straight away at full size.
            if(!isTickAnimating && levelSequence.didJustCompleteSequence)
            {
                levelSequence.didJustCompleteSequence = false;
                StartCoroutine(PlayTickAnim());
            }
            else 
            {
                if(tick == null)
                {
                    CreateTick();
                }
                
                tick.enabled = true;
            }
        }
        else 
        {
            if(tick != null)
            {
                tick.enabled = false;
            }
        }
    }

    /// <summary>
    /// Unlike the animated path, this instance starts at its final scale.
    /// </summary>
    private void CreateTick()
    {
        tick = Instantiate(tickPrefab) as UISprite;
        tick.transform.parent = mainPanel.transform;
        tick.transform.localPosition = tickPosition;
        tick.transform.localScale = tickTargetScale;
    }

    /// <summary>
    /// Waits 0.75 seconds, then grows the tick from 21.5 by 16.75 to 107.5 by 83.75 over 0.4
    /// seconds, then shrinks it to 86 by 67 over 0.25 seconds.
    /// </summary>
    private IEnumerator PlayTickAnim()
    {
        isTickAnimating = true;
        float t = 0;
        float delay = 0.75f;

        // Created hidden so it does not appear at the wrong size during the delay.
        if(tick == null)
        {
            tick = Instantiate(tickPrefab) as UISprite;
            tick.transform.parent = mainPanel.transform;
            tick.transform.localPosition = tickPosition;
            tick.enabled = false;
        }

        while(t < delay)
        {
            t += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        Vector3 tickStartScale = new Vector3(21.5f, 16.75f, 1.0f);
        Vector3 tickMidScale = tickTargetScale * 1.25f;
        tick.transform.localScale = tickStartScale;
        tick.enabled = true;

        t = 0.0f;
        float tweenTime = 0.4f;
        while(t < tweenTime)
        {
            t += Time.deltaTime;
            tick.transform.localScale = Vector3.Lerp(tickStartScale, tickMidScale, t / tweenTime);
            yield return new WaitForEndOfFrame();
        }
        tick.transform.localScale = tickMidScale;

        t = 0.0f;
        tweenTime = 0.25f;
        while (t < tweenTime)
        {
            t += Time.deltaTime;
            tick.transform.localScale = Vector3.Lerp(tickMidScale, tickTargetScale, t / tweenTime);
            yield return new WaitForEndOfFrame();
        }
        tick.transform.localScale = tickTargetScale;

        isTickAnimating = false;
    }

    /// <summary>
    /// Rebuilds the button face from levelSequence; called from Sync, from Resync directly, and
    /// mid-flash from UpdateButtonAnimated.
    /// </summary>
    void UpdateButtonFace(bool hasPurchased)
    {
        label.text = levelSequence.Name;
			
		// Bought packs get the shared incomplete backing from its own atlas; locked packs use the
		// pack's own backing only when one is named, otherwise the sprite is left as it is.
		if(hasPurchased)
		{
			sprite.atlas = atlasWithIncompleteSprite;
			sprite.spriteName = incompleteSprite;
		}
		else if(!string.IsNullOrEmpty(levelSequence.packBackingName))
		{
            sprite.spriteName = levelSequence.packBackingName;
		}
						
		// For packs that are not hard, the difficulty label and border are destroyed and their
		// fields nulled, so later calls and the null checks below skip them.
		if(!this.levelSequence.IsPackHard)
		{
            if(this.difficulty != null)
            {
            	this.difficulty.text = string.Empty;
            	Destroy(this.difficulty.gameObject);
            	this.difficulty = null;
            }
            
            if(this.difficultyBorder != null)
            {
            	this.difficultyBorder.color = Color.clear;
            	Destroy(this.difficultyBorder.gameObject);
            	this.difficultyBorder = null;
            }
		}
		else
		{
			// Upper-cases the label only when it reads exactly "Hard".
			if(this.difficulty != null && this.difficulty.text.Equals("Hard"))
			{
				this.difficulty.text = "HARD";
			}
		}
        
        if (hasPurchased)
        {			
            // Any earlier icon mesh is destroyed so repeated calls do not stack copies.
            if(this.levelPackIconsMesh != null)
            {
                Destroy(this.levelPackIconsMesh.gameObject);
            }

            this.levelPackIconsMesh = Instantiate(this.levelPackIconsMeshPrefab) as LevelPackIconsMesh;
            this.levelPackIconsMesh.BuildMeshes(this.levelSequence);
            
            this.levelPackIconsMesh.transform.parent = this.mainPanel.transform;
            this.levelPackIconsMesh.transform.localScale = new Vector3(15.0f, 15.0f, 1);
            
            if(this.difficultyBorder != null)
            {
				this.difficultyBorder.color = Color.white;
            }

            // Offsets the mesh by half its grid size. Example: 5 columns and 12 boards give cols 5
            // and rows ceil(12/5)=3; at scale 15 that is x -37.5 and y -24+22.5 = -1.5.
            int cols = Mathf.Min(this.levelPackIconsMesh.numCols, this.levelSequence.boardData.Length);
            int rows = Mathf.CeilToInt((float)this.levelSequence.boardData.Length / cols);
            float localWidthSize = cols / 2.0f * this.levelPackIconsMesh.transform.localScale.x;
            float localHeightSize = rows / 2.0f * this.levelPackIconsMesh.transform.localScale.y;
            float xpos = -localWidthSize;
            float ypos = this.yOffsetLevelIcons + localHeightSize;
            this.levelPackIconsMesh.transform.localPosition = new Vector3(xpos, ypos, this.zOffsetIconsMesh);

            this.description.text = string.Empty;
            this.price.text = string.Empty;
			this.label.transform.localPosition = new Vector3(this.label.transform.localPosition.x, UNLOCKED_LABEL_Y_POS, this.label.transform.localPosition.z);
        }
        else
        {
            if(this.difficultyBorder != null)
            {
				this.difficultyBorder.color = Color.clear;
            }
            
            // Free packs show the fixed free string; others show the store's formatted price,
            // which may be empty.
            this.description.text = this.levelSequence.GetPackDescription(this.levelSequence.isLevelPackFree);
            this.price.text = this.levelSequence.isLevelPackFree ? Strings.LevelPackPriceFree : StoreKit.GetFormattedPrice(this.levelSequence.productIdentifier);

            // A non-empty price is cached with the store, and its placement is chosen by rendered
            // width: relativeSize.x 6 at scale 24 gives 144, over 120, so the long position is
            // used.
            if (!string.IsNullOrEmpty(this.price.text))
            {
                StoreKit.GetInstance().SetCachedPrice(this.levelSequence.productIdentifier, this.price.text);

                bool isPriceTooLarge = (this.price.relativeSize.x * this.price.transform.localScale.x) > WIDTH_OF_LONG_PRICE;
                this.price.transform.localPosition = isPriceTooLarge ? this.pricePositionWhenLong : this.pricePositionWhenShort;
            }

            float yPos = this.levelSequence.isLevelPackFree || StoreKit.GetInstance().CanDisplayProductWithPrice(this.levelSequence.productIdentifier) ? AVAILABLE_DESCRIPTION_Y_POS : UNAVAILABLE_DESCRIPTION_Y_POS;
            this.description.transform.localPosition = new Vector3(this.description.transform.localPosition.x, yPos, this.description.transform.localPosition.z);
			this.label.transform.localPosition = new Vector3(this.label.transform.localPosition.x, LOCKED_LABEL_Y_POS, this.label.transform.localPosition.z);
            this.UpdateUnpurchasedOverlay();
        }
        
        // Pixel snapping is redone only when the text actually changed.
        if (this.description.Changed)
        {
            this.description.MakePixelPerfect();
        }
        
        if (this.label.Changed)
        {
            this.label.MakePixelPerfect();
        }
    }

    /// <summary>
    /// Both flags are refreshed first because UpdateTick reads the hasPurchased field. The label
    /// move and overlay update here are repeated inside UpdateButtonFace.
    /// </summary>
    public void Sync()
    {
        this.hasCompleted = this.levelSequence.HasCompletedSequence();
        this.hasPurchased = this.levelSequence.HasPurchasedPack();

        if (this.hasPurchased)
        {
            this.label.transform.localPosition = new Vector3(this.label.transform.localPosition.x, UNLOCKED_LABEL_Y_POS, this.label.transform.localPosition.z);
        }
        else
        {
            this.label.transform.localPosition = new Vector3(this.label.transform.localPosition.x, LOCKED_LABEL_Y_POS, this.label.transform.localPosition.z);
            this.UpdateUnpurchasedOverlay();
        }

        this.UpdateTick(this.hasCompleted);
        this.UpdateButtonFace(this.hasPurchased);
        this.UpdateColorBadge();
    }

    /// <summary>
    /// The overlay is created only once the product can be shown with a price or the pack is free;
    /// after that, later calls only toggle its visibility.
    /// </summary>
    void UpdateUnpurchasedOverlay()
    {
        bool canDisplayPurchasableOrFreeWithColor = StoreKit.GetInstance().CanDisplayProductWithPrice(this.levelSequence.productIdentifier) || this.levelSequence.isLevelPackFree;
        
        if (this.unpurchasedOverlay == null)
        {			
            if (canDisplayPurchasableOrFreeWithColor)
            {
                this.unpurchasedOverlay = Instantiate(this.unpurchasedOverlayPrefab) as UISprite;
                this.unpurchasedOverlay.color = GetSpriteColor();
                
                this.AttachPrefabInstance(this.unpurchasedOverlay.gameObject, this.unpurchasedOverlayPosition);
            }
        }
        else
        {
            this.unpurchasedOverlay.enabled = canDisplayPurchasableOrFreeWithColor;
        }
    }

    /// <summary>
    /// Bought: creates the purchased overlay once in spriteColour, turns the label white and
    /// destroys the unpurchased overlay. Not bought: applies labelColour and removes any purchased
    /// overlay. An existing purchased overlay keeps its first colour.
    /// </summary>
    public void UpdatePurchaseDisplay(Color spriteColour, Color labelColour)
    {
        if (this.levelSequence.HasPurchasedPack())
        {
            if (this.purchasedOverlay == null)
            {
                this.purchasedOverlay = Instantiate(this.purchasedOverlayPrefab) as UISprite;
                this.purchasedOverlay.color = spriteColour;
                
                this.AttachPrefabInstance(this.purchasedOverlay.gameObject, this.purchasedOverlayPosition);
            }
			
			if(this.label != null)
			{
				this.label.color = Color.white;
			}
			
            if(this.unpurchasedOverlay != null)
            {
                Destroy(this.unpurchasedOverlay.gameObject);
                this.unpurchasedOverlay = null;
            }
        }
        else
        {
			if(this.label != null)
			{
				this.label.color = labelColour;
			}
			
            if(this.purchasedOverlay != null)
            {
                Destroy(this.purchasedOverlay.gameObject);
                this.purchasedOverlay = null;
            }
        }
    }

    /// <summary>
    /// Reparenting in Unity keeps the world scale and so changes localScale; the prefab's own local
    /// scale is saved and restored after it.
    /// </summary>
    void AttachPrefabInstance(GameObject prefabInstance, Vector3 localPos)
    {
        Vector3 scale = prefabInstance.transform.localScale;
        prefabInstance.transform.parent = this.mainPanel.transform;
        prefabInstance.transform.localPosition = localPos;
        prefabInstance.transform.localScale = scale;
    }
	
    /// <summary>
    /// A release that ends a drag of the scroll panel is not treated as a click; this needs a
    /// UIDragPanelContents on the same object.
    /// </summary>
    void OnClick()
    {
        if(this.GetComponent<UIDragPanelContents>().draggablePanel.dragStarted)
        {
            return;
        }
        
        if (MenuManager.MenuInputEnabled)
        {
            if(!this.levelSequence.HasPurchasedPack())
            {
                // A cancelled or refunded purchase asks for confirmation before buying again.
                if(StoreKit.HasCancelledOrRefundedPurchase(this.levelSequence.productIdentifier))
                {
                    StartCoroutine(RepurchaseRefundedItemDialog());
                }
                else 
                {
                    StartCoroutine(this.levelSequence.AttemptPurchasePack(this));
                }
            }
            else
            {
                MenuManager.GotoLevelSelectScreen(this.levelSequence, this.packNumber);
            }
        }
    }

    /// <summary>
    /// Runs only if the store can transact and menu input is on. Input stays off until the dialog
    /// is answered and any purchase attempt has finished, and the alert is shown one frame after it
    /// is created.
    /// </summary>
    IEnumerator RepurchaseRefundedItemDialog()
    {
        if(StoreKit.GetInstance().CanPerformTransaction && MenuManager.MenuInputEnabled)
        {
            MenuManager.DisableMenuInput();
            
            SmartAlert smartAlert = SmartAlert.CreateAlertDialog(Strings.TransactionCancelledHeading, Strings.TransactionCancelledMessage, Strings.InfoDialogDismiss, Strings.Cancel);
            
            yield return new WaitForEndOfFrame();
            smartAlert.ShowAlert();
            
            while(!smartAlert.HasResponse())
            {
                yield return new WaitForEndOfFrame();
            }
            
            if(smartAlert.GetResponseAndDie() == SmartAlert.State.OK)
            {
                yield return StartCoroutine(this.levelSequence.AttemptPurchasePack(this));
            }

            MenuManager.EnableMenuInput();
        }
    }

    /// <summary>
    /// A flag newly turning true triggers the flash; any other update only redraws the face. If a
    /// flash is already running, the new flags are still stored and are picked up when it redraws.
    /// </summary>
    public void Resync()
    {
        if(this.levelSequence != null)
        {
            if((!this.hasCompleted && this.levelSequence.HasCompletedSequence()) || !this.hasPurchased && this.levelSequence.HasPurchasedPack())
            {
                this.hasCompleted = this.levelSequence.HasCompletedSequence();
                this.hasPurchased = this.levelSequence.HasPurchasedPack();

                if(!isFlashingButton)
                {
                    StartCoroutine(UpdateButtonAnimated());
                }
            }
            else
            {
                this.UpdateButtonFace(this.hasPurchased);
            }
        }
    }
    
    /// <summary>
    /// Lerp clamps its factor, so the frame where time reaches duration leaves the overlay at
    /// toCol.
    /// </summary>
    IEnumerator FadeColor(Color fromCol, Color toCol, float duration)
    {
        float time = 0.0f;
        while(time < duration)
        {
            time += Time.deltaTime;
            this.whiteFlashOverLay.color = Color.Lerp(fromCol, toCol, time  / duration);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// The tick, face and badge are redrawn while the overlay is fully white, so the change is
    /// hidden before it fades out.
    /// </summary>
    IEnumerator UpdateButtonAnimated()
    {
        isFlashingButton = true;
        yield return StartCoroutine(FadeColor(Color.white.WithAlpha(0), Color.white, 0.5f));

        UpdateTick(this.hasCompleted);
        UpdateButtonFace(this.hasPurchased);
        this.UpdateColorBadge();
        yield return StartCoroutine(FadeColor(Color.white, Color.white.WithAlpha(0), 0.5f));

        isFlashingButton = false;
    }

    /// <summary>
    /// Resync listens to static events; OnDestroy removes these handlers so a destroyed button is
    /// not called again.
    /// </summary>
    protected void Awake()
    {
        StoreKit.storeKitUpdated += Resync;
		iCloudSync.iCloudUpdated += Resync;
    }
    
    protected void OnDestroy()
    {
        StoreKit.storeKitUpdated -= Resync;
		iCloudSync.iCloudUpdated -= Resync;
        
        if(this.levelSequence != null)
        {
            // Cancels any purchase this button's sequence still has pending.
            this.levelSequence.CancelPurchase();
        }
    }
    
    /// <summary>
    /// Needs SetUpColorBadge first, since both colours come from sequenceColorRef.
    /// </summary>
    public void UpdateColorBadge()
    {
        var labelColor = sequenceColorRef.GetFontColorForSequence(levelSequence);
        var bgColor = GetSpriteColor();

        this.UpdatePurchaseDisplay(bgColor, labelColor);
    }
	
	public Color GetSpriteColor()
	{
        return sequenceColorRef.GetBadgeColorForSequence(levelSequence);
	}
}
