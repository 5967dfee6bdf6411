/*
 * Keeps its GameObject alive across scene loads, then removes only this component.
 */
using UnityEngine;

public class PersistantObject : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		Destroy(this);
	}
}
