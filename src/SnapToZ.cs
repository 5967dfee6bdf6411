/*
 * Pins this object's world z to maintainZ on Start and whenever ZDepth is assigned.
 */
using UnityEngine;

public class SnapToZ : MonoBehaviour
{
    public float maintainZ;

    public float ZDepth {
        set {
            maintainZ = value;
            Snap();
        }
    }

    public void Snap() {
        // transform.position returns a struct copy, so z is edited on the copy and written back.
        Vector3 pos = transform.position;
        pos.z = maintainZ;
        transform.position = pos;
    }

    protected void Start()
    {
        Snap();
	}
}
