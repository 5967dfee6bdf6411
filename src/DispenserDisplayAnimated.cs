/*
 * Plays a dispenser's full or empty bone animation, picking the clip by its height, whenever the
 * dispenser raises stateDidChange. Awake builds the animation and subscribes, and UpdateState uses
 * cached flags so a clip restarts only when the shown state or height changes.
 */
using UnityEngine;


public class DispenserDisplayAnimated : AttachSmoothMovesAnim
{
    // Animation to play when dispenser is full
    public string fullAnim = "FullAnim";
    // Animation to play when dispenser is empty
    public string emptyAnim = "EmptyAnim";
    
    private Dispenser dispenser;
    private bool isDisplayingEmpty = false;
    
    /// <summary>
    /// Starts at -1, so the first FULL update with a non-negative height plays its clip.
    /// </summary>
    private int lastHeight = -1;

    protected override void Awake()
    {
        CreateBoneAnim();
        Initialise();
    }

    private void AnimateFull()
    {
        boneAnim.Stop();
        // With height 2, this plays "FullAnim2".
        boneAnim.Play(fullAnim + dispenser.Height); 
    }
    
    private void AnimateEmpty()
    {
        boneAnim.Stop();
        boneAnim.Play(emptyAnim + dispenser.Height); 
    }
    
    void Initialise()
    {
        dispenser = GetComponent<Dispenser>();
        dispenser.stateDidChange += UpdateState;
    }
    
    void UpdateState()
    {
        // EMPTYING matches neither branch, so the current clip keeps playing.
        if (dispenser.state == Dispenser.State.EMPTY)
        {
            if (!isDisplayingEmpty)
            {
                AnimateEmpty();
                isDisplayingEmpty = true;
            }
        }
        else if (dispenser.state == Dispenser.State.FULL)
        {
            // A height change while full replays the full clip at the new height. The empty clip
            // does not react to height changes.
            if (isDisplayingEmpty || lastHeight != dispenser.height)
            {
                lastHeight = dispenser.height;
                AnimateFull();
                isDisplayingEmpty = false;
            }
        }
    }
}
