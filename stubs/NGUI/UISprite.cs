// Stand-in for NGUI's UISprite (a widget showing one sprite of a UIAtlas): atlas and sprite name are kept as data.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";
	UIAtlas mDrawnAtlas;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { if (mSpriteName != value) { mSpriteName = value; MarkAsChanged(); } } }

	/// <summary>Takes up a changed atlas: the sprite is drawn again from it.</summary>
	public void Update()
	{
		if (mDrawnAtlas == mAtlas) return;
		mDrawnAtlas = mAtlas;
		MarkAsChanged();
	}
}
