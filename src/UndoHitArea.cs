/*
 * Turns Escape and presses on one collider into undo requests while game input is enabled. A press
 * that starts over the button shows it pressed, undoes only if released over it and cancels when
 * dragged off. Escape undoes when possible, and otherwise returns to the menu once enough time has
 * passed since the last undo.
 */
using UnityEngine;
using SmoothMoves;

public class UndoHitArea : MonoBehaviour 
{
	public LayerMask hitLayer;
	public Collider hitCollider;
	public Vector3 offsetOnPressed = new Vector3(0f, -3f, 0f);

	public UndoController undoController;

	public SmoothMoves.Sprite undoSprite;

	bool isWaitingOnRelease;

	public float backButtonGotoMenuThreshold = 1.5f;
	float lastUndoTime;

	protected void Update()
	{
		if (MenuManager.GameInputEnabled)
		{
			// Escape is checked first, so in a frame where it is released the mouse is not
			// handled.
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				if (undoController.CanPerformUndo())
				{
					lastUndoTime = Time.time;
					undoController.PerformUndo();
				}
				else
				{
					// With a threshold of 1.5 and an undo at 10.0, an Escape at 11.0 with nothing
					// left to undo is ignored, while one at 12.0 goes to the menu.
					if (Time.time - lastUndoTime > backButtonGotoMenuThreshold)
					{
						GoBackToMenu.TryGotoMenu();
					}
				}
			}
			else if (Input.GetMouseButtonDown(0))
			{
				if (IsMouseOverMe())
				{
					isWaitingOnRelease = true;
					DisplayPressed();
				}
			}
			else if (isWaitingOnRelease && Input.GetMouseButtonUp(0))
			{
				if (IsMouseOverMe())
				{
					undoController.PerformUndo();
				}
				
				isWaitingOnRelease = false;
				DisplayReleased();
			}
			else if (isWaitingOnRelease && Input.GetMouseButton(0))
			{
				// Dragging off the button while it is held cancels the press without undoing.
				if (!IsMouseOverMe())
				{
					isWaitingOnRelease = false;
					DisplayReleased();	
				}
			}
		}
		else
		{
			// Resets the press whenever input is disabled, so a release after re-enabling is
			// ignored; a button shown pressed is shown released.
			if (isWaitingOnRelease) DisplayReleased();
			isWaitingOnRelease = false;	
		}
	}

	void DisplayPressed()
	{
		undoSprite.transform.localPosition = offsetOnPressed;
	}

	void DisplayReleased()
	{
		undoSprite.transform.localPosition = Vector3.zero;
	}
	
	bool IsMouseOverMe()
	{
		Ray r = GameBuilder.Instance.GameCam.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		// Casts up to 500 units on hitLayer; only the nearest hit counts, so another collider in
		// front of this one blocks the press.
		if (Physics.Raycast(r, out hit, 500f, hitLayer))
		{
			if (hit.collider == hitCollider)
			{
				return true;
			}
		}

		return false;
	}
}
