/*
 * Checks the level solver in two ways. One uses whole XML levels, solved both directly and through
 * LevelSolutionsCounter on its own thread. The other uses single moves on small boards written as
 * rows of characters. Data turns the rows into BoardData, and Board wraps that in a
 * SolveableBoard. Dispenser picks the dispenser object in a cell. Move looks up the dispensed
 * objects by their identifiers and asks the move solver for that dispenser's type to compute a
 * BoardMove in a given direction.
 */
using System;
using System.Linq;
using System.Threading;
using Xunit;

public class LevelModelSolverTests
{
	// Two leap pieces, two holes: each dispenser can fill either hole, so there are two solutions.
	const string Solvable = @"<level cellsHigh=""2"" cellsWide=""2"">
	<cell row=""0"" col=""0"" type=""60""><state state=""1"" treeHeight=""1""/></cell>
	<cell row=""0"" col=""1"" type=""0""><state state=""0"" treeHeight=""0""/></cell>
	<cell row=""1"" col=""0"" type=""0""><state state=""0"" treeHeight=""0""/></cell>
	<cell row=""1"" col=""1"" type=""60""><state state=""1"" treeHeight=""1""/></cell>
</level>";
	// The same with one hole unusable: both dispensers need the other hole.
	const string Unsolvable = @"<level cellsHigh=""2"" cellsWide=""2"">
	<cell row=""0"" col=""0"" type=""60""><state state=""1"" treeHeight=""1""/></cell>
	<cell row=""0"" col=""1"" type=""0""><state state=""4"" treeHeight=""0""/></cell>
	<cell row=""1"" col=""0"" type=""0""><state state=""0"" treeHeight=""0""/></cell>
	<cell row=""1"" col=""1"" type=""60""><state state=""1"" treeHeight=""1""/></cell>
</level>";

	[Fact]
	public void SolverFindsTheSolutionsOfASolvableLevelAndNoneOfAnUnsolvableOne()
	{
		BoardDataSolver.LevelSolutions solutions = BoardDataSolver.SolveBoard(new FlashXMLLoader(Solvable).BoardData, false, 50, null);

		Assert.Equal(2, solutions.Count);
		Assert.Equal(0, solutions.IllegalSolutionCount());
		// Each solution has two moves, one for each of the two dispensers.
		Assert.All(solutions.GetSolutions(), s => Assert.Equal(2, s.NumMoves));
		Assert.Equal(0, BoardDataSolver.SolveBoard(new FlashXMLLoader(Unsolvable).BoardData, false, 50, null).Count);
	}

	[Fact]
	public void LevelSolutionsCounterReportsFromItsThread()
	{
		BoardData board = new FlashXMLLoader(Solvable).BoardData;
		LevelSolutionsCounter counter = new LevelSolutionsCounter();

		// Run returns before counting ends, so the test polls IsReady; SpinUntil gives false after
		// 10 s, and that fails the assert instead of hanging the test.
		counter.Run(board, 50);

		Assert.True(SpinWait.SpinUntil(() => counter.IsReady, 10000));
		Assert.True(counter.HasSolutionsForBoard(board));
		Assert.Equal(2, counter.ConstrainedNumSolutions);
		Assert.Equal("2 (0 illegal)", counter.SolutionCount);

		// With a limit of 1, only one of the two solutions is counted, and the text gains " +
		// More" to show the count was cut short.
		counter.Run(board, 1); // it stops at the limit it is run with

		Assert.True(SpinWait.SpinUntil(() => counter.IsReady, 10000));
		Assert.Equal(1, counter.ConstrainedNumSolutions);
		Assert.Equal("1 (0 illegal) + More", counter.SolutionCount);
	}

	[Fact]
	public void LeapPassesOverLeapableCellsAndFillsFreeDepth()
	{
		// Row "3o.:" holds a 3-piece dispenser at col 0, a landed piece at col 1, an empty cell at
		// col 2 and a two-deep cell at col 3. The first piece passes over col 1 and lands in col
		// 2, and the next two fill col 3's depth of 2, so the targets are 2, 3, 3.
		BoardMove move = Move(Board("3o.:"), 0, 0, CellDirection.Right);

		Assert.True(move.willBeSuccessful);
		Assert.Equal(new[] { 2, 3, 3 }, move.targets.Select(c => c.col));
		Assert.Equal(new[] { 1, 2, 3 }, move.allCellsVisited.Select(c => c.col));
	}

	[Fact]
	public void ArrowTurnsALeap()
	{
		// Row 0 is the last string, "1^", so the leap moving right meets the up arrow at (0, 1)
		// and is turned into the free cell (1, 1) above it.
		BoardMove move = Move(Board("#.", "1^"), 0, 0, CellDirection.Right);

		Assert.True(move.willBeSuccessful);
		ICell target = Assert.Single(move.targets);
		Assert.Equal((1, 1), (target.row, target.col));
		Assert.Equal(CellDirection.Up, Assert.Single(move.directionalBlocks).PushDirection);
	}

	[Fact]
	public void PortalSendsALeapToItsPair()
	{
		// Portals sit at cols 1 and 3. The leap enters at col 1, comes out at col 3 past the
		// unusable col 2, and lands at col 4.
		BoardMove move = Move(Board("1P#P."), 0, 0, CellDirection.Right);

		Assert.True(move.willBeSuccessful);
		Assert.Equal(4, Assert.Single(move.targets).col);
	}

	[Fact]
	public void BoardEdgeOrUnusableCellFailsAMove()
	{
		SolveableBoard board = Board("1#.");

		// Moving right, the next cell is unusable; moving left, the move leaves the board at col
		// 0. Both moves must fail.
		Assert.False(Move(board, 0, 0, CellDirection.Right).willBeSuccessful);
		Assert.False(Move(board, 0, 0, CellDirection.Left).willBeSuccessful);
	}

