/*
 * After StartHovering, moves the transform between minPos and maxPos, each frame covering speed
 * times frame time of the remaining distance, so it slows near each end; within one unit it snaps,
 * swaps target and picks a speed from 0.5 to 1.
 */
using System;
using System.Collections;
using UnityEngine;

public class HoverSpriteAnim : MonoBehaviour
{
    public Vector3 minPos;
    public Vector3 maxPos;
    public Vector3 targetPos;
    public Vector3 startPos;

    private bool isAnimating;
    private float speed=2.5f;
    
    public void StartHovering()
    {
        if (!isAnimating ) {
            isAnimating = true;
            StartCoroutine(Hover());
        }
    }

    private IEnumerator Hover()
    {
        while (isAnimating) {
            if ((Vector3.Distance(transform.localPosition, targetPos) < 1f)) {
                transform.localPosition = targetPos;
                if (targetPos == maxPos) {
                    startPos = maxPos;
                    targetPos = minPos;
                } else {
                    startPos = minPos;
                    targetPos = maxPos;
                }
                speed = UnityEngine.Random.Range(0.5f, 1f);
            } else {
                // With 10 units left, speed 2.5 and a 0.02 second frame, the step is 0.5.
                transform.localPosition += (((targetPos) - transform.localPosition) * Time.deltaTime * speed);
            }
            
            yield return new WaitForEndOfFrame();
        }
    }
}
