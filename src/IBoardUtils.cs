using System.Collections.Generic;

public class IBoardUtils {

	/// <summary>
	/// The cells, other than exclude, holding an object of the same type and height as cellObject:
	/// for a portal, the other end(s) of its pair.
	/// </summary>
	public static List<ICell> GetCellsWithCellObjectOfSameTypeAndHeight(IBoard board, ICellObject cellObject, ICell exclude) {
		List<ICell> found = new List<ICell>();
		for (int r = 0; r < board.Rows; r++) {
			for (int c = 0; c < board.Cols; c++) {
				ICell cell = board.GetCell(r, c);
				if (cell.row == exclude.row && cell.col == exclude.col) {
					continue;
				}
				foreach (ICellObject co in cell.GetCellObjects()) {
					if (co.type == cellObject.type && co.Height == cellObject.Height) {
						found.Add(cell);
						break;
					}
				}
			}
		}
		return found;
	}
}
