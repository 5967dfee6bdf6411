// Stand-in for NGUI's UIDraggablePanel (a UIPanel whose contents scroll by dragging): moves the panel and shifts its clip area the other way, so the contents scroll under a fixed window.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	/// <summary>How far a drag moves the contents on each axis (0 locks an axis).</summary>
	public Vector3 scale = Vector3.one;

	bool mDragStarted;

	/// <summary>True once the contents were dragged since the last press.</summary>
	public bool dragStarted { get { return mDragStarted; } }

	public void Press(bool pressed)
	{
		if (enabled && pressed) mDragStarted = false;
	}

	public void Drag(Vector2 delta)
	{
		if (!enabled) return;
		mDragStarted = true;
		Move(new Vector3(delta.x * scale.x, delta.y * scale.y, 0f));
	}

	/// <summary>Scrolls so the clip area shows the contents from 0 (left / top edge) to 1 (right / bottom edge).</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Rect clip = GetComponent<UIPanel>().clipRange;
		if (clip.width <= 0f || clip.height <= 0f) return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
		float spareX = b.size.x - clip.width, spareY = b.size.y - clip.height;
		float dx = spareX > 0f ? b.min.x + x * spareX - clip.x : 0f;
		float dy = spareY > 0f ? b.max.y - y * spareY - (clip.y + clip.height) : 0f;
		Move(new Vector3(-dx, -dy, 0f));
	}

	void Move(Vector3 d)
	{
		UIPanel panel = GetComponent<UIPanel>();
		transform.localPosition += d;
		panel.clipRange = new Rect(panel.clipRange.x - d.x, panel.clipRange.y - d.y, panel.clipRange.width, panel.clipRange.height);
	}
}
