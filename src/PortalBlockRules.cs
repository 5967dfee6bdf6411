/*
 * Rule set for a portal block. It occupies its cell and is a portal, while crushing, being
 * crushed, pushing, leaping over and dispensing are off, so DispensedType is Invalid.
 */
using UnityEngine;

public class PortalBlockRules : CellObjectRules {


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
			return true;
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
