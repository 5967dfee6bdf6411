using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The start (issue 4): the game boots to the title screen, whose live board takes the player's swipes; then the
/// board's rules on the live board, with levels made in code loaded as the game loads levels.
/// </summary>
public class StartTests
{
	const string Start = "    1 ....4\n    0 4....\n";

	[Fact]
	public void BootsToTheTitleScreenWithItsLiveBoard()
	{
		using (var t = new TestHost()) {
			Assert.Contains("screen: Title", t.Screen);
			Assert.Contains("label Title: START", t.Screen);
			Assert.Contains(Start, Lf(t.Screen));
		}
	}

	[Fact]
	public void TouchStacksThePiecesAndASwipeFillsTheCells()
	{
		using (var t = new TestHost()) {
			t.Run("touch 0 0");
			Assert.Contains("pieces stacked on 0 0", t.Screen);
			Assert.Contains(Start, Lf(t.Screen));

			t.Run("swipe 0 0 right");
			Assert.Contains("    1 ....4\n    0 *oooo\n", Lf(t.Screen));
			Assert.Contains("sound LeapDispensed land", t.Screen);
		}
	}

	/// <summary>A swipe whose pieces leave the board gives the negative feedback along its path and changes nothing;
	/// one that leaves the board at once puts the pieces back.</summary>
	[Fact]
	public void FailedSwipeGivesNegativeFeedbackAndChangesNothing()
	{
		using (var t = new TestHost()) {
			t.Run("swipe 0 0 right");
			string before = Lf(t.Screen);
			MarkCellAsUsed marker = ((Cell)Board.board.GetCell(0, 4)).GetCellObject<CellDisplay>().GetComponent<MarkCellAsUsed>();
			Watch watch = new GameObject("Watch").AddComponent<Watch>();
			watch.marker = marker;

			t.Run("swipe 1 4 down");
			Assert.Contains("sound negative swipe", t.Screen);
			Assert.True(watch.sawNegative);
			Assert.Contains("    1 ....4\n    0 *oooo\n", Lf(t.Screen));

			t.Run("swipe 1 4 right");
			Assert.DoesNotContain("negative", t.Screen);
			Assert.Contains("sound LeapDispenser release", t.Screen);
			Assert.Contains("    1 ....4\n    0 *oooo\n", Lf(t.Screen));
			Assert.Equal(Dispenser.State.FULL, ((Cell)Board.board.GetCell(1, 4)).GetCellObject<Dispenser>().state);
		}
	}

	class Watch : MonoBehaviour
	{
		public MarkCellAsUsed marker;
		public bool sawNegative;
		void Update() { sawNegative |= marker.negativeMarker.color.a > 0; }
	}

	/// <summary>Touching the undo symbol on the last dispenser used, or the back key, takes a move back.</summary>
	[Fact]
	public void UndoAreaAndBackKeyTakeAMoveBack()
	{
		using (var t = new TestHost()) {
			t.Run("swipe 0 0 right", "touch 0 0");
			Assert.Contains("sound undo", t.Screen);
			Assert.Contains(Start, Lf(t.Screen));

			t.Run("swipe 0 0 right", "key escape");
			Assert.Contains("sound undo", t.Screen);
			Assert.Contains(Start, Lf(t.Screen));
		}
	}

	/// <summary>The slider restarts only when slid to its end; let go early it slides back.</summary>
	[Fact]
	public void SlideToRestartReturnsTheLevelToItsStart()
	{
		using (var t = new TestHost()) {
			t.Run("swipe 0 0 right", "drag Restart 100");
			Assert.Contains("    0 *oooo\n", Lf(t.Screen));
			Assert.Equal(0, RestartController.Instance.thumb.localPosition.x);

			t.Run("drag Restart 200");
			Assert.Contains("sound restart", t.Screen);
			Assert.Contains(Start, Lf(t.Screen));
			t.Run("swipe 0 0 right");
			Assert.Contains("    0 *oooo\n", Lf(t.Screen));
		}
	}

