/*
 * Rule set for a dispensed fire wall. It occupies its cell and can crush others, but it cannot
 * itself be crushed, push, act as a portal, be leapt over or dispense.
 */
using UnityEngine;

public class FireWallDispensedRules : CellObjectRules {


	public override bool CanCrushOthers {
		get {
			return true;
		}
	}

	public override bool Crushable {
		get {
			return false;
		}
	}

	public override bool OccupiesCell {
		get {
			return true;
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
			return false;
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
