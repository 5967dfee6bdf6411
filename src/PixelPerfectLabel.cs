/*
 * Makes the sibling UILabel pixel-perfect once at start, then removes itself.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class PixelPerfectLabel : MonoBehaviour 
{
	private void Start()
	{
		GetComponent<UILabel>().MakePixelPerfect();
		Destroy (this);
	}
}
