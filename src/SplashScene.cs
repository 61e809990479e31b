/*
 * Drives the splash scene. On enable it waits for the base class's gameManager, registers itself
 * there and starts ads when GDPR consent allows. Start requests legal and regulation checks,
 * queues notification registration outside GDPR regions, and counts one init step in
 * GameConfigs.countProcessInit, which the loading slider reads. Once
 * GameConfigs.isInitGameCompleted turns true, ContinueToMainMenu opens either the main menu or the
 * age gate.
 */
using UnityEngine;
using System.Collections;
using Zenject;
using MyClasses;

public class SplashScene : BaseGameScene {
	public GameObject showLog;

	private const string key_game_loaded = "key_game_loaded";
	private bool shouldAskForLocationPermission = true;
    private bool locationAccessGranted;
    [Inject] protected AdsManager _adManager;
    private int countProcess;
	void OnEnable ()
	{
        PhoenixDebug.Initialise();
        StartCoroutine(doEnableAfterInit()); 
    }
    IEnumerator doEnableAfterInit()
    {
        // gameManager can still be null when the scene is enabled, so this polls once per frame
        // until it is set.
        while (gameManager == null)
            yield return null;
        Debug.LogError("wait init phoenix install ");
        gameManager.SplashScene = this;
        shouldAskForLocationPermission = PlayerPrefs.GetInt("KEY_SHOULD_ASK_FOR_LOCATION_PERMISSION", 1) == 1;
        showLog.SetActive(false);
        // Ads start outside GDPR regions, or inside one only on a launch after the first where
        // consent was accepted.
        if (!GameConfigs.IsInGDPRRegion || (!GameConfigs.FirstLaunch && GameConfigs.IsInGDPRRegion && GameConfigs.ConsentAccepted))
        {
            CallActionDelay(() =>
            {
                InitialiseAds();
            },0.05f);
           
        }
    }

	void Start ()
	{
        if (NetworkManager.Instance.IsConnect)
        {
            ServicesManager.Instance.CheckForLegalReferenceUpdate();
            ServicesManager.Instance.DownloadCountryRegulationIndex();
        }

        CallActionDelay(
			()=>{
				ServicesManager.Instance.CheckForCountryRegulationUpdate();
                // This is nested inside the first delayed call, so registration is queued only
                // after the regulation update check has been requested.
                CallActionDelay(() =>
                {
                    if (!GameConfigs.IsInGDPRRegion)
                    {
                        FindObjectOfType<PushNotificationManager>().RegisterForNotification();
                    }
                },0.4f);
			}
		,0.3f);


        locationAccessGranted = AndroidPermissionGranter.IsPermissionGranted(AndroidPermissionGranter.Permission.ACCESS_COARSE_LOCATION);

		GameConfigs.countProcessInit ++;

		StartCoroutine(processData());
	}

    public void InitialiseAds()
    {
        if (!_adManager.IsAdsManagerInited)
        {
            _adManager.InitAndPreload();

            if (GameConfigs.FirstLaunch == false)
            {
                CallActionDelay(() =>
                {
                    _adManager.LoadXPromotion();
                    // Loading the cross promotion counts as a second init step, and it is skipped
                    // on a first launch.
                    GameConfigs.countProcessInit++;
                }, 0.05f);
            }
        }
    }

	IEnumerator processData()
	{
        yield return new WaitUntil (() => 
		    {
                return GameConfigs.isInitGameCompleted == true;
		    }
		);

		ContinueToMainMenu();
	}

	public void ShowLocationSettingsInstruction()
	{
		PhoenixDebug.Log ("PERMISSION", "SHOW INSTRUCTION");
		var key = "_LOCATION_ENABLE_PERMISSIONS";
		string message = string.Format (MyLocalizationManager.LoadKey (key), Application.productName);
		gameManager.CreateConfirmationDialog(string.Empty
	    	, message
	    	, false
			,ContinueToMainMenu
	    );
	}
	public void ContinueToMainMenu (string data = "")
    {
        string sceneName = "MainMenu";

        if (!GameConfigs.IsInGDPRRegion)
        {
            FindObjectOfType<SceneOpener>().OpenScene(sceneName);
        }
        else
        {
            // Inside a GDPR region, the age gate opens when the legal reference changed or consent
            // has not been accepted.
            if (GameConfigs.LegalReferenceUpdated || !GameConfigs.ConsentAccepted)
            {
                FindObjectOfType<SceneOpener>().OpenScene("AgeGate");
            }
            else
            {
                FindObjectOfType<SceneOpener>().OpenScene(sceneName);
            }
        }
    }
}
