/*
 * Keeps a grid of cells centred on the world origin, converts between world positions and
 * row/column coordinates, and gives out temporary virtual cells for coordinates outside the grid.
 * While playing, a static accessor finds the single scene instance and initialises it on first
 * use. RebuildCells recalculates the geometry and fills every slot with a new RealCell.
 * TearDownBoard returns initialised cell objects to ObjectCache, rebuilds empty cells and stops
 * progress monitoring. Commit, undo and restart go to a BoardHistory that is recreated on every
 * rebuild, and undo and restart raise static events once the history has changed.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(LevelBuilder))]
public class Board : MonoBehaviour, IBoard
{
	/// <summary>
	/// Cell size in world units. RebuildCells derives the half sizes and board extents from these
	/// values, so a change only takes effect at the next rebuild.
	/// </summary>
	public float cellWidth = 44;
	public float cellHeight = 44;
	
	/// <summary>
	/// Upper limits enforced in RebuildCells: a requested size larger than these is clipped to
	/// them.
	/// </summary>
	public int maxBoardCols = 6;
	public int maxBoardRows = 8;
	private LevelProgressMonitor progressMonitor;
	
	private int colsWide = 6;
	/// <summary>
	/// Count of dispensed objects that have landed. TearDownBoard and PerformRestart set it back to
	/// zero, but PerformUndo does not.
	/// </summary>
	public int numDispensedLanded {get; private set;}

	public void IncrementNumDispensedLanded() {
		numDispensedLanded++;
	}

	private void ResetNumDispensedLanded() {
		numDispensedLanded = 0;
	}

	public void DecrementNumDispensedLanded() {
		// Each decrement must follow an earlier increment; the assert checks that the count is
		// still positive before it is lowered.
		D.Assert(numDispensedLanded > 0, "We're attempting to subtract numDispensedLanded more times than we're adding to it!");
		numDispensedLanded--;
	}
	
	private bool initialised;
	private int rowsHigh = 8;
	
	private float boardWidth;
	private float boardHeight;
	private float left;
	private float right;
	private float top;
	private float bottom;
	private float halfCellWidth;
	private float halfCellHeight;
	
	private BoardHistory boardHistory;
	
	private Cell[,] cells;
	
	private static Board instance = null;
	
	/// <summary>
	/// While playing, the first read finds the Board in the scene, caches it and initialises it. In
	/// the editor every read searches again and never touches the cached instance.
	/// </summary>
	public static Board board {
		get {
			if (Application.isPlaying) {
				if (instance == null){
					instance = FindObjectOfType(typeof(Board)) as Board;
					instance.Initialise();
				}
				return instance;
			} else {
				// not playing - must be editing so we don't want to change the instance at all
				return FindObjectOfType(typeof(Board)) as Board;
			}
		}
	}
	
	public Vector3 GetCellPosition(int row, int col) {
		// Cell centres sit half a cell in from the left and bottom edges. With 6 columns of width
		// 44, left is -132, so column 0 is centred at -132 + 22 = -110 and column 5 at 220 - 132 +
		// 22 = 110.
		float x = col * cellWidth + left + halfCellWidth;
		float y = row * cellHeight + bottom + halfCellHeight;
		return new Vector3(x, y, 0);
	}
	
	public Vector3 GetCellPosition(Coords coords) {
		return GetCellPosition(coords.row, coords.col);
	}
	
	public bool IsOnCell(Vector3 worldPosition) {
		// The edges are inclusive, so a point lying exactly on the border counts as on the board.
		return worldPosition.x >= left && worldPosition.x <= right && worldPosition.y >= bottom && worldPosition.y <= top;
	}
	
	public Coords GetCellCoords(Vector3 worldPosition) {
		float offsetX = worldPosition.x - left - halfCellWidth;
		float offsetY = worldPosition.y - bottom - halfCellHeight;
		// Rounding to the nearest whole number reverses GetCellPosition. With the layout above, x
		// = -89 gives an offset of 21, and 21/44 ≈ 0.48 rounds to column 0; x = -87 gives 23/44 ≈
		// 0.52, which rounds to column 1. Points off the board give negative or too-large indices,
		// and GetCell turns those into virtual cells.
		int col = Mathf.RoundToInt(offsetX / cellWidth);
		int row = Mathf.RoundToInt(offsetY / cellHeight);
		return new Coords(row, col);
	}
	
	public ICell GetCell(int row, int col) {		
		// Coordinates outside the grid get a new base Cell on every call, and it is not stored.
		// Its IsReal is false, and its content members assert or log errors.
		if (row < 0 || row >= rowsHigh || col < 0 || col >= colsWide) {
			// We're on the edge of the board - return a virtual cell:
			return GetVirtualCell(row, col);
		}
		return cells[row, col];
	}
	
	public ICell GetCell(Vector3 worldPosition) {
		Coords coords = GetCellCoords(worldPosition);
		return GetCell(coords.row, coords.col);
	}
	
	public bool IsAnythingDispensing() {		
		// Goes through the static accessor and scans the whole grid on every call, stopping at the
		// first dispenser that is dispensing.
		List<Dispenser> dispensers = board.GetCellObjectsOfType<Dispenser>();
		foreach (Dispenser dispenser in dispensers) {
			if (dispenser.IsDispensing) {			
				return true;			
			}
		}
		return false;
	}
	
	public bool IsCellWithinBounds(ICell cell) {
		if (cell.row < 0 || cell.row >= Rows) return false;
		if (cell.col < 0 || cell.col >= Cols) return false;
		return true;
	}
	
	//-- IBoard --//
	
    public float BoardHeight {get{return boardHeight;}}
    public float BoardWidth {get{return boardWidth;}}
	public Vector2 Size {get{return new Vector2(BoardWidth, BoardHeight);}}
	public int Rows {get{return rowsHigh;}}
	public int Cols {get{return colsWide;}}
	
	public bool HasInitialised { get { return initialised; } }

	public bool Contains(ICellObject co) {
		// Before the first rebuild cells is null, and this returns false instead of scanning.
		// Matching is by reference.
		if (cells == null) {
			return false;
		}
		for(int r = 0; r < rowsHigh; r++) {
			for(int c = 0; c < colsWide; c++) {
				ICell cell = GetCell(r, c);
				ICellObject[] cellObjects = cell.GetCellObjects();
				foreach(ICellObject o in cellObjects) {
					if (o == co) {
						return true;
					}
				}
			}
		}		
		return false;
	}

	/// <summary>
	/// Cells are visited from row 0 (the bottom) and column 0 upward, so the results come in that
	/// order. The foreach casts every object to CellObject.
	/// </summary>
	public List<T> GetCellObjectsOfType<T>() where T : CellObject {
		List<T> found = new List<T>();
		for(int r = 0; r < rowsHigh; r++) {
			for(int c = 0; c < colsWide; c++) {
				ICell cell = GetCell(r, c);
				ICellObject[] cellObjects = cell.GetCellObjects();
				foreach(CellObject o in cellObjects) {
					if (o is T) {
						found.Add(o as T);
					}
				}
			}
		}		
		return found;
	}
	
	//-- Board --//
	
	public void TearDownBoard() {
		// The landed count is reset first. Objects whose Initialised is false stay where they are
		// instead of going back to ObjectCache, and the rebuild below then discards the old cells.
		ResetNumDispensedLanded();
		// Return all the cell objects back to the cell object cache:
		for(int r = 0; r < rowsHigh; r++) {
			for(int c = 0; c < colsWide; c++) {
				ICell cell = GetCell(r, c);
				ICellObject[] cellObjects = cell.GetCellObjects();
				foreach(CellObject o in cellObjects) {
					if (o.Initialised) {
						ObjectCache.Return(o);
					}
				}
			}			
		}	
		RebuildCells(rowsHigh, colsWide);
		progressMonitor.StopMonitoring();
	}
	
	public void RebuildCells(int rows, int cols) {
		// Each rebuild starts with an empty history, so undo cannot roll back into the states of
		// an earlier board.
		boardHistory = new BoardHistory();
		cells = null;
		halfCellWidth = cellWidth / 2;
		halfCellHeight = cellHeight / 2;
		// Enforce the maximum number of rows/columns:
		colsWide = Mathf.Min(cols, maxBoardCols);
		rowsHigh = Mathf.Min(rows, maxBoardRows);
		
		boardWidth = colsWide * cellWidth;
		boardHeight = rowsHigh * cellHeight;
		
		right = boardWidth /  2;
		left = -right;
		top = boardHeight / 2;
		bottom = -top;
		// Must run last, because cell positions depend on left, bottom and the half sizes set
		// above.
		BuildCells();
	}

    /// <summary>
    /// Subscribed to LevelBuilder.boardLoadedEvent in Awake. It commits the newly loaded layout to
    /// the history.
    /// </summary>
    public void LevelLoaded()
    {
        CommitBoardState();
    }

	public void CommitBoardState() {
		boardHistory.CommitState();
	}
	
	public bool CanPerformUndo() {
		// Undo is refused while LevelProgressMonitor reports that the level is completing, even if
		// history exists.
		return boardHistory.HasHistory() && !LevelProgressMonitor.IsLevelCompleting();
	}

	public void InteruptLevelCompletion() {
		progressMonitor.InteruptLevelCompletion();
	}

	public void ForceLevelCompletion(int nextLevelIndexOffset) {
		progressMonitor.ForceLevelCompletion(nextLevelIndexOffset);
	}

	public bool IsLevelForceCompleting {
		get {
			return progressMonitor.IsLevelForceCompleting;
		}
	}	

	public static event System.Action OnPerformUndo;
	public void PerformUndo() {
		// The rollback happens before OnPerformUndo fires, so handlers see the restored state.
		boardHistory.Rollback();
        if (OnPerformUndo != null)
        {
            OnPerformUndo();
        }
	}

	public static event System.Action OnPerformRestart;
	public void PerformRestart() {
		boardHistory.Restart();
		// Unlike undo, a restart also sets the landed count back to zero.
		ResetNumDispensedLanded();
        if (OnPerformRestart != null)
        {
            OnPerformRestart();
        }
	}
	
	//-- Internal initialise and destruction --//
	
	private Cell GetVirtualCell(int row, int col) {
		// The cell is placed where the grid would put it: row -1 is centred 22 units below the
		// bottom edge when cells are 44 high.
		return new Cell(this, new Coords(row, col), GetCellPosition(row, col));
	}
	
	/// <summary>
	/// Can run twice, once from Awake and once from the static accessor if instance is still null.
	/// It rebuilds with the current rowsHigh and colsWide, which are 8 and 6 before any other
	/// rebuild.
	/// </summary>
	private void Initialise() {
		instance = this;
		progressMonitor = GetComponent<LevelProgressMonitor>();
		initialised = true;
		RebuildCells(rowsHigh, colsWide);		
	}
	
	protected void Awake() {
		// Setting instance before Initialise means a later accessor read does not initialise the
		// board a second time.
		instance = this;
		Initialise();
        LevelBuilder.boardLoadedEvent += LevelLoaded;
	}	
	
	protected void OnDestroy() {
		// CleanUp runs on both destroy and quit, so a quit followed by destruction tears the board
		// down twice.
		CleanUp();
        LevelBuilder.boardLoadedEvent -= LevelLoaded;
	}
	
	protected void OnApplicationQuit() {
		CleanUp();
	}
	
	/// <summary>
	/// TearDownBoard rebuilds the cells, and the lines after it then clear them. With rowsHigh and
	/// colsWide at 0, a later Initialise builds a 0-by-0 grid until RebuildCells is called with
	/// real sizes.
	/// </summary>
	private void CleanUp() {
		TearDownBoard();
		instance = null;
		cells = null;
		initialised = false;
		halfCellWidth = halfCellHeight = right = left = top = bottom = boardWidth = boardHeight = 0;
		colsWide = rowsHigh = 0;
	}
	
	private void BuildCells() {
		// Every in-range slot gets a RealCell, so GetCell only returns a base Cell for coordinates
		// outside the grid.
		cells = new Cell[rowsHigh, colsWide];
		for(int r = 0; r < rowsHigh; r++) {
		    for(int c = 0; c < colsWide; c++) {
		        cells[r,c] = new RealCell(this, new Coords(r, c), GetCellPosition(r, c));
		    }   
		}
	}
}
