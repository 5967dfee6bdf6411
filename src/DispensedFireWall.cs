using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A fire wall handed out by a fire wall dispenser. It slides along a path of cells, can skip
/// between portals, stacks, locks in on its target cell and covers any soil there.
/// </summary>
public class DispensedFireWall : Dispensed
{    
    // The name of the animation to play
    public string idleAnim = "IdleFrame";
    public string slidingAnim = "Sliding";
    public string stackingAnim = "Stacking";
    public string reverseStackingAnim = "ReverseStacking";
    public string lockingAnim = "Locking";
    public string lockedAnim = "Locked";
    public string levelCompleteAnim = "Level Complete";
    public string shakeFromHitTopAnim = "ShakeFromHitTopAnim";
    public string shakeFromHitLeftAnim = "ShakeFromHitLeftAnim";
    public string shakeFromHitBottomAnim = "ShakeFromHitBottomAnim";
    public string shakeFromHitRightAnim = "ShakeFromHitRightAnim";
    
    /// <summary>
    /// One more than the last stack index passed to Stack, or zero when not stacked; Unstack uses
    /// it to decide between the reverse stacking animation and idle.
    /// </summary>
    private int stackIndexAnim = 0;
    private SmoothMoves.BoneAnimation boneAnimation = null;
    private bool transitioningOut = false;
    private bool isReversing = false;
    private bool hasLockedIn = false;

    public override CellObjectType type
    {   
        get { return CellObjectType.FireWallDispensed; }
    }
    
    protected override void DoReset()
    {
        base.DoReset();
        // Stops any slide, locking or reverse stacking coroutine still running, so none of them
        // can move or re-animate this object after the reset.
        StopAllCoroutines();
        
        stackIndexAnim = 0;
        boneAnimation.Stop();
        boneAnimation.Play(idleAnim);
        isReversing = false;
        hasLockedIn = false;
    }
    
    protected override void DoInitialisation()
    {
        base.DoInitialisation();
        boneAnimation = GetComponentInChildren<SmoothMoves.BoneAnimation>();
        GetComponent<SnapToZ>().ZDepth = 0.0f;
        isReversing = false;
    }
    
    public override void RestoreSavedState(CellObject.SavedState oldState)
    {
        // The cell is read before the base restore, because the soil that has to be uncovered is
        // in the cell this wall was in before the undo.
        Cell cellBeforeRestore = CurrentCell;
        base.RestoreSavedState(oldState);
            
        // Unstack runs before the home-cell check so that it resets the animation container
        // offsets; the idle or locked animation chosen below then replaces whatever Unstack
        // started.
        Unstack();
        
        // Restore soil if it is present
        if (IsOnHomeCell())
        {
            SoilDispensed soil = SoilInCell(cellBeforeRestore);
            if (soil != null)
            {
                soil.HideShrub();
            }
        
            boneAnimation.Stop();
            boneAnimation.Play(idleAnim);
            GetComponent<SnapToZ>().ZDepth = 0.0f;
        }
        else
        {
            boneAnimation.Stop();
            boneAnimation.Play(lockedAnim);
        }
    }
    
    public override void Stack(Vector3 stackBase, int stackIndex, float stackHeight)
    {
        // A reverse stacking animation still running would fight the stacking animation, so it is
        // stopped and its coroutine is cancelled by name.
        if (isReversing)
        {
            boneAnimation.Stop();
            StopCoroutine("PlayReverseStackingAnim");
            isReversing = false;
        }
    
        // Stack indices are shifted up by one here and in the base call, so stackIndexAnim is at
        // least 1 after any stack, even for index 0.
        stackIndexAnim = stackIndex + 1;

        base.Stack(stackBase, stackIndex + 1, stackHeight);
        if (boneAnimation != null)
        {
            Transform animContainer = boneAnimation.transform.parent;
            animContainer.localPosition = new Vector3(0,0,0);

            boneAnimation.wrapMode = WrapMode.Default;
            
            // Stopping first makes Play restart the stacking animation from the beginning even if
            // it is already playing.
            boneAnimation.Stop(stackingAnim);
            boneAnimation.Play(stackingAnim);
        }
    
        stacked = true;
        
        GetComponent<SnapToZ>().ZDepth = zDepthForStacking;
    }

