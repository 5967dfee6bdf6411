/*
 * Rule set for a deep empty cell, with the same values as the empty-cell rules. Nothing occupies
 * it and it can be leapt over, while crushing, pushing, portal and dispenser flags are off.
 */
using UnityEngine;

public class DeepEmptyCellRules : CellObjectRules {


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
