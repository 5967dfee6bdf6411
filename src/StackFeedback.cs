/*
 * Reacts to touches and swipes on a dispenser's game object. When a touch begins, every object in
 * the DispensedGroup on this object is stacked at this position; a cancel or any swipe result
 * unstacks them. An incorrect swipe also cancels the dispenser's wait for touch release and passes
 * the visited cells to SwipeFeedback for staggered negative feedback. A correct swipe fades out
 * any negative feedback still animating. Touch begin and cancel return early while
 * isCurrentlyAnimatingFeedback is true; a correct swipe clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class StackFeedback : MonoBehaviour
{
    public Color correctColorFeedback = Color.white;
    public Color incorrectColorFeedback = Color.white;
    public PlaySound negativeSound;
    public float incorrectFeedbackTweenDuration = 0.4f;
    
    public float scaleFeedbackChange = 0.125f;
    public float stackHeight = 7.0f;
    
    public string negativeSwipeAnimClip = "NegativeSwipe";
    public string positiveSwipeAnimClip = "PositiveSwipe";
    
    public float feedbackAnimZDepth = -200.0f;
    public float delayAfterLastNegativeFadeIn = 0.5f;
    public float negativeDelayBetweenEachCell = 0.25f;
    public float delayDecayFactor = 0.95f;
    
    private bool isCurrentlyAnimatingFeedback;

    public void RespondToTouchBegan() {
        if (isCurrentlyAnimatingFeedback) return;

        DispensedGroup dispensedGroup = gameObject.GetComponent<DispensedGroup>();
        Dispensed[] dispensedObjects = dispensedGroup.Objects;
        for (int i = 0; i < dispensedObjects.Length; i++) {
            // Each object gets its index in the group as its place in the stack, together with the
            // shared stackHeight.
            dispensedObjects[i].Stack(transform.position, i, stackHeight);
        }
    }
    
    public void RespondToTouchCancelled() {
        if (isCurrentlyAnimatingFeedback) return;

        Dispenser dispenser = gameObject.GetComponent<Dispenser>();
        if (dispenser != null) {
            // A cancel passes true here, while an incorrect swipe passes false.
            dispenser.CancelWaitForTouchRelease(true);
        }
        
        DispensedGroup dispensedGroup = gameObject.GetComponent<DispensedGroup>();
        Dispensed[] dispensedObjects = dispensedGroup.Objects;
        for (int i = 0; i < dispensedObjects.Length; i++) {
            dispensedObjects[i].Unstack();
        }
    }
    
    public void RespondToCorrectSwipe() {
        isCurrentlyAnimatingFeedback = false;
        // Any negative feedback still animating is faded out before the objects are unstacked.
        SwipeFeedback.FadeOutAnimatingNegativeFeedback();
        DispensedGroup dispensedGroup = gameObject.GetComponent<DispensedGroup>();
        Dispensed[] dispensedObjects = dispensedGroup.Objects;
        for (int i = 0; i < dispensedObjects.Length; i++) {
            dispensedObjects[i].Unstack();
        }
    }
    
    public void RespondToIncorrectSwipe(List<ICell> allCellsVisited, CellDirection direction) {
        Dispenser dispenser = gameObject.GetComponent<Dispenser>();
        if (dispenser != null) {
            dispenser.CancelWaitForTouchRelease(false);
        }
        // Unstack the dispensed objects
        DispensedGroup dispensedGroup = gameObject.GetComponent<DispensedGroup>();
        Dispensed[] dispensedObjects = dispensedGroup.Objects;
        for (int i = 0; i < dispensedObjects.Length; i++) {
            dispensedObjects[i].Unstack();
            negativeSound.Play();
        }
        // The three timing fields are passed through unchanged; SwipeFeedback decides how they
        // stagger the feedback across the visited cells.
        SwipeFeedback.PlayIncorrectSwipeFeedback(allCellsVisited, direction, negativeSound, negativeDelayBetweenEachCell, 
            delayDecayFactor, delayAfterLastNegativeFadeIn);
    }
    
    public void RespondToSwipe(CellDirection direction) {
        Vector3 feedbackPos = transform.position;
        // Keeps this object's x and y and replaces z with feedbackAnimZDepth for the positive
        // swipe animation.
        feedbackPos.z = feedbackAnimZDepth;
        SwipeFeedback.PlaySwipeFeedback(positiveSwipeAnimClip, direction, feedbackPos);
    }
}
