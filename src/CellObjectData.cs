using UnityEngine;
using System;

/// <summary>
/// Serialized description of one object on a cell. Height and direction are optional, and their
/// has-flags record whether they were ever set.
/// </summary>
[System.Serializable]
public sealed class CellObjectData
{
	[SerializeField] CellObjectType type;
	[SerializeField] int height;
	[SerializeField]bool hasHeight;
	[SerializeField] bool hasDirection;
	/// <summary>
	/// Invalid until assigned. The setter also sets hasDirection, so HasDirection shows the value
	/// was set explicitly.
	/// </summary>
	[SerializeField] CellDirection pushDirection = CellDirection.Invalid;

	public CellObjectData(CellObjectType type)
	{
		this.type = type;
	}
	
	CellObjectData(CellObjectData other)
	{
		type = other.type;
		height = other.height;
		hasHeight = other.hasHeight;
		pushDirection = other.pushDirection;
		hasDirection = other.hasDirection;
	}

	/// <summary>
	/// Compares the flags as well as the values, so an explicitly set height of 0 is not equal to a
	/// height never set.
	/// </summary>
	public bool Equals(CellObjectData other)
	{
		if (other == null || this.type != other.type || this.height != other.height || this.hasHeight != other.hasHeight || 
			this.pushDirection != other.pushDirection || this.hasDirection != other.hasDirection) {
			return false;
		}
		return true;
	}
	
	// Note, this CellObject could potentially be dirty (have changes made to it) if this CellData 
	// is retrieved from a live Board, unless the original CellObjectOwning the CellObjectData is
	// also tracked to ensure it was never altered since last call to CommitState().
	public CellObjectData Clone()
	{
		return new CellObjectData(this);
	}
	
	public CellObjectType Type {
		get {
			return this.type;
		}
		set {
			this.type = value;
		}
	}
	
	/// <summary>
	/// For PortalBlock, LevelBuilder reads this value as the portal pair id rather than as a
	/// height.
	/// </summary>
	public int Height {
		get {
			return this.height;
		}
		set {
			this.height = value;
			hasHeight = true;
		}
	}
	
	public bool HasHeight {
		get {
			return this.hasHeight;
		}
	}

	public CellDirection PushDirection {
		get {
			return this.pushDirection;
		}
		set {
			this.pushDirection = value;
			this.hasDirection = true;
		}
	}
	
	public bool HasDirection {
		get {
			return this.hasDirection;
		}
	}
}
