// The Unity player's place: boots the game's scenes on the engine stand-in, runs frames, delivers typed commands
// and prints what is on screen and what the game did (links, quit, device records, analytics, sounds).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Device;
using UnityEngine;
using Object = UnityEngine.Object;

public class Host
{
	const int FramesPerSecond = 30;
	readonly List<string> records = new List<string>();
	readonly Dictionary<List<string>, int> printed = new Dictionary<List<string>, int>();

	public bool HasQuit { get; private set; }

	/// <summary>Starts the news-feed server and scene 0, and runs frames until the title screen has settled.</summary>
	public string Boot()
	{
		Engine.OnOpenURL = url => records.Add("link opened: " + url);
		Engine.OnQuit = () => { records.Add("quit"); HasQuit = true; };
		Engine.SceneBuilder = Scenes.Build;
		Services.Device();
		Scenes.Build(0);
		Services.StartServer();
		Engine.RunUntil(() => GameObject.Find("Preloader") == null, 60 * FramesPerSecond);
		Settle();
		return Screen();
	}

	public void Stop()
	{
		GameServer.NewsServer.Stop();
	}

	/// <summary>Runs one command, then frames until the game is idle; returns the screen.</summary>
	public string Execute(string command)
	{
		string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string error = words.Length == 0 ? "empty command" : Run(words[0], words.Skip(1).ToArray());
		if (error != null) return "? " + error + "\n";
		if (words[0] != "show" && words[0] != "wait" && !HasQuit) Settle();
		return Screen();
	}

