// Stand-in for NGUI's UITexture (a widget showing a material's texture).
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Material mMaterial;

	public Material material { get { return mMaterial; } set { mMaterial = value; MarkAsChanged(); } }
}
