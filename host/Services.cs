// The services' part of the start: the device's screen and build (host options), the news-feed server, the fonts of the languages,
// the debug tools a developer places, and what the screen shows of them (the server's requests, the news image, the font, the debug overlay).
using System;
using System.Text;
using GameServer;
using UnityEngine;
using Object = UnityEngine.Object;

static class Services
{
	static int requestsShown;
	static string fontShown;

	static string Option(string name) { return Environment.GetEnvironmentVariable(name) ?? ""; }

	/// <summary>The device: its screen (GAME_SCREEN=WIDTHxHEIGHT, else 640x960), and a development build where GAME_DEBUG_TOOLS=1.</summary>
	public static void Device()
	{
		string[] size = Option("GAME_SCREEN").Split('x');
		int width = 640, height = 960;
		if (size.Length != 2 || !int.TryParse(size[0], out width) || !int.TryParse(size[1], out height)) { width = 640; height = 960; }
		Screen.width = width;
		Screen.height = height;
		Engine.DevelopmentBuild = Option("GAME_DEBUG_TOOLS") == "1";
		requestsShown = 0;
		fontShown = null;
	}

	/// <summary>The news-feed server on the port of the game's news-feed URL (none where GAME_SERVER=off); its reply puts the game's
	/// own bundles on sale.</summary>
	public static void StartServer()
	{
		lock (NewsServer.Requests) NewsServer.Requests.Clear();
		if (Option("GAME_SERVER") == "off") return;
		NewsServer.SalesBundles = PromoBundles.BundleKeys;
		NewsServer.Start(new Uri(GameConfiguration.GetNewsfeedUrl()).Port);
	}

	/// <summary>LoadFontAssetsForPlatform with the font sets it chooses from (the default and Arabic's, three sizes each, blank placeholder
	/// prefabs under the names the sets give); it sets the shared reference font's replacement.</summary>
	public static GameObject Fonts()
	{
		GameObject root = Make.Root("Fonts");
		Make.Add<LoadFontAssetsForPlatform>(root, f => {
			f.defaultFontSet = FontSet("Font", SystemLanguage.Unknown);
			f.languageSupport = new[] { FontSet("Font Arabic", SystemLanguage.Arabic) };
			f.fontReferencePrefab = Make.Add<UIFont>(Make.Prefab("Reference Font")).gameObject;
		});
		return root;
	}

	static LoadFontAssetsForPlatform.FontSet FontSet(string name, SystemLanguage language)
	{
		foreach (string size in new[] { " UHD", " HD", " SD" }) {
			UIAtlas atlas = Make.Add<UIAtlas>(Make.Prefab(name + size + " Atlas"));
			Resources.Register(name + size, Make.Add<UIFont>(Make.Prefab(name + size), f => f.atlas = atlas).gameObject);
		}
		return new LoadFontAssetsForPlatform.FontSet { fontNameUHD = name + " UHD", fontNameHD = name + " HD", fontNameSD = name + " SD", language = language };
	}

	/// <summary>In a development build (GAME_DEBUG_TOOLS=1), the debug tools as a developer places them on the persistent managers:
	/// the log's last lines (DebugLogger, switched on), the live objects by type (DetectLeaks) and the screen size (DebugResolution).</summary>
	public static void DebugTools(GameObject managers)
	{
		if (!Engine.DevelopmentBuild) return;
		GameObject tools = Make.Child(managers, "Debug Tools");
		Make.Add<DebugLogger>(tools, d => d.loggerEnabled = true);
		Make.Add<DetectLeaks>(tools);
		Make.Add<DebugResolution>(tools);
	}

	/// <summary>GAME_SOLVE_ON_LOAD=1: SolveBoardOnLoad in the game scene, playing each board's solution as it loads.</summary>
	public static void SolveOnLoad()
	{
		if (Option("GAME_SOLVE_ON_LOAD") == "1") Make.Add<SolveBoardOnLoad>(new GameObject("Solve Board On Load"));
	}

	public static void Append(StringBuilder s)
	{
		foreach (MeshRenderer r in Object.FindObjectsOfType<MeshRenderer>())
			if (r.enabled && r.sharedMaterial != null && r.sharedMaterial.mainTexture != null && Host.Shown(r))
				s.AppendLine("  image " + r.name + ": " + r.sharedMaterial.mainTexture.name);
		foreach (MuteButton mute in Object.FindObjectsOfType<MuteButton>())
			if (mute.collider.enabled && Host.Shown(mute))
				s.AppendLine("  " + mute.name + " shows: " + (mute.muted.activeSelf ? mute.muted : mute.unmuted).GetComponent<UISprite>().spriteName);
		LoadFontAssetsForPlatform fonts = Object.FindObjectOfType<LoadFontAssetsForPlatform>();
		UIFont font = fonts == null ? null : fonts.fontReferencePrefab.GetComponent<UIFont>().replacement;
		if (font != null && font.name + font.pixelSize != fontShown) {
			fontShown = font.name + font.pixelSize;
			s.AppendLine("  font: " + font.name + ", pixel size " + font.pixelSize.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
		}
		if (GUI.LastFrameLabels.Count > 0) s.AppendLine("  debug overlay: " + string.Join(" / ", GUI.LastFrameLabels));
		lock (NewsServer.Requests) {
			if (NewsServer.Requests.Count > requestsShown) s.AppendLine("  server: " + string.Join("; ", NewsServer.Requests.GetRange(requestsShown, NewsServer.Requests.Count - requestsShown)));
			requestsShown = NewsServer.Requests.Count;
		}
	}
}
