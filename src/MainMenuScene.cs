/*
 * Drives the game's main menu. Start scales the layout for narrow screens, then either shows a
 * forced-update dialog and stops, or starts the ad, sign-in and first-launch flows as coroutines.
 * Update then polls every frame for the back key, Tab language cycling, the cloud-save prompt,
 * social-policy changes and the timed news check. Button handlers share two guards, a showing
 * full-screen cross-promo and lockAllButtons, and open dialogs through the game manager's dialog
 * opener. The remove-ads purchase runs purchaseItem, OnPurchaseSuccessed or OnPurchaseFailed,
 * FinishedPurchase, ClampUserRole and ClampUserRoleCallback, with the static
 * GameManager.mLoadingDialog as the one shared busy indicator.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenject;
using UnityEngine.UI;
using MyClasses;
using CaldeZa;
using OnePF;

/// <summary>
/// Members used here but not declared here, such as canvas, gameManager, sceneController, dStack,
/// IsForeground, GameSceneComponent, CallActionDelay, isCallingShowDialogUpdate and
/// dialogForceUpdateNewVersion, are inherited from BaseGameScene or its ancestors.
/// </summary>
public class MainMenuScene : BaseGameScene
{
	/// <summary>
	/// Zenject fills these injected fields. Start falls back to AccountManager.Instance when
	/// _accManager is null, and Invite_Social looks up _facebookManager by object name when it is
	/// null.
	/// </summary>
	[Inject]
	protected AnalyticsManager _analyticsManager;
	[Inject]
	protected AdsManager _adManager;
	[Inject]
	protected AccountManager _accManager;
	[Inject]
	protected WebviewManager _webviewManager;
	[Inject]
	protected FacebookManager _facebookManager;
	[Inject]
	protected GameInputController _inputController;
	[NonSerialized]
	public bool hideDorbetorForever = false;

	/// <summary>
	/// This field is not injected. Start assigns it from ServicesManager.Instance before it starts
	/// the coroutines that read it, WaitThenSignInGenesis and WaitThenLoadAllAds.
	/// </summary>
	protected ServicesManager _servicesManager;

	/// <summary>
	/// ShowNativeBanner sets this flag and HideNativeBanner clears it. CRRefreshNativeAds and
	/// RefreshBanner reload the banner only while it is true.
	/// </summary>
	public bool isShowingNativeBanner;
	/// <summary>
	/// Debounce flag. Most handlers set it and clear it 0.2 s later through CallActionDelay. In the
	/// no-ads flow, removeAds clears it instead, so it stays set across a sign-in of any length.
	/// </summary>
	public bool lockAllButtons;
	/// <summary>
	/// WaitThenLoadAllAds sets this to true just before it tests it as one of the conditions for
	/// showing the main-menu cross-promotion.
	/// </summary>
	public bool isReadyToShowXPromo;

	public BaseGameDialog prefabAgeGate;

	public BaseGameDialog prefabSetting;
	public BaseGameDialog prefabEmail;
	public BaseGameDialog prefabLeaderBoard;
	public BaseGameDialog prefabStartGame;
	public BaseGameDialog prefabSaveLoad;
	public BaseGameDialog prefabSignIn;
	public BaseGameDialog prefabRemoveAds;
	public BaseGameDialog prefabRemoveAdsInBundle;
	public BaseGameDialog prefabDorbetorForever;
	public BaseGameDialog prefabSubscribeNews;
	public BaseGameDialog prefabDialogControl;
	public BaseGameDialog prefabDialogControllerMapping;
	public BaseGameDialog prefabDialogGraphicSettings;
	public BaseGameDialog prefabDialogCredits;
	public SceneOpener sceneOpener;

	public GameObject webviewNews;
	public GameObject signUpButton;

	public Image leaderboardIcon;
	public Text settingsText;
	public Text leaderboardText;
	public GameObject alertNoAds;
	public GameObject alertNews;
	public Text noAdText;
	public Text newsText;
	public GameObject goBackButtonOnScene;

	private DialogDorbetorForever dialogDorbetorForever;
	private GameObject webViewIconLoading;
	private RectTransform webViewRectTrans;
	private DialogLoading dialogLoadingSync;
	private DialogConfirmation dialogNoAdsPurchaseSuccess;
	private DialogConfirmation dialogRemoveAdConfirmed;
	/// <summary>
	/// Built once, on the first opening of settings, and reused by every later opening.
	/// </summary>
	private List<EnumCollection.SettingsType> enabledSettingsTypeList;
	/// <summary>
	/// Snapshot of AgeGatePolicy.IsSocialNetworksAvailable. Update compares the live value against
	/// it, so the leaderboard button is refreshed only when the value changes.
	/// </summary>
	private bool isLastSocialAvailable = false;
	/// <summary>
	/// Time.time at which the next news reload is allowed. OnEnable sets it 0.5 s ahead, and each
	/// reload moves it 120 s ahead.
	/// </summary>
	private float timeUpdateAlert;
	private const string key_game_loaded = "key_game_loaded";
	private const string key_age_avaliable = "key_age_avaliable";
	private const string key_email_filled = "key_email_filled";
    /// <summary>
    /// Stored as an int in PlayerPrefs, with 1 for true and 0 for false. Any positive stored value
    /// reads as true, and a missing key reads as false.
    /// </summary>
    public bool IsGameLoaded
    {
        get { return PlayerPrefs.GetInt(key_game_loaded, 0) > 0; }
        set { PlayerPrefs.SetInt(key_game_loaded, value ? 1 : 0); }
    }
    public bool IsAgeAvaliable
    {
        get { return PlayerPrefs.GetInt(key_age_avaliable, 0) > 0; }
        set { PlayerPrefs.SetInt(key_age_avaliable, value ? 1 : 0); }
    }
    /// <summary>
    /// Defaults to 1, so the no-ads badge counts as wanted until OnNoAdsButtonClicked stores 0.
    /// That value persists across launches.
    /// </summary>
    public bool IsNoAdsAlert
    {
        get { return PlayerPrefs.GetInt("no_ads_alert", 1) > 0; }
        set { PlayerPrefs.SetInt("no_ads_alert", value ? 1 : 0); }
    }
	private GameObject ageGatePanel;

	/// <summary>
	/// updateUI rescales and repositions these five buttons on narrow screens.
	/// </summary>
	[Header("GameObject Buttons")]
	public RectTransform go_btnA;
	public RectTransform go_btnB;
	public RectTransform go_btnC;
	public RectTransform go_btnD;
	public RectTransform go_btnStart;

	[Inject]
	private IAPManager iapManager;
	public Button btnNoAds;
	private DialogRemoveAds dialogRemoveAds;

	/// <summary>
	/// Unity calls Start once, after OnEnable. If the new-version flag is set, Start only launches
	/// the update dialog and returns. That early return skips ad and sign-in setup, the alerts, the
	/// sleep timeout, the cloud-save prompt flag, the deeplink event and the input re-enabling
	/// further down.
	/// </summary>
	void Start()
	{
		// Stored before updateUI runs, because updateUI logs this value.
		GameConfigs.scaleFactor=this.canvas.scaleFactor;
		updateUI();
		PhoenixDebug.LogError("PHX","scaleFactor = " + Screen.width + "::" + this.canvas.scaleFactor);
		leaderboardIcon.gameObject.SetActive(false);
		leaderboardText.text = MyLocalizationManager.LoadKey("_SETTINGS_CONTROL_SETTINGS");

		RectTransform leaderboardTextRectTransform = leaderboardText.gameObject.GetComponent<RectTransform>();
		// Centres the label horizontally and keeps its vertical position.
		leaderboardTextRectTransform.localPosition = new UnityEngine.Vector2(0, leaderboardTextRectTransform.localPosition.y);

		goBackButtonOnScene.SetActive(false);

		// The isCallingShowDialogUpdate check stops a second update-dialog coroutine from starting
		// while one is already in progress.
		if(PlayerPrefs.GetInt(DialogForceUpdate.KEY_IS_NEW_VERSION_AVAILABLE,0) == 1 && !isCallingShowDialogUpdate)
		{
			StartCoroutine(ShowDialogUpdateNewVersion());
			return;
		}
		else
		{
			// Ads are initialised on the first launch or whenever the ads manager reports that it
			// is not yet initialised.
			if(GameConfigs.FirstLaunch || !_adManager.IsAdsManagerInited)
			{
				StartCoroutine(InitialiseAds());
			}
				

			if (_servicesManager == null) _servicesManager = ServicesManager.Instance;

			// Created lazily here and in Update, so both callers can use it without depending on
			// which of them runs first.
			if (GameSceneComponent == null) GameSceneComponent = new GameSceneComponent(this);
			GameSceneComponent.UpdateNoAdsButton();
			GameSceneComponent.UpdateLeaderboardButton(); 

			// Sets the badges from the stored state before the first frame. Update keeps them
			// current after that.
			RefreshAlert();
			StartCoroutine(CheckAdsInitBeforeLoadAds());

			isLastSocialAvailable = AgeGatePolicy.IsSocialNetworksAvailable;

			if(gameManager == null)
				gameManager = FindObjectOfType<GameManager>();
			if (_accManager == null)
				_accManager = AccountManager.Instance;
			if(webViewRectTrans == null)
				webViewRectTrans = MyUtilities.FindChildObject(webviewNews, "NewsWebview").GetComponent<RectTransform>();
			if (webViewIconLoading == null)
				webViewIconLoading = MyUtilities.FindChildObject(webviewNews, "IconLoading");
            if (_webviewManager != null)
				_webviewManager.onEnableIconLoading = OnEnableIconLoading;
            
            // A pending single sign-on request is used only once. It is cleared here, and
            // isSigningServer is raised so that WaitThenLoadAllAds holds back while sign-in runs.
            if (_servicesManager.SingleSignOn == true)
            {
                _servicesManager.SingleSignOn = false;
				_servicesManager.isSigningServer = true;
                StartCoroutine(WaitThenSignInGenesis());
            }
				
			PhoenixDebug.Log("TAPDAQ", "FIRST TIME LAUNCH GAME: " + GameConfigs.FirstLaunch);
			StartCoroutine(WaitThenLoadAllAds());
			UpdateSignUpButtonVisibility();

			// Topic subscription runs as a coroutine on the Firebase manager's host, not on this
			// scene.
			if(PushNotificationManager.IsNotificationEnabled)
			{
				GameManager.FirebaseManager.StartCoroutine(GameManager.FirebaseManager.SubscribeTopics());
			}
		}
		Screen.sleepTimeout = SleepTimeout.NeverSleep; 

		// The cloud-save transfer prompt is armed only if the account is already authenticated at
		// Start. Update disarms it after the prompt has been shown once.
		_accManager.IsReadyToPromptForCloudSaveTransfer = _accManager.IsAuthenticated;

		// Invoke finds the method by its string name. If TriggerEventDeeplinking is renamed, this
		// call quietly does nothing.
		Invoke("TriggerEventDeeplinking", 2f);

        GameInputController.Instance.enabled = true;
        GameInputController.Instance.isEnableUpdate = true;
	}
	/// <summary>
	/// On screens narrower than an aspect of 1.7 (4:3 is 1.33, 16:9 is 1.78), the five buttons
	/// shrink to 75% and buttons B and C move apart and down. Offsets are written for a 1136x640
	/// reference and scaled with integer maths. For example, on a 2048x1536 screen, B moves left
	/// 30*2048/1136 = 54 and down 10*1536/640 = 24.
	/// </summary>
	void updateUI()
    {
        Debug.LogError("width="+Screen.width+":: height="+Screen.height+"::"+Camera.main.aspect+":"+GameConfigs.scaleFactor);
        if ( Camera.main.aspect <1.7f)
	    {
            Vector3 vec3 = Vector3.one*0.75f;
        	go_btnA.localScale = vec3;
        	go_btnB.localScale = vec3;
        	go_btnC.localScale = vec3;
        	go_btnD.localScale = vec3;
        	go_btnStart.localScale = vec3;

        	go_btnB.localPosition = new Vector3(go_btnB.localPosition.x - 30*Screen.width/1136, go_btnB.localPosition.y-10*Screen.height/640, 0);
        	go_btnC.localPosition = new Vector3(go_btnC.localPosition.x + 30*Screen.width/1136, go_btnC.localPosition.y-10*Screen.height/640, 0);
	    }
    }
    
	/// <summary>
	/// Polls every 0.5 s until both the ads manager and the MoPub SDK report that they are
	/// initialised. It then preloads the cross-promotion unless this is the first launch or it was
	/// already shown, hooks the banner-loaded callback, loads the banner and starts the refresh
	/// loop. This is the only place the refresh loop starts.
	/// </summary>
	private IEnumerator CheckAdsInitBeforeLoadAds()
	{
		while (_adManager.IsAdsManagerInited == false || MoPubAndroid.IsSdkInitialized==false)
		{
			yield return new WaitForSeconds(0.5f);
		}

		// Preload here
		if(!GameConfigs.FirstLaunch && !_adManager.isTapdaqXPromoShown)
			_adManager.LoadXPromotion();
		
		_adManager.onActionBannerLoadedEvent = onActionBannerLoadedEvent;
		LoadNativeBanner();
        StartCoroutine(CRRefreshNativeAds());
	}

    private void SetSoundMute()
    {
        MediaPlayerCtrl mpc = FindObjectOfType<MediaPlayerCtrl>();
        mpc.Pause();
    }

	/// <summary>
	/// Waits frame by frame until the cross-promotion has either loaded or been marked not
	/// completed. It then checks initialisation again, so InitAndPreload runs only if nothing
	/// initialised the ads during the wait.
	/// </summary>
	public IEnumerator InitialiseAds()
	{
		while (!GameConfigs.isLoadedCrossPromo && !GameConfigs.isNotCompletedCrossPromo)
            yield return null;
		
		if(!_adManager.IsAdsManagerInited)
			_adManager.InitAndPreload();
	}

	/// <summary>
	/// Invoked by name from Start, two seconds after the menu opens.
	/// </summary>
	private void TriggerEventDeeplinking()
	{
		EventManager.TriggerEvent("StartJoinOnlineMultiplayer");
	}

    /// <summary>
    /// The default "none" means no change. For any other code, the code is persisted and the ROM
    /// resource path is built from it; for example, "en" gives "ROMs/R_en".
    /// </summary>
    public void ChangeRomLanguage(string romCode = "none")
    {
        if (romCode != "none")
        {
            PlayerPrefs.SetString("key_rom_language", romCode);

            GameConfigs.selectedRomName = "ROMs/R_" + romCode;
            GameSave.Instance.CurrentSaveLanguage = romCode;

			PhoenixDebug.LogError("ROM", "ChangeRomLanguage ROM: " + GameConfigs.selectedRomName + "-romCode=" + romCode);
        }
    }

	/// <summary>
	/// Endless loop. While no banner is shown it checks once a second. Once a banner is showing, it
	/// waits 10 s and reloads. If the banner is hidden during those 10 s, RefreshBanner sees the
	/// cleared flag and does nothing.
	/// </summary>
	private IEnumerator CRRefreshNativeAds()
	{
		while(true)
		{
			while(!isShowingNativeBanner)
			{
				yield return new WaitForSeconds(1);
			}
			yield return new WaitForSeconds(10F);
			RefreshBanner();
		}
	}

	/// <summary>
	/// Unity calls this before Start and again each time the object is re-enabled. Each time it
	/// turns off the injected input controller and restarts the news-check timer.
	/// </summary>
	void OnEnable()
	{
		if(PhoenixDebug.tagsList == string.Empty)
			PhoenixDebug.Initialise();

        _inputController.enabled = false;

		// Schedules the first news check for half a second after enabling.
		timeUpdateAlert = Time.time + 0.5f;
		gameManager.MainMenuScene = this;
		// Making the button non-interactable also keeps its badge off, because RefreshAlert
		// requires btnNoAds.interactable.
		if (AccountManager.Instance.IsNoAdsVersion_All)
		{
            // Debate: hide bullet button noAd on MainMenu
			btnNoAds.interactable = false;
		}
	}

	void Update()
	{
		// The flag is checked on every frame, so the update dialog still appears if the flag is
		// set after Start has run.
		if (PlayerPrefs.GetInt(DialogForceUpdate.KEY_IS_NEW_VERSION_AVAILABLE,0) == 1 && !isCallingShowDialogUpdate)
		{
			StartCoroutine(ShowDialogUpdateNewVersion());
		}
		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Cancel"))
        {
			OnBackButtonPressed();
        }

		// Tab moves to the ROM language after the stored one and wraps around at the end. For
		// example, with [a, b, c] and "c" stored, the index becomes 3, which is past the end, so
		// it resets to 0 and selects "a". If nothing is stored or the stored value is not in the
		// list, index 0 is used.
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			int length = GameConfigs.romLanguages.Length;
			string defaultLanguageName = string.Empty;
			defaultLanguageName = PlayerPrefs.GetString("key_rom_language", defaultLanguageName);


			int defaultIndex = 0;
			for (int i = 0; i < length; i++)
			{
				if (GameConfigs.romLanguages[i].Equals(defaultLanguageName))
				{
					defaultIndex = i;

					defaultIndex ++;

					if (defaultIndex > length - 1)
					{
						defaultIndex = 0;
					}
					break;
				}
			}

			defaultLanguageName = GameConfigs.romLanguages[defaultIndex];
			Debug.LogError("ROM language = " + defaultLanguageName);

			ChangeRomLanguage(defaultLanguageName);
		}
		// All five conditions must hold at once. The ready flag is cleared before the dialog is
		// created, so the prompt appears at most once per arming in Start.
		if (NetworkManager.Instance.IsConnect && _accManager.HasLocalSaveForReconnect && _accManager.IsAuthenticated && _accManager.IsPaidUser(GameConfigs.indexGame) && _accManager.IsReadyToPromptForCloudSaveTransfer)
		{
			PhoenixDebug.Log("ACCOUNT", "MainMenuScene - CLOUD SAVE TRANSFER");
			_accManager.IsReadyToPromptForCloudSaveTransfer = false;
			var titleText = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_TITLE_CONNECTION_DETECTED);
			var contentText = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_CONTENT_CONNECTION_DETECTED);
			var yesText = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_BUTTON_OK);
			var cancelText = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_BUTTON_CANCEL);

			gameManager.CreateYesNoDialog(string.Empty, titleText, contentText, yesText, cancelText, onClickSyncSave, null, true, true);
		}
		if (isLastSocialAvailable != AgeGatePolicy.IsSocialNetworksAvailable)
		{
			if (GameSceneComponent == null)
				GameSceneComponent = new GameSceneComponent(this);
			GameSceneComponent.UpdateLeaderboardButton();

			isLastSocialAvailable = AgeGatePolicy.IsSocialNetworksAvailable;
		}

		// While connected, news reloads at most once every 120 s. While offline the timer is not
		// moved on, so the reload happens on the first connected frame after the deadline.
		if (Time.time > timeUpdateAlert
			&& NetworkManager.Instance.IsConnect)
		{
			timeUpdateAlert = Time.time + 120f;
			AccountManager.Instance.LoadNewsUpdate();
		}
		// Runs on every frame so the badges follow changes made anywhere else, such as a news load
		// or a purchase.
		RefreshAlert();
	}

	/// <summary>
	/// Back input is ignored while a full-screen cross-promotion shows or while buttons are locked,
	/// and each press locks buttons for 0.2 s. The branches are tried in priority order: close an
	/// open webview, then quit if a forced-update dialog exists, then ask to exit if the menu is
	/// foreground, and otherwise close the top dialog.
	/// </summary>
	public override void OnBackButtonPressed()
	{
		if(isShowingXPromoFullScreen())
		{
			return;
		}
		if (lockAllButtons)
		{
			return;
		}
		lockAllButtons = true;
		CallActionDelay(() => 
		{
			lockAllButtons = false;
		}, 0.2f);

		if (webviewNews != null && webviewNews.activeInHierarchy)
		{
			_webviewManager.Hide();
		}
		else if (dialogForceUpdateNewVersion != null)
		{
			// With a forced update pending, the menu cannot be used, so back leaves the
			// application.
			Application.Quit();
		}
		else if (IsForeground)
		{
			if(isShowingXPromoFullScreen()) {
				PTXPromo.m_fullScreenPlacement.CloseButtonClicked();
			}
			else
			{
				
				string titleDialog = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_TITLE_EXIT_GAME);
				string titleContent = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_CONTENT_EXIT_GAME);
				string titleYesButton = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_BUTTON_YES);
				string titleNoButton = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_BUTTON_NO);
				gameManager.CreateYesNoDialog(string.Empty, titleDialog, titleContent, titleYesButton, titleNoButton, onClickExit, null, true, true);
			}
		}
		else
		{
			CloseCurrentDialog(BaseGameDialog.BUTTON_ACTION_CLOSE);
		}
	}

	/// <summary>
	/// Unhooking the banner-loaded callback stops a load that finishes later from showing a banner
	/// for a scene that is no longer active. The main-menu banner slot is then destroyed.
	/// </summary>
	void OnDisable()
	{
		HideNativeBanner();
		_adManager.onActionBannerLoadedEvent = null;
		_adManager.DestroyBanner(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX);
	}

	/// <summary>
	/// On resume, the banner returns only when the dialog stack is empty, so it never covers an
	/// open dialog.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			HideNativeBanner();
		}
		else
		{
			if(dStack.Count == 0)
			{
				PhoenixDebug.Log("Ads", "Show banner ads at mainmenu true");
				ShowNativeBanner();
			}
			else
			{
				HideNativeBanner();
			}
		}
	}
	/// <summary>
	/// Works through Unity's Android Java bridge. It first sends the task to the background and
	/// then kills the current process by its pid. The data argument is ignored.
	/// </summary>
	void onClickExit(string data)
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		activity.Call<bool>("moveTaskToBack", true);
		
		AndroidJavaClass process = new AndroidJavaClass("android.os.Process");
		int pid = process.CallStatic<int>("myPid");
		process.CallStatic("killProcess", pid);
	}
	/// <summary>
	/// With a valid access token, the save/load dialog opens in "uploadLocalSave" mode. Without
	/// one, sign-in starts instead.
	/// </summary>
	private void onClickSyncSave(string data)
	{
		if (ServicesManager.Instance.isAccessTokenValid(null))
		{
			gameManager.DIALOG_OPENER.OpenDialog(prefabSaveLoad, "uploadLocalSave");
		}
		else
		{
			PhoenixDebug.Log("ACCOUNT", "MainMenuScene - onClickSyncSave");
			ServicesManager.Instance.SignIn(ServicesManager.Instance.SelfSignInCallBack, true);
		}
	}

	/// <summary>
	/// The first click clears the persisted no-ads badge for good. When offline, the no-internet
	/// dialog retries through this same handler. When online, buttons stay locked until removeAds
	/// runs, either directly or as the sign-in callback.
	/// </summary>
	public void OnNoAdsButtonClicked(string data)
	{
		if(isShowingXPromoFullScreen())
		{
			return;
		}
		if (lockAllButtons)
		{
			return;
		}

		IsNoAdsAlert = false;
		RefreshAlert();
		
		if (!NetworkManager.Instance.IsConnect)
		{
			gameManager.CreateNoInternetSignInRequiredDialog(OnNoAdsButtonClicked, null, null, this);
		}
		else
		{
			lockAllButtons = true;
			if (!_accManager.IsAuthenticated)
            {
				ServicesManager.Instance.SignIn(removeAds, true);
			}
			else
            {
				removeAds(true);
			}
		}
	}
	
	/// <summary>
	/// Counts the games flagged in isProductionAllowed. If that count is zero, a store error is
	/// shown instead of the remove-ads dialog. If ads are already removed for all games, nothing
	/// opens.
	/// </summary>
	void removeAds(bool success)
	{
		lockAllButtons = false;
		
		int numberOfBuiltGame = 0;
        for (int i = 0; i < AccountManager.isProductionAllowed.Length; i++)
        {
            if (AccountManager.isProductionAllowed[i])
            {
                numberOfBuiltGame ++;
            }
        }

        if (numberOfBuiltGame == 0)
        {
            gameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey(MyLocalizationManager.IAP_ERROR_TITLE),
                                                 MyLocalizationManager.LoadKey(MyLocalizationManager.IAP_ERROR_CONTENT));
        }
        else
		{
			if (!AccountManager.Instance.IsNoAdsVersion_All)
			{
				dialogRemoveAds = gameManager.DIALOG_OPENER.OpenDialog(prefabRemoveAds) as DialogRemoveAds;
				dialogRemoveAds.setRemoveAdsAction(RemoveAdsThisGame);
				dialogRemoveAds.RemoveAdsAllGames = RemoveAdsAllGames;
			}
        }
	}

	/// <summary>
	/// Opens the settings dialog and passes it the menu's background music, the localised title and
	/// the list of enabled settings types.
	/// </summary>
	public void OnBtnSettingsClicked()
	{
		if(isShowingXPromoFullScreen()) {
			return;
		}
		DialogSettings dialog = gameManager.DIALOG_OPENER.OpenDialog(prefabSetting) as DialogSettings;
		dialog.CanBeClosedIndirectly = false;// fix for the edit text lose focus because is closed with back key
		if (dialog != null)
		{
			string title = MyLocalizationManager.LoadKey("_SETTINGS_TITLE");
			
			// The list is filled with every SettingsType value. The Contains check drops enum
			// members that share a numeric value, because Enum.GetValues returns each of them.
			if (enabledSettingsTypeList == null)
			{
				enabledSettingsTypeList = new List<EnumCollection.SettingsType>();
				foreach (EnumCollection.SettingsType settingsType in System.Enum.GetValues(typeof(EnumCollection.SettingsType)))
				{
					if(!enabledSettingsTypeList.Contains(settingsType))
						enabledSettingsTypeList.Add(settingsType);
				}
				
			}
			AudioClip bgMusic = FindObjectOfType<MainMenuAnimator>().backgroundMusic;
			dialog.Preconfigure(this, bgMusic, title, enabledSettingsTypeList);
			dialog.onBtnFBInvitedClicked = Invite_Social;
		}
		_analyticsManager.EmulationBoot();
	}

    /// <summary>
    /// Opens the keyboard controls dialog when the input mode is KEYBOARD, and the
    /// controller-mapping dialog for any other mode.
    /// </summary>
    public void OnBtnSocialClicked(string data)
    {
		if(isShowingXPromoFullScreen()) {
			return;
		}
		_analyticsManager.EmulationBoot();
		if (GameInputController.currentInputMode == GameInputController.InputMode.KEYBOARD)
		{
			gameManager.DIALOG_OPENER.OpenDialog(prefabDialogControl);
		}
		else
		{
			gameManager.DIALOG_OPENER.OpenDialog(prefabDialogControllerMapping);
		}
    }

	public void OnBtnEmailClicked()
	{
		_analyticsManager.EmulationBoot();
		gameManager.DIALOG_OPENER.OpenDialog(prefabEmail);
	}


	/// <summary>
	/// Routes Start in one of three ways: a paid local save offers resume or start over, a due
	/// rate-us prompt comes next, and otherwise the menu goes straight to choosing a save or game
	/// version. In every case the lock is released 0.2 s later, without waiting for the dialog that
	/// opened.
	/// </summary>
	public void OnBtnStartClicked()
	{
		if(isShowingXPromoFullScreen()) {
			return;
		}
		if (lockAllButtons)
		{
			return;
		}
		
		GameConfigs.isLoadedLogo = false;
		
		lockAllButtons = true;
		_analyticsManager.EmulationBoot();

		if (AccountManager.Instance.HasLocalSaveForReconnect && AccountManager.Instance.IsLocalPaidUser(GameConfigs.indexGame))
		{
			string titleMessage = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_TITLE_HAVE_LOCAL_SAVE_NO_INTERNET);
			string contentMessage = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_CONTENT_HAVE_LOCAL_SAVE_NO_INTERNET);
			string resumeText = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_BUTTON_RESUME);
			string startOverText = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_BUTTON_START_OVER);

			gameManager.CreateYesNoDialog(string.Empty, titleMessage, contentMessage, resumeText, startOverText,
				ResumeLocalSave, StartOver, true, true);
		}
		else if (gameManager.ShouldShowRateUsDialog(GameManager.RateUsPlacement.MainMenu))
		{
			var rateUsDialog = gameManager.CreateRateUsDialog(OpenAppStoreAndStartPhoenix, OpenFeedbackDialog, GoToActionPhase);
			rateUsDialog.onClosePopDialogAction = CloseRateUsDialog;
		}
		else
		{
			GoToActionPhase();
		}

		if (gameManager.SOUND_ENABLE)
		{
			AudioController.PlaySfx(SFX_ID.SELECT);
		}


		CallActionDelay(() => 
		{
			lockAllButtons = false;
		}, 0.2f);
	}

	/// <summary>
	/// Passes the "skip_ads" tag, which is the value StartNewGame checks before skipping the
	/// interstitial.
	/// </summary>
	void OpenAppStoreAndStartPhoenix(string data = null)
	{
		gameManager.OpenAppStore_Review();
		GoToActionPhase("skip_ads");
	}

	void CloseRateUsDialog(GameObject sender = null)
	{
		GoToActionPhase("from_rate_us_dialog");
	}

	/// <summary>
	/// If any save exists, the start-game dialog opens. Otherwise the version selector opens, and
	/// its confirm action starts a new game.
	/// </summary>
	void GoToActionPhase(string data = null)
	{
		if (GameSave.Instance.CountSave > 0)
		{
			gameManager.DIALOG_OPENER.OpenDialog(prefabStartGame, data);
		}
		else
		{
			DialogSelectGameVersion dialog = gameManager.DIALOG_OPENER.OpenDialog(gameManager.mPrefabDialogGameVersion, data) as DialogSelectGameVersion;
			dialog.confirmAction = StartNewGame;
		}
	}

	/// <summary>
	/// Both branches set single-player mode. The game starts at once when offline, when ads are
	/// removed for this game, or when the data is "skip_ads". In every other case an interstitial
	/// runs first, and the game starts from its dismissed callback.
	/// </summary>
	private void StartNewGame(string data = "")
	{
		if (!NetworkManager.Instance.IsConnect
			|| AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame)
			|| data == "skip_ads")
		{
			gameManager.ModePlay = GameManager.PlayingMode.Single;
			StartPhoenix();
		}
		else
		{
			gameManager.ModePlay = GameManager.PlayingMode.Single;
			ShowNewGameInterstitialAd();
		}
	}

	/// <summary>
	/// Both callbacks are attached before the show or load call, so they are in place when the ad
	/// events fire. When no ad has loaded yet, the game continues only after the ads manager later
	/// raises the dismissed event.
	/// </summary>
	public void ShowNewGameInterstitialAd(string data = null)
	{        
		_adManager.onActionInterstitialDismissedEvent = __OnStartGameInterstitialClosed;
		_adManager.onActionInterstitialShownEvent = __OnInterstitialShown;

		if (_adManager.IsInterstitialLoaded)
			_adManager.ShowInterstitial();
		else
		{
			PhoenixDebug.Log("ADS", "MainMenu INTERSTITIAL NOT LOADED, START CALLING IN FOREGROUND");
            _adManager.LoadInterstitial(true, true);
		}
	}
	/// <summary>
	/// Detaches itself so each show sends one view event.
	/// </summary>
	public void __OnInterstitialShown(string data = null)
	{
        _adManager.onActionInterstitialShownEvent = null;
        _analyticsManager.sendAppsFlyerAdViewEvent("successful_view", "launch_game", string.Empty, 
		AnalyticsManager.EAdType.interstitial.ToString(), AnalyticsManager.AdLocation.startNewGame.ToString());
	}

	/// <summary>
	/// Clears both callbacks before starting, so a late repeat of the event cannot start the game
	/// twice.
	/// </summary>
	public void __OnStartGameInterstitialClosed(string data = null)
	{
		_adManager.onActionInterstitialShownEvent = null;
        _adManager.onActionInterstitialDismissedEvent = null;
		gameManager.ModePlay = GameManager.PlayingMode.Single;
		StartPhoenix();
	}


	/// <summary>
	/// When offline, the no-internet dialog retries through this method. When online, the webview
	/// is moved to the last sibling so it draws on top. It then shows the contact link, hides the
	/// banner and displays the loading icon until OnCloseFeedbackDialog runs.
	/// </summary>
	void OpenFeedbackDialog(string data = null)
	{
		if (!NetworkManager.Instance.IsConnect)
		{
			gameManager.CreateNoInternetDialog(string.Empty, OpenFeedbackDialog);
		}
		else
		{
			webviewNews.transform.SetAsLastSibling();
			webviewNews.SetActive(true);
			_webviewManager.Show(_webviewManager.LinkContact, webViewRectTrans, true, true, false, OnCloseFeedbackDialog, null);
			HideNativeBanner();
			OnEnableIconLoading(true);
		}
		
		if (gameManager.SOUND_ENABLE)
		{
			AudioController.PlaySfx(SFX_ID.OPEN);
		}
	}

	/// <summary>
	/// After feedback is closed, the start flow goes on to choosing a save or version.
	/// </summary>
	void OnCloseFeedbackDialog()
	{
		if (webviewNews != null)
		{
			webviewNews.SetActive(false);
		}
		OnEnableIconLoading(false);
		if (gameManager.SOUND_ENABLE)
		{
			AudioController.PlaySfx(SFX_ID.CLOSE);
		}

        GoToActionPhase();
	}

	public void OnBtnSignUpPressed(string data = null)
	{
		if(isShowingXPromoFullScreen()) {
			return;
		}
		if (lockAllButtons) {
			return;
		}

		if (!NetworkManager.Instance.IsConnect)
		{
			GameManager.CreateNoInternetDialog(string.Empty, OnBtnSignUpPressed);
		}
		else
		{
			// The dialog is kept so that onSucceedSubscribeNews can close it.
			dialogSubscribe = GameManager.CreateSubscribeDialog(string.Empty, OnSubscribe);
		}
		
		CallActionDelay(() =>
			{
				lockAllButtons = false;
			}, 0.2f);
	}
	public void UpdateSignUpButtonVisibility()
	{
		if (AccountManager.Instance.IsUnderAge) 
		{
			signUpButton.SetActive(false);
		}
		else
		{
			signUpButton.SetActive(true);
		}
	}

	/// <summary>
	/// The cross-promotion pane shows only when start-up cross-promotion is enabled and the
	/// cross-promotion has not been flagged as not completed.
	/// </summary>
	public void UpdateMoreGamesButton()
	{
		CrossPromoManager crossPromo = FindObjectOfType<CrossPromoManager>();
		if (crossPromo != null)
			crossPromo.pane.gameObject.SetActive(AccountManager.Instance.ShowCrossPromotionOnStartUp && !GameConfigs.isNotCompletedCrossPromo);
		UpdateSignUpButtonVisibility();
	}

	/// <summary>
	/// Clears the new-news flag before opening the link in the system browser, so the news badge
	/// turns off at once.
	/// </summary>
	public void OnBtnNewsClicked(string data)
	{
		if(isShowingXPromoFullScreen()) {
			return;
		}
		_analyticsManager.EmulationBoot();
		AccountManager.Instance.IsNewNews = false;
		RefreshAlert();

		Application.OpenURL(_webviewManager.LinkNews);
		
		if (gameManager.SOUND_ENABLE)
		{
			AudioController.PlaySfx(SFX_ID.OPEN);
		}
	}

	/// <summary>
	/// Clearing the interstitial dismissed callback means an ad closed after this point cannot call
	/// StartPhoenix a second time.
	/// </summary>
	public void StartPhoenix(string data = null)
	{
		PhoenixDebug.LogError("PHX", "START PHOENIX");
		StopMusic();
		HideNativeBanner();
		_adManager.onActionInterstitialDismissedEvent = null;
		sceneOpener.OpenScene("Loading");
	}

	/// <summary>
	/// Slot -1 holds the local reconnect save. Starting over deletes it and clears the current
	/// path, and clearing HasLocalSaveForReconnect stops the resume prompt from coming back.
	/// </summary>
	void StartOver(string data = null)
	{
		_accManager.HasLocalSaveForReconnect = false;
		GameSave.Instance.Delete(-1);
		GameSave.Instance.CurFilePath = null;
		gameManager.ModePlay = GameManager.PlayingMode.Single;
		StartPhoenix();
	}

	/// <summary>
	/// Resuming points the current save path at slot -1 instead of deleting it.
	/// </summary>
	void ResumeLocalSave(string data = null)
	{
		_accManager.HasLocalSaveForReconnect = false;
		GameSave.Instance.CurFilePath = GameSave.Instance.GetSlotPath(-1);
		gameManager.ModePlay = GameManager.PlayingMode.Single;
		StartPhoenix();
	}

	/// <summary>
	/// Waits until a current scene exists and then until the cross-promotion has settled, checking
	/// every 0.5 s. An account that has never signed in just clears isSigningServer. Otherwise the
	/// token is checked asynchronously and sign-in runs only if it is valid. The flag is cleared
	/// here only when the token is invalid.
	/// </summary>
	public IEnumerator WaitThenSignInGenesis()
	{
		while (sceneController.CurrentGameScene == null)
		{
			yield return new WaitForSeconds(0.5f);
		}
        while (!GameConfigs.isLoadedCrossPromo && !GameConfigs.isNotCompletedCrossPromo)
		{
            yield return new WaitForSeconds(0.5f);
		}

        if (_servicesManager.hasSignedInBefore == false)
        {
            _servicesManager.isSigningServer = false;
        }
        else
        {
            _servicesManager.isAccessTokenValid(delegate (bool b)
            {
                if (b)
                {
                    _servicesManager.SignIn(_servicesManager.SelfSignInCallBack, true);
                }
                else
                {
                    _servicesManager.isSigningServer = false;
                }
            });
        }
	}

	/// <summary>
	/// Holds back only while there is no current scene and sign-in is still running; if either
	/// condition ends, loading goes ahead.
	/// </summary>
	public IEnumerator WaitThenLoadAllAds()
	{
		while (sceneController.CurrentGameScene == null && _servicesManager.isSigningServer)
        {
			yield return new WaitForSeconds(0.2f);
		}

		// First launch: after 1 s, the DorbetorForever dialog and, if needed, the age gate open,
		// FirstLaunch is cleared, and both policies are enabled. The cross-promotion is marked as
		// shown 0.2 s later. That mark matters because ShowNativeBanner returns early while
		// isTapdaqXPromoShown is false.
		if (GameConfigs.FirstLaunch)
		{
			yield return new WaitForSeconds(1f);
			dialogDorbetorForever = gameManager.DIALOG_OPENER.OpenDialog(prefabDorbetorForever, "DorbetorForever") as DialogDorbetorForever;
            dialogDorbetorForever.SetupIAPManager(iapManager);
			dialogDorbetorForever.RemoveAdsThisGame = RemoveAdsThisGame;
			if (AgeGateGG.FirstTimeLauchGame) gameManager.DIALOG_OPENER.OpenDialog(prefabAgeGate, string.Empty);

			GameConfigs.FirstLaunch = false;

			AgeGatePolicy.IsSocialNetworksAvailable = true;
			AgeGatePolicy.IsAdsAvailable = true;
            CallActionDelay(() =>
			{
				_adManager.isTapdaqXPromoShown = true;
			}, 0.2f);
		}
		else
		{
			// When offline, the connection is checked again through NonPayerOffline. The
			// cross-promotion is shown only if it is ready and has not been shown yet.
			if(!NetworkManager.Instance.IsConnect)
			{
				NetworkManager.Instance.CheckConnection(NonPayerOffline, 2.5f);
			}
			isReadyToShowXPromo = true;
			if(_adManager.MPXPromoReady && isReadyToShowXPromo && !_adManager.isTapdaqXPromoShown)
			{
				_adManager.ShowXPromotion("MainMenu");
			}
		}
	}

    /// <summary>
    /// Method to wait for connecting online with non-payer user
    /// </summary>
    private void NonPayerOffline(bool online)
	{
		// The dialog appears only when the callback reports offline and the network manager agrees
		// that the device is disconnected.
		if((!online && !NetworkManager.Instance.IsConnect))
		{
			GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_BOOT_NO_INTERNET_TITLE"), MyLocalizationManager.LoadKey("_BOOT_NO_INTERNET_BODY"));
		}
	}

	/// <summary>
	/// Method should be called when resume to new scene or back from given ad;
	/// </summary>
	public void RefreshBanner()
	{
		// Reattaches the one-shot loaded callback before every reload, because
		// onActionBannerLoadedEvent detaches itself each time it runs.
		if(isShowingNativeBanner)
		{
			_adManager.onActionBannerLoadedEvent = onActionBannerLoadedEvent;
			LoadNativeBanner();
		}
	}

	/// <summary>
	/// One-shot: it detaches itself before deciding. The banner shows only when the scene is
	/// foreground and ads are not removed for this game; in every other case it is hidden.
	/// </summary>
	private void onActionBannerLoadedEvent(string arg)
	{
		_adManager.onActionBannerLoadedEvent = null;
		if(IsForeground)
		{
			PhoenixDebug.LogFormat("Check Show Native Banner {0} with indexGame {1}", AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame), GameConfigs.indexGame);
			if(AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame))
			{
				HideNativeBanner();
			}
			else
			{
				ShowNativeBanner();
			}
		}
		else
		{
			HideNativeBanner();
		}
	}

	/// <summary>
	/// Unlike OnBecomeForeground, this shows the banner again without checking the dialog stack.
	/// </summary>
	void OnCloseNews()
	{
		if (webviewNews != null)
		{
			webviewNews.gameObject.SetActive(false);
			if(!AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame))
				ShowNativeBanner();
		}
		OnEnableIconLoading(false);
		if(gameManager.SOUND_ENABLE)
		{
			AudioController.PlaySfx(SFX_ID.CLOSE);
		}
	}
	
	/// <summary>
	/// Banner rule: hide it when ads are removed for all games or for this game, and otherwise show
	/// it only with an empty dialog stack. Buttons are collected including inactive objects, but
	/// Selectables only from active ones. OnBecomeBackground disables only controls on active
	/// objects.
	/// </summary>
	public override void OnBecomeForeground()
	{
		base.OnBecomeForeground();
		if (AccountManager.Instance.IsNoAdsVersion_All)
		{
			GameSceneComponent.UpdateNoAdsButton();
			HideNativeBanner();
		}
		else if(AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame))
		{
			PhoenixDebug.Log("Ads", "Show banner ads at mainmenu false");
			HideNativeBanner();
		}
		else
		{
			if(dStack.Count == 0)
			{
				PhoenixDebug.Log("Ads", "Show banner ads at mainmenu true");
				ShowNativeBanner();
			}
			else
			{
				HideNativeBanner();
			}
		}
		Button[] btns = GetComponentsInChildren<Button>(true);
		for (int i = 0; i < btns.Length; i++)
		{
			btns[i].enabled = true;
		}
		Selectable[] selects = GetComponentsInChildren<Selectable>();
		for (int i = 0; i < selects.Length; i++)
		{
			selects[i].enabled = true;
		}
	}
	
	/// <summary>
	/// Hides the banner and disables every active Button and Selectable so input cannot reach the
	/// menu behind a dialog.
	/// </summary>
	public override void OnBecomeBackground()
	{
		base.OnBecomeBackground();
		HideNativeBanner();

		Button[] btns = GetComponentsInChildren<Button>();
		for (int i = 0; i < btns.Length; i++)
		{
			btns[i].enabled = false;
		}
        Selectable[] selects = GetComponentsInChildren<Selectable>();
        for (int i = 0; i < selects.Length; i++)
        {
            selects[i].enabled = false;
        }
	}
	/// <summary>
	/// The fallback depends on a scene object named exactly "GameCore(Clone)" that carries a
	/// FacebookManager.
	/// </summary>
	public void Invite_Social(GameObject sender = null)
	{
		if (_facebookManager == null)
			_facebookManager = UnityEngine.GameObject.Find("GameCore(Clone)").GetComponent<FacebookManager>();

		_facebookManager.OnInvite();
	}

	/// <summary>
	/// Toggles the webview loading spinner that Start looked up under webviewNews.
	/// </summary>
	void OnEnableIconLoading(bool status)
	{
		webViewIconLoading.SetActive(status);
	}

	#region IAPMANAGER

    /// <summary>
    /// gameIndex picks the SKU from SKU_REMOVEADS_ITEM. An existing loading dialog blocks a new
    /// purchase, so repeated taps do nothing while one is in progress. When offline, the retry goes
    /// back through OnNoAdsButtonClicked.
    /// </summary>
    public void RemoveAdsThisGame(int gameIndex)
	{
		if (!NetworkManager.Instance.IsConnect)
		{
			gameManager.CreateNoInternetSignInRequiredDialog(OnNoAdsButtonClicked, null, null, this);
		}
		else
		{
			if (global::GameManager.mLoadingDialog == null)
			{
				string skuRemoveAds = IAPManager.SKU_REMOVEADS_ITEM[gameIndex];
				purchaseItem(skuRemoveAds);
			}
		}
	}

	public void RemoveAdsAllGames()
	{
		if (!NetworkManager.Instance.IsConnect)
		{
			gameManager.CreateNoInternetSignInRequiredDialog(OnNoAdsButtonClicked, null, null, this);
		}
		else
		{
			if (global::GameManager.mLoadingDialog == null)
			{
				// The last entry in the SKU array is used for all games. For example, with four
				// entries, index 3 is used.
				string skuRemoveAds = IAPManager.SKU_REMOVEADS_ITEM[IAPManager.SKU_REMOVEADS_ITEM.Length - 1];
				purchaseItem(skuRemoveAds);
			}
		}
	}


	/// <summary>
	/// Any loading dialog already present is closed before the processing dialog opens with its
	/// button disabled. The subscription flag chooses which IAP call is made, and both calls report
	/// to the same two callbacks.
	/// </summary>
	public void purchaseItem(string productID, bool isSubscription = false)
	{
		PhoenixDebug.Log(PhoenixDebug.TAG_IAP,"purchaseItem CALLED");
		if (global::GameManager.mLoadingDialog != null)
		{
			global::GameManager.mLoadingDialog.FinishedLoading(string.Empty);
			global::GameManager.mLoadingDialog = null;
		}
		global::GameManager.mLoadingDialog = gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_PURCHASE_NO_ADS_PROCESSING));
		global::GameManager.mLoadingDialog.SetActiveButton(false);
		if (!isSubscription)
			iapManager.purchaseProduct(productID, OnPurchaseSuccessed, OnPurchaseFailed);
		else
			iapManager.purchaseSubscription(productID, OnPurchaseSuccessed, OnPurchaseFailed);
	}

	/// <summary>
	/// A null purchase just closes the loading dialog. Otherwise a fresh processing dialog opens,
	/// and FinishedPurchase closes it before it shows the success dialog.
	/// </summary>
	private void OnPurchaseSuccessed(Purchase purchaseInfo)
	{
		PhoenixDebug.Log(PhoenixDebug.TAG_IAP,"OnPurchaseSuccess CALLED");
		PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "OnPurchaseSuccessed: " + purchaseInfo);
		if (global::GameManager.mLoadingDialog != null)
		{
			global::GameManager.mLoadingDialog.FinishedLoading(string.Empty);
			global::GameManager.mLoadingDialog = null;
		}
		if (purchaseInfo != null)
		{
			global::GameManager.mLoadingDialog = gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_PURCHASE_NO_ADS_PROCESSING));
			global::GameManager.mLoadingDialog.SetActiveButton(false);
			FinishedPurchase(purchaseInfo);
		}
	}

	/// <summary>
	/// Sends purchase analytics when an analytics manager is present and updates the paying-status
	/// subscription. The success dialog calls ClampUserRole on both confirm and close, and its
	/// confirmData holds the SKU.
	/// </summary>
	void FinishedPurchase(Purchase purchaseInfo)
	{
		if (global::GameManager.mLoadingDialog != null)
		{
			global::GameManager.mLoadingDialog.FinishedLoading(string.Empty);
			global::GameManager.mLoadingDialog = null;
		}
		
		if (_analyticsManager != null)
		{
			_analyticsManager.BuyNoAdsAfPurchase(purchaseInfo, purchaseInfo.Sku, purchaseInfo.OrderId);
		}

		GameManager.FirebaseManager.SubscribeUserPayingStatus();

		string titleMessage = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_TITLE_PURCHASE_NO_ADS_SUCCESS);
		string contentMessage = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_CONTENT_PURCHASE_NO_ADS_SUCCESS);

		dialogNoAdsPurchaseSuccess = GameManager.CreateConfirmationDialog(string.Empty, titleMessage, contentMessage, null);
		dialogNoAdsPurchaseSuccess.confirmAction = ClampUserRole;
		dialogNoAdsPurchaseSuccess.closeAction = ClampUserRole;
		dialogNoAdsPurchaseSuccess.confirmData = purchaseInfo.Sku;
	}

	/// <summary>
	/// The loading dialog is always closed. A message containing "Item Already Owned"
	/// (case-sensitive) gets the already-owned dialog, and any other failure gets the generic store
	/// error.
	/// </summary>
	private void OnPurchaseFailed(int error, string message)
	{
		PhoenixDebug.LogError(PhoenixDebug.TAG_IAP, "OnPurchaseFailed: eror: " + error + " ; message: " + message);
		if (global::GameManager.mLoadingDialog != null)
		{
			global::GameManager.mLoadingDialog.FinishedLoading(string.Empty);
			global::GameManager.mLoadingDialog = null;
		}
		if(message.Contains("Item Already Owned"))
		{
			GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_TITLE_PURCHASE_NO_ADS_ERROR),
			MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_ALREADY_OWNED));
		}
		else
		{
			gameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey(MyLocalizationManager.IAP_ERROR_TITLE),
											 MyLocalizationManager.LoadKey(MyLocalizationManager.IAP_ERROR_CONTENT));
		}
	}

	/// <summary>
	/// Clears the selected SKU first. An empty or null id shows the cannot-buy dialog, an id
	/// containing "ERROR:" is shown as it is, and any other id follows the same success path as
	/// FinishedPurchase with the id as confirmData.
	/// </summary>
	private void _OnCheckPayment(string msg)
	{
		PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "_OnCheckPayment CALLED - PAYMENT ID: " + msg);
		iapManager.selectedSku = null;

		if (string.IsNullOrEmpty(msg))
		{
			GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_TITLE_PURCHASE_NO_ADS_ERROR),
				MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_CANT_BUY));
		}
		else if (msg.Contains("ERROR:"))
		{
			GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_TITLE_PURCHASE_NO_ADS_ERROR),
			msg);
		}
		else
		{
			GameManager.FirebaseManager.SubscribeUserPayingStatus();

			string titleMessage = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_TITLE_PURCHASE_NO_ADS_SUCCESS);
			string contentMessage = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_CONTENT_PURCHASE_NO_ADS_SUCCESS);

			dialogNoAdsPurchaseSuccess = GameManager.CreateConfirmationDialog(string.Empty, titleMessage, contentMessage, null);
			dialogNoAdsPurchaseSuccess.confirmAction = ClampUserRole;
			dialogNoAdsPurchaseSuccess.closeAction = ClampUserRole;
			dialogNoAdsPurchaseSuccess.confirmData = msg;
		}
	}

	/// <summary>
	/// Closes any loading dialog and tells an open DorbetorForever dialog about the purchase. It
	/// then passes the payment id to the account manager, shows a confirmation at once, saves
	/// PlayerPrefs and refreshes the ads state and badges. The dialog text depends on whether ads
	/// are now removed for all games.
	/// </summary>
	private void ClampUserRole(string paymentID)
	{
		PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "ClampUserRole: " + paymentID);
		if (global::GameManager.mLoadingDialog != null)
		{
			PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "ClampUserRole - GameManager.mLoadingDialog != null - CLOSING mLoadingDialog");
			global::GameManager.mLoadingDialog.FinishedLoading(string.Empty);
			global::GameManager.mLoadingDialog = null;
		}

		if(dialogDorbetorForever != null)
		{
			dialogDorbetorForever.PurchaseSuccess();
		}
		// The callback runs separately, and on success it replaces dialogRemoveAdConfirmed with
		// its own dialog.
		AccountManager.Instance.setKeyIsEnableLocalIAP(paymentID, ClampUserRoleCallback);

		string content = string.Empty;
		if (AccountManager.Instance.IsNoAdsVersion_All)
		{
			content = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_CONTENT_REMOVE_ADS_ALL_GAME);
		}
		else
		{
			content = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_CONTENT_REMOVE_ADS_THIS_GAME);
		}
		dialogRemoveAdConfirmed = GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey(MyLocalizationManager.REMOVE_ADS_TITLE), content, CloseAllDialogsAfterBuyingNoAdsSuccess);
		PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "Show DialogRemoveAdConfirmed");
		
		PlayerPrefs.Save();

		GameSceneComponent.UpdateAds(false);
		GameSceneComponent.UpdateNoAdsButton();
		RefreshAlert();
	}

	/// <summary>
	/// For an error, the code is the text after the last colon, so "ERROR:120" gives "120", which
	/// shows the already-in-use dialog. Any other code checks connectivity first and then reports
	/// through ClampUser_Error. On success, msg is used to look up the purchase, which is consumed
	/// if found.
	/// </summary>
	private void ClampUserRoleCallback(string msg)
	{
		PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "ClampUserRoleCallback.msg: " + msg);
		if (msg.Contains("ERROR:"))
		{
			string errCode = msg.Substring(msg.LastIndexOf(":") + 1);

			PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "Cannot upgrade User's Role");

			if(errCode == "120")
			{
				string titleMessage = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_TITLE_UPDATE_USER_ERROR_ALREADY_USE);
				string contentMessage = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_CONTENT_UPDATE_USER_ERROR_ALREADY_USE);

				GameManager.CreateConfirmationDialog(string.Empty, titleMessage, contentMessage);
			}
			else
			{
				StartCoroutine(ServicesManager.Instance.checkInternetConnection(ClampUser_Error));
			}
		}
		else
		{
			string content = string.Empty;
			if (AccountManager.Instance.IsNoAdsVersion_All)
			{
				content = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_CONTENT_REMOVE_ADS_ALL_GAME);
			}
			else
			{
				content = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_CONTENT_REMOVE_ADS_THIS_GAME);
			}
			
			var purchase = iapManager.GetPurchase(msg);
			if (purchase != null)
			{
				// CONSUMING ITEM ===============================================================
				PhoenixDebug.LogError(PhoenixDebug.TAG_IAP, "COMSUME ITEM ON CLAIM");
				OpenIAB.consumeProduct(purchase);
			}
			
			dialogRemoveAdConfirmed = GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey(MyLocalizationManager.REMOVE_ADS_TITLE), content, CloseAllDialogsAfterBuyingNoAdsSuccess);
			// This confirmation closes the dialogs beneath it, so the purchase dialogs go away
			// together.
			dialogRemoveAdConfirmed.ClosePreviousDialogs = true;

			GameSceneComponent.UpdateAds(false);
			GameSceneComponent.UpdateNoAdsButton();
			RefreshAlert();
		}
	}

	/// <summary>
	/// Acts on whichever confirmation was stored in dialogRemoveAdConfirmed most recently.
	/// </summary>
	private void CloseAllDialogsAfterBuyingNoAdsSuccess(string msg = "")
	{
		dialogRemoveAdConfirmed.OnCloseClicked("CLOSE_PREVIOUS_DIALOGS");
	}


	/// <summary>
	/// No connection shows the shared connection error. With a connection, the failure is reported
	/// as a restore-purchase error.
	/// </summary>
	private void ClampUser_Error(bool isConnected)
	{
		if (!isConnected)
		{
			ServicesManager.Instance.showConnectionError(null);
		}
		else
		{
			string titleMessage = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_TITLE_RESTORE_PURCHASE_ERROR);
			string contentMessage = MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_CONTENT_RESTORE_PURCHASE_ERROR);

			GameManager.CreateConfirmationDialog(string.Empty, titleMessage, contentMessage);
		}
	}

	#endregion

	/// <summary>
	/// The no-ads badge needs both an interactable button and the persisted alert flag. The news
	/// badge follows the account's new-news flag.
	/// </summary>
	public void RefreshAlert()
	{
		alertNoAds.SetActive(btnNoAds.interactable && IsNoAdsAlert);
		
		alertNews.SetActive(AccountManager.Instance.IsNewNews);
	}

	/// <summary>
	/// Checks for null before reading IsShowing, because the static placement may not exist yet.
	/// </summary>
	bool isShowingXPromoFullScreen()
	{
		return PTXPromo.m_fullScreenPlacement != null && PTXPromo.m_fullScreenPlacement.IsShowing;
	}
	/// <summary>
	/// Shows the banner only when the device is online, ads are not removed for this game, the
	/// cross-promotion is marked as shown and no full-screen cross-promotion is open. The flag is
	/// set only when the show call is actually made.
	/// </summary>
	public void ShowNativeBanner()
	{
		if (NetworkManager.Instance.IsConnect && !AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame))
		{
			PhoenixDebug.Log("ADS","Show banner ads ShowNativeBanner");
			if(!_adManager.isTapdaqXPromoShown || isShowingXPromoFullScreen()) {
				return;
			}
			PhoenixDebug.Log("ADS","Show banner ads ShowNativeBanner isTapdaqXPromoShown");
			isShowingNativeBanner = true;
			_adManager.ShowLoadedBanner(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX);
		}
	}

	/// <summary>
	/// Clears the flag on every call, even when no banner is showing, so the refresh loop stops
	/// reloading.
	/// </summary>
	public void HideNativeBanner()
	{
		isShowingNativeBanner = false;
		_adManager.HideLoadedBanner(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX);
	}

	public void LoadNativeBanner()
	{
		_adManager.LoadBanner(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX);
	}

	// SUBSCRIBE
	[Serializable]
	public class MailChimpResult
	{
		public string type;
		public string title;
		public string status;
		public string detail;
		public string instance;
	}

	[Serializable]
	public class MailChimpResultOK
	{
		public string id;
		public string email_address;
		public string unique_email_id;
		public string email_type;
		public string status;
		public string merge_fields;
		public string source;
		public string tags_count;
		public string tags;
		public string list_id;
		public string _links;
	}

	/// <summary>
	/// Set by OnBtnSignUpPressed and closed by onSucceedSubscribeNews.
	/// </summary>
	DialogSubscribeNews dialogSubscribe;
    void OnSubscribe(string data = null)
    {
		PlayerPrefs.SetInt(key_email_filled, 1);

		global::GameManager.mLoadingDialog = gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey(MyLocalizationManager.DIALOG_PURCHASE_NO_ADS_PROCESSING));
		global::GameManager.mLoadingDialog.SetActiveButton(false);

		_accManager.mPhoenixSDK.sendSubcriberMail(WWW.EscapeURL(data).Replace(".","%2E"),onSucceedSubscribeNews,onFailSubscribeNews);
	}
	/// <summary>
	/// Closes the loading dialog, records that the subscribe dialog should stay hidden from now on,
	/// and closes it.
	/// </summary>
	void onSucceedSubscribeNews(string status)
    {
		global::GameManager.mLoadingDialog.FinishedLoading(string.Empty);
		global::GameManager.mLoadingDialog = null;
		AccountManager.Instance.HasRequestedToHideSubscribeDialog = true;

		dialogSubscribe.OnCloseClicked(string.Empty);
	}
	/// <summary>
	/// Closes the loading dialog and shows the returned title in a confirmation dialog.
	/// </summary>
	void onFailSubscribeNews(string title, string detail)
    {
		global::GameManager.mLoadingDialog.FinishedLoading(string.Empty);
		global::GameManager.mLoadingDialog = null;
		gameManager.CreateConfirmationDialog(string.Empty, title, false);
	}
}
