using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A tractor wall handed out by a dispenser. It works like the fire wall but never jumps through
/// portals, and it handles reverse stacking differently.
/// </summary>
public class DispensedTractorWall : Dispensed
{
    // The name of the animation to play
    public string idleAnim = "IdleFrame";
    public string slidingAnim = "Sliding";
    public string stackingAnim = "Stacking";
    public string reverseStackingAnim = "ReverseStacking";
    public string lockingAnim = "Locking";
    public string lockedAnim = "Locked";
    public string levelCompleteAnim = "Level Complete";

    /// <summary>
    /// Nonzero after Stack; Unstack uses it to choose between the reverse stacking animation and
    /// idle.
    /// </summary>
    private int stackIndexAnim = 0;
    private bool isReversing = false;
    private SmoothMoves.BoneAnimation boneAnimation = null;
    private bool transitioningOut = false;
    private bool hasLockedIn = false;

    public override CellObjectType type {   
        get { return CellObjectType.TractorWallDispensed; }
    }
    
    protected override void DoReset()
    {
        base.DoReset();
        StopAllCoroutines();
        
        stackIndexAnim = 0;
        isReversing = false;
        hasLockedIn = false;
    }
    
    protected override void DoInitialisation()
    {
        base.DoInitialisation();
        boneAnimation = GetComponentInChildren<SmoothMoves.BoneAnimation>();
        GetComponent<SnapToZ>().ZDepth = 0.0f;
        
        hasLockedIn = false;
    }
    
    public override void RestoreSavedState(CellObject.SavedState oldState)
    {
        // The cell is read before the base restore, because the soil that has to be uncovered is
        // in the cell from before the undo.
        Cell cellBeforeRestore = CurrentCell;
        base.RestoreSavedState(oldState);
            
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
        if (isReversing)
        {
            // Only the reverse stacking clip is stopped; the coroutine sees isReversing cleared
            // and switches to the sliding animation.
            boneAnimation.Stop(reverseStackingAnim);
            isReversing = false;
        }
    
        stackIndexAnim = stackIndex + 1;
    
        base.Stack(stackBase, stackIndex + 1, stackHeight);
        if (boneAnimation != null)
        {
            Transform animContainer = boneAnimation.transform.parent;
            animContainer.localPosition = new Vector3(0,0,0);
            
            // WrapMode.Once plays the stacking animation a single time without looping.
            boneAnimation.wrapMode = WrapMode.Once;
            
            boneAnimation.Stop();
            boneAnimation.Play(stackingAnim);

        }
    
        stacked = true;
        
        GetComponent<SnapToZ>().ZDepth = zDepthForStacking;
    }

    IEnumerator CrossFadeReverseStackingAnim()
    {
        isReversing = true;
        
        // If the reverse animation is already playing it is left running, but isReversing has
        // already been set to true.
        if (boneAnimation.IsPlaying(reverseStackingAnim))
        {
            Debug.Log("is playing reverse stacking");
            yield break;
        }
        
        boneAnimation.CrossFade(reverseStackingAnim);
        
        while (boneAnimation.isPlaying && isReversing)
        {
            yield return new WaitForEndOfFrame();
        }
        
        // A reverse that finished without being cut short goes back to ground depth; one
        // interrupted by Stack resumes sliding.
        if (isReversing)
        {
            GetComponent<SnapToZ>().ZDepth = 0.0f;
        }
        else
        {
            boneAnimation.Play(slidingAnim);
        }
        isReversing = false;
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
            
                // play the lock in animation, if not directly on home cell    
                if (!isDirectlyOnHomeCell)
                {
                    boneAnimation.CrossFade(lockingAnim);
                }
                GetComponent<SnapToZ>().ZDepth = zDepth;
            }
            else
            {
                if (stackIndexAnim > 0)
                {
                    StopCoroutine("CrossFadeReverseStackingAnim");
                    StartCoroutine("CrossFadeReverseStackingAnim");
                    // Cleared after the coroutine starts, so a second Unstack plays idle instead
                    // of reversing again.
                    stackIndexAnim = 0;
                    
                    GetComponent<SnapToZ>().ZDepth = zDepthForStacking;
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
    /// Walks every cell in the path with a full interpolated segment each, including across
    /// portals, then locks in on restingCell.
    /// </summary>
    IEnumerator SlideCoroutine (ICell startCell, ICell[] allCellsInPath, ICell restingCell, float moveTimePerCell, float pauseBetweenCells)
    {
        isMoving = true;
        
        Cell targetCell = restingCell as Cell;

        CellDisplay disp = targetCell.GetCellObject<CellDisplay>();
        MarkCellAsUsed cellUsedMarker = disp != null ? disp.GetComponent<MarkCellAsUsed>() : null;
        // cellUsedMarker is null when the target cell has no CellDisplay; such a cell is not marked.
        if (cellUsedMarker != null) cellUsedMarker.MarkWillBeUsed();

        // Prepare this item for the animation for the animation
        Transform animContainer = boneAnimation.transform.parent;
        boneAnimation.transform.localPosition = Vector3.zero;
        animContainer.localPosition = new Vector3 (0.0f, 0.0f, -1.0f);
        GetComponent<SnapToZ>().ZDepth = zDepth;
        
        boneAnimation.Play(slidingAnim);

        // Visit tiles in order
        for (int i = 0; i < allCellsInPath.Length && isMoving; i++)
        {
            Cell cellToVisit = allCellsInPath[i] as Cell;
        
            // Start and end position for this segment
            Vector3 startPos = transform.position;
            Vector3 targetPos = cellToVisit.position;
            // Only x and y are interpolated; depth comes from the target cell and SnapToZ.
            startPos.z = targetPos.z;
            

            // t is the amount of this segment which has been visited
            float t = 0.0f;
            // Move from last position to this one
            while (t < moveTimePerCell && isMoving)
            {
                t += Time.deltaTime;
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
                
                if (cellUsedMarker != null) cellUsedMarker.MarkAsUsed();
                yield break;
            }
        }

        isMoving = false;
    }

    // Returns the soil in this cell, or null if there is none
     SoilDispensed SoilInCell (Cell cell)
    {
        return cell.GetCellObjectOfType(CellObjectType.SoilDispensed) as SoilDispensed;
    }
}
