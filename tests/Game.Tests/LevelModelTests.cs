using Xunit;

public class LevelModelTests
{
	// Flash level XML: rows count from the top; a missing cell is unusable.
	const string Level = @"<level cellsHigh=""3"" cellsWide=""3"" undoLimit=""5"">
	<cell row=""0"" col=""0"" type=""60""><state state=""1"" treeHeight=""2""/></cell>
	<cell row=""0"" col=""1"" type=""10""><state state=""1"" treeHeight=""2""/></cell>
	<cell row=""0"" col=""2"" type=""0"" depth=""2""><state state=""0"" treeHeight=""0""/></cell>
	<cell row=""1"" col=""0"" type=""30""><state state=""1"" treeHeight=""0""/></cell>
	<cell row=""1"" col=""1"" type=""10""><state state=""4"" treeHeight=""0""/></cell>
	<cell row=""2"" col=""2"" type=""10""><state state=""1"" treeHeight=""5""/></cell>
	<hints><hint fromRow=""0"" fromCol=""0"" toRow=""0"" toCol=""2""/></hints>
</level>";

	[Fact]
	public void FlashXmlLoadsIntoBoardData()
	{
		BoardData data = new FlashXMLLoader(Level).BoardData;

		Assert.Equal("##1\n-##\n2--\n", data.ToString());
		Assert.Equal(5, data.UndoLimit);
		Assert.Equal(BoardData.INFINITE, data.RestartLimit);
		CellObjectData leap = data.GetCellData(2, 0).CellObjects[0];
		Assert.Equal(CellObjectType.LeapDispenser, leap.Type);
		Assert.Equal(2, leap.Height);
		CellObjectData arrow = data.GetCellData(2, 1).CellObjects[0];
		Assert.Equal(CellObjectType.DirectionalBlock, arrow.Type);
		Assert.Equal(CellDirection.Right, arrow.PushDirection);
		Assert.Equal(2, data.GetCellData(2, 2).Depth);
		Assert.Equal(2, data.GetCellData(1, 0).Depth);
		Assert.Empty(data.GetCellData(1, 0).CellObjects);
		Assert.False(data.GetCellData(1, 1).Useable);
		Assert.Equal(CellObjectType.FireWallDispenser, data.GetCellData(0, 2).CellObjects[0].Type);
		BoardData.TutorialAction hint = Assert.Single(data.TutorialActions);
		Assert.Equal(new[] { 2, 0, 2, 2 }, new[] { hint.fromRow, hint.fromCol, hint.toRow, hint.toCol });
	}

	[Fact]
	public void LevelIdIsTheSameInEveryRun()
	{
		// Progress is saved under this id, so it must not change from one process to the next:
		// the first four bytes of the SHA-256 of the board text "##1\n-##\n2--\n".
		Assert.Equal(-1694458143, new FlashXMLLoader(Level).BoardData.LevelId);
	}
}
