/*
 * Coordinates a set of leaping pieces dispensed together. On a swipe it asks the leap move solver
 * for a move and reports swipe feedback. On success it moves each piece to its target cell,
 * commits the board, starts each piece's slide with a staggered delay, waits until none are in
 * motion, then runs the stack-completed sequence. activated and isActivating prevent a second
 * activation until Reset or MakeNotComplete clears them.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeapingDispensedGroup : DispensedGroup
{
    public float pauseBetweenMoves = 0.1f;

    public float baseMoveTime = 0.4f;

    /// <summary>
    /// Start delay per piece index for horizontal swipes. Vertical swipes scale it by
    /// verticalDelayFactor, so piece 2 waits 0.1 × 0.125 = 0.0125 seconds.
    /// </summary>
    public float[] slideDelays = { 0, 0.05f, 0.1f, 0.15f, 0.2f, 0.25f, 0.3f, 0.35f };

    public float verticalDelayFactor = 0.125f;

    /// <summary>
    /// When true, the move time is used per cell. When false, it is split over the path, so 0.4
    /// over 8 cells gives 0.05 per cell.
    /// </summary>
    public bool considerDistance;

    public Easing.EasingType easing = Easing.EasingType.Linear;

    public PlaySound soundToPlayWhenComplete;

    private bool activated;
    private bool isActivating;
    private bool willBeSuccessful;

    public override void Reset()
    {
        base.Reset();
        activated = false;
        isActivating = false;
        willBeSuccessful = false;
    }

    public override void ActivateInDirection(CellDirection direction, float baseMoveTimeOverride)
    {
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

    /// <summary>
    /// True only while an activation is under way and the solver predicted success.
    /// </summary>
    public override bool WillActivateSuccessfully()
    {
        return isActivating && willBeSuccessful;
    }

    public override CellObjectType GetDispenserType()
    {
        return CellObjectType.LeapDispenser;
    }

    public override bool IsStacked()
    {
        // Answered from the first piece alone.
        return (objects[0] as LeapDispensed).IsStacked();
    }

    private IEnumerator AttemptActivationInDirection(CellDirection direction, float baseMoveTimeOverride)
    {
        isActivating = true;

        BoardMove move = CreateMoveInDirection(direction, Board.board, dispenser.GetCell(), objects);
        willBeSuccessful = move.willBeSuccessful;

        GetComponent<StackFeedback>().RespondToSwipe(direction);

        if (!move.willBeSuccessful)
        {
            // A failed move that still visited cells shows those cells as an incorrect swipe. One
            // with no cells is treated as a cancelled touch.
            if (move.allCellsVisited.Count > 0)
            {
                GetComponent<StackFeedback>().RespondToIncorrectSwipe(move.allCellsVisited, direction);
            }
            else
            {
                GetComponent<StackFeedback>().RespondToTouchCancelled();
            }
        }
        else
        {
            GetComponent<StackFeedback>().RespondToCorrectSwipe();

            activated = true;

            // Logical cells are assigned and committed before any slide starts, so board state is
            // ahead of the visuals during the animation.
            for (int i = 0; i < objects.Length; ++i) {
                Cell boardCell = Board.board.GetCell(move.targets[i].row, move.targets[i].col) as Cell;
                objects[i].SetCell(boardCell);
            }
            Board.board.CommitBoardState();

            ICell[] allCellsVisited = move.allCellsVisited.ToArray();
            ICell[] targetCells = move.targets.ToArray();

            for (int i = 0; i < objects.Length; ++i)
            {
                objects[i].slideDirection = direction;
                (objects[i] as LeapDispensed).Slide(dispenser.GetCell(), allCellsVisited, targetCells, i,
                                                   considerDistance ?
                                                   baseMoveTimeOverride :
                                                   baseMoveTimeOverride / (allCellsVisited.Length),
                                                   easing,
                                                   direction == CellDirection.Left || direction == CellDirection.Right ?
                                                   slideDelays[i] : slideDelays[i] * verticalDelayFactor);
            }

            bool areInMotion = true;
            while (areInMotion)
            {
                areInMotion = false;
                foreach (Dispensed dispensed in objects)
                {
                    if (dispensed.IsInMotion)
                    {
                        areInMotion = true;
                        break;
                    }
                }

                // Checked once per frame. The loop ends on the first frame with no piece in
                // motion.
                yield return new WaitForEndOfFrame();
            }

            StopCoroutine("StackCompletedCoroutine");
            StartCoroutine("StackCompletedCoroutine");

            if (soundToPlayWhenComplete)
                soundToPlayWhenComplete.Play();
        }

        isActivating = false;
    }

    /// <summary>
    /// Removes locked pieces from the back so indices stay valid. Once all have locked in, it
    /// notifies every piece, then waits while any still plays fill complete.
    /// </summary>
    private IEnumerator StackCompletedCoroutine()
    {
        List<LeapDispensed> dispensedObjects = new List<LeapDispensed>();
        foreach (LeapDispensed dispensedObject in objects)
        {
            dispensedObjects.Add(dispensedObject);
        }

        while (dispensedObjects.Count > 0)
        {
            for (int i = dispensedObjects.Count - 1; i >= 0 ; --i)
            {
                LeapDispensed dispensedObject = dispensedObjects[i];
                if (dispensedObject.HasLockedIn)
                {
                    dispensedObjects.RemoveAt(i);
                }
            }

            yield return new WaitForEndOfFrame();
        }

        foreach (LeapDispensed dispensedObject in objects)
        {
            dispensedObject.RespondToStackCompleted();
        }

        while (IsRepondingToStackCompleted(objects))
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Checks the group's own objects field, and is true while any piece still plays its
    /// fill-complete clip.
    /// </summary>
    private bool IsRepondingToStackCompleted(Dispensed[] dispensed)
    {
        foreach (LeapDispensed dispensedObject in objects)
        {
            if (dispensedObject.IsPlayingFillComplete)
            {
                return true;
            }
        }

        return false;
    }

    private BoardMove CreateMoveInDirection(CellDirection direction, IBoard board, ICell origin, ICellObject[] dispensed)
    {
        return Solver.GetMoveSolver(CellObjectType.LeapDispenser).CreateMoveInDirection(direction, board, origin, dispensed);
    }
}
