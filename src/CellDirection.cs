/// <summary>
/// A move direction on the board. Level data stores it by value, so the order must not change.
/// </summary>
public enum CellDirection {
	Up,
	Down,
	Left,
	Right,
	Invalid
}
