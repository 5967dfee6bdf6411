/*
 * Tests the game's services in a host that talks to a local news server, with options passed as
 * environment variables through With. Server replies, the news feed, analytics, links, quitting,
 * sound, language, layout and debug tools are each checked through the rendered screen text and
 * the stored prefs. Several tests reach private state by reflection: they call
 * ServerValues.LoadResults directly, read its request flag, and reset the static first-boot fields
 * of ScreenViewMetricEvent. Later starts are simulated by giving a new host the prefs file of an
 * earlier one.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Device;
using GameServer;
using SmoothMoves;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The services (issue 7): server values and the news feed, analytics, links, quitting, sound, language, button feedback and
/// layout, and the debug tools, each through the start; then the rules under them.
/// </summary>
public class ServicesTests
{
	/// <summary>
	/// Stores the time at which the saved server values expire, in seconds since the epoch.
	/// </summary>
	const string ExpiryKey = "OMIT_ICLOUD_SRVR_VALS_EXPIRE_IN_SECS_FROM_EPOCH";

	/// <summary>Runs body with host options (NAME=VALUE environment variables) set, clearing them after.</summary>
	static void With(Action body, params string[] options)
	{
		// Each option must have the form NAME=VALUE. The finally block clears every option even
		// when body throws, so it cannot leak into other tests.
		foreach (string o in options) Environment.SetEnvironmentVariable(o.Split('=')[0], o.Split('=')[1]);
		try { body(); }
		finally { foreach (string o in options) Environment.SetEnvironmentVariable(o.Split('=')[0], null); }
	}

	/// <summary>
	/// Joins the news server's recorded requests one per line, holding a lock on the list while
	/// reading it.
	/// </summary>
	static string Requests() { lock (NewsServer.Requests) return string.Join("\n", NewsServer.Requests); }

	[Fact]
	public void ServerValuesArePostedForStoredReplayedBeforeTheirExpiryAndMissedWithoutTheServer()
	{
		string prefs;
		using (var t = new TestHost()) {
			prefs = t.PrefsFile;
			t.Run("click Play");
			// The first start posts the device model, screen size and language. The reply sets the
			// expiry about an hour ahead, and the range from 3590 to 3600 allows for the time the
			// test takes.
			Assert.Contains("server: POST /newsfeed model=android&screenHeight=902.4&screenWidth=601.6&languageCode=en", t.Screen);
			Assert.InRange(PersistantStore.GetLong(ExpiryKey) - DeviceUtils.SecondsSinceEpoch, 3590, 3600);
			Assert.Equal(0.4f, ServerValues.GetBuyAllButtonSaveUpToPercentage());
			Assert.Equal(2, ServerValues.GetBuyAllButtonMinPackSavings());
			foreach (string bundle in PromoBundles.BundleKeys) {
				Assert.True(ServerValues.IsProductOnSale(bundle));
				Assert.Equal(2, PromoPurchase.GetMinLevelPacksToPurchaseInPromo(bundle));
			}
			Assert.Equal("http://www.example.com/more-games", OpenMoreGamesLinkButton.MoreGamesLink);
			Assert.Equal("news1", ServerValues.NewsFeedId);
		}
		// A second start before the expiry does not post again: its only request is the banner
		// image, and the news comes from the stored values.
		using (var t = new TestHost(prefs)) {
			t.Run("click Play");
			Assert.Equal("GET /banner.png ", Requests());
			Assert.Contains("RenderedNewsfeedItem {id=news1", t.Screen);
		}
		// With the server stopped the menus still work, and no reply is cached.
		using (var t = new TestHost()) {
			NewsServer.Stop();
			t.Run("click Play", "click First Steps");
			Assert.Contains("screen: LevelSelect", t.Screen);
			Assert.Null(ServerValues.GetCachedJson());
		}
	}

	[Fact]
	public void NewsFeedSlidesInOverThePacksClosesForGoodAndOpensItsLink()
	{
		string prefs;
		using (var t = new TestHost()) {
			prefs = t.PrefsFile;
			t.Run("click Play");
			Assert.Contains("image News Image: http://127.0.0.1:8765/banner.png", t.Screen);
			Assert.Contains("RenderedNewsfeedItem {id=news1, screenWidth=640, screenHeight=960, languageCode=en}", t.Screen);
			// The feed has finished sliding in once it sits at local position zero.
			Assert.Equal(Vector3.zero, GameObject.Find("News Feed").transform.localPosition);
			// Closing the feed records an event and removes the image; the second start with the
			// same prefs shows that the closing was saved.
			t.Run("wait 3", "click News Close");
			Assert.Contains("ClosedNewsfeedItem {id=news1", t.Screen);
			Assert.DoesNotContain("News Image", t.Screen);
		}
		using (var t = new TestHost(prefs)) {
			t.Run("click Play", "wait 3");
			Assert.DoesNotContain("News Image", t.Screen);
		}
		using (var t = new TestHost()) {
			// On a fresh start, clicking the image opens the message's link and records an opened
			// event.
			t.Run("click Play", "click News Image");
			Assert.Contains("link opened: http://www.example.com/news", t.Screen);
			Assert.Contains("OpenedNewsfeedItem {id=news1", t.Screen);
		}
	}

	[Fact]
	public void AnalyticsRecordBootsPlayTimeScreenViewsAndPurchases()
	{
		// A start is a new process, where the first-boot state (static) is not yet decided.
		typeof(ScreenViewMetricEvent).GetField("isFirstBoot", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
		typeof(ScreenViewMetricEvent).GetField("totalEventCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 8);
		using (var t = new TestHost()) {
			// The first boot reports a count of 0 along with the Day0 milestone.
			Assert.Contains("analytics: AppBoot {Boot Count=0, DaysSinceFirstBoot=0}; Day0", t.Screen);
			// Pausing saves the play time so far, in seconds.
			t.Run("pause");
			Assert.InRange(PersistantStore.GetLong("Total_Play_Time", -1), 0, 60);
			// With purchases answered as paid, clicking the locked Summit buys it, and the event
			// carries the product, boot count, days, hours played and completion.
			AndroidDevice.AnswerPurchasesPaid = true;
			t.Run("click Play", "click Summit");
			Assert.Matches(@"Purchase #1 \{Product=storekit_\S+, Boot Count=1, DaysSinceFirstBoot=0, HoursPlayed=0\.0, Percent Complete=0\}", t.Screen);
			t.Run("click First Steps");
			Assert.Contains("analytics: Opened Pack 1", t.Screen);
		}
	}

	[Fact]
	public void LinksOpenMoreGamesFacebookThePuzzleAndTheRating()
	{
		using (var t = new TestHost()) {
			t.Run("click More Games");
			Assert.Contains("link opened: http://127.0.0.1:8765/moregames", t.Screen);
			t.Run("click Facebook");
			Assert.Contains("device: link http://www.facebook.com/ExamplePage", t.Screen);
			// Unlocks Garden and opens level 12, where answer 1 declines the tutorial; its puzzle
			// link carries an id of 8 hex digits together with the pack name and level number.
			t.Run("click Play", "click Garden", "answer 0", "click Garden", "click 12", "answer 1", "click Puzzle Link");
			Assert.Matches(@"link opened: http://puzzles\.example/puzzle\.php\?puzzleid=[0-9A-F]{8}&packname=Garden&levelnumber=12", t.Screen);
			// The same three swipes as MenuTests' Garden12 solve the level, and the rate prompt
			// follows.
			t.Run("swipe 0 0 right", "swipe 1 1 left", "swipe 1 3 left");
			Assert.Contains("dialog: Enjoying the puzzles? | Would you take a moment to rate the game? | [0] Rate it now  [1] No, thanks  [2] Remind me later", t.Screen);
			t.Run("answer 0");
			Assert.Contains("link opened: http://127.0.0.1:8765/rate", t.Screen);
		}
		// With the internet off, a link button shows a connection dialog instead of opening
		// anything.
		With(() => {
			using (var t = new TestHost()) {
				t.Run("click Facebook");
				Assert.Contains("dialog: Cannot connect | Please check your internet connection and try again. | [0] OK", t.Screen);
				Assert.DoesNotContain("link", t.Screen);
			}
		}, "GAME_INTERNET=off");
	}

	[Fact]
	public void BackKeyOnTheTitleAsksBeforeQuitting()
	{
		using (var t = new TestHost()) {
			t.Run("key escape");
			// Answer 1 cancels and keeps the game running; answer 0 on a second prompt quits the
			// host.
			Assert.Contains("dialog:  | Do you want to quit the game? | [0] OK  [1] Cancel", t.Screen);
			t.Run("answer 1");
			Assert.False(t.Host.HasQuit);
			Assert.DoesNotContain("dialog", t.Screen);
			t.Run("key escape", "answer 0");
			Assert.True(t.Host.HasQuit);
		}
	}

	[Fact]
	public void MuteSilencesEverySoundAndTheButtonsShowIt()
	{
		using (var t = new TestHost()) {
			// On the title only the title's own mute button takes touches, in play only the game's.
			Assert.Single(Object.FindObjectsOfType<MuteButton>(), m => m.collider.enabled);
			Assert.Contains("Mute shows: sound on", t.Screen);
			// Unlocks Garden and plays level 12, declining the tutorial; the first swipe's landing
			// makes a sound while sound is on.
			t.Run("click Play", "click Garden", "answer 0", "click Garden", "click 12", "answer 1", "swipe 0 0 right");
			Assert.Contains("sound LeapDispensed land", t.Screen);
			Assert.True(Object.FindObjectsOfType<MuteButton>().All(m => m.collider.enabled));
			t.Run("click Mute");
			Assert.Contains("Mute shows: sound off", t.Screen);
			// Once muted, the last two swipes finish the board and no sound line appears apart
			// from the mute button's own label.
			t.Run("swipe 1 1 left", "swipe 1 3 left");
			Assert.Contains("    1 o*t*\n", t.Screen.Replace("\r", ""));
			Assert.DoesNotContain("sound", t.Screen.Replace("Mute shows: sound off", ""));
		}
	}

	[Fact]
	public void ArabicDeviceGetsArabicStringsRightToLeftAndItsFonts()
	{
		With(() => {
			using (var t = new TestHost()) {
				// An Arabic device on a 1080x1920 screen gets the Arabic font at half pixel size.
				Assert.Contains("font: Font Arabic UHD, pixel size 0.5", t.Screen);
				t.Run("click Help");
				Assert.Contains("label Banner Title: طريقة اللعب", t.Screen);
				Assert.Contains("label Objective Title: الهدف (right-to-left)", t.Screen);
				// Right-to-left text puts the help body's pivot on the right.
				Assert.Equal(UIWidget.Pivot.Right, GameObject.Find("Objective Body").GetComponent<UILabel>().pivot);
				t.Run("click Back", "click Play");
				// The news request sends the device language.
				Assert.Contains("languageCode=ar", Requests());
			}
		}, "GAME_LANGUAGE=Arabic", "GAME_SCREEN=1080x1920");
	}

	[Fact]
	public void ButtonsHighlightWhileHeldAndTheMenusLayOutForTheScreen()
	{
		using (var t = new TestHost()) {
			Assert.Contains("animation Logo Fade In", Engine.Played);
			GameObject play = GameObject.Find("Play");
			UISprite overlay = play.transform.Find("Overlay").GetComponent<UISprite>();
			UICamera.Press(play, true);
			Engine.RunFrame();
			// Holding Play raises its overlay to alpha 0.3 within one frame; releasing it fades
			// back to 0 within five frames, and a sound plays for each of the press and the
			// release.
			Assert.Equal(0.3f, overlay.alpha, 3);
			UICamera.Press(play, false);
			Engine.RunFrames(5);
			Assert.Equal(0f, overlay.alpha);
			Assert.Contains("sound button press; sound button release", t.Run("show"));

			// A touch anywhere on the title makes the title art play its bounce animation.
			Input.SetMouse(new Vector3(10, 10, 0), true);
			Engine.RunFrame();
			Assert.True(GameObject.Find("Title Art").GetComponent<BoneAnimation>().IsPlaying("bounce"));
			Input.SetMouse(new Vector3(10, 10, 0), false);
			Assert.NotNull(GameObject.Find("Title Frame"));
			Assert.NotNull(GameObject.Find("More Games"));

			t.Run("click Help");
			// Help's layout on the default screen stacks the title, body and picture at fixed
			// heights.
			Assert.Equal(194f, GameObject.Find("Objective Title").transform.localPosition.y);
			Assert.Equal(138f, GameObject.Find("Objective Body").transform.localPosition.y);
			Assert.Equal(82f, GameObject.Find("Picture").transform.localPosition.y);
		}
		// A 720x1280 screen drops the title frame and side bars and places Back at a fixed
		// position.
		With(() => {
			using (var t = new TestHost()) {
				Assert.Null(GameObject.Find("Title Frame"));
				Assert.Null(GameObject.Find("Side Bars"));
				t.Run("click Help");
				Assert.Equal(new Vector3(-290, 580, 0), GameObject.Find("Back").transform.position);
			}
		}, "GAME_SCREEN=720x1280");
	}

	[Fact]
	public void DebugToolsShowTheLogAndObjectCountsAndSolveBoardsOnLoad()
	{
		With(() => {
			using (var t = new TestHost()) {
				// The debug overlay lists object counts, then shows the latest metric logged, and
				// the debug resolution reports the default 640x960 screen.
				Assert.Matches(@"debug overlay: .*UnityEngine\.GameObject: \d+", t.Screen);
				t.Run("click Play");
				Assert.Contains("GameMetrics: RenderedNewsfeedItem", t.Screen.Split('\n').First(l => l.Contains("debug overlay")));
				Assert.Equal(new Vector2(640, 960), Object.FindObjectOfType<DebugResolution>().screenSize);
			}
		}, "GAME_DEBUG_TOOLS=1");
		// Without the option the overlay never appears.
		using (var t = new TestHost())
			Assert.DoesNotContain("debug overlay", t.Run("click Play"));
		// With boards solved as they load, the start ends on the packs screen.
		With(() => {
			using (var t = new TestHost())
				Assert.Contains("screen: LevelPacks", t.Screen);
		}, "GAME_SOLVE_ON_LOAD=1");
	}

	// The rules under the jobs.

	[Fact]
	public void ReplyWithoutAValidExpiryIsIgnoredAndMissingOrBadValuesTakeTheirDefaults()
	{
		using (var t = new TestHost()) {
			NewsServer.Stop();
			t.Run("click Play");
			ServerValues values = Object.FindObjectOfType<ServerValues>();
			// Feeds a reply straight into ServerValues' private LoadResults, as the server's
			// answer would, without any network.
			Action<string> reply = json => typeof(ServerValues).GetMethod("LoadResults", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(values, new object[] { json });

			// A reply without an expiry, or with an expiry that is not a number, is ignored:
			// nothing is cached, no expiry is stored, and the defaults stay.
			reply("{\"buyall\": {\"savePerc\": 0.5}}");
			reply("{\"expiryTime\": \"soon\", \"buyall\": {\"savePerc\": 0.5}}");
			Assert.Null(ServerValues.GetCachedJson());
			Assert.Equal(-1, PersistantStore.GetLong(ExpiryKey, -1));
			Assert.Equal(ServerValues.BUY_ALL_DEFAULT_SAVE_UP_TO_PERCENTAGE_VALUE, ServerValues.GetBuyAllButtonSaveUpToPercentage());

			// A numeric expiry of 60 is stored about a minute ahead and the reply is cached. Its
			// non-numeric minPackSave falls back to the default, and each absent field takes its
			// default: the config's more-games link, no sales and no news id.
			reply("{\"expiryTime\": 60, \"buyall\": {\"minPackSave\": \"many\"}}");
			Assert.InRange(PersistantStore.GetLong(ExpiryKey) - DeviceUtils.SecondsSinceEpoch, 50, 60);
			Assert.NotNull(ServerValues.GetCachedJson());
			Assert.Equal(ServerValues.BUY_ALL_DEFAULT_MIN_PACK_SAVINGS_VALUE, ServerValues.GetBuyAllButtonMinPackSavings());
			Assert.Equal(ServerValues.BUY_ALL_DEFAULT_SAVE_UP_TO_PERCENTAGE_VALUE, ServerValues.GetBuyAllButtonSaveUpToPercentage());
			Assert.Equal(GameConfiguration.GetMoreGamesLink(), OpenMoreGamesLinkButton.MoreGamesLink);
			Assert.DoesNotContain(PromoBundles.BundleKeys, b => ServerValues.IsProductOnSale(b));
			Assert.Null(ServerValues.NewsFeedId);
		}
	}

	[Fact]
	public void ExpiredServerValuesAreAskedForAgain()
	{
		string prefs;
		using (var t = new TestHost()) {
			prefs = t.PrefsFile;
			t.Run("click Play");
			// An expiry one second in the past is synced to the prefs file, so the next start
			// finds the values expired and posts again.
			PersistantStore.SaveLong(ExpiryKey, DeviceUtils.SecondsSinceEpoch - 1);
			PersistantStore.Sync();
		}
		using (var t = new TestHost(prefs)) {
			t.Run("click Play");
			Assert.StartsWith("POST /newsfeed ", Requests());
		}
	}

	[Fact]
	public void MuteIsKeptAcrossStarts()
	{
		string prefs;
		using (var t = new TestHost()) {
			prefs = t.PrefsFile;
			t.Run("click Mute");
		}
		using (var t = new TestHost(prefs)) {
			// Mute was saved, so the next start shows it and its button clicks play no sound.
			Assert.Contains("Mute shows: sound off", t.Screen);
			Assert.DoesNotContain("sound button", t.Run("click Play"));
			// Unmuting is saved in the same way and is checked by the third start.
			t.Run("click Back", "click Mute");
		}
		using (var t = new TestHost(prefs)) {
			Assert.Contains("Mute shows: sound on", t.Screen);
			Assert.Contains("sound button click", t.Run("click Play"));
		}
	}

	[Fact]
	public void DeviceLanguageWithoutStringsFallsBackToEnglishWhichHasEveryString()
	{
		With(() => {
			using (var t = new TestHost()) {
				// French has no strings here, so the game falls back to English with its HD font.
				Assert.Equal(SystemLanguage.English, Localisation.GetLanguage());
				Assert.Contains("font: Font HD, pixel size 1.067", t.Screen);
				Assert.Contains("label Title: START", t.Screen);
				// Every public static property of Strings is converted to a string and must not be
				// empty; the property's name tells which one failed.
				foreach (PropertyInfo p in typeof(Strings).GetProperties(BindingFlags.Public | BindingFlags.Static)) {
					string text = (LocalisedString)p.GetValue(null);
					Assert.False(text.Length == 0, p.Name);
				}
			}
		}, "GAME_LANGUAGE=French");
	}

	[Fact]
	public void ANewsImageArrivingOnTheIdlePacksScreenShowsThereAndWaitsOutAPurchase()
	{
		With(() => {
			// With the server off, the news image is delivered by hand while a purchase is
			// pending.
			using (var t = new TestHost()) {
				t.Run("click Play");
				Assert.True(UICamera.Click(GameObject.Find("02 pack3"))); // Google Play's purchase screen answers a second later
				Object.FindObjectOfType<NewsFeedDisplay>().DisplayTexture(new Texture2D(2, 2), new Vector2(256, 128)); // as ServerValues does when the image comes
				// The image stays hidden while the purchase screen is up and shows once it has
				// closed.
				Assert.DoesNotContain("image News Image", t.Run("wait 0.9"));
				Assert.Contains("image News Image", t.Run("wait 2"));
			}
		}, "GAME_SERVER=off");
	}

	/// <summary>The day milestones follow each other: a launch a day after the first boot sends Day1 alone, four days after, Day7.</summary>
	[Fact]
	public void DayMilestonesAreSentInTheirOwnWindows()
	{
		string prefs;
		using (var t = new TestHost()) prefs = t.PrefsFile;
		// A first boot 25 hours ago sends Day1 alone, and one 96 hours ago sends Day7 with 4 days
		// since the first boot; each value is saved before the start that reads it.
		PersistantStore.SaveLong("Time_First_Boot", DeviceUtils.SecondsSinceEpoch - 25 * 3600);
		using (var t = new TestHost(prefs)) {
			Assert.Contains("Day1", t.Screen);
			Assert.DoesNotContain("Day7", t.Screen);
		}
		PersistantStore.SaveLong("Time_First_Boot", DeviceUtils.SecondsSinceEpoch - 96 * 3600);
		using (var t = new TestHost(prefs)) Assert.Contains("Day7 {DaysSinceFirstBoot=4}", t.Screen);
	}

	/// <summary>The news server's usual reply, and its one message.</summary>
	static readonly string Feed = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServer", "www", "newsfeed.json"));
	/// <summary>
	/// The one message exactly as it appears in the feed file, so that a Replace on it changes the
	/// feed.
	/// </summary>
	const string Message = "{ \"id\": \"news1\", \"url\": \"http://{{host}}/banner.png\", \"href\": \"http://www.example.com/news\", \"width\": 256, \"height\": 128 }";

	/// <summary>Starts with the news server answering json, clicks Play and runs body.</summary>
	static void WithFeed(string json, Action<TestHost> body)
	{
		// The reply is restored in the finally block even when body fails, so later tests get the
		// usual reply.
		NewsServer.Feed = json;
		try { using (var t = new TestHost()) { t.Run("click Play"); body(t); } }
		finally { NewsServer.Feed = null; }
	}

	[Fact]
	public void SalesWithoutAMinimumOrWithANonStringEntryStillGoOnSaleAndTheNewsShows()
	{
		// Two feeds: one without a minimum number of packs, and one whose bundle list also holds
		// the number 7. The news shows either way and every bundle stays on sale.
		foreach (string feed in new[] { Feed.Replace("\"minPacksToPurchase\": 2,", ""), Feed.Replace("\"{{salesBundles}}\"", "7, \"{{salesBundles}}\"") })
			WithFeed(feed, t => {
				Assert.Contains("image News Image: http://127.0.0.1:8765/banner.png", t.Screen);
				Assert.All(PromoBundles.BundleKeys, b => Assert.True(ServerValues.IsProductOnSale(b)));
			});
	}

	[Fact]
	public void ANewsMessageLackingAFieldOrNotAnObjectIsSkippedAndTheRequestEnds()
	{
		// Checks that Message is really in the feed, or else the replacements below would change
		// nothing.
		Assert.Contains(Message, Feed);
		string[] fields = { "\"url\": \"http://{{host}}/banner.png\", ", "\"href\": \"http://www.example.com/news\", ", "\"width\": 256, ", ", \"height\": 128" };
		// Five variants: one of each of the four fields removed, and the message replaced by a
		// bare string. In each case no image shows and the private request flag is back to false,
		// which means the request has ended.
		foreach (string message in fields.Select(f => Message.Replace(f, "")).Append("\"news1\""))
			WithFeed(Feed.Replace(Message, message), t => {
				Assert.DoesNotContain("News Image", t.Run("wait 1"));
				FieldInfo requesting = typeof(ServerValues).GetField("isRequestingServerValues", BindingFlags.NonPublic | BindingFlags.Instance);
				Assert.False((bool)requesting.GetValue(Object.FindObjectOfType<ServerValues>()), message);
			});
	}

	/// <summary>The cache's loading ends once its pools are full, also when a board took objects meanwhile and grew part of them.</summary>
	[Fact]
	public void CacheLoadingEndsWhenItsPoolsAreFilledMeanwhile()
	{
		using (var t = new TestHost()) {
			t.Run("click Play", "click Garden", "answer 0", "click Garden"); // Garden raises its pools' targets
			ObjectCache cache = ObjectCache.Instance;
			cache.BeginLoadingSequence(); // counts 3 short in Garden's minimum (2 cells, 1 leap dispenser); slices from the next frame
			// Takes objects from every pool except the cell display until it reaches its target,
			// filling the pools while the loading sequence is still running.
			foreach (ObjectCache.PooledItem pool in cache.cachedCellObjects.Where(p => p.template.type != CellObjectType.CellDisplay))
				while (pool.PoolSize < pool.Target) ObjectCache.Get(pool.template.type);
			t.Run("wait 1");
			// After a second the sequence has seen its pools full, so it has stopped and reports
			// 100 percent complete.
			Assert.False(cache.IsLoading());
			Assert.Equal(1f, cache.GetPercentComplete());
		}
	}
}
