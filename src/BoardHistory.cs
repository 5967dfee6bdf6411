/*
 * Keeps undo snapshots of every CellObject's saved state. CommitState pushes the previous capture
 * onto a stack, then captures the board's current objects, so the newest capture stays off the
 * stack. Rollback pops and restores the capture before it; Restart pops and restores each in turn,
 * ending at the first commit.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BoardHistory  {
	List<CellObject.SavedState> lastSavedState;
	Stack<List<CellObject.SavedState>> history = new Stack<List<CellObject.SavedState>>();

	public bool HasHistory() {
		return history.Count > 0;
	}
	
	public void CommitState() {
		if (lastSavedState != null) {
			history.Push(lastSavedState);
		}
		List<CellObject> allCellObjects = Board.board.GetCellObjectsOfType<CellObject>();
		lastSavedState = new List<CellObject.SavedState>(allCellObjects.Count);
		foreach (CellObject cellObject in allCellObjects) {
			lastSavedState.Add(cellObject.GetSavedState());
		}
	}
	
	public void Restart() {
		while (HasHistory()) {
			lastSavedState = history.Pop();
			foreach (CellObject.SavedState savedState in lastSavedState) {
				savedState.Restore();
			}
		}
	}
	
	public void Rollback() {
		if (HasHistory()) {
			lastSavedState = history.Pop();
			foreach (CellObject.SavedState savedState in lastSavedState) {
				savedState.Restore();
			}
		}
	}
}
