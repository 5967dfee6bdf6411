/*
 * Rule set for a directional block. It occupies its cell and pushes in a direction, but cannot
 * crush, be crushed, be leapt over, act as a portal or dispense, so DispensedType is Invalid.
 */
using UnityEngine;

public class DirectionalBlockRules : CellObjectRules {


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
			return true;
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
