/*
 * On-board cell that Board builds for every grid slot. It holds cell objects in insertion order, a
 * usability flag and a depth capacity. Lookups scan the list and return the first match.
 * AvailableDepth and DisplayDepth both subtract space-taking objects from depth, but judge them
 * differently: one asks Solver.CellObjectConsumesSpace, the other each object's OccupiesCell and
 * ShouldDisplayOccupation.
 */
using UnityEngine;
using System.Collections.Generic;

public class RealCell : Cell {
	
	private bool useable = false;
	/// <summary>
	/// Duplicates are allowed: AddCellObject does not check, and RemoveCellObject removes only the
	/// first occurrence.
	/// </summary>
	private List<CellObject> cellObjects = new List<CellObject>();
	
	private int depth = 1;
	
	public RealCell(Board board, Coords coords, Vector3 position) : base(board, coords, position) {
	}
	
	// --ICell-- //
	
	public override bool Contains (CellObject obj) {
		return cellObjects.Contains(obj);
	}
	
	public override bool Contains<T>() {
		// True when any object is of type T or a type derived from it.
		return GetCellObject<T>() != null;
	}
	
	public override T GetCellObject<T>() {		
		foreach(CellObject obj in cellObjects) {
			if (obj is T) {
				return obj as T;
			}
		}
		return null;
	}

	public override T[] GetCellObjects<T>() {
		List<T> found = new List<T>();
		foreach (CellObject obj in cellObjects) {
			if (obj is T) {
				found.Add(obj as T);
			}
		}
		return found.ToArray();
	}
	
	public override ICellObject GetCellObjectOfType(CellObjectType type) {
		foreach (CellObject obj in cellObjects) {
			if (obj.type == type) {
				return obj;
			}
		}
		return null;
	}
	
	public override bool IsFull {
		// Full once space-taking objects reach or exceed depth. Depth 1 with one such object
		// leaves 0, so the cell is full.
		get { return AvailableDepth <= 0; }
	}
	
	public override void AddCellObject(CellObject obj) {
		cellObjects.Add(obj);
	}
	
	public override void RemoveCellObject(CellObject obj) {
		cellObjects.Remove(obj);
	}
	
	public override int NumCellObjects { get {return cellObjects.Count;} }
	
	public override ICellObject[] GetCellObjects() {
		// Returns a new array, so a caller can loop over it while objects are added to or removed
		// from this cell.
		return cellObjects.ToArray();
	}
	
	public override bool Useable {
		get { return useable; }
		set { useable = value;}
	}
		
	public override int Depth { get { return depth; } set { depth = value;} }

	public override int AvailableDepth {
		get {
			// Here we use the Solver to determine the number of objects which consume space - uses optimal depth.
			
			int consumingCellObjects = 0;
			foreach (CellObject obj in cellObjects) {
				if (Solver.CellObjectConsumesSpace(obj)) {
					consumingCellObjects++;
				}
			}
			
			// Not clamped: depth 2 with three space-taking objects gives -1, and IsFull is still
			// true.
			return depth - consumingCellObjects;
		}
	}

	public override int DisplayDepth {
		get {
			// Here we use the DisplayCalculator to obtain the number of cell objects which should be displayed as visually occupying
			// the cell.  - uses the actual current depth
            int consumingCellObjects = 0;
            foreach (CellObject obj in cellObjects)
            {
                if (obj.OccupiesCell && obj.ShouldDisplayOccupation())
                {
                    consumingCellObjects++;
                }
            }
            // Can differ from AvailableDepth when an object occupies the cell but should not
            // display that occupation.
            return depth - consumingCellObjects;
		}
	}

	public override bool IsReal {
		get {
			return true;
		}
	}
}
