// Prints the board during play (and on the title screen): a character a cell, top row first, with a legend of the characters shown.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

static class BoardText
{
	/// <summary>
	/// Maps each character Char can return to its meaning. Every digit shares the '1' entry, and
	/// Append prints only the entries whose key was drawn, in the dictionary's enumeration order.
	/// </summary>
	static readonly Dictionary<char, string> legend = new Dictionary<char, string> {
		{ '#', "no cell" }, { '.', "empty cell" }, { ':', "empty deep cell (takes two)" },
		{ '1', "leap dispenser with that many pieces (1-9)" }, { 'F', "fire wall dispenser" }, { 'T', "tractor wall dispenser" },
		{ '*', "used dispenser" }, { 'o', "leap piece" }, { 'O', "two leap pieces" }, { 'f', "fire wall" }, { 't', "tractor wall" },
		{ 'x', "crushed piece" }, { '^', "arrow up" }, { 'v', "arrow down" }, { '<', "arrow left" }, { '>', "arrow right" },
		{ 'P', "portal" }, { 's', "soil" },
	};

	public static void Append(StringBuilder s)
	{
		Board board = Object.FindObjectOfType<Board>();
		// Nothing is printed while no Board exists or it has no rows, so screens without a built
		// board add no board section.
		if (board == null || board.Rows == 0) return;
		HashSet<char> used = new HashSet<char>();
		s.AppendLine("  board (row 0 at the bottom):");
		// Rows run from the highest index down so that row 0 ends up last, at the bottom. Each
		// line is prefixed with its row number padded to three characters.
		for (int row = board.Rows - 1; row >= 0; row--) {
			StringBuilder line = new StringBuilder();
			for (int col = 0; col < board.Cols; col++) {
				char c = Char((Cell)board.GetCell(row, col));
				// A digit is recorded as '1' so that the single legend entry covers every
				// dispenser height.
				used.Add(char.IsDigit(c) ? '1' : c);
				line.Append(c);
			}
			s.AppendLine("  " + row.ToString().PadLeft(3) + " " + line);
		}
		// The footer gives each column's index mod 10, so a 12-column board reads 012345678901.
		s.AppendLine("      " + string.Concat(Enumerable.Range(0, board.Cols).Select(c => (c % 10).ToString())));
		s.AppendLine("  legend: " + string.Join(", ", legend.Where(e => used.Contains(e.Key)).Select(e => e.Key + " " + e.Value)));
	}

	static char Char(Cell cell)
	{
		// The order of the checks sets precedence: an unusable cell, then a dispenser (a complete
		// one first), then the first wall, arrow, portal or soil in object order, then leap
		// pieces, crushed objects, and finally depth.
		if (!cell.Useable) return '#';
		Dispenser dispenser = cell.GetCellObject<Dispenser>();
		if (dispenser != null) {
			if (dispenser.Complete()) return '*';
			switch (dispenser.type) {
				case CellObjectType.FireWallDispenser: return 'F';
				case CellObjectType.TractorWallDispenser: return 'T';
				// The height is clamped so that it fits in one character: a height of 12 shows as
				// '9', and 0 shows as '0'.
				default: return (char)('0' + Mathf.Clamp(dispenser.Height, 0, 9));
			}
		}
		ICellObject[] objects = cell.GetCellObjects();
		foreach (ICellObject o in objects) {
			switch (o.type) {
				// PushDirection's integer value indexes "^v<>", so 0 to 3 read as up, down, left
				// and right.
				case CellObjectType.DirectionalBlock: return "^v<>"[(int)o.PushDirection];
				case CellObjectType.PortalBlock: return 'P';
				case CellObjectType.SoilDispensed: return 's';
				case CellObjectType.FireWallDispensed: return o.Crushed ? 'x' : 'f';
				case CellObjectType.TractorWallDispensed: return o.Crushed ? 'x' : 't';
			}
		}
		// Only uncrushed leap pieces count. Three or more still show as 'O'.
		int pieces = objects.Count(o => o.type == CellObjectType.LeapDispensed && !o.Crushed);
		if (pieces > 0) return pieces > 1 ? 'O' : 'o';
		// A cell holding only crushed leap pieces lands here and shows 'x'.
		if (objects.Any(o => o.Crushed)) return 'x';
		return cell.Depth > 1 ? ':' : '.';
	}
}
