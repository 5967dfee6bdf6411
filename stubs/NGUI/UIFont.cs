// Stand-in for NGUI's UIFont (a bitmap font in a UIAtlas); a font with a replacement hands every query on to it.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[SerializeField] UIFont mReplacement;
	[SerializeField] UIAtlas mAtlas;
	/// <summary>Line height in atlas pixels (no font data here: a default).</summary>
	[SerializeField] int mSize = 32;

	public UIFont replacement { get { return mReplacement; } set { mReplacement = value == this ? null : value; } }
	public UIAtlas atlas { get { return mReplacement != null ? mReplacement.atlas : mAtlas; } set { mAtlas = value; } }
	public int size { get { return mReplacement != null ? mReplacement.size : mSize; } set { mSize = value; } }
	public float pixelSize { get { UIAtlas a = atlas; return a != null ? a.pixelSize : 1f; } }
}
