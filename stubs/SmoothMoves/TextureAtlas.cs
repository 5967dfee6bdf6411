// Stand-in for SmoothMoves' TextureAtlas (the asset that lists an atlas's textures by name and GUID).
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
	public class TextureAtlas : ScriptableObject
	{
		public List<string> textureNames = new List<string>();
		public List<string> textureGUIDs = new List<string>();

		/// <summary>The GUID listed for the texture name, or "" when the atlas has no such texture.</summary>
		public string GetTextureGUIDFromName(string textureName)
		{
			int i = textureNames.IndexOf(textureName);
			return i < 0 || i >= textureGUIDs.Count ? "" : textureGUIDs[i];
		}
	}
}
