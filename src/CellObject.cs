using UnityEngine;

/// <summary>
/// Base of every object placed in a board cell. Objects come from the ObjectCache: LevelBuilder or
/// a dispensed group calls Initialise once the object sits at its cell, and the cache calls Reset
/// when the object is returned. The rule flags come from the rules for the object's type.
/// </summary>
public abstract class CellObject : MonoBehaviour, ICellObject {
	
	/// <summary>
	/// A snapshot of one object for the undo history; subclasses add what they need to restore.
	/// </summary>
	public class SavedState {
		private CellObject owner;
		
		public SavedState(CellObject owner) {
			this.owner = owner;
		}
		
		public void Restore() {
			owner.RestoreSavedState(this);
		}
	}
	
	private CellObjectRules rules;
	
	public bool Initialised { get; private set; }
	
	public abstract CellObjectType type { get; }
	public abstract int Height { get; set; }
	public abstract CellDirection PushDirection { get; }
	public abstract bool Crushed { get; }
	public abstract void Crush();
	public abstract bool IsHidden { get; }
	public abstract void Hide();
	public abstract SavedState GetSavedState();
	public abstract void RestoreSavedState(SavedState state);
	
	protected abstract void DoInitialisation();
	protected abstract void DoReset();
	
	/// <summary>
	/// Whether the object shows as filling its cell right now (RealCell.DisplayDepth).
	/// </summary>
	public virtual bool ShouldDisplayOccupation() {
		return true;
	}
	
	/// <summary>
	/// Types without rules (see CellObjectRules) answer false to every flag.
	/// </summary>
	private CellObjectRules Rules {
		get {
			if (rules == null) {
				rules = CellObjectRules.GetRulesForCellObjectType(type);
			}
			return rules;
		}
	}
	
	public bool OccupiesCell { get { return Rules != null && Rules.OccupiesCell; } }
	public bool Crushable { get { return Rules != null && Rules.Crushable; } }
	public bool CanCrushOthers { get { return Rules != null && Rules.CanCrushOthers; } }
	public bool PushesInDirection { get { return Rules != null && Rules.PushesInDirection; } }
	public bool CanBeLeapt { get { return Rules != null && Rules.CanBeLeapt; } }
	public bool IsDispenser { get { return Rules != null && Rules.IsDispenser; } }
	
	public void Initialise() {
		DoInitialisation();
		Initialised = true;
	}
	
	/// <summary>
	/// DoReset runs while Initialised is still true.
	/// </summary>
	public void Reset() {
		DoReset();
		Initialised = false;
	}
	
	protected Cell GetClosestCell() {
		return Board.board.GetCell(transform.position) as Cell;
	}
}
