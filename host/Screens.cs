// The menu screen prefabs that MenuManager shows (title, level packs, level select, help) and the shared title banner,
// with the scripts the game puts on them.
using UnityEngine;

static class Screens
{
	/// <summary>A prefab that ResourceReference loads by name (Resources.Load), and the reference to it.</summary>
	public static ResourceReference Reference(GameObject holder, string name, Component prefab)
	{
		// Registering under the name lets Resources.Load(name) return the prefab; the reference
		// child carries only that name.
		Resources.Register(name, prefab.gameObject);
		return Make.Child<ResourceReference>(holder, name + " Reference", r => r.resourceName = name);
	}

	static GameObject NewScreen(string name, string titleKey, bool banner)
	{
		GameObject screen = Make.Prefab(name);
		// Every screen puts the banner at the same point, 400 above its centre, whether or not it
		// asks for one.
		Make.Add<MenuObject>(screen, m => { m.titleKey = titleKey; m.requiresBanner = banner; m.bannerPosition = new Vector3(0, 400, 0); });
		return screen;
	}

	static GameObject Back(GameObject screen)
	{
		GameObject back = Make.Button(screen, "Back", null, -250, 420, typeof(MenuManagerGoBack), typeof(MenuSoundsButton));
		// At the top left corner of any screen, as the menu camera sees it.
		Make.Add<ScreenAnchor>(back, a => { a.anchor = ScreenAnchor.AnchorPoint.TopLeft; a.offset = new Vector2(70, -60); });
		return back;
	}

	public static MuteButton MuteButton(GameObject parent, float x, float y)
	{
		GameObject button = Make.Button(parent, "Mute", null, x, y, typeof(MenuSoundsButton));
		GameObject muted = Make.Sprite(button, "Muted", "sound off").gameObject, unmuted = Make.Sprite(button, "Unmuted", "sound on").gameObject;
		MuteButton mute = Make.Add<MuteButton>(button, m => { m.muted = muted; m.unmuted = unmuted; });
		// Feedback.Mute runs after both sprites are wired into the button.
		Feedback.Mute(mute);
		return mute;
	}

	public static MenuObject Title(MenuLevelSequences sequences)
	{
		// The title screen has no title text and no banner.
		GameObject screen = NewScreen("TitleScreen", "", false);
		Make.Add<TitleScreenGameBuilder>(screen, t => t.titleLevelSequence = Assets.Pack(Assets.Title));
		Make.Add<TerminateWithBackButton>(screen, t => t.showConfirmDialog = true);
		Make.Label(screen, "Title", Strings.TitleStartCharacters, 0, 380);
		// Play leads to the level packs, not straight to a level.
		Make.Button(screen, "Play", null, 0, -200, typeof(LoadScreenButton), typeof(MenuSoundsButton)).GetComponent<LoadScreenButton>().screenToLoad = MenuManager.Screens.LevelPacks;
		Make.Button(screen, "Resume", null, 0, -280, typeof(ResumeButton), typeof(MenuSoundsButton)).GetComponent<ResumeButton>().menuLevelSequences = sequences;
		Make.Button(screen, "Help", null, -200, -420, typeof(LoadScreenButton), typeof(MenuSoundsButton)).GetComponent<LoadScreenButton>().screenToLoad = MenuManager.Screens.Help;
		Make.Button(screen, "More Games", null, 0, -420, typeof(OpenMoreGamesLinkButton), typeof(MenuSoundsButton));
		Make.Button(screen, "Facebook", null, 100, -420, typeof(OpenFacebookLinkButton), typeof(MenuSoundsButton));
		// Mute ends the bottom row at y -420: Help at -200, More Games at 0, Facebook at 100, Mute
		// at 200.
		MuteButton(screen, 200, -420);
		Feedback.Title(screen);
		return screen.GetComponent<MenuObject>();
	}

	public static TitleBanner Banner(LevelSequenceColors colors)
	{
		GameObject banner = Make.Prefab("TitleBanner");
		UILabel title = Make.Label(banner, "Banner Title", ""), number = Make.Label(banner, "Banner Number", "", -200, 0);
		UISprite badge = Make.Sprite(banner, "Badge", "badge", -200, 0);
		return Make.Add<TitleBanner>(banner, b => { b.titleLabel = title; b.numberLabel = number; b.badge = badge; b.sequenceColors = colors; });
	}

