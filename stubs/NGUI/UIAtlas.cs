// Stand-in for NGUI's UIAtlas (the texture the sprites and fonts are cut from): its texture and pixel size; a blank texture when no art is set.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public float pixelSize = 1f;
	[SerializeField] Texture mTexture;

	public Texture texture { get { return mTexture ?? (mTexture = new Texture2D(1, 1)); } set { mTexture = value; } }
}