	[Fact]
	public void CompletingTheTitleBoardGoesToTheLevelPacks()
	{
		using (var t = new TestHost()) {
			t.Run("swipe 0 0 right", "swipe 1 4 left");
			Assert.Contains("sound level complete", t.Screen);
			Assert.Contains("screen: LevelPacks", t.Screen);
		}
	}

	/// <summary>A fire wall slides over a landed piece to the first free cell; a tractor wall crushes the piece it
	/// passes, which then shows its crush (DisableWhenDispensedCrushed on the piece).</summary>
	[Fact]
	public void FireAndTractorWallsOnTheLiveBoard()
	{
		using (var t = new TestHost()) {
			Load(t, ".1..", "F...", ".1..", "T..1");
			t.Run("swipe 3 1 down", "swipe 2 0 right", "swipe 1 1 down", "swipe 0 0 right");
			Assert.Contains("    3 .*..\n    2 *of.\n    1 .*..\n    0 *xt1\n", Lf(t.Screen));
			Assert.Contains("particles Crushed Particles", Engine.Played);
		}
	}

	[Fact]
	public void APieceGoesThroughAPortalToItsPair()
	{
		using (var t = new TestHost()) {
			Load(t, "1P#P.", "1....");
			t.Run("swipe 1 0 right");
			Assert.Contains("    1 *P#Po\n", Lf(t.Screen));
		}
	}

	[Fact]
	public void AnArrowTurnsThePiecesIntoADeepCell()
	{
		using (var t = new TestHost()) {
			Load(t, "#:", "2^", "1.");
			Assert.Contains("    2 #:\n", Lf(t.Screen));
			t.Run("swipe 1 0 right");
			Assert.Contains("    2 #O\n    1 *^\n", Lf(t.Screen));
		}
	}

	/// <summary>Undoing a move into a deep cell takes back every landing it counted (the level-complete stagger
	/// reads the count).</summary>
	[Fact]
	public void UndoOfAMoveIntoADeepCellTakesBackItsLandings()
	{
		using (var t = new TestHost()) {
			Load(t, "3.:", "..1");
			t.Run("swipe 1 0 right", "key escape");
			Assert.Contains("    1 3.:\n", Lf(t.Screen));
			Assert.Equal(0, Board.board.numDispensedLanded);
		}
	}

	/// <summary>A level whose pieces all land in soil (no landing counted) still completes.</summary>
	[Fact]
	public void ALevelFilledWithSoilCompletes()
	{
		using (var t = new TestHost()) {
			BoardData data = LevelModelSolverTests.Data("1.");
			data.GetCellData(0, 1).AddCellObjectData(new CellObjectData(CellObjectType.SoilDispensed));
			Load(t, data);
			t.Run("swipe 0 0 right");
			Assert.Contains("screen: LevelPacks", t.Screen);
		}
	}

	/// <summary>The cell backgrounds and bevels are built for an 8 by 6 window centred on the board: a board of 10 rows
	/// (as a Board allowing them holds) whose first and last rows are unusable draws as a full 8 by 6 board.</summary>
	[Fact]
	public void ABoardLargerThanTheBackgroundWindowDrawsItsCentredCells()
	{
		using (var t = new TestHost()) {
			string[] full = Enumerable.Repeat("......", 8).ToArray();
			Load(t, full);
			int[] background = Triangles("Cell Backgrounds"), bevel = Triangles("BEVEL");
			Board.board.maxBoardRows = 10;
			Load(t, new[] { "######" }.Concat(full).Concat(new[] { "######" }).ToArray());
			Assert.Equal(10, Board.board.Rows);
			Assert.Equal(background, Triangles("Cell Backgrounds"));
			Assert.Equal(bevel, Triangles("BEVEL"));
		}
	}

