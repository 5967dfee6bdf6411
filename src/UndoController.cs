/*
 * Undoes board moves, plays a sound and asks any tagged hint to re-check itself, and enables this
 * object when a board loads and disables it when a level starts completing.
 */
using UnityEngine;

public class UndoController : MonoBehaviour 
{
	public PlaySound soundToPlayOnUndo;
	public SnapToLastActivatedDispenser snapToLast;

	public bool CanPerformUndo()
	{
		return Board.board.CanPerformUndo();
	}

	public void PerformUndo()
	{
		if (CanPerformUndo())
		{
			Board.board.PerformUndo ();
			
			soundToPlayOnUndo.Play();
			
			// The hint is looked up by tag on every undo, and both the tagged object and its
			// HandyHint component may be absent.
			GameObject hintObject = GameObject.FindGameObjectWithTag("HandyHint");
			
			if (hintObject != null)
			{
				HandyHint hint = hintObject.GetComponentInChildren<HandyHint>();
				if (hint != null)
				{
					hint.CheckToRetriggerHandHint();
				}
			}
		}
	}

	protected void Start()
	{
		LevelBuilder.boardLoadedEvent += MakeActive;
		LevelProgressMonitor.levelBeganCompleting += MakeInactive;
	}

	protected void OnDestroy()
	{
		LevelBuilder.boardLoadedEvent -= MakeActive;
		LevelProgressMonitor.levelBeganCompleting -= MakeInactive;
	}

	/// <summary>
	/// Shows the controller for a freshly loaded board and resets the snap helper.
	/// </summary>
	void MakeActive()
	{
		this.gameObject.SetActive(true);
		snapToLast.Reset ();
	}

	void MakeInactive()
	{
		this.gameObject.SetActive(false);
	}
}