	string Run(string verb, string[] args)
	{
		int n;
		// A native dialog is modal on the device: the game gets no touches or keys until it is answered.
		if (AndroidDevice.OpenDialog != null && "click drag swipe touch key".Split(' ').Contains(verb)) return "the dialog is open: answer it first";
		switch (verb) {
			case "click":
				if (args.Length == 0) return "click NAME";
				GameObject target = Clickable(string.Join(" ", args));
				if (target == null) return "nothing active named " + string.Join(" ", args);
				if (!UICamera.Click(target)) return target.name + " does not take touches now";
				return null;
			case "drag":
				float pixels;
				if (args.Length < 2 || !float.TryParse(args[args.Length - 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out pixels)) return "drag NAME PIXELS";
				GameObject dragged = Clickable(string.Join(" ", args.Take(args.Length - 1)));
				if (dragged == null) return "nothing active named " + string.Join(" ", args.Take(args.Length - 1));
				if (!UICamera.Press(dragged, true)) return dragged.name + " does not take touches now";
				for (int i = 0; i < 6; i++) {
					UICamera.Drag(dragged, new Vector2(pixels / 6, 0));
					Engine.RunFrame();
				}
				UICamera.Press(dragged, false);
				return null;
			case "swipe":
				CellDirection direction;
				if (args.Length != 3 || !Enum.TryParse(args[2], true, out direction) || direction == CellDirection.Invalid) return "swipe ROW COL up|down|left|right";
				return Drag(args, direction);
			case "touch":
				return args.Length == 2 ? Drag(args, CellDirection.Invalid) : "touch ROW COL";
			case "key":
				if (args.Length != 1 || args[0] != "escape") return "key escape";
				Input.PressKey(KeyCode.Escape);
				return null;
			case "answer":
				if (args.Length != 1 || !int.TryParse(args[0], out n)) return "answer N";
				return AndroidDevice.Answer(n) ? null : "no dialog button " + args[0];
			case "wait":
				float seconds;
				if (args.Length != 1 || !float.TryParse(args[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) return "wait SECONDS";
				Engine.RunFrames((int)Math.Ceiling(seconds * FramesPerSecond));
				return null;
			case "pause":
				Engine.Pause(true);
				Engine.RunFrame();
				Engine.Pause(false);
				return null;
			case "show":
				return null;
			case "quit":
				Application.Quit();
				return null;
		}
		return "unknown command " + verb + " (click, drag, swipe, touch, key escape, answer, wait, pause, show, quit)";
	}

	/// <summary>The active object of that name, or else the object holding an active label with that text.</summary>
	static GameObject Clickable(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go != null) return go;
		foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
			if (label.text == name && label.gameObject.activeInHierarchy)
				for (Transform t = label.transform; t != null; t = t.parent)
					if (t.GetComponent<Collider>() != null) return t.gameObject;
		return null;
	}

	/// <summary>A finger down on a board cell (row 0 at the bottom), dragged one cell over a few frames, then lifted.</summary>
	string Drag(string[] args, CellDirection direction)
	{
		int row, col;
		Board board = Object.FindObjectOfType<Board>();
		if (board == null || GameBuilder.Instance.GameCam == null) return "no board";
		if (!int.TryParse(args[0], out row) || !int.TryParse(args[1], out col) || row < 0 || col < 0 || row >= board.Rows || col >= board.Cols)
			return "no cell " + args[0] + " " + args[1];
		Camera cam = GameBuilder.Instance.GameCam;
		Vector3 from = cam.WorldToScreenPoint(board.GetCellPosition(row, col));
		Vector3 to = direction == CellDirection.Invalid ? from : from + DirectionUtils.GetDeltaInDirection(direction, board.cellWidth);
		Dispenser dispenser = ((Cell)board.GetCell(row, col)).GetCellObject<Dispenser>();
		const int steps = 6;
		for (int i = 0; i <= steps; i++) {
			Input.SetMouse(Vector3.Lerp(from, to, i / (float)steps), true);
			Engine.RunFrame();
			if (i == 0 && dispenser != null && dispenser.IsStacked()) records.Add("pieces stacked on " + row + " " + col);
		}
		Input.SetMouse(to, false);
		Engine.RunFrame();
		return null;
	}

	/// <summary>Runs frames for a few seconds, then until nothing moves or transitions (at most a minute).</summary>
	static void Settle()
	{
		Engine.RunFrames(3 * FramesPerSecond);
		int quiet = 0;
		Engine.RunUntil(() => (quiet = Idle() ? quiet + 1 : 0) >= 5, 60 * FramesPerSecond);
	}

	static bool Idle()
	{
		Board board = Object.FindObjectOfType<Board>();
		return MenuManager.AnyTouchesEnabled && (board == null || !board.IsAnythingDispensing()) && !LevelProgressMonitor.IsLevelCompleting();
	}

	/// <summary>The screen: the menu screen, labels, buttons, the open dialog, the board, and what happened since last shown.</summary>
	public string Screen()
	{
		StringBuilder s = new StringBuilder();
		s.AppendLine("screen: " + MenuManager.CurrentScreen);
		foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
			if (label.enabled && label.gameObject.activeInHierarchy && label.text.Length > 0 && label.alpha > 0 && Shown(label))
				s.AppendLine("  label " + label.name + ": " + label.text.Replace("\n", " / ") + (label.multiLineRTL ? " (right-to-left)" : ""));
		List<string> buttons = new List<string>();
		foreach (Collider c in Object.FindObjectsOfType<Collider>())
			if (c.enabled && c.gameObject.activeInHierarchy && Shown(c) && c.GetComponents<MonoBehaviour>().Any(m => Receives(m, "OnClick"))) {
				UILabel label = c.GetComponentInChildren<UILabel>();
				buttons.Add(label != null && label.text.Length > 0 && c.name.Contains("(Clone)") ? label.text : c.name);
			}
		if (buttons.Count > 0) s.AppendLine("  buttons: " + string.Join(", ", buttons));
		Dialog dialog = AndroidDevice.OpenDialog;
		if (dialog != null)
			s.AppendLine("  dialog: " + dialog.Title + " | " + dialog.Message + " | " + string.Join("  ", dialog.Buttons.Select((b, i) => "[" + i + "] " + b)));
		MenuText.Append(s);
		BoardText.Append(s);
		Services.Append(s);
		New(s, records);
		New(s, AndroidDevice.Record, "device: ");
		New(s, GameMetrics.SentEvents, "analytics: ");
		New(s, Engine.Played, "", p => p.StartsWith("sound "));
		return s.ToString();
	}

	/// <summary>The menus are drawn only while the menu camera is on (MenuManager turns it off during play); a panel with a
	/// clip area shows only what lies inside it.</summary>
	internal static bool Shown(Component c)
	{
		Transform camera = c.transform.root.Find("Menu Camera");
		if (camera != null && !camera.gameObject.activeSelf) return false;
		for (Transform t = c.transform.parent; t != null; t = t.parent) {
			UIPanel panel = t.GetComponent<UIPanel>();
			if (panel == null || panel.clipRange.width <= 0) continue;
			Vector3 p = t.InverseTransformPoint(c.transform.position);
			Rect clip = panel.clipRange;
			if (p.x < clip.x || p.x > clip.x + clip.width || p.y < clip.y || p.y > clip.y + clip.height) return false;
		}
		return true;
	}

	/// <summary>Whether the script has a method for that message (NGUI sends OnClick to clickable objects).</summary>
	static bool Receives(MonoBehaviour m, string message)
	{
		const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
			| System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
		for (Type t = m.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			if (t.GetMethod(message, all) != null) return true;
		return false;
	}

	/// <summary>The entries added to a record list since the last screen.</summary>
	void New(StringBuilder s, List<string> list, string prefix = "", Func<string, bool> wanted = null)
	{
		int from;
		printed.TryGetValue(list, out from);
		List<string> added = list.Skip(Math.Min(from, list.Count)).Where(wanted ?? (e => true)).ToList();
		if (added.Count > 0) s.AppendLine("  " + prefix + string.Join("; ", added));
		printed[list] = list.Count;
	}
}
