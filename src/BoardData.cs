/*
 * Holds a serializable level layout: a rows-by-cols grid of CellData kept row-major in one array,
 * undo and restart limits, tutorial moves and identity fields. Init builds an all-unuseable grid,
 * whose cells are then read or replaced through GetCellData and SetCellData. CropOutEmptySides can
 * later shrink the grid to the bounding box of its useable cells. Clone deep-copies, Equals
 * compares only the grid, and LevelId is derived lazily by hashing the ToString text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class BoardData
{
	#region Constants

	public const int INFINITE = -1;

	#endregion

	/// <summary>
	/// One tutorial move between two cells; LevelBuilder uses only the first action and derives the
	/// hint direction from the two cell positions.
	/// </summary>
	[System.Serializable]
	public class TutorialAction
	{
		[SerializeField] public int fromRow;
		[SerializeField] public int fromCol;
		[SerializeField] public int toRow;
		[SerializeField] public int toCol;

		public TutorialAction Clone()
		{
			return new TutorialAction()
			{
				fromRow = this.fromRow,
				fromCol = this.fromCol,
				toRow = this.toRow,
				toCol = this.toCol
			};
		}
	}
	
	[SerializeField] int levelId;
	[SerializeField] int rows;
	[SerializeField] int cols;
	[SerializeField] int undoLimit;
	[SerializeField] int restartLimit;
	[SerializeField] CellData[] cells;
	[SerializeField] TutorialAction[] tutorialActions;
	[SerializeField] Guid levelGuid = Guid.Empty;
	[SerializeField] int levelRevisionNumber = -1;
	
	[SerializeField] DifficultyRatingType difficultyRating = DifficultyRatingType.UNRATED;

	public enum DifficultyRatingType
	{
		UNRATED = 0,
		EASY = 1,
		MID = 2,
		HARD = 3,
		SUPER_HARD = 4
	}
	
	public DifficultyRatingType DifficultyRating {
		get {
			return difficultyRating;
		}
		set {
			difficultyRating = value;
		}
	}

	public int LevelId {
		get {
			// A stored id of zero means derive it: SHA-256 of the UTF-8 ToString grid, with the
			// first four hash bytes read as an int by BitConverter. The value is then cached, so
			// later cell edits leave it unchanged.
			if (levelId == 0) {
				levelId = BitConverter.ToInt32(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(this.ToString())), 0);
			}
			return levelId;
		}
	}

	/// <summary>
	/// Deep copy of the grid and tutorial actions; a null tutorial array stays null, but cells must
	/// already exist. levelId is not copied, so the clone derives its own on first read.
	/// </summary>
	public BoardData Clone()
	{
		BoardData clone = new BoardData();
		clone.levelGuid = this.levelGuid;
		clone.levelRevisionNumber = this.levelRevisionNumber;
		clone.rows = this.rows;
		clone.cols = this.cols;
		clone.undoLimit = this.undoLimit;
		clone.restartLimit = this.restartLimit;
		if (this.tutorialActions != null) {
			clone.tutorialActions = new TutorialAction[this.tutorialActions.Length];
			for (int i = 0; i < this.tutorialActions.Length; i++) {
				clone.tutorialActions [i] = this.tutorialActions [i].Clone ();
			}
		}
		clone.cells = new CellData[this.cells.Length];
		for (int i = 0; i < this.cells.Length; i++) {
			clone.cells[i] = this.cells[i].Clone();
		}
		return clone;
	}

	/// <summary>
	/// Only dimensions and cells, in index order, are compared; guid, revision, limits, tutorial
	/// actions and rating are ignored.
	/// </summary>
	public bool Equals(BoardData other)
	{
		if (other == null || this.rows != other.rows || this.cols != other.cols) {
			return false;
		}
		
		for (int i = 0; i < cells.Length; ++i) {
			if (!cells[i].Equals(other.cells[i])) {
				return false;
			}
		}
		return true;
	}


	/// <summary>
	/// Tallies objects by type over useable cells only, since an unuseable cell's CellObjects logs
	/// and returns null; each object does a linear search of the list, and entries follow the order
	/// each type is first met.
	/// </summary>
	public List<ObjectCacheTargets> GetCellObjectCounts()
	{
		List<ObjectCacheTargets> counts = new List<ObjectCacheTargets>();
		
		foreach (CellData cell in cells) {
			if (cell.Useable) {
				foreach (CellObjectData cdata in cell.CellObjects) {
					bool foundInList = false;
					for (int i = 0; i < counts.Count && !foundInList; ++i) {
						ObjectCacheTargets objectCount = counts[i];
						if (objectCount.forType == cdata.Type) {
							foundInList = true;
							objectCount.count++;
						}
					}
					
					if (!foundInList) {
						ObjectCacheTargets newObjectCount = new ObjectCacheTargets();
						newObjectCount.forType = cdata.Type;
						newObjectCount.count = 1;
						counts.Add(newObjectCount);
					}
				}
			}
		}
		
		return counts;
	}

	/// <summary>
	/// Meant for a fresh instance: a repeat call only logs, then overwrites everything. Each
	/// position gets a new CellData, unuseable with depth 1.
	/// </summary>
	public void Init(int rows, int cols, int undoLimit, int restartLimit, List<TutorialAction> tutorialActions)
	{
		if (this.cells != null) {
			Debug.LogError("Init being called, but I appear to already have been initialised");
		}
		this.rows = rows;
		this.cols = cols;
		this.undoLimit = undoLimit;
		this.restartLimit = restartLimit;
		
		if (tutorialActions != null) {
			this.tutorialActions = new TutorialAction[tutorialActions.Count];
			tutorialActions.CopyTo (this.tutorialActions, 0);
		} else {
			this.tutorialActions = null;
		}
		
		cells = new CellData[rows*cols];
		for (int y = 0; y < rows; ++y) {
			for (int x = 0; x < cols; ++x) {
				cells[GetCellIndex(y,x)] = new CellData(y,x);
			}
		}
	}

	#region Properties

	public int LevelRevisionNumber {
		get {
			return this.levelRevisionNumber;
		}
		set {
			this.levelRevisionNumber = value;
		}
	}
	
	public Guid LevelGuid {
		get {
			return this.levelGuid;
		}
		set {
			this.levelGuid = value;
		}
	}
	
	public int Rows {
		get {
			return rows;
		}
	}
	
	public int Cols {
		get {
			return cols;
		}
	}

	public int UndoLimit {
		get {
			return this.undoLimit;
		}
	}
	public int RestartLimit {
		get {
			return this.restartLimit;
		}
	}

	public bool AreHandyHintsEnabled {
		get {
			return tutorialActions != null && tutorialActions.Length > 0;
		}
	}

	public TutorialAction[] TutorialActions {
		get {
			return tutorialActions;
		}
	}

	#endregion

	/// <summary>
	/// Scans toward the named side and returns the first useable cell met: Down gives the lowest
	/// row, Up the highest row, Right the lowest column, Left the highest column; null if no cell
	/// is useable.
	/// </summary>
	CellData GetFirstUseableFromDirection(CellDirection dir) {
		switch (dir) {
		case CellDirection.Up: // start at the end and iterate backwards until we taste a true value
			for (int i = cells.Length - 1; i >= 0; --i) {
				if (cells[i].Useable) {
					return cells[i];
				}
			}
			break;
		case CellDirection.Down: // start at the beginning and iterate until we taste a true value
			for (int i = 0; i < cells.Length; ++i) {
				if (cells[i].Useable) {
					return cells[i];
				}
			}
			break;
		case CellDirection.Left: // we loop backwards on x, but forwards on y
			for (int i = cols - 1; i >=0; --i) {
				for (int j = 0 ; j < rows ; ++j) {
					if (GetCellData(j,i).Useable) {
						return GetCellData(j,i);
					}
				}
			}
			break;
		case CellDirection.Right: // we loop forwards on x and forwards on y
			for (int i = 0; i < cols; ++i) {
				for (int j = 0 ; j < rows ; ++j) {
					if (GetCellData(j,i).Useable) {
						return GetCellData(j,i);
					}
				}
			}
			break;
		}
		return null;
	}
	
	
	/// <summary>
	/// Example: 5 rows by 4 cols with useable cells only in rows 1-3 and cols 0-2 shaves top 1,
	/// bottom 5-1-3=1, left 0, right 4-1-2=1, leaving a 3x3 grid and returning 3. Unuseable cells
	/// inside that box stay.
	/// </summary>
	public int CropOutEmptySides()
	{
		CellData firstDown = GetFirstUseableFromDirection(CellDirection.Down);
		// With no useable cell the grid is left unchanged; once one exists, the three scans below
		// cannot return null.
		if (firstDown == null) {
			return 0;
		}
		
		CellData firstUp = GetFirstUseableFromDirection(CellDirection.Up);
		CellData firstRight = GetFirstUseableFromDirection(CellDirection.Right);
		CellData firstLeft = GetFirstUseableFromDirection(CellDirection.Left);
		
		int topRowsShaved = firstDown.Row; // note, grids are oriented down in terms of rows
		int bottomRowsShaved = (rows - 1 - firstUp.Row);
		int leftColsShaved = firstRight.Col;
		int rightColsShaved = cols - 1 - firstLeft.Col;
		
		int startCol = leftColsShaved;
		int startRow = topRowsShaved;
		
		int interiorCols = cols - (leftColsShaved + rightColsShaved);
		int interiorRows = rows - (topRowsShaved + bottomRowsShaved);
		
		CellData[] newCells = new CellData[interiorRows*interiorCols];
		
		for (int y = 0; y < interiorRows; ++y) {
			for (int x = 0; x < interiorCols; ++x) {
				int offsetRow = startRow + y;
				int offsetCol = startCol + x;
				int newIndex = x + y * interiorCols;
				// Cells are moved, not copied, and get their new coordinates, so outside
				// references to them see the new Row and Col.
				newCells[newIndex] = cells[GetCellIndex(offsetRow, offsetCol)];
				newCells[newIndex].Row = y;
				newCells[newIndex].Col = x;
			}
		}
		
		// Width changes only after the loop, because GetCellIndex above must still use the old
		// cols.
		rows = interiorRows;
		cols = interiorCols;
		cells = newCells;

		return topRowsShaved + bottomRowsShaved + leftColsShaved + rightColsShaved;
	}
	
	public CellData GetCellData(int row, int col)
	{
		if (row < 0 || row >= rows || col < 0 || col >= cols) {
			Debug.LogError("Invalid row and col: " + row + ", " + col + " for board [" + rows + ", " + cols + "]");
		}
		return cells[GetCellIndex(row, col)];
	}
	
	public void SetCellData(CellData data, int row, int col)
	{
		if (row < 0 || row >= rows || col < 0 || col >= cols) {
			Debug.LogError("Invalid row and col: " + row + ", " + col + " for board [" + rows + ", " + cols + "]");
		}
		cells[GetCellIndex(row, col)] = data;
	}
	
	/// <summary>
	/// One symbol per cell (two or more for heights of 10 and up), each row ending in a newline;
	/// LevelId hashes this text, so changing CellData.ToString changes derived ids.
	/// </summary>
	public override string ToString()
	{
		String repString = string.Empty;
		for (int row = 0 ; row < Rows ; ++row) {
			for (int col = 0 ; col < Cols ; ++col) {
				repString += GetCellData(row, col).ToString();
			}
			repString += "\n";
		}
		return repString;
	}
	
	int GetCellIndex(int row, int col)
	{
		// Example with 5 cols: row 2, col 3 gives 3 + 2*5 = 13.
		return col + row * cols;
	}
}
