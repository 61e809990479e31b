/*
 * Drives GameCore's analytics, push-topic, Android permission and network code on a simulated
 * engine, moving time forward with EngineHost.Run, Frame and RunUntil. It then inspects what
 * reached the stub AppsFlyer, the stub Android device and the engine log. Most tests call Boot,
 * which builds a fresh GameCore and caches its AnalyticsManager and FirebaseManager. Stored state,
 * such as the PlayerPrefs session keys, is written before Boot so that the startup code reads it.
 */
using System.Collections.Generic;
using MyClasses;
using UnityEngine;
using Xunit;

/// <summary>Analytics, push topics, the Android helpers and connectivity, on GameCore.</summary>
public class AnalyticsTests : GameTest
{
	AnalyticsManager analytics;
	FirebaseManager firebase;

	/// <summary>
	/// Read fresh from PlayerPrefs on every access, so it shows the new id as soon as a session
	/// rolls over; an empty string means no session has started yet.
	/// </summary>
	static string SessionID { get { return PlayerPrefs.GetString("SessionID"); } }

	/// <summary>
	/// Only the event names, in send order, so tests can check presence or order without unpacking
	/// payloads.
	/// </summary>
	static List<string> AppsFlyerNames { get { return AppsFlyer.SentEvents.ConvertAll(e => e.Key); } }

	/// <summary>GameCore on its own; without a regulation file the device counts as in a GDPR region, so consent is given first.</summary>
	void Boot(bool consent = true)
	{
		GameConfigs.ConsentAccepted = consent;
		Zenject.StubContainer.Clear();
		GameObject core = GameLayout.CreateGameCore();
		analytics = core.GetComponent<AnalyticsManager>();
		firebase = core.GetComponent<FirebaseManager>();
		// With consent this asserts that a session id and Firebase both appear within 2 s; with
		// consent withheld it asserts they do not, leaving a GameCore that is still waiting.
		Assert.Equal(consent, RunUntil(() => SessionID != string.Empty && firebase.IsFBinit == 1, 2f));
	}

	[Fact]
	public void TheStartBringsUpFirebaseAppsFlyerASessionAndThePushTopics()
	{
		System.IO.Directory.CreateDirectory(GameConfigs.SETTING_PATH);
		// Gives UpdateGDPR a regulation file to read, listing only DE, instead of relying on the
		// GDPR default that Boot works around.
		System.IO.File.WriteAllText(GameConfigs.SETTING_PATH + "/country_regulation.txt", "{\"GDPR\":[\"DE\"]}");
		GameConfigs.UpdateGDPR();
		Start();
		Assert.True(RunUntil(() => AndroidDevice.Topics.Count == 2, 6, true));
		// Start builds GameCore on its own, so the instance is found by its clone name rather than
		// through the fields set by Boot.
		FirebaseManager started = GameObject.Find("GameCore(Clone)").GetComponent<FirebaseManager>();
		Assert.Equal(1, started.IsFBinit);
		Assert.Equal(AndroidDevice.FirebaseToken, started.Token);
		Assert.True(AndroidDevice.NotificationReceiverEnabled);
		// The app-version topic and the non-payer segment, in the order they were subscribed.
		Assert.Equal(new[] { "App_Version_Android_1.0.0", "Non_Payers" }, AndroidDevice.Topics);
		Assert.Contains("AppsFlyer: init", EngineHost.Log);
		// A fresh install numbers its first session 0; the session that follows it gets the ses1_
		// prefix.
		Assert.StartsWith("ses0_", SessionID);
	}

	[Fact]
	public void InAGdprRegionAppsFlyerAndTheSessionWaitForConsent()
	{
		Boot(false);
		Assert.DoesNotContain("AppsFlyer: init", EngineHost.Log);
		// Granting consent while GameCore runs is enough: the session and AppsFlyer come up within
		// a second, with no rebuild.
		GameConfigs.ConsentAccepted = true;
		Assert.True(RunUntil(() => SessionID != string.Empty, 1f));
		Assert.Contains("AppsFlyer: init", EngineHost.Log);
	}