	/// <summary>An unusable cell above a usable one, beside a usable cell over an unusable one, gets the bend down
	/// piece of the bevel, counted as such where that piece has more triangles than the bend up.</summary>
	[Fact]
	public void AnUnusableCellsBevelBendIsCountedAsTheBendItDraws()
	{
		using (var t = new TestHost()) {
			TriangleDatas[] bevels = new TriangleDatas[12];
			for (int i = 0; i < bevels.Length; i++) {
				bool bendDown = i == CellBackgrounds.BEVEL_BR_BEND_DOWN || i == CellBackgrounds.BEVEL_BL_BEND_DOWN;
				bevels[i] = new TriangleDatas(bendDown ? new[] { 0, 1, 2, 2, 1, 3 } : new[] { 0, 1, 2 }, 4 * i);
			}
			typeof(CellBackgrounds).GetField("borderTriData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(GameObject.Find("Cell Backgrounds").GetComponent<CellBackgrounds>(), bevels);
			Load(t, "#.", ".#");
			// Eight pieces: the two usable cells' three corners each, the unusable cells' bend up and bend down.
			Assert.Equal(7 * 3 + 6, Triangles("BEVEL").Length);
		}
	}

	static int[] Triangles(string name) { return GameObject.Find(name).GetComponent<MeshFilter>().sharedMesh.triangles; }

	/// <summary>A level completion forced while the level completes (here loading the level again) leaves the game
	/// taking swipes: the level is solved again.</summary>
	[Fact]
	public void ALevelCompletionForcedWhileCompletingLeavesInputOn()
	{
		using (var t = new TestHost()) {
			t.Run("click Play", "click First Steps", "click 1");
			Forcer forcer = new GameObject("Forcer").AddComponent<Forcer>();
			LevelProgressMonitor.levelBeganCompleting += forcer.Began;
			t.Run("swipe 0 0 right");
			LevelProgressMonitor.levelBeganCompleting -= forcer.Began;
			Assert.True(forcer.forced);
			Assert.Contains("    0 2..\n", Lf(t.Screen));
			Assert.Contains("sound level complete", t.Run("swipe 0 0 right"));
		}
	}

	class Forcer : MonoBehaviour
	{
		public bool began, forced;
		public void Began() { began = true; }
		void Update()
		{
			if (began && !forced) {
				forced = true;
				Board.board.ForceLevelCompletion(0);
			}
		}
	}

	/// <summary>An eased slide (here linear) over three cells takes the curve's one second, give or take a frame a cell.</summary>
	[Fact]
	public void AnEasedSlideOverThreeCellsTakesTheCurvesTime()
	{
		using (var t = new TestHost()) {
			Load(t, ".11.", "1...");
			t.Run("swipe 1 1 down", "swipe 1 2 down");
			Timer timer = new GameObject("Timer").AddComponent<Timer>();
			timer.piece = ((Cell)Board.board.GetCell(0, 0)).GetCellObject<Dispenser>().GetComponent<DispensedGroup>().Objects[0] as LeapDispensed;
			timer.piece.willApplyEasingOnSlide = true;
			t.Run("swipe 0 0 right");
			Assert.InRange(timer.moved, 1f, 1.2f);
		}
	}

	class Timer : MonoBehaviour
	{
		public LeapDispensed piece;
		public float moved;
		void Update() { if (piece.IsInMotion) moved += Time.deltaTime; }
	}

	static string Lf(string s) { return s.Replace("\r\n", "\n"); }

	/// <summary>Loads a level made in code into the running game as the game loads a level of a sequence.
	/// The rows as LevelModelSolverTests.Data reads them.</summary>
	static void Load(TestHost t, params string[] lines)
	{
		Load(t, LevelModelSolverTests.Data(lines));
	}

	static void Load(TestHost t, BoardData data)
	{
		SavedBoardData level = ScriptableObject.CreateInstance<SavedBoardData>();
		level.data = data;
		LevelSequence sequence = Engine.Prefab("Level made in code").AddComponent<LevelSequence>();
		sequence.boardData = new[] { level };
		LevelSequenceController.LoadLevelInSequence(sequence, 0);
		t.Run("wait 1");
	}
}
