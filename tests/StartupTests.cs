/*
 * Starts the game from Splash under different countries, stored consent, stored legal versions and
 * network states, runs engine frames until the scene changes, and checks which scene opens, which
 * legal files StubServer served, and whether ads and push were started. Settings made before Start
 * decide the path: country "DE" without consent leads to AgeGate, consent with matching versions
 * leads to MainMenu, and a newer server legal version clears consent. StoreRegulation writes the
 * regulation file straight into the settings folder so a test can fix the GDPR country list
 * without downloading it.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The start-up from Splash to the main menu or the age gate.</summary>
public class StartupTests : GameTest
{
	static string Scene()
	{
		return SceneManager.GetActiveScene().name;
	}

	static bool Served(string file)
	{
		// Matches by path suffix under /PhoenixStandalone/.
		return StubServer.Server.Requests.Exists(r => r.Path.EndsWith("/PhoenixStandalone/" + file));
	}

	static void StoreRegulation(string json)
	{
		Directory.CreateDirectory(GameConfigs.SETTING_PATH);
		File.WriteAllText(GameConfigs.SETTING_PATH + "/country_regulation.txt", json);
		// Runs after the file is written, so it reads this JSON.
		GameConfigs.UpdateGDPR();
	}

	[Fact]
	public void OnlineStartDownloadsTheLegalFilesThenOpensTheMainMenu()
	{
		Start();
		Assert.True(RunUntil(() => Scene() == "MainMenu", 8));
		Assert.True(Served("legal.txt") && Served("country_regulation.txt"));
		Assert.Contains(StubServer.Server.Requests, r => r.Path == "/api/common/time");
		Assert.True(File.Exists(GameConfigs.SETTING_PATH + "/legal.txt"));
		// Both stored versions are taken from the server's answers.
		Assert.Equal(StubServer.Server.LegalVersion, GameConfigs.LegalReferenceVersion);
		Assert.Equal(StubServer.Server.CountryVersion, GameConfigs.CountryReferenceVersion);
		Assert.False(GameConfigs.IsInGDPRRegion);
	}

	[Fact]
	public void AnEmptyLegalIndexStillLetsTheStartOpenTheMainMenu()
	{
		StubServer.Server.EmptyLegalIndex = true;
		Start();
		Assert.True(RunUntil(() => Scene() == "MainMenu", 8));
		// With an empty legal index no legal.txt is written, yet the start still reaches MainMenu.
		Assert.False(File.Exists(GameConfigs.SETTING_PATH + "/legal.txt"));
	}

	[Fact]
	public void FirstLaunchInAGdprCountryStartsNeitherAdsNorPushThenOpensTheAgeGate()
	{
		AndroidDevice.Country = "DE";
		Start();
		Assert.True(RunUntil(() => Scene() != "Splash", 8));
		Assert.Equal("AgeGate", Scene());
		Assert.True(GameConfigs.IsInGDPRRegion);
		Assert.False(MoPubAndroid.IsSdkInitialized);
		// Null means the receiver was never switched either way; the repeat-launch test sees true.
		Assert.Null(AndroidDevice.NotificationReceiverEnabled);
	}

	[Fact]
	public void ChangedLegalVersionAsksForConsentAgain()
	{
		AndroidDevice.Country = "DE";
		GameConfigs.ConsentAccepted = true;
		// Stored versions are 1 and the server legal version is 2, so consent is cleared and 2 is
		// stored.
		GameConfigs.LegalReferenceVersion = 1;
		GameConfigs.CountryReferenceVersion = 1;
		StubServer.Server.LegalVersion = 2;
		Start();
		Assert.True(RunUntil(() => Scene() == "AgeGate", 8));
		Assert.False(GameConfigs.ConsentAccepted);
		Assert.Equal(2, GameConfigs.LegalReferenceVersion);
	}

	[Fact]
	public void GdprCountryWithConsentAndSameLegalVersionOpensTheMainMenu()
	{
		AndroidDevice.Country = "DE";
		GameConfigs.ConsentAccepted = true;
		GameConfigs.LegalReferenceVersion = 1;
		GameConfigs.CountryReferenceVersion = 1;
		Start();
		Assert.True(RunUntil(() => Scene() == "MainMenu", 8));
	}

	[Fact]
	public void OfflineStartCompletesTheBarWithoutDownloads()
	{
		EngineHost.Offline = true;
		Start();
		LogoDorbetor logo = UnityEngine.Object.FindObjectOfType<LogoDorbetor>();
		Assert.True(RunUntil(() => GameConfigs.isInitGameCompleted, 10));
		// Offline, the loading bar still ends at 1 and neither legal file is requested.
		Assert.Equal(1f, logo.slider.value);
		Assert.False(Served("legal.txt") || Served("country_regulation.txt"));
		Assert.True(RunUntil(() => Scene() == "AgeGate", 1));
	}

	[Fact]
	public void RepeatLaunchOutsideGdprStartsAdsAndPushDuringTheSplash()
	{
		GameConfigs.FirstLaunch = false;
		// The list holds only DE, and the default country is outside it, as the online test shows.
		StoreRegulation("{\"GDPR\":[\"DE\"]}");
		Start();
		Assert.True(RunUntil(() => MoPubAndroid.IsSdkInitialized && AndroidDevice.NotificationReceiverEnabled == true, 5));
		// Ads and push have started while the scene is still Splash.
		Assert.Equal("Splash", Scene());
	}

	[Fact]
	public void IntroVideoPlaysThenContinuesToTheMainMenu()
	{
		StoreRegulation("{\"GDPR\":[\"DE\"]}");
		Start();
		// One frame first so the Logo component exists before the intro is played.
		EngineHost.Frame(1f / 30f);
		UnityEngine.Object.FindObjectOfType<Logo>().PlayIntroVideo();
		Assert.True(RunUntil(() => Scene() == "MainMenu", 1));
		Assert.Contains("Dorbetor_720.mp4", Handheld.PlayedMovies);
		// Reaching MainMenu through the video leaves isInitGameCompleted false.
		Assert.False(GameConfigs.isInitGameCompleted);
	}
}
