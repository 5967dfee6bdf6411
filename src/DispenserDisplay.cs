using UnityEngine;


public class DispenserDisplay : MonoBehaviour
{
    // Object displayed when dispenser can be activated.
    public GameObject displayWhenFull;
    // Object displayed when dispenser is empty and cannot be activated.
    public GameObject displayWhenEmpty;

    private Dispenser dispenser;

    protected void Start ()
    {
        dispenser = GetComponent<Dispenser>();
    }

    protected void Update ()
    {
        // This check runs every frame; EMPTYING and FULL both show the full object.
        if (dispenser.state == Dispenser.State.EMPTY)
        {
            displayWhenFull.SetActive(false);
            displayWhenEmpty.SetActive(true);
        }
        else
        {
            displayWhenFull.SetActive(true);
            displayWhenEmpty.SetActive(false);
        }
    }
}