	/// <summary>The level packs: a button per pack in a draggable table, the back and restore purchases buttons.</summary>
	public static LevelPacksScreen LevelPacks(LevelSequenceColors colors)
	{
		GameObject screen = NewScreen("LevelPacksScreen", "{Level Packs Title}", true);
		Back(screen);
		Make.Button(screen, "Restore Purchases", Strings.RestorePurchases, 0, -420, typeof(RestorePurchases), typeof(MenuSoundsButton));
		// The pack table hangs 300 above the screen's centre, inside a panel that drags.
		GameObject panel = Make.Child(screen, "Packs Panel", 0, 300);
		Make.Add<UIDraggablePanel>(panel);
		Transform table = Make.Child(panel, "Table").transform;

		GameObject icons = Make.Prefab("LevelPackIcons");
		MeshFilter completed = Make.Child<MeshFilter>(icons, "Completed"), incomplete = Make.Child<MeshFilter>(icons, "Incomplete");
		LevelPackIconsMesh iconsMesh = Make.Add<LevelPackIconsMesh>(icons, m => { m.completedIcons = completed; m.incompleteIcons = incomplete; });

		GameObject button = Make.Prefab("PackButton");
		// Each pack button takes touches over 500 by 170.
		Make.Add<BoxCollider>(button, c => c.size = new Vector3(500, 170, 1));
		Make.Add<UIButton>(button);
		Make.Add<UIDragPanelContents>(button);
		Make.Add<MenuSoundsButton>(button);
		// Each pack button carries its own UIPanel, which is handed to the button script as
		// mainPanel.
		UIPanel mainPanel = Make.Add<UIPanel>(button);
		UISprite sprite = Make.Sprite(button, "Backing", "backing"), flash = Make.Sprite(button, "Flash", "white"), border = Make.Sprite(button, "Difficulty Border", "border");
		UILabel label = Make.Label(button, "Name", ""), price = Make.Label(button, "Price", ""), difficulty = Make.Label(button, "Difficulty", "Hard"), description = Make.Label(button, "Description", "");
		MenuButtonLevelPack packButton = Make.Add<MenuButtonLevelPack>(button, b => {
			b.mainPanel = mainPanel; b.label = label; b.price = price; b.difficulty = difficulty; b.description = description;
			b.sprite = sprite; b.whiteFlashOverLay = flash; b.difficultyBorder = border;
			b.atlasWithIncompleteSprite = Make.Add<UIAtlas>(Make.Prefab("PackAtlas"));
			b.levelPackIconsMeshPrefab = iconsMesh;
		});

		Make.Add<LevelPacksScreen>(screen, s => {
			s.buttonPrefab = packButton;
			s.table = table;
			s.sequenceColors = colors;
			s.unpurchasedOverlayPrefab = Make.Add<UISprite>(Make.Prefab("Unpurchased Overlay"));
			s.purchasedOverlayPrefab = Make.Add<UISprite>(Make.Prefab("Purchased Overlay"));
			s.completionTickPrefab = Make.Add<UISprite>(Make.Prefab("Completion Tick"));
		});
		// The bundle system gets a single button prefab, made by Store.
		Make.Add<BundleDisplaySystem>(screen, b => b.bundleDisplayButtonPrefabs = new[] { Store.BundleButton() });
		NewsFeed(screen);
		return screen.GetComponent<LevelPacksScreen>();
	}

