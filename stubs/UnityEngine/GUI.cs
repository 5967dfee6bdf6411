// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIContent, Event): it draws nothing, but keeps the texts of the last frame's labels.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum EventType { Repaint = 7 }

	public class Event
	{
		public EventType type = EventType.Repaint;
		public static Event current { get; internal set; } = new Event();
	}

	public class GUIContent
	{
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyle
	{
		// One line of 20 px for each 40 characters that fit across the width at 8 px each.
		public float CalcHeight(GUIContent content, float width)
		{
			int perLine = Mathf.Max(1, (int)(width / 8f));
			return 20f * Mathf.Max(1, Mathf.CeilToInt((content.text ?? "").Length / (float)perLine));
		}
	}

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle();
	}

	public static class GUI
	{
		public static GUISkin skin { get; } = new GUISkin();
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static void Label(Rect position, string text) { Draw(text); }
		public static void DrawTexture(Rect position, Texture image) { }

		static readonly List<string> drawn = new List<string>();
		static int drawnFrame = -1;
		// Host: the label texts drawn by OnGUI in the last frame run.
		public static IReadOnlyList<string> LastFrameLabels { get { return drawnFrame == Time.frameCount - 1 ? drawn : new List<string>(); } }
		internal static void Forget() { drawn.Clear(); drawnFrame = -1; }
		internal static void Draw(string text)
		{
			if (drawnFrame != Time.frameCount) { drawn.Clear(); drawnFrame = Time.frameCount; }
			drawn.Add(text);
		}
	}

	public static class GUILayout
	{
		public static void Label(string text) { GUI.Draw(text); }
		public static bool Button(string text) { return false; }
	}
}
