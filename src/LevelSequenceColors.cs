using UnityEngine;

/// <summary>
/// The colours of each level pack, found by the pack's ShortNameIdentifier: the badge tint, the
/// font colour and the texture of the edge highlight shown round a solved board. Packs not listed
/// take the defaults (no texture).
/// </summary>
public class LevelSequenceColors : MonoBehaviour
{
	[System.Serializable]
	public class PackColors
	{
		public string shortNameIdentifier;
		public Color badgeColor = Color.white;
		public Color fontColor = Color.white;
		public Texture2D edgeHighlightTexture;
	}
	
	public PackColors[] packs;
	public Color defaultBadgeColor = Color.white;
	public Color defaultFontColor = Color.white;
	
	private PackColors GetColors(LevelSequence sequence)
	{
		foreach (PackColors pack in packs) {
			if (pack.shortNameIdentifier == sequence.ShortNameIdentifier) {
				return pack;
			}
		}
		return null;
	}
	
	public Color GetBadgeColorForSequence(LevelSequence sequence)
	{
		PackColors pack = GetColors(sequence);
		return pack != null ? pack.badgeColor : defaultBadgeColor;
	}
	
	public Color GetFontColorForSequence(LevelSequence sequence)
	{
		PackColors pack = GetColors(sequence);
		return pack != null ? pack.fontColor : defaultFontColor;
	}
	
	public Texture2D GetEdgeHighlightTextureForSequence(LevelSequence sequence)
	{
		PackColors pack = GetColors(sequence);
		return pack != null ? pack.edgeHighlightTexture : null;
	}
}
