using UnityEngine;

/// <summary>
/// The arrow of a directional block: once started, its texture scrolls along the arrow.
/// </summary>
public class ArrowScroll : MonoBehaviour
{
	public float scrollSpeed = 0.5f;
	
	private bool scrolling;
	private float offset;
	
	public void StartScrolling()
	{
		scrolling = true;
	}
	
	protected void Update()
	{
		if (scrolling) {
			offset += Time.deltaTime * scrollSpeed;
			renderer.material.SetTextureOffset("_MainTex", new Vector2(0, offset));
		}
	}
}
