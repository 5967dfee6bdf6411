/*
 * Drives the store through TestHost commands and reads the results from the returned screen text,
 * from AndroidDevice's flags and dialogs, and from StoreKit's purchase state. Pack and Bought turn
 * a pack's position in the menu's level sequences into its run-time product id and its bought
 * state, so indices here are list positions rather than the numbers in button names or product
 * ids. Where a test reboots with the same PlayerPrefs file, it checks what the store cached on the
 * first boot. GAME_INTERNET and AndroidDevice.Catalogue outlive a host, so every test that changes
 * them puts them back in a finally block.
 */
using System;
using System.Linq;
using Device;
using UnityEngine;
using Xunit;

/// <summary>
/// The store (issue 6) through the game's StoreKit, GooglePlayStore and AndroidBilling as the start joins them, on the
/// billing stand-in: prices, free unlocks, paid packs, restore, bundles, the refund prompt, no internet; then the rules
/// under them: a bundle's packs count as bought, the refund flag, the restored count, no transaction during another.
/// </summary>
public class StoreTests
{
	/// <summary>
	/// The text of the dialog shown when the store cannot be reached; the offline test expects it
	/// for purchases and for restore alike.
	/// </summary>
	const string CannotConnect = "dialog: Store unavailable | Cannot connect to the store. Please try again later.";

	/// <summary>The product id pack i has at run time.</summary>
	static string Pack(int i) { return ObjectCache.Instance.menuLevelSequences.levelSequences[i].productIdentifier; }

	/// <summary>
	/// Asks StoreKit rather than reading PlayerPrefs, so a pack unlocked only through a bundle also
	/// counts as bought.
	/// </summary>
	static bool Bought(int i) { return StoreKit.GetInstance().HasPurchasedProduct(Pack(i)); }

	/// <summary>The device's network, as GAME_INTERNET sets it for the host.</summary>
	static void Internet(bool on) { Environment.SetEnvironmentVariable("GAME_INTERNET", on ? null : "off"); }

	[Fact]
	public void PricesComeFromTheProductListAndTheCacheWhenTheListIsMissing()
	{
		// The first host's prefs file is kept so the second boot reads the prices it cached.
		string prefs;
		using (var t = new TestHost()) {
			prefs = t.PrefsFile;
			t.Run("click Play");
			Assert.Contains("label Price: Free", t.Screen);
			// Counts matching lines, so exactly three packs must show this price.
			Assert.Equal(3, t.Screen.Split('\n').Count(l => l.Contains("label Price: $1.99")));
			Assert.Contains("label Bundle Price: $3.99", t.Screen); // the bundle's StoreKitPurchase
		}
		// Offline before the second boot, so it gets no product list and must price from the
		// cached prefs.
		Internet(false);
		try {
			using (var t = new TestHost(prefs)) {
				t.Run("click Play");
				Assert.Equal(3, t.Screen.Split('\n').Count(l => l.Contains("label Price: $1.99")));
				Assert.Contains("label Bundle Price: $3.99", t.Screen);
				// With the cache there is no "Unavailable" description; compare the fresh offline
				// boot, which shows three.
				Assert.DoesNotContain("Unavailable", t.Screen);
			}
		} finally { Internet(true); }
	}

	[Fact]
	public void AFreePackUnlocksOnlyWhenItsDialogIsAnsweredOK()
	{
		using (var t = new TestHost()) {
			t.Run("click Play", "click Garden");
			Assert.Contains("dialog: Unlock Garden | Garden is free. Unlock its 12 puzzles? | [0] Unlock  [1] Cancel", t.Screen);
			Assert.True(AndroidDevice.IndicatorShown);
			Assert.StartsWith("?", t.Run("click Summit")); // touches are refused while it asks
			t.Run("answer 1");
			// Cancelling leaves the pack locked and its button still priced Free.
			Assert.False(Bought(1));
			Assert.Contains("label Price: Free", t.Screen);

			t.Run("click Garden", "answer 0");
			Assert.True(Bought(1));
			Assert.DoesNotContain("label Price: Free", t.Screen); // the button resynced
			Assert.False(AndroidDevice.IndicatorShown);
		}
	}

