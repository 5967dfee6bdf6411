public interface IBoard {
	int Rows { get; }
	int Cols { get; }
	/// <summary>
	/// Off the board this gives a cell outside the bounds, never null.
	/// </summary>
	ICell GetCell(int row, int col);
	bool IsCellWithinBounds(ICell cell);
}
