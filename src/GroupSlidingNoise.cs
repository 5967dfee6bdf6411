/*
 * Plays a looping sliding sound while the DispensedGroup on the same object reports Sliding,
 * starting it when sliding begins and stopping it when sliding ends. wasSliding keeps Play and
 * Stop from repeating every frame.
 */
using UnityEngine;

[RequireComponent(typeof(DispensedGroup))]
public class GroupSlidingNoise : MonoBehaviour {

	public PlayLoopingSound slidingSound;

	private DispensedGroup dispensedGroup;
	private bool wasSliding;

	// Use this for initialization
	void Awake () {

		dispensedGroup = GetComponent<DispensedGroup>();

	}
	
	// Update is called once per frame
	void Update ()
	{
		if( wasSliding && !dispensedGroup.Sliding )
		{
			slidingSound.Stop();
			wasSliding = false;
		}
		else if( !wasSliding && dispensedGroup.Sliding )
		{
			slidingSound.Play();
			wasSliding = true;
		}

	}
}
