using UnityEngine;

/// <summary>
/// The board's touch controller. A finger put down on the cell of a dispenser that is still full
/// stacks its pieces; dragging it past the device's minimum drag distance fires the dispenser in
/// the direction of the drag; lifting it without a swipe puts the pieces back. Touches are read
/// through Input and the game camera, and new ones only while game input is enabled.
/// </summary>
public class FireController : MonoBehaviour
{
	/// <summary>
	/// The base move time handed to the dispenser's group for its slide.
	/// </summary>
	public float moveTime = 0.4f;
	
	private Dispenser touchedDispenser;
	private Vector3 touchStart;
	private bool swiped;
	
	protected void Update()
	{
		if (touchedDispenser != null && !Input.GetMouseButton(0)) {
			TouchEnded();
		}
		if (!MenuManager.GameInputEnabled) {
			return;
		}
		if (Input.GetMouseButtonDown(0)) {
			TouchBegan(Input.mousePosition);
		} else if (touchedDispenser != null && Input.GetMouseButton(0)) {
			TouchMoved(Input.mousePosition);
		}
	}
	
	private void TouchBegan(Vector3 screenPos)
	{
		Board board = Board.board;
		Vector3 worldPos = GameBuilder.Instance.GameCam.ScreenToWorldPoint(screenPos);
		if (!board.IsOnCell(worldPos)) {
			return;
		}
		Cell cell = board.GetCell(worldPos) as Cell;
		Dispenser dispenser = cell.IsReal ? cell.GetCellObject<Dispenser>() : null;
		if (dispenser == null || dispenser.state != Dispenser.State.FULL) {
			return;
		}
		
		// A dispenser still waiting for its release (its touch was lost) is released now.
		foreach (Dispenser other in board.GetCellObjectsOfType<Dispenser>()) {
			if (other != dispenser) {
				other.CancelWaitForTouchRelease(true);
			}
		}
		
		touchedDispenser = dispenser;
		touchStart = screenPos;
		swiped = false;
		dispenser.Touched();
		dispenser.GetComponent<StackFeedback>().RespondToTouchBegan();
	}
	
	/// <summary>
	/// Distances are in screen pixels; one touch fires at most once.
	/// </summary>
	private void TouchMoved(Vector3 screenPos)
	{
		if (swiped || (screenPos - touchStart).magnitude <= DeviceDiagnosis.Instance.GetMinDragDistanceForDevice()) {
			return;
		}
		swiped = true;
		touchedDispenser.ActivateInDirection(DirectionUtils.DirectionBetweenPoints(touchStart, screenPos), moveTime);
	}
	
	/// <summary>
	/// Runs even while game input is disabled, so a dispenser is never left waiting for its release.
	/// </summary>
	private void TouchEnded()
	{
		Dispenser dispenser = touchedDispenser;
		touchedDispenser = null;
		dispenser.Released();
		if (!swiped) {
			dispenser.GetComponent<StackFeedback>().RespondToTouchCancelled();
		}
	}
}
