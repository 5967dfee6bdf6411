/*
 * Loads a Resources asset by name on first access to Item and caches it; a failed load stays null
 * and is tried again on the next access.
 */
using UnityEngine;

public class ResourceReference : MonoBehaviour
{
    public string resourceName;
    private Object resource;

    public Object Item
    {
        get
        {
            if (resource == null)
            {
                // Resource may not have been loaded yet
                resource = Resources.Load(resourceName);
            }

            return resource;
        }
    }
}
