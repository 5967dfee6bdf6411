/// <summary>
/// A board cell as the board logic sees it: its position, its four neighbours and the objects it
/// holds.
/// </summary>
public interface ICell {
	int row { get; }
	int col { get; }
	ICell up { get; }
	ICell down { get; }
	ICell left { get; }
	ICell right { get; }
	ICell GetNeighbourInDirection(CellDirection dir);
	ICellObject[] GetCellObjects();
	ICellObject GetCellObjectOfType(CellObjectType type);
	int AvailableDepth { get; }
	bool Useable { get; }
}
