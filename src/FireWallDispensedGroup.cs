using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class FireWallDispensedGroup : DispensedGroup
{
    // Pause handed to each dispensed object when it slides.
    public float pauseBetweenMoves = 0.1f;
    // The amount of time this item moves one square (amount of seconds)
    public float baseMoveTime = 0.4f;
    // If true, this group uses distance to affect the move time.
    public bool considerDistance = false;

    // If this group has fired, cannot fire again unless reset
    private bool activated = false;
    private bool isActivating = false;
    private bool willBeSuccessful = false;

   
    public override void Reset()
    {
        base.Reset();
        activated = false;
        isActivating = false;
        willBeSuccessful = false;
    }
    
    public override void ActivateInDirection(CellDirection direction, float baseMoveTimeOverride)
    {
        // A group that has fired or is still working out a move ignores new swipes.
        if (activated || isActivating)
        {
            return;
        }
        StartCoroutine(AttemptActivationInDirection(direction, baseMoveTimeOverride));
    }
    
    public override bool Complete()
    {
        return activated;
    }
    
    public override void MakeNotComplete()
    {
        activated = false;
        isActivating = false;
        willBeSuccessful = false;
    }
    
    public override bool WillActivateSuccessfully()
    {
        // True only while a successful activation is in progress; afterwards Complete takes over.
        return isActivating && willBeSuccessful;
    }
    
    public override CellObjectType GetDispenserType()
    {
        return CellObjectType.FireWallDispenser;
    }

    // Work out if there is anything preventing this from being dispensed. If there is not,
    // then trigger the dispensed objects to move into the correct positions.
    IEnumerator AttemptActivationInDirection (CellDirection direction, float baseMoveTimeOverride)
    {
        // isActivating is set before the move is worked out, so a second swipe during the wait is
        // ignored.
        isActivating = true;
        // Work out the move which is set to happen
        BoardMove move = CreateMoveInDirection (direction, Board.board, dispenser.GetCell (), objects);
        willBeSuccessful = move.willBeSuccessful;
        
        GetComponent<StackFeedback>().RespondToSwipe (direction);
        if (!move.willBeSuccessful)
        {
            if (move.allCellsVisited.Count > 0)
            {
                GetComponent<StackFeedback>().RespondToIncorrectSwipe (move.allCellsVisited, direction);
            }
            else
            {
                GetComponent<StackFeedback>().RespondToTouchCancelled();
            }
        }
        else
        {
            GetComponent<StackFeedback>().RespondToCorrectSwipe();
            // Set activated before the objects slide, so this group cannot fire again.
            activated = true;
            
            // Commit new board to the actual board (for dispenser orders and cell orders)
            for (int i = 0; i < objects.Length; i++)
            {
                // The target for object i is move.targets[i], so the solver has to return one
                // target per object, in the same order.
                ICell cell = Board.board.GetCell (move.targets [i].row, move.targets [i].col);
                objects [i].SetCell (cell as Cell);
            }
            // Commit the board state... e.g. update dispenser state etc.
            Board.board.CommitBoardState ();

            // Condense array types
            Cell[] targetCellsArray = new Cell[move.targets.Count];
            for (int i = 0; i < move.targets.Count; i++)
            {
                targetCellsArray [i] = move.targets [i] as Cell;
            }
            DirectionalBlock[] directionalBlocks = new DirectionalBlock[move.directionalBlocks.Count];
            for (int i = 0; i < move.directionalBlocks.Count; i++)
            {
                directionalBlocks [i] = move.directionalBlocks [i] as DirectionalBlock;
            }
            
            // Now activate dispenser anim
            ICell[] allCellsVisited = move.allCellsVisited.ToArray ();
            ICell[] targetCells = move.targets.ToArray ();
            for (int i = 0; i < objects.Length; i++)
            {
                objects [i].slideDirection = direction;
                (objects [i] as DispensedFireWall).Slide (dispenser.GetCell (), allCellsVisited, targetCells [i], considerDistance ? baseMoveTimeOverride : baseMoveTimeOverride / allCellsVisited.Length, pauseBetweenMoves);
            }
            
            // Wait until all positions are at their final position, so we can destroy/return this object
            // if needed.
            bool areInMotion = true;
            // The check runs only after a frame has passed, so it sees the isMoving set by each
            // slide coroutine.
            while (areInMotion)
            {
                yield return new WaitForEndOfFrame();
                areInMotion = false;
                foreach (Dispensed disp in objects)
                {
                    if (disp.IsInMotion)
                    {
                        areInMotion = true;
                        break;
                    }
                }
            }
        }
        isActivating = false;
    }

    BoardMove CreateMoveInDirection (CellDirection direction, IBoard board, ICell origin, ICellObject[] dispensed)
    {
        return Solver.GetMoveSolver (CellObjectType.FireWallDispenser).CreateMoveInDirection (direction, board, origin, dispensed);
    }
}
