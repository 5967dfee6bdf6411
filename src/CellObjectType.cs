using System;

/// <summary>
/// Every kind of object a cell can hold. Level data stores it by value, so the order must not change.
/// </summary>
public enum CellObjectType {
	Invalid,
	CellDisplay,
	LeapDispenser,
	FireWallDispenser,
	TractorWallDispenser,
	LeapDispensed,
	FireWallDispensed,
	TractorWallDispensed,
	SoilDispensed,
	PortalBlock,
	DirectionalBlock,
	BlocksCell,
	EmptyCell,
	DeepEmptyCell,
	[Obsolete] DistructionDispenser,
	ConnectedDispenser,
	PushDispenser,
	[Obsolete] StandUponOnly
}
