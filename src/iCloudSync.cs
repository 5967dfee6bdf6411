/*
 * Declares a static parameterless event, iCloudUpdated; the class itself never raises it.
 */
using System;
using UnityEngine;

public class iCloudSync : MonoBehaviour
{
    public static event Action iCloudUpdated;
}
