using UnityEngine;

/// <summary>
/// The banner across the top of the menu screens: a title, an optional number badge (the pack
/// number on level select) and, for a pack, that pack's colours. One instance is shared by the
/// screens that show it.
/// </summary>
public class TitleBanner : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel numberLabel;
	public UISprite badge;
	public LevelSequenceColors sequenceColors;
	
	private Color defaultTitleColor;
	private Color defaultBadgeColor;
	
	private void Awake()
	{
		defaultTitleColor = titleLabel.color;
		if (badge != null) {
			defaultBadgeColor = badge.color;
		}
	}
	
	/// <summary>
	/// An empty number hides the badge; a null sequence restores the banner's own colours.
	/// </summary>
	public void Show(string title, string number, LevelSequence sequence)
	{
		titleLabel.text = title;
		titleLabel.color = sequence != null ? sequenceColors.GetFontColorForSequence(sequence) : defaultTitleColor;
		titleLabel.MarkAsChanged();
		
		bool hasNumber = !string.IsNullOrEmpty(number);
		if (numberLabel != null) {
			numberLabel.text = hasNumber ? number : string.Empty;
			numberLabel.enabled = hasNumber;
		}
		if (badge != null) {
			badge.enabled = hasNumber;
			badge.color = sequence != null ? sequenceColors.GetBadgeColorForSequence(sequence) : defaultBadgeColor;
		}
	}
}
