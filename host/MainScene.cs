// Scene 3, the main scene: the menus (MenuManager and its screens), the game builder with the game prefab and its cameras,
// the transitions and the hand hint.
using SmoothMoves;
using UnityEngine;

static partial class Scenes
{
	static void MainScene()
	{
		GameObject transitions = Make.Root("Transitions");
		Make.Add<TransitionsManager>(transitions, t => {
			GameObject menu = Make.Prefab("MenuTransition");
			UISprite overlay = Make.Sprite(menu, "Overlay", "black");
			UILabel label = Make.Label(menu, "Level Label", "");
			GameObject loading = Make.Sprite(menu, "Loading", "spinner").gameObject;
			t.menuTransitionPrefab = Make.Add<MenuTransition>(menu, m => { m.overlay = overlay; m.levelLabel = label; m.loadingDisplay = loading; });
			GameObject level = Make.Prefab("LevelTransition");
			UISprite levelOverlay = Make.Sprite(level, "Overlay", "black");
			t.levelTransitionPrefab = Make.Add<LevelTransition>(level, l => l.overlay = levelOverlay);
		});

		// One world unit is one pixel in both cameras.
		GameObject game = Make.Root("Game Builder");
		GameObject gameCamera = Make.Child(game, "Game Camera", 0, 0, -400);
		Make.Add<Camera>(gameCamera, c => c.orthographicSize = Screen.height / 2f);
		// Each pack's particles (blank placeholders) around the game camera.
		Make.Add<GameMainCamera>(gameCamera, c => {
			c.levelSequences = menuLevelSequences.levelSequences;
			c.particles = System.Array.ConvertAll(c.levelSequences, seq => Make.Add<ParticleSystem>(Make.Prefab(seq.name + " Particles")).gameObject);
		});
		// The level progress text is seen with the game but outlives each build of it (going to the tutorial it shows the
		// progress of the level built next: LevelProgressText.OnGoToTutorial).
		UILabel progress = Make.Label(gameCamera, "Level Progress", "", 0, 380);
		Make.Add<LevelProgressText>(progress.gameObject, p => { p.text = progress; p.menuLevelSequences = menuLevelSequences; });
		GameObject uiCamera = Make.Child(game, "Game UI Camera");
		Make.Add<UICamera>(uiCamera);
		Make.Add<GameBuilder>(game, b => { b.gamePrefab = GamePrefab(); b.uiCamera = Make.Add<Camera>(uiCamera, c => c.orthographicSize = Screen.height / 2f); });

		GameObject hint = Make.Root("HandyHint");
		hint.tag = "HandyHint";
		Transform hand = Make.Child<Sprite>(hint, "Hand").transform;
		Make.Add<HandyHint>(hint, h => h.hand = hand);

		GameObject menuRoot = Make.Root("Game Menu Root");
		GameObject menuCamera = Make.Child(menuRoot, "Menu Camera");
		menuCamera.tag = "MainCamera";
		Make.Add<Camera>(menuCamera, c => c.orthographicSize = Screen.height / 2f);
		UISprite background = Make.Sprite(menuRoot, "Background", "background");
		Make.Add<MenuManager>(menuRoot, m => {
			m.menuCamera = Make.Add<UICamera>(menuCamera);
			m.titleScreenPrefab = Screens.Title(menuLevelSequences);
			m.titleBannerResource = Screens.Reference(menuRoot, "TitleBanner", Screens.Banner(colors));
			m.levelPacksResource = Screens.Reference(menuRoot, "LevelPacksScreen", Screens.LevelPacks(colors));
			m.levelSelectResource = Screens.Reference(menuRoot, "LevelSelectScreen", Screens.LevelSelect(colors));
			m.helpScreenResource = Screens.Reference(menuRoot, "HelpScreen", Screens.Help());
			m.backgroundSprite = background;
			m.defaultAtlas = Make.Add<UIAtlas>(Make.Prefab("MenuAtlas"));
			m.defaultBackgroundName = "background";
			m.fadeTexture = new Texture2D(1, 1);
		});

		GameObject rate = Make.Root("RateMyApp");
		Make.Add<RateMyApp>(rate, r => r.menuLevelSequences = menuLevelSequences);
		Wake(transitions, game, hint, menuRoot, rate);
		Services.SolveOnLoad();
	}

