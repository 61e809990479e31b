/*
 * Drives the main menu through clicks and key presses against the live GameCore. The tests assert
 * on PlayerPrefs, GameConfigs, the dialog stack, opened URLs, Server requests and the host ad and
 * device records. OpenMenu starts the menu as a later launch and stores the scene in menu, which
 * Top reads to find the topmost dialog. Most tests end by waiting for the Loading scene.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu starts a game, and its other buttons and behaviours.</summary>
public class MainMenuTests : GameTest
{
	MainMenuScene menu;

	/// <summary>The menu of a later launch, with the cross-promotion settled so that ads start.</summary>
	MainMenuScene OpenMenu()
	{
		GameConfigs.FirstLaunch = false;
		GameConfigs.isNotCompletedCrossPromo = true;
		Start("MainMenu");
		EngineHost.Frame(0.1f);
		menu = UnityEngine.Object.FindObjectOfType<MainMenuScene>();
		return menu;
	}

	/// <summary>A click as the example does it, then a frame past the menu's 0.2 s button lock.</summary>
	static void Press(KeyCode key)
	{
		EngineHost.PressKey(key);
		EngineHost.Frame(0.25f);
		EngineHost.Frame(0.25f);
	}

	T Top<T>() where T : BaseGameDialog
	{
		// The last non-null entry of dStack is the top dialog; the as cast gives null when it is
		// another type, so Top<T>() != null tests both presence and type.
		return menu.dStack.LastOrDefault(d => d != null) as T;
	}

	bool InLoading()
	{
		return SceneManager.GetActiveScene().name == "Loading";
	}

	[Fact]
	public void StartAndALanguagePickReachLoadingWithTheLanguageStored()
	{
		OpenMenu();
		Click("Start");
		Assert.NotNull(Top<DialogSelectGameVersion>());
		// English is ticked by default, and French is not until it is picked.
		Assert.True(GameObject.Find("Language_EN").GetComponent<LanguageButton>().tick.activeSelf);
		Assert.False(GameObject.Find("Language_FR").GetComponent<LanguageButton>().tick.activeSelf);
		Assert.NotNull(GameObject.Find("Language_ES"));

		Click("Language_FR");
		Click("Done");
		// Done closes the language picker and Yes confirms the start; the FR pick is then stored
		// in the pref, in GameConfigs, in the ROM path ROMs/R_FR and in the save language.
		Click("Yes");

		Assert.Equal("FR", PlayerPrefs.GetString("key_rom_language"));
		Assert.Equal("FR", GameConfigs.ROMLanguageCode);
		Assert.Equal("ROMs/R_FR", GameConfigs.selectedRomName);
		Assert.Equal("FR", GameSave.Instance.CurrentSaveLanguage);
		Assert.True(RunUntil(InLoading, 5));
		// The path to Loading shows a fullscreen interstitial.
		Assert.Contains(GameConfigs.Android_Fullscreen, MoPubAndroid.HostShown);
	}

	[Fact]
	public void ASavedLanguageOutsideTheListStaysWhenDoneIsPressedWithoutAPick()
	{
		// XX is not among the buttons, so with no pick Done keeps the saved code as it is.
		PlayerPrefs.SetString("key_rom_language", "XX");
		OpenMenu();
		Click("Start");
		Click("Done");
		Click("Yes");
		Assert.Equal("XX", GameConfigs.ROMLanguageCode);
		Assert.True(RunUntil(InLoading, 5));
	}

	[Fact]
	public void TabCyclesTheRomLanguageAndWrapsFromTheLastToTheFirst()
	{
		PlayerPrefs.SetString("key_rom_language", "ES");
		OpenMenu();
		// The order is EN, FR, ES: from ES one Tab wraps to EN, and the next gives FR.
		Press(KeyCode.Tab);
		Assert.Equal("EN", GameConfigs.ROMLanguageCode);
		Press(KeyCode.Tab);
		Assert.Equal("FR", GameConfigs.ROMLanguageCode);
	}

	[Fact]
	public void ANoAdsGameStartsWithoutAnInterstitial()
	{
		// The local IAP key for this game marks it ad-free, so no interstitial is shown on the way
		// to Loading.
		PlayerPrefs.SetInt("key_local_iap_" + GameConfigs.indexGame, 1);
		OpenMenu();
		Click("Start");
		Click("Done");
		Assert.True(RunUntil(InLoading, 2));
		Assert.Empty(MoPubAndroid.HostShown);
	}

	[Fact]
	public void RatingInTheStoreStartsWithoutAnInterstitial()
	{
		// A stored start count of 2 makes Start open the rate dialog; rating opens a market URL,
		// and the game then starts without an ad.
		PlayerPrefs.SetInt("RateUsStartCount_MainMenu", 2);
		OpenMenu();
		Click("Start");
		Assert.NotNull(Top<DialogRateUs>());
		Click("Rate");
		Assert.Contains(EngineHost.OpenedUrls, u => u.StartsWith("market://details?id="));
		Click("Done");
		Assert.True(RunUntil(InLoading, 2));
		Assert.Empty(MoPubAndroid.HostShown);
	}

	[Fact]
	public void TheReconnectSaveIsResumedOrDeleted()
	{
		string path = GameSave.Instance.GetSlotPath(-1);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, "save");
		PlayerPrefs.SetInt("key_local_iap_" + GameConfigs.indexGame, 1);
		PlayerPrefs.SetInt("key_local_save_for_reconnect", 1);
		OpenMenu();
		Click("Start");
		// Yes resumes: the reconnect save becomes the current file and the reconnect flag is
		// cleared.
		Click("Yes");
		Assert.Equal(path, GameSave.Instance.CurFilePath);
		Assert.False(AccountManager.Instance.HasLocalSaveForReconnect);
		Assert.True(RunUntil(InLoading, 2));

		// The flag is set again because the resume cleared it; No then deletes the file and clears
		// the current path.
		PlayerPrefs.SetInt("key_local_save_for_reconnect", 1);
		EngineHost.LoadScene("MainMenu");
		EngineHost.Frame(0.1f);
		menu = UnityEngine.Object.FindObjectOfType<MainMenuScene>();
		Click("Start");
		Click("No");
		Assert.False(File.Exists(path));
		Assert.Null(GameSave.Instance.CurFilePath);
		Assert.True(RunUntil(InLoading, 2));
	}

	[Fact]
	public void BackClosesTheTopDialogThenYesInTheExitDialogEndsTheProcess()
	{
		OpenMenu();
		Click("Email");
		Assert.False(menu.IsForeground);
		// Escape closes the top dialog first, returning the menu to the foreground; a second
		// Escape with no dialog open brings up the exit dialog.
		Press(KeyCode.Escape);
		Assert.True(menu.IsForeground);

		Press(KeyCode.Escape);
		Dialog2Buttons exit = Top<Dialog2Buttons>();
		Assert.Equal(MyClasses.MyLocalizationManager.LoadKey(MyClasses.MyLocalizationManager.DIALOG_TITLE_EXIT_GAME), exit.txtTitle.text);
		Assert.False(EngineHost.QuitRequested);
		// Yes moves the app to the back, kills it and requests quit.
		Click("Yes");
		Assert.True(AndroidDevice.MovedToBack);
		Assert.True(AndroidDevice.Killed);
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void TheNewsletterRefusesAnEmptyAddressSubscribesOnceAndShowsTheRejection()
	{
		OpenMenu();
		Click("SignUp");
		DialogSubscribeNews dialog = Top<DialogSubscribeNews>();
		Click("Subscribe");
		// An empty address shows the invalid mark and sends no request.
		Assert.True(dialog.goInvalidEmail.activeSelf);
		Assert.Empty(StubServer.Server.RequestsTo("mailchimp"));

		dialog.inputEmail.text = "player@example.com";
		Click("Subscribe");
		// dialog == null uses Unity's destroyed-object equality, so this waits for the dialog to
		// close.
		Assert.True(RunUntil(() => dialog == null, 10));
		Assert.Contains(StubServer.Server.Subscribers, s => s.Email == "player@example.com");
		Assert.True(AccountManager.Instance.HasRequestedToHideSubscribeDialog);
		Assert.True(menu.IsForeground);

		Click("SignUp");
		Top<DialogSubscribeNews>().inputEmail.text = "player@example.com";
		Click("Subscribe");
		Assert.True(RunUntil(() => Top<DialogConfirmation>() != null, 10));
		// A second subscription with the same address gets the server's rejection text in a
		// confirmation dialog.
		Assert.Equal("Member Exists", Top<DialogConfirmation>().txtContent.text);
	}

	[Fact]
	public void TheNewsBadgeFollowsTheServerAndTheButtonClearsIt()
	{
		// NewsUpdate 3 lights the badge; clicking News clears it and opens the news page, and
		// raising the number to 4 lights it again.
		StubServer.Server.NewsUpdate = 3;
		OpenMenu();
		Assert.True(RunUntil(() => menu.alertNews.activeSelf, 10));
		Click("News");
		Assert.False(menu.alertNews.activeSelf);
		Assert.Contains(EngineHost.OpenedUrls, u => u.EndsWith("/news.html"));

		StubServer.Server.NewsUpdate = 4;
		// One 120 s frame advances the game clock before the wait for the badge.
		EngineHost.Frame(120f);
		Assert.True(RunUntil(() => menu.alertNews.activeSelf, 10));
	}

	[Fact]
	public void TheBannerHidesBehindADialogAndComesBackWhenItCloses()
	{
		string banner = GameConfigs.Android_Banner[0];
		OpenMenu();
		Assert.True(RunUntil(() => MoPubAndroid.HostBannerVisible(banner), 8));
		Click("Email");
		// Opening a dialog hides the banner, and closing it shows the banner again.
		Assert.False(MoPubAndroid.HostBannerVisible(banner));
		Click("Close");
		Assert.True(MoPubAndroid.HostBannerVisible(banner));
	}

	[Fact]
	public void ANewerVersionShowsTheForceUpdateDialogAndBackQuits()
	{
		StubServer.Server.LatestVersion = GameConfigs.GameClientVersion + 1;
		OpenMenu();
		Assert.True(RunUntil(() => Top<DialogForceUpdate>() != null, 10));
		Press(KeyCode.Escape);
		// Escape does not close the force-update dialog; it requests quit instead.
		Assert.NotNull(Top<DialogForceUpdate>());
		Assert.True(EngineHost.QuitRequested);
	}
}
