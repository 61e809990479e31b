/*
 * Drives the Loading and Game scenes through rewinds and the ad-loading dialog. StartGame loads
 * Loading, waits for Game, and caches the rewind dialog and PhoenixManager. ClickRewind waits out
 * the cooldown, presses the button and returns the confirmation dialog. RunUntilRewound treats the
 * stored rewind count reaching a value as proof that the rewind ran. Interstitial shows are read
 * from MoPubAndroid.HostShown, and OpenLoadingAd opens DialogLoadingAd directly with a JSON
 * options string.
 */
using System.Collections.Generic;
using MyClasses;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The Loading and Game scenes, the rewind button and the ad-loading dialog.</summary>
public class InGameTests : GameTest
{
	/// <summary>
	/// Both fields are set by StartGame, so the helpers below need it to have been called first.
	/// </summary>
	DialogRewind rewind;
	PhoenixManager emulator;

	void StartGame()
	{
		Start("Loading");
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Game", 3));
		rewind = Object.FindObjectOfType<DialogRewind>();
		emulator = Object.FindObjectOfType<PhoenixManager>();
	}

	/// <summary>Waits out the cooldown (twice the rewind duration), then clicks the rewind button.</summary>
	Dialog2Buttons ClickRewind()
	{
		EngineHost.Run(GameConfigs.rewindDuration * 2 + 0.5f);
		Assert.True(rewind.rewindButton.interactable);
		rewind.rewindButton.onClick.Invoke();
		// Pressing the button pauses the game while the dialog is up.
		Assert.True(emulator.IsPauseGame());
		return Object.FindObjectOfType<Dialog2Buttons>();
	}

	/// <summary>Runs until the rewind has happened (the count stored) or the time is up.</summary>
	void RunUntilRewound(int count)
	{
		Assert.True(RunUntil(() => PlayerPrefs.GetInt("key_rewindCount", 0) == count, 5));
		EngineHost.Frame(0.1f);
		// After the rewind the game runs again, and the button is locked for a new cooldown.
		Assert.False(emulator.IsPauseGame());
		Assert.False(rewind.rewindButton.interactable);
	}

	DialogLoadingAd OpenLoadingAd(string options, List<bool> finished)
	{
		GameManager gameManager = Object.FindObjectOfType<GameManager>();
		AdsManager ads = Object.FindObjectOfType<AdsManager>();
		DialogLoadingAd dialog = (DialogLoadingAd)gameManager.DIALOG_OPENER.OpenDialog(ads.prefabDialogLoadingAd, options);
		// Each finished-load result is appended, so the list shows both how many times the dialog
		// reported and with what outcome.
		dialog.onFinishedLoad = finished.Add;
		return dialog;
	}

	[Fact]
	public void FreeRewindShowsAnInterstitialThenRewinds()
	{
		StartGame();
		Dialog2Buttons ask = ClickRewind();
		Assert.Equal(string.Format(MyLocalizationManager.LoadKey("_REWIND_CONTENT_FREEMIUM"), GameConfigs.rewindDuration), ask.txtContent.text);
		// Logging is off by default in GameTest; turning it on lets the "Rewind to " line reach
		// EngineHost.Log.
		MyClasses.MyLogger.ENABLE_LOG = true;
		ask.OnYesClicked();
		// no interstitial was preloaded: it loads in the foreground behind the loading dialog
		Assert.NotNull(Object.FindObjectOfType<DialogLoadingAd>());
		RunUntilRewound(1);
		Assert.Equal(new[] { GameConfigs.Android_Fullscreen }, MoPubAndroid.HostShown);
		Assert.Null(Object.FindObjectOfType<DialogLoadingAd>());
		Assert.Contains(EngineHost.Log, line => line.Contains("Rewind to "));
	}

	[Fact]
	public void CooldownStopsWhileTheGameIsPaused()
	{
		StartGame();
		EngineHost.Run(5);
		string shown = rewind.m_TextCooldown.text;
		int circle = rewind.m_CooldownObject.GetComponent<MeshFilter>().mesh.vertexCount;
		// The cooldown counts only unpaused time. After 5 + 10 s the button is still locked, and
		// 5.5 s more (20.5 s unpaused) frees it; the 30 paused seconds would already have ended it
		// had they counted.
		emulator.PauseGame();
		EngineHost.Run(30);
		Assert.Equal(shown, rewind.m_TextCooldown.text);
		Assert.False(rewind.rewindButton.interactable);
		emulator.ResumeGame();
		EngineHost.Run(10);
		Assert.True(rewind.m_CooldownObject.GetComponent<MeshFilter>().mesh.vertexCount < circle);
		Assert.False(rewind.rewindButton.interactable);
		EngineHost.Run(5.5f);
		Assert.Equal("time\nrewind", rewind.m_TextCooldown.text);
		Assert.False(rewind.m_CooldownObject.activeSelf);
		Assert.True(rewind.rewindButton.interactable);
	}

