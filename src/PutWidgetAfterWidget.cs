/*
 * Places this object after a followed UIWidget along one axis, at Start or after the first frame.
 * It goes below the widget when vertical and to its right when horizontal, or level with the
 * widget's position when willCenter is set.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class PutWidgetAfterWidget : MonoBehaviour 
{
	public UIWidget follow;
	public float offset;
	public bool doOnStart;
	public bool endOfFrame;
	public bool updateInEditor;
	public bool willCenter;
	
	public bool isVertical = true;
	
	private void Start()
	{
		if (doOnStart)
		{
			if (!endOfFrame)
				UpdatePosition();
			else
				StartCoroutine(UpdatePositionAtEndOfFrame());
		}
	}
	
	private IEnumerator UpdatePositionAtEndOfFrame()
	{
		yield return new WaitForEndOfFrame();
		UpdatePosition();
	}

	private void UpdatePosition()
    {
		if(isVertical)
		{
			if(willCenter)
				GeometryUtils.SetLocalY(transform, follow.transform.localPosition.y);
			else
				GeometryUtils.SetLocalY(transform, follow.transform.localPosition.y - follow.relativeSize.y*follow.transform.localScale.y + offset);
		}
		else // Horizontal
		{
			// Horizontally the scaled width is added rather than subtracted: X 10, width 1, scale
			// 50, offset 4 gives 64.
			if(willCenter)
				GeometryUtils.SetLocalX(transform, follow.transform.localPosition.x);
			else
				GeometryUtils.SetLocalX(transform, follow.transform.localPosition.x + follow.relativeSize.x*follow.transform.localScale.x + offset);
				
		}
	}
}
