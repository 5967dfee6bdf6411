/*
 * Base cell that stores its coordinates, its world position and its owning Board. It finds
 * neighbours by asking the board for the adjacent coordinates. Plain instances act as virtual
 * cells beyond the board edge: their content members assert or log errors and return empty
 * defaults, while RealCell overrides them with real storage.
 */
using UnityEngine;

public class Cell : ICell  {
	
    private Coords _coords;
    public Coords coords {get{return _coords;}}
    
    public int row { get { return _coords.row; } }
    public int col { get { return _coords.col; } }
    

    private Vector3 _position;
    public Vector3 position { get { return _position; } }

    private Board board;
    
    /// <summary>
    /// Up means row + 1, which matches Board, where higher rows have larger y. Each access asks
    /// Board.GetCell again, so a neighbour past the edge is a new virtual cell every time.
    /// </summary>
    public ICell up {get{return board.GetCell(row + 1, col);}}
    public ICell down {get{return board.GetCell(row - 1, col);}}
    public ICell left {get{return board.GetCell(row, col - 1);}}
    public ICell right {get{return board.GetCell(row, col + 1);}}

	public ICell GetNeighbourInDirection(CellDirection dir) {
		switch (dir) {
			case CellDirection.Up: return up;
			case CellDirection.Down: return down;
			case CellDirection.Left: return left;
			case CellDirection.Right: return right;
			// Invalid or unknown directions log an error and return null, unlike the four valid
			// directions.
			case CellDirection.Invalid:
			default:
				Debug.LogError("You cannot get a cell in an invalid direction");
				return null;
		}
	}

	public Cell(Board board, Coords coords, Vector3 position) {
		this.board = board;
		this._coords = coords;	
		this._position = position;
	}

	/// <summary>
	/// RealCell overrides this to true, so IsReal is how callers tell on-board cells from virtual
	/// ones.
	/// </summary>
	public virtual bool IsReal {
		get { return false; }
	}
	
	/// <summary>
	/// A virtual cell holds no objects, so these defaults assert and then return false, 0, a
	/// default value or null.
	/// </summary>
	public virtual bool IsFull { get { D.Assert(false, "Generic Cell"); return false; } }		
	public virtual int NumCellObjects { get { D.Assert(false, "Generic cell!"); return 0; } }
	
	public virtual bool Contains(CellObject obj) { D.Assert(false, "Generic Cell"); return false; }
	
	public virtual bool Contains<T>() where T : CellObject { D.Assert(false, "Generic cell"); return false; }
	
	public virtual T GetCellObject<T>() where T : CellObject { D.Assert(false, "Generic Cell"); return default(T); }
	
	public virtual T[] GetCellObjects<T>() where T : CellObject { D.Assert(false, "Generic Cell"); return null; }
	
	public virtual ICellObject GetCellObjectOfType(CellObjectType type) { D.Assert(false, "Generic cell"); return null; }
	
	public virtual void AddCellObject(CellObject obj) { D.Assert(false, "You cannot add items to a generic cell"); }
	
	public virtual void RemoveCellObject(CellObject obj) { D.Assert(false, "You cannot remove items from a generic cell"); }
	
	public virtual ICellObject[] GetCellObjects() { D.Assert(false, "A generic cell has no objects."); return null; }
	
	/// <summary>
	/// Virtual cells always read as unusable, and setting the value only asserts.
	/// </summary>
	public virtual bool Useable { get { return false; } set { D.Assert(false, "Generic cells cannot become useable"); } }
	
	public virtual int AvailableDepth { get { Debug.LogError("Virtual cells never have any available depth!"); return 0; } }
	
	public virtual int Depth { get { Debug.LogError("Virtual cells have no depth!!!"); return 0; } set { Debug.LogError("You cannot set the depth of a virtual cell!!!"); } }
	
	/// <summary>
	/// Returns 0 silently, while Depth and AvailableDepth log an error on a virtual cell.
	/// </summary>
	public virtual int DisplayDepth { get { return 0; } }	
}