	[Fact]
	public void APaidPackGoesToTheStoreWhichAnswersUnpaidUnlessATestSaysPaid()
	{
		using (var t = new TestHost()) {
			t.Run("click Play");
			// Clicked through UICamera and then advanced one frame, so the state while the
			// purchase is in flight can be checked before the store answers.
			Assert.True(UICamera.Click(GameObject.Find("02 pack3")));
			Engine.RunFrame();
			Assert.True(AndroidDevice.IndicatorShown);
			Assert.False(MenuManager.AnyTouchesEnabled);
			Assert.False(StoreKit.GetInstance().CanPerformTransaction);
			// During a transaction a second purchase is refused and no other button takes a click.
			Assert.False(StoreKit.GetInstance().AttemptPurchaseProduct(Pack(3)));
			Assert.False(UICamera.Click(GameObject.Find("03 pack5")));

			// Sixty frames let the store answer, and by default it answers unpaid.
			Engine.RunFrames(60);
			Assert.False(AndroidDevice.IndicatorShown);
			Assert.True(StoreKit.GetInstance().CanPerformTransaction);
			Assert.False(Bought(2));
			Assert.Null(AndroidDevice.OpenDialog); // the code shows nothing for a cancelled purchase

			AndroidDevice.AnswerPurchasesPaid = true;
			t.Run("click Summit");
			Assert.True(Bought(2));
			// Bought(2) is the button "02 pack3" with product id storekit_pack3, which shows that
			// positions and names differ.
			Assert.Contains("Purchase #1 {Product=storekit_pack3", t.Screen);
			// Once a pack is bought its price label is emptied.
			Assert.Equal("", GameObject.Find("02 pack3").GetComponent<MenuButtonLevelPack>().price.text);
		}
	}

	[Fact]
	public void RestoreFindsNothingThenAPurchaseTheStoreReports()
	{
		using (var t = new TestHost()) {
			t.Run("click Play", "click Restore Purchases");
			Assert.Contains("dialog: Nothing to restore | No earlier purchases were found.", t.Screen);
			AndroidDevice.owned.Add(Pack(2)); // bought on another device
			// The first dialog must be answered before Restore Purchases can be clicked again.
			t.Run("answer 0", "click Restore Purchases");
			Assert.Contains("dialog: Purchases restored | 1 purchase was restored.", t.Screen);
			Assert.True(Bought(2));
			Assert.DoesNotContain("Purchase #", t.Screen); // no purchase event for a restored one
			t.Run("answer 0", "click Summit");
			// A restored pack opens its levels rather than starting a purchase.
			Assert.Contains("screen: LevelSelect", t.Screen);
		}
	}

	[Fact]
	public void ABundleShowsWithItsPricesAndCountdownAndGoesWhenTheStoreStopsListingIt()
	{
		string prefs;
		using (var t = new TestHost()) {
			prefs = t.PrefsFile;
			t.Run("click Play");
			Assert.Contains("label Bundle Title: 3 pack special", t.Screen);
			Assert.Contains("label Original Price: $5.99", t.Screen);
			Assert.NotNull(GameObject.Find("Original Price Strike"));
			Assert.Contains("label Time Left: 23:59:", t.Screen);
			Assert.Contains("BundleAppeared {id=valuebundle2}", t.Screen);
			Assert.Contains("sound bundle appears", t.Screen);
			t.Run("click 3 pack special");
			// An unpaid bundle purchase shows and then hides the indicator, and the bundle stays
			// on screen.
			Assert.Contains("device: indicator show 480; indicator hide", t.Screen);
			Assert.Contains("label Bundle Title", t.Screen);
		}
		// The bundle's listing is taken out of the shared catalogue for the later boots and put
		// back in finally.
		var listing = AndroidDevice.Catalogue.Single(p => p["productId"] == "bundle1");
		AndroidDevice.Catalogue.Remove(listing);
		try {
			using (var t = new TestHost(prefs)) {
				t.Run("click Play"); // shown again until its hide time, at the price seen before
				Assert.Contains("label Bundle Price: $3.99", t.Screen);
				// No BundleAppeared event on this boot: the bundle is shown from saved data, not
				// as a new appearance.
				Assert.DoesNotContain("BundleAppeared", t.Screen);
				t.Run("click 3 pack special");
				Assert.Contains("dialog: Not available | This item is not available in the store right now. | [0] OK", t.Screen);
				t.Run("answer 0");
				// Once the "Not available" dialog is answered, the bundle leaves the screen and
				// the packs stay.
				Assert.DoesNotContain("label Bundle", t.Screen);
				Assert.Contains("label Name: Summit", t.Screen);
			}
			// A third boot on the same prefs shows no bundle, so its removal was saved.
			using (var t = new TestHost(prefs))
				Assert.DoesNotContain("label Bundle", t.Run("click Play"));
		} finally { AndroidDevice.Catalogue.Add(listing); }
	}

