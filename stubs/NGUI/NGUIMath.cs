// Stand-in for NGUI's NGUIMath: the bounds of the widgets under a transform.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>Bounds of the enabled widgets under root (root included), in root's own space; empty at root's origin when there are none.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root)
	{
		Vector3 min = Vector3.zero, max = Vector3.zero;
		bool any = false;
		foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			Vector2 size = w.relativeSize, off = w.pivotOffset;
			float x0 = -off.x * size.x, y1 = off.y * size.y;
			for (int corner = 0; corner < 4; corner++)
			{
				Vector3 local = new Vector3(x0 + (corner & 1) * size.x, y1 - (corner >> 1) * size.y, 0f);
				Vector3 p = root.InverseTransformPoint(w.transform.TransformPoint(local));
				min = any ? new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z)) : p;
				max = any ? new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z)) : p;
				any = true;
			}
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
