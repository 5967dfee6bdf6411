using UnityEngine;

/// <summary>
/// The arrow of a directional block: its texture scrolls along the arrow (ScrollTexture).
/// StartScrolling sets it scrolling again if it has been switched off.
/// </summary>
public class ArrowScroll : ScrollTexture
{
	public void StartScrolling()
	{
		enabled = true;
	}
}
