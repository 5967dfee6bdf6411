/// <summary>
/// The tractor wall slides as a fire wall does and crushes every crushable object in the cells it
/// passes, its landing cell included.
/// </summary>
public class TractorWallSolver : FireWallSolver {

	public override BoardMove CreateMoveInDirection(CellDirection direction, IBoard board, ICell origin, ICellObject[] dispensed) {
		BoardMove move = base.CreateMoveInDirection(direction, board, origin, dispensed);
		foreach (ICell cell in move.allCellsVisited) {
			foreach (ICellObject co in cell.GetCellObjects()) {
				if (co.Crushable && !co.Crushed && !move.crushedCells.Contains(cell)) {
					move.crushedCells.Add(cell);
				}
			}
		}
		return move;
	}
}