	[Fact]
	public void FireWallStopsAtTheFirstFreeCell()
	{
		// The wall passes over the landed piece at col 1 and stops at col 2, the first free cell,
		// without crushing it.
		BoardMove move = Move(Board("Fo.."), 0, 0, CellDirection.Right);

		Assert.True(move.willBeSuccessful);
		Assert.Equal(2, Assert.Single(move.targets).col);
		Assert.Empty(move.crushedCells);
	}

	[Fact]
	public void TractorWallCrushesTheLeapPiecesOnItsWay()
	{
		SolveableBoard board = Board("Too.");

		BoardMove move = Move(board, 0, 0, CellDirection.Right);
		Assert.True(move.willBeSuccessful);
		Assert.Equal(3, Assert.Single(move.targets).col);
		// Unlike the fire wall, the tractor wall crushes the pieces at cols 1 and 2 and lands at
		// col 3.
		Assert.Equal(new[] { 1, 2 }, move.crushedCells.Select(c => c.col));

		// Activating the dispenser on the board itself must mark the piece crushed and leave col 2
		// with an available depth of 1 even though it still holds that piece.
		Assert.True(Dispenser(board, 0, 0).ActivateInDirection(CellDirection.Right));
		Assert.True(board.GetCell(0, 1).GetCellObjects()[0].Crushed);
		Assert.Equal(1, board.GetCell(0, 2).AvailableDepth);
	}

	/// <summary>A fire wall turned round a loop of arrows, with nowhere to land, fails its move.</summary>
	[Fact]
	public async System.Threading.Tasks.Task FireWallGoingRoundALoopOfArrowsFails()
	{
		// With row 0 "F^^" at the bottom, the redirects make a cycle: (0,1) up to (1,1), right to
		// (1,2), down to (0,2), left back to (0,1). The wall can never land.
		BoardData data = Data("#^^", "F^^");
		data.GetCellData(1, 1).CellObjects[0].PushDirection = CellDirection.Right;
		data.GetCellData(1, 2).CellObjects[0].PushDirection = CellDirection.Down;
		data.GetCellData(0, 2).CellObjects[0].PushDirection = CellDirection.Left;
		SolveableBoard board = new SolveableBoard(data);

		System.Threading.Tasks.Task<BoardMove> move = System.Threading.Tasks.Task.Run(() => Move(board, 0, 0, CellDirection.Right));
		// WhenAny returns whichever task finishes first. If the move loops forever, the 2 s delay
		// wins and Assert.Same fails, so the test cannot hang.
		Assert.Same(move, await System.Threading.Tasks.Task.WhenAny(move, System.Threading.Tasks.Task.Delay(2000)));
		Assert.False((await move).willBeSuccessful);
	}

	// Rows from the top; '.' empty, ':' two deep, '#' unusable, digit: leap dispenser of that many
	// pieces, 'F' fire wall, 'T' tractor wall, 'o' a landed leap piece, '^' arrow up, 'P' portal of pair 1.
	static SolveableBoard Board(params string[] lines)
	{
		return new SolveableBoard(Data(lines));
	}

	internal static BoardData Data(params string[] lines)
	{
		BoardData data = new BoardData();
		data.Init(lines.Length, lines[0].Length, BoardData.INFINITE, BoardData.INFINITE, null);
		for (int row = 0; row < lines.Length; row++) {
			for (int col = 0; col < lines[0].Length; col++) {
				// Lines are read bottom-up, so row 0 is the last string and the first string is
				// the top row.
				char c = lines[lines.Length - 1 - row][col];
				CellData cell = data.GetCellData(row, col);
				cell.Useable = c != '#';
				// Only ':' gives depth 2; every other character, '#' included, gives depth 1.
				cell.Depth = c == ':' ? 2 : 1;
				CellObjectData obj = null;
				if (char.IsDigit(c)) {
					// The digit becomes the dispenser's height, so '3' gives a dispenser of 3
					// pieces.
					obj = new CellObjectData(CellObjectType.LeapDispenser) { Height = c - '0' };
				} else if (c == 'F' || c == 'T') {
					obj = new CellObjectData(c == 'F' ? CellObjectType.FireWallDispenser : CellObjectType.TractorWallDispenser) { Height = 1 };
				} else if (c == 'o') {
					obj = new CellObjectData(CellObjectType.LeapDispensed);
				} else if (c == '^') {
					obj = new CellObjectData(CellObjectType.DirectionalBlock) { PushDirection = CellDirection.Up };
				} else if (c == 'P') {
					obj = new CellObjectData(CellObjectType.PortalBlock) { Height = 1 };
				}
				if (obj != null) {
					cell.AddCellObjectData(obj);
				}
			}
		}
		return data;
	}

	static SolveableCellObject Dispenser(SolveableBoard board, int row, int col)
	{
		// Takes the first object in the cell that is a dispenser.
		return ((SolveableCell)board.GetCell(row, col)).GetObjects().Find(o => o.IsDispenser);
	}

	static BoardMove Move(SolveableBoard board, int row, int col, CellDirection direction)
	{
		SolveableCellObject dispenser = Dispenser(board, row, col);
		ICellObject[] dispensed = Array.ConvertAll(dispenser.DispensedIdentifiers, id => (ICellObject)board.GetObjectById(id));
		return Solver.GetMoveSolver(dispenser.type).CreateMoveInDirection(direction, board, dispenser.Cell, dispensed);
	}
}
