/*
 * Tracks which board dispensers are complete and moves this object to the most recently completed
 * one, where an undo symbol fades in. Update polls every dispenser each frame against
 * activatedDispensers. A newly complete dispenser is appended and becomes the last one. A
 * dispenser that is no longer complete is removed, and the new final entry becomes the last one.
 * When a dispenser loses completion and the restart slider is not activating, PlayUndoAnim plays
 * the bone animation at it. Reset runs in Awake and on each level load; it hides everything and
 * empties the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;

public class SnapToLastActivatedDispenser : MonoBehaviour
{
    public SmoothMoves.Sprite undo;
    public Collider hitCollider;
    public BoneAnimation boneAnim;
    public Vector3 idlePosition;
    public string undoAnim = "UndoAnim";
    /// <summary>
    /// Z given to the animation container while the undo animation plays.
    /// </summary>
    public float undoAnimZDepth = -200;
    private float undoSymbolFadeInDuration = 0.5f;
    
    private bool isPlayingUndoAnim;
    private bool isUndoSymbolFadingIn;
    /// <summary>
    /// Kept in completion order, so the final element is the most recently completed dispenser that
    /// is still complete.
    /// </summary>
    private List<Dispenser> activatedDispensers;
    private Dispenser lastActivatedDispenser;
    
    public Dispenser GetLastActivatedDispenser() {
        return lastActivatedDispenser;
    }

    protected void Awake() {
        LevelSequenceController.levelLoadedEvent += Reset;
        Reset();
    }
    
    protected void OnDestroy() {
        LevelSequenceController.levelLoadedEvent -= Reset;
    }

    public void Reset() {
        boneAnim.gameObject.SetActive(false);
        hitCollider.enabled = false;
        undo.gameObject.SetActive(false);
        lastActivatedDispenser = null;
        activatedDispensers = new List<Dispenser>();
    }
    
    IEnumerator PlayUndoAnim(Dispenser dispenser) {
        isPlayingUndoAnim = true;
        Transform animContainer = boneAnim.transform.parent;
        // The animation container moves to the dispenser that lost completion, with its z replaced
        // by undoAnimZDepth.
        Vector3 animContainerPos = dispenser.transform.position;
        animContainerPos.z = undoAnimZDepth;
        animContainer.position = animContainerPos;
        boneAnim.gameObject.SetActive(true);
        boneAnim.Stop();
        boneAnim.Play(undoAnim);
        
        Vector3 currPos = transform.position;
        // This object jumps to the new last dispenser, or stays put if none is left. The bone
        // animation is pinned in world space at this object's previous position.
        Vector3 newPos = (lastActivatedDispenser == null) ? currPos : new Vector3(lastActivatedDispenser.transform.position.x, lastActivatedDispenser.transform.position.y, idlePosition.z);
        transform.position = newPos;
        boneAnim.transform.position = currPos;
        
        // Waits one frame per pass until the clip stops or isPlayingUndoAnim is cleared.
        while (boneAnim.isPlaying && isPlayingUndoAnim) {
            yield return new WaitForEndOfFrame();
        }
        
        boneAnim.transform.position = currPos;
        
        // With no completed dispenser left, the animation hides and this object returns to
        // idlePosition. If the undo symbol is still showing, it and the collider are switched off
        // and the list is emptied.
        if (lastActivatedDispenser == null) {
            boneAnim.gameObject.SetActive(false);
            transform.position = idlePosition;
            if (undo.gameObject.activeInHierarchy) {
                hitCollider.enabled = false;
                undo.gameObject.SetActive(false);
                activatedDispensers = new List<Dispenser>();
            }
        }
        isPlayingUndoAnim = false;
    }
    
    void TriggerUndoSymbolFadeIn() {
        // The fade is cancelled first so only one runs, and each trigger starts again from fully
        // transparent.
        CancelUndoSymbol();
        StartCoroutine("UndoSymbolFadeIn");
    }
    
    /// <summary>
    /// The fade is started by name, so stopping it by name ends a running fade.
    /// </summary>
    void CancelUndoSymbol() {
        isUndoSymbolFadingIn = false;
        StopCoroutine("UndoSymbolFadeIn");
    }
    
    IEnumerator UndoSymbolFadeIn() {
        isUndoSymbolFadingIn = true;
        undo.gameObject.SetActive(true);
        Color origColor = Color.white;
        origColor.a = 0.0f;
        undo.SetColor(origColor);
        Color targetColor = Color.white;
        
        float t = 0;
        // Alpha follows elapsed time: with a 0.5 second fade, 0.25 seconds in gives alpha 0.5.
        // Cancelling clears the flag and ends the loop, and the final full-opacity step is
        // skipped.
        while (t < undoSymbolFadeInDuration && isUndoSymbolFadingIn) {
            t += Time.deltaTime;
            undo.SetColor(Color.Lerp(origColor, targetColor, t / undoSymbolFadeInDuration));
            yield return new WaitForEndOfFrame();
        }
        
        if (isUndoSymbolFadingIn) {
            undo.SetColor(targetColor);
            isUndoSymbolFadingIn = false;
        }
    }

    protected void Update() {
        // This lists every dispenser on the board, so the count comparison below
        // means every dispenser is complete.
        List<Dispenser> boardDispensers = Board.board.GetCellObjectsOfType<Dispenser>();
        // Reset in Awake sets the list before the first Update.
        if (activatedDispensers != null) {
            List<Dispenser> deactivatedDispensers = new List<Dispenser>();
            foreach (Dispenser dispenser in boardDispensers) {
                if (dispenser.Complete() && !activatedDispensers.Contains(dispenser)) {
                    hitCollider.enabled = true;
                    activatedDispensers.Add(dispenser);
                    lastActivatedDispenser = dispenser;
                    // If the new dispenser is the last one to complete, the symbol and animation
                    // are hidden. Otherwise the symbol fades in. The collider stays enabled in
                    // both cases.
                    bool allAreActivated = activatedDispensers.Count == boardDispensers.Count;
                    undo.gameObject.SetActive(!allAreActivated);
                    
                    transform.position = new Vector3(lastActivatedDispenser.transform.position.x, lastActivatedDispenser.transform.position.y, idlePosition.z);
                    boneAnim.gameObject.SetActive(true);
                    if (allAreActivated) {
                        boneAnim.gameObject.SetActive(false);
                    } else {
                        TriggerUndoSymbolFadeIn();
                    }
                } else if (activatedDispensers.Contains(dispenser) && !dispenser.Complete()) {
                    deactivatedDispensers.Add(dispenser);
                    activatedDispensers.Remove(dispenser);
                    // The fallback is the final remaining entry. With [A, B, C], if C loses
                    // completion the list becomes [A, B] and B is the last one.
                    lastActivatedDispenser = (activatedDispensers.Count > 0) ? activatedDispensers[activatedDispensers.Count - 1] : null;
                    bool isAnyDispenserActivated = lastActivatedDispenser != null;
                    undo.gameObject.SetActive(isAnyDispenserActivated);
                    if (isAnyDispenserActivated) {
                        TriggerUndoSymbolFadeIn();
                    }
                    // The collider follows the symbol's visibility.
                    hitCollider.enabled = undo.gameObject.activeInHierarchy;
                }
            }
            // Only the first dispenser that lost completion this frame gets the undo animation,
            // and any running one is stopped before it starts.
            if (!RestartController.Instance.IsSliderActivating && deactivatedDispensers.Count > 0) {
                StopCoroutine("PlayUndoAnim");
                StartCoroutine(PlayUndoAnim(deactivatedDispensers[0]));
            }
        }
    }
}
