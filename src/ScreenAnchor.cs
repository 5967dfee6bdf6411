/*
 * Moves the object to one of nine screen anchor points plus an offset in pixels, converting
 * through the main camera. It runs once in Awake, also in edit mode because of ExecuteInEditMode.
 * Without a main camera the object stays put.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenAnchor : MonoBehaviour 
{
	public enum AnchorPoint
	{
		TopLeft,
		TopCenter,
		TopRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		BottomLeft,
		BottomCenter,
		BottomRight,
	}

	public Vector2			offset;
	public AnchorPoint		anchor = AnchorPoint.MiddleCenter;

	protected void Awake()
	{
		Snap();
	}

	private void Snap()
	{
        if (Camera.main != null)
        {
            Vector2 Size = ScreenUtil.Size;
            // Keeps the screen z (depth from the camera), so converting back places the object at
            // the same distance.
            Vector3 ScreenPos = Camera.main.WorldToScreenPoint(transform.position);

            switch (anchor)
            {
                case AnchorPoint.TopLeft:
                    // Screen y starts at the bottom, so the top edge is Size.y.
                    ScreenPos.y = Size.y;
                    ScreenPos.x = 0.0f;
                    break;
                case AnchorPoint.TopRight:
                    ScreenPos.y = Size.y;
                    ScreenPos.x = Size.x;
                    break;
                case AnchorPoint.TopCenter:
                    ScreenPos.y = Size.y;
                    ScreenPos.x = Size.x / 2.0f;
                    break;
                case AnchorPoint.BottomLeft:
                    ScreenPos.y = 0.0f;
                    ScreenPos.x = 0.0f;
                    break;
                case AnchorPoint.BottomRight:
                    ScreenPos.y = 0.0f;
                    ScreenPos.x = Size.x;
                    break;
                case AnchorPoint.BottomCenter:
                    ScreenPos.y = 0.0f;
                    ScreenPos.x = Size.x / 2.0f;
                    break;
                case AnchorPoint.MiddleLeft:
                    ScreenPos.y = Size.y / 2.0f;
                    ScreenPos.x = 0.0f;
                    break;
                case AnchorPoint.MiddleRight:
                    ScreenPos.y = Size.y / 2.0f;
                    ScreenPos.x = Size.x;
                    break;
                // Also covers MiddleCenter.
                default:
                    ScreenPos.x = Size.x / 2.0f;
                    ScreenPos.y = Size.y / 2.0f;
                    break;
            }

            // The offset is added after anchoring; for example, TopRight on 1024x768 with (-50,
            // -50) gives (974, 718).
            ScreenPos.x += offset.x;
            ScreenPos.y += offset.y;

            ScreenPos = Camera.main.ScreenToWorldPoint(ScreenPos);
            transform.position = ScreenPos;
        }
	}
}
