using System;
using System.Collections;
using UnityEngine;
using Zenject;
using CaldeZa;
using GooglePlayGames;

/// <summary>
/// Start-up and sign-in services: Google sign-in handed to the Phoenix server, the connection
/// check, the legal and country regulation downloads that decide the GDPR region, and the check
/// for a newer version of the game.
/// </summary>
public class ServicesManager : MonoBehaviour
{
	private const string KEY_HAS_SIGNED_IN_BEFORE = "key_has_signed_in_before";

	private static ServicesManager mInstance;

	[Inject]
	protected PhoenixSDK _phoenixSDK;

	[Inject]
	protected GameManager _gameManager;

	/// <summary>
	/// A single sign-on is pending for this run of the app; the main menu takes it once.
	/// </summary>
	public bool SingleSignOn = true;

	/// <summary>
	/// A server sign-in is running; ad loading waits for it.
	/// </summary>
	public bool isSigningServer = false;

	private bool isCountryRegulationRequested = false;
	private bool isForceUpdateChecked = false;

	public static ServicesManager Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType<ServicesManager>();
			}
			return mInstance;
		}
	}

	private PhoenixSDK Sdk
	{
		get
		{
			return MyClasses.MyUtilities.FindBeside(this, ref _phoenixSDK);
		}
	}

	/// <summary>
	/// The player signed in successfully on this device at least once.
	/// </summary>
	public bool hasSignedInBefore
	{
		get { return PlayerPrefs.GetInt(KEY_HAS_SIGNED_IN_BEFORE, 0) == 1; }
		private set { PlayerPrefs.SetInt(KEY_HAS_SIGNED_IN_BEFORE, value ? 1 : 0); PlayerPrefs.Save(); }
	}

	void Awake()
	{
		mInstance = this;
		PlayGamesPlatform.Activate();
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	void Start()
	{
		if (Sdk != null)
		{
			Sdk.onLegalReferenceDownloaded += OnLegalReferenceDownloaded;
			Sdk.onCountryRegulationIndexDownloaded += OnCountryRegulationIndexDownloaded;
		}
		StartCoroutine(CheckForNewVersion());
	}

	#region sign-in

	/// <summary>
	/// Whether the saved access token is still valid; with a callback the answer comes through it.
	/// </summary>
	public bool isAccessTokenValid(PhoenixSDK.OnSucceed<bool> cbresult = null)
	{
		if (Sdk == null)
		{
			if (cbresult != null)
			{
				cbresult(false);
			}
			return false;
		}
		return Sdk.isAccessTokenValid(cbresult);
	}

	/// <summary>
	/// Signs in with Google (with its sign-in screen when interactive) and hands the auth code to
	/// the Phoenix server. onDone always runs once, with true when the server accepted it.
	/// </summary>
	public void SignIn(Action<bool> onDone, bool interactive)
	{
		if (NetworkManager.Instance != null && !NetworkManager.Instance.IsConnect)
		{
			PhoenixDebug.Log("ACCOUNT", "SignIn - no connection");
			FinishSignIn(onDone, false);
			return;
		}
		if (Sdk == null)
		{
			PhoenixDebug.LogError("ACCOUNT", "SignIn - no PhoenixSDK");
			FinishSignIn(onDone, false);
			return;
		}

		isSigningServer = true;
		PhoenixDebug.Log("ACCOUNT", "SignIn - Google");
		PlayGamesPlatform.Instance.Authenticate((bool success) =>
		{
			if (!success)
			{
				PhoenixDebug.Log("ACCOUNT", "SignIn - Google sign-in failed");
				FinishSignIn(onDone, false);
				return;
			}
			string authCode = PlayGamesPlatform.Instance.GetServerAuthCode();
			if (string.IsNullOrEmpty(authCode))
			{
				PhoenixDebug.Log("ACCOUNT", "SignIn - no auth code");
				FinishSignIn(onDone, false);
				return;
			}
			Sdk.AuthenticateGG(authCode,
				(TokenResult token) =>
				{
					PhoenixDebug.Log("ACCOUNT", "SignIn - signed in to the server");
					hasSignedInBefore = true;
					OnServerSignedIn();
					FinishSignIn(onDone, true);
				},
				(int errorCode, string message) =>
				{
					PhoenixDebug.Log("ACCOUNT", "SignIn - server refused: " + errorCode + " " + message);
					FinishSignIn(onDone, false);
				});
		}, !interactive);
	}

	private void FinishSignIn(Action<bool> onDone, bool success)
	{
		isSigningServer = false;
		if (onDone != null)
		{
			onDone(success);
		}
	}

	/// <summary>
	/// After a sign-in the age given on this device goes to the server.
	/// </summary>
	private void OnServerSignedIn()
	{
		AccountManager account = AccountManager.Instance;
		if (account != null && account.UserAge >= 0)
		{
			account.UpdateUserAge(account.UserAge);
		}
	}

	/// <summary>
	/// The default sign-in callback: a signed-in player may be offered the cloud-save transfer.
	/// </summary>
	public void SelfSignInCallBack(bool success)
	{
		PhoenixDebug.Log("ACCOUNT", "SelfSignInCallBack - " + success);
		isSigningServer = false;
		if (success && AccountManager.Instance != null)
		{
			AccountManager.Instance.IsReadyToPromptForCloudSaveTransfer = true;
		}
	}

	#endregion

	#region connection

	/// <summary>
	/// Checks that hosts answer (NetworkManager) and hands the result to onResult.
	/// </summary>
	public IEnumerator checkInternetConnection(Action<bool> onResult)
	{
		bool done = false;
		bool connected = false;
		if (NetworkManager.Instance == null)
		{
			done = true;
		}
		else
		{
			NetworkManager.Instance.CheckConnection((bool isConnected) =>
			{
				connected = isConnected;
				done = true;
			});
		}
		while (!done)
		{
			yield return null;
		}
		if (onResult != null)
		{
			onResult(connected);
		}
	}

	/// <summary>
	/// Shows the "no internet" dialog; retry runs retryAction.
	/// </summary>
	public void showConnectionError(Action<string> retryAction = null)
	{
		GameManager gm = GetGameManager();
		if (gm == null)
		{
			PhoenixDebug.LogError("ACCOUNT", "showConnectionError - no GameManager");
			return;
		}
		gm.CreateNoInternetDialog(string.Empty, retryAction);
	}

	private GameManager GetGameManager()
	{
		return MyClasses.MyUtilities.FindBeside(this, ref _gameManager);
	}

	#endregion

	#region legal and country regulation

	/// <summary>
	/// Downloads the legal index; a new legal version asks for consent again.
	/// </summary>
	public void CheckForLegalReferenceUpdate()
	{
		if (Sdk != null)
		{
			Sdk.DownloadLegalReferenceFromServer();
		}
	}

	/// <summary>
	/// Downloads the country regulation file; GameConfigs.UpdateGDPR reads it once it is written.
	/// </summary>
	public void DownloadCountryRegulationIndex()
	{
		if (Sdk == null)
		{
			return;
		}
		isCountryRegulationRequested = true;
		Sdk.DownloadCountryRegulationIndexFromServer();
	}

	/// <summary>
	/// Downloads the country regulation again when the legal index said it changed and it was not
	/// asked for yet; otherwise recomputes the GDPR region from the stored file.
	/// </summary>
	public void CheckForCountryRegulationUpdate()
	{
		if (GameConfigs.CountryRefenrenceUpdated && !isCountryRegulationRequested
			&& NetworkManager.Instance != null && NetworkManager.Instance.IsConnect)
		{
			DownloadCountryRegulationIndex();
			return;
		}
		GameConfigs.UpdateGDPR();
		// Each finished start-up step moves the splash loading bar.
		GameConfigs.countProcessInit++;
	}

	private void OnLegalReferenceDownloaded(string data)
	{
		GameConfigs.countProcessInit++;
	}

	private void OnCountryRegulationIndexDownloaded(string data)
	{
		GameConfigs.countProcessInit++;
		isCountryRegulationRequested = false;
		// The new file is in place once it exists; a failed download leaves the flag for next time.
		if (System.IO.File.Exists(GameConfigs.SETTING_PATH + "/country_regulation.txt"))
		{
			GameConfigs.CountryRefenrenceUpdated = false;
		}
	}

	#endregion

	#region force update

	/// <summary>
	/// At start-up, once connected, asks the server whether this version is outdated and keeps the
	/// answer in PlayerPrefs, where the main menu looks for it.
	/// </summary>
	private IEnumerator CheckForNewVersion()
	{
		while (NetworkManager.Instance == null || !NetworkManager.Instance.IsConnect || Sdk == null)
		{
			yield return new WaitForSeconds(1f);
		}
		if (isForceUpdateChecked)
		{
			yield break;
		}
		isForceUpdateChecked = true;
		PhoenixDebug.Log("PHX", "CheckForNewVersion - version " + GameConfigs.GameClientVersion);
		Sdk.onCheckNewVersionAvaiable(GameConfigs.gameKey, GameConfigs.GameClientVersion, PhoenixSDK.PlatformOS.Android,
			(ForceUpdateResponse response) =>
			{
				bool newVersion = response != null && (response.isNewVersion || response.forceUpdate);
				PhoenixDebug.Log("PHX", "CheckForNewVersion - new version available: " + newVersion);
				PlayerPrefs.SetInt(DialogForceUpdate.KEY_IS_NEW_VERSION_AVAILABLE, newVersion ? 1 : 0);
				PlayerPrefs.Save();
			},
			(int errorCode, string message) =>
			{
				PhoenixDebug.LogError("PHX", "CheckForNewVersion failed: " + errorCode + " " + message);
			});
	}

	#endregion
}
