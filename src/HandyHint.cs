using UnityEngine;
using System.Collections;

/// <summary>
/// The tutorial hint: a hand that swipes one cell from a dispenser's cell in the direction to play,
/// over and over, until that dispenser has been played. Its GameObject carries the tag "HandyHint"
/// and stays active; only the hand is shown and hidden.
/// </summary>
public class HandyHint : MonoBehaviour
{
	public Transform hand;
	public float startDelay = 1.0f;
	public float swipeTime = 0.6f;
	public float pauseTime = 0.6f;
	public float handZ = -300;
	public Easing.EasingType swipeEase = Easing.EasingType.Cubic;
	
	private Cell hintCell;
	private CellDirection hintDirection;
	private bool showing;
	
	protected void Awake()
	{
		hand.gameObject.SetActive(false);
	}
	
	public void TriggerStart(Cell cell, CellDirection direction)
	{
		hintCell = cell;
		hintDirection = direction;
		InteruptHandHint();
		StartCoroutine(ShowHint());
	}
	
	/// <summary>
	/// Hides the hand; CheckToRetriggerHandHint may bring it back.
	/// </summary>
	public void InteruptHandHint()
	{
		StopAllCoroutines();
		showing = false;
		hand.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Shows the hint again if it belongs to the level on the board (whose cells are rebuilt for
	/// each level) and its dispenser is not played, e.g. after an undo.
	/// </summary>
	public void CheckToRetriggerHandHint()
	{
		if (showing || hintCell == null || Board.board.GetCell(hintCell.row, hintCell.col) != hintCell) {
			return;
		}
		if (!IsHintedMoveDone()) {
			StartCoroutine(ShowHint());
		}
	}
	
	private bool IsHintedMoveDone()
	{
		Dispenser dispenser = hintCell.GetCellObject<Dispenser>();
		return dispenser == null || dispenser.Complete();
	}
	
	private IEnumerator ShowHint()
	{
		showing = true;
		yield return new WaitForSeconds(startDelay);
		
		Vector3 start = hintCell.position;
		start.z = handZ;
		float cellSize = (hintDirection == CellDirection.Left || hintDirection == CellDirection.Right) ? Board.board.cellWidth : Board.board.cellHeight;
		Vector3 end = start + DirectionUtils.GetDeltaInDirection(hintDirection, cellSize);
		
		while (!IsHintedMoveDone()) {
			hand.position = start;
			hand.gameObject.SetActive(true);
			float t = 0;
			while (t < swipeTime) {
				t += Time.deltaTime;
				hand.position = Vector3.Lerp(start, end, Easing.EaseInOut(Mathf.Min(t / swipeTime, 1), swipeEase));
				yield return null;
			}
			hand.gameObject.SetActive(false);
			yield return new WaitForSeconds(pauseTime);
		}
		showing = false;
	}
}
