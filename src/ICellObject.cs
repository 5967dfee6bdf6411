public interface ICellObject {
	CellObjectType type { get; }
	/// <summary>
	/// The number of pieces of a dispenser, or the pair id of a portal.
	/// </summary>
	int Height { get; set; }
	CellDirection PushDirection { get; }
	bool Crushed { get; }
	void Crush();
	bool IsDispenser { get; }
	bool PushesInDirection { get; }
	bool CanCrushOthers { get; }
	bool Crushable { get; }
	bool OccupiesCell { get; }
	bool CanBeLeapt { get; }
}
