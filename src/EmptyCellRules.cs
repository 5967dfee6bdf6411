/*
 * Rule set for an empty cell. Nothing occupies it and it can be leapt over, while crushing, being
 * crushed, pushing, portal and dispenser behaviour are off, so DispensedType stays Invalid.
 */
using UnityEngine;

public class EmptyCellRules : CellObjectRules {


	public override bool CanCrushOthers {
		get {
			return false;
		}
	}

	public override bool Crushable {
		get {
			return false;
		}
	}

	public override bool OccupiesCell {
		get {
			return false;
		}
	}

	public override bool PushesInDirection {
		get {
			return false;
		}
	}

	public override bool IsPortal {
		get {
			return false;
		}
	}

	public override bool CanBeLeapt {
		get {
			return true;
		}
	}

	public override bool IsDispenser {
		get {
			return false;
		}
	}

	public override CellObjectType DispensedType {
		get {
			return CellObjectType.Invalid;
		}
	}
}
