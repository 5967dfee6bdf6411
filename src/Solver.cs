using UnityEngine;
using System.Collections.Generic;

public abstract class MoveSolver {
	
	
	public abstract BoardMove CreateMoveInDirection(CellDirection direction, IBoard board, ICell origin, ICellObject[] dispensed);

}

/// <summary>
/// Walks from the origin until the piece lands on the first cell with free depth, passing over
/// leapable cells and following arrows and portals. A move succeeds only with exactly one target.
/// </summary>
public class FireWallSolver : MoveSolver { 
	
	/// <summary>
	/// These counters are never reset, unlike in LeapingMoveSolver, so they add up across calls on
	/// the same instance.
	/// </summary>
	private int numLeaps = 0;
	private int numArrows = 0;
	
	public int NumLeaps {
		get {
			return numLeaps;
		}
	}
	
	public int NumArrows {
		get {
			return numArrows;
		}
	}
	
	public override BoardMove CreateMoveInDirection(CellDirection direction, IBoard board, ICell origin, ICellObject[] dispensed) {
		BoardMove move = new BoardMove(dispensed.Length);
		ICell nextCell = origin.GetNeighbourInDirection(direction);
		// -1 means no portal was just entered. Otherwise it holds the pair id of the portal
		// entered, so the exit portal is passed through instead of teleporting back.
		int backwardsPortalPairId = -1;
		
		// tracking is super-useful
		int totalMoves = 0;
		// Each cell reached, with the direction and portal state it was reached in.
		HashSet<string> visitedStates = new HashSet<string>();
		
		// The walk ends at the board edge, or fails when it comes round to a cell in the same
		// state again (a loop of arrows or portals). Only dispensed[0] is considered, since a fire
		// wall yields a single target.
		while (IsGoodCell(board, nextCell, dispensed[0])) {
			if (!visitedStates.Add(nextCell.row + "," + nextCell.col + "," + direction + "," + backwardsPortalPairId)) {
				move.willBeSuccessful = false;
				break;
			}
			
			ICellObject[] cellObjects = nextCell.GetCellObjects();
			
			bool containsDispenser = false;
			foreach(ICellObject co in cellObjects) {
				if (co.IsDispenser) {
					containsDispenser = true;
					break;
				}
			}
			
			if (!containsDispenser) {
				move.allCellsVisited.Add(nextCell);
			}
			
			// as long as we're still within the bounds of the board, the last move has nothing to interact with so we land on the cell
			if (nextCell.AvailableDepth > 0 && Solver.CanLandOnCell(nextCell, dispensed[0])) {
				move.targets.Add(nextCell);
				move.targetCellsVisitOrder.Add(totalMoves);
				break;
			} else if (Solver.CanLeapOverCell(nextCell) && (nextCell.GetCellObjectOfType(CellObjectType.SoilDispensed) == null || nextCell.GetCellObjectOfType(CellObjectType.LeapDispensed) == null)) {
				// leap over this cell and keep going
			} else {
				// at this point, it probably means we've hit an object that doesn't let us through.
				// check first if it's a directional block and change the direction or break out this move
				// if there are 0 collisions
				bool foundCollision = false;
				foreach (ICellObject co in cellObjects) {
					bool isPortalBlock = co.type == CellObjectType.PortalBlock;
					if (isPortalBlock || co.PushesInDirection) {
						
						if (isPortalBlock) {
							
							ICellObject portal = nextCell.GetCellObjectOfType(CellObjectType.PortalBlock);
							if (backwardsPortalPairId == -1 || portal.Height != backwardsPortalPairId) {
								// go through the portal
								backwardsPortalPairId = portal.Height;
								
								// Takes the first other cell holding a portal with the same pair
								// id. The pair's partner is assumed to exist, or indexing [0]
								// throws.
								nextCell = IBoardUtils.GetCellsWithCellObjectOfSameTypeAndHeight(board, portal, nextCell)[0];
								
							} else {
								backwardsPortalPairId = -1;
								// leave through the portal
							}
							
						} else if (co.PushDirection != CellDirection.Invalid) {
							direction = co.PushDirection;
						}
						move.directionalBlocks.Add(co);
						move.directionalBlocksVisitOrder.Add(totalMoves);
						numArrows++;
						foundCollision = true; // we're going to change directions to land on the next space, so we are 
						// technically colliding with an object, but then we work out that it's in a bad position anyway
						// because we remove the arrow from it.
					}
				}
				
				if (!foundCollision) {
					move.willBeSuccessful = false;
					break;
				}
			}
			// After teleporting, the step continues from the exit cell in the current direction.
			nextCell = nextCell.GetNeighbourInDirection(direction);
			totalMoves++;
		}
		
		if (move.targets.Count == 0) {
			move.willBeSuccessful = false;
		}
		
		D.Assert(!move.willBeSuccessful || move.targets.Count == 1, "Invalid move targets for Fire Wall!");
		
		return move;
	}
	
