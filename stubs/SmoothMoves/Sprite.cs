// Stand-in for SmoothMoves' Sprite (a quad drawn from a SmoothMoves texture atlas): its colour and texture are kept as data; nothing is drawn.
using UnityEngine;

namespace SmoothMoves
{
	public class Sprite : MonoBehaviour
	{
		public TextureAtlas atlas;
		public Color color = Color.white;
		public string textureGUID = "";

		public void SetColor(Color c) { color = c; }
		public void SetTextureGUID(string guid) { textureGUID = guid; }
	}
}
