using UnityEngine;

/// <summary>
/// Creates the transitions: the menu transition that covers the screen while MenuManager loads a
/// game, and the level transition that takes the board from one level of a sequence to the next.
/// While either is active, touches are refused (MenuManager.AnyTouchesEnabled).
/// </summary>
public class TransitionsManager : MonoBehaviour
{
	public MenuTransition menuTransitionPrefab;
	public LevelTransition levelTransitionPrefab;
	
	private static TransitionsManager instance;
	
	private MenuTransition menuTransition;
	private LevelTransition levelTransition;
	
	public static TransitionsManager Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(TransitionsManager)) as TransitionsManager;
			}
			return instance;
		}
	}
	
	public bool MenuTransitionActive {
		get { return menuTransition != null; }
	}
	
	public bool LevelTransitionActive {
		get { return levelTransition != null && levelTransition.IsRunning; }
	}
	
	public bool IsLevelTransitionAnimating {
		get { return LevelTransitionActive; }
	}
	
	public MenuTransition CreateMenuTransition()
	{
		DestroyMenuTransition();
		menuTransition = Instantiate(menuTransitionPrefab) as MenuTransition;
		menuTransition.transform.parent = transform;
		menuTransition.transform.localPosition = Vector3.zero;
		menuTransition.transform.localScale = Vector3.one;
		return menuTransition;
	}
	
	public void DestroyMenuTransition()
	{
		if (menuTransition != null) {
			Destroy(menuTransition.gameObject);
		}
		menuTransition = null;
	}
	
	/// <summary>
	/// Called by LevelSequenceController.LoadNextLevel: the transition loads the level part way
	/// through and destroys itself when done.
	/// </summary>
	public void StartLevelTransition(LevelSequence sequence, int index)
	{
		if (LevelTransitionActive) {
			Debug.LogError("A level transition is already running");
			return;
		}
		levelTransition = Instantiate(levelTransitionPrefab) as LevelTransition;
		levelTransition.transform.parent = transform;
		levelTransition.transform.localPosition = Vector3.zero;
		levelTransition.transform.localScale = Vector3.one;
		levelTransition.Begin(sequence, index);
	}
	
	/// <summary>
	/// Level photo shoot (hack): saves a picture of the level just loaded, named by its level id.
	/// </summary>
	public void CaptureScreen()
	{
		Application.CaptureScreenshot("Level_" + LevelSequenceController.controller.CurrentLevelData.LevelId + ".png");
	}
	
	/// <summary>
	/// Force complete hack: the level just loaded counts as solved and the next one loads.
	/// </summary>
	public void ForceCompleteLevelHack()
	{
		Board.board.GetComponent<LevelProgressMonitor>().ForceLevelCompletionSuccess();
	}
}
