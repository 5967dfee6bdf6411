/*
 * Places this object directly below the followed UILabel, plus offset, either at Start or after
 * the first frame. The immediate path first repositions any PutLabelAfterLabel on the followed
 * label, recursively, so a chain settles from the top down.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class PutLabelAfterLabel : MonoBehaviour 
{
	public UILabel follow;
	public float offset;
	public bool doOnStart;
	public bool endOfFrame;
	public bool updateInEditor;
	
	private void Start()
	{
		if (doOnStart)
		{
			if (!endOfFrame)
				UpdatePosition(true);
			else
				StartCoroutine(UpdatePositionAtEndOfFrame());
		}
	}
	
	private IEnumerator UpdatePositionAtEndOfFrame()
	{
		yield return new WaitForEndOfFrame();
		UpdatePosition(false);
	}
	
	private void UpdatePosition(bool updateParent)
	{
		if (updateParent)
		{
			PutLabelAfterLabel parentPLAL = follow.GetComponent<PutLabelAfterLabel>();
			if (parentPLAL != null)
			{
				parentPLAL.UpdatePosition(true);
			}
		}
		UpdateLayout();		
	}
	
	public void UpdateLayout()
	{
		follow.MarkAsChanged();
		// New Y is the label's Y minus its scaled height plus offset: Y 100, relative height 2,
		// scale 20, offset -5 gives 55.
		GeometryUtils.SetLocalY(transform, follow.transform.localPosition.y - follow.relativeSize.y*follow.transform.localScale.y + offset);
		UILabel myLabel = GetComponent<UILabel>();
		if(myLabel)
		{
			myLabel.MakePixelPerfect();
		}
	}
	
	private void OnInspectorGUI()
	{
		GUILayout.Button("lol");
	}
}
