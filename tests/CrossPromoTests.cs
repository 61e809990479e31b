/*
 * Exercises the cross-promotion bar end to end against Server. The router metadata and each ad's
 * GIF are fetched, and every frame is written as a PNG, with a comma-separated delay file, into a
 * numbered slot folder under the data path. The frames land in SpriteFrames, and the main menu
 * builds one clickable item per ad. Launch mirrors the splash wait: it creates GameCore and holds
 * until either the completion pref or the failure flag is set, then loads the menu. Relaunch
 * restarts the engine on the same data folder, so a second Launch exercises the cache. The failure
 * cases check that the bar is hidden and, where asserted, that the menu's offset is zeroed.
 */
using System.IO;
using StubServer;
using UnityEngine;
using Xunit;

/// <summary>The cross-promotion bar, downloaded, decoded, cached and shown in the menu.</summary>
public class CrossPromoTests : GameTest
{
	/// <summary>
	/// Set by Launch or by a test's own FindObjectOfType after the menu loads; Shown reads the
	/// items through it.
	/// </summary>
	CrossPromoManager manager;

	/// <summary>
	/// Slot i is the folder of the i-th shown ad, so with an ad disabled the later ads move down
	/// one slot.
	/// </summary>
	string Slot(int i)
	{
		return Path.Combine(EngineHost.PersistentDataPath, "CrossPromo", i.ToString());
	}

	int Pngs(int i)
	{
		return Directory.GetFiles(Slot(i), "CrossPromo_*.png").Length;
	}

	/// <summary>The pixels of the frame that an item shows.</summary>
	Color32[] Shown(int item)
	{
		return manager.pane.content.GetChild(item).GetComponent<AnimatedImage>().image.sprite.texture.GetPixels32();
	}

	/// <summary>GameCore, then the menu once the download has finished or failed, as the splash
	/// waits (LogoDorbetor), without the splash's own time.</summary>
	void Launch()
	{
		Zenject.StubContainer.Clear();
		GameLayout.CreateGameCore();
		// The RunUntil result is ignored: after 10 s the menu loads anyway, and each test asserts
		// the state it needs.
		RunUntil(() => PlayerPrefs.GetInt("CompletedCreateGif") == 1 || GameConfigs.isNotCompletedCrossPromo, 10f);
		EngineHost.LoadScene("MainMenu");
		manager = Object.FindObjectOfType<CrossPromoManager>();
		// One 1/30 s frame lets the menu scene run once before the test inspects the bar.
		EngineHost.Frame(1f / 30f);
	}

	/// <summary>A new launch on the same data folder.</summary>
	void Relaunch(bool offline)
	{
		PlayerPrefs.Save();
		string data = EngineHost.PersistentDataPath;
		// The engine resets while a different data path is set, then the real one is put back, so
		// the relaunch reads the same cache folder.
		EngineHost.PersistentDataPath = data + "-gone";
		EngineHost.Reset();
		EngineHost.PersistentDataPath = data;
		EngineHost.Offline = offline;
		// These flags are static and outlive the reset; if they stayed true, the waits on
		// isLoadedCrossPromo would pass before the second launch had done anything.
		GameConfigs.isLoadedLogo = GameConfigs.isLoadedCrossPromo = GameConfigs.isNotCompletedCrossPromo = false;
		Launch();
	}

