using UnityEngine;

/// <summary>
/// The player's progress, kept in PlayerPrefs through PersistantStore: the state of each level by
/// level id, the last level entered, the last pack visited and the rate prompt's schedule.
/// </summary>
public static class UserData {
	
	private enum LevelState {
		NONE = 0,
		SEEN = 1,
		COMPLETED = 2,
	}
	
	private const string LEVEL_KEY_PREFIX = "Level_State_";
	private const string LAST_LEVEL_ENTERED_KEY = "Last_Level_Id_Entered";
	private const string LAST_PACK_VISITED_KEY = "Last_Pack_Visited";
	private const string SEEN_LEVEL_IN_SESSION_KEY = "Has_Seen_Level_In_App_Session";
	private const string SEEN_RATE_KEY = "Has_Seen_Rate_My_App";
	private const string SEEN_FIRST_RATE_KEY = "Has_Seen_First_Rate_My_App";
	private const string LEVELS_BEFORE_RATE_KEY = "Levels_Before_Rate_My_App";
	
	/// <summary>
	/// "Later" on the rate prompt asks again after this many more finished levels.
	/// </summary>
	private const int LEVELS_BEFORE_RESCHEDULED_RATE_PROMPT = 10;
	
	private static LevelState GetLevelState(int levelId) {
		return (LevelState)PersistantStore.GetInt(LEVEL_KEY_PREFIX + levelId, (int)LevelState.NONE);
	}
	
	private static void SetLevelState(int levelId, LevelState state) {
		PersistantStore.SaveInt(LEVEL_KEY_PREFIX + levelId, (int)state);
		PersistantStore.Sync();
	}
	
	/// <summary>
	/// The level was loaded onto the board; a completed level stays completed.
	/// </summary>
	public static void AddLevelNameOpened(int levelId) {
		if (GetLevelState(levelId) == LevelState.NONE) {
			SetLevelState(levelId, LevelState.SEEN);
		}
		SaveHasSeenLevelInAppSession(true);
	}
	
	public static void AddLevelNameCompleted(int levelId) {
		SetLevelState(levelId, LevelState.COMPLETED);
	}
	
	/// <summary>
	/// Forgets the level: it is neither completed nor seen afterwards.
	/// </summary>
	public static void AddLevelNameInvalid(int levelId) {
		PersistantStore.ClearKey(LEVEL_KEY_PREFIX + levelId);
		PersistantStore.Sync();
	}
	
	public static bool HasCompletedLevel(int levelId) {
		return GetLevelState(levelId) == LevelState.COMPLETED;
	}
	
	/// <summary>
	/// True once the level has been opened, completed or not.
	/// </summary>
	public static bool HasSeenLevel(int levelId) {
		return GetLevelState(levelId) != LevelState.NONE;
	}
	
	public static bool HasCompletedAllLevels(int[] levelIds) {
		foreach (int levelId in levelIds) {
			if (!HasCompletedLevel(levelId)) {
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// The index of the level the player has got up to: the first uncompleted level after the
	/// highest completed one, or, when the levels after it are all completed, the first uncompleted
	/// level of the sequence. -1 when every level is completed.
	/// </summary>
	public static int GetHighestUncompletedLevelInSequence(int[] levelIds) {
		int highestCompleted = -1;
		for (int i = 0; i < levelIds.Length; i++) {
			if (HasCompletedLevel(levelIds[i])) {
				highestCompleted = i;
			}
		}
		if (highestCompleted + 1 < levelIds.Length) {
			return highestCompleted + 1;
		}
		for (int i = 0; i < levelIds.Length; i++) {
			if (!HasCompletedLevel(levelIds[i])) {
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// 0 when no level has been entered.
	/// </summary>
	public static int GetLastLevelIdEntered() {
		return PersistantStore.GetInt(LAST_LEVEL_ENTERED_KEY, 0);
	}
	
	public static void SetLastLevelIdEntered(int levelId) {
		PersistantStore.SaveInt(LAST_LEVEL_ENTERED_KEY, levelId);
		PersistantStore.Sync();
	}
	
	public static void ClearLastLevelIdEntered() {
		PersistantStore.ClearKey(LAST_LEVEL_ENTERED_KEY);
		PersistantStore.Sync();
	}
	
	public static void SaveHasSeenLevelInAppSession(bool hasSeen) {
		PersistantStore.SaveBool(SEEN_LEVEL_IN_SESSION_KEY, hasSeen);
		PersistantStore.Sync();
	}
	
	/// <summary>
	/// The ShortNameIdentifier of the pack whose level select was opened last; empty when none.
	/// </summary>
	public static string GetLastPackVisitedShortNameId() {
		return PersistantStore.GetString(LAST_PACK_VISITED_KEY, string.Empty);
	}
	
	public static void SetLastPackVisitedShortNameId(string shortNameId) {
		PersistantStore.SaveString(LAST_PACK_VISITED_KEY, shortNameId);
		PersistantStore.Sync();
	}
	
	//-- Rate prompt --//
	
	public static bool HasSeenRateMyApp() {
		return PersistantStore.GetBool(SEEN_RATE_KEY, false);
	}
	
	public static void MarkSeenRateMyApp() {
		PersistantStore.SaveBool(SEEN_RATE_KEY, true);
		PersistantStore.Sync();
	}
	
	public static bool HasSeenFirstRateMyApp() {
		return PersistantStore.GetBool(SEEN_FIRST_RATE_KEY, false);
	}
	
	public static void MarkSeenFirstRateMyApp() {
		PersistantStore.SaveBool(SEEN_FIRST_RATE_KEY, true);
		PersistantStore.Sync();
	}
	
	public static int GetNumLevelsToFinishBeforeRateMyAppPrompt() {
		return PersistantStore.GetInt(LEVELS_BEFORE_RATE_KEY, 0);
	}
	
	public static void DecrementNumLevelsToFinishBeforeNextRateMyAppPrompt() {
		PersistantStore.SaveInt(LEVELS_BEFORE_RATE_KEY, Mathf.Max(0, GetNumLevelsToFinishBeforeRateMyAppPrompt() - 1));
		PersistantStore.Sync();
	}
	
	public static void ResceduleRateMyApp() {
		PersistantStore.SaveInt(LEVELS_BEFORE_RATE_KEY, LEVELS_BEFORE_RESCHEDULED_RATE_PROMPT);
		PersistantStore.Sync();
	}
}