	/// <summary>The game: the board with its controllers, the undo control and the game's interface.</summary>
	static GameObject GamePrefab()
	{
		GameObject game = Make.Prefab("Game");

		GameObject board = Make.Child(game, "Board");
		Make.Add<Board>(board);
		Make.Add<LevelProgressMonitor>(board, m => m.soundToPlayOnLevelComplete = Make.Sound(board, "level complete"));
		Make.Add<FireController>(board);

		// The cell backgrounds' mesh data (made in the editor in the game) as one triangle per piece, laid out for
		// the largest board, 8 rows of 6 cells.
		GameObject backgrounds = Make.Child(game, "Cell Backgrounds");
		Make.Add<MeshFilter>(Make.Child(backgrounds, "BEVEL"), f => f.sharedMesh = new Mesh());
		Make.Add<CellBackgrounds>(backgrounds, c => {
			c.GetComponent<MeshFilter>().sharedMesh = new Mesh();
			c.sequenceColours = colors;
			c.InitCellTriangles();
			c.SetCellTrianglesBG(new[] { 0, 1, 2 }, 0);
			c.SetCellTrianglesTopLeft(new[] { 0, 1, 2 }, 3);
			c.SetCellTrianglesTopRight(new[] { 0, 1, 2 }, 6);
			c.SetCellTrianglesBottomLeft(new[] { 0, 1, 2 }, 9);
			c.SetCellTrianglesBottomRight(new[] { 0, 1, 2 }, 12);
			TriangleDatas[] bevels = new TriangleDatas[12];
			for (int i = 0; i < bevels.Length; i++) bevels[i] = new TriangleDatas(new[] { 0, 1, 2 }, 3 * i);
			Make.Set(c, "borderTriData", bevels);
			Make.Set(c, "borderHighlightTriDataForRow", bevels);
			Make.Set(c, "totalCellCount", 48);
			Make.Set(c, "columnCount", 6);
			Make.Set(c, "verticesPerCell", 15);
			Make.Set(c, "cellBevelStride", 36);
			Make.Set(c, "cellBevelHighlightStride", 36);
			c.cellZeroZeroOriginalOrigin = new Vector3(-110, -154, 0);
		});

		GameObject swipe = Make.Child(game, "Swipe Feedback");
		BoneAnimation swipeBones = Make.Child<BoneAnimation>(swipe, "Bones");
		Make.Add<SwipeFeedback>(swipe, s => s.feedbackAnim = swipeBones);

		// Undo: the symbol snaps onto the last dispenser used; touching it there (or the back key) undoes.
		GameObject undo = Make.Child(game, "Undo");
		Sprite undoSymbol = Make.Child<Sprite>(undo, "Undo Symbol");
		BoneAnimation undoBones = Make.Child<BoneAnimation>(Make.Child(undo, "Undo Anim"), "Bones");
		BoxCollider undoCollider = Make.Add<BoxCollider>(undo, c => c.size = new Vector3(44, 44, 10));
		SnapToLastActivatedDispenser snap = Make.Add<SnapToLastActivatedDispenser>(undo, s => {
			s.undo = undoSymbol;
			s.hitCollider = undoCollider;
			s.boneAnim = undoBones;
			s.idlePosition = new Vector3(0, -300, -50);
		});
		UndoController undoController = Make.Add<UndoController>(undo, u => { u.snapToLast = snap; u.soundToPlayOnUndo = Make.Sound(undo, "undo"); });
		Make.Add<UndoHitArea>(undo, h => {
			h.hitLayer = 1;
			h.hitCollider = undoCollider;
			h.undoController = undoController;
			h.undoSprite = undoSymbol;
		});

		GameObject ui = Make.Child(game, "Interface");
		Make.Button(ui, "Menu", null, -250, 420, typeof(GoBackToMenu), typeof(MenuSoundsButton));
		Make.Button(ui, "Puzzle Link", null, 250, 420, typeof(OpenPuzzleLinkButton), typeof(MenuSoundsButton));
		// The game's own mute button takes touches only in play (on the title, the title's own does).
		MuteButton mute = Screens.MuteButton(ui, 250, -420);
		Make.Add<EnableMuteButtonOnScreenChange>(mute.gameObject, e => { e.muteButtonCollider = mute.collider; e.screensToEnableOn = new[] { MenuManager.Screens.Game }; });
		GameObject restart = Make.Button(ui, "Restart", null, 0, -420);
		Transform thumb = Make.Sprite(restart, "Thumb", "restart thumb").transform;
		UILabel slideLabel = Make.Label(restart, "Slide Label", "");
		Make.Add<RestartController>(restart, r => { r.thumb = thumb; r.label = slideLabel; r.soundToPlayOnRestart = Make.Sound(restart, "restart"); });
		return game;
	}
}
