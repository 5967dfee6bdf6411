/*
 * Moves the object to its board cell's position, keeping its original z.
 */
using UnityEngine;

public class SnapToCell : MonoBehaviour {
	
	public void Snap() {
		Vector3 newPos = Board.board.GetCellPosition(Board.board.GetCellCoords(transform.position));
		newPos.z = transform.position.z;
		transform.position = newPos;
	}
}