    public override void Unstack()
    {   
        base.Unstack();
        if (boneAnimation != null)
        {
    
            Transform animContainer = boneAnimation.transform.parent;

            if (state == State.USED)
            {
                // Don't show the locking animation when for some reason we are
                // directly on our home cell (within zero position upon unstacking).
                bool isDirectlyOnHomeCell = animContainer.localPosition == Vector3.zero;
            
                boneAnimation.Stop();
            
                // play the lock in animation for fire walls, if not directly on home cell    
                if (!isDirectlyOnHomeCell)
                {
                    boneAnimation.Play(lockingAnim);
                }
                GetComponent<SnapToZ>().ZDepth = zDepth;
            }
            else
            {
                // Only a wall that was actually stacked plays the reverse animation; otherwise it
                // snaps straight back to idle.
                if (stackIndexAnim > 0)
                {
                    // Clearing isReversing ends the wait loop in a reverse coroutine that is still
                    // running, and the new one is started in its place.
                    isReversing = false;
                    StopCoroutine("PlayReverseStackingAnim");
                    StartCoroutine(PlayReverseStackingAnim());
                }
                else
                {
                    boneAnimation.Stop();
                    boneAnimation.Play(idleAnim);
                    GetComponent<SnapToZ>().ZDepth = 0.0f;
                }
            }
            
            // re-set bone animation parent position (for stacking anim)
            boneAnimation.transform.localPosition = Vector3.zero;
            animContainer.localPosition = Vector3.zero;
        }
        stacked = false;
    }

    IEnumerator PlayReverseStackingAnim()
    {
        isReversing = true;
        boneAnimation.CrossFade(reverseStackingAnim);
        stackIndexAnim = 0;
        GetComponent<SnapToZ>().ZDepth = zDepthForStacking;
        // Waits until the animation finishes, or until Stack clears isReversing to cut it short.
        while (boneAnimation.isPlaying && isReversing)
        {
            yield return new WaitForEndOfFrame();
        }
        isReversing = false;
    }

    /// <summary>
    /// Always returns false, so this object never runs its own transition; TransOut is therefore
    /// not started from here.
    /// </summary>
    public override bool TransitionOut (float startDelay)
    {
        // Doing the transition from each object is too difficult, since the board will
        // adjust which levelcomplete it came from based off the height.
        return false;
    }

    IEnumerator TransOut(float delay)
    {
        // TransOut must not overlap itself. Clearing transitioningOut from outside cancels it and
        // switches the wall to the locked animation.
        D.Assert(!transitioningOut, "I am being told to transition out when I'm already in the middle of transitioning out???");
        transitioningOut = true;
        yield return new WaitForSeconds(delay);
        if (transitioningOut)
        {
            boneAnimation.Play(levelCompleteAnim);
           }
        while(boneAnimation.isPlaying && transitioningOut)
        {
            yield return new WaitForEndOfFrame();
        }
        if (!transitioningOut)
        {
            boneAnimation.Play(lockedAnim);
        }
        else
        {
            transitioningOut = false;
        }
    }

    public override bool IsTransitioningOut ()
    {
        return transitioningOut;
    }

    // Trigger this item to slide to its target
    // Called only by DispenserGroup groups.
    public void Slide (ICell startCell, ICell[] allCellsInPath, ICell targetCell, float moveTimePerCell, float pauseBetweenCells)
    {   
        StartCoroutine (SlideCoroutine (startCell, allCellsInPath, targetCell, moveTimePerCell, pauseBetweenCells));
    }

    IEnumerator LockingAnimCoroutine()
    {
        hasLockedIn = false;
        boneAnimation.Stop(lockingAnim);
        boneAnimation.Play(lockingAnim);
        while (boneAnimation.isPlaying && !hasLockedIn) yield return new WaitForEndOfFrame();
        GetComponent<SnapToZ>().ZDepth = zDepth;
        hasLockedIn = true;
    }

