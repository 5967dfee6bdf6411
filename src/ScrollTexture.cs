/*
 * Scrolls the material's main texture vertically by elapsed game time times scrollSpeed.
 */
using UnityEngine;

public class ScrollTexture : MonoBehaviour
{
    public float scrollSpeed = 0.5F;

    protected void Update()
    {
        float offset = Time.time * scrollSpeed;
        renderer.material.SetTextureOffset("_MainTex", new Vector2(0, offset));
    }
}
