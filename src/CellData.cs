/*
 * Describes one grid cell of a level: its coordinates, depth, whether it is useable, whether the
 * solver ignores it, and an ordered array of CellObjectData. Useable gates the objects: switching
 * it empties the array, adding to an unuseable cell logs an error, and reading CellObjects from
 * one returns null. ToString gives the short symbol that BoardData joins into its grid text.
 */
using UnityEngine;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

[System.Serializable]
public class CellData
{
	[SerializeField] int row;
	[SerializeField] int col;
	[SerializeField] int depth;
	[SerializeField] bool useable;
	[SerializeField] bool isIgnoredBySolver;
	[SerializeField] CellObjectData[] cellObjects;
	
	/// <summary>
	/// New cells start unuseable with depth 1 and an empty object array, so the array is non-null
	/// after construction.
	/// </summary>
	public CellData(int row, int col) {
		this.row = row;
		this.col = col;
		depth = 1;
		cellObjects = new CellObjectData[0]; // nothing.. we are not useable yet (we might not ever be useable!)
	}
	
	public CellData() : this(0,0) {}

	// Note, this CellObject could potentially be dirty (have changes made to it) if this CellData 
	// is retrieved from a live Board, unless the original CellObjectOwning the CellObjectData is
	// also tracked to ensure it was never altered since last call to CommitState().
	public CellData Clone()
	{
		CellData data = new CellData();
		data.row = this.row;
		data.col = this.col;
		data.depth = this.depth;
		// Useable is set through the property before the objects are copied, because changing it
		// replaces the object array with an empty one and would discard the copies.
		data.Useable = this.useable;
		data.IsIgnoredBySolver = this.isIgnoredBySolver;
		
		if (this.cellObjects != null) {
			data.cellObjects = new CellObjectData[this.cellObjects.Length];
			for (int i = 0; i < this.cellObjects.Length; i++) {
				data.cellObjects [i] = this.cellObjects [i].Clone ();
			}
		}
		
		if (this.useable && this.cellObjects == null) {
			Debug.LogError ("How am I useable but my cell objects are null????");
		}
		return data;
	}

	/// <summary>
	/// Objects are compared pairwise by position, so the same objects in a different order count as
	/// unequal.
	/// </summary>
	public bool Equals(CellData other)
	{
		if (other == null || this.row != other.row || this.col != other.col || this.depth != other.depth ||
			this.useable != other.useable || this.isIgnoredBySolver != other.isIgnoredBySolver) {
			return false;
		}
		
		if (this.cellObjects.Length != other.cellObjects.Length) {
			return false;
		}
		for (int i = 0; i < this.cellObjects.Length; ++i) {
			if (!this.cellObjects[i].Equals(other.cellObjects[i])) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Grows the array by one per call, keeping insertion order. The null and unuseable checks only
	/// log; the data is still appended.
	/// </summary>
	public void AddCellObjectData(CellObjectData data) {
		if (data == null) {
			Debug.LogError("You should not be adding null data to a celldata");
		}
		if (!useable) {
			Debug.LogError("You cannot add CellObjectData to an unuseable cell");
		}
		CellObjectData[] oldCellObjects = cellObjects;
		cellObjects = new CellObjectData[oldCellObjects.Length+1];
		oldCellObjects.CopyTo(cellObjects, 0);
		cellObjects[cellObjects.Length-1] = data;
	}
	
	#region Properties
	
	public int Row {
		get {
			return row;
		}
		set {
			row = value;
		}
	}

	public int Col {
		get {
			return col;
		}
		set {
			col = value;
		}
	}

	public int Depth {
		get {
			return depth;
		}
		set {
			depth = value;
		}
	}

	/// <summary>
	/// Returns a read-only wrapper over the current array, not a copy.
	/// </summary>
	public ReadOnlyCollection<CellObjectData> CellObjects {
		get {
			if (!useable) {
				Debug.LogError ("An unuseable cell has no cell objects");
				return null;
			}
			return new ReadOnlyCollection<CellObjectData> (cellObjects);
		}
	}

	public bool Useable {
		get {
			return useable;
		}
		// Only a real change resets the objects: setting the current value keeps them, while
		// toggling either way empties the array.
		set {
			if (useable != value) {
				useable = value;
				cellObjects = new CellObjectData[0];
			}
		}
	}

	public bool IsIgnoredBySolver {
		get {
			return isIgnoredBySolver;
		}
		set {
			isIgnoredBySolver = value;
		}
	}

	#endregion
	
	public bool Contains(CellObjectType type) {
		foreach (CellObjectData data in cellObjects) {
			if (data.Type == type) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Unuseable shows '#', useable '-'. A dispenser replaces that with the highest height among
	/// the cell's height-bearing objects, so a LeapDispenser of height 3 prints 3; otherwise
	/// dispensed objects print 'd' or 'B', checked in that order.
	/// </summary>
	public override String ToString()
	{
		String stringRep = useable ? "-": "#";
		bool containsDispenser = false;
		bool containsDispensed = false;
		bool containsDispensedFireWall = false;
		int dispenserHeight = 0;
		foreach (CellObjectData cellObject in cellObjects) {
			containsDispenser |= cellObject.Type == CellObjectType.LeapDispenser || cellObject.Type == CellObjectType.FireWallDispenser || cellObject.Type == CellObjectType.TractorWallDispenser;
			containsDispensed |= cellObject.Type == CellObjectType.LeapDispensed;
			containsDispensedFireWall |= cellObject.Type == CellObjectType.FireWallDispensed || cellObject.Type == CellObjectType.TractorWallDispensed;
			if (cellObject.HasHeight && cellObject.Height > dispenserHeight) {
				dispenserHeight = cellObject.Height;
			}
		}
		if (containsDispenser) {
			stringRep = dispenserHeight.ToString();
		} else if (containsDispensed) {
			// this block never does anything because we are never saving boards with dispensed objects in 
			// them, we instead delete these when we save
			stringRep = "d"; 
		} else if (containsDispensedFireWall) {
			// ditto, see above.
			stringRep = "B";
		}
		return stringRep;
	}
}
