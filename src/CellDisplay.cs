/*
 * A cell object whose only job is to sit on a board cell: initialisation finds the cell via
 * GetClosestCell and registers itself there, while reset marks the marker unused, unregisters it
 * and drops the reference. Height, push direction, crushing and hiding are unsupported and only
 * log errors, and its saved state holds nothing of its own.
 */
using UnityEngine;

public class CellDisplay : CellObject {
	
	Cell cell;
	
	public override CellObjectType type {
		get {
			return CellObjectType.CellDisplay;
		}
	}

	public override bool Crushed {
		get {
			return false;
		}
	}

	public override CellDirection PushDirection {
		get {
			Debug.LogError("Cell display has no push direction!");
			return CellDirection.Invalid;
		}
	}

	public override int Height {
		get {
			Debug.LogError("Cell display not have height");
			return -1;
		}
		set {
			Debug.LogError("Cell display not have height");
		}
	}

	public override void Crush ()
	{
		Debug.LogError("Crushing an item that cannot be crushed!");
	}

	public override bool IsHidden {
		get {
			return false;
		}
	}

	public override void Hide ()
	{
		Debug.LogError("Hiding an item that cannot be hidden!");
	}

	public override CellObject.SavedState GetSavedState ()
	{
		return new CellObject.SavedState(this);
	}
	
	public override void RestoreSavedState (CellObject.SavedState state)
	{
		//nothing to restore!
	}

	protected override void DoReset()
	{
		GetComponent<MarkCellAsUsed>().MarkAsUnused();
		cell.RemoveCellObject(this);
		cell = null;
	}

	public Cell GetCell()
	{
		// Resolves the cell lazily when asked before initialisation or after a reset has cleared
		// it.
		if (cell == null)
		{
			cell = GetClosestCell();
		}
		return cell;
	}

	protected override void DoInitialisation ()
	{
		cell = GetClosestCell();
		cell.AddCellObject(this);
	}
}