	bool IsGoodCell(IBoard board, ICell cell, ICellObject dispensed)
	{
		return board.IsCellWithinBounds(cell);
	}
}


/// <summary>
/// Lands one target per dispensed piece, filling each cell up to its available depth before moving
/// on. Repeating a cell in the same direction marks the move as a loop and fails it.
/// </summary>
public class LeapingMoveSolver : MoveSolver
{
	private int numLeaps = 0;
	private int numArrows = 0;
	
	public int NumLeaps {
		get {
			return numLeaps;
		}
	}
	
	public int NumArrows {
		get {
			return numArrows;
		}
	}
	
	public override BoardMove CreateMoveInDirection(CellDirection direction, IBoard board, ICell origin, ICellObject[] dispensed) {
		numLeaps = 0;
		numArrows = 0;
		BoardMove move = new BoardMove(dispensed.Length);
		
		List<ICell> visitedCells = new List<ICell>();
		List<CellDirection> directionTraveled = new List<CellDirection>();
		ICell nextCell = origin; // 1st move is outside the initial boundaries and is as a result illegal
		int targets = 0;
		int backwardsPortalPairId = -1;
		
		// we keep checking moves until we have a target for our leap. this doesn't necessarily mean we found a behaviour
		// blocking us from leaping and we have to race into a wall
		while (move.targets.Count < dispensed.Length) {
			
			// After a portal jump, nextCell is already the exit cell, so this step stays in place
			// so the exit cell is processed. The pair check then lets the walk leave it.
			if (backwardsPortalPairId == -1) {
				// normally we move foward, unless we've just gone backwards through a portal.
				nextCell = nextCell.GetNeighbourInDirection(direction);
			}
			
			if (nextCell == null) {
				Debug.LogError("It must never be possible for a cell to be null. Return me instead a 'fake' cell that is outside the bounds of the board");
			}
			
			bool ignoreCollisions = false;
			// A cell revisited in a new direction may be crossed, but nothing can land on it
			// again.
			if (visitedCells.Contains(nextCell)) {
				int lastPosition = visitedCells.IndexOf(nextCell);
				if (direction == directionTraveled[lastPosition]) {
					// we're repeating ourselves exactly! We are in an infinite loop and can stop solving this position.
					move.willBeSuccessful = false;
					return move;
				}
				ignoreCollisions = true;
			}
			visitedCells.Add(nextCell);
			directionTraveled.Add(direction);
			
			// check if this is a bad space first time around because we might have seeded the dispenser.
			if (board.IsCellWithinBounds(nextCell)) {
				ICellObject[] cellObjects = nextCell.GetCellObjects();
				bool foundCollision = false;
				foreach (ICellObject co in cellObjects) {
					bool isPortalBlock = co.type == CellObjectType.PortalBlock;
					if (isPortalBlock || co.PushesInDirection) {
						move.allCellsVisited.Add(nextCell);
						if (isPortalBlock) {
							
							ICellObject portal = nextCell.GetCellObjectOfType(CellObjectType.PortalBlock);
							if (backwardsPortalPairId == -1 || portal.Height != backwardsPortalPairId) {
								// go through the portal
								backwardsPortalPairId = portal.Height;
								
								nextCell = IBoardUtils.GetCellsWithCellObjectOfSameTypeAndHeight(board, portal, nextCell)[0];
								
							} else {
								backwardsPortalPairId = -1;
								// leave through the portal
							}
							
						} else if (co.PushDirection != CellDirection.Invalid) {
							direction = co.PushDirection;
						}
						
						move.directionalBlocks.Add(co);
						// Visit orders are counts after adding the cell, so they start at 1.
						move.directionalBlocksVisitOrder.Add(visitedCells.Count);
						numArrows++;
						foundCollision = true; // we're going to change directions to land on the next space, so we are 
						// technically colliding with an object, but then we work out that it's in a bad position anyway
						// because we remove the arrow from it.
						
						break;
					}
				}
				
				if (!foundCollision) {
					if (!nextCell.Useable) {
						move.willBeSuccessful = false;
						return move;
					} else if (Solver.CanLandOnCell(nextCell, dispensed[targets]) && !ignoreCollisions) {
						move.allCellsVisited.Add(nextCell);
						for (int i = 0; i < nextCell.AvailableDepth && move.targets.Count < dispensed.Length; ++i) {
							move.targets.Add(nextCell);
							move.targetCellsVisitOrder.Add(visitedCells.Count);
							targets++;
						}
						
					} else if (Solver.CanLeapOverCell(nextCell) && 
				           (nextCell.GetCellObjectOfType(CellObjectType.SoilDispensed) == null || 
				 			nextCell.GetCellObjectOfType(CellObjectType.LeapDispensed) == null)) {
						numLeaps++;
						move.allCellsVisited.Add(nextCell);
					} else {
						// there was no collision but we cannot leap and we cannot land, so this move fails here
						if (board.IsCellWithinBounds(nextCell)) {
							ICellObject[] cellObjectsInFail = nextCell.GetCellObjects();
							bool containsDispenser = false;
							foreach(ICellObject co in cellObjectsInFail) {
								if (co.IsDispenser) {
									containsDispenser = true;
									break;
								}
							}
							
							if (!containsDispenser) {
								move.allCellsVisited.Add(nextCell);
							}
						}
						move.willBeSuccessful = false;
						return move;
					}
				}
			} else {
				// Leaving the board ends the move with the outside cell recorded as its final
				// target.
				move.willBeSuccessful = false; // not really important, we're killing the loop now
				move.targets.Add(nextCell);
				move.targetCellsVisitOrder.Add(visitedCells.Count);
				targets++;
				return move;
			}
			
		}
		
		return move;
	}
}

