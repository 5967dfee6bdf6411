/*
 * Base for objects a dispenser puts on the board, which slide past directional blocks to a resting
 * cell. DoInitialisation registers the object with its nearest cell as both home and current cell.
 * SetCell and MoveThroughCells move it, and SetCell keeps a stack of the cells it has left.
 * GetSavedState and RestoreSavedState store cells as coordinates and rebuild them. The state
 * property and ShouldDisplayOccupation both come from the moving flag, the home-cell check and the
 * displayed-crush flag, and zDepth picks a z layer from motion and cell depth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(SnapToCell))]
public abstract class Dispensed : CellObject {

	public int landOrder { get; protected set; }

	public Easing.EasingType moveEase = Easing.EasingType.Cubic;

	public float zDepthTwoDeep = 10;
	public float zDepthOneDeep = -50;
	public float zDepthMoving = -100;

	public float additiveCrushedZDepth = 1;

	public CellDirection slideDirection = CellDirection.Invalid;

    public PlaySound soundToPlayOnLand;
    public PlaySound soundToPlayWhenCrushed;

	/// <summary>
	/// Holds the cells left behind, newest on top. PushCell adds the old current cell before each
	/// move.
	/// </summary>
	private Stack<Cell> cellHistory = new Stack<Cell>();
	//the depth of the cell color in the stack, in cell units.
	private int cellDepth = 2;

	//this reflects the state of the object so when things are put back in their previous state
	//it can restored what it was doing before. 
	private Cell homeCell;
	/// <summary>
	/// The cell that currently lists this object. DoInitialisation and SetCell add the object to
	/// it, and DoReset, SetCell and RestoreSavedState remove it, so additions and removals must
	/// stay paired.
	/// </summary>
	private Cell currCell;
	/// <summary>
	/// Set for the length of a move and cleared when it lands or on reset or restore. The move
	/// loops also end early once it turns false.
	/// </summary>
	protected bool isMoving;
	private bool isCrushed;
	private bool isHidden;
	/// <summary>
	/// Crush sets isCrushed at once, but this flag turns on only when DisplayCrush runs. The state
	/// therefore reports CRUSHED only after the crush has been shown.
	/// </summary>
	private bool isDisplayingCrushed;

	protected bool stacked;
	protected float stackHeight = 7;
	protected float stackZ = -10;
	/// <summary>
	/// Holds the z used while stacked. Stack computes it, and DoReset sets it back to 0 and writes
	/// it to the transform.
	/// </summary>
	protected float zDepthForStacking = 0;

    /// <summary>
    /// Returns every field to its starting value and unregisters the object from its current cell.
    /// currCell has to be set, which DoInitialisation ensures.
    /// </summary>
    protected override void DoReset()
	{
		if (!Initialised)
		{
			Debug.LogError("Resetting an already reset dispensed");
		}

		StopAllCoroutines();
		cellDepth = 2;
		cellHistory = new Stack<Cell>();
		homeCell = null;
		isMoving = false;
		isCrushed = false;
		isHidden = false;
		isDisplayingCrushed = false;
		stacked = false;
		stackHeight = 7;
		stackZ = -10;
		zDepthForStacking = 0;
		Vector3 pos = transform.position;
		pos.z = zDepthForStacking;
		transform.position = pos;
		currCell.RemoveCellObject(this);
		currCell = null;
	}

    protected bool IsCrushed
	{
		get {
			return isCrushed;
		}
	}

    public override bool IsHidden
	{
		get { return isHidden; }
	}


	/// <summary>
	/// Conditions are checked in priority order. A moving object is SLIDING even on its home cell,
	/// and an object on its home cell is UNUSED before the crush display is considered, so a
	/// crush-displayed object back home reports UNUSED.
	/// </summary>
	public State state
	{
		get {
            if (IsInMotion)
			{
                return State.SLIDING;
			}
            if (IsOnHomeCell())
			{
                return State.UNUSED;
			}
			if( isDisplayingCrushed )
			{
				return State.CRUSHED;
			}
            return State.USED;
		} 
	}

	/// <summary>
	/// With the default values, a moving object sits at -100, one at cell depth 1 sits at -50, and
	/// one at any other depth sits at 10. Displaying crushed adds additiveCrushedZDepth (1), so a
	/// crushed object at depth 2 sits at 11.
	/// </summary>
	public float zDepth
	{
		get { 
			if (isMoving) {
				return zDepthMoving + zDepthCrushed;
			} else if (cellDepth == 1) {
				return zDepthOneDeep + zDepthCrushed;
			}
			return zDepthTwoDeep + zDepthCrushed;
		}
	}

	public float zDepthCrushed
	{
		get {	
			return isDisplayingCrushed ? additiveCrushedZDepth : 0;
		}
	}

	#region CellObject implementation

	public override bool Crushed {
		get {
			return isCrushed;
		}
	}

	public override CellDirection PushDirection {
		
		get {
			Debug.LogError( "Dispensed have no push direction!" );
			return CellDirection.Invalid;
		}
	}

	public override int Height {
		get {
			Debug.LogError( "Dispensed does not have height" );
			return -1;
		}
		set { 
			Debug.LogError( "Dispensed does not have height" );
		}
	}

	#endregion

	/// <summary>
	/// Holds cells as Coords, which RestoreSavedState resolves back into cells through
	/// Board.board.GetCell.
	/// </summary>
	private class DispensedSavedState : SavedState
	{	
		public Coords homeCell;
		public Coords currCell;
		public bool isCrushed;
		public bool isHidden;
		public List<Coords> cellHistory;

		public DispensedSavedState( Dispensed owner ) : base( owner )
		{
		}
	}

	/// <summary>
	/// Requires homeCell and currCell to be set, which happens in DoInitialisation. The history
	/// list is filled top first, because enumerating a Stack starts from the most recent push.
	/// </summary>
	public override SavedState GetSavedState()
	{
		DispensedSavedState dss = new DispensedSavedState(this);
		dss.homeCell = homeCell.coords;
		dss.currCell = currCell.coords;
		dss.cellHistory = new List<Coords>();
		dss.isCrushed = isCrushed;
		dss.isHidden = isHidden;
		foreach( Cell c in cellHistory ) {
			dss.cellHistory.Add(c.coords);
		}
		return dss;
	}

	/// <summary>
	/// If the saved state was crushed, only the hidden flag is restored and the object stays put.
	/// If the object is crushed now but was not in the saved state, only the crush flags clear.
	/// Otherwise the current cell's used marker is cleared and the object moves from its current
	/// cell to the saved one. Home and history are then rebuilt, and the transform and z depth are
	/// snapped.
	/// </summary>
	public override void RestoreSavedState (SavedState oldState)
	{
		DispensedSavedState ds = oldState as DispensedSavedState;
		StopAllCoroutines ();
		isHidden = ds.isHidden;
		if (ds.isCrushed) {
			return;
		}

		isMoving = false;
		if (isCrushed) {
			isCrushed = false;
			isDisplayingCrushed = false;
		} else {
			CellDisplay cd = currCell.GetCellObject<CellDisplay> ();
			MarkCellAsUsed mu = cd != null ? cd.GetComponent<MarkCellAsUsed> () : null;
			if (mu) {
				mu.MarkAsUnused ();
			}

			currCell.RemoveCellObject (this);

			homeCell = Board.board.GetCell (ds.homeCell.row, ds.homeCell.col) as Cell; 
			currCell = Board.board.GetCell (ds.currCell.row, ds.currCell.col) as Cell;
			cellHistory = new Stack<Cell> ();
			currCell.AddCellObject (this);

			// Pushing from the last list entry to the first puts entry 0 back on top. This matches
			// the order in which GetSavedState read the stack.
			for (int i = ds.cellHistory.Count - 1; i >= 0; i--) {
				cellHistory.Push (Board.board.GetCell (ds.cellHistory [i].row, ds.cellHistory [i].col) as Cell);
			}

			transform.position = currCell.position;
			SnapToZ snapToZ = GetComponent<SnapToZ> ();
			snapToZ.ZDepth = zDepth;
			snapToZ.Snap ();
		}

	}

    /// <summary>
    /// Lifts the object above the stack base. With the defaults, index 0 on a base at z 0 gives
    /// -100 + 0 + (-10 × 1) = -110, and each further index goes 10 lower.
    /// </summary>
    public virtual void Stack(Vector3 stackBase, int stackIndex, float stackHeight)
	{
        this.stackHeight = stackHeight;
		zDepthForStacking = zDepthMoving + stackBase.z + stackZ * (stackIndex + 1);

		Vector3 pos = transform.position;
		pos.z = zDepthForStacking;
		transform.position = pos;
	}

	/// <summary>
	/// Puts the transform back at the current cell's position.
	/// </summary>
	public virtual void Unstack()
	{
		transform.position = CurrentCell.position;
	}

	public virtual void NegativeUnstack()
	{
	}

	public abstract bool TransitionOut( float startDelay );

	public abstract bool IsTransitioningOut();

    /// <summary>
    /// Starts the slide as a coroutine and returns at once. The two index arrays give the visit
    /// order of each directional block and of the resting cell, which decides which blocks are
    /// passed before landing.
    /// </summary>
    public void MoveThroughCells(DirectionalBlock[] directionalBlocks, int[] directionalBlocksVisitOrder, Cell restCell, int restingCellVisitOrder, float moveTime, float delay)
	{
        StartCoroutine(MoveThroughCellsCoroutine(directionalBlocks, directionalBlocksVisitOrder, restCell, restingCellVisitOrder, moveTime, delay));
    }

	/// <summary>
	/// The new cell's AvailableDepth is recorded first so that zDepth reflects it. Removal has to
	/// come before PushCell, because PushCell replaces currCell; the object is then added to the
	/// new cell.
	/// </summary>
	public void SetCell( Cell cell )
	{
		cellDepth = cell.AvailableDepth;

		currCell.RemoveCellObject(this);
		PushCell(cell);
		currCell.AddCellObject(this);

		GetComponent<SnapToCell>().Snap();
	}

	public override bool ShouldDisplayOccupation()
	{
		//we should not display the dispensed as occupying any 
		//space if it is in motion, or if it is crush displaying, or if it is on its home cell
		if( IsInMotion )
		{
			return false;
		}
		if( isDisplayingCrushed )
		{
			return false;
		}
		if( IsOnHomeCell() )
		{
			return false;
		}
		return true;
	}

	public bool IsInMotion
	{
		get {
			return isMoving;
		}
	}

    /// <summary>
    /// Marks the resting cell's display as about to be used, then waits delay seconds. It next
    /// eases the object through each directional block reached before the resting cell, and finally
    /// to the resting cell. Each leg lasts moveTime in fixed steps and starts where the previous
    /// leg ended, and slideDirection takes the push direction of the last block passed. On arrival
    /// the display is marked used, the land sound plays and isMoving clears.
    /// </summary>
    private IEnumerator MoveThroughCellsCoroutine(DirectionalBlock[] directionalBlocks, int[] directionalBlockCellIndicies, Cell restCell, int restCellIndex, float moveTime, float delay)
	{
        isMoving = true; 
		
		CellDisplay disp = restCell.GetCellObject<CellDisplay>();
		MarkCellAsUsed cellUsedMarker = disp != null ? disp.GetComponent<MarkCellAsUsed>() : null;
		if( cellUsedMarker )
		{
			cellUsedMarker.MarkWillBeUsed();
		}
		yield return new WaitForSeconds(delay);

		GetComponent<SnapToZ>().ZDepth = zDepth;
        Vector3 startPos = transform.position;

        // This is the index of the last block visited before the resting cell. A value of -1 skips
        // the block loop, so the object goes straight to restCell.
        int lastDirectionalBlockCellIndexToUse = GetLastDirectionalBlockCellIndexToUse(directionalBlockCellIndicies, restCellIndex );
        
        for( int i = 0; i <= lastDirectionalBlockCellIndexToUse; ++i)
		{
            DirectionalBlock directionalBlock = directionalBlocks[i];
            Cell targetCell = GetClosestCell();
            // The closest cell is read from the current position on each leg. If it is null or not
            // real, that leg is skipped and startPos stays the same.
            if (targetCell != null && targetCell.IsReal)
			{
                Vector3 targetPos = directionalBlock.transform.position;

                Vector3 deltaPos = targetPos - startPos;
				
                float t = 0;
				while (t < moveTime && isMoving)
				{
                    t += Time.fixedDeltaTime;
                    // t can pass moveTime on the last step. For example, moveTime 0.05 with
                    // fixedDeltaTime 0.02 ends at t 0.06, so the eased value is capped at 1 to
                    // stop it exceeding a full leg.
                    float step = Mathf.Min(Easing.EaseInOut(t / moveTime, moveEase), 1);
                    transform.position = startPos + deltaPos * step;
                    GetComponent<SnapToZ>().Snap();
                    yield return new WaitForFixedUpdate();
                }

                startPos = targetPos;
                slideDirection = directionalBlock.PushDirection;
            }
        }

		// The final leg runs from wherever the block legs stopped, or from the starting position
		// if none ran.
		Vector3 lastDeltaPos = restCell.position - startPos;
		float lastTime = 0;
		while( lastTime < moveTime && isMoving )
		{
			lastTime += Time.fixedDeltaTime;
			float step = Mathf.Min(Easing.EaseInOut(lastTime / moveTime, moveEase), 1);
			transform.position = startPos + lastDeltaPos * step;
			GetComponent<SnapToZ>().Snap();
			yield return new WaitForFixedUpdate();
		}
		
		if( cellUsedMarker )
		{
			cellUsedMarker.MarkAsUsed();
		}

        if (soundToPlayOnLand == null)
		{
            Debug.LogError("You must hook up an sound to play on land");
		}
        soundToPlayOnLand.Play();
        isMoving = false;
		GetComponent<SnapToZ>().ZDepth = zDepth;
	}

	/// <summary>
	/// This is true until the object first moves, because DoInitialisation sets both fields to the
	/// same cell.
	/// </summary>
	protected bool IsOnHomeCell()
	{
		return currCell == homeCell;
	}

	/// <summary>
	/// Scans from the end for the last block whose visit order is below the resting cell's. For
	/// example, orders {1, 3, 6} with the rest at 4 give index 1, so blocks 0 and 1 are used; a
	/// rest order of 1 gives -1.
	/// </summary>
	private int GetLastDirectionalBlockCellIndexToUse( int[] directionalBlockCellIndicies, int restCellIndex )
	{
		for( int i = directionalBlockCellIndicies.Length - 1; i >= 0; --i )
		{
			if( directionalBlockCellIndicies[i] < restCellIndex )
			{
				return i;
			}
		}
		return -1;
	}

	private void PushCell( Cell cell )
	{
		cellHistory.Push( currCell ); 
		currCell = cell;
	}

	private Cell PopCell()
	{
		currCell = cellHistory.Pop();
		return currCell;
	}

	public Cell CurrentCell
	{
		get {
			return currCell;
		}
	}

	/// <summary>
	/// Sets the nearest cell as both home and current, which keeps the state UNUSED until the
	/// object moves.
	/// </summary>
	protected override void DoInitialisation ()
	{
		var cell = GetClosestCell();
		cell.AddCellObject(this);
		currCell = cell;
		homeCell = currCell;
	}

	/// <summary>
	/// Sets only the logical crushed flag. The sound and the CRUSHED state wait for DisplayCrush.
	/// </summary>
	public override void Crush ()
	{
		if (soundToPlayWhenCrushed == null)
		{
			Debug.LogError("You must hook up an sound to play on crush (if this is a crushable type, and if it isn't then this method should not have been called.");
		}

		isCrushed = true;
	}

	public override void Hide ()
	{
		isHidden = true;
	}

	protected virtual void Show()
	{
		isHidden = false;
	}

	/// <summary>
	/// The isDisplayingCrushed guard makes the crush sound play once per crush. DoReset and
	/// RestoreSavedState clear the flag.
	/// </summary>
	public void DisplayCrush()
	{
		if( !isDisplayingCrushed )
		{
			soundToPlayWhenCrushed.Play();
			isDisplayingCrushed = true;
		}
	}

	public virtual void RespondToStackCompleted()
	{
	}

	public virtual void UpdateDisplayToCrushed()
	{
	}

	public virtual void UpdateDisplayToUncrushed()
	{
	}

	public enum State { UNUSED, SLIDING, USED, CRUSHED };
}
