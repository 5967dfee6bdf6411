/*
 * Runs in edit mode as well as play mode, copying ScreenUtil.Size into a public field every frame
 * so the current size shows in the Inspector.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DebugResolution : MonoBehaviour {

	public Vector2 screenSize;

	void Update () 
	{
		screenSize = ScreenUtil.Size;
	}
}
