// The game's scenes as the Unity player would load them: scene 0 (the start), 1 (persistent managers), 2 (the object
// cache and the level packs) and 3 (the menus and the game), built in code; Engine.SceneBuilder calls Build.
using System;
using UnityEngine;

static partial class Scenes
{
	static LevelSequence[] packs;
	static MenuLevelSequences menuLevelSequences;
	static LevelSequenceColors colors;

	public static void Build(int scene)
	{
		switch (scene) {
			case 0: Start(); break;
			case 1: Managers(); break;
			case 2: Cache(); break;
			case 3: MainScene(); break;
		}
	}

	/// <summary>Roots are built inactive and woken in this order once wired.</summary>
	static void Wake(params GameObject[] roots)
	{
		foreach (GameObject root in roots) root.SetActive(true);
	}

	static void Start()
	{
		Resources.Register("GameSettings", Assets.Settings());
		packs = Assets.Packs();
		// The code knows its welcome packs by its own ids (the tutorial pack, and the prompts of LevelProgressMonitor):
		// the first two packs take them at run time.
		Assets.Rename(packs[0], LevelSequence.WELCOME_PACK);
		Assets.Rename(packs[1], LevelSequence.WELCOME_PACK_B);
		Store.Rename(packs);
		colors = Make.Add<LevelSequenceColors>(Make.Prefab("LevelSequenceColors"));

		GameObject config = Make.Root("GameConfiguration");
		Make.Add<GameConfiguration>(config);
		GameObject localisation = Make.Root("Localisation");
		Make.Add<Localisation>(localisation, l => {
			l.languages = Assets.Languages();
			l.defaultLanguage = SystemLanguage.English;
			l.enabledLanguages = Array.ConvertAll(l.languages, language => language.language);
		});
		GameObject fonts = Services.Fonts();
		GameObject launch = Make.Root("GameLaunchSettings");
		Make.Add<GameLaunchSettings>(launch);
		GameObject preloader = Make.Root("Preloader");
		UISprite bar = Make.Sprite(preloader, "Loading Bar", "LoadingBar");
		// The logo fades in once on launch: its clip drives the sprite's alpha through ScriptPropertyAnimation.
		UISprite logo = Make.Sprite(preloader, "Logo", "logo");
		logo.alpha = 0;
		Animation fadeIn = Make.Add<Animation>(logo.gameObject, a => a.clip = new AnimationClip { name = "Logo Fade In" });
		Make.Add<ScriptPropertyAnimation>(logo.gameObject, a => {
			a.animationName = "Logo Fade In";
			a.AddPropertyAnimation(typeof(UISprite), new AnimationCurve { keys = new[] { new Keyframe(0, 0), new Keyframe(1, 1) } }, "mColor.a", "");
		});
		Make.Add<Preloader>(preloader, p => { p.loadingBar = bar; p.loadingBarMaxScale = 400; p.playOnceOnLaunch = fadeIn; });
		Wake(config, localisation, fonts, launch, preloader);
	}

	/// <summary>Scene 1: the managers that live for the whole run.</summary>
	static void Managers()
	{
		GameObject managers = Make.Root("Managers");
		Make.Add<PersistantObject>(managers);

		GameObject store = Make.Prefab("GooglePlayStore");
		Make.Add<AndroidBilling>(store);
		Make.Add<GooglePlayStore>(store, s => s.productIdentifiers = Store.Products(packs));
		Make.Child<StoreKit>(managers, "StoreKit", s => s.googlePlayStorePrefab = store);
		Make.Child<Events>(managers, "Events");
		Services.DebugTools(managers);

		GameObject sounds = Make.Child(managers, "MenuSounds");
		Make.Add<MenuSounds>(sounds, m => {
			m.buttonPressSound = Make.Sound(sounds, "button press");
			m.buttonReleaseSound = Make.Sound(sounds, "button release");
			m.buttonClickSound = Make.Sound(sounds, "button click");
		});

		Wake(managers);
	}

	/// <summary>Scene 2: "Object Cache" with the pooled cell objects and the level packs, and "_SmoothMoves_Manager".</summary>
	static void Cache()
	{
		GameObject cache = Make.Root("Object Cache");
		Make.Add<PersistantObject>(cache);
		menuLevelSequences = Make.Add<MenuLevelSequences>(cache, m => m.levelSequences = packs);
		GameObject container = Make.Child(cache, "Container");
		Make.Add<ObjectCache>(cache, c => {
			c.menuLevelSequences = menuLevelSequences;
			c._container = container;
			c.cachedCellObjects = CellObjects.Pools();
		});
		Wake(cache, Make.Root("_SmoothMoves_Manager"));
	}
}
