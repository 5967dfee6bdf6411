using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level packs screen: one MenuButtonLevelPack per pack of the menu's level sequences, stacked
/// in a column under table. Children of table are laid out in name order, so a button is named
/// with its two-digit pack index first ("00 ...") and BundleDisplaySystem slots its bundles in by
/// giving them the same prefix.
/// </summary>
public class LevelPacksScreen : MonoBehaviour
{
	public MenuButtonLevelPack buttonPrefab;
	public Transform table;
	public LevelSequenceColors sequenceColors;
	public UISprite unpurchasedOverlayPrefab;
	public Vector3 unpurchasedOverlayPosition;
	public UISprite purchasedOverlayPrefab;
	public Vector3 purchasedOverlayPosition;
	public UISprite completionTickPrefab;
	public Vector3 tickPosition;
	/// <summary>
	/// Height of a child whose widgets report no size.
	/// </summary>
	public float defaultRowHeight = 176f;
	public float rowPadding = 20f;
	
	private List<MenuButtonLevelPack> buttons = new List<MenuButtonLevelPack>();
	
	/// <summary>
	/// Built in Awake, so the buttons exist before BundleDisplaySystem's Start asks for them.
	/// </summary>
	private void Awake()
	{
		LevelSequence[] sequences = ObjectCache.Instance.menuLevelSequences.levelSequences;
		for (int i = 0; i < sequences.Length; i++) {
			MenuButtonLevelPack button = Instantiate(buttonPrefab) as MenuButtonLevelPack;
			button.name = string.Format("{0:00} {1}", i, sequences[i].ShortNameIdentifier);
			button.transform.parent = table;
			button.transform.localScale = Vector3.one;
			button.transform.localPosition = Vector3.zero;
			
			button.SetLevelSequence(sequences[i]);
			button.SetUpColorBadge(sequenceColors, unpurchasedOverlayPrefab, unpurchasedOverlayPosition, purchasedOverlayPrefab, purchasedOverlayPosition);
			button.SetupCompletionTick(completionTickPrefab, tickPosition);
			button.Sync();
			buttons.Add(button);
		}
		RepositionTable();
	}
	
	/// <summary>
	/// The button of the pack with this product identifier, or null.
	/// </summary>
	public MenuButtonLevelPack GetMenuButtonWithProductIdentifier(string productIdentifier)
	{
		foreach (MenuButtonLevelPack button in buttons) {
			if (button != null && button.GetLevelSequence.productIdentifier == productIdentifier) {
				return button;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Stacks the direct children of table from the top down in name order, each one's top edge
	/// rowPadding below the previous one's bottom. Buttons moved into a bundle go with it.
	/// </summary>
	public void RepositionTable()
	{
		List<Transform> children = new List<Transform>();
		foreach (Transform child in table) {
			children.Add(child);
		}
		children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		
		float top = 0;
		foreach (Transform child in children) {
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(child);
			float height = bounds.size.y * child.localScale.y;
			float topOffset = bounds.max.y * child.localScale.y;
			if (height <= 0) {
				height = defaultRowHeight;
				topOffset = defaultRowHeight / 2;
			}
			child.localPosition = new Vector3(child.localPosition.x, top - topOffset, child.localPosition.z);
			top -= height + rowPadding;
		}
	}
}
