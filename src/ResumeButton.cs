/*
 * Shows itself only when there is a level to resume. On enable it finds the last entered level id
 * across the sequences. It targets that level if unfinished, or else the next unfinished level
 * after it in the same sequence, and hides itself when neither exists. A click starts the target
 * as quick play.
 */
using UnityEngine;

public class ResumeButton : MonoBehaviour {
	
	public MenuLevelSequences menuLevelSequences;
	
	private LevelSequence targetLevelSequence;
	private int targetLevelIndex = -1;

	void OnEnable () 
	{
		// Try to find the last level player exited to
		bool shouldEnable = false;
		int levelId = UserData.GetLastLevelIdEntered();
		
		// An id of 0 means no level has been entered, so the button stays hidden.
		if (levelId != 0) {
			LevelSequence[] levelSequences = menuLevelSequences.levelSequences;
			LevelSequence lastSequence = null;
			int boardDataStartIndex = -1;
			
			bool foundLevel = false;
			for (int i = 0; i < levelSequences.Length; i++) {
				LevelSequence seq = levelSequences[i];
				for (int j = 0; j < seq.boardData.Length; j++) {
					SavedBoardData boardData = seq.boardData[j];
					if (boardData.data.LevelId == levelId) {
						lastSequence = seq;
						boardDataStartIndex = j;
						foundLevel = true;
						break;
					}
				}
				if (foundLevel) {
					break;
				}
			}
			
			if (foundLevel) {
				if (UserData.HasCompletedLevel(levelId)) {
					int newIndex = GetNextIncompletedLevelIndexInLevelSequence(lastSequence, boardDataStartIndex);
					if (newIndex != -1) {
						targetLevelSequence = lastSequence;
						targetLevelIndex = newIndex;
						shouldEnable = true;
					} else {
						shouldEnable = false;
					}
				} else {
					shouldEnable = true;
					targetLevelSequence = lastSequence;
					targetLevelIndex = boardDataStartIndex; 
				}
			}
		}
		
		if (shouldEnable) {
			this.gameObject.SetActive(true);
		} else {
			this.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Checks only the later levels of the same sequence. For example, starting at index 3 of five
	/// levels checks index 4, then returns -1 if it is complete.
	/// </summary>
	private int GetNextIncompletedLevelIndexInLevelSequence (LevelSequence seq, int boardDataIndex)
	{
		for (int i = boardDataIndex + 1; i < seq.boardData.Length; i++) {
			int levelId = seq.boardData[i].data.LevelId;
			if (!UserData.HasCompletedLevel(levelId)) { 
				return i; 
			}
		}
		return -1;
	}
	
	void OnClick () 
    { 
		if (MenuManager.TitleScreenInputEnabled) {
			MenuManager.GotoGame (targetLevelSequence, targetLevelIndex, true);
        }
	}
}
