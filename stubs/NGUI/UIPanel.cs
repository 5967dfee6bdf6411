// Stand-in for NGUI's UIPanel (the parent that batches and clips its widgets): only its clipping area is kept.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	/// <summary>The area shown, in the panel's own space; zero size shows everything (NGUI keeps this as a Vector4).</summary>
	public Rect clipRange;
}
