using System;
using UnityEngine;
using Zenject;
using MyClasses;

/// <summary>
/// The game core on "GameCore(Clone)": knows the current scene, opens the common dialogs from its
/// prefabs, keeps the play mode and the sound setting, and drives the open dialogs each frame.
/// </summary>
public class GameManager : MonoBehaviour
{
	public enum PlayingMode
	{
		Single,
		Multiplayer_Online
	}

	public enum RateUsPlacement
	{
		MainMenu
	}

	internal const string KEY_SOUND_SETTING = "SoundSetting";
	private const string KEY_RATE_US_COUNT = "RateUsStartCount_";
	private const string KEY_RATE_US_DONE = "RateUsDone";
	// The rate-us prompt is offered on every third start until the player opened the store page.
	private const int RATE_US_EVERY_STARTS = 3;

	/// <summary>
	/// The one "processing..." dialog; callers finish it and set it to null before making another.
	/// </summary>
	public static DialogLoading mLoadingDialog;

	[Header("Dialog prefabs")]
	public DialogConfirmation mPrefabDialogConfirmation;
	public Dialog2Buttons mPrefabDialogYesNo;
	public DialogLoading mPrefabDialogLoading;
	public Dialog2Buttons mPrefabDialogNoInternet;
	public Dialog2Buttons mPrefabDialogNoInternetSignInRequired;
	public DialogSubscribeNews mPrefabDialogSubscribe;
	public DialogRateUs mPrefabDialogRateUs;
	public DialogForceUpdate mPrefabDialogForceUpdate;
	public BaseGameDialog mPrefabDialogGameVersion;

	[Inject]
	protected FirebaseManager firebaseManager;

	private DialogOpener dialogOpener;
	private BaseGameScene currentScene;
	// The scene whose first state was handed to the navigation handler.
	private BaseGameScene navigationScene;

	public DialogOpener DIALOG_OPENER
	{
		get
		{
			if (dialogOpener == null)
			{
				dialogOpener = new DialogOpener(this);
			}
			return dialogOpener;
		}
	}

	public MainMenuScene MainMenuScene { get; set; }
	public SplashScene SplashScene { get; set; }
	public PlayGameScene PlayGameScene { get; set; }
	public PlayingMode ModePlay { get; set; }

	public FirebaseManager FirebaseManager
	{
		get
		{
			return MyClasses.MyUtilities.FindBeside(this, ref firebaseManager);
		}
	}

	/// <summary>
	/// Sound effects and music are on (PlayerPrefs "SoundSetting", on by default).
	/// </summary>
	public bool SOUND_ENABLE
	{
		get { return IsSoundEnabled(); }
	}

	internal static bool IsSoundEnabled()
	{
		return PlayerPrefs.GetInt(KEY_SOUND_SETTING, 1) == 1;
	}

	internal static string StorePageUrl
	{
		get { return "market://details?id=" + Application.identifier; }
	}

	/// <summary>
	/// The scene script of the loaded scene; found again after a scene change.
	/// </summary>
	internal BaseGameScene CurrentScene
	{
		get
		{
			if (currentScene == null)
			{
				currentScene = FindObjectOfType<BaseGameScene>();
				if (currentScene != null)
				{
					currentScene.SetGameManager(this);
				}
			}
			return currentScene;
		}
		set { currentScene = value; }
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		if (dialogOpener == null)
		{
			dialogOpener = new DialogOpener(this);
		}
	}

	void Update()
	{
		BaseGameScene scene = CurrentScene;
		if (scene == null)
		{
			return;
		}
		// A new scene: its canvas (or its top dialog) becomes the navigation state.
		if (scene != navigationScene)
		{
			navigationScene = scene;
			scene.RefreshNavigation();
		}
		scene.UpdateDialogs();
	}

	#region dialogs

	/// <summary>
	/// A one-button dialog; OK runs confirmAction(data).
	/// </summary>
	public DialogConfirmation CreateConfirmationDialog(string data, string title, string content, Action<string> confirmAction = null)
	{
		DialogConfirmation dialog = DIALOG_OPENER.OpenDialog(mPrefabDialogConfirmation, data) as DialogConfirmation;
		if (dialog != null)
		{
			dialog.Setup(title, content, confirmAction, data, true);
		}
		return dialog;
	}

	/// <summary>
	/// A one-button dialog with a single text; when canBeClosed is false only OK closes it.
	/// </summary>
	public DialogConfirmation CreateConfirmationDialog(string data, string message, bool canBeClosed, Action<string> confirmAction = null)
	{
		DialogConfirmation dialog = DIALOG_OPENER.OpenDialog(mPrefabDialogConfirmation, data) as DialogConfirmation;
		if (dialog != null)
		{
			dialog.Setup(string.Empty, message, confirmAction, data, canBeClosed);
		}
		return dialog;
	}

