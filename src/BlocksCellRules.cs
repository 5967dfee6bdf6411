/*
 * Rule set for an object that blocks its cell. It occupies the cell but cannot crush, be crushed,
 * push, act as a portal, be leapt over or dispense, so DispensedType reports Invalid.
 */
using UnityEngine;

public class BlocksCellRules : CellObjectRules {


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
			return false;
		}
	}

	public override CellObjectType DispensedType {
		get {
			return CellObjectType.Invalid;
		}
	}
}
