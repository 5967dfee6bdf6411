/*
 * Describes one level pack: its board data, store product id and purchase state, with queries that
 * turn per-level completion records in UserData into answers about the whole pack. The unlock and
 * all-completed states are cached in private fields that this class only changes from false to
 * true. AttemptPurchasePack unlocks free packs through a confirm dialog and passes paid packs to
 * the store purchase flow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelSequence : MonoBehaviour {

	public const string WELCOME_PACK = "com.nordalia.puzzleretreat.welcome";
    public const string WELCOME_PACK_A = "com.nordalia.puzzleretreat.welcomea";
    public const string WELCOME_PACK_B = "com.nordalia.puzzleretreat.welcomeb";

    public enum IAP_STATE {
		FREE_UNLOCKED = 0,
		FREE_LOCKED = 1,
		PAID_LOCKED = 2
	}

	public ResourceReference atlasReference;

	public string backgroundName;

	public string packBackingName;

    public bool completedLastLevelThisSession = false;
    private bool hasCompletedAllLevels = false;
    [HideInInspector]public bool didJustCompleteSequence = false;

	/// <summary>
	/// Chooses the Android or iPhone value each time it is read.
	/// </summary>
	public IAP_STATE iapState { get { return (DeviceUtils.IsAndroid) ? iapStateAndroid : iapStateIPhone; } }
	public IAP_STATE iapStateAndroid;
	public IAP_STATE iapStateIPhone;

	[SerializeField] public TextAsset csvSequenceFile;

	public ObjectCacheTargets[] minCacheSettings;
	public ObjectCacheTargets[] maxCacheSettings;

	[SerializeField] public SavedBoardData[] boardData;

	private bool isUnlocked = false;

	public bool areUndosLevelSpecific = false;
	public bool AreUndosLevelSpecific { get { return areUndosLevelSpecific; } }
	public bool isPackHard = false;
    public bool IsPackHard { get { return isPackHard; } }
	/// <summary>
	/// -1 means unassigned; reading packNumber before it is set trips the assert.
	/// </summary>
	private int _packNumber = -1;
	public int packNumber { 
		get { 
			D.Assert(_packNumber != -1, "Pack number is being used before its assigned");
			return _packNumber;
		}
		set {
			_packNumber = value;
		}
	}

	/// <summary>
	/// True for any of the three welcome product ids; callers tell the variants apart with
	/// IsWelcomePackA and IsWelcomePackB.
	/// </summary>
	public bool IsWelcomePack() {
		return productIdentifier.Equals(WELCOME_PACK) || productIdentifier.Equals(WELCOME_PACK_A) || productIdentifier.Equals(WELCOME_PACK_B);
	}

    public bool IsWelcomePackA() {
        return productIdentifier.Equals(WELCOME_PACK_A);
    }

    public bool IsWelcomePackB() {
        return productIdentifier.Equals(WELCOME_PACK_B);
    }

	/// <summary>
	/// Free but locked packs also count as free, and the unlock-all switch makes every pack free.
	/// </summary>
	public bool isLevelPackFree {
		get {
			if (HackUtils.IsUnlockAllPacksEnabled) return true;
			
			return (iapState == IAP_STATE.FREE_UNLOCKED || iapState == IAP_STATE.FREE_LOCKED);
		}
	}

	public bool isLevelPackUnlockedByDefault {
		get {
			if (HackUtils.IsUnlockAllPacksEnabled) return true;

			return iapState == IAP_STATE.FREE_UNLOCKED;
		}
	}

	public string productIdentifier = "com.nordalia.puzzleretreat.?????";

	public string ShortNameIdentifier {
		get { return RetrieveShortNameIdentifier(productIdentifier); }
	}

    /// <summary>
    /// Strips the shared product prefix, for example "com.nordalia.puzzleretreat.welcomea" becomes
    /// "welcomea". Ids without the prefix come back unchanged.
    /// </summary>
    public static string RetrieveShortNameIdentifier(string longProductId) {
        int identStart = longProductId.IndexOf("com.nordalia.puzzleretreat.");
        if (identStart >= 0) {
            return longProductId.Substring(identStart + "com.nordalia.puzzleretreat.".Length);
        }
        return longProductId;
    }

	/// <summary>
	/// Looks up a localised string keyed by the product id in braces; while the id still equals the
	/// default value, the GameObject name is used instead.
	/// </summary>
	public string Name {
		get {
			if (!productIdentifier.Equals("com.nordalia.puzzleretreat.?????")) {
				return Strings.LocalisedStringWithKey("{" + productIdentifier + "}");
			} else {
				return name;
			}
		}
	}

	public string GetLevelName(int levelIndex) {
		return boardData[levelIndex].name;
	}

	/// <summary>
	/// Copies only the CSV file and the board array; the array is new, but its SavedBoardData
	/// elements are the same objects as in other.
	/// </summary>
	public void CloneSequence(LevelSequence other) {
		this.csvSequenceFile = other.csvSequenceFile;
		this.boardData = new SavedBoardData[other.boardData.Length];
		other.boardData.CopyTo(this.boardData, 0);
	}

	/// <summary>
	/// Matches entries by reference with == and returns -1 when none matches.
	/// </summary>
	public int GetBoardDataIndex(SavedBoardData findBoardData) {
		for (int i = 0; i < boardData.Length; i++) {
			if (boardData[i] == findBoardData) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Equal when both use the same CSV asset and hold the same board entries in the same order;
	/// two null arrays count as equal.
	/// </summary>
	public bool Equals(LevelSequence other) {
		if (csvSequenceFile != other.csvSequenceFile) return false;
		if (boardData == null && other.boardData != null) return false;
		if (boardData == null && other.boardData == null) return true;
		if (other.boardData == null) return false;
		
		if (boardData.Length != other.boardData.Length) return false;
		
		for (int i = 0; i < boardData.Length; i++) {
			if (boardData[i] != other.boardData[i]) {
				return false;
			}
		}
		return true;
	}

	public bool HasPurchasedPack () {
		//we need to track is unlocked, because a free pack could no longer be free if it's changed on itunesconnect
		if (!isUnlocked) {
			// A pack unlocked by default needs no store check, a free but locked pack needs a
			// recorded unlock, and a paid pack also counts as bought once any of its levels has
			// been seen or completed.
			if (isLevelPackUnlockedByDefault) {
				isUnlocked = true;
			} else if (isLevelPackFree) {
				isUnlocked = StoreKit.GetInstance().HasPurchasedProduct(productIdentifier);
			} else {
				//paid pack
				isUnlocked = StoreKit.GetInstance().HasPurchasedProduct(productIdentifier) || HasPlayedAnyLevelInSequence();
			}
		}
		return isUnlocked;
	}

	public void ForceUnlockPurchasedPack () {
		if (!isUnlocked) {
			isUnlocked = true;
		}
	}

	public int LevelCount {
		get {
			return boardData.Length;
		}
	}

	/// <summary>
	/// Counts ids that UserData marks completed, giving a value from 0 to LevelCount.
	/// </summary>
	public int CompletedLevelCount {
		get {
			int completeLevelCount = 0;
			foreach (int levelId in GetAllLevelIds()) {
				if (UserData.HasCompletedLevel(levelId)) completeLevelCount++;
			}
			return completeLevelCount;
		}
	}

	public bool HasCompletedLevel(int levelIndex) {
		return UserData.HasCompletedLevel(boardData[levelIndex].data.LevelId);
	}

	public bool HasPlayedAnyLevelInSequence() {
		foreach (int levelId in GetAllLevelIds()) {
			if (UserData.HasCompletedLevel(levelId) || UserData.HasSeenLevel(levelId)) {
				return true;
			}
		}
		return false;
	}

	bool showingActivityIndicator = false;

	/// <summary>
	/// Undoes the indicator and input lock taken by the free-pack path of AttemptPurchasePack, and
	/// does nothing otherwise.
	/// </summary>
	public void CancelPurchase() {
		if (showingActivityIndicator) {
			MenuManager.EnableMenuInput();
			ActivityIndicator.Hide();
			showingActivityIndicator = false;
		}
	}

	/// <summary>
	/// Coroutine. For a free pack it locks menu input and shows an activity indicator, plus a
	/// confirm dialog unless the skip switch is on; on OK or skip it marks the product bought and
	/// refreshes the button. Paid packs go to the store purchase flow with no waiting here.
	/// </summary>
	public IEnumerator AttemptPurchasePack(MenuButtonLevelPack updateButton) {
		if (!StoreKit.GetInstance().CanPerformTransaction) yield break;

		if (isLevelPackFree) {
			MenuManager.DisableMenuInput();

			if (ActivityIndicator.IsWaitingForActivity()) {
				yield break;
			}

			showingActivityIndicator = true;
			ActivityIndicator.Show(true, 0.5f, 0.5f);
			SmartAlert alert = SmartAlert.CreateAlertDialog(
				string.Format(Strings.UnlockFreePackHeading, Name),
				string.Format(Strings.UnlockFreePackMessage, Name, boardData.Length),
				Strings.UnlockFreePackConfirm, Strings.Cancel);
			if (!HackUtils.WillSkipFreeUnlockDialog) {
		        yield return new WaitForSeconds(0.5f);
				alert.ShowAlert();
				while (!alert.HasResponse()) {
					yield return new WaitForEndOfFrame();
				}
				yield return new WaitForSeconds(0.5f);
			}
			// With the skip switch on, the dialog is never shown and the pack unlocks whatever the
			// response is.
			if (alert.GetResponseAndDie() == SmartAlert.State.OK || HackUtils.WillSkipFreeUnlockDialog) {
				isUnlocked = true;
				StoreKit.GetInstance().MarkHasPurchasedProduct(productIdentifier);
				updateButton.Resync();
            }
            ActivityIndicator.Hide();
			showingActivityIndicator = false;
			MenuManager.EnableMenuInput();
		} else {
			StoreKit.GetInstance().TriggerPurchaseProductAttempt(productIdentifier, string.Empty, string.Empty);
		}	
	}
	
	/// <summary>
	/// ignoreAvailability shows the puzzle count even when the store cannot display a price.
	/// </summary>
	public string GetPackDescription(bool ignoreAvailability) {
		if (ignoreAvailability || StoreKit.GetInstance().CanDisplayProductWithPrice(productIdentifier)) {
			return string.Format(Strings.LevelPackNumPuzzles, boardData.Length) + "\n";
		} else {
			return Strings.LevelPackUnavailable;
		}
	}

	/// <summary>
	/// Ids follow board order with one per entry, so an index into this array also indexes
	/// boardData.
	/// </summary>
	public int[] GetAllLevelIds() {
		List<int> levelIds = new List<int>();
		foreach (SavedBoardData data in boardData) {
			levelIds.Add(data.data.LevelId);
		}
		return levelIds.ToArray();
	}

	/// <summary>
	/// didJustCompleteSequence is set only by the call that first sees every level done, and it is
	/// never cleared here.
	/// </summary>
	public bool HasCompletedSequence() {
		if (!hasCompletedAllLevels && UserData.HasCompletedAllLevels(GetAllLevelIds())) {
			hasCompletedAllLevels = true;
			didJustCompleteSequence = true;
		}
		return hasCompletedAllLevels;
	}

	public bool IsLevelInSequence(int levelId) {
		foreach (SavedBoardData data in boardData) {
			if (data.data.LevelId == levelId) {
				return true;
			}
		}
		return false;
	}

	public SavedBoardData GetHighestUncompletedLevelInSequence() {
		int index = UserData.GetHighestUncompletedLevelInSequence(GetAllLevelIds());
		// Returns null when UserData reports -1.
		if (index != -1) {
			return boardData[index];
		} else {
			return null;
		}
	}
}
