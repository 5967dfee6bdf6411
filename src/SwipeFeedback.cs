/*
 * Plays swipe animations and a cell-by-cell negative replay of a failed swipe through one scene
 * instance reached by static methods. The replay runs as a coroutine whose flag,
 * isPlayingNegativeFeedback, every wait loop checks, so cancelling clears the flag and stops the
 * component's coroutines. A board restart cancels any replay through the event subscribed in
 * Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SwipeFeedback : MonoBehaviour {
	static SwipeFeedback instance;

	public SmoothMoves.BoneAnimation feedbackAnim;
	
	bool isPlayingNegativeFeedback;

	public static void PlaySwipeFeedback(string clip, CellDirection direction, Vector3 pos)
	{
		instance.PlayFeedback(clip, direction, pos);
	}

	public static void PlayIncorrectSwipeFeedback(List<ICell> allCellsVisited, CellDirection direction, PlaySound negativeSound, float negativeDelayBetweenEachCell, float delayDecayFactor, float delayAfterLastNegativeFadeIn)
	{		
		instance.PlayNegativeFeedback(allCellsVisited, direction, negativeSound, negativeDelayBetweenEachCell, delayDecayFactor, delayAfterLastNegativeFadeIn);
	}

	public static void FadeOutAnimatingNegativeFeedback()
	{
		instance.CancelAndFadeOutAnimatingNegativeFeedback();
	}

	/// <summary>
	/// Appends the direction name to the clip, e.g. "Trail" with Right gives "TrailRight"; any
	/// other direction adds no suffix.
	/// </summary>
	string GetAnimClipForDirection(string clip, CellDirection direction)
	{
		string dirSuffix = string.Empty;

		switch (direction)
		{
		case CellDirection.Up:
			dirSuffix = "Up";
			break;
		case CellDirection.Down:
			dirSuffix = "Down";
			break;
		case CellDirection.Left:
			dirSuffix = "Left";
			break;
		case CellDirection.Right:
			dirSuffix = "Right";
			break;
		}

		return clip + dirSuffix;
	}

	void PlayFeedback(string clip, CellDirection direction, Vector3 pos)
	{
		transform.position = pos;

		// Stops first so that a clip already playing restarts from its beginning.
		feedbackAnim.Stop();

		feedbackAnim.Play(GetAnimClipForDirection(clip, direction));
	}

	void PlayNegativeFeedback(List<ICell> allCellsVisited, CellDirection direction, PlaySound negativeSound, float negativeDelayBetweenEachCell, float delayDecayFactor, float delayAfterLastNegativeFadeIn)
	{		
		if (allCellsVisited.Count > 0)
		{
			// Cancels any replay still running before starting the new one.
			CancelAndFadeOutAnimatingNegativeFeedback();

			StartCoroutine(NegativeFeedbackCoroutine(allCellsVisited, negativeDelayBetweenEachCell, delayDecayFactor, delayAfterLastNegativeFadeIn));
		}
	}

	void CancelAndFadeOutAnimatingNegativeFeedback()
	{
		if (isPlayingNegativeFeedback)
		{
			isPlayingNegativeFeedback = false;
			// Stops every coroutine on this component, not only the replay.
			StopAllCoroutines();
		}
	}

	IEnumerator NegativeFeedbackCoroutine(List<ICell> allCellsVisited, float negativeDelayBetweenEachCell, float delayDecayFactor, float delayAfterLastNegativeFadeIn)
	{
		isPlayingNegativeFeedback = true;

		float tStart = 0f;
		float startDelay = 0f;

		while (tStart < startDelay && isPlayingNegativeFeedback)
		{
			tStart += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		if (isPlayingNegativeFeedback)
		{
			float delayBetweenEachCell = negativeDelayBetweenEachCell;

			for (int i = 0; i < allCellsVisited.Count && isPlayingNegativeFeedback; i++)
			{
				ICell cell = allCellsVisited[i];
				if (cell.Useable)
				{
					// A usable cell with no depth left that holds neither an EmptyCell nor a
					// DirectionalBlock object is shown as a failure.
					if (cell.AvailableDepth == 0 && cell.GetCellObjectOfType(CellObjectType.EmptyCell) == null && cell.GetCellObjectOfType(CellObjectType.DirectionalBlock) == null)
					{
						Cell realCell = cell as Cell;
						CellDisplay display = realCell.GetCellObject<CellDisplay>();
						MarkCellAsUsed marker =  display != null ? display.GetComponent<MarkCellAsUsed>() : null;
						if (marker != null)
						{
							PlayNegativeFeedbackOnCell(realCell, marker, delayBetweenEachCell);
						}
					}
					else
					{
						Cell realCell = cell as Cell;
						CellDisplay display = realCell.GetCellObject<CellDisplay>();
						MarkCellAsUsed marker =  display != null ? display.GetComponent<MarkCellAsUsed>() : null;
						
						if (marker != null)
						{
							// A path whose last cell is its first cell with no depth left is also
							// shown as a failure; other cells get the positive marker.
							if (i == allCellsVisited.Count - 1 && cell == allCellsVisited[0] && cell.AvailableDepth == 0)
							{
								PlayNegativeFeedbackOnCell(realCell, marker, delayBetweenEachCell);
							}
							else
							{
								marker.FadeInPositiveMarker(delayBetweenEachCell);
							}
						}
					}
				}

				float t = 0f;

				// Waits frame by frame, summing deltaTime, and stops early once the replay is
				// cancelled.
				while (t < delayBetweenEachCell && isPlayingNegativeFeedback)
				{
					t += Time.deltaTime;
					yield return new WaitForEndOfFrame();
				}

				// The gap shrinks geometrically, e.g. 0.2 with factor 0.8 gives gaps of 0.2, 0.16
				// and 0.128.
				delayBetweenEachCell *= delayDecayFactor;
			}
		}

		float tLast = 0f;

		while (tLast < delayAfterLastNegativeFadeIn && isPlayingNegativeFeedback)
		{
			tLast += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		isPlayingNegativeFeedback = false;
	}

	void PlayNegativeFeedbackOnCell(Cell cell, MarkCellAsUsed marker, float delayBetweenEachCell)
	{
		// A cell holding both SoilDispensed and LeapDispensed plays the soil's own animation
		// instead of the negative marker.
		bool useNegativeMarker = true;

		SoilDispensed soil = cell.GetCellObjectOfType(CellObjectType.SoilDispensed) as SoilDispensed;
		if (soil != null)
		{
			LeapDispensed leap = cell.GetCellObjectOfType(CellObjectType.LeapDispensed) as LeapDispensed;
			if (leap != null)
			{
				useNegativeMarker = false;
			}
		}

		if  (useNegativeMarker)
		{
			marker.FadeInNegativeMarker(delayBetweenEachCell);
		}
		else 
		{
			soil.PlayNegativeFeedbackAnimation();
		}
	}

	void Awake ()
	{
		// Only the first instance registers; a later copy neither becomes the instance nor
		// subscribes to restarts.
		if (instance == null)
		{
			instance = this;

			Board.OnPerformRestart += OnPerformRestart;
		}
	}

	void OnDestroy()
	{
		// Unsubscribes only when this object is the registered instance, matching the registration
		// in Awake.
		if (instance == this)
		{
			Board.OnPerformRestart -= OnPerformRestart;

			instance = null;
		}
	}

	void OnPerformRestart ()
	{
		CancelAndFadeOutAnimatingNegativeFeedback();
	}
}