	[Fact]
	public void ASessionOutlivesItsMinimumAndEndsAtItsTimeout()
	{
		Boot();
		string first = SessionID;
		// SessionEnd only arms the end: a minute later no session_length has been sent.
		analytics.SessionEnd();
		EngineHost.Run(60f, 10f);
		Assert.DoesNotContain("session_length", AppsFlyerNames);

		// Thirty minutes in 10 s steps passes the timeout; the upper bound of 1810 s allows for
		// one step of overshoot.
		EngineHost.Run(30 * 60f, 10f);
		KeyValuePair<string, Dictionary<string, string>> ended = AppsFlyer.SentEvents.Find(e => e.Key == "session_length");
		Assert.Equal(first, ended.Value["ses_id"]);
		Assert.InRange(int.Parse(ended.Value["num_sec"]), 1, 30 * 60 + 10);
		Assert.Contains("saves_used", AppsFlyerNames);
		Assert.NotEqual(first, SessionID);
		Assert.StartsWith("ses1_", SessionID);

		// an event queued just after an end leaves the next session on time
		string second = SessionID;
		EngineHost.Run(11f);
		analytics.SessionEnd();
		analytics.LeaderboardOpen();
		// Two seconds after SessionEnd the id must already have changed, even though
		// LeaderboardOpen was queued after the end.
		EngineHost.Run(2f);
		Assert.NotEqual(second, SessionID);
	}

	[Fact]
	public void ASessionThatTimesOutInTheBackgroundEndsWhenTheAppLeft()
	{
		Boot();
		string first = SessionID;
		EngineHost.Run(60f, 10f);
		EngineHost.Pause(true);
		// Resumes with two hours passed in the background, far beyond the session timeout.
		EngineHost.Pause(false, 2 * 3600f);
		EngineHost.Frame(0.1f);
		KeyValuePair<string, Dictionary<string, string>> ended = AppsFlyer.SentEvents.Find(e => e.Key == "session_length");
		Assert.Equal(first, ended.Value["ses_id"]);
		// The length stops when the app left: about 60 s of play plus startup frames, not the two
		// hours away.
		Assert.InRange(int.Parse(ended.Value["num_sec"]), 60, 63);
	}

	[Fact]
	public void ALaunchAfterAnUpdateReportsTheNewVersion()
	{
		// AppOpen marks a previous launch and LastVersion an older build, so this startup counts
		// as an update.
		PlayerPrefs.SetInt("AppOpen", 1);
		PlayerPrefs.SetString("LastVersion", "0.9.0");
		Boot();
		Assert.True(RunUntil(() => PlayerPrefs.GetString("LastVersion") == Application.version, 2f));
		// Eleven seconds is past the 10 s flush shown further down, so the queued event reaches
		// the device.
		EngineHost.Run(11f);
		Assert.Contains(AndroidDevice.AnalyticsEvents, e => e.Value.ContainsKey("game_update")
			&& e.Value["game_update"].Contains("\"app_version\":\"" + Application.version + "\""));
	}

	[Fact]
	public void AnExpiredSessionOfTheLastRunIsClosedAtItsPauseTime()
	{
		// Times here are in milliseconds: start one hour ago, pause 50 minutes ago, end about 17
		// minutes ago.
		long now = MyTime.CurrentUnixTime;
		PlayerPrefs.SetString("SessionID", "ses1_old");
		PlayerPrefs.SetString("SessionStart", (now - 3600000).ToString());
		PlayerPrefs.SetString("SessionPause", (now - 3000000).ToString());
		PlayerPrefs.SetString("SessionEnd", (now - 1000000).ToString());
		Boot();
		Assert.True(RunUntil(() => SessionID != "ses1_old", 2f));
		KeyValuePair<string, Dictionary<string, string>> ended = AppsFlyer.SentEvents.Find(e => e.Key == "session_length");
		Assert.Equal("ses1_old", ended.Value["ses_id"]);
		// The length runs from start to pause: 3600000 − 3000000 = 600000 ms, which is 600 s; it
		// ignores both the stored end and now.
		Assert.Equal("600", ended.Value["num_sec"]);
		Assert.NotEqual("ses1_old", SessionID);
	}

