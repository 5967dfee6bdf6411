// Prints what the menu screens show beyond labels and buttons: each pack's face (locked, or its level icons and tick),
// each level button's marks and thumbnail, and the hand hint during play.
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

static class MenuText
{
	public static void Append(StringBuilder s)
	{
		LevelPacksScreen packsScreen = Object.FindObjectOfType<LevelPacksScreen>();
		foreach (MenuButtonLevelPack pack in Object.FindObjectsOfType<MenuButtonLevelPack>().OrderBy(p => p.name))
			if (Host.Shown(pack)) s.AppendLine("  pack " + pack.label.text + ": " + Pack(pack, packsScreen.completionTickPrefab.name));
		foreach (LevelSelectButton level in Object.FindObjectsOfType<LevelSelectButton>().OrderBy(b => int.Parse(b.label.text)))
			if (Host.Shown(level)) s.AppendLine("  level " + level.label.text + ": " + Level(level));
		HandyHint hint = Object.FindObjectOfType<HandyHint>();
		if (hint != null && (bool)Field(hint, "showing")) {
			Cell cell = (Cell)Field(hint, "hintCell");
			s.AppendLine("  hint: a hand swipes from " + cell.row + " " + cell.col + " " + Field(hint, "hintDirection").ToString().ToLower());
		}
	}

	/// <summary>An open pack shows an icon per level, completed ones apart, and a tick once all are done.</summary>
	static string Pack(MenuButtonLevelPack pack, string tickName)
	{
		LevelPackIconsMesh icons = pack.GetComponentInChildren<LevelPackIconsMesh>();
		if (icons == null) return "locked";
		int done = icons.completedIcons.mesh.vertexCount / 4, all = done + icons.incompleteIcons.mesh.vertexCount / 4;
		bool tick = pack.GetComponentsInChildren<UISprite>().Any(t => t.enabled && t.name.StartsWith(tickName));
		return "open, " + done + " of " + all + " completed" + (tick ? ", tick" : "");
	}

	/// <summary>The button's marks, then its thumbnail a pixel a character, top row first (L dispenser, d cell, . none).</summary>
	static string Level(LevelSelectButton button)
	{
		StringBuilder s = new StringBuilder();
		if (button.completedIndicator.enabled) s.Append("completed, ");
		if (button.sash.enabled) s.Append("new, ");
		if (button.outline.enabled) s.Append("outlined, ");
		if (button.difficulty.enabled) s.Append(button.difficulty.spriteName + ", ");
		Texture2D icon = button.icon.material.mainTexture as Texture2D;
		s.Append("icon ");
		for (int y = icon.height - 1; y >= 0; y--) {
			for (int x = 0; x < icon.width; x++) {
				Color c = icon.GetPixel(x, y);
				s.Append(c.a == 0 ? '.' : c.r > 0.5f ? 'L' : 'd');
			}
			if (y > 0) s.Append('/');
		}
		return s.ToString();
	}

	static object Field(object o, string name)
	{
		return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
	}
}
