using UnityEngine;

/// <summary>
/// Puts a live board on the title screen: the game is built and the title level loaded into it.
/// Solving it takes the player on to the level packs (LevelProgressMonitor). MenuManager tears the
/// board down with Destruct, sometimes twice for one screen change.
/// </summary>
public class TitleScreenGameBuilder : MonoBehaviour
{
	/// <summary>
	/// Holds the title level as its first board.
	/// </summary>
	public LevelSequence titleLevelSequence;
	
	private bool built;
	private bool destructed;
	
	/// <summary>
	/// Start rather than Awake: the screen is instantiated in MenuManager's Awake, before the
	/// game builder may be awake.
	/// </summary>
	private void Start()
	{
		if (destructed) {
			return;
		}
		GameBuilder.Instance.Build();
		built = true;
		LevelSequenceController.LoadLevelInSequence(titleLevelSequence, 0);
	}
	
	public void Destruct()
	{
		destructed = true;
		if (built) {
			built = false;
			GameBuilder.Instance.Destruct();
		}
	}
}
