using UnityEngine;

/// <summary>
/// Sets one component of a transform's local position or scale, keeping the others.
/// </summary>
public class GeometryUtils
{
	public static void SetLocalX(Transform t, float x)
	{
		Vector3 p = t.localPosition;
		p.x = x;
		t.localPosition = p;
	}
	
	public static void SetLocalY(Transform t, float y)
	{
		Vector3 p = t.localPosition;
		p.y = y;
		t.localPosition = p;
	}
	
	public static void SetLocalScaleX(Transform t, float x)
	{
		Vector3 s = t.localScale;
		s.x = x;
		t.localScale = s;
	}
	
	public static void SetLocalScaleY(Transform t, float y)
	{
		Vector3 s = t.localScale;
		s.y = y;
		t.localScale = s;
	}
}
