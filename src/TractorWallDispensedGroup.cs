/*
 * Slides a group of dispensed tractor walls out of their dispenser in one swipe direction.
 * ActivateInDirection ignores calls while a group is activating or already activated, and
 * otherwise starts a coroutine that asks the tractor-wall move solver for a move. A failed move
 * only sends StackFeedback responses. A successful one marks the group activated, crushes
 * crushable objects in the crushed cells, assigns the walls their target cells, commits the board
 * and starts each wall sliding. The coroutine then polls each frame until no wall is moving,
 * showing each crushed dispensed object's effect once the first wall passes its cell.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TractorWallDispensedGroup : DispensedGroup
{
	public float pauseBetweenMoves = 0.1f;
	public bool considerDistance;
	public float baseMoveTime = 0.4f;
	
	private bool activated;
	private bool isActivating;
	private bool willBeSuccessful;

	public override void Reset()
	{
		base.Reset();
		this.activated = false;
		this.isActivating = false;
		this.willBeSuccessful = false;
	}

	public override void ActivateInDirection( CellDirection direction, float baseMoveTimeOverride )
	{
		if ( this.activated || this.isActivating )
		{
			return;
		}

		StartCoroutine( AttemptActivationInDirection( direction, baseMoveTimeOverride ) );
	}

	public override bool Complete()
	{
		return this.activated;
	}

	public override void MakeNotComplete()
	{
		this.activated = false;
		this.isActivating = false;
		this.willBeSuccessful = false;
	}

	public override bool WillActivateSuccessfully()
	{
		// True only while the activation coroutine runs for a move the solver predicted to
		// succeed.
		return this.isActivating && this.willBeSuccessful;
	}

	public override CellObjectType GetDispenserType()
	{
		return CellObjectType.TractorWallDispenser;
	}

	IEnumerator AttemptActivationInDirection( CellDirection direction, float baseMoveTimeOverride )
	{
		isActivating = true;

		BoardMove move = CreateMoveInDirection( direction, Board.board, dispenser.GetCell(), this.objects );
		willBeSuccessful = move.willBeSuccessful;

		this.GetComponent<StackFeedback>().RespondToSwipe(direction);

		if (!willBeSuccessful)
		{
			// An empty visited list means the swipe reached no cell, so it is treated as a
			// cancelled touch.
			if (move.allCellsVisited.Count > 0)
			{
				this.GetComponent<StackFeedback>().RespondToIncorrectSwipe(move.allCellsVisited, direction);
			}
			else
			{
				this.GetComponent<StackFeedback>().RespondToTouchCancelled();
			}
		}
		else
		{
			activated = true;

			List<ICellObject> initialCrushTargets = new List<ICellObject>();

			// Crushing happens up front in board logic; the visual DisplayCrush is deferred to the
			// polling loop below.
			foreach ( var targetCell in move.crushedCells )
			{
				ICellObject[] crushTargets = targetCell.GetCellObjects();
				foreach ( var crushTarget in crushTargets )
				{
					if ( crushTarget.Crushable )
					{
						crushTarget.Crush();
						initialCrushTargets.Add( crushTarget );
					}
				}
			}

			// Targets are assigned in reverse: with three walls, wall 0 gets targets[2] and wall 2
			// gets targets[0]. This needs at least as many targets as walls.
			for ( int i = 0; i < this.objects.Length; i++ )
			{
				ICell cell = move.targets[ move.targets.Count - 1 - i ];
				this.objects[ i ].SetCell( cell as Cell );
			}
			
			// Committed after the walls hold their new cells and before any sliding starts.
			Board.board.CommitBoardState();

			Cell[] targetCellsArray = new Cell[ move.targets.Count ];

			for ( int i = 0; i < move.targets.Count; ++i )
			{
				targetCellsArray[ i ] = move.targets[ i ] as Cell;
			}

			DirectionalBlock[] directionalBlocks = new DirectionalBlock[ move.directionalBlocks.Count ];

			for ( int i = 0; i < move.directionalBlocks.Count; ++i )
			{
				directionalBlocks[ i ] = move.directionalBlocks[ i ] as DirectionalBlock;
			}

			ICell[] allCellsVisited = move.allCellsVisited.ToArray();
			ICell[] targetCells = move.targets.ToArray();
			
			// Without considerDistance, the time is split across visited cells: 0.4 over 4 cells
			// gives 0.1 per cell.
			for ( int i = 0; i < this.objects.Length; i++ )
			{
				this.objects[i].slideDirection = direction;
				( this.objects[ i ] as DispensedTractorWall ).Slide( this.dispenser.GetCell(), allCellsVisited, targetCells[ 0 ], considerDistance ? baseMoveTimeOverride : baseMoveTimeOverride / allCellsVisited.Length, pauseBetweenMoves );
			}

			bool areInMotion = true;

			while ( areInMotion )
			{
				areInMotion = false;

				foreach ( Dispensed d in this.objects )
				{
					if ( d.IsInMotion )
					{
						areInMotion = true;
						break;
					}
				}

				// Only the first wall's position is tested, as the leading edge of the group.
				foreach ( var targetCell in move.crushedCells )
				{
					if ( HasDispensedPassedCell( objects[ 0 ], objects[ 0 ].slideDirection, targetCell as Cell ) )
					{
						ICellObject[] crushEm = targetCell.GetCellObjects();
						foreach ( var crushIt in crushEm )
						{
							if ( crushIt.Crushable && crushIt is Dispensed )
							{
								// Remove succeeds only the first time, so each object shows its
								// crush once, and only if it was crushed at the start.
								bool wasRemovalSuccessful =	initialCrushTargets.Remove( crushIt );
								if ( wasRemovalSuccessful )
								{
									( crushIt as Dispensed ).DisplayCrush();
								}
							}	
						}
					}
				}

				yield return new WaitForEndOfFrame();
			}
			
		}

		// Cleared on both outcomes, which lets a group that is not yet activated accept another
		// swipe.
		isActivating = false;
	}

	/// <summary>
	/// Compares world position to the cell along the travel axis, e.g. moving Right it has passed
	/// once x &gt;= the cell's x. Invalid logs an error and returns false.
	/// </summary>
	private bool HasDispensedPassedCell( CellObject dispensed, CellDirection direction, Cell cell )
	{
		switch ( direction )
		{
		case CellDirection.Up:
			if ( dispensed.gameObject.transform.position.y >= cell.position.y )
			{
				return true;
			}
			break;
		case CellDirection.Down:
			if ( dispensed.gameObject.transform.position.y <= cell.position.y )
			{
				return true;
			}
			break;
		case CellDirection.Left:
			if ( dispensed.gameObject.transform.position.x <= cell.position.x )
			{
				return true;
			}
			break;
		case CellDirection.Right:
			if ( dispensed.gameObject.transform.position.x >= cell.position.x )
			{
				return true;
			}
			break;
		case CellDirection.Invalid:
			Debug.LogError( "Invalid direction" );
			break;
		}

		return false;
	}

	private BoardMove CreateMoveInDirection( CellDirection direction, IBoard board, ICell origin, ICellObject[] dispensed )
	{
		return Solver.GetMoveSolver( CellObjectType.TractorWallDispenser ).CreateMoveInDirection( direction, board, origin, dispensed );
	}
}