	[Fact]
	public void ARefundedPackAsksBeforeBuyingAgainAndANewPurchaseClearsTheRefund()
	{
		using (var t = new TestHost()) {
			AndroidDevice.refunded.Add(Pack(2));
			t.Run("click Play", "click Restore Purchases", "answer 0"); // the product list reports the refund
			Assert.True(StoreKit.HasCancelledOrRefundedPurchase(Pack(2)));
			t.Run("click Summit");
			Assert.Contains("dialog: Purchase cancelled | The purchase was cancelled. | [0] OK  [1] Cancel", t.Screen);
			t.Run("answer 1");
			// Cancelling the refund prompt starts no transaction, so the indicator never shows.
			Assert.DoesNotContain("indicator", t.Screen);

			AndroidDevice.AnswerPurchasesPaid = true;
			// OK on the refund prompt goes on to a purchase, and a paid one clears the refund
			// flag.
			t.Run("click Summit", "answer 0");
			Assert.True(Bought(2));
			Assert.False(StoreKit.HasCancelledOrRefundedPurchase(Pack(2)));
		}
	}

	[Fact]
	public void WithoutInternetOrAProductListTheStoreCannotConnect()
	{
		Internet(false);
		try {
			using (var t = new TestHost()) {
				t.Run("click Play");
				// A fresh prefs file has no cached list, so each of the three paid packs reads
				// Unavailable.
				Assert.Equal(3, t.Screen.Split('\n').Count(l => l.Contains("label Description: Unavailable")));
				Assert.DoesNotContain("label Bundle", t.Screen);
				Assert.Contains(CannotConnect, t.Run("click Summit"));
				Assert.Contains(CannotConnect, t.Run("answer 0", "click Restore Purchases"));

				Internet(true); // back online, but no product list yet
				Assert.Contains(CannotConnect, t.Run("answer 0", "click Summit"));
				t.Run("answer 0", "wait 70"); // the store polls for the list
				Assert.Contains("label Price: $1.99", t.Screen);
			}
		} finally { Internet(true); }
	}

	[Fact]
	public void ABoughtBundleOpensItsPacks()
	{
		using (var t = new TestHost()) {
			AndroidDevice.AnswerPurchasesPaid = true;
			t.Run("click Play", "click 3 pack special");
			// The bundle unlocks the packs at positions 2, 3 and 4.
			Assert.True(Bought(2) && Bought(3) && Bought(4));
			Assert.False(PersistantStore.GetBool("storekit_pack3")); // through the bundle only
			Assert.Contains("PurchasedBundle {id=valuebundle2}", t.Screen);
			Assert.DoesNotContain("label Bundle", t.Screen);
		}
	}

	[Fact]
	public void RestoreCountsOnlyPurchasesNewToTheGame()
	{
		using (var t = new TestHost()) {
			AndroidDevice.owned.UnionWith(new[] { Pack(2), Pack(3) });
			t.Run("click Play", "click Restore Purchases");
			// Both owned packs are new to the game, so both are counted.
			Assert.Contains("dialog: Purchases restored | 2 purchases were restored.", t.Screen);
			t.Run("answer 0", "click Restore Purchases");
			// A second restore finds the same two already known and reports nothing.
			Assert.Contains("dialog: Nothing to restore", t.Screen);
		}
	}

	[Fact]
	public void AStoreUpdateBeforeThePacksScreenStartsLeavesItsBundlesToStart()
	{
		using (var t = new TestHost()) {
			UICamera.Click(GameObject.Find("Play"));
			// Waits at most 600 frames for the packs screen's bundle system to exist, then sends
			// the store update before that system has started.
			Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<BundleDisplaySystem>() != null, 600);
			StoreKit.GetInstance().Updated();
			Assert.Contains("label Bundle Title: 3 pack special", t.Run("wait 2"));
		}
	}

	[Fact]
	public void TheBundleCountdownRunsWithThePlayersTime()
	{
		using (var t = new TestHost()) {
			Assert.Contains("label Time Left: 23:59:", t.Run("click Play"));
			// Waiting 60 moves the shown minute from 59 to 58.
			Assert.Contains("label Time Left: 23:58:", t.Run("wait 60"));
		}
	}
}