    /// <summary>
    /// Walks the path cell by cell, spending moveTimePerCell on each segment, then locks in on
    /// restingCell. Setting isMoving to false stops the walk early.
    /// </summary>
    IEnumerator SlideCoroutine (ICell startCell, ICell[] allCellsInPath, ICell restingCell, float moveTimePerCell, float pauseBetweenCells)
    {
        isMoving = true;
        
        Cell targetCell = restingCell as Cell;

        CellDisplay disp = targetCell.GetCellObject<CellDisplay>();
        // cellUsedMarker is null when the target cell has no CellDisplay; such a cell is not marked.
        MarkCellAsUsed cellUsedMarker = disp != null ? disp.GetComponent<MarkCellAsUsed>() : null;
        if (cellUsedMarker != null) cellUsedMarker.MarkWillBeUsed();

        // Prepare this item for the animation for the animation
        Transform animContainer = boneAnimation.transform.parent;
        boneAnimation.transform.localPosition = Vector3.zero;
        // Pushes the animation container toward the camera while sliding; the arrival step moves
        // it back to zero.
        animContainer.localPosition = new Vector3 (0.0f, 0.0f, -1.0f);
        GetComponent<SnapToZ>().ZDepth = zDepth;

        
        boneAnimation.Play(slidingAnim);

        Cell lastVisitedCell = null;

        // Visit tiles in order
        for (int i = 0; i < allCellsInPath.Length && isMoving; i++)
        {
            Cell cellToVisit = allCellsInPath[i] as Cell;

            bool hasTeleported = false;
            
            // Figure out if we moved the cells using the portal (teleporting), so we should not interpolate
            // into the movement, but instead we should just teleport.
            if (lastVisitedCell != null)
            {
                // Two cells in a row that are not neighbours, or neighbouring portal blocks of
                // equal height, count as a jump through a portal.
                if (!DirectionUtils.AreCellsNeighbours(lastVisitedCell, cellToVisit))
                {
                    hasTeleported = true;
                }
                else
                {
                    ICellObject fromPortalBlock = lastVisitedCell.GetCellObjectOfType(CellObjectType.PortalBlock);
                    if (fromPortalBlock != null)
                    {
                        ICellObject toPortalBlock = cellToVisit.GetCellObjectOfType(CellObjectType.PortalBlock);
                        if (toPortalBlock != null && fromPortalBlock.Height == toPortalBlock.Height)
                        {
                            hasTeleported = true;
                        }
                    }
                }
            }

            lastVisitedCell = cellToVisit;

            // Start and end position for this segment
            Vector3 startPos = transform.position;
            Vector3 targetPos = cellToVisit.position;
            // Only x and y are interpolated; depth comes from the target cell and SnapToZ.
            startPos.z = targetPos.z;

            // t is the amount of this segment which has been visited
            float t = hasTeleported ? moveTimePerCell : 0.0f;
            // Move from last position to this one
            while (t < moveTimePerCell && isMoving)
            {
                t += Time.deltaTime;
                // t can overshoot moveTimePerCell on the last frame; the exact position is set
                // after the loop.
                transform.position = Vector3.Lerp (startPos, targetPos, t / moveTimePerCell);
                GetComponent<SnapToZ>().Snap();
                yield return new WaitForEndOfFrame ();
            }

            // Snap directly to the correct position at the end of the move
            transform.position = targetPos;
            GetComponent<SnapToZ>().Snap();
            
            
            // Are we at our destination?
            if (cellToVisit == targetCell)
            {
                // Any earlier locking coroutine is cancelled so that only one of them sets the
                // depth when it finishes.
                StopCoroutine("LockingAnimCoroutine");
                StartCoroutine("LockingAnimCoroutine");
                // Re-set bone animation parent position
                animContainer.localPosition = Vector3.zero;

                // Cover up soil if we're heading to a home cell
                SoilDispensed soil = SoilInCell(targetCell);
                if (soil != null)
                {
                    soil.CoverSoil();
                }
                
                soundToPlayOnLand.Play();
                
                // This has reached the end of its path, so stop this coroutine
                isMoving = false;
                
                // The cell is marked as used only after the wall arrives; before the move it was
                // only marked as going to be used.
                if (cellUsedMarker != null) cellUsedMarker.MarkAsUsed();
                yield break;
            }
        }

        // The loop also ends here when the path never reaches the target cell.
        isMoving = false;
    }

    // Returns the soil in this cell, or null if there is none
     SoilDispensed SoilInCell (Cell cell)
    {
        return cell.GetCellObjectOfType(CellObjectType.SoilDispensed) as SoilDispensed;
    }
    
    private void ShakeCamera(Camera cam, CellDirection direction)
    {
        Animation anim = cam.GetComponent<Animation>();
        if (anim != null)
        {
            string animToPlay = string.Empty;
            // The shake comes from the side the wall hits, which is opposite its direction of
            // travel; for example, moving Up plays the shake from a hit at the bottom.
            switch(direction)
            {
                case CellDirection.Up:
                    animToPlay = shakeFromHitBottomAnim;
                    break;
                case CellDirection.Down:
                    animToPlay = shakeFromHitTopAnim;
                    break;
                case CellDirection.Left:
                    animToPlay = shakeFromHitRightAnim;
                    break;
                case CellDirection.Right:
                    animToPlay = shakeFromHitLeftAnim;
                    break;
            }
            if (!animToPlay.Equals(string.Empty))
            {
                anim.Play(animToPlay);
            }
        }
    }
}