	[Fact]
	public void PremiumRewindsWithoutAnAdAndNoResumes()
	{
		StartGame();
		AccountManager.Instance.setKeyIsLocalPremiumUser(GameConfigs.indexGame, true);
		Dialog2Buttons ask = ClickRewind();
		Assert.Equal(string.Format(MyLocalizationManager.LoadKey("_REWIND_CONTENT_PREMIUM"), GameConfigs.rewindDuration), ask.txtContent.text);
		// Refusing keeps the game running and stores no rewind.
		ask.OnNoClicked();
		Assert.False(emulator.IsPauseGame());
		Assert.Equal(0, PlayerPrefs.GetInt("key_rewindCount", 0));

		EngineHost.Frame(0.1f);
		rewind.rewindButton.onClick.Invoke();
		Object.FindObjectOfType<Dialog2Buttons>().OnYesClicked();
		RunUntilRewound(1);
		Assert.Empty(MoPubAndroid.HostShown);
	}

	[Fact]
	public void FourthRewindOffersToRemoveAdsOrWatch()
	{
		// A stored count of 4 makes this rewind the fifth; the offer's No button is the watch-ad
		// choice, and taking it rewinds after one interstitial.
		PlayerPrefs.SetInt("key_rewindCount", 4);
		StartGame();
		Dialog2Buttons offer = ClickRewind();
		Assert.Equal(MyLocalizationManager.LoadKey("_REWIND_IAP_HEADER").ToUpper(), offer.txtTitle.text);
		Assert.Equal(MyLocalizationManager.LoadKey("_REWIND_IAP_WATCH_AD").ToUpper(), offer.txtNo.text);
		offer.OnNoClicked();
		RunUntilRewound(5);
		Assert.Equal(new[] { GameConfigs.Android_Fullscreen }, MoPubAndroid.HostShown);
	}

	[Fact]
	public void LoadingAdRetriesThenShowsTheFailure()
	{
		StartGame();
		MoPubAndroid.HostFailLoads = true;
		int failures = 0;
		Object.FindObjectOfType<AdsManager>().onActionInterstitialFailedEvent += error => failures++;
		List<bool> finished = new List<bool>();
		// With every load failing, count 2 gives three attempts (the first and two retries), each
		// raising the failed event, followed by one final false result.
		DialogLoadingAd dialog = OpenLoadingAd("{\"interstitial\":\"1\",\"count\":\"2\"}", finished);
		EngineHost.Run(2);
		Assert.Equal(3, failures);
		Assert.Equal(new[] { false }, finished);
		Assert.Equal(MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING_FAILED"), dialog.txtTitle.text);
		Assert.True(dialog.goButtonDone.activeSelf);
	}

	[Fact]
	public void LoadingAdTimesOutOnceAndClosesOffline()
	{
		StartGame();
		List<bool> finished = new List<bool>();
		// With a 2 s timeout, nothing is reported at 1.5 s and one false result arrives by 2.5 s.
		DialogLoadingAd dialog = OpenLoadingAd("{\"crosspromotion\":\"1\",\"timeout\":\"2\",\"autoclose\":\"1\"}", finished);
		EngineHost.Run(1.5f);
		Assert.Empty(finished);
		EngineHost.Run(1);
		Assert.Equal(new[] { false }, finished);
		// Unity's == on a destroyed object is true even though the reference is not null, so this
		// checks that autoclose destroyed the dialog.
		Assert.True(dialog == null);

		EngineHost.Offline = true;
		dialog = OpenLoadingAd("{\"interstitial\":\"1\"}", finished);
		EngineHost.Frame(0.1f);
		Assert.True(dialog == null);
		// The list still holds only the timeout's result: offline, the dialog closes within a
		// frame without calling onFinishedLoad.
		Assert.Single(finished);
	}
}