	/// <summary>The server values and the news feed they show over the level packs, under a camera of its own that takes touches.</summary>
	static void NewsFeed(GameObject screen)
	{
		GameObject feedCamera = Make.Child(screen, "News Feed Camera");
		// Orthographic size 1 makes the view two units high, so the 4 by 4 blocker below covers
		// all of it.
		Make.Add<Camera>(feedCamera, c => c.orthographicSize = 1);
		Make.Add<UICamera>(feedCamera);
		// At z 1, one unit along the camera's forward axis, the feed lies in front of the camera.
		GameObject feed = Make.Child(feedCamera, "News Feed", 0, 0, 1);
		MeshRenderer news = Make.Child<MeshRenderer>(feed, "News Image");
		Make.Add<BoxCollider>(news.gameObject);
		Make.Add<NewsFeedOpenLink>(news.gameObject, l => l.meshRenderer = news);
		MeshRenderer close = Make.Child<MeshRenderer>(feed, "News Close");
		// The close button's hit box is 0.2 by 0.2 units, a tenth of the view's height.
		Make.Add<BoxCollider>(close.gameObject, c => c.size = new Vector3(0.2f, 0.2f, 1));
		Make.Add<NewsFeedCloseButton>(close.gameObject, b => b.meshRenderer = close);
		// Drawing is off from the start, yet its collider still catches touches.
		MeshRenderer background = Make.Child<MeshRenderer>(feed, "News Background", r => r.enabled = false);
		BoxCollider blocker = Make.Add<BoxCollider>(background.gameObject, c => c.size = new Vector3(4, 4, 1));
		// The image and close button start inactive, after their colliders and scripts are added.
		news.gameObject.SetActive(false);
		close.gameObject.SetActive(false);
		NewsFeedDisplay display = Make.Add<NewsFeedDisplay>(feed, d => {
			d.newsRenderer = news;
			d.closeButtonRenderer = close;
			d.backgroundRenderer = background;
			d.backgroundInputBlocker = blocker;
		});
		// ServerValues sits on the screen root, not on the feed, and reaches the feed through the
		// display.
		Make.Add<ServerValues>(screen, s => s.newsFeedDisplay = display);
	}

	/// <summary>The levels of a pack: a button per level in a draggable grid, and the back button.</summary>
	public static LevelSelectScreen LevelSelect(LevelSequenceColors colors)
	{
		GameObject screen = NewScreen("LevelSelectScreen", "", true);
		Back(screen);
		GameObject grid = Make.Child(screen, "Levels Grid", 0, 300);
		// The grid's window, in its own space: three rows of buttons at a time.
		UIPanel panel = Make.Add<UIPanel>(grid, p => p.clipRange = new Rect(-200, -540, 800, 640));
		UIDraggablePanel drag = Make.Add<UIDraggablePanel>(grid);
		Make.Add<MakeGridCompatible>(grid, m => { m.parentPanel = panel; m.dragPanel = drag; m.grid = grid.GetComponent<UIGrid>(); });

		GameObject button = Make.Prefab("LevelButton");
		// Each level button takes touches over 120 by 170.
		Make.Add<BoxCollider>(button, c => c.size = new Vector3(120, 170, 1));
		Make.Add<UIButton>(button);
		Make.Add<UIDragPanelContents>(button);
		Make.Add<MenuSoundsButton>(button);
		UILabel number = Make.Label(button, "Number", "");
		UISprite background = Make.Sprite(button, "Background", ""), completed = Make.Sprite(button, "Completed", "tick");
		// The sash is centred 60 above the button's middle, within its 170-unit height.
		CenterChildrenAroundPoint sashContent = Make.Child<CenterChildrenAroundPoint>(button, "Sash Content", c => c.centerPoint = new Vector2(0, 60));
		UISprite sash = Make.Sprite(sashContent.gameObject, "Sash", "new");
		UISprite outline = Make.Sprite(button, "Outline", "outline"), difficulty = Make.Sprite(button, "Difficulty", "");
		UITexture icon = Make.Child<UITexture>(button, "Icon");
		LevelSelectButton levelButton = Make.Add<LevelSelectButton>(button, b => {
			b.background = background; b.icon = icon; b.completedIndicator = completed; b.sash = sash; b.sashContent = sashContent;
			b.label = number; b.outline = outline; b.difficulty = difficulty; b.sequenceColors = colors;
		});
		// The outline is turned off after the button script holds it, so level buttons start
		// without an outline.
		outline.enabled = false;

		Make.Add<LevelSelectScreen>(screen, s => {
			s.buttonPrefab = levelButton;
			s.buttonPanel = panel;
			s.completionTickPrefab = Make.Add<UISprite>(Make.Prefab("Level Tick"));
			s.railsPrefab = Make.Prefab("Rails");
		});
		return screen.GetComponent<LevelSelectScreen>();
	}

	public static MenuObject Help()
	{
		GameObject screen = NewScreen("HelpScreen", "{Instructions Title}", true);
		Back(screen);
		// The three help labels go to Feedback.Help in this order: brief idea, objective title,
		// objective body.
		Feedback.Help(screen, Make.Label(screen, "Brief Idea", Strings.InstructionsBriefIdea, 0, 250),
			Make.Label(screen, "Objective Title", Strings.InstructionsObjectiveTitle, 0, 100), Make.Label(screen, "Objective Body", Strings.InstructionsObjectiveBody, 0, 0));
		return screen.GetComponent<MenuObject>();
	}
}
