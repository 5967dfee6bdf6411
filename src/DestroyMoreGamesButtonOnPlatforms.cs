/*
 * When the running platform is listed in platforms, destroys this GameObject and moves each
 * neighbour to the x value at the same index in neighbourLocalXPositionsToSetOnDestroy; with no
 * platforms set, only this component is removed, and on unlisted platforms nothing changes.
 */
using System;
using UnityEngine;

/// <summary>
/// Handles the destruction of the MoreGamesButton.
/// </summary>
public class DestroyMoreGamesButtonOnPlatforms : MonoBehaviour
{
    public RuntimePlatform[] platforms;
    public GameObject[] neighbours;
    public float[] neighbourLocalXPositionsToSetOnDestroy;

    private void Awake()
    {
        if (platforms == null || platforms.Length == 0) {
            Destroy(this);
            return;
        }

        foreach (var runtimePlatform in platforms) {
            if (runtimePlatform == Application.platform) {
                DestroyAndRepositionNeighbours();
            }
        }
    }

    private void DestroyAndRepositionNeighbours()
    {
        // Destroy is deferred to the end of the frame, so the neighbours below are still moved.
        Destroy(gameObject);

        // Both arrays must be non-empty and equal in length, because neighbours and x values are
        // paired by index.
        if (neighbours == null || neighbours.Length == 0
                || neighbourLocalXPositionsToSetOnDestroy == null || neighbourLocalXPositionsToSetOnDestroy.Length == 0
                || neighbours.Length != neighbourLocalXPositionsToSetOnDestroy.Length) {
            Debug.LogWarning("Unable to reposition More Games Button's neighbours "
                + "of type Game Object because the neighbours haven't been set correctly!");
            return;
        }

        for (int i = 0; i < neighbours.Length; i++) {
            var neighbourLocalPos = neighbours[i].transform.localPosition;
            neighbourLocalPos.x = neighbourLocalXPositionsToSetOnDestroy[i];
            neighbours[i].transform.localPosition = neighbourLocalPos;
        }
    }
}
