/*
 * Rule set for a fire-wall dispenser. It occupies its cell and dispenses FireWallDispensed, which
 * GetRulesForDispensedType maps to FireWallDispensedRules, and its other flags are off.
 */
using UnityEngine;

public class FireWallDispenserRules : CellObjectRules {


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
			return CellObjectType.FireWallDispensed;
		}
	}
}