	[Fact]
	public void ALiveSessionOfTheLastRunIsResumed()
	{
		// Started a minute ago, paused one second in, and ending 30 minutes after start, so the
		// session is still live at boot.
		long start = MyTime.CurrentUnixTime - 60000;
		PlayerPrefs.SetString("SessionStart", start.ToString());
		PlayerPrefs.SetString("SessionPause", (start + 1000).ToString());
		PlayerPrefs.SetString("SessionEnd", (start + 30 * 60000).ToString());
		Boot();
		// No SessionID was stored, so the resumed id is rebuilt from counter 0 and the stored
		// start.
		Assert.Equal("ses0_" + start, SessionID);
		Assert.DoesNotContain("session_length", AppsFlyerNames);
	}

	[Fact]
	public void EventsReachFirebaseAtFiveOrAfterTenSecondsOnceItIsUp()
	{
		Boot();
		// Four events one second apart stay queued: fewer than five and under 10 s old.
		for (int i = 0; i < 4; i++)
		{
			analytics.LeaderboardOpen();
			EngineHost.Frame(1f);
		}
		Assert.Empty(AndroidDevice.AnalyticsEvents);
		analytics.LeaderboardOpen();
		// The fifth event flushes all five at once, within the same call.
		Assert.Equal(5, AndroidDevice.AnalyticsEvents.Count);
		KeyValuePair<string, Dictionary<string, string>> sent = AndroidDevice.AnalyticsEvents[0];
		Assert.Equal("firebase-" + Application.productName, sent.Key);
		Assert.Contains("\"ses_id\":\"" + SessionID + "\"", sent.Value["leaderboard"]);

		// While Firebase is marked down, an event older than 10 s still stays queued.
		firebase.IsFBinit = 0;
		analytics.LeaderboardOpen();
		EngineHost.Run(12f);
		Assert.Equal(5, AndroidDevice.AnalyticsEvents.Count);
		firebase.IsFBinit = 1;
		// Once Firebase is up again, the next frame sends the held event.
		EngineHost.Frame(0.1f);
		Assert.Equal(6, AndroidDevice.AnalyticsEvents.Count);

		analytics.LeaderboardOpen();
		// The pause command flushes the pending event right away, without waiting for the timer.
		Program.Execute("pause", null);
		Assert.Equal(7, AndroidDevice.AnalyticsEvents.Count);
	}

	[Fact]
	public void APurchaseIsReportedWithItsPriceInDigits()
	{
		OnePF.OpenIAB.HostSetProduct("beyondoasis_removeads", "US$ 3.49", "USD");
		Boot();
		// The purchase report reads its price from the inventory, so this waits until the stub
		// store's details are loaded.
		Assert.True(RunUntil(() => IAPManager.getInventoryInstance() != null
			&& IAPManager.getInventoryInstance().GetSkuDetails("beyondoasis_removeads").Price == "US$ 3.49", 1f));
		analytics.BuyNoAdsAfPurchase(null, "beyondoasis_removeads", "order-7");
		Dictionary<string, string> sent = AppsFlyer.SentEvents.Find(e => e.Key == "af_purchase").Value;
		// The currency text "US$ " is stripped, leaving only the digits and the point for both
		// price and revenue.
		Assert.Equal("3.49", sent["af_price"]);
		Assert.Equal("3.49", sent["af_revenue"]);
		Assert.Equal("order-7", sent["af_receipt_id"]);
	}

	[Fact]
	public void TheAgeTopicMovesAndLeavesTheOldOne()
	{
		Boot();
		firebase.SubscribeAge(15);
		Assert.Contains("Equal_Or_Greater_Than_13", AndroidDevice.Topics);
		// Moving to age 9 subscribes Under_13 and drops the older age topic.
		firebase.SubscribeAge(9);
		Assert.Contains("Under_13", AndroidDevice.Topics);
		Assert.DoesNotContain("Equal_Or_Greater_Than_13", AndroidDevice.Topics);

		// With notifications not allowed, SubscribeAge leaves the topics exactly as they were.
		NofiticationPermission.AllowNotification = false;
		firebase.SubscribeAge(15);
		Assert.Contains("Under_13", AndroidDevice.Topics);
		Assert.DoesNotContain("Equal_Or_Greater_Than_13", AndroidDevice.Topics);
	}

