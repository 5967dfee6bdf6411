/*
 * Watches the board each frame for a solved level and runs the end-of-level sequence. A level
 * counts as solved once every dispenser reports complete and no dispensed piece is moving. The
 * sequence then raises events, plays a sound, staggers the pieces' transition out and waits for
 * those transitions and any rate prompt. Finally it records the completion and loads the next
 * level. Monitoring restarts whenever the level-loaded event fires, and that same step decides
 * whether to offer a one-time tutorial or share prompt. The static flags completing,
 * beganCompleting and monitoring are shared by all instances, and InteruptLevelCompletion stops
 * the coroutines and clears them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelProgressMonitor : MonoBehaviour {
	/// <summary>
	/// PersistantStore flags that limit the tutorial prompt and the share prompt to one showing
	/// each; this class only ever saves them as true.
	/// </summary>
	const string HAS_PROMPTED_FIRST_LEVEL_KEY = "Has_Prompted_First_Level";
	const string HAS_PROMPTED_TO_SHARE_KEY = "Has_Prompted_To_Share";

	const string TUTORIAL_LEVEL_1 = "Tutorial_Level_01";
	const string TUTORIAL_LEVEL_2 = "Tutorial_Level_02";
	const string TUTORIAL_LEVEL_3 = "Tutorial_Level_03";
	const string TUTORIAL_LEVEL_4 = "Tutorial_Level_04";
	const string TUTORIAL_LEVEL_5 = "Tutorial_Level_05";
	const string TUTORIAL_LEVEL_6 = "Tutorial_Level_06";
	const string TUTORIAL_LEVEL_7 = "Tutorial_Level_07";
	const string TUTORIAL_LEVEL_8 = "Tutorial_Level_08";
	const string TUTORIAL_LEVEL_9 = "Tutorial_Level_09";
	const string TUTORIAL_LEVEL_10 = "Tutorial_Level_10";
	const string TUTORIAL_LEVEL_11 = "Tutorial_Level_11";
	const string TUTORIAL_LEVEL_12 = "Tutorial_Level_12";

	public static event System.Action levelBeganCompleting;
	public static event System.Action levelFinishedCompleting;

	/// <summary>
	/// completing turns on as soon as every dispenser is complete, even while pieces still move;
	/// beganCompleting turns on once the sheen sequence actually starts.
	/// </summary>
	public static bool IsLevelCompleting() {
		return beganCompleting || completing;
	}

	static bool completing = false;
	public float sheenWaitSecondsPerDistance = 0.005f; //somewhat arbitrary, should match sheen speeds
	/// <summary>
	/// Upper bound in seconds of the random jitter added to each piece's transition-out delay.
	/// </summary>
	public float sheenWaitRandom = 0.2f;
	public float delayBeforeStartingSheen = 0.0f;
	public float delayBeforeGotoTutePrompt = 2.0f;
	public PlaySound soundToPlayOnLevelComplete;
	/// <summary>
	/// Fixed pause used instead of waiting for transitions when no dispensed piece says it will
	/// transition out.
	/// </summary>
	public float transitionDelayIfNoDispensedAreTransitioningOut = 1.8f;
	public static event System.Action allDispensersActivated;
	static bool beganCompleting = false;

	/// <summary>
	/// Only a first-time completion is recorded, so the metric is posted at most once per level; a
	/// sequence number of 0 skips the metric.
	/// </summary>
	private void RegisterLevelCompleted(int levelId, SavedBoardData savedBoardData) {
		if (!UserData.HasCompletedLevel(levelId)) {
			MarkLevelComplete(levelId);
			if (savedBoardData.originalSequenceNumber != 0) {
				ScreenViewMetricEvent.RegisterLevelComplete(LevelSequenceController.controller.CurrentLevelSequence.ShortNameIdentifier, savedBoardData.originalSequenceNumber);
			}
		}
	}

	private void UnregisterLevelCompleted(int levelId) {
		MarkLevelIncomplete(levelId);
	}

	/// <summary>
	/// Any completion also sets the first-level prompt flag, so StartMonitoring stops offering the
	/// tutorial prompt after the first win.
	/// </summary>
	static void MarkLevelComplete(int levelId) {
		if (!PersistantStore.GetBool (HAS_PROMPTED_FIRST_LEVEL_KEY, false)) {
			PersistantStore.SaveBool (HAS_PROMPTED_FIRST_LEVEL_KEY, true);
		}

		UserData.AddLevelNameCompleted(levelId);
	}

	public static bool HasSeenLevel(int levelId) {
		return UserData.HasSeenLevel (levelId);
	}

	public static void MarkLevelIncomplete(int levelId) {
		UserData.AddLevelNameInvalid(levelId);
	}

	/// <summary>
	/// Does nothing outside a debug build, and unlike RegisterLevelCompleted it posts no metric.
	/// </summary>
	public static void DebugForceRegisterLevelCompleted(int levelId) {
		if (Debug.isDebugBuild) {
			if (!UserData.HasCompletedLevel(levelId)) {
				MarkLevelComplete(levelId);
			}
		}
	}

	bool forceCompleting;
	bool triggeredAllDispensers = false;

	private UndoController[] undoControllers;

	public bool IsLevelForceCompleting {
		get {
			return forceCompleting;
		}
	}

	/// <summary>
	/// Integer percent of levels completed across packs that are free or bought, rounded down; for
	/// example 7 of 30 levels gives 700 / 30 = 23.
	/// </summary>
	public static int CompletionPercentOfUnlockedPacks {
		get {
			int progressMax = 0;
			int progressCurrent = 0;

			foreach(LevelSequence currLevelSequence in  ObjectCache.Instance.menuLevelSequences.levelSequences) {
				bool hasPack = currLevelSequence.HasPurchasedPack() || currLevelSequence.isLevelPackFree;

				if (hasPack) {
					progressMax += currLevelSequence.LevelCount;
					progressCurrent += currLevelSequence.CompletedLevelCount;
				}
			}

			return (progressCurrent * 100) / progressMax;
		}
	}

	/// <summary>
	/// Stopping all coroutines also cancels any tutorial or share prompt still waiting on its
	/// delay, and clearing the static flags makes IsLevelCompleting read false at once.
	/// </summary>
	public void InteruptLevelCompletion() {
		StopAllCoroutines();

		completing = false;
		beganCompleting = false;
		forceCompleting = false;
		monitoring = false;
		triggeredAllDispensers = false;
	}

	public void ForceLevelCompletion(int nextLevelIndexOffset) {
		//this causes the current monitor's coroutine to get halted.  consequently levelFinishedCompleting need to be reinvoked to ensure 
		//related animations (if any) occur properly.  
		InteruptLevelCompletion();

		// Load the next level purely on the basis of the index offset, regardless of level save/unlock status
		LevelSequenceController.controller.LoadNextLevel(false, nextLevelIndexOffset);
	}

	public void ForceLevelCompletionSuccess() {
		//force a completion where the current level is on will be properly flagged as complete and unlocked
		InteruptLevelCompletion();
		
		// Registration goes through the debug-only path, so in a release build only the load of
		// the next level takes effect here.
		DebugForceRegisterLevelCompleted(LevelSequenceController.controller.CurrentLevelData.LevelId);
		LevelSequenceController.controller.LoadNextLevel(true, 1);
	}
	/// <summary>
	/// Important that we reset / restart monitoring when the scene
	/// has finished loading.
	/// </summary>
	protected void Awake() {
		LevelSequenceController.levelLoadedEvent += this.StartMonitoring;
	}

	protected void OnDestroy() {
		// Unsubscribes so the static event keeps no reference to a destroyed monitor.
		LevelSequenceController.levelLoadedEvent -= this.StartMonitoring;
	}

	/// <summary>
	/// The state is checked again after the delay in TryShowTutorialMessage, since the screen or
	/// input may have changed during the wait.
	/// </summary>
	IEnumerator ShowGotoTutePromptFirstPack() {
		yield return new WaitForSeconds(delayBeforeGotoTutePrompt);

		TryShowTutorialMessage(Strings.TryTutorialMessageFirstPack);
	}

	IEnumerator ShowGotoTutePromptNotFirstPack() {
		yield return new WaitForSeconds(delayBeforeGotoTutePrompt);

		TryShowTutorialMessage(Strings.TryTutorialMessage);
	}

	/// <summary>
	/// Shows the alert only on the game screen with input on, and disables input first; the object
	/// name and the two method names let the alert reach IgnoreTutorial and GotoTutorial.
	/// </summary>
	private void TryShowTutorialMessage(string tryTutorialMessage) {
		if (MenuManager.CurrentScreen == MenuManager.Screens.Game && MenuManager.GameInputEnabled) { //check state of game
			MenuManager.DisableGameInput();
			Alert.ShowConfirmAlert(Strings.TryTutorialHeading, 
			                       tryTutorialMessage,
			                       Strings.TryTutorialCancel,
			                       Strings.TryTutorialConfirm,
			                       this.gameObject.name, "IgnoreTutorial", "GotoTutorial");
		}		
	}

	/// <summary>
	/// Android only. The share flag is saved and synced before the alert opens, so the prompt is
	/// not offered again even if the player never answers.
	/// </summary>
	IEnumerator ShowPromptToShare() {
		if (!DeviceUtils.IsAndroid) {
			yield break;
		}
		yield return new WaitForSeconds(delayBeforeGotoTutePrompt);
		
		if (MenuManager.CurrentScreen == MenuManager.Screens.Game && MenuManager.GameInputEnabled) { //check state of game	
			PersistantStore.SaveBool(HAS_PROMPTED_TO_SHARE_KEY, true);
			PersistantStore.Sync();
			SharePromptMetricEvent.SharePromptMetricEventDisplayed();
			Alert.ShowConfirmAlert(Strings.PromptToShareHeading, 
			                       Strings.PromptToShareMessage,
			                       Strings.PromptToShareCancel,
			                       Strings.PromptToShareConfirm,
			                       this.gameObject.name, "IgnorePromptToShare", "ShowShareList");
		}
	}

	/// <summary>
	/// Runs on every level load. It stops a completion loop still running, then on the game screen
	/// decides on one of the one-time prompts, and starts the completion loop anew.
	/// </summary>
	public void StartMonitoring() {
		// A level load while an earlier loop is running stops it first, so one MonitorCompletion
		// loop runs at a time.
		if (monitoring) {
			InteruptLevelCompletion();
		}
		
		if (MenuManager.CurrentScreen == MenuManager.Screens.Game) {     
			if (!PersistantStore.GetBool (HAS_PROMPTED_FIRST_LEVEL_KEY, false)) { // Hack to exclude the first level in the initial welcome pack
                // Counts as the welcome pack for the main and A variants; the B variant is
                // excluded.
                bool isWelcomePack = LevelSequenceController.controller.CurrentLevelSequence.IsWelcomePack() && !LevelSequenceController.controller.CurrentLevelSequence.IsWelcomePackB();
				int currentLevelIndex = LevelSequenceController.controller.CurrentLevelIndex;
                // On the very first level of that pack the flag is simply set, which ends tutorial
                // prompting without showing anything.
                if (isWelcomePack && currentLevelIndex == 0) { 
					PersistantStore.SaveBool(HAS_PROMPTED_FIRST_LEVEL_KEY, true);
					PersistantStore.Sync();
				} else if (!UserData.HasCompletedLevel(ObjectCache.Instance.menuLevelSequences.levelSequences[0].boardData[0].data.LevelId)) {
					if (isWelcomePack){
						StartCoroutine(ShowGotoTutePromptFirstPack());
					} else {
						StartCoroutine(ShowGotoTutePromptNotFirstPack());
					}
				}
				// Posted with a 1-based index on every load until the first-level flag is set.
				ScreenViewMetricEvent.PostOpenedLevelEvent(currentLevelIndex + 1);
			} else if (DeviceUtils.IsAndroid && !PersistantStore.GetBool(HAS_PROMPTED_TO_SHARE_KEY, false)) {
				bool isWelcomePackB = LevelSequenceController.controller.CurrentLevelSequence.IsWelcomePackB();
				int currentLevelIndex = LevelSequenceController.controller.CurrentLevelIndex;
				if (isWelcomePackB && currentLevelIndex == 1) {
					if (UserData.HasCompletedLevel(ObjectCache.Instance.menuLevelSequences.levelSequences[1].boardData[1].data.LevelId)) {
						PersistantStore.SaveBool(HAS_PROMPTED_TO_SHARE_KEY, true);
						PersistantStore.Sync();
					} else {
						StartCoroutine(ShowPromptToShare());
					}
				}
			}
		}
		
		// The completion loop starts on every screen, not only the game screen.
		StartCoroutine(MonitorCompletion());
	}

	/// <summary>
	/// Reached from the share alert's confirm button; calls a static share method on the configured
	/// Android activity class and disposes the Java class handle afterwards.
	/// </summary>
	private void ShowShareList() {
		SharePromptMetricEvent.RegisterPositiveResponse();
		using (AndroidJavaClass activityClass = new AndroidJavaClass(GameConfiguration.GetGameSettings<GameSettingsAndroid>().activityName)) {
			activityClass.CallStatic("ShowShareList", (string)Strings.ShareListTitle, (string)Strings.ShareExtraSubject, Strings.ShareExtraText + "\n\nhttp://www.game-download.example/download");
		}
	}

	private void IgnorePromptToShare() {
		SharePromptMetricEvent.RegisterNegativeResponse();
		if (Debug.isDebugBuild) {
			Debug.Log("User declined to share.");
		}
	}

	/// <summary>
	/// Saving the flag here as in IgnoreTutorial means either answer ends the tutorial prompt for
	/// good.
	/// </summary>
	private void GotoTutorial() {
		MenuManager.GotoTutorial();
		PersistantStore.SaveBool(HAS_PROMPTED_FIRST_LEVEL_KEY, true);
		PersistantStore.Sync();
		//don't log the response itself because we don't actually know yet what the user will do
		ScreenViewMetricEvent.SawTutorialMessage(true);
	}

	private void IgnoreTutorial() {
		PersistantStore.SaveBool(HAS_PROMPTED_FIRST_LEVEL_KEY, true);
		PersistantStore.Sync();
		// Input was disabled when the alert opened, so it is turned back on here.
		MenuManager.EnableGameInput();
		ScreenViewMetricEvent.SawTutorialMessage(false);
	}

	public void StopMonitoring() {
		InteruptLevelCompletion();
	}

	/// <summary>
	/// Static, so every instance reads and clears the same loop flag.
	/// </summary>
	static bool monitoring;

	/// <summary>
	/// Checks once per frame end until a level completes or an interrupt clears monitoring; if all
	/// dispensers are complete but pieces still move, completing stays true and the check repeats
	/// next frame.
	/// </summary>
	IEnumerator MonitorCompletion() {
		monitoring = true;
		triggeredAllDispensers = false;
		
		bool isCurrentSceneLevelEditor = false;
		
		while(monitoring) {
			yield return new WaitForEndOfFrame();
			
			List<Dispenser> dispensers = Board.board.GetCellObjectsOfType<Dispenser>();
			// An empty board never counts as complete, so a level without dispensers is never
			// finished here.
			bool levelComplete = dispensers.Count > 0 ? true : false;
			foreach(Dispenser dispenser in dispensers) {
				if(!dispenser.Complete()) {
					levelComplete = false;
					completing = false;
					break;
				}
			}
			
			List<Dispensed> dispenseds = null;
			if(levelComplete) {
				
				// triggeredAllDispensers makes the event fire once per loop run, although this
				// branch runs every frame while pieces settle.
				if ((triggeredAllDispensers == false) && (allDispensersActivated != null)) {
					allDispensersActivated();
				}
				
				completing = true;
				triggeredAllDispensers = true;
				
				dispenseds = Board.board.GetCellObjectsOfType<Dispensed>();
				for(int i = 0; i < dispenseds.Count; ++i) {
					Dispensed dispensed = dispenseds[i];
					if(dispensed.IsInMotion) {
						levelComplete = false;
						break;
					}
				}
			}
			
			if(levelComplete && dispensers.Count > 0) {
				beganCompleting = true;
				
				if(!isCurrentSceneLevelEditor) {
					levelBeganCompleting();
				}
				
				//sheen wait to start
				float t = 0.0f;
				// Counts frame time toward delayBeforeStartingSheen, and stops counting early if
				// completing is cleared.
				while(t < delayBeforeStartingSheen && completing) {
					t += Time.deltaTime;
					yield return new WaitForEndOfFrame();
				}
				if (soundToPlayOnLevelComplete) {
					soundToPlayOnLevelComplete.Play ();
				}
				
				if(completing) {
					bool willAnyDispensedTransitionOut = false;
					
					foreach(Dispensed dispensed in dispenseds) {
						int numTrackedDispensed = Board.board.numDispensedLanded;
						float totalTransTime = 0.5f;
						// The fade-out is staggered by landing order across half a second in
						// total, last landed first. Example: with 5 landed, each step is 0.1 s and
						// the piece with landOrder 5 waits 0.2 s plus jitter. With no landed pieces
						// (all in soil) the step is the whole half second.
						float transTimeForEach = totalTransTime / Mathf.Max(numTrackedDispensed, 1);
						float delay = (numTrackedDispensed - dispensed.landOrder + 2) * transTimeForEach + Random.value * sheenWaitRandom;
						
						if(dispensed.TransitionOut (delay)) {
							willAnyDispensedTransitionOut = true;
						}
					}
					
					// TransitionOut reports whether that piece will animate out; if none will, the
					// fixed pause runs instead and the transition wait below finds nothing to wait
					// for.
					if (!willAnyDispensedTransitionOut) {
						yield return new WaitForSeconds(transitionDelayIfNoDispensedAreTransitioningOut);
					}
				}
				
				//wait for all transitions to finish
				bool transitioning = true;
				// Polls each frame until no captured piece reports IsTransitioningOut; the body
				// yields at least once even when nothing is transitioning.
				while(transitioning && completing) {
					transitioning = false;
					for(int i = 0; i < dispenseds.Count; ++i) {
						if(dispenseds[i].IsTransitioningOut()) {
							transitioning = true;
							break;
						}
					}
					yield return new WaitForEndOfFrame();
				}
				
				// beganCompleting drops before levelFinishedCompleting fires, while completing
				// stays true, so listeners still see IsLevelCompleting as true.
				beganCompleting = false;
				
				if(levelFinishedCompleting != null) {
					levelFinishedCompleting();
				}
				
				//wait for rate my app
				while(RateMyApp.IsShowing) {
					yield return new WaitForEndOfFrame();
				}
                
                // Read before RegisterLevelCompleted marks the level, so it is true only on the
                // first win; LoadNextLevel receives it as its first argument.
                bool justCompleted = !UserData.HasCompletedLevel(LevelSequenceController.controller.CurrentLevelData.LevelId);
                
                // Only progress the level's completion if currently in the game
                if (MenuManager.CurrentScreen == MenuManager.Screens.Game) {	
                    RegisterLevelCompleted(LevelSequenceController.controller.CurrentLevelData.LevelId, LevelSequenceController.controller.CurrentSavedBoardData);
                    LevelSequenceController.controller.LoadNextLevel(justCompleted, 1);
                }
                // Return to the level packs screen and exit the whole 'force' state
                else if (MenuManager.CurrentScreen == MenuManager.Screens.Title && !isCurrentSceneLevelEditor) {
                    MenuManager.LoadMenu(MenuManager.Screens.LevelPacks);
                    forceCompleting = false;
                }
                // Default otherwise (mostly for the iDev case where you can force the level to complete outside of the game)
                else if (!isCurrentSceneLevelEditor) {
                    RegisterLevelCompleted(LevelSequenceController.controller.CurrentLevelData.LevelId, LevelSequenceController.controller.CurrentSavedBoardData);
                    LevelSequenceController.controller.LoadNextLevel(justCompleted, 1);
                }
                
                // Ends the loop; a new run starts only from the next StartMonitoring.
                monitoring = false;
				completing = false;
			}
		}
	}
	
}
