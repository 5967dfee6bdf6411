/*
 * Abstract rule table describing how one kind of cell object behaves: whether it occupies its
 * cell, crushes or can be crushed, pushes, acts as a portal, can be leapt over or dispenses.
 * GetRulesForCellObjectType maps a CellObjectType to a new rules instance.
 * GetRulesForDispensedType chains through that lookup, so a dispenser's rules lead to the rules of
 * the object it dispenses.
 */
using UnityEngine;

public abstract class CellObjectRules {

	public abstract bool CanCrushOthers
	{
		get;
	}

	public abstract bool Crushable
	{
		get;
	}

	public abstract bool OccupiesCell
	{
		get;
	}

	public abstract bool PushesInDirection
	{
		get;
	}

	public abstract bool IsPortal
	{
		get;
	}

	public abstract bool CanBeLeapt
	{
		get;
	}

	public abstract bool IsDispenser
	{
		get;
	}

	public abstract CellObjectType DispensedType
	{
		get;
	}

	/// <summary>
	/// Builds a new instance on each call, so two calls for one type give distinct objects. The
	/// four dispenser-like types grouped with default, and any unlisted value, return null, which
	/// callers have to handle.
	/// </summary>
	public static CellObjectRules GetRulesForCellObjectType (CellObjectType type)
	{
		switch(type)
		{
		case CellObjectType.LeapDispenser:
			return new LeapDispenserRules();
		case CellObjectType.FireWallDispenser:
			return new FireWallDispenserRules();
		case CellObjectType.TractorWallDispenser:
			return new TractorWallDispenserRules();
		case CellObjectType.DirectionalBlock:
			return new DirectionalBlockRules();
		case CellObjectType.PortalBlock:
			return new PortalBlockRules();
		case CellObjectType.BlocksCell:
			return new BlocksCellRules();
		case CellObjectType.FireWallDispensed:
			return new FireWallDispensedRules();
		case CellObjectType.LeapDispensed:
			return new LeapDispensedRules();
		case CellObjectType.TractorWallDispensed:
			return new TractorWallDispensed();
		case CellObjectType.SoilDispensed:
			return new SoilDispensedRules();
		case CellObjectType.CellDisplay:
			return new CellDisplayRules();
		case CellObjectType.EmptyCell:
			return new EmptyCellRules();
		case CellObjectType.DeepEmptyCell:
			return new DeepEmptyCellRules();
		case CellObjectType.DistructionDispenser:
		case CellObjectType.ConnectedDispenser:
		case CellObjectType.PushDispenser:
		case CellObjectType.StandUponOnly:
		default:
			return null;
		}
	}

	/// <summary>
	/// For a dispenser such as FireWallDispenserRules this returns the rules for its DispensedType,
	/// here FireWallDispensedRules. It returns null for a non-dispenser, or when the dispensed type
	/// has no mapping.
	/// </summary>
	public CellObjectRules GetRulesForDispensedType()
	{
		if( IsDispenser )
		{
			return GetRulesForCellObjectType(DispensedType);
		}

		return null;
	}
}
