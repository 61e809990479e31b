/*
 * Drives two age checks through EngineHost: the digit keypad that MainMenu opens on a first
 * launch, and the day, month and year panel of the AgeGate scene. Each test starts a scene,
 * presses controls by GameObject name with Click, and advances frames with EngineHost.Frame,
 * EngineHost.Run or RunUntil. It then checks PlayerPrefs, the policy and gate flags, AndroidDevice
 * topics, StubServer requests and which objects exist. Because controls are found by name,
 * renaming one in a scene breaks these tests.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The keypad age gate of the main menu and the birth-date panel of the AgeGate scene.</summary>
public class AgeGateTests : GameTest
{
	/// <summary>
	/// Numbers are written without padding, so day 5 becomes "5", and nothing is checked first.
	/// This lets tests submit impossible dates such as 31 February.
	/// </summary>
	static void EnterBirthDate(int day, int month, int year)
	{
		GameObject.Find("lbDay").GetComponent<InputField>().text = day.ToString();
		GameObject.Find("lbMonth").GetComponent<InputField>().text = month.ToString();
		GameObject.Find("lbYear").GetComponent<InputField>().text = year.ToString();
		Click("btnAgeEnter");
	}

	/// <summary>
	/// This is how a rejected date is observed: it is true only when all three fields are exactly
	/// empty.
	/// </summary>
	static bool BirthDateCleared()
	{
		return GameObject.Find("lbDay").GetComponent<InputField>().text == string.Empty
			&& GameObject.Find("lbMonth").GetComponent<InputField>().text == string.Empty
			&& GameObject.Find("lbYear").GetComponent<InputField>().text == string.Empty;
	}

	/// <summary>A first launch of the menu: it opens the keypad gate.</summary>
	AgeGateGG OpenKeypad()
	{
		Start("MainMenu");
		// The RunUntil result is asserted so that a gate which never appears fails here, not as a
		// null reference on the next lines.
		Assert.True(RunUntil(() => GameObject.Find("AgeGateGG") != null, 5));
		EngineHost.Frame(1f / 30f);
		return GameObject.Find("AgeGateGG").GetComponent<AgeGateGG>();
	}

	/// <summary>
	/// One click per character, then OK: "15" presses btn1, btn5 and btnEnter.
	/// </summary>
	static void EnterAge(string digits)
	{
		foreach (char digit in digits)
		{
			Click("btn" + digit);
		}
		Click("btnEnter");
	}

	[Fact]
	public void FirstLaunchKeypadAge15GivesTheAdultPolicyAndTopic()
	{
		AgeGateGG gate = OpenKeypad();
		Assert.False(gate.transform.Find("btnClose").gameObject.activeSelf);
		Click("maleToggle");
		EnterAge("15");
		Assert.Null(GameObject.Find("AgeGateGG"));
		Assert.False(AgeGateGG.FirstTimeLauchGame);
		Assert.Equal(15, PlayerPrefs.GetInt("local_age"));
		Assert.True(AgeGatePolicy.IsAdsAvailable && AgeGatePolicy.IsSocialNetworksAvailable && AgeGatePolicy.IsPushNotificationsAvailable);
		Assert.True(NofiticationPermission.AllowNotification);
		Assert.True(AccountManager.Instance.ShowCrossPromotionOnStartUp);
		Assert.Equal("male", AndroidDevice.UserProperties["sex"]);
		Assert.Contains("Equal_Or_Greater_Than_13", AndroidDevice.Topics);
		Assert.DoesNotContain("Under_13", AndroidDevice.Topics);
		Assert.NotNull(GameObject.Find("SignUp"));
		Assert.False(AgeSent());
	}

	/// <summary>
	/// Matches only a PUT to a path ending in /players/me/age whose form age is "15", so it suits
	/// only tests that enter 15.
	/// </summary>
	static bool AgeSent()
	{
		return StubServer.Server.Requests.Exists(r => r.Method == "PUT" && r.Path.EndsWith("/players/me/age") && r.Form["age"] == "15");
	}

	[Fact]
	public void SignedInPlayersAgeIsSentToTheServer()
	{
		OpenKeypad();
		bool? signedIn = null;
		ServicesManager.Instance.SignIn(ok => signedIn = ok, true);
		// This RunUntil result is not asserted, but a timeout leaves signedIn null, and
		// Assert.True then fails on it.
		RunUntil(() => signedIn != null, 8);
		Assert.True(signedIn);
		EnterAge("15");
		Assert.True(RunUntil(AgeSent, 8));
	}

	[Fact]
	public void Age9TurnsAdsOffAndSubscribesUnder13ThenALater15MovesTheTopic()
	{
		OpenKeypad();
		EnterAge("9");
		Assert.False(AgeGatePolicy.IsAdsAvailable);
		Assert.False(AgeGatePolicy.IsSocialNetworksAvailable);
		Assert.False(AccountManager.Instance.ShowCrossPromotionOnStartUp);
		Assert.False(GameObject.Find("CrossPromoBar") != null);
		Assert.Contains("Under_13", AndroidDevice.Topics);
		Assert.Null(GameObject.Find("SignUp"));

		MainMenuScene menu = UnityEngine.Object.FindObjectOfType<MainMenuScene>();
		BaseGameDialog gate = menu.GameManager.DIALOG_OPENER.OpenDialog(menu.prefabAgeGate, string.Empty);
		EngineHost.Frame(1f / 30f);
		Assert.True(gate.transform.Find("btnClose").gameObject.activeSelf);
		EnterAge("15");
		Assert.True(AgeGatePolicy.IsAdsAvailable);
		Assert.NotNull(GameObject.Find("SignUp"));
		Assert.Contains("Equal_Or_Greater_Than_13", AndroidDevice.Topics);
		Assert.DoesNotContain("Under_13", AndroidDevice.Topics);
	}

	[Fact]
	public void AgeOverTheConfiguredMaximumShowsTheLimitDialog()
	{
		AgeGateGG gate = OpenKeypad();
		EnterAge("95");
		// 95 is above the 90 maximum named in the dialog, so the digits are cleared and the
		// first-launch flag stays set.
		Assert.Equal(string.Empty, gate.inputField.text);
		Assert.True(AgeGateGG.FirstTimeLauchGame);
		DialogConfirmation limit = UnityEngine.Object.FindObjectOfType<DialogConfirmation>();
		Assert.Contains("between 4 and 90", limit.txtContent.text);
	}

	[Fact]
	public void KeypadIgnoresALeadingZeroKeepsTwoDigitsAndGreysOkWhileEmpty()
	{
		AgeGateGG gate = OpenKeypad();
		Button ok = GameObject.Find("btnEnter").GetComponent<Button>();
		Assert.False(ok.interactable);
		// OK starts disabled, and clicking it with no digits opens no dialog and leaves the first
		// launch pending.
		Click("btnEnter");
		Assert.True(AgeGateGG.FirstTimeLauchGame);
		Assert.Null(UnityEngine.Object.FindObjectOfType<DialogConfirmation>());

		foreach (string digit in new[] { "0", "1", "2", "3" })
		{
			Click("btn" + digit);
		}
		// Pressing 0, 1, 2 and 3 gives "12": the leading 0 is dropped, and the 3 finds the field
		// already full at two digits.
		Assert.Equal("12", gate.inputField.text);
		Assert.True(ok.interactable);
		Click("btnx");
		Click("btnx");
		Assert.False(ok.interactable);
		Assert.False(GameObject.Find("btnx").GetComponent<Button>().interactable);

		Click("maleToggle");
		Click("femaleToggle");
		Assert.False(GameObject.Find("maleToggle").GetComponent<Toggle>().isOn);
		Assert.True(GameObject.Find("femaleToggle").GetComponent<Toggle>().isOn);
	}

	[Fact]
	public void BirthDateTenYearsAgoIsStoredAndShowsTheMenu()
	{
		Start("AgeGate");
		EngineHost.Frame(1f / 30f);
		// This is ten years before today, so the player is exactly ten. If today is 29 February
		// and the target year has no such day, AddYears gives 28 February.
		DateTime birth = DateTime.Now.AddYears(-10);
		EnterBirthDate(birth.Day, birth.Month, birth.Year);
		Assert.Equal(birth.Year, PlayerPrefs.GetInt("key_age_year"));
		Assert.Equal(birth.Month, PlayerPrefs.GetInt("key_age_month"));
		Assert.Equal(birth.Day, PlayerPrefs.GetInt("key_age_day"));
		Assert.True(AgeGate.IsAgeAvaliable);
		Assert.NotNull(GameObject.Find("Menu"));
		EngineHost.Run(0.5f);
		Assert.Null(GameObject.Find("AgeGate"));
	}

	[Fact]
	public void InAGdprCountryThePlayButtonGivesConsentAndStartsAppsFlyer()
	{
		// DE sets a GDPR country. Start is called with no scene name, yet the birth-date panel
		// must appear within the RunUntil limit.
		AndroidDevice.Country = "DE";
		Start();
		Assert.True(RunUntil(() => GameObject.Find("btnAgeEnter") != null, 8));
		EngineHost.Frame(1f / 30f);
		DateTime birth = DateTime.Now.AddYears(-20);
		EnterBirthDate(birth.Day, birth.Month, birth.Year);
		Assert.DoesNotContain("AppsFlyer: init", EngineHost.Log);
		Click("btnPlay");
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<MainMenuScene>() != null && EngineHost.Log.Contains("AppsFlyer: init"), 3));
		Assert.True(GameConfigs.ConsentAccepted);
		Assert.False(GameConfigs.LegalReferenceUpdated);
	}

	[Fact]
	public void AnImpossibleOrTooRecentBirthDateClearsTheFields()
	{
		Start("AgeGate");
		EngineHost.Frame(1f / 30f);
		// 31 February exists in no year, and a birth date two years ago is too recent, so each
		// entry clears the fields.
		EnterBirthDate(31, 2, 2000);
		Assert.True(BirthDateCleared());
		DateTime birth = DateTime.Now.AddYears(-2);
		EnterBirthDate(birth.Day, birth.Month, birth.Year);
		Assert.True(BirthDateCleared());
		Assert.False(AgeGate.IsAgeAvaliable);
		Assert.Null(GameObject.Find("Menu"));
	}

	[Fact]
	public void APassedPanelGoesStraightToTheMenu()
	{
		// Setting the passed flag before the scene starts makes the panel give way to the menu
		// within the first frame.
		AgeGate.IsAgeAvaliable = true;
		Start("AgeGate");
		EngineHost.Frame(1f / 30f);
		Assert.Null(GameObject.Find("AgeGate"));
		Assert.NotNull(GameObject.Find("Menu"));
	}
}
