/// <summary>
/// A board position; row 0 is the bottom row.
/// </summary>
public struct Coords {
	public int row;
	public int col;

	public Coords(int row, int col) {
		this.row = row;
		this.col = col;
	}
}
