/*
 * Child component that polls its parent's Dispensed every frame. It calls UpdateDisplayToCrushed
 * or UpdateDisplayToUncrushed only when the state enters or leaves CRUSHED, and displayingCrushed
 * remembers which call was made last.
 */
using UnityEngine;

public class DisableWhenDispensedCrushed : MonoBehaviour {

	private Dispensed dispensed;
	private bool displayingCrushed;

	// Use this for initialization
	void Start ()
	{
		dispensed = transform.parent.GetComponent<Dispensed>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( !displayingCrushed )
		{
			if( dispensed.state ==Dispensed.State.CRUSHED )
			{
				dispensed.UpdateDisplayToCrushed();
				displayingCrushed = true;
			}
		}
		else
		{
			if( dispensed.state != Dispensed.State.CRUSHED )
			{
				dispensed.UpdateDisplayToUncrushed();
				displayingCrushed = false;
			}
		}


	}
}