public class Solver
{
	/// <summary>
	/// A crushing piece may land wherever every cell-occupying object is crushable, whatever the
	/// depth. Other pieces need free depth.
	/// </summary>
	public static bool CanLandOnCell(ICell cell, ICellObject cellObject)
	{
		if( ! cell.Useable )
			return false;

        if( cellObject.CanCrushOthers ){

			// check whether occupy this cell has anything uncrushable on it

			ICellObject[] cellObjects = cell.GetCellObjects();
			foreach( ICellObject cell_object in cellObjects ){
				if( cell_object.OccupiesCell && cell_object.Crushable == false ){
					return false;
				}
			}
			return true;
		}else{
			return cell.AvailableDepth > 0;
		}
	}
	
	/// <summary>
	/// A cell can be leapt only when it is useable and every object on it allows leaping. An empty
	/// useable cell qualifies.
	/// </summary>
	public static bool CanLeapOverCell(ICell cell)
	{
		if( ! cell.Useable )
			return false;
		
		ICellObject[] cellObjects = cell.GetCellObjects();
		foreach(ICellObject cellObject in cellObjects) {
			if (!cellObject.CanBeLeapt) {
				return false;
			}
		}
		return true;
	}
	
	public static bool CellObjectConsumesSpace(ICellObject cellObject){
		return cellObject.OccupiesCell && ! cellObject.Crushed;
	}

	/// <summary>
	/// Returns a new solver per call, so the counters start fresh. Other types log an error and
	/// return null.
	/// </summary>
	public static MoveSolver GetMoveSolver(CellObjectType type) {
		switch (type) {
		case CellObjectType.LeapDispenser:
			return new LeapingMoveSolver();
		case CellObjectType.FireWallDispenser:
			return new FireWallSolver ();
		case CellObjectType.TractorWallDispenser:
			return new TractorWallSolver ();
		}
		Debug.LogError("No solver exists for type: " + type);
		return null;
	}

}
