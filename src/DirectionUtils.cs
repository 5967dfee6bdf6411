/*
 * Static helpers for the four grid directions: inverting them, converting directions to unit
 * vectors, picking them at random, and deriving the direction or adjacency between two cells from
 * their column as x and row as y.
 */
using UnityEngine;

public class DirectionUtils
{
	public static CellDirection InverseDirection(CellDirection direction) {
		switch (direction) {
		case CellDirection.Up:
			return CellDirection.Down;
		case CellDirection.Down:
			return CellDirection.Up;
		case CellDirection.Left:
			return CellDirection.Right;
		case CellDirection.Right:
			return CellDirection.Left;
		}
		return CellDirection.Invalid; 
	}
	
	public static string InverseDirectionToString(CellDirection direction) {
		switch (direction) {
		case CellDirection.Up:
			return "Down";
		case CellDirection.Down:
			return "Up";
		case CellDirection.Left:
			return "Right";
		case CellDirection.Right:
			return "Left";
		}
		return "Invalid"; 
	}
	
	/// <summary>
	/// Builds a fresh array on each call, so a caller may change it without affecting others.
	/// </summary>
	public static CellDirection[] ValidDirections {
		get {
			return new CellDirection[]{CellDirection.Up, CellDirection.Down, CellDirection.Left, CellDirection.Right};
		}
	}

	public static CellDirection DirectionBetweenCells(ICell A, ICell B) {
		return DirectionBetweenPoints(new Vector3(A.col,A.row), new Vector3(B.col,B.row));
	}

	/// <summary>
	/// Returns the dominant axis of a - b, pointing from a toward b: a=(3,0), b=(5,0) gives
	/// a-b=(-2,0), so Right. A tie between |x| and |y| takes the vertical branch, and equal points
	/// give Up.
	/// </summary>
	public static CellDirection DirectionBetweenPoints(Vector3 a, Vector3 b) {
		Vector3 direction = a - b;
		direction.Normalize();
		float deltaX = Mathf.Abs(direction.x);
		float deltaY = Mathf.Abs(direction.y);
		if (deltaX > deltaY) {
			if (direction.x > 0) {
				return CellDirection.Left;
			} else {
				return CellDirection.Right;
			}
		} else {
			if (direction.y > 0) {
				return CellDirection.Down;
			} else {
				return CellDirection.Up;
			}
		}
	}

	public static Vector3 Vector3InDirection(CellDirection dir) {
		switch (dir) {
		case CellDirection.Left:
			return new Vector3(-1,0,0);
		case CellDirection.Right:
			return new Vector3(1,0,0);
		case CellDirection.Up:
			return new Vector3(0,1,0);
		case CellDirection.Down:
			return new Vector3(0,-1,0);
		}
		return Vector3.zero;
	}

	public static Vector3 GetDeltaInDirection(CellDirection dir, float distance) {
		return Vector3InDirection(dir) * distance;
	}

	public static CellDirection[] GetRandomDirections() {
		CellDirection[] directions = ValidDirections;
		ListUtils.Shuffle(directions);
		return directions;
	}
	
	public static CellDirection RandomDirection() {
		return ListUtils.RandomItem(ValidDirections);
	}

	/// <summary>
	/// True for orthogonally adjacent cells and also for the same cell, where both deltas are zero;
	/// diagonals return false.
	/// </summary>
	public static bool AreCellsNeighbours(ICell a, ICell b) {
		int deltaRows = Mathf.Abs(a.row - b.row);
		int deltaCols = Mathf.Abs(a.col - b.col);
		if (deltaRows == 0 && deltaCols <= 1) {
			return true;
		}
		if (deltaCols == 0 && deltaRows <=1) {
			return true;
		}
		return false;
	}
}
