// Stand-in for the Unity engine's Application, Debug, Screen, SystemInfo and Resources (an Android release player).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, WP8Player = 18 }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage
	{
		Arabic = 1, Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23,
		Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Unknown = 42
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;

		/// <summary>
		/// Always an Android player and never the editor here; Unity reports the platform the build
		/// actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		// The device's network: GAME_INTERNET=off takes it away (read at each call, so a run or a test may switch it).
		public static NetworkReachability internetReachability
		{
			get { return Environment.GetEnvironmentVariable("GAME_INTERNET") == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}
		public static SystemLanguage systemLanguage
		{
			get
			{
				// Read from GAME_LANGUAGE at each call, English when unset and Unknown for a name
				// that is not a member; Unity gives the device's own language.
				string env = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
				if (string.IsNullOrEmpty(env)) return SystemLanguage.English;
				return Enum.TryParse(env, out SystemLanguage l) ? l : SystemLanguage.Unknown;
			}
		}

		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		public static AsyncOperation LoadLevelAsync(int index)
		{
			AsyncOperation op = new AsyncOperation { level = index };
			Engine.pendingLoads.Add(op);
			return op;
		}
		// Nothing is drawn here, so there is no picture to save.
		public static void CaptureScreenshot(string filename) { Debug.LogWarning("No screenshot " + filename + ": nothing is drawn."); }
		public static void OpenURL(string url) { Engine.OnOpenURL?.Invoke(url); }
		public static void Quit()
		{
			Engine.Broadcast("OnApplicationQuit");
			Engine.OnQuit?.Invoke();
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return Engine.DevelopmentBuild; } }
		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }
		public static void LogException(Exception e) { Write(e.GetType().Name + ": " + e.Message, LogType.Exception, e.StackTrace); }

		static void Write(object message, LogType type, string stack = "")
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text + (type == LogType.Exception ? "\n" + stack : ""));
			Application.logCallback?.Invoke(text, stack ?? "", type);
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 960;
		public static float dpi { get; set; } = 320;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Android Device"; } }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

		/// <summary>
		/// Unity has no Register; here Load finds only what the host registered and gives null for
		/// any other name.
		/// </summary>
		public static void Register(string name, Object asset)
		{
			if (asset is GameObject go) go.transform.root.gameObject.asset = true;
			registry[name] = asset;
		}
		public static Object Load(string name) { return registry.TryGetValue(name, out Object o) ? o : null; }
		public static Object Load(string name, Type type) { Object o = Load(name); return type.IsInstanceOfType(o) ? o : null; }
	}
}
