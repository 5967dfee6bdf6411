using System.Collections.Generic;

/// <summary>
/// The outcome of a move worked out by a MoveSolver: where each dispensed piece ends up, the cells
/// passed on the way, the arrows and portals met and the cells whose objects get crushed. Visit
/// orders index the walk, so a target or block can be placed along the path.
/// </summary>
public class BoardMove {
	public static readonly CellDirection[] AllDirections = {CellDirection.Up, CellDirection.Down, CellDirection.Left, CellDirection.Right};

	public bool willBeSuccessful = true;
	public List<ICell> targets;
	public List<ICell> allCellsVisited = new List<ICell>();
	public List<ICell> crushedCells = new List<ICell>();
	public List<int> targetCellsVisitOrder;
	public List<int> directionalBlocksVisitOrder = new List<int>();
	public List<ICellObject> directionalBlocks = new List<ICellObject>();

	public BoardMove(int numDispensed) {
		targets = new List<ICell>(numDispensed);
		targetCellsVisitOrder = new List<int>(numDispensed);
	}
}
