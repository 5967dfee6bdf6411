using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Holds the objects of one dispenser. Subclasses decide how a swipe becomes a move and when the
/// group counts as complete.
/// </summary>
public abstract class DispensedGroup : MonoBehaviour
{
    // List of dispensed objects in this group.
    protected Dispensed[] objects;
    // Dispenser which owns this group.
    protected Dispenser dispenser;
    
    
    // Reset this group and its objects
    public virtual void Reset()
    {
        // Coroutines are stopped before the objects go back to the cache, so no animation keeps
        // touching objects that have been returned.
        StopAllCoroutines();
        
        // return existing objects to the cache
        if (objects != null)
        {
            foreach (Dispensed dispensed in objects)
            {
                // Only initialised objects go back to the cache, so a partly built group can still
                // be reset.
                if (dispensed.Initialised)
                {
                    ObjectCache.Return (dispensed);
                }
            }
        }
        dispenser = null;
        objects = null;
    }

    // Initialise this group from a given dispenser and list of dispensable objects.
    public void Init (Dispenser dispenser, GameObject dispensedObjectPrefab, int numDispensedObjects)
    {
        this.dispenser = dispenser;
        // One object is made per unit of dispenser height, taking instances from ObjectCache by
        // the prefab's type.
        objects = new Dispensed[numDispensedObjects];
        for (int i = 0; i < numDispensedObjects; i++)
        {
            objects[i] = ObjectCache.Get (dispensedObjectPrefab.GetComponent<Dispensed>().type) as Dispensed;
            objects[i].transform.parent = transform;
            objects[i].transform.localPosition = Vector3.zero;
            objects[i].Initialise();
        }
    }

    // Triggers the animation from the first dispensed object to the next.
    // All information from this move attempt is used. directionalBlocks was obtained from
    // directionalBlockVisitOrder, and restingCells was obtained from restingCellVisitOrder
    public void TriggerAnimation (CellDirection initDirection, DirectionalBlock[] directionalBlocks, int[] directionalBlockVisitOrder, Cell[] restingCells, int[] restingCellVisitOrder, float pauseBetweenMoves, float baseMoveTime, bool considerDistance)
    {
        // Move all dispensed objects
        for (int i = 0; i < objects.Length; i++)
        {
            // If we're considering distance in our anim, then we'll multiply the base move time by (i+1) (where i+1 ranges from 1 to num objects)
            float moveTime = considerDistance ? baseMoveTime * (i + 1) : baseMoveTime;
            
            // We reverse the order in which we visit the resting cells, since the first thing we need to do is
            // move the items n spaces, where n is the length of restingCells -1. The second object needs to move
            // no spaces, etc.
            int revOrder = restingCells.Length - 1 - i;
            // Object i goes to restingCells[length-1-i], so restingCells must have at least as
            // many entries as there are objects.
            Cell restingCell = restingCells [revOrder];
            
            objects [i].slideDirection = initDirection;
            // Each later object starts after a longer pause: pauseBetweenMoves multiplied by i.
            objects [i].MoveThroughCells (directionalBlocks, directionalBlockVisitOrder, restingCell, restingCellVisitOrder [revOrder], moveTime, pauseBetweenMoves * i);
        }       
    }
    
    // Trigger the animation for this group
    // Concrete implementations should create the correct move, then call TriggerAnimation
    public abstract void ActivateInDirection (CellDirection direction, float baseMoveTimeOverride);
    
    // Returns true if this group has successfully dispensed objects.
    public abstract bool Complete();
    
    // Returns the type of the dispenser which can emit these dispensable objects
    public abstract CellObjectType GetDispenserType();

    // Makes this group not complete... for the undo functionality. Called only when undoing a dispenser completion.
    public abstract void MakeNotComplete();
    
    public virtual bool IsStacked()
    {
        return false;
    }

    /// <summary>
    /// True while any object is still moving; false when the group has no objects.
    /// </summary>
    public bool Sliding
    {
        get
        {
            if (objects == null)
            {
                return false;
            }
            foreach (Dispensed dispensed in objects)
            {
                if (dispensed.IsInMotion)
                {
                    return true;
                }
            }
            return false;
        }
    }

    // Returns true if activating the dispenser in the current configuration will be successful (but will not
    // activate the dispenser, just query whether the activation will succeed.)
    public abstract bool WillActivateSuccessfully();

    public Dispensed[] Objects
    {
        get
        {
            return objects;
        }
    }
}