	[Fact]
	public void ThePermissionAnswersReachTheirCallbacks()
	{
		Boot();
		List<string> answers = new List<string>();
		// The callback is static, so it is reset in finally to stop later code from writing into
		// this list.
		AndroidPermissionGranter.PermissionRequestCallback = answers.Add;
		try
		{
			Assert.False(AndroidPermissionGranter.IsPermissionGranted(AndroidPermissionGranter.Permission.ACCESS_COARSE_LOCATION));
			// The first request gets the device's default answer, which the assertion below shows
			// is a denial.
			AndroidPermissionGranter.GrantPermission(AndroidPermissionGranter.Permission.ACCESS_COARSE_LOCATION);
			AndroidDevice.PermissionAnswer = AndroidPermissionGranter.PERMISSION_GRANTED;
			AndroidPermissionGranter.GrantPermission(AndroidPermissionGranter.Permission.ACCESS_COARSE_LOCATION);
			EngineHost.Frame(0.1f);
			Assert.Equal(new[] { AndroidPermissionGranter.PERMISSION_DENIED, AndroidPermissionGranter.PERMISSION_GRANTED }, answers);
			Assert.True(AndroidPermissionGranter.IsPermissionGranted(AndroidPermissionGranter.Permission.ACCESS_COARSE_LOCATION));
			// The country detector reads the same coarse-location grant.
			Assert.True(CountryDetectorAndroid.IsCoarseLocationGranted());
		}
		finally
		{
			AndroidPermissionGranter.PermissionRequestCallback = null;
		}

		// A revoked permission plus a denial makes the location dialog log an error.
		AndroidDevice.PermissionGranted = false;
		AndroidDevice.PermissionAnswer = AndroidPermissionGranter.PERMISSION_DENIED;
		CountryDetectorAndroid.ShowRequestLocationDialog();
		EngineHost.Frame(0.1f);
		Assert.Contains("[Error] [PERMISSION] Location permission denied", EngineHost.Log);
	}

	[Fact]
	public void CheckConnectionAnswersOnceAndConnectivityChangesAreReported()
	{
		Boot();
		// Booting sends exactly one connectivity event.
		Assert.Equal(new[] { "session_with_connectivity" }, AppsFlyerNames.FindAll(n => n.Contains("connectivity")));
		List<bool> answers = new List<bool>();
		NetworkManager.Instance.CheckConnection(answers.Add, 5f);
		Assert.True(RunUntil(() => answers.Count > 0, 6, true));
		// Six more seconds pass after the first answer to show CheckConnection calls back only
		// once.
		EngineHost.Run(6f);
		Assert.Equal(new[] { true }, answers);

		EngineHost.Offline = true;
		NetworkManager.Instance.CheckConnection(answers.Add, 5f);
		EngineHost.Run(6f);
		Assert.Equal(new[] { true, false }, answers);
		// While offline, the check answers false, but no new connectivity event has been sent yet.
		Assert.Single(AppsFlyerNames.FindAll(n => n.Contains("connectivity")));

		EngineHost.Offline = false;
		EngineHost.Run(2f);
		// After reconnecting, both the offline change and the restored connection appear among the
		// sent events.
		Assert.Equal(new[] { "session_with_connectivity", "session_without_connectivity", "session_with_connectivity" },
			AppsFlyerNames.FindAll(n => n.Contains("connectivity")));

		// the retry of the no-internet dialog pings before it answers
		NetworkManager.Instance.onRetryCallback = answers.Add;
		// The retry answers through onRetryCallback, and only after its own ping completes.
		NetworkManager.Instance.OnConnectionRetry(null);
		Assert.True(RunUntil(() => answers.Count > 2, 6, true));
		Assert.Equal(new[] { true, false, true }, answers);
	}
}
