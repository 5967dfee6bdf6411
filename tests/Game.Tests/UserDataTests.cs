/*
 * Checks that UserData's level progress is stored through PlayerPrefs and read back correctly.
 * Each test gives PlayerPrefs its own temporary file, and calling SetFile again with that file
 * reloads it, so the asserts after a reload read what was written. The file is deleted in finally.
 */
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class UserDataTests
{
	[Fact]
	public void ProgressSurvivesReloadingPlayerPrefsFromTheirFile()
	{
		string file = Path.Combine(Path.GetTempPath(), "userdata-" + Path.GetRandomFileName() + ".json");
		try {
			PlayerPrefs.SetFile(file);
			int[] sequence = { 101, 102, 103 };
			UserData.AddLevelNameOpened(101);
			UserData.AddLevelNameCompleted(101);
			UserData.AddLevelNameOpened(102);
			UserData.SetLastLevelIdEntered(102);

			// Reloads from the file, so the asserts below read stored values.
			PlayerPrefs.SetFile(file);

			Assert.True(UserData.HasCompletedLevel(101));
			Assert.True(UserData.HasSeenLevel(102));
			Assert.False(UserData.HasCompletedLevel(102));
			Assert.False(UserData.HasSeenLevel(103));
			// Returns a position in the sequence, not a level id: 1 is level 102, the next after
			// the completed 101.
			Assert.Equal(1, UserData.GetHighestUncompletedLevelInSequence(sequence));
			Assert.False(UserData.HasCompletedAllLevels(sequence));
			Assert.Equal(102, UserData.GetLastLevelIdEntered());

			UserData.AddLevelNameCompleted(102);
			UserData.AddLevelNameCompleted(103);
			PlayerPrefs.SetFile(file);

			Assert.True(UserData.HasCompletedAllLevels(sequence));
			// -1 means every level in the sequence is completed.
			Assert.Equal(-1, UserData.GetHighestUncompletedLevelInSequence(sequence));
		} finally {
			File.Delete(file);
		}
	}

	[Fact]
	public void HighestUncompletedFollowsTheHighestCompletedThenWrapsToTheFirstGap()
	{
		string file = Path.Combine(Path.GetTempPath(), "userdata-" + Path.GetRandomFileName() + ".json");
		try {
			PlayerPrefs.SetFile(file);
			int[] sequence = { 201, 202, 203, 204 };
			UserData.AddLevelNameCompleted(201);
			UserData.AddLevelNameCompleted(203);
			// The highest completed is 203 at position 2, so the answer is position 3 (204), even
			// though 202 is still open.
			Assert.Equal(3, UserData.GetHighestUncompletedLevelInSequence(sequence));

			UserData.AddLevelNameCompleted(204);
			// Nothing follows the completed 204, so the search wraps to the first gap, 202 at
			// position 1.
			Assert.Equal(1, UserData.GetHighestUncompletedLevelInSequence(sequence));
		} finally {
			File.Delete(file);
		}
	}

	[Fact]
	public void ReopeningKeepsACompletedLevelAndInvalidForgetsIt()
	{
		string file = Path.Combine(Path.GetTempPath(), "userdata-" + Path.GetRandomFileName() + ".json");
		try {
			PlayerPrefs.SetFile(file);
			UserData.AddLevelNameCompleted(301);
			// Opening a completed level keeps it completed; marking it invalid clears both its
			// completed and its seen states.
			UserData.AddLevelNameOpened(301);
			Assert.True(UserData.HasCompletedLevel(301));

			UserData.AddLevelNameInvalid(301);
			Assert.False(UserData.HasCompletedLevel(301));
			Assert.False(UserData.HasSeenLevel(301));
		} finally {
			File.Delete(file);
		}
	}
}
