/*
 * Each left-button press plays every configured bone animation in array order; each entry pairs a
 * BoneAnimation with the clip name to start on it.
 */
using UnityEngine;
using SmoothMoves;

public class ClickToPlay : MonoBehaviour 
{
	[System.Serializable]
	public class PlayAnim
	{
		public BoneAnimation boneAnimation;
		public string animToPlay;
	}
	public PlayAnim[] playAnimations;
		
	public void PLAY(PlayAnim play)
	{
		play.boneAnimation.Play(play.animToPlay);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Input.GetMouseButtonDown(0))
		{
			foreach (PlayAnim playAnim in playAnimations)
			{
				PLAY(playAnim);
			}
		}
	}
}
