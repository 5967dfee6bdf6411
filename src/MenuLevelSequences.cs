using UnityEngine;

/// <summary>
/// The level packs in menu order. Pack numbers count from 1 in this order.
/// </summary>
public class MenuLevelSequences : MonoBehaviour
{
	public LevelSequence[] levelSequences;
	
	private void Awake()
	{
		for (int i = 0; i < levelSequences.Length; i++) {
			levelSequences[i].packNumber = i + 1;
		}
	}
	
	/// <summary>
	/// The pack whose level select was last opened, or null if none was.
	/// </summary>
	public LevelSequence GetLastPackVisitedLevelSequence()
	{
		string shortName = UserData.GetLastPackVisitedShortNameId();
		if (string.IsNullOrEmpty(shortName)) {
			return null;
		}
		foreach (LevelSequence seq in levelSequences) {
			if (seq.ShortNameIdentifier == shortName) {
				return seq;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The pack with this product identifier, or null.
	/// </summary>
	public LevelSequence GetLevelSequenceWithIdentifier(string productIdentifier)
	{
		foreach (LevelSequence seq in levelSequences) {
			if (seq.productIdentifier == productIdentifier) {
				return seq;
			}
		}
		return null;
	}
	
	public string GetCurrentPackName()
	{
		return LevelSequenceController.controller.CurrentLevelSequence.Name;
	}
	
	/// <summary>
	/// The current level's place in its pack, counting from 1.
	/// </summary>
	public string GetLevelNumberForCurrentLevel()
	{
		return (LevelSequenceController.controller.CurrentLevelIndex + 1).ToString();
	}
	
	/// <summary>
	/// The localised "{Level Progress Display Name}" with {0} the pack name and {1} the level
	/// number.
	/// </summary>
	public string GetDisplayNameForCurrentLevel()
	{
		return string.Format(Strings.LevelProgressDisplayName, GetCurrentPackName(), GetLevelNumberForCurrentLevel());
	}
	
	/// <summary>
	/// The pack the player is likely to play next, whose objects are worth caching: the pack of
	/// the last level entered, else the last pack visited, else the first pack.
	/// </summary>
	public LevelSequence GetNextLevelSequence()
	{
		int lastLevelId = UserData.GetLastLevelIdEntered();
		if (lastLevelId != 0) {
			foreach (LevelSequence seq in levelSequences) {
				if (seq.IsLevelInSequence(lastLevelId)) {
					return seq;
				}
			}
		}
		
		LevelSequence lastVisited = GetLastPackVisitedLevelSequence();
		if (lastVisited != null) {
			return lastVisited;
		}
		return levelSequences.Length > 0 ? levelSequences[0] : null;
	}
}
