/*
 * Drives the game through a test host with scripted commands (clicks, swipes, dialog answers, key
 * presses and waits) and checks the screen text it renders and the progress stored in UserData.
 * Every test builds a fresh host. Handing an earlier host's prefs file to a new host acts as a
 * later start with the same saved progress. Some tests seed UserData before the first command so
 * the menus read it when they are built. A few tests bypass the host and click through UICamera,
 * then step single frames to catch a screen halfway through a fade.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The menus and levels (issue 5): title, level packs, level select, help and the game, driven through the start;
/// then the rules under them: the next level and the end of a pack, resume's choice, the back targets, input refused
/// during a transition.
/// </summary>
public class MenuTests
{
	// The solutions of the levels played (swipes, row 0 at the bottom).
	static readonly string[][] FirstSteps = {
		new[] { "swipe 0 0 right" },
		new[] { "swipe 0 2 left", "swipe 1 0 right" },
		new[] { "swipe 1 1 down", "swipe 0 0 right" },
		new[] { "swipe 0 2 left", "swipe 1 0 right" },
	};
	static readonly string[] Garden2 = { "swipe 0 0 right", "swipe 1 0 right" };
	/// <summary>
	/// Three swipes that solve Garden's twelfth level; the tests finish it to reach the rate
	/// prompt.
	/// </summary>
	static readonly string[] Garden12 = { "swipe 0 0 right", "swipe 1 1 left", "swipe 1 3 left" };
	/// <summary>
	/// Dialogs appear in the screen text as "dialog: " followed by their title, so each prompt is
	/// matched by that prefix alone.
	/// </summary>
	const string TutorialPrompt = "dialog: New here?", SharePrompt = "dialog: Share the game", RatePrompt = "dialog: Enjoying the puzzles?";

	static int[] LevelIds(int pack)
	{
		// Gives the pack's level ids in level-select order; index 0 is First Steps, so
		// LevelIds(0)[0] is the level shown as "First Steps - 1".
		return ObjectCache.Instance.menuLevelSequences.levelSequences[pack].GetAllLevelIds();
	}

	/// <summary>From the level packs: unlocks the free pack Garden through its dialog and opens its level select.</summary>
	static void OpenGarden(TestHost t)
	{
		// The first click on the locked pack raises its unlock dialog, answer 0 accepts, and the
		// second click opens the now open pack.
		t.Run("click Garden", "answer 0", "click Garden");
		Assert.Contains("label Banner Title: Garden", t.Screen);
	}

	[Fact]
	public void TitleLeadsToLevelPacksAndHelpAndTheirBackButtonsLeadBack()
	{
		using (var t = new TestHost()) {
			// "show" renders the screen again without acting; the title has no banner label,
			// unlike Help, LevelPacks and LevelSelect.
			Assert.DoesNotContain("Banner Title", t.Run("click Help", "click Back", "show"));
			Assert.Contains("screen: Title", t.Screen);
			t.Run("click Help");
			Assert.Contains("screen: Help", t.Screen);
			Assert.Contains("label Banner Title: How to play", t.Screen);
			Assert.Contains("label Objective Title: Goal", t.Screen);

			t.Run("click Back", "click Play");
			Assert.Contains("screen: LevelPacks", t.Screen);
			Assert.Contains("label Banner Title: Puzzle packs", t.Screen);
			t.Run("click Back");
			Assert.Contains("screen: Title", t.Screen);

			t.Run("click Play", "click First Steps");
			Assert.Contains("screen: LevelSelect", t.Screen);
			Assert.Contains("label Banner Title: First Steps", t.Screen);
			Assert.Contains("label Banner Number: 1.", t.Screen);
			t.Run("click Back");
			Assert.Contains("screen: LevelPacks", t.Screen);
		}
	}

	[Fact]
	public void LevelPacksShowEachPacksLevelsProgressAndLockAndAnOpenPackLeadsToItsLevels()
	{
		using (var t = new TestHost()) {
			// Levels 1 and 3 are completed out of order, so the count "2 of 4" shows completed
			// levels, not the highest one reached.
			int[] ids = LevelIds(0);
			UserData.AddLevelNameCompleted(ids[0]);
			UserData.AddLevelNameCompleted(ids[2]);
			t.Run("click Play");
			// Removing carriage returns lets the trailing "\n" match whatever line endings the
			// screen text uses.
			Assert.Contains("pack First Steps: open, 2 of 4 completed\n", t.Screen.Replace("\r", ""));
			Assert.Contains("pack Garden: locked", t.Screen);
			Assert.Contains("label Description: 12 puzzles", t.Screen);
			Assert.Contains("pack Summit: locked", t.Screen);
			Assert.Contains("label Description: 3 puzzles", t.Screen);

			UserData.AddLevelNameCompleted(ids[1]);
			UserData.AddLevelNameCompleted(ids[3]);
			// Leaving and re-entering the packs screen rebuilds it, so it picks up the two new
			// completions; the wait gives the tick time to appear.
			t.Run("click Back", "click Play", "wait 2");
			Assert.Contains("pack First Steps: open, 4 of 4 completed, tick", t.Screen);

			t.Run("click First Steps");
			Assert.Contains("screen: LevelSelect", t.Screen);
			Assert.Contains("buttons: Back, 1, 2, 3, 4", t.Screen);
		}
	}

	[Fact]
	public void LevelSelectShowsEachLevelsMarksAndThumbnailAndAButtonStartsItsLevel()
	{
		using (var t = new TestHost()) {
			int[] ids = LevelIds(0);
			UserData.AddLevelNameOpened(ids[0]);
			UserData.AddLevelNameCompleted(ids[0]);
			UserData.AddLevelNameOpened(ids[1]);
			UserData.SetLastLevelIdEntered(ids[1]);
			t.Run("click Play", "click First Steps");
			// Level 1 is completed, level 2 is the last level entered and shows as outlined, and
			// levels 3 and 4 were never opened and show as new; icon rows are joined with "/".
			Assert.Contains("level 1: completed, Easy, icon Ldd.", t.Screen);
			Assert.Contains("level 2: outlined, Easy, icon Ldd./ddL.", t.Screen);
			Assert.Contains("level 3: new, Easy, icon .L../Lddd", t.Screen);
			Assert.Contains("level 4: new, Mid, icon Ldd./ddL.", t.Screen);

			t.Run("click 3");
			Assert.Contains("screen: Game", t.Screen);
			Assert.Contains("label Level Progress: First Steps - 3", t.Screen);
			// Board rows are printed from the top down, each after its row number, so row 1 comes
			// before row 0.
			Assert.Contains("    1 #1##\n    0 2...\n", t.Screen.Replace("\r", ""));
			Assert.Equal(ids[2], UserData.GetLastLevelIdEntered());
		}
	}

	[Fact]
	public void PlayingThroughAPackRecordsEachLevelMovesOnAndShowsThePrompts()
	{
		using (var t = new TestHost()) {
			t.Run("click Play", "click First Steps", "click 1");
			// Only the first level shows the swipe hint, and playing it raises no dialog.
			Assert.Contains("hint: a hand swipes from 0 0 right", t.Screen);
			Assert.DoesNotContain("dialog:", t.Screen);
			// Each pass solves one level, checks that it was recorded, and waits for the next
			// level to load, ending on level 4.
			for (int level = 0; level < 3; level++) {
				t.Run(FirstSteps[level]);
				Assert.DoesNotContain("hint:", t.Screen);
				Assert.True(UserData.HasCompletedLevel(LevelIds(0)[level]));
				Assert.Contains("label Level Progress: First Steps - " + (level + 2), t.Run("wait 2"));
			}
			// Solving the last level of the pack returns to the packs screen instead of loading
			// another level.
			t.Run(FirstSteps[3]);
			Assert.Contains("screen: LevelPacks", t.Run("wait 2"));
			Assert.Contains("pack First Steps: open, 4 of 4 completed, tick", t.Screen);
			Assert.DoesNotContain(RatePrompt, t.Screen);

			// The share prompt on Garden's second level; the rate prompt after its twelfth.
			OpenGarden(t);
			// Entering Garden's second level raises the share prompt; answer 0 shares through the
			// device.
			t.Run("click 2");
			Assert.Contains(SharePrompt, t.Screen);
			Assert.Contains("device: share ", t.Run("answer 0"));
			t.Run("click Menu", "click 12");
			t.Run(Garden12);
			Assert.Contains(RatePrompt, t.Screen);
			// Answer 0 is "rate it now": it opens the rating link and marks the prompt as seen.
			// The next level is Garden 1, because the highest completed level is the last one and
			// the first unfinished level is 1.
			Assert.Contains("link opened: http://127.0.0.1:8765/rate", t.Run("answer 0"));
			Assert.True(UserData.HasSeenRateMyApp());
			Assert.Contains("label Level Progress: Garden - 1", t.Run("wait 2"));
		}
		// The other answers: no tutorial, no sharing, rate later.
		using (var t = new TestHost()) {
			t.Run("click Play", "click First Steps", "click 2");
			// Starting at a level other than the first raises the tutorial prompt here; answer 1
			// declines it and the chosen level stays loaded.
			Assert.Contains(TutorialPrompt, t.Screen);
			t.Run("answer 1");
			Assert.DoesNotContain("dialog:", t.Run(FirstSteps[1]));
			Assert.Contains("First Steps - 3", t.Run("wait 2"));
			Assert.DoesNotContain("dialog:", t.Screen);

			// From the level select the back key leads to the packs, where OpenGarden starts.
			t.Run("click Menu", "key escape");
			OpenGarden(t);
			t.Run("click 2");
			Assert.Contains(SharePrompt, t.Screen);
			t.Run("answer 1");
			Assert.Contains("analytics: Share Prompt Response {Response=No}", t.Screen);
			Assert.DoesNotContain("device: share", t.Screen);
			t.Run("click Menu", "click 12");
			t.Run(Garden12);
			// Answer 2 is "remind me later": no link opens, the prompt is not marked as seen, and
			// the countdown to the next prompt starts at 10.
			Assert.DoesNotContain("link opened", t.Run("answer 2"));
			Assert.False(UserData.HasSeenRateMyApp());
			Assert.Equal(10, UserData.GetNumLevelsToFinishBeforeRateMyAppPrompt());
		}
	}

	[Fact]
	public void BackFromAGameLeadsToItsPacksLevelSelectScrolledToIt()
	{
		using (var t = new TestHost()) {
			t.Run("click Play");
			OpenGarden(t);
			Assert.Contains("level 1: new", t.Screen);
			// Level 9 sits outside the visible part of Garden's list until the list is scrolled.
			Assert.DoesNotContain("level 9:", t.Screen);
			// Answer 1 declines the tutorial prompt. With no move made, the back key leaves the
			// game straight away, and the level select opens scrolled to level 9, pushing level 1
			// out of view.
			t.Run("click 9", "answer 1", "key escape");
			Assert.Contains("screen: LevelSelect", t.Screen);
			Assert.Contains("label Banner Title: Garden", t.Screen);
			Assert.Contains("level 9: outlined, Hard", t.Screen);
			Assert.DoesNotContain("level 1: ", t.Screen);

			// Entering level 1 and going back scrolls the list to level 1 again.
			t.Run("click 1", "click Menu");
			Assert.Contains("level 1: outlined", t.Screen);
			Assert.DoesNotContain("level 9:", t.Screen);
			t.Run("click Back");
			Assert.Contains("screen: LevelPacks", t.Screen);
		}
	}

	[Fact]
	public void ResumeStartsTheLastLevelEnteredOrTheNextUnfinishedAfterItAcrossRuns()
	{
		string prefs;
		using (var t = new TestHost()) {
			prefs = t.PrefsFile;
			Assert.DoesNotContain("Resume", t.Screen);
			t.Run("click Play", "click First Steps", "click 1");
			t.Run(FirstSteps[0]);
			// Menu leads to the level select, and two presses of the back key lead to the packs
			// and then the title.
			t.Run("click Menu", "key escape", "key escape");
			Assert.Contains("screen: Title", t.Screen);
			t.Run("click Resume");
			Assert.Contains("label Level Progress: First Steps - 2", t.Screen);
			t.Run(FirstSteps[1]);
			// Level 1 is replayed last, so the last level entered is one that is completed; resume
			// then has to look past it.
			t.Run("click Menu", "click 1", "click Menu", "key escape", "key escape");
		}
		// A new start with the same prefs: resume skips levels 1 and 2, which are completed, and
		// picks level 3, the next unfinished one.
		using (var t = new TestHost(prefs)) {
			Assert.Contains("Resume", t.Screen);
			t.Run("click Resume");
			Assert.Contains("label Level Progress: First Steps - 3", t.Screen);
			t.Run("click Menu");
			Assert.Contains("level 1: completed", t.Screen);
			Assert.Contains("level 2: completed", t.Screen);
		}
	}

	[Fact]
	public void TheTutorialPlaysTheFirstLevelOfTheFirstPack()
	{
		using (var t = new TestHost()) {
			t.Run("click Play", "click First Steps", "click 3");
			Assert.Contains(TutorialPrompt, t.Screen);
			// Answer 0 plays the tutorial, which loads level 1 of the first pack in place of the
			// clicked level 3 and records it as the last level entered.
			t.Run("answer 0", "wait 1");
			Assert.Contains("screen: Game", t.Screen);
			Assert.Contains("label Level Progress: First Steps - 1", t.Screen);
			Assert.Contains("hint: a hand swipes from 0 0 right", t.Screen);
			// Only the bottom row of the first level's board is matched, which holds three cells.
			Assert.Contains("    0 2..\n", t.Screen.Replace("\r", ""));
			Assert.Equal(LevelIds(0)[0], UserData.GetLastLevelIdEntered());
		}
	}

	[Fact]
	public void LockedPacksStayLockedAndAnOpenedPackStaysOpen()
	{
		string prefs;
		using (var t = new TestHost()) {
			prefs = t.PrefsFile;
			// Clicking Summit here and waiting leaves it locked, while Garden opens through its
			// unlock dialog.
			t.Run("click Play", "click Summit", "wait 2");
			Assert.Contains("pack Summit: locked", t.Screen);
			Assert.Contains("pack Garden: locked", t.Screen);
			t.Run("click Garden", "answer 0");
			Assert.Contains("pack Garden: open, 0 of 12 completed", t.Screen);
		}
		// The second start shows that the unlock was saved and that Summit was not unlocked along
		// the way.
		using (var t = new TestHost(prefs)) {
			t.Run("click Play");
			Assert.Contains("pack Garden: open, 0 of 12 completed", t.Screen);
			Assert.Contains("pack Summit: locked", t.Screen);
		}
	}

	/// <summary>After "later" the rate prompt counts down the levels finished, then asks after any level; "no" ends it.</summary>
	[Fact]
	public void RatePromptAsksAgainOnlyOnceItsCountIsDone()
	{
		using (var t = new TestHost()) {
			// Rescheduling starts the countdown at 10 and nine decrements leave 1. Finishing level
			// 1 takes it to 0 without asking, and finishing level 2 asks.
			UserData.MarkSeenFirstRateMyApp();
			UserData.ResceduleRateMyApp();
			for (int i = 0; i < 9; i++) UserData.DecrementNumLevelsToFinishBeforeNextRateMyAppPrompt();
			t.Run("click Play", "click First Steps", "click 1");
			Assert.DoesNotContain(RatePrompt, t.Run(FirstSteps[0]));
			Assert.Contains(RatePrompt, t.Run(FirstSteps[1]));
			// Answer 1 is "no, thanks": it marks the prompt as seen, so level 3 finishes with no
			// dialog.
			t.Run("answer 1");
			Assert.True(UserData.HasSeenRateMyApp());
			Assert.DoesNotContain("dialog:", t.Run(FirstSteps[2]));
			Assert.Contains("First Steps - 4", t.Run("wait 2"));
		}
	}

	/// <summary>After a first completion the next level is the one after the highest completed, or else the first
	/// unfinished; after a replay it is simply the next one, and past the last the pack is over.</summary>
	[Fact]
	public void NextLevelFollowsProgressAndAReplayPastTheLastLevelEndsThePack()
	{
		using (var t = new TestHost()) {
			UserData.AddLevelNameCompleted(LevelIds(0)[1]);
			// Level 2 starts out completed; answer 1 declines the tutorial prompt for level 3.
			t.Run("click Play", "click First Steps", "click 3", "answer 1");
			t.Run(FirstSteps[2]);
			// Solving level 3 leads to 4, the level after the highest completed. Solving 4, which
			// is the last level, leads to 1, the first unfinished level.
			Assert.Contains("First Steps - 4", t.Run("wait 2"));
			t.Run(FirstSteps[3]);
			Assert.Contains("First Steps - 1", t.Run("wait 2"));

			// A replay of level 2 simply moves on to 3, even though 3 is already completed.
			t.Run("click Menu", "click 2");
			t.Run(FirstSteps[1]);
			Assert.Contains("First Steps - 3", t.Run("wait 2"));
			// Replaying level 4 runs past the last level and ends the pack. Levels 2, 3 and 4 are
			// then completed, which gives 3 of 4.
			t.Run("click Menu", "click 4");
			t.Run(FirstSteps[3]);
			Assert.Contains("screen: LevelPacks", t.Screen);
			Assert.Contains("pack First Steps: open, 3 of 4 completed", t.Screen);
		}
	}

	[Fact]
	public void ResumeHidesWithNothingUnfinishedAfterTheLastLevelAndSkipsCompletedOnes()
	{
		using (var t = new TestHost()) {
			int[] ids = LevelIds(0);
			UserData.AddLevelNameCompleted(ids[1]);
			UserData.AddLevelNameCompleted(ids[3]);
			// With level 4, the last level, as the last entered, nothing unfinished follows it, so
			// Resume is hidden. An id that belongs to no pack hides it too. Each Help and Back
			// round trip rebuilds the title so it reads UserData again.
			UserData.SetLastLevelIdEntered(ids[3]);
			Assert.DoesNotContain("Resume", t.Run("click Help", "click Back"));
			UserData.SetLastLevelIdEntered(12345);
			Assert.DoesNotContain("Resume", t.Run("click Help", "click Back"));

			// Here the last level entered is 2; resume passes level 3, which is completed, and
			// starts level 4.
			UserData.AddLevelNameInvalid(ids[3]);
			UserData.AddLevelNameCompleted(ids[2]);
			UserData.SetLastLevelIdEntered(ids[1]);
			t.Run("click Help", "click Back", "click Resume");
			Assert.Contains("label Level Progress: First Steps - 4", t.Screen);
		}
	}

	/// <summary>The back key: Help and LevelPacks go to the title, LevelSelect to the packs; in a game it undoes a move
	/// first, and goes to the menu once nothing is left to undo.</summary>
	[Fact]
	public void BackKeyGoesToEachScreensTargetAndUndoesFirstInAGame()
	{
		using (var t = new TestHost()) {
			// The back key leads from Help and from LevelPacks to the title, and from LevelSelect
			// to the packs.
			Assert.Contains("screen: Title", t.Run("click Help", "key escape"));
			Assert.Contains("screen: Title", t.Run("click Play", "key escape"));
			Assert.Contains("screen: LevelPacks", t.Run("click Play", "click First Steps", "key escape"));

			// Answer 1 declines the tutorial prompt; one swipe changes the bottom row, so that the
			// undo can be seen.
			t.Run("click First Steps", "click 2", "answer 1", "swipe 0 2 left");
			string moved = t.Screen.Replace("\r", "");
			Assert.Contains("    0 oo*\n", moved);
			// The first back key in a game undoes the swipe and stays on the game; with nothing
			// left to undo, the second one leaves for the level select.
			t.Run("key escape");
			Assert.Contains("screen: Game", t.Screen);
			Assert.Contains("    0 ..2\n", t.Screen.Replace("\r", ""));
			Assert.Contains("screen: LevelSelect", t.Run("key escape"));
		}
	}

	/// <summary>While a screen fades, touches and the back key are refused; the screen changes under full black.</summary>
	[Fact]
	public void InputIsRefusedWhileATransitionRuns()
	{
		using (var t = new TestHost()) {
			t.Run("click Play");
			// Clicking a pack directly and stepping 9 frames stops halfway through the fade, with
			// the GUI alpha between 0.2 and 0.8, while the screen is still LevelPacks.
			Assert.True(UICamera.Click(GameObject.Find("00 welcome")));
			Engine.RunFrames(9);
			Assert.Equal(MenuManager.Screens.LevelPacks, MenuManager.CurrentScreen);
			Assert.InRange(GUI.color.a, 0.2f, 0.8f);
			Assert.False(MenuManager.MenuInputEnabled);
			// The Back click made during the fade is refused, so the transition that is already
			// running ends on the level select rather than the title.
			t.Run("click Back", "wait 2");
			Assert.Contains("screen: LevelSelect", t.Screen);

			// A level button is the parent of a "Number" label. Five frames into its fade both
			// game and menu input are off, so the back key is ignored and the game screen still
			// arrives.
			Assert.True(UICamera.Click(GameObject.Find("Number").transform.parent.gameObject));
			Engine.RunFrames(5);
			Assert.False(MenuManager.GameInputEnabled || MenuManager.MenuInputEnabled);
			t.Run("key escape");
			Assert.Contains("screen: Game", t.Screen);
		}
	}

	/// <summary>Solving a level fades its progress text out from the alpha it has: shown fully, it does not vanish at once.</summary>
	[Fact]
	public void ProgressTextFadesOutFromItsAlphaWhenTheLevelIsSolved()
	{
		using (var t = new TestHost()) {
			// Waiting 3 lets the progress label reach full alpha before the level is solved.
			t.Run("click Play", "click First Steps", "click 1", "wait 3");
			UILabel label = GameObject.Find("Level Progress").GetComponent<UILabel>();
			Assert.Equal(1f, label.color.a);
			float alpha = -1;
			// The event is static, so the handler records the label's alpha when all dispensers
			// activate and is removed before the assert so later tests don't call it.
			System.Action solved = () => alpha = label.color.a;
			LevelProgressMonitor.allDispensersActivated += solved;
			t.Run(FirstSteps[0]);
			LevelProgressMonitor.allDispensersActivated -= solved;
			// An alpha below 1 but above 0.5 shows the fade had started from 1 rather than
			// dropping to 0 at once.
			Assert.InRange(alpha, 0.5f, 0.99f);
		}
	}

	/// <summary>On a new start the title shows the background of the last pack visited.</summary>
	[Fact]
	public void TheTitleShowsTheLastPackVisitedAfterANewStart()
	{
		string prefs;
		using (var t = new TestHost()) {
			t.Run("click Play");
			OpenGarden(t);
			// The prefs are taken after Garden is opened, so the next start reads Garden as the
			// last pack visited.
			prefs = t.PrefsFile;
		}
		using (var t = new TestHost(prefs)) {
			Assert.Equal("background2", GameObject.Find("Background").GetComponent<UISprite>().spriteName);
		}
	}

	/// <summary>The game camera carries the particles of the pack whose level is loaded.</summary>
	[Fact]
	public void TheGameCameraCarriesTheParticlesOfThePackPlayed()
	{
		using (var t = new TestHost()) {
			t.Run("click Play", "click First Steps", "click 1");
			Transform camera = GameBuilder.Instance.GameCam.transform;
			string pack = LevelSequenceController.controller.CurrentLevelSequence.name;
			// Unity names an instantiated copy after its prefab plus "(Clone)". The camera must
			// hold exactly one child with a ParticleSystem, and it must be named after the loaded
			// pack.
			Assert.Equal(pack + " Particles(Clone)", camera.Cast<Transform>().Single(c => c.GetComponent<ParticleSystem>() != null).name);
		}
	}
}

