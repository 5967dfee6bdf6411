using UnityEngine;

/// <summary>
/// Root of each menu screen prefab. MenuManager hands the shared TitleBanner to screens that want
/// it; the screen then keeps the banner showing its own title, or the one set by OverrideTitle.
/// </summary>
public class MenuObject : MonoBehaviour
{
	public bool requiresBanner = true;
	/// <summary>
	/// Localisation key of the screen's title, e.g. "{Level Packs Title}"; empty for no title.
	/// </summary>
	public string titleKey;
	/// <summary>
	/// Where the banner sits, in the menu root's space.
	/// </summary>
	public Vector3 bannerPosition;
	
	private TitleBanner banner;
	private string title;
	private string number = string.Empty;
	private LevelSequence activeSequence;
	
	public bool RequiresBanner {
		get { return requiresBanner; }
	}
	
	public void TakeBanner(TitleBanner titleBanner)
	{
		banner = titleBanner;
		banner.transform.localPosition = bannerPosition;
		UpdateBanner();
	}
	
	public void OverrideTitle(string newTitle, string newNumber)
	{
		title = newTitle;
		number = newNumber;
		UpdateBanner();
	}
	
	public void SetActiveSequence(LevelSequence sequence)
	{
		activeSequence = sequence;
		UpdateBanner();
	}
	
	private void UpdateBanner()
	{
		if (banner == null) {
			return;
		}
		if (title == null) {
			title = string.IsNullOrEmpty(titleKey) ? string.Empty : Strings.LocalisedStringWithKey(titleKey);
		}
		banner.Show(title, number, activeSequence);
	}
}
