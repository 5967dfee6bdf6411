/*
 * Drives the visuals of one leaping piece: stacking above its dispenser, sliding cell by cell
 * along a path, locking into a target cell, crushed and melt-into-soil displays, and the
 * level-complete transition. Coroutines poll shared flags (hasLockedIn, isDelayingStackAnim,
 * isPlayingStackAnim, isPlayingFillComplete, transitioningOut) each frame, and other methods clear
 * those flags to cut a coroutine short. Most visual changes pair a bone animation clip with a
 * SnapToZ depth so the piece draws on the right layer. LeapingDispensedGroup starts Slide on each
 * piece, then waits on HasLockedIn and IsPlayingFillComplete before and during
 * RespondToStackCompleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class LeapDispensed : Dispensed
{
    // public
    public string stackingAnim = "Stacking";
    public string reverseStackingAnim = "ReverseStacking";
    public string negativeStackingAnim = "NegativeStacking";
    public string slidingAnim = "Sliding";
    public string lockingAnim = "Locking";
    public string fillCompleteAnim = "FillComplete";
    public string steppingAnim = "Stepping";
    public string crushed = "Crushing";
    public string meltInSoil = "MeltInSoil";
    /// <summary>
    /// Passed to PlayRandomCrushedAnim as the exclusive upper bound of Random.Range, so the default
    /// 6 yields an index from 1 to 5.
    /// </summary>
    public int numCrushedAnims = 6;
    public string uncrushedFrame = "UncrushedFrame";
    public string crushedFrame = "CrushedFrame";
    public string levelCompleteAnim = "Level Complete";
    public string lockedAnim = "Locked";
    public string idleFrame = "IdleFrame";
    /// <summary>
    /// Y spacing per stack level in UpdateStackVerticalOffset: level 1 sits at 0 and level 3 at 26
    /// with the default 13. It is also subtracted in the level-complete z offset.
    /// </summary>
    public float stackingVerticalOffset = 13;
    /// <summary>
    /// When true, SlideCoroutine replaces each cell's move time with a difference of eased progress
    /// values.
    /// </summary>
    public bool willApplyEasingOnSlide;

    /// <summary>
    /// Per-index stacking delay: the piece at stack index 2 waits 0.1 seconds with the default.
    /// </summary>
    public float delayBetweenStackingIceBlocks = 0.05f;

    public ParticleSystem postFilledParticles;

    public ParticleSystem onCrushedParticles;
    public Material onCrushParticlesMaterial;
    public Material onMeltParticlesMaterial;

    /// <summary>
    /// Set to the rolled index on every crushed animation. The clip played is always the one named
    /// by crushed.
    /// </summary>
    public int lastPlayedCrushedAnimIndex;

    //private
    private const float LEVEL_COMPLETE_Z_DEPTH_OFFSET = 1.7f;

    /// <summary>
    /// Set true once a locking clip finishes, or when a restored state puts the piece off its home
    /// cell. Setting it true from outside also ends a locking coroutine's wait early.
    /// </summary>
    private bool hasLockedIn;
    /// <summary>
    /// While true, Unstack does nothing. Stack clears it.
    /// </summary>
    private bool isNegativeUnstacking;
    private bool transitioningOut = false;

    /// <summary>
    /// Stack index plus one while stacked, 0 otherwise. Unstack uses a value above 0 to choose the
    /// reverse-stacking branch.
    /// </summary>
    private int stackIndexAnim;
    private SmoothMoves.BoneAnimation boneAnimation;

    private SnapToZ snapToZ;

    private bool isPlayingFillComplete;
    /// <summary>
    /// Cleared by Unstack to stop PlayStackingAnim waiting on a stacking clip that has been
    /// reversed.
    /// </summary>
    private bool isPlayingStackAnim;
    /// <summary>
    /// True during the pre-stacking delay. Unstack clears it so the coroutine never plays the
    /// stacking clip.
    /// </summary>
    private bool isDelayingStackAnim;

    public bool IsPlayingFillComplete
    {
        get { return isPlayingFillComplete; }
    }

    /// <summary>
    /// Returns the piece to an unstacked, unlocked idle state. The land order is left as it is.
    /// </summary>
    protected override void DoReset()
    {
        base.DoReset();

        hasLockedIn = false;
        isNegativeUnstacking = false;
        transitioningOut = false;

        stackIndexAnim = 0;

        PlayIdleFrame();
    }

    public bool HasLockedIn
    {
        get { return hasLockedIn; }
    }

    public override CellObjectType type
    {
        get { return CellObjectType.LeapDispensed; }
    }

    protected override void DoInitialisation()
    {
        // landOrder 0 marks the piece as not counted among landed pieces. The cached components
        // must exist before any other method here touches boneAnimation or snapToZ.
        base.DoInitialisation();
        landOrder = 0;
        snapToZ = GetComponent<SnapToZ>();
        boneAnimation = GetComponentInChildren<SmoothMoves.BoneAnimation>();
        PlayIdleFrame();
    }

    public override void RestoreSavedState(CellObject.SavedState oldState)
    {
        // Ensure no animations are still playing
        boneAnimation.Stop();

        // Captured before the base restore replaces them. The home-cell branch looks for soil in
        // the old cell, and a change in visibility is detected by comparing before and after.
        Cell oldCell = CurrentCell;
        bool wasHidden = IsHidden;

        base.RestoreSavedState(oldState);

        postFilledParticles.Stop();
        // Clears any stacked or slid offset left from before the restore.
        Unstack();

        if (wasHidden != IsHidden)
        {
            // Visibility changes are deferred one frame via coroutines, and ShowOnNextFrame then
            // decides between a crushed frame and staying hidden.
            if (IsHidden)
            {
                StartCoroutine(HideOnNextFrame());
            }
            else
            {
                StartCoroutine(ShowOnNextFrame());
            }
        }
        // Off the home cell the piece counts as already placed: it is forced into the locked state
        // and both bone transforms are zeroed so it draws exactly on the cell.
        if (!IsOnHomeCell())
        {
            if (!hasLockedIn)
            {
                hasLockedIn = true;
                isPlayingFillComplete = false;
                boneAnimation.transform.parent.localPosition = Vector3.zero;
                boneAnimation.transform.localPosition = Vector3.zero;
            }

            // A piece resting in soil shows the crushed frame even when it is not crushed.
            if (IsCrushed || SoilInCell(CurrentCell) != null)
                boneAnimation.Play(crushedFrame);
            else
                boneAnimation.Play(uncrushedFrame);
        }
        else
        {
            // Back on the home cell: undo what landing did, either hiding the shrub of the soil it
            // had melted into, or decrementing the board's landed counter if it had been counted.
            snapToZ.ZDepth = zDepth;
            boneAnimation.Play(idleFrame);

            SoilDispensed soil = SoilInCell(oldCell);
            if (soil != null)
            {
                soil.HideShrub();
            }
            else
            {
                if (landOrder != 0)
                {
                    UntrackLandOrder();
                }
            }
        }
    }

    private SoilDispensed SoilInCell(Cell cell)
    {
        return cell.GetCellObjectOfType(CellObjectType.SoilDispensed) as SoilDispensed;
    }

    /// <summary>
    /// Increments the board counter first and then reads it, so the first piece to land gets 1, the
    /// next 2, and so on.
    /// </summary>
    private void TrackLandOrder()
    {
        Board.board.IncrementNumDispensedLanded();
        landOrder = Board.board.numDispensedLanded;
    }

    private void UntrackLandOrder()
    {
        Board.board.DecrementNumDispensedLanded();
        landOrder = 0;
    }

    public override void Stack(Vector3 stackBase, int stackIndex, float stackHeight)
    {
        if (isNegativeUnstacking)
        {
            isNegativeUnstacking = false;
        }

        // stackIndexAnim is index plus one, so stack index 0 gets a vertical offset of 0. The
        // stacking clip starts after delayBetweenStackingIceBlocks times the index, for example
        // 0.15 seconds for index 3.
        base.Stack(stackBase, stackIndex, stackHeight);
        hasLockedIn = false;
        stackIndexAnim = stackIndex + 1;

        boneAnimation.wrapMode = WrapMode.Default;
        boneAnimation.Stop(stackingAnim);
        UpdateStackVerticalOffset(stackIndexAnim);
        isPlayingStackAnim = false;
        StopCoroutine("PlayStackingAnim");
        StartCoroutine(PlayStackingAnim(delayBetweenStackingIceBlocks * stackIndex));
        stacked = true;
    }

    /// <summary>
    /// Runs in three phases: wait out the delay unless Unstack cancels it, play the stacking clip
    /// at stacking depth, then wait while it plays unless Unstack clears isPlayingStackAnim.
    /// </summary>
    private IEnumerator PlayStackingAnim(float delay)
    {
        isDelayingStackAnim = true;
        isPlayingStackAnim = false;

        float t = 0;

        // The idle frame, which also resets ZDepth to 0, is shown while the delay runs.
        PlayIdleFrame();

        while (t < delay && isDelayingStackAnim)
        {
            t += Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        // Skipped when Unstack has already cleared the delay flag, so an unstacked piece never
        // pops up.
        if (isDelayingStackAnim && !isPlayingStackAnim)
        {
            snapToZ.ZDepth = zDepthForStacking;
            boneAnimation.Play(stackingAnim);
            isPlayingStackAnim = true;
            isDelayingStackAnim = false;
        }

        while (boneAnimation.isPlaying && isPlayingStackAnim)
        {
            yield return new WaitForEndOfFrame();
        }

        isPlayingStackAnim = false;
    }

    private void UpdateStackVerticalOffset(int stackIndex)
    {
        Vector3 offset = boneAnimation.transform.localPosition;
        // For example, stackIndex 3 with offset 13 gives y = 26.
        offset.y = (stackIndex - 1) * stackingVerticalOffset;
        boneAnimation.transform.localPosition = offset;
    }

    private void UpdateLevelCompleteZOffset()
    {
        Vector3 offset = boneAnimation.transform.localPosition;
        // For example, zDepth 5, offset 13 and row 2 give z = 5 − 13 + 2 − 1.7 = −7.7.
        offset.z = zDepth - stackingVerticalOffset + CurrentCell.row - LEVEL_COMPLETE_Z_DEPTH_OFFSET;
        boneAnimation.transform.localPosition = offset;
    }

    private void ResetBoneAnimationZOffset()
    {
        Vector3 offset = boneAnimation.transform.localPosition;
        offset.z = 0;
        boneAnimation.transform.localPosition = offset;
    }

    /// <summary>
    /// Stop then Play restarts the locking clip from its beginning. The depth is set and
    /// hasLockedIn raised when the clip ends or the flag is raised elsewhere.
    /// PlayCrushedAnimAfterLockedIn and the group's completion wait on this flag.
    /// </summary>
    private IEnumerator LockingAnimCoroutine()
    {
        hasLockedIn = false;
        boneAnimation.Stop(lockingAnim);
        boneAnimation.Play(lockingAnim);
        while (boneAnimation.isPlaying && !hasLockedIn)
        {
            yield return new WaitForEndOfFrame();
        }

        snapToZ.ZDepth = zDepth;
        hasLockedIn = true;
    }

    /// <summary>
    /// Same locking step as LockingAnimCoroutine, then the piece melts into the soil, reveals its
    /// shrub, and returns to idle once the melt clip stops.
    /// </summary>
    private IEnumerator LockingIntoSoilAnimCoroutine(SoilDispensed soil)
    {
        hasLockedIn = false;
        boneAnimation.Stop(lockingAnim);
        boneAnimation.Play(lockingAnim);
        while (boneAnimation.isPlaying && !hasLockedIn)
        {
            yield return new WaitForEndOfFrame();
        }

        snapToZ.ZDepth = zDepth;
        hasLockedIn = true;

        PlayMeltInSoilAnim();

        soil.ShowShrub();

        while (boneAnimation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        PlayIdleFrame();
    }

    private void PlayRandomCrushedAnim(int numCrushedAnimsToRoll)
    {
        lastPlayedCrushedAnimIndex = UnityEngine.Random.Range(1, numCrushedAnimsToRoll);
        boneAnimation.Play(crushed);
    }

    private void PlayMeltInSoilAnim()
    {
        boneAnimation.Play(meltInSoil);
    }

    /// <summary>
    /// Idle is drawn at depth 0. Stacking, locked and crushed states set their own depths
    /// afterwards.
    /// </summary>
    public void PlayIdleFrame()
    {
        boneAnimation.Stop();
        boneAnimation.Play(idleFrame);
        snapToZ.ZDepth = 0;
    }

    /// <summary>
    /// Handles two cases. A USED piece either plays its crushed clip or snaps to its cell and
    /// releases its cell reservation. An unused piece reverses its stacking or, if it is off home,
    /// shows the uncrushed frame. Both end with the container zeroed and stacked cleared.
    /// </summary>
    public override void Unstack()
    {
        if (isNegativeUnstacking)
            return;

        Transform animContainer = boneAnimation.transform.parent;

        if (state == State.USED)
        {
            // A non-zero container offset means the piece was displayed stacked or mid-slide
            // rather than resting on its cell.
            bool hasSlidToCell = animContainer.localPosition != Vector3.zero;

            if (hasSlidToCell)
            {
                if (IsCrushed)
                {
                    boneAnimation.Stop();
                    PlayRandomCrushedAnim(numCrushedAnims);
                    PlayOnCrushedParticles();
                }
                else
                {
                    transform.position = CurrentCell.position;

                    CellDisplay disp = CurrentCell.GetCellObject<CellDisplay>();
                    MarkCellAsUsed cellUsedMarker = disp != null ? disp.GetComponent<MarkCellAsUsed>() : null;

                    // Releases the reservation that SlideCoroutine makes on its target cell before
                    // moving.
                    if (cellUsedMarker != null && cellUsedMarker.MarkedAsWillBeUsed)
                    {
                        cellUsedMarker.MarkAsUnused();
                    }
                }
            }

            snapToZ.ZDepth = zDepth;
        }
        else
        {
            boneAnimation.wrapMode = WrapMode.Default;

            if (stackIndexAnim > 0)
            {
                UpdateStackVerticalOffset(stackIndexAnim);

                if (!isDelayingStackAnim)
                {
                    // Cross-fades when the stacking clip is mid-play so the reverse does not jump.
                    // Otherwise it plays outright.
                    if (isPlayingStackAnim)
                    {
                        isPlayingStackAnim = false;
                        boneAnimation.CrossFade(reverseStackingAnim);
                    }
                    else
                    {
                        boneAnimation.Play(reverseStackingAnim);
                    }
                }
                else
                {
                    isDelayingStackAnim = false;
                }

                snapToZ.ZDepth = zDepthForStacking;

                stackIndexAnim = 0;
            }
            else if (!IsOnHomeCell())
            {
                if (!IsCrushed)
                {
                    boneAnimation.Stop();
                    boneAnimation.Play(uncrushedFrame);
                    StopOnCrushedParticles();
                }

                snapToZ.ZDepth = zDepth;
            }
        }

        animContainer.localPosition = Vector3.zero;

        stacked = false;
    }

    public bool IsStacked()
    {
        return stacked;
    }

    /// <summary>
    /// Returns at once. Callers poll IsInMotion, which tracks isMoving, to learn when the slide
    /// ends.
    /// </summary>
    public void Slide(ICell startCell, ICell[] allCellsInPath, ICell[] targetCells, int targetCellIndex,
        float moveTimePerCell, Easing.EasingType easing, float slideDelay)
    {
        StartCoroutine(SlideCoroutine(startCell, allCellsInPath, targetCells, targetCellIndex, moveTimePerCell, easing, slideDelay));
    }

    private IEnumerator SlideCoroutine(ICell startCell, ICell[] allCellsInPath, ICell[] targetCells, int targetCellIndex,
        float moveTimePerCell, Easing.EasingType easing, float slideDelay)
    {
        isMoving = true;

        // Each piece in a group gets the same path and target list but its own targetCellIndex.
        Cell targetCell = targetCells[targetCellIndex] as Cell;
        CellDisplay disp = targetCell.GetCellObject<CellDisplay>();

        MarkCellAsUsed cellUsedMarker = disp != null ? disp.GetComponent<MarkCellAsUsed>() : null;
        // Reserves the target cell before the piece moves; a target with no CellDisplay (so no
        // MarkCellAsUsed) is not marked.
        if (cellUsedMarker != null) cellUsedMarker.MarkWillBeUsed();

        // The piece starts at the dispenser cell and is raised within its animation container to
        // its stack slot.
        transform.position = (startCell as Cell).position;

        snapToZ.ZDepth = zDepth;

        Transform animContainer = boneAnimation.transform.parent;
        boneAnimation.Play(slidingAnim);

        int nextTargetCellIndex = 0;
        boneAnimation.transform.localPosition = Vector3.zero;
        // Higher pieces sit stackHeight per index up and nearer the camera. For example, index 2
        // gives y = 2 × stackHeight and z = −3.
        animContainer.localPosition = new Vector3(0, stackHeight * targetCellIndex, -1 - targetCellIndex);

        float totalMoveTime = allCellsInPath.Length * moveTimePerCell;
        
        float[] easedTimesBetweenCells = new float[allCellsInPath.Length];
        if (willApplyEasingOnSlide)
        {
            for (int i = 0; i < allCellsInPath.Length; i++)
            {
                // Each entry is the rise of the eased curve across one cell's share of normalised
                // time. The values replace moveTimePerCell directly, so the whole path spans
                // EaseIn(1) − EaseIn(0) seconds.
                easedTimesBetweenCells[i] = Easing.EaseIn(moveTimePerCell * (i + 1) / totalMoveTime, easing) - Easing.EaseIn(moveTimePerCell * i / totalMoveTime, easing);
            }
        }

        float tDelay = 0f;
        while (tDelay < slideDelay)
        {
            tDelay += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        Cell lastVisitedCell = null;
        
        // Ends early if isMoving is cleared while moving.
        for (int i = 0; i < allCellsInPath.Length && isMoving; ++i)
        {
            Cell cellToVisit = allCellsInPath[i] as Cell;

            bool hasTeleported = false;

            if (lastVisitedCell != null)
            {
                // A step counts as a teleport, with no interpolation, when the cells are not
                // neighbours or when both hold portal blocks of equal Height (the portal pair id).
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

            Vector3 startPos = transform.position;
            Vector3 targetPos = cellToVisit.position;
            // Only x and y interpolate. Z is taken from the target from the start.
            startPos.z = targetPos.z;
            
            if (willApplyEasingOnSlide)
                moveTimePerCell = easedTimesBetweenCells[i];

            // Starting t at the full time skips the lerp loop, so a teleport jumps straight to the
            // target.
            float t = hasTeleported ? moveTimePerCell : 0;

            while (t < moveTimePerCell && isMoving)
            {
                t += Time.deltaTime;
                transform.position = Vector3.Lerp(startPos, targetPos, t / moveTimePerCell);

                snapToZ.Snap();

                yield return new WaitForEndOfFrame();
            }

            transform.position = targetPos;
            snapToZ.Snap();

            bool hasMarkedAsUsed = false;

            // Final target reached: the piece locks in, lands in soil, or plays its crushed clip,
            // then hides the other leap pieces sharing the cell.
            if (cellToVisit == targetCell)
            {
                boneAnimation.wrapMode = WrapMode.Default;
                isMoving = false;

                if (IsCrushed)
                {
                    boneAnimation.Stop();

                    // A crushed piece that has not locked in plays the locking clip first.
                    // UpdateDisplayToCrushed's coroutine then plays the crushed clip once locked
                    // in.
                    if (!hasLockedIn)
                    {
                        StopCoroutine("LockingAnimCoroutine");
                        StartCoroutine(LockingAnimCoroutine());
                    }
                    else
                    {
                        PlayRandomCrushedAnim(numCrushedAnims);
                        PlayOnCrushedParticles();
                    }

                    snapToZ.ZDepth = zDepth;
                }
                else
                {                    
                    SoilDispensed soil = SoilInCell(targetCell);
                    if (!hasLockedIn)
                    {
                        // Landing in soil marks the cell used straight away and melts. Only a
                        // landing without soil is counted by TrackLandOrder.
                        if (soil != null)
                        {
                            PlayOnCrushedParticles();

                            if (cellUsedMarker != null) cellUsedMarker.MarkAsUsed();
                            hasMarkedAsUsed = true;

                            StopCoroutine("LockingIntoSoilAnimCoroutine");
                            StartCoroutine(LockingIntoSoilAnimCoroutine(soil));
                        }
                        else
                        {
                            StopCoroutine("LockingAnimCoroutine");
                            StartCoroutine(LockingAnimCoroutine());
                            TrackLandOrder();
                        }
                    }
                    else
                    {
                        snapToZ.ZDepth = zDepth;
                        boneAnimation.Play(idleFrame);
                    }
                }

                animContainer.localPosition = Vector3.zero;

                soundToPlayOnLand.Play();

                //Hide all blocks in the same cell
                LeapDispensed[] leapDispenseds = targetCell.GetCellObjects<LeapDispensed>();
                foreach (var leapDispensed in leapDispenseds)
                {
                    if (leapDispensed != this)
                    {
                        leapDispensed.Hide();
                    }
                }

                // Covers every landing path except soil, which has already marked the cell.
                if (!hasMarkedAsUsed && cellUsedMarker != null)
                {
                    cellUsedMarker.MarkAsUsed();
                }

                yield break;
            }
            else if (cellToVisit == targetCells[nextTargetCellIndex])
            {
                boneAnimation.wrapMode = WrapMode.Default;

                if (nextTargetCellIndex > 0)
                {
                    animContainer.localPosition = new Vector3(animContainer.localPosition.x, animContainer.localPosition.y - stackHeight, -1f - targetCellIndex);
                }

                if (!boneAnimation.isPlaying)
                {
                    boneAnimation.Play(steppingAnim);
                }

                nextTargetCellIndex++;
            }
        }

        isMoving = false;
    }

    /// <summary>
    /// Runs after every piece in the group has locked in. An uncrushed, placed piece plays fill
    /// complete, unless it sits in soil, where the shrub is shown and idle played when the soil is
    /// not animating.
    /// </summary>
    public override void RespondToStackCompleted()
    {
        if (!IsCrushed)
        {
            //do level complete animation

            if (!IsOnHomeCell())
            {
                SoilDispensed soil = SoilInCell(CurrentCell);
                if (soil == null)
                {
                    StartCoroutine(FillComplete());
                }
                else
                {
                    soil.ShowShrub();

                    if (!soil.IsAnimating)
                    {
                        PlayIdleFrame();
                    }
                }
            }
        }
    }

    private IEnumerator HideOnNextFrame()
    {
        yield return new WaitForEndOfFrame();
        Hide();
    }

    public override void Hide()
    {
        base.Hide();

        PlayIdleFrame();
    }

    private bool HasUncrushedInCell()
    {
        // The piece itself is included, so an uncrushed caller always finds one.
        LeapDispensed[] leapDispenseds = CurrentCell.GetCellObjects<LeapDispensed>();
        foreach (LeapDispensed leap in leapDispenseds)
        {
            if (!leap.IsCrushed)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Shows this piece with its crushed frame only when every piece in the cell is crushed.
    /// Otherwise it stays hidden through base.Hide, which skips the idle-frame reset in the
    /// override.
    /// </summary>
    private IEnumerator ShowOnNextFrame()
    {
        yield return new WaitForEndOfFrame();

        if (!HasUncrushedInCell())
        {
            Show();
            boneAnimation.Stop();
            snapToZ.ZDepth = zDepth;
            boneAnimation.Play(crushedFrame);
        }
        else
        {
            base.Hide();
        }
    }

    public override void UpdateDisplayToCrushed()
    {
        postFilledParticles.Stop();
        boneAnimation.wrapMode = WrapMode.Default;
        StopCoroutine("PlayCrushedAnimAfterLockedIn");
        // Started by name so the named StopCoroutine call can cancel a pending run before
        // restarting it.
        StartCoroutine("PlayCrushedAnimAfterLockedIn");
    }

    private IEnumerator PlayCrushedAnimAfterLockedIn()
    {
        // Waits for any locking or other clip to end and for the lock-in, so the crushed clip
        // never cuts the locking clip short.
        while (boneAnimation.isPlaying || !hasLockedIn)
        {
            yield return new WaitForEndOfFrame();
        }

        PlayRandomCrushedAnim(numCrushedAnims);
        PlayOnCrushedParticles();
        snapToZ.ZDepth = zDepth;
    }

    private void PlayOnCrushedParticles()
    {
        // No particles appear in a cell holding a tractor wall. A crushed piece gets the crush
        // material, otherwise the melt material, as on a soil landing.
        if (CurrentCell.GetCellObjectOfType(CellObjectType.TractorWallDispensed) == null)
        {
            onCrushedParticles.renderer.material = IsCrushed ? onCrushParticlesMaterial : onMeltParticlesMaterial;
            onCrushedParticles.Play();
        }
    }

    private void StopOnCrushedParticles()
    {
        onCrushedParticles.Stop();
    }

    public override void UpdateDisplayToUncrushed()
    {
        boneAnimation.wrapMode = WrapMode.Default;
        boneAnimation.Stop();
        boneAnimation.Play(uncrushedFrame);
        StopOnCrushedParticles();
        snapToZ.ZDepth = zDepth;
    }

    /// <summary>
    /// Returns true when a transition was started. Soil is checked before the crushed state, so a
    /// crushed piece in soil still transitions, while a crushed piece without soil returns false.
    /// </summary>
    public override bool TransitionOut(float startDelay)
    {
        SoilDispensed soil = SoilInCell(CurrentCell);
        
        if (soil != null)
        {
            StartCoroutine(TransOutSoilDispensed(soil, startDelay));
            return true;
        }

        if (IsCrushed)
        {
            return false;
        }
        
        if (soil == null)
        {
            transitioningOut = true;
            StartCoroutine(TransOut(startDelay));
        }

        return true;
    }

    public SoilDispensed GetSoilDispensedInCurrentCell()
    {
        return SoilInCell(CurrentCell);
    }

    private IEnumerator TransOutSoilDispensed(SoilDispensed soil, float startDelay)
    {
        transitioningOut = true;

        // Looks for a highlight row at the piece's row, then the row below, then the row above,
        // and records which in rowOffset. For example, highlight z 10 found at row + 1 gives soil
        // z = 10 − 1.5 − 1 = 7.5.
        GameObject edgeHighlight = CellBackgrounds.Instance().GetChildLevelHighlightRow(CurrentCell.row);
        float rowOffset = 0;
        
        if (edgeHighlight == null)
        {
            edgeHighlight = CellBackgrounds.Instance().GetChildLevelHighlightRow(CurrentCell.row + 1);
            rowOffset = 1;
        }
        
        if (edgeHighlight == null)
        {
            edgeHighlight = CellBackgrounds.Instance().GetChildLevelHighlightRow(CurrentCell.row - 1);
            rowOffset = -1;
        }
        
        if (edgeHighlight != null)
        {
            soil.SetAnimContainerWorldZPos(edgeHighlight.transform.position.z - 1.5f - rowOffset);
        }

        yield return new WaitForSeconds(startDelay);

        // If the soil is already animating, its animation is not restarted or awaited.
        if (!soil.IsAnimating)
        {
            soil.PlayLevelCompleteAnimation();
            while (soil.IsAnimating)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        transitioningOut = false;
    }

    private IEnumerator FillComplete()
    {
        // LeapingDispensedGroup keeps waiting while this flag is true.
        isPlayingFillComplete = true;

        boneAnimation.Play(fillCompleteAnim);
        postFilledParticles.Play();

        while (boneAnimation.isPlaying && isPlayingFillComplete)
        {
            yield return new WaitForEndOfFrame();
        }

        isPlayingFillComplete = false;
    }

    private IEnumerator TransOut(float delay)
    {
        // Waits the caller's stagger, then one frame, then lifts the piece forward in z before
        // picking the clip.
        yield return new WaitForSeconds(delay);
        yield return new WaitForEndOfFrame();
        boneAnimation.Stop();
        UpdateLevelCompleteZOffset();
        yield return new WaitForEndOfFrame();

        BoardData.DifficultyRatingType difficultyRating = LevelSequenceController.controller.CurrentLevelData.DifficultyRating;

        string levelCompletionAnimPostfix = "EasyMid";
        // EASY and MID ratings, and any rating not listed, use the default suffix. With the
        // default names, HARD plays "Level Complete HardExtreme".
        switch (difficultyRating)
        {
            case BoardData.DifficultyRatingType.EASY:
            case BoardData.DifficultyRatingType.MID:
                levelCompletionAnimPostfix = "EasyMid";
                break;
            case BoardData.DifficultyRatingType.HARD:
            case BoardData.DifficultyRatingType.SUPER_HARD:
                levelCompletionAnimPostfix = "HardExtreme";
                break;
        }

        boneAnimation.Play(string.Format("{0} {1}", levelCompleteAnim, levelCompletionAnimPostfix));
        while (boneAnimation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        boneAnimation.Play(lockedAnim);
        while (boneAnimation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        // The z lift applies only for the two clips. The offset is cleared once both finish.
        ResetBoneAnimationZOffset();

        transitioningOut = false;
    }

    public override bool IsTransitioningOut()
    {
        return transitioningOut;
    }
}