	[Fact]
	public void FirstDownloadSavesEachFrameAndDelayAndAClickOpensTheStore()
	{
		Start("MainMenu");
		manager = Object.FindObjectOfType<CrossPromoManager>();
		MainMenuAnimator intro = Object.FindObjectOfType<MainMenuAnimator>();
		// Cancelling the scheduled call keeps the slots empty until the test calls EnableSlideShow
		// itself.
		intro.CancelInvoke("EnableSlideShow");
		// One empty slot per ad, filled only after the logo animation.
		Assert.True(RunUntil(() => manager.pane.content.childCount == 3, 10f));
		EngineHost.Run(1f, 0.25f);
		// A second of frames later the first slot still has no sprite, so the fill waits for the
		// slideshow.
		Assert.Null(manager.pane.content.GetChild(0).GetComponent<AnimatedImage>().image.sprite);
		intro.EnableSlideShow();
		Assert.True(RunUntil(() => GameConfigs.isLoadedCrossPromo, 10f));
		Assert.True(File.Exists(Path.Combine(EngineHost.PersistentDataPath, "CrossPromo", "RouterMeta.json")));
		Assert.Equal("1", PlayerPrefs.GetString("version_cross_promo"));
		Assert.Equal(1, PlayerPrefs.GetInt("CompletedCreateGif"));
		// Each delay file holds one value per frame, and the PNG counts awaited below match: 3, 2
		// and 4 frames for the three slots.
		Assert.Equal("0.1,0.2,0.3", File.ReadAllText(Path.Combine(Slot(0), "CrossPromo_delay.txt")));
		Assert.Equal("0.5,0.25", File.ReadAllText(Path.Combine(Slot(1), "CrossPromo_delay.txt")));
		Assert.Equal("0.05,0.1,0.15,0.2", File.ReadAllText(Path.Combine(Slot(2), "CrossPromo_delay.txt")));
		Assert.True(RunUntil(() => Pngs(0) == 3 && Pngs(1) == 2 && Pngs(2) == 4, 2f));

		Assert.True(manager.pane.gameObject.activeSelf);
		Assert.Equal(3, manager.pane.content.childCount);
		Assert.Equal(new[] { 3, 2, 4 }, new[] { SpriteFrames.ins().getGifFrame(0).Count, SpriteFrames.ins().getGifFrame(1).Count, SpriteFrames.ins().getGifFrame(2).Count });
		Assert.Contains(new Color32(220, 40, 40, 255), Shown(0));
		Assert.Contains(AppsFlyer.SentEvents, e => e.Key == "ad_view");

		UnityEngine.EventSystems.ExecuteEvents.Execute(manager.pane.content.GetChild(2).gameObject,
			new UnityEngine.EventSystems.PointerEventData(null), UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
		// Item index 2 is the blue ad, so the click opens its store page and sends promo_blue as
		// the ad_id of the click event.
		Assert.Contains("https://play.google.com/store/apps/details?id=com.dorbetor.bluedrift", EngineHost.OpenedUrls);
		Assert.Contains(AppsFlyer.SentEvents, e => e.Key == "ad_cpp_click" && e.Value["ad_id"] == "promo_blue");
	}

	[Fact]
	public void SameVersionIsReadBackFromTheCacheWithoutGifDownloads()
	{
		// on a device whose numbers take a decimal comma
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			// The culture is put back in finally, so a failed assertion does not leave de-DE in
			// place for later tests.
			ReadBackFromTheCache();
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	void ReadBackFromTheCache()
	{
		Launch();
		Assert.True(RunUntil(() => GameConfigs.isLoadedCrossPromo, 10f));
		// These request counts after the first launch are the baseline: the relaunch must ask for
		// the router once more but fetch no GIF, since the version is unchanged.
		int gifs = Server.RequestsTo(".gif").Count;
		int routers = Server.RequestsTo("RouterMeta.json").Count;
		// Waiting for slot 2's four PNGs makes the cache complete before the relaunch.
		RunUntil(() => Pngs(2) == 4, 2f);

		Relaunch(false);
		Assert.True(RunUntil(() => GameConfigs.isLoadedCrossPromo, 10f));
		Assert.Equal(routers + 1, Server.RequestsTo("RouterMeta.json").Count);
		Assert.Equal(gifs, Server.RequestsTo(".gif").Count);
		Assert.Equal(4, SpriteFrames.ins().getGifFrame(2).Count);
		// A delay of 0.05 read back under de-DE shows that the dot in the cached text is taken as
		// the decimal point.
		Assert.Equal(0.05f, SpriteFrames.ins().getGifFrame(2)[0].Delay);
		Assert.Contains(new Color32(40, 80, 220, 255), Shown(2));
	}

	[Fact]
	public void OfflineWithACompleteCacheBuildsTheBarFromIt()
	{
		Launch();
		Assert.True(RunUntil(() => GameConfigs.isLoadedCrossPromo, 10f));
		RunUntil(() => Pngs(2) == 4, 2f);
		// Total requests before the offline relaunch; the count staying equal shows the bar was
		// built from disk alone.
		int requests = Server.Requests.Count;

		Relaunch(true);
		Assert.True(RunUntil(() => GameConfigs.isLoadedCrossPromo, 10f));
		Assert.True(manager.pane.gameObject.activeSelf);
		Assert.Equal(3, manager.pane.content.childCount);
		Assert.Contains(new Color32(40, 200, 60, 255), Shown(1));
		Assert.Equal(requests, Server.Requests.Count);
	}

	[Fact]
	public void OfflineWithoutACacheHidesTheBarAndWaitsForTheNetwork()
	{
		EngineHost.Offline = true;
		Start("MainMenu");
		manager = Object.FindObjectOfType<CrossPromoManager>();
		EngineHost.Run(1f, 0.25f);
		Assert.False(manager.pane.gameObject.activeSelf);
		// A zero offsetMax is the menu stretched over the space the bar would take.
		Assert.Equal(Vector2.zero, manager.mainMenuDorbetor.offsetMax);
		Assert.Empty(Server.RequestsTo("RouterMeta.json"));

		EngineHost.Offline = false;
		// Once back online, the router is asked exactly once within 10 s.
		Assert.True(RunUntil(() => PlayerPrefs.GetInt("CompletedCreateGif") == 1, 10f));
		Assert.Single(Server.RequestsTo("RouterMeta.json"));
	}

	[Fact]
	public void DisabledAdLeavesEachShownAdItsOwnFrames()
	{
		// promo_green is the second ad (Shown(1) is green in the offline test), so disabling it
		// moves the blue ad into slot 1 with its own four frames and delays, and no third slot
		// folder is made.
		Server.FindPromoAd("promo_green").Enabled = false;
		Launch();
		Assert.True(RunUntil(() => GameConfigs.isLoadedCrossPromo, 10f));
		Assert.Equal(2, manager.pane.content.childCount);
		Assert.Contains(new Color32(220, 40, 40, 255), Shown(0));
		Assert.Contains(new Color32(40, 80, 220, 255), Shown(1));
		Assert.Equal(4, SpriteFrames.ins().getGifFrame(1).Count);
		Assert.Equal("0.05,0.1,0.15,0.2", File.ReadAllText(Path.Combine(Slot(1), "CrossPromo_delay.txt")));
		Assert.False(Directory.Exists(Slot(2)));
	}

	[Fact]
	public void FailingRouterHidesTheBarAndExpandsTheMenu()
	{
		Server.FailRouter = 500;
		Launch();
		// Launch waited on this flag, so it is already set when Launch returns.
		Assert.True(GameConfigs.isNotCompletedCrossPromo);
		Assert.False(manager.pane.gameObject.activeSelf);
		Assert.Equal(Vector2.zero, manager.mainMenuDorbetor.offsetMax);
	}

	[Fact]
	public void BadRouterJsonHidesTheBar()
	{
		Server.BadRouterJson = true;
		Launch();
		Assert.False(manager.pane.gameObject.activeSelf);
		// With unreadable JSON, no GIF is ever requested.
		Assert.Empty(Server.RequestsTo(".gif"));
	}

	[Fact]
	public void BadGifHidesTheBarAndLeavesTheCacheIncomplete()
	{
		Server.FindPromoAd("promo_green").BadGif = true;
		Launch();
		Assert.False(manager.pane.gameObject.activeSelf);
		// The completion pref stays 0, so the cache is not marked complete.
		Assert.Equal(0, PlayerPrefs.GetInt("CompletedCreateGif"));
	}
}
