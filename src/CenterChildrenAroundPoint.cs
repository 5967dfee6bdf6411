/*
 * Repositions this transform around centerPoint by subtracting, per axis, either a positive
 * sizeOverrides value or the half-extents of the NGUI widget bounds measured beneath it.
 */
using UnityEngine;

public class CenterChildrenAroundPoint : MonoBehaviour 
{
	/**
	 ************ Fields ************ 
	 */
		
	public Vector2 centerPoint = Vector2.zero;
	public Vector2 sizeOverrides = Vector2.zero;
	
	/**
	 ************ Functions ************ 
	 */
	
	public void CenterChildren()
	{
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
		if(sizeOverrides.x>0)
		{
			GeometryUtils.SetLocalX(transform, -sizeOverrides.x + centerPoint.x);
		}
		else
		{
			// For example, extents.x of 50 with centerPoint.x of 10 sets local X to -40.
			GeometryUtils.SetLocalX(transform, -bounds.extents.x + centerPoint.x);
		}
		if(sizeOverrides.y>0)
		{
			GeometryUtils.SetLocalY(transform, -sizeOverrides.y + centerPoint.y);
		}
		else
		{
			GeometryUtils.SetLocalY(transform, -bounds.extents.y + centerPoint.y);
		}
	}
}
