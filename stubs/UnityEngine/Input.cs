// Stand-in for the Unity engine's Input and PlayerPrefs: host-set mouse and keys per frame; prefs kept in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		static Vector3 pendingPos, pos;
		static bool pendingHeld, held, wasHeld;
		static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();

		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get { return pos; } }
		/// <summary>
		/// Only button 0 is ever reported, so right and middle buttons always read false here,
		/// unlike Unity.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		/// <summary>
		/// A key sent with PressKey reports GetKeyUp in the same frame as GetKeyDown. In Unity the
		/// release comes in the frame the key is let go.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return keys.Contains(key); }

		// Host: the mouse (a finger) for the next frame and after, until set again.
		public static void SetMouse(Vector3 screenPos, bool buttonHeld) { pendingPos = screenPos; pendingHeld = buttonHeld; }
		// Host: a key pressed and released within the next frame.
		public static void PressKey(KeyCode key) { pendingKeys.Add(key); }

		internal static void BeginFrame()
		{
			wasHeld = held; held = pendingHeld; pos = pendingPos;
			keys.Clear(); keys.UnionWith(pendingKeys); pendingKeys.Clear();
		}
		internal static void Clear() { pendingPos = pos = Vector3.zero; pendingHeld = held = wasHeld = false; keys.Clear(); pendingKeys.Clear(); }
	}

	public static class PlayerPrefs
	{
		static string file;
		static Dictionary<string, JsonElement> prefs;

		// Host/tests: keep prefs in this file from now on (read on next use).
		public static void SetFile(string path) { file = path; prefs = null; }

		static Dictionary<string, JsonElement> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				file ??= Environment.GetEnvironmentVariable("GAME_PREFS") is string env && env != "" ? env : "PlayerPrefs.json";
				prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
				return prefs;
			}
		}
		/// <summary>
		/// Every Set rewrites the whole file at once. Unity keeps changes in memory until Save or
		/// quit.
		/// </summary>
		static void Set(string key, object value) { Prefs[key] = JsonSerializer.SerializeToElement(value); Save(); }

		public static void Save() { string json = JsonSerializer.Serialize(Prefs); File.WriteAllText(file, json); }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			return Prefs.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Prefs.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			return Prefs.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}
	}
}
