using UnityEngine;


/// <summary>
/// A board object that releases a group of walls when swiped. Its height is the number of walls and
/// also picks the display animation.
/// </summary>
public class Dispenser : CellObject
{
    // Prefab to copy for each dispensed objects
    public GameObject dispensedPrefab;
    // Object sounts played when dispenser is hit and touch released
    public PlaySound soundToPlayOnTouch;
    public PlaySound soundToPlayOnRelease;
    // type of object to make this dispenser
    public CellObjectType dispenserType;
    public event System.Action stateDidChange;
    
    // state of this dispenser... is it full, empty, or about to empty.
    public enum State
    {
        EMPTY,
        EMPTYING,
        FULL
    }

    // group containing actual dispensing objects.
    private DispensedGroup dispensedGroup;
    // Cell this dispenser is positioned in.
    private Cell cell;
    // save state, which keeps track of whether this dispenser is complete etc.
    class DispenserSaveState : CellObject.SavedState
    {
        public bool dispensedGroupComplete;

        public DispenserSaveState (Dispenser owner) : base (owner)
        {
        }
    }
    // Is this dispenser waiting for touch release
    private bool waitingForTouchRelease = false;

    protected override void DoReset ()
    {
        StopAllCoroutines ();
        
        dispensedGroup.Reset ();
        // The dispenser only removes itself from a cell that still holds it, so a repeated reset
        // does nothing to the cell.
        if (cell != null && cell.Contains(this))
	        cell.RemoveCellObject(this);
    }
    
    public int height = 1;
    
    public void SetHeight(int height)
    {
        this.height = height;
        // Listeners such as the animated display redraw for the new height.
        if (stateDidChange != null)
            stateDidChange();
    }
    
    public override int Height
    {
        get { return height; }
        set { SetHeight(value); }
    }
    
    public State state
    {
        get
        {
            // Before initialisation there is no group to ask, so the dispenser reports FULL.
            if (!Initialised)
            {
                return State.FULL;
            }
            if (dispensedGroup.Complete())
            {
                return State.EMPTY;
            }
            // EMPTYING only lasts while a successful activation is still running, before the group
            // reports complete.
            if (dispensedGroup.WillActivateSuccessfully())
            {
                return State.EMPTYING;
            }
            return State.FULL;
        }
    }
    
    public Cell GetCell()
    {
        return cell;
    }
    
    public bool IsStacked()
    {
        if (dispensedGroup != null)
        {
            return dispensedGroup.IsStacked();
        }
        return false;
    }
    
    // Activate this dispenser in a particular direction... i.e. swipe the dispenser which way do you want the items to go?
    public void ActivateInDirection (CellDirection direction, float baseMoveTimeOverride)
    {
        dispensedGroup.ActivateInDirection (direction, baseMoveTimeOverride);
        if (stateDidChange != null)
            stateDidChange();
    }

    public override CellObjectType type
    {
        get
        {
            return dispenserType;
        }
    }

    public override bool Crushed
    {
        get { return false; }
    }


    public override CellDirection PushDirection
    {
        get
        {
            Debug.LogError ("This object does not push in a direction!");
            return CellDirection.Invalid;
        }
    }

    public override void Crush ()
    {
        Debug.LogError ("Crushing an item that cannot be crushed!");
    }

    public override bool IsHidden
    {
        get { return false; }
    }

    public override void Hide ()
    {
        Debug.LogError ("Hiding an item that cannot be hidden!");
    }


    // If all items have been dispensed this returns true
    public bool Complete ()
    {
        if (dispensedGroup != null)
        {
            return dispensedGroup.Complete ();
        }
        return false;
    }

    public override SavedState GetSavedState ()
    {
        return new DispenserSaveState (this) {dispensedGroupComplete = dispensedGroup.Complete ()};
    }

    public bool IsDispensing
    {
        get
        {
            return dispensedGroup.Sliding;
        }
    }

    public override void RestoreSavedState (CellObject.SavedState oldState)
    {
        DispenserSaveState dispSt = oldState as DispenserSaveState;
        // Undo only clears completion; a saved complete state leaves the group unchanged.
        if (!dispSt.dispensedGroupComplete)
        {
            dispensedGroup.MakeNotComplete ();
        }
        if (stateDidChange != null)
            stateDidChange();
    }

    // release signal from touch controller
    public void Released ()
    {
        // play the clicking noise
        if (waitingForTouchRelease)
        {
            waitingForTouchRelease = false;
            if (soundToPlayOnRelease != null)
            {
                soundToPlayOnRelease.Play();
            }
        }
    }

    // Called when a new touch hits (from FireController)
    public void CancelWaitForTouchRelease(bool playReleaseSound)
    {
        if (waitingForTouchRelease)
        {
            waitingForTouchRelease = false;
            if (soundToPlayOnRelease != null && playReleaseSound)
            {
                soundToPlayOnRelease.Play();
            }
        }
    }

    // Touch of this dispenser started
    public void Touched ()
    {
        soundToPlayOnTouch.Play();
        waitingForTouchRelease = true;
    }

    protected override void DoInitialisation ()
    {
        cell = GetClosestCell ();
        // The dispenser registers in the nearest cell before the group is built, because the group
        // reads that cell through GetCell.
        cell.AddCellObject (this);
        dispensedGroup = GetComponent<DispensedGroup> ();
        // The height decides how many walls the group creates.
        dispensedGroup.Init (this, dispensedPrefab, height);
        
        Vector3 pos = transform.position;
        // Pushes the dispenser to z -100, toward the camera.
        pos.z = -100.0f;
        transform.position = pos;
        
        if (stateDidChange != null)
            stateDidChange();
    }
}