	/// <summary>
	/// A two-button dialog: yes runs yesAction(data), no runs noAction(data), each closing the
	/// dialog when its flag is set; a close by the close button or the back key runs closeAction.
	/// </summary>
	public Dialog2Buttons CreateYesNoDialog(string data, string title, string content, string yesText, string noText,
		Action<string> yesAction, Action<string> noAction, bool closeOnYes = true, bool closeOnNo = true, Action<string> closeAction = null)
	{
		Dialog2Buttons dialog = DIALOG_OPENER.OpenDialog(mPrefabDialogYesNo, data) as Dialog2Buttons;
		if (dialog != null)
		{
			dialog.Setup(data, title, content, yesText, noText, yesAction, noAction, closeOnYes, closeOnNo, closeAction, true);
		}
		return dialog;
	}

	/// <summary>
	/// A spinner with a message. The back key does not close it; FinishedLoading does.
	/// </summary>
	public DialogLoading CreateLoadingDialog(string data, string message)
	{
		DialogLoading dialog = DIALOG_OPENER.OpenDialog(mPrefabDialogLoading, data) as DialogLoading;
		if (dialog != null)
		{
			dialog.SetMessage(message);
			dialog.CanBeClosedByPhysicalBackBtn = false;
		}
		return dialog;
	}

	/// <summary>
	/// "No internet": retry runs retryAction(data), cancel and a close run cancelAction(data).
	/// </summary>
	public Dialog2Buttons CreateNoInternetDialog(string data, Action<string> retryAction, Action<string> cancelAction = null, bool canBeClosed = true)
	{
		Dialog2Buttons dialog = DIALOG_OPENER.OpenDialog(mPrefabDialogNoInternet, data) as Dialog2Buttons;
		if (dialog != null)
		{
			dialog.Setup(data,
				MyLocalizationManager.LoadKey("_BOOT_NO_INTERNET_TITLE"), MyLocalizationManager.LoadKey("_BOOT_NO_INTERNET_BODY"),
				MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_BUTTON_OK), MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_BUTTON_CANCEL),
				retryAction, cancelAction, true, true, cancelAction, canBeClosed);
		}
		return dialog;
	}

	/// <summary>
	/// "Connection and sign-in required": retry runs retryAction, cancel runs cancelAction and a
	/// close runs closeAction (each with an empty string).
	/// </summary>
	public Dialog2Buttons CreateNoInternetSignInRequiredDialog(Action<string> retryAction, Action<string> cancelAction, Action<string> closeAction, bool canBeClosed)
	{
		Dialog2Buttons dialog = DIALOG_OPENER.OpenDialog(mPrefabDialogNoInternetSignInRequired, string.Empty) as Dialog2Buttons;
		if (dialog != null)
		{
			dialog.Setup(string.Empty,
				MyLocalizationManager.LoadKey("_BOOT_NO_INTERNET_TITLE"), MyLocalizationManager.LoadKey("_BOOT_NO_INTERNET_BODY"),
				MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_BUTTON_OK), MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_BUTTON_CANCEL),
				retryAction, cancelAction, true, true, closeAction, canBeClosed);
		}
		return dialog;
	}

	/// <summary>
	/// The newsletter dialog; OK hands the typed address to onSubscribe.
	/// </summary>
	public DialogSubscribeNews CreateSubscribeDialog(string data, Action<string> onSubscribe)
	{
		DialogSubscribeNews dialog = DIALOG_OPENER.OpenDialog(mPrefabDialogSubscribe, data) as DialogSubscribeNews;
		if (dialog != null)
		{
			dialog.Setup(onSubscribe);
		}
		return dialog;
	}

	/// <summary>
	/// The rate-us prompt: rate, feedback or later.
	/// </summary>
	public DialogRateUs CreateRateUsDialog(Action<string> onRate, Action<string> onFeedback, Action<string> onLater)
	{
		DialogRateUs dialog = DIALOG_OPENER.OpenDialog(mPrefabDialogRateUs, null) as DialogRateUs;
		if (dialog != null)
		{
			dialog.Setup(onRate, onFeedback, onLater);
		}
		return dialog;
	}

	internal DialogForceUpdate CreateForceUpdateDialog()
	{
		return DIALOG_OPENER.OpenDialog(mPrefabDialogForceUpdate, null) as DialogForceUpdate;
	}

	#endregion

	/// <summary>
	/// Counts the starts at this placement; true on every third one until the store page was opened.
	/// </summary>
	public bool ShouldShowRateUsDialog(RateUsPlacement placement)
	{
		if (mPrefabDialogRateUs == null || PlayerPrefs.GetInt(KEY_RATE_US_DONE, 0) == 1)
		{
			return false;
		}
		string key = KEY_RATE_US_COUNT + placement;
		int count = PlayerPrefs.GetInt(key, 0) + 1;
		PlayerPrefs.SetInt(key, count);
		return count % RATE_US_EVERY_STARTS == 0;
	}

	/// <summary>
	/// Opens the game's store page for a review; the prompt is not offered again.
	/// </summary>
	public void OpenAppStore_Review()
	{
		PlayerPrefs.SetInt(KEY_RATE_US_DONE, 1);
		PlayerPrefs.Save();
		Application.OpenURL(StorePageUrl);
	}
}
