using UnityEngine;

/// <summary>
/// Knows which sequence and level are being played, loads a level of a sequence onto the board and
/// moves on to the next one. LevelBuilder builds the board when levelLoadedEvent is raised.
/// </summary>
public class LevelSequenceController {
	
	public static readonly LevelSequenceController controller = new LevelSequenceController();
	
	public static event System.Action levelLoadedEvent;
	public static event System.Action<LevelSequence> sequenceLoadedEvent;
	
	public LevelSequence CurrentLevelSequence { get; private set; }
	public int CurrentLevelIndex { get; private set; }
	public SavedBoardData CurrentSavedBoardData { get; private set; }
	
	public BoardData CurrentLevelData {
		get { return CurrentSavedBoardData != null ? CurrentSavedBoardData.data : null; }
	}
	
	public static void SetLevelSequence(LevelSequence sequence) {
		controller.CurrentLevelSequence = sequence;
		if (sequenceLoadedEvent != null) {
			sequenceLoadedEvent(sequence);
		}
	}
	
	/// <summary>
	/// Needs a built board. A level entered from the game screen is remembered as the last level
	/// entered (the title screen's own level is not).
	/// </summary>
	public static void LoadLevelInSequence(LevelSequence sequence, int index) {
		Board.board.TearDownBoard();
		
		controller.CurrentLevelIndex = index;
		controller.CurrentSavedBoardData = sequence.boardData[index];
		SetLevelSequence(sequence);
		
		if (MenuManager.CurrentScreen == MenuManager.Screens.Game) {
			UserData.SetLastLevelIdEntered(controller.CurrentLevelData.LevelId);
		}
		
		if (levelLoadedEvent != null) {
			levelLoadedEvent();
		}
	}
	
	/// <summary>
	/// After a level solved for the first time (justCompleted) the next level is the one the player
	/// has got up to in the sequence; otherwise it is indexOffset levels on. With no such level the
	/// sequence is over and the player goes back to the level packs.
	/// </summary>
	public void LoadNextLevel(bool justCompleted, int indexOffset) {
		LevelSequence sequence = CurrentLevelSequence;
		int next = justCompleted ? UserData.GetHighestUncompletedLevelInSequence(sequence.GetAllLevelIds()) : CurrentLevelIndex + indexOffset;
		
		if (next >= 0 && next < sequence.boardData.Length) {
			if (TransitionsManager.Instance != null) {
				TransitionsManager.Instance.StartLevelTransition(sequence, next);
			} else {
				LoadLevelInSequence(sequence, next);
			}
		} else {
			if (justCompleted) {
				sequence.completedLastLevelThisSession = true;
			}
			MenuManager.GotoMenu(sequence, -1);
		}
	}
}
