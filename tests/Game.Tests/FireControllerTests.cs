/*
 * Builds a camera, a board carrying a FireController and a dispenser on cell (2, 3), then drives
 * the mouse through whole engine frames. A drag that begins on the dispenser's screen point must
 * stay silent below the device's minimum drag distance. Past that distance it must fire exactly
 * one swipe, upward. A recording dispenser group captures the fired directions, so the test needs
 * no real dispensing.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs tests in the same collection one at a time; this matters because Engine, Time and
/// Input are static state shared by every test that uses them.
/// </summary>
[Collection("Engine")]
public class FireControllerTests
{
	/// <summary>
	/// A dispenser group that only records the swipes it is given.
	/// </summary>
	class RecordingGroup : DispensedGroup
	{
		public readonly List<CellDirection> fired = new List<CellDirection>();
		public override void ActivateInDirection(CellDirection direction, float baseMoveTimeOverride) { fired.Add(direction); }
		public override bool Complete() { return false; }
		public override CellObjectType GetDispenserType() { return CellObjectType.LeapDispenser; }
		public override void MakeNotComplete() { }
		public override bool WillActivateSuccessfully() { return false; }
	}

	[Fact]
	public void DragFiresTheTouchedDispenserOnceItPassesTheMinimumDistance()
	{
		Engine.Reset();
		Camera cam = new GameObject("Game Camera").AddComponent<Camera>();
		cam.orthographicSize = 240;
		new GameObject("Game Builder").AddComponent<GameBuilder>().SetGameMainCam(cam);

		GameObject boardObject = new GameObject("Board");
		boardObject.AddComponent<LevelProgressMonitor>();
		Board board = boardObject.AddComponent<Board>();
		boardObject.AddComponent<FireController>();

		GameObject dispenserObject = new GameObject("Dispenser");
		dispenserObject.transform.position = board.GetCellPosition(2, 3);
		RecordingGroup group = dispenserObject.AddComponent<RecordingGroup>();
		dispenserObject.AddComponent<StackFeedback>();
		Dispenser dispenser = dispenserObject.AddComponent<Dispenser>();
		dispenser.soundToPlayOnTouch = dispenserObject.AddComponent<PlaySound>();
		dispenser.height = 0;
		dispenser.Initialise();

		// The press starts on the screen point of the dispenser's own cell, which is how the
		// controller can find the touched dispenser.
		Vector3 down = cam.WorldToScreenPoint(board.GetCellPosition(2, 3));
		float min = DeviceDiagnosis.Instance.GetMinDragDistanceForDevice();

		Input.SetMouse(down, true);
		Engine.RunFrame();
		// At 0.9 of the minimum distance the drag has not yet counted, so nothing may be recorded
		// after this frame.
		Input.SetMouse(down + new Vector3(-2, min * 0.9f, 0), true);
		Engine.RunFrame();
		Assert.Empty(group.fired);

		Input.SetMouse(down + new Vector3(-2, min * 1.5f, 0), true);
		Engine.RunFrame();
		// Moving far sideways after the upward fire, and then releasing, must not add a second
		// direction: the assert expects only Up.
		Input.SetMouse(down + new Vector3(min * 3, min * 1.5f, 0), true);
		Engine.RunFrame();
		Input.SetMouse(down + new Vector3(min * 3, min * 1.5f, 0), false);
		Engine.RunFrame();

		Assert.Equal(new[] { CellDirection.Up }, group.fired);
		dispenser.Reset();
		// Clears every scene object, queued destroy, time, input and registry so that the next
		// test in the collection starts from an empty engine.
		Engine.Reset();
	}
}
