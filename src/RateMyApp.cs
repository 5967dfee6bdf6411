/*
 * Decides when to show the rate prompt after a level completes, subscribing to
 * LevelProgressMonitor in Start unless the user has already seen the prompt. Each completion
 * counts down a stored level counter. Once the counter reaches zero, the first prompt waits for
 * level index 11 of the second menu sequence, and later prompts show at once. The prompt appears
 * after a delay only if the game screen is still current. The alert calls back by method name, and
 * each reply destroys this component.
 */
using UnityEngine;
using System.Collections;

public class RateMyApp : MonoBehaviour {
	
	public MenuLevelSequences menuLevelSequences;
	public float delayBeforeDisplaying = 2;
	public static bool IsShowing {
		get;
		private set;
	}
	private bool initialised = false;
	
	private void Start() {	
		if (UserData.HasSeenRateMyApp()) {
			DestroyObject(this);
			return;
		}

		LevelProgressMonitor.levelFinishedCompleting += ConsiderShowing;
		this.initialised = true;
	}
	
	private void OnDestroy() {
		// The flag stops an unsubscribe when Start returned early, and ShowRateMyApp clears it
		// after its own unsubscribe.
		if (this.initialised) {
			LevelProgressMonitor.levelFinishedCompleting -= ConsiderShowing;
			this.initialised = false;
		}
	}
	
	private void ConsiderShowing () {
		if (UserData.HasSeenRateMyApp() || HackUtils.WillSkipRateMyAppDialog) {
			DestroyObject(this);
			return;
		}

		if (MenuManager.CurrentScreen != MenuManager.Screens.Game) {
			return;
		}

		if(UserData.GetNumLevelsToFinishBeforeRateMyAppPrompt() > 0){
			UserData.DecrementNumLevelsToFinishBeforeNextRateMyAppPrompt();
			Debug.Log(UserData.GetNumLevelsToFinishBeforeRateMyAppPrompt());
			return;
		}
		
		if (!UserData.HasSeenFirstRateMyApp()) {
			// Compares against element 1 of levelSequences, so the list needs at least two
			// entries.
			bool isInFirstStandardSet = LevelSequenceController.controller.CurrentLevelSequence == this.menuLevelSequences.levelSequences[1];
			int currentIndex = LevelSequenceController.controller.CurrentLevelIndex;
			
			if (isInFirstStandardSet && currentIndex == 11) {
				UserData.MarkSeenFirstRateMyApp();

				TriggerRateMyAppPromptToShow();
			}
		} else {
			TriggerRateMyAppPromptToShow();
		}
	}
	
	private void TriggerRateMyAppPromptToShow() {
		// No prompt is shown when a store package name is set but that package is not installed;
		// with no name set, the prompt goes ahead.
		if (!string.IsNullOrEmpty(GameConfiguration.GetAppstorePackageName()) &&
			!AndroidUtils.DoesAppPackageNameExist(GameConfiguration.GetAppstorePackageName())) {
			return;
		}
		
		StartCoroutine(ShowRateMyApp());
	}
	
	private IEnumerator ShowRateMyApp() {
		IsShowing = true;
		
		yield return new WaitForSeconds(this.delayBeforeDisplaying);
		
		if (MenuManager.CurrentScreen == MenuManager.Screens.Game) {
			Alert.ShowComplexAlert(Strings.RateMyAppHeading, Strings.RateMyAppMessage, Strings.RateMyAppCancel, Strings.RateMyAppHighly, Strings.RateMyAppLater, gameObject.name, "DenyRateMyApp", "ConfirmRateMyApp", "RescheduleRateMyApp");
			
			// Stop Updating Check
			LevelProgressMonitor.levelFinishedCompleting -= ConsiderShowing;
			this.initialised = false;
		} else {
			IsShowing = false;
		}
	}
	
	// Called by alert message
	private void ConfirmRateMyApp() {
		IsShowing = false;

		UserData.MarkSeenRateMyApp();
	
		AndroidUtils.OpenRateMyAppLink();
		
		DestroyObject(this);
	}
	
	// Called by alert message
	private void RescheduleRateMyApp() {
		IsShowing = false;
		UserData.ResceduleRateMyApp();
		
		DestroyObject(this);
	}
	
	// Called by alert message
	private void DenyRateMyApp() {
		IsShowing = false;
		UserData.MarkSeenRateMyApp();
		
		DestroyObject(this);
	}
}
