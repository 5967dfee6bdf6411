/*
 * Runs the menu flow and the hand-offs to and from gameplay through a single scene instance.
 * Static calls find that instance lazily and initialise it on first use. Each screen change runs
 * as a coroutine with the same steps: set transitioning, disable input, fade an OnGUI overlay in,
 * destroy the current screen object, instantiate the new prefab under this transform, and record
 * the screen through SetCurrentScreen, which raises screenChanged and updates the background. It
 * then fades back and re-enables input. Static input queries combine the transitioning flag, the
 * current screen and outside busy states, so other components can gate their clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Game is also set by DestroyCurrentScreen before the level is built, so Game means no menu
	/// screen object exists.
	/// </summary>
	public enum Screens
	{
		Title,
		LevelPacks,
		LevelSelect,
		Help,
		Game,
	}
	
	/// <summary>
	/// Assigned only by the Instance getter, so it stays null until a static call goes through
	/// Instance. HasInitialised, CurrentScreen and the input queries read this field directly, so
	/// they never trigger the lookup.
	/// </summary>
	private static MenuManager instance;
	
	/// <summary>
	/// Used directly by GetPrefab and Awake. The other screens come from the ResourceReference
	/// fields below, each read through Item as a GameObject.
	/// </summary>
	public MenuObject titleScreenPrefab;
	/// <summary>
	/// Instantiated lazily by UpdateBanner the first time a screen with RequiresBanner is shown.
	/// </summary>
	public ResourceReference titleBannerResource;
	public ResourceReference levelPacksResource;
	public ResourceReference levelSelectResource;
	public ResourceReference helpScreenResource;
	
	public UICamera menuCamera;
	public MenuTransition menuLoadingTransition;

	public UISprite backgroundSprite;
	public UIAtlas defaultAtlas;
	
	public string defaultBackgroundName;
	
	/// <summary>
	/// The live screen instance parented under this transform. LoadScreen replaces it and
	/// DestroyCurrentScreen removes it when the game starts.
	/// </summary>
	private MenuObject currentScreen;
	private GameBuilder gameBuilder;
	/// <summary>
	/// Prefab of the live screen. It is null while on the title or in game, so neither of those is
	/// pushed onto screenStack.
	/// </summary>
	private MenuObject currPrefab;
	private TitleBanner banner;
	
	/// <summary>
	/// Defaults to Title, the first enum value, which matches the title screen that Awake
	/// instantiates.
	/// </summary>
	private Screens currScreen;
	/// <summary>
	/// Prefabs of the screens left by forward navigation. LoadScreen pushes, quick play pushes the
	/// level packs prefab, and loading the title clears it.
	/// </summary>
	private Stack<MenuObject> screenStack = new Stack<MenuObject>();
	
	/// <summary>
	/// Checked at the start of each load coroutine, so a second transition requested mid-fade logs
	/// an error and exits. It also blocks every input query.
	/// </summary>
	private bool transitioning;
	/// <summary>
	/// Set while LoadGameCoroutine shows the activity indicator, so the indicator is hidden once,
	/// either after loading or on pause.
	/// </summary>
	private bool showingSpinner;
	
	
	/// <summary>
	/// Seconds taken by the FadeToBlack ramp and the FadeFromBlack ramp respectively.
	/// </summary>
	public float fadeInDuration = 0.6f;
	public float fadeOutDuration = 0.4f;
	
	public Texture2D fadeTexture; // set this to a black image in inspector
	/// <summary>
	/// Current overlay tint, written every frame by the fade coroutines and read by OnGUI.
	/// </summary>
	Color color;
	
	bool showBlackOverlay = false; // change this to show and hide the overlay
	
	/// <summary>
	/// Dispatches to the matching coroutine starter. LevelSelect only logs an error here because it
	/// is reached through GotoLevelSelectScreen, which supplies the sequence and pack. Game matches
	/// no case and does nothing.
	/// </summary>
	public static void LoadMenu(Screens screen)
	{
		if (Instance == null) {
			Debug.LogError("Calling MenuManager.Instance too soon: LoadMenu " + screen);
			return;
		}
		
		switch (screen) {
			case Screens.Title:
				Instance.LoadTitleScreen();
				break;
			case Screens.LevelPacks:
				Instance.LoadLevelPacksScreen();
				break;
			case Screens.LevelSelect:
				Debug.LogError("Do not try to manage the state of the game in this way.");
				break;
			case Screens.Help:
				Instance.LoadHelpScreen();
				break;
		}
	}
	
	/// <summary>
	/// Returns from a level to the menus. A levelIndex of -1 shows the level packs screen; any
	/// other value shows level select scrolled to that index.
	/// </summary>
	public static void GotoMenu(LevelSequence seq, int index)
	{
		if (Instance == null) {
			Debug.LogError("Calling MenuManager.Instance too soon: GotoMenu ");
			return;
		}
		
		Instance.LoadMenu(seq, index);
	}
	
	/// <summary>
	/// Raised after the menu transition finishes, before the screen is set to Game and game input
	/// is re-enabled.
	/// </summary>
	public static event Action loadGameTransitionComplete;
	
	/// <summary>
	/// With isQuickPlay, the level packs prefab is pushed onto screenStack before the game
	/// coroutine starts.
	/// </summary>
	public static void GotoGame(LevelSequence seq, int levelIndex, bool isQuickPlay)
	{
		if (Instance == null) {
			Debug.LogError("Calling MenuManager.Instance too soon: GotoGame ");
			return;
		}
		
		Instance.LoadGame(seq, levelIndex, isQuickPlay);
	}
	
	/// <summary>
	/// Fires before the tutorial coroutine starts, while the menu is still showing.
	/// </summary>
	public static event Action goToTutorial;
	public static void GotoTutorial()
	{
		if (Instance == null) {
			Debug.LogError("Calling MenuManager.Instance too soon: GotoTutorial ");
			return;
		}
		
		if (goToTutorial != null) {
			goToTutorial();
		}
		
		Instance.LoadTutorial();
	}
	
	public static void GotoLevelSelectScreen(LevelSequence sequence, int packNumber)
	{
		if (Instance == null) {
			Debug.LogError("Calling MenuManager.Instance too soon: GotoLevelSelectScreen ");
			return;
		}
		
		Instance.TweenToLevelSelect(sequence, packNumber);
	}

	/// <summary>
	/// Uses the fixed parent mapping in PreviousScreen rather than popping screenStack.
	/// </summary>
	public static void GoBack()
	{
		if (Instance == null) {
			Debug.LogError("Calling MenuManager.Instance too soon: GoBack ");
			return;
		}
		
		Instance.PreviousScreen();
	}
	
	/// <summary>
	/// Returns Title before the instance exists, without forcing the lookup.
	/// </summary>
	public static Screens CurrentScreen { 
		get { return instance != null ? instance.GetCurrentScreen() : Screens.Title; }
	}
	private Screens GetCurrentScreen()
	{
		return currScreen;
	}
	
	/// <summary>
	/// Before the instance is found these queries return true, so input is allowed. Once it is
	/// found, each query also requires AnyTouchesEnabled.
	/// </summary>
	public static bool GameInputEnabled { 
		get { return instance != null ? instance.IsGameInputEnabled && AnyTouchesEnabled : true; }
	}
	
	public static bool TitleScreenInputEnabled { 
		get { return instance != null ? instance.IsTitleScreenInputEnabled && AnyTouchesEnabled : true; }
	}
	
	public static bool MenuInputEnabled { 
		get { return instance != null ? instance.IsMenuInputEnabled && AnyTouchesEnabled : true; } 
	}
	
	/// <summary>
	/// False while any of these holds: a StoreKit transaction is processing, the manager blocks
	/// touches (overlay shown, transitioning, or a focus change this frame), a level or menu
	/// transition is active, or a level is completing. Each check tolerates missing singletons.
	/// </summary>
	public static bool AnyTouchesEnabled
	{
		get
		{
			
			bool enabled = !(
					( StoreKit.GetInstance() != null && StoreKit.GetInstance().IsProcessingTransaction() ) || 
					( instance != null && instance.ShouldTouchesBeDisabled() ) || 
					( TransitionsManager.Instance != null && TransitionsManager.Instance.LevelTransitionActive ) ||
					( TransitionsManager.Instance != null && TransitionsManager.Instance.MenuTransitionActive ) ||
					( LevelProgressMonitor.IsLevelCompleting() ) );
			
			return enabled;
		}
	}
	
	/// <summary>
	/// Lazy lookup. Init and the session flag reset run once, on the first successful find. Awake
	/// has already instantiated the title screen by then, so Init can pick it up as a child.
	/// </summary>
	private static MenuManager Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(MenuManager)) as MenuManager;
				
				// We now have to manually trigger awake
				if (instance != null) {
					instance.Init();
					UserData.SaveHasSeenLevelInAppSession(false);
					
				}
			}			
			return instance;
		}
	} 
	
	public static bool HasInitialised {
		get { return instance != null; }
	}
	
	/// <summary>
	/// hasJustChangedFocus blocks touches from a focus or pause event until the next LateUpdate
	/// clears it.
	/// </summary>
	private bool ShouldTouchesBeDisabled()
	{ 
		bool disabled = showBlackOverlay || transitioning || hasJustChangedFocus; 
		return disabled;
	}
	
	/// <summary>
	/// Title counts as game input because the title screen hosts a TitleScreenGameBuilder, which is
	/// destructed when the title is left.
	/// </summary>
	bool IsGameInputEnabled {
		get {
			return !transitioning && (currScreen == Screens.Game || currScreen == Screens.Title);
		}
	}
	
	bool IsTitleScreenInputEnabled {
		get {
			return !transitioning && (currScreen == Screens.Title);
		}
	}
	
	bool IsMenuInputEnabled {
		get {
			return !transitioning && (currScreen == Screens.Help || currScreen == Screens.LevelPacks || currScreen == Screens.LevelSelect);
		}
	}
	
	/// <summary>
	/// Title comes from the direct prefab reference. The other menu screens load through
	/// ResourceReference.Item and take their MenuObject component. Game returns null.
	/// </summary>
	private MenuObject GetPrefab (Screens screen)
	{
		switch (screen) {
		case Screens.Title:
			return titleScreenPrefab;
		case Screens.LevelSelect:
			return (levelSelectResource.Item as GameObject).GetComponent<MenuObject>();
		case Screens.LevelPacks:
			return (levelPacksResource.Item as GameObject).GetComponent<MenuObject>();
		case Screens.Help:
			return (helpScreenResource.Item as GameObject).GetComponent<MenuObject>();
		default:
			return null;
		}
	}
	
	/// <summary>
	/// Creates the title screen immediately so a screen exists before Instance is first resolved.
	/// currPrefab stays null, so the title is never pushed onto the stack.
	/// </summary>
	private void Awake()
	{
		// The title shows the last pack visited once the preloader has loaded everything.
		Preloader.loadingCompleted += ForceUpdateTitleScreen;
		// Get the current screen
		currentScreen = Instantiate(titleScreenPrefab) as MenuObject;
		currentScreen.transform.parent = this.transform;
		currentScreen.transform.localScale = Vector3.one;
		currentScreen.transform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Runs from the Instance getter rather than Awake. Game input calls rely on gameBuilder being
	/// set here.
	/// </summary>
	private void Init()
	{
		gameBuilder = GameBuilder.Instance;
		currentScreen = GetComponentInChildren<MenuObject>();
		
		EnableMenuInput();
		
		StoreKit.storeKitStartedActivity += ShowStoreKitLoading;
		StoreKit.storeKitFinishedActivity += HideStoreKitLoading;
	}
	
	bool hasJustChangedFocus = false;
	protected void OnApplicationFocus(bool focus)
	{
		hasJustChangedFocus = true;
	}
	
	/// <summary>
	/// Pausing hides a loading spinner that LoadGameCoroutine showed, and clears the flag so it is
	/// not hidden twice.
	/// </summary>
	protected void OnApplicationPause(bool paused)
	{
		hasJustChangedFocus = true;
		
		if (paused && showingSpinner) {
			ActivityIndicator.Hide();
			showingSpinner = false;
		}
	}
	
	/// <summary>
	/// Runs after every Update of the frame, so touches stay blocked for the frame in which a focus
	/// or pause event arrived.
	/// </summary>
	protected void LateUpdate()
	{
		hasJustChangedFocus = false;
	}

	void ShowStoreKitLoading()
	{
		ActivityIndicator.Show(true, 0.5f, 0.5f);
		
	}
	
	void HideStoreKitLoading()
	{
		ActivityIndicator.Hide();
	}
	
	/// <summary>
	/// Camera rect values are normalised from 0 to 1, so multiplying them by the screen size gives
	/// pixels. For example, a rect of x 0 and width 0.5 on a screen 1024 wide covers pixels 0 to
	/// 512.
	/// </summary>
	void OnGUI(){
	
		if(showBlackOverlay){
			// set the GUI color to the color of the overlay
			GUI.color = color;
	
			// draw the texture as big as the screen
			GUI.DrawTexture(new Rect(ScreenUtil.Size.x * menuCamera.camera.rect.x, ScreenUtil.Size.y * menuCamera.camera.rect.y,
					ScreenUtil.Size.x * menuCamera.camera.rect.width, ScreenUtil.Size.y * menuCamera.camera.rect.height ), fadeTexture);
		}
	}
	
	/// <summary>
	/// The title tears down its game builder first. Clearing currPrefab means the next LoadScreen
	/// pushes nothing for the destroyed screen.
	/// </summary>
	private void DestroyCurrentScreen()
	{
		if (currScreen == Screens.Title) {
			currentScreen.GetComponent<TitleScreenGameBuilder>().Destruct();
		}
		
		SetCurrentScreen(Screens.Game);
		Destroy(currentScreen.gameObject);
		currPrefab = null;
	}
	
	private void LoadMenu(LevelSequence seq, int levelIndex)
	{	
		StartCoroutine(LoadMenuCoroutine(seq, levelIndex));
	}

	private void LoadGame(LevelSequence seq, int levelIndex, bool isQuickPlay)
	{
		if (isQuickPlay) { 
			MenuObject prefab = GetPrefab(Screens.LevelPacks);
			screenStack.Push(prefab);
		}
		
		StartCoroutine(LoadGameCoroutine(seq, levelIndex)); 
	}
	
	private void LoadTutorial ()
	{
		StartCoroutine(LoadTutorialCoroutine()); 
	}
	private void LoadTitleScreen()
	{
		StartCoroutine(LoadTitleScreenCoroutine()); 
	}
	
	private void LoadLevelPacksScreen()
	{
		StartCoroutine(LoadLevelPacksScreenCoroutine()); 
	}
	
	private void LoadHelpScreen()
	{
		StartCoroutine(LoadHelpScreenCoroutine()); 
	}
	
	/// <summary>
	/// Rejects the request up front while transitioning; the coroutine repeats the check when it
	/// starts.
	/// </summary>
	private void TweenToLevelSelect (LevelSequence seq, int packNumber)
	{
		if (transitioning == true) { 
			Debug.LogError ("Already transitioning"); 
			return; 
		}
		
		StartCoroutine (TweenToLevelSelectCoroutine (seq, packNumber)); 
	}
	
	private IEnumerator TweenToLevelSelectCoroutine (LevelSequence seq, int packNumber)
	{
		if (transitioning == true) { 
			Debug.LogError ("Already transitioning"); 
			yield break; 
		}
		
		transitioning = true;
		DisableMenuInput();
		
		yield return StartCoroutine (FadeToBlack (1.0f));
		// The last entered level id is passed as the level to highlight in the selected pack.
		LoadLevelSelectScreen (seq, UserData.GetLastLevelIdEntered (), false, packNumber);
		yield return StartCoroutine (FadeFromBlack (1.0f));
		
		transitioning = false;
		
		EnableMenuInput();
	}
	
	/// <summary>
	/// LoadScreen runs first so that currentScreen is the new level select instance when Load is
	/// called on it. SetCurrentScreen then raises screenChanged with the pack already loaded.
	/// </summary>
	private void LoadLevelSelectScreen (LevelSequence selectedSequence, int lastPlayedLevelId, bool goBack, int packNumber)
	{
		LoadScreen(GetPrefab(Screens.LevelSelect), goBack);
		currentScreen.GetComponent<LevelSelectScreen>().Load(selectedSequence, lastPlayedLevelId, packNumber);
		
		SetCurrentScreen(Screens.LevelSelect);
		
		ObjectCache.Instance.SetCurrentLevelSequence(selectedSequence);
		ScreenViewMetricEvent.PostOpenedLevelPackScreen(packNumber);
	}
	
	/// <summary>
	/// Trace: going from Title to LevelPacks pushes nothing because currPrefab is null, then sets
	/// currPrefab to packs. LevelPacks to LevelSelect pushes packs. Any load of the title pushes
	/// and then clears the whole stack. UpdateBanner runs last, against the new screen.
	/// </summary>
	private void LoadScreen(MenuObject prefab, bool goBack=false)
	{
		if (currScreen == Screens.Title) {
			currentScreen.GetComponent<TitleScreenGameBuilder>().Destruct();
		}

		// If we aren't going back a screen then remember the current one
		if (!goBack && currPrefab != null) {
			screenStack.Push(currPrefab);
		} 

		if (prefab == titleScreenPrefab) {
			screenStack.Clear();
			currPrefab = null;
		} else {
			currPrefab = prefab;
		}
		
		if (currentScreen != null) { Destroy(currentScreen.gameObject); }
		
		currentScreen = Instantiate(prefab) as MenuObject;
		currentScreen.transform.parent = this.transform;
		currentScreen.transform.localScale = Vector3.one;
		currentScreen.transform.localPosition = Vector3.zero;
		
		UpdateBanner();
	}

	/// <summary>
	/// Fixed parent mapping: Help and LevelPacks go to the title, LevelSelect goes to the level
	/// packs. Other screens only log an error.
	/// </summary>
	private void PreviousScreen()
	{
		switch(CurrentScreen) {
		case Screens.Help:
			MenuManager.Instance.LoadTitleScreen();
			break;
		case Screens.LevelPacks:
			MenuManager.Instance.LoadTitleScreen();
			break;
		case Screens.LevelSelect:
			MenuManager.Instance.LoadLevelPacksScreen();
			break;
		default:
			Debug.LogError("You don't call that on this screen");
			break;
		}
	}
	
	/// <summary>
	/// One banner is shared by every screen that needs it. Unity's null check treats a destroyed
	/// banner as null afterwards, so a later screen that needs it creates a new one.
	/// </summary>
	private void UpdateBanner()
	{
		if (currentScreen.RequiresBanner) {
			if (banner == null) {
				banner = (Instantiate(titleBannerResource.Item) as GameObject).GetComponent<TitleBanner>();
				banner.transform.parent = this.transform;
				banner.transform.localScale = Vector3.one;
			}
			currentScreen.TakeBanner(banner);
		} else {
			if (banner != null) { Destroy(banner.gameObject); }
		}
	}
	
	/// <summary>
	/// Subscribed to Preloader.loadingCompleted in Awake. With no last pack visited it does
	/// nothing, and the title keeps its current background.
	/// </summary>
	public static void ForceUpdateTitleScreen()
	{
		LevelSequence lastSeq = GetLastPackVisitedLevelSequence();
		if (lastSeq != null) {
			Instance.CreateNewBackgroundAtlasObject(lastSeq);
			Instance.UpdateBackground(Screens.Title);
		}
	}
	
	private static LevelSequence GetLastPackVisitedLevelSequence()
	{
		return ObjectCache.Instance.menuLevelSequences.GetLastPackVisitedLevelSequence();
	}
	
	/// <summary>
	/// The instantiated pack atlas is used only if its name contains the sequence's atlas resource
	/// name; otherwise the default atlas is set. Either way the sprite name comes from the
	/// sequence, so a pack sprite is looked up in the default atlas when there is no match.
	/// </summary>
	private void UpdateTitleScreen()
	{
		LevelSequence lastSeq = GetLastPackVisitedLevelSequence();
		if (lastSeq == null) {
			backgroundSprite.atlas = defaultAtlas;
			backgroundSprite.spriteName = defaultBackgroundName;
		} else {
			UIAtlas prefabAtlas = (backgroundAtlasObject == null) ? null : backgroundAtlasObject.GetComponent<UIAtlas>();
			if (prefabAtlas != null && lastSeq.atlasReference != null && prefabAtlas.name.Contains(lastSeq.atlasReference.resourceName)) {
				
				var changed = (backgroundSprite.atlas != prefabAtlas);
				
				if (changed) {
					backgroundSprite.atlas = backgroundAtlasObject.GetComponent<UIAtlas>();
					backgroundSprite.Update();
				}
			} else {
				backgroundSprite.atlas = defaultAtlas;
			}
			backgroundSprite.spriteName = lastSeq.backgroundName;
		}
	}
	
	/// <summary>
	/// Trace: Help leaves the background unchanged, and Title defers to UpdateTitleScreen.
	/// LevelPacks, Game, or level select for the welcome pack use the default background. Level
	/// select for a pack with an atlas uses that pack's atlas. Title with no ObjectCache instance
	/// falls through to the default branch.
	/// </summary>
	private void UpdateBackground(Screens screens)
	{
		if (ObjectCache.Instance != null && (screens == Screens.Title) || screens == Screens.Help) {
			if (screens == Screens.Help) {
				return;
			}
			UpdateTitleScreen();
		} else if (screens != Screens.LevelSelect || LevelSequenceController.controller.CurrentLevelSequence.IsWelcomePackA()) {
			backgroundSprite.atlas = defaultAtlas;
			backgroundSprite.spriteName = defaultBackgroundName;
		} else if (LevelSequenceController.controller.CurrentLevelSequence.atlasReference != null) {
			CreateNewBackgroundAtlasObject(LevelSequenceController.controller.CurrentLevelSequence);

			if (backgroundAtlasObject != null) {
				backgroundSprite.atlas = backgroundAtlasObject.GetComponent<UIAtlas>();
			}
			backgroundSprite.spriteName = LevelSequenceController.controller.CurrentLevelSequence.backgroundName;
		} else {
			backgroundSprite.atlas = defaultAtlas;
			backgroundSprite.spriteName = LevelSequenceController.controller.CurrentLevelSequence.backgroundName;
		}
		
		// Recording the pack here is what makes it the last pack visited, which the title
		// background reads later.
		if (screens == Screens.LevelSelect) {
			UserData.SetLastPackVisitedShortNameId(LevelSequenceController.controller.CurrentLevelSequence.ShortNameIdentifier);
		}
	}
	/// <summary>
	/// Instance of the current pack's atlas prefab. It is kept across calls and replaced by
	/// CreateNewBackgroundAtlasObject when the pack changes.
	/// </summary>
	GameObject backgroundAtlasObject;
	
	/// <summary>
	/// Keeps the existing atlas object when its name contains the sequence's atlas reference name;
	/// otherwise destroys it and instantiates the sequence's atlas. A sequence without an atlas
	/// reference leaves the field null.
	/// </summary>
	private void CreateNewBackgroundAtlasObject (LevelSequence seq)
	{
		if (backgroundAtlasObject != null && (seq.atlasReference == null || !backgroundAtlasObject.name.Contains(seq.atlasReference.name))) {
			Destroy (backgroundAtlasObject);
			backgroundAtlasObject = null;
		}
		
		if (backgroundAtlasObject == null && seq.atlasReference != null) {
			backgroundAtlasObject = Instantiate(seq.atlasReference.Item) as GameObject;
		}
	}

	/// <summary>
	/// Toggles touch on the menu camera and on every UIDraggablePanel found in the scene, not only
	/// those in the current screen.
	/// </summary>
	private void DoEnableMenuInput()
	{
		menuCamera.useTouch = true;
		
		UIDraggablePanel[] panels = FindObjectsOfType(typeof(UIDraggablePanel)) as UIDraggablePanel[];
		foreach(UIDraggablePanel panel in panels) {
			panel.enabled = true;
		}
	}
	
	private void DoDisableMenuInput()
	{
		menuCamera.useTouch = false;

		UIDraggablePanel[] panels = FindObjectsOfType(typeof(UIDraggablePanel)) as UIDraggablePanel[];
		foreach(UIDraggablePanel panel in panels) {
			panel.enabled = false;
		}
	}
	
	/// <summary>
	/// Depends on gameBuilder, which Init assigns.
	/// </summary>
	private void DoEnableGameInput()
	{
		gameBuilder.UICam.GetComponent<UICamera>().useTouch = true;
	}
	
	private void DoDisableGameInput()
	{
		gameBuilder.UICam.GetComponent<UICamera>().useTouch = false;
	}
	
	/// <summary>
	/// Destruct followed by Build gives a fresh board. Level 0 of the first entry in
	/// menuLevelSequences is loaded as the tutorial.
	/// </summary>
	private IEnumerator LoadTutorialCoroutine()
	{	
		transitioning = true;
		
		DisableGameInput();
		DisableMenuInput();
		
		yield return StartCoroutine(FadeToBlack(1));
		
		gameBuilder.Destruct();
		gameBuilder.Build();
		
		LevelSequence tutorialSequence = ObjectCache.Instance.menuLevelSequences.levelSequences[0];
		LevelSequenceController.LoadLevelInSequence(tutorialSequence, 0);

		yield return StartCoroutine(FadeFromBlack(1));
		
		EnableGameInput();
		
		transitioning = false;
	}
	
	/// <summary>
	/// The load timer starts after BeginLoadLevel, so loadTime covers only the cache work, the
	/// destroy, the build and the level load. If the cache cannot fit the level, a spinner and the
	/// loading view are shown first. Otherwise, any minimum wait beyond LoadTimeBuffer is spent on
	/// incremental loading: for example, a minWaitTime of 2 with a buffer of 0.5 loads for 1.5
	/// seconds.
	/// </summary>
	private IEnumerator LoadGameCoroutine(LevelSequence seq, int levelIndex)
	{
		if (transitioning) {
			Debug.LogError("Starting transition when we are already transitioning!");
			yield break;	
		}
		
		transitioning = true;
		DisableGameInput();
		DisableMenuInput();
		
		MenuTransition menuTrans = TransitionsManager.Instance.CreateMenuTransition();
		yield return StartCoroutine(menuTrans.BeginLoadLevel(seq, levelIndex));
		
		float startedLoadingTime = Time.realtimeSinceStartup;
		menuCamera.gameObject.SetActive(false);
		
		// The menu camera is turned off before the menu screen is destroyed, and the title's game
		// builder is torn down along the way.
		DestroyCurrentScreen();

		BoardData data = seq.boardData[levelIndex].data;
		if (!ObjectCache.Instance.CanAccomodateLevel(data)) {
			showingSpinner = true;
			ActivityIndicator.Show(false, 0.5f, 1f / 3);
			yield return StartCoroutine(menuTrans.ShowLoading());
			ObjectCache.Instance.AccomodateLevel(data);
		} else if(menuTrans.minWaitTime > ObjectCache.LoadTimeBuffer) {
			ObjectCache.Instance.DoIncrementalLoadForSeconds(menuTrans.minWaitTime - ObjectCache.LoadTimeBuffer);
		}
		
		gameBuilder.Build();
		
		LevelSequenceController.LoadLevelInSequence(seq, levelIndex);
		
		float loadTime = Time.realtimeSinceStartup - startedLoadingTime;
		if (loadTime > 0) {
			yield return StartCoroutine(menuTrans.WaitWhileLoading(loadTime));
		}

		if (showingSpinner) {
			ActivityIndicator.Hide();
			showingSpinner = false;
		}
		
		yield return StartCoroutine(menuTrans.FinishLoadLevel());

		TransitionsManager.Instance.DestroyMenuTransition();
		menuTrans = null;

		if (loadGameTransitionComplete != null) {
			loadGameTransitionComplete();
		}
		
		// The screen becomes Game only after listeners of loadGameTransitionComplete have run.
		SetCurrentScreen(Screens.Game);
		
		transitioning = false;
		EnableGameInput();
		
		// The HackUtils flag actions run after game input is back on.
		if (HackUtils.IsLevelPhotoShootEnabled) {
			TransitionsManager.Instance.CaptureScreen();
		} else if(HackUtils.IsForceCompleteLevelHackEnabled) {
			TransitionsManager.Instance.ForceCompleteLevelHack();
		}
	}
	
	/// <summary>
	/// With a level index, level select is built and scrolled, a frame passes, and the fade then
	/// covers it while the game board is destructed. With -1, the stack is emptied and the level
	/// packs screen is loaded under the fade.
	/// </summary>
	private IEnumerator LoadMenuCoroutine(LevelSequence seq, int levelIndex)
	{
		if (transitioning) {
			Debug.LogError("Told to start transitioning when already transitioning");
			yield break;	
		}
		transitioning = true;

		DisableMenuInput();
		DisableGameInput();
		
		menuCamera.gameObject.SetActive(true);
		
		if (levelIndex != -1) {
			if (currScreen != Screens.LevelSelect) {
				currPrefab = GetPrefab (Screens.LevelPacks);
				// goBack is true here, so LoadScreen pushes no prefab for the game being left.
				LoadLevelSelectScreen (seq, LevelSequenceController.controller.CurrentLevelData.LevelId, true, seq.packNumber);
			}
			
			LevelSelectScreen screen = currentScreen.GetComponent<LevelSelectScreen>();
			screen.ScrollTo(levelIndex);
			yield return new WaitForEndOfFrame();
			
			yield return StartCoroutine(FadeToBlack(1));
			
			gameBuilder.Destruct();
			
			yield return StartCoroutine(FadeFromBlack(1));
			
		} else {
			yield return StartCoroutine(FadeToBlack(1));
			
			gameBuilder.Destruct();
			
			screenStack.Clear();
			currPrefab = null;
			LoadScreen(GetPrefab(Screens.LevelPacks), false);
			SetCurrentScreen(Screens.LevelPacks);
	
			yield return StartCoroutine(FadeFromBlack(1));
		}
		
		transitioning = false;
		EnableMenuInput();
	}
	
	/// <summary>
	/// Destructs the title's game builder here, then again inside LoadScreen when leaving the
	/// title.
	/// </summary>
	private IEnumerator LoadLevelPacksScreenCoroutine()
	{
		if (transitioning) {
			Debug.LogError("Starting transition when we are already transitioning!");
			yield break;	
		}
		
		DisableMenuInput();
		DisableGameInput();
		transitioning = true;
		
		menuCamera.gameObject.SetActive(true);
		yield return StartCoroutine(FadeToBlack(1));
		
		if (currScreen == Screens.Title) {
			currentScreen.GetComponent<TitleScreenGameBuilder>().Destruct();
		}
		
		LoadScreen(GetPrefab(Screens.LevelPacks), false);
		SetCurrentScreen(Screens.LevelPacks);

		yield return StartCoroutine(FadeFromBlack(1));		
		
		EnableMenuInput();
		transitioning = false;
	}
	
	/// <summary>
	/// Both input kinds are re-enabled because the title accepts game input as well as menu input.
	/// </summary>
	private IEnumerator LoadTitleScreenCoroutine()
	{
	
		if (transitioning) {
			Debug.LogError("Starting transition when we are already transitioning!");
			yield break;	
		}
		
		transitioning = true;
		
		DisableMenuInput();
		DisableGameInput();
		
		menuCamera.gameObject.SetActive(true);
		yield return StartCoroutine(FadeToBlack(1));
		
		LoadScreen(titleScreenPrefab, false);
		SetCurrentScreen(Screens.Title);
		
		yield return StartCoroutine(FadeFromBlack(1));

		transitioning = false;
		
		EnableMenuInput();
		EnableGameInput();
	}
	
	private IEnumerator LoadHelpScreenCoroutine()
	{

		if (transitioning) {
			Debug.LogError("Starting transition when we are already transitioning!");
			yield break;	
		}
		
		DisableMenuInput();
		DisableGameInput();
		transitioning = true;
		
		yield return StartCoroutine(FadeToBlack(1));
		
		LoadScreen(GetPrefab(Screens.Help), false);
		SetCurrentScreen(Screens.Help);

		yield return StartCoroutine(FadeFromBlack(1));		
		
		transitioning = false;
		EnableMenuInput();
	}
	
	/// <summary>
	/// currScreen is set before screenChanged fires, so listeners reading CurrentScreen see the new
	/// value. The background is updated after the listeners.
	/// </summary>
	private void SetCurrentScreen(Screens screens)
	{
		currScreen = screens;
		
		if (screenChanged != null) {
			screenChanged();
		}
		
		UpdateBackground(screens);
	}
	
	public static event Action screenChanged; 
	
	public static event Action menuInputDisabled; 
	
	/// <summary>
	/// Alpha ramps from 0 to toAlpha over fadeInDuration, with the step clamped to 1. For example,
	/// with a duration of 0.6 and frames of 0.1 seconds, alpha is 0.5 after three frames. The
	/// overlay stays shown until FadeFromBlack ends.
	/// </summary>
	private IEnumerator FadeToBlack(float toAlpha){
		showBlackOverlay = true;
		float t = 0f;
		
		Color fromColor = Color.white;
		fromColor.a = 0;
		
		Color toColor = Color.white;
		toColor.a = toAlpha;
		
		while (t < fadeInDuration) {
			t += Time.deltaTime;
			float step = Mathf.Clamp(t / fadeInDuration, 0f, 1f);
			color = Color.Lerp(fromColor, toColor, step);
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Holds full alpha for one extra frame before ramping down, so the swapped screen gets a frame
	/// behind the opaque overlay. Clearing showBlackOverlay at the end also stops it from blocking
	/// touches.
	/// </summary>
	private IEnumerator FadeFromBlack(float fromAlpha) {
		float t = 0f;
		
		Color fromColor = Color.white;
		fromColor.a = fromAlpha;
		
		Color toColor = Color.white;
		toColor.a = 0;
		
		
		yield return new WaitForEndOfFrame();
		while (t < fadeOutDuration) {
			t += Time.deltaTime;
			float step = Mathf.Clamp(t / fadeOutDuration, 0f, 1f);
			color = Color.Lerp(fromColor, toColor, step);
			yield return new WaitForEndOfFrame();
		}
		showBlackOverlay = false;
	}
	
	/// <summary>
	/// menuInputDisabled is raised before touch is turned off.
	/// </summary>
	public static void DisableMenuInput()
	{
		if (Instance == null) {
			Debug.LogError("Calling MenuManager.Instance too soon: DisableMenuInput ");
			return;
		}
		
		if (menuInputDisabled != null) {
			menuInputDisabled();
		}
		
		Instance.DoDisableMenuInput();
	}
	
	public static void EnableMenuInput()
	{
		if (Instance == null) {
			Debug.LogError("Calling MenuManager.Instance too soon: EnableMenuInput ");
			return;
		}
		Instance.DoEnableMenuInput();
	}
	
	public static void DisableGameInput()
	{
		if (Instance == null) {
			Debug.LogError("Calling MenuManager.Instance too soon: DisableGameInput ");
			return;
		}

		Instance.DoDisableGameInput();
	}
	
	/// <summary>
	/// Also force-dismisses the activity indicator once game input returns.
	/// </summary>
	public static void EnableGameInput()
	{
		if (Instance == null) {
			Debug.LogError("Calling MenuManager.Instance too soon: EnableGameInput ");
			return;
		}
		Instance.DoEnableGameInput();
		ActivityIndicator.ForceDismiss();
	}
}
