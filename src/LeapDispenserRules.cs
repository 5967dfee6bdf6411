/*
 * Rule set for a leap dispenser. It occupies its cell and dispenses LeapDispensed, which maps to
 * LeapDispensedRules, but it cannot crush, be crushed, push, act as a portal or be leapt over.
 */
using UnityEngine;

public class LeapDispenserRules : CellObjectRules {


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
			return true;
		}
	}

	public override CellObjectType DispensedType {
		get {
			return CellObjectType.LeapDispensed;
		}
	}
}
