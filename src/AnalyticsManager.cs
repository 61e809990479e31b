/*
 * Collects gameplay, session and ad analytics and forwards them to Firebase and AppsFlyer.
 * Firebase events go through _AddIntoFirebase into an in-memory queue, which _FlushFirebaseEvents
 * drains once five events are waiting, ten seconds after the last one was queued, or on pause, but
 * only after FirebaseManager reports initialisation. AppsFlyer events are sent at once. Sessions
 * are driven by three millisecond deadlines checked in Update: a minimum-length grace period, an
 * inactivity timeout that player actions push forward, and a short delay before the next session
 * starts. The session's start, end, pause time, save count and ID are kept in PlayerPrefs, so
 * doStart can resume or close the previous launch's session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

/*
* Firebase-Unity Proxy
* AppsFlyer Proxy
*/

public class AnalyticsManager : MonoBehaviour {

	/* -------------------------------- Enum ------------------------------ */
	public enum EEvent {
		//Firebase: Standard Event
		first_open					= 0,
		/// <summary>
		/// Numeric values are never sent. Only member names leave this class, through ToString and
		/// lowercasing, so renaming a member renames the event. Implicit values continue from the
		/// previous member, so app_reopen is 15 and game_update = 16 stays in sequence.
		/// </summary>
		in_app_purchase,

		//Firebase: Default events logged by the SDK
		user_engagement,
		session_start,
		app_update,
		app_remove,
		os_update,
		app_clear_data,
		app_exception,
		notification_foreground,
		notification_receive,
		notification_open,
		dynamic_link_firt_open,
		dynamic_link_app_open,
		dynamic_link_app_update,
		app_reopen,

		//Firebase: Custom events
		game_update				= 16,

		session_length			= 17,
		session_with_connectivity,
		session_without_connectivity,

		age_gate				= 20,
		emu_boot,
		leaderboard,

        //Ads
        ad_init					= 23,
		ad_complete,

		//others
		pause_start				= 25,
		pause_duration,
		saves_used				= 27,

		//ads
		ad_request				= 28,
		ad_impression			= 29,
		ad_banner_clicked		= 30,
		ad_interstitial_clicked = 31,
		ad_native_clicked		= 32,
        iap_no_ads = 33

    };

	/// <summary>
	/// Member names are used as keys in the event payload dictionaries.
	/// </summary>
	public enum EParam {
		ses_id					= 0,
		timestamp,
		age,
		sec_since_startup,
		num_sec,
		type,
		with_connectivity,
		app_version,
		num_save
	};

	/// <summary>
	/// In this class only soft_ver, fcm_token, user_id and sex are used as Firebase user property
	/// names.
	/// </summary>
	public enum EProperty {
        App_Version             = 0,
		Device_Model			= 1,
		Gender					= 2,
		Age						= 3,
		Interests				= 4,
		New						= 5,
		Established				= 6,
		OS_Version,
		user_id,
		fcm_token,
		soft_ver,
		sex
	};

	public enum EAdType {
        banner = 0,
        interstitial = 1,
        native = 2,
	    incent = 3
	}

    /// <summary>
    /// In this class only adImpression is sent as a location.
    /// </summary>
    public enum AdLocation
    {
        mainMenu = 0,
        adImpression = 1,
        saveSlot,
        loadSlot,
        rewind,
        startNewGame
    }
    /* -------------------------------- Struct ------------------------------ */
    public struct Event
    {
		/// <summary>
		/// Data is held by reference in the queue until the next flush, so a caller must not reuse
		/// the dictionary after queuing it.
		/// </summary>
		public EEvent Type;
		public Dictionary<string, string> Data;
	}



	/* -------------------------------- Var ------------------------------ */
	private const int 								EVENT_FLUSH_NUMBER				= 5;
	/// <summary>
	/// All durations here are in milliseconds, matching MyTime.CurrentUnixTime, as the /1000
	/// conversions to seconds elsewhere assume.
	/// </summary>
	private const long 								EVENT_FLUSH_TIME				= 10 * 1000; //10 seconds
	private const long 								SESSION_MIN_DURATION			= 10 * 1000; //10 seconds
	private const long 								SESSION_TIMEOUT_DURATION		= 30 * 60 * 1000; //30 mins

	/// <summary>
	/// One-shot guards that make AdInitialize, AdComplete and EmulationBoot report at most once per
	/// component instance.
	/// </summary>
	private bool									mIsAdInit						= false;
	private bool									mIsAdInitCompleted				= false;
	private bool									mIsEmulationBooted				= false;
	private GameManager								gameManager;
	/// <summary>
	/// Added as a component on first use in doStart.
	/// </summary>
	private AppsFlyerTrackerCallbacks appsFlyerTrackerCallbacks;

	//Caches
	public string CacheLastVersion {
		get
		{
			return PlayerPrefs.GetString ("LastVersion", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString ("LastVersion", value);
		}
	}

	public int CacheCountAppOpen {
		get
		{
			return PlayerPrefs.GetInt ("AppOpen", 0);
		}
		set
		{
			PlayerPrefs.SetInt ("AppOpen", value);
		}
	}

	public string CurrentSessionID {
		get
		{
			return PlayerPrefs.GetString ("SessionID", string.Empty);
		}
		set
		{
			PlayerPrefs.SetString ("SessionID", value);
		}
	}

	/// <summary>
	/// Longs are stored as strings because PlayerPrefs has no long setter. long.Parse throws if the
	/// stored text is not numeric, and the default "0" means no session is cached.
	/// </summary>
	public long CacheSessionStartTime {
		get
		{
			return long.Parse(PlayerPrefs.GetString ("SessionStart", "0"));
		}
		set
		{
			PlayerPrefs.SetString ("SessionStart", value.ToString());
		}
	}

	public long CacheSessionEndTime {
		get
		{
			return long.Parse(PlayerPrefs.GetString ("SessionEnd", "0"));
		}
		set
		{
			PlayerPrefs.SetString ("SessionEnd", value.ToString());
		}
	}

	public long CacheSessionPauseTime {
		get
		{
			return long.Parse(PlayerPrefs.GetString ("SessionPause", "0"));
		}
		set
		{
			PlayerPrefs.SetString ("SessionPause", value.ToString());
		}
	}

	public int CacheSessionCountSave {
		get
		{
			return PlayerPrefs.GetInt ("SessionSave", 0);
		}
		set
		{
			PlayerPrefs.SetInt ("SessionSave", value);
		}
	}

	/// <summary>
	/// The key text must stay as it is, or existing stored counts are no longer read. The value
	/// starts at 1 and is incremented in OnDestroy.
	/// </summary>
	public static int Session
	{
		get
		{
			return PlayerPrefs.GetInt ("FistSession", 1);
		}
		set
		{
			PlayerPrefs.SetInt ("FistSession", value);
		}
	}

	private List<Event> mListEvent = new List<Event>();
	/// <summary>
	/// -1 means the pause menu is not open.
	/// </summary>
	private long mPauseMenuOpenTime = -1;
	private long mFlushTargetTime = -1;
	/// <summary>
	/// Update checks these three in order. While the minimum deadline is set nothing else runs,
	/// then the end deadline governs, then the new-session deadline. SessionStart sets the minimum
	/// and end deadlines; SessionEnd clears both and sets the new-session one.
	/// </summary>
	private long mSessionTargetMinTime = -1;
	private long mSessionTargetEndTime = -1;
	private long mSessionTargetNewTime = -1;

	/* -------------------------------- Func ------------------------------ */
	void OnEnable () {
		// Start and every flush dereference gameManager, so a GameManager must exist in the scene
		// when this component is enabled.
		gameManager = FindObjectOfType<GameManager> ();
	}

    /// <summary>
    /// Builds FirebaseOptions through JNI and initialises the Firebase app only when getApps
    /// returns an empty list, so repeated calls never add a second app. This uses Android Java
    /// classes only.
    /// </summary>
    public void InitFirebaseApps()
    {
        string apiKey = "YOUR_FIREBASE_API_KEY";
        string senderId = "YOUR_GCM_SENDER_ID";
        string projectId = "YOUR_FIREBASE_PROJECT_ID";

        string appIdPro = "YOUR_FIREBASE_APP_ID";
       
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject options = new AndroidJavaObject("com.google.firebase.FirebaseOptions$Builder")
            .Call<AndroidJavaObject>("setApplicationId", appIdPro)
            .Call<AndroidJavaObject>("setApiKey", apiKey)
            .Call<AndroidJavaObject>("setGcmSenderId", senderId)
            .Call<AndroidJavaObject>("setProjectId", projectId);

       

        AndroidJavaClass firebaseAppClass = new AndroidJavaClass("com.google.firebase.FirebaseApp");
        var apps = firebaseAppClass.CallStatic<AndroidJavaObject>("getApps", activity);
        bool noAppsYet = apps.Call<bool>("isEmpty");

        if (noAppsYet)
        {
            firebaseAppClass.CallStatic<AndroidJavaObject>("initializeApp", activity, options.Call<AndroidJavaObject>("build"));
        }
    }

    void Start() {

        gameManager.FirebaseManager.CheckDepencies();

        StartCoroutine(doStart());
    }

    IEnumerator doStart() 
    {
        // The condition reduces to being in the region without accepted consent, so outside the
        // region the loop is skipped, and inside it polls every half second until consent is
        // given.
        while (GameConfigs.IsInGDPRRegion && !(GameConfigs.IsInGDPRRegion && GameConfigs.ConsentAccepted))
        {
            yield return new WaitForSeconds(0.5f);
        }

        if (appsFlyerTrackerCallbacks == null)
        {
            appsFlyerTrackerCallbacks = gameObject.AddComponent<AppsFlyerTrackerCallbacks>();
            
        }
        AppsFlyer.setIsDebug(false);


        // The AppsFlyer app ID is the application's bundle identifier.
        string appID = Application.identifier;
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID(appID);
    

        PhoenixDebug.Log("AppsFlyer initilise: AppID = " + appID);
		yield return null;

		PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] Start() ses_start=" + CacheSessionStartTime + " - ses_pause=" + CacheSessionPauseTime + " - ses_end=" + CacheSessionEndTime);

		// When the previous launch left a start, pause and end time and its end has passed, that
		// session is closed at its pause time and a fresh one begins. Example: start 1000000,
		// pause 1600000, end 2800000 and now 3000000 report 600 seconds. Otherwise the stored
		// start is resumed, and 0 starts from now.
		if (CacheSessionStartTime > 0 && CacheSessionPauseTime > 0 && CacheSessionEndTime > 0 && MyClasses.MyTime.CurrentUnixTime > CacheSessionEndTime) {
			SessionEnd (CacheSessionPauseTime);
			SessionStart (0);
		} else {
			SessionStart (CacheSessionStartTime);
		}

        // AppReOpen reads the Firebase token for user properties, so it waits for FirebaseManager
        // to report initialisation.
        while(gameManager.FirebaseManager.IsFBinit <= 0)
        {
            yield return new WaitForSeconds(0.5f);
        }
        AppReOpen();

        yield return null;
	}

	void Update () {
		long current = MyClasses.MyTime.CurrentUnixTime;
		if (mSessionTargetMinTime > 0) {
			if (current > mSessionTargetMinTime) {
				mSessionTargetMinTime = -1;
			}
		} else if (mSessionTargetEndTime > 0) {
			// A left click extends the session only in the timeout phase, not during the minimum
			// grace period.
			if (Input.GetMouseButtonDown (0)) {
				OnPlayerAction ();
			}

			if (current > mSessionTargetEndTime) {
				SessionEnd ();
			}
		} else if (mSessionTargetNewTime > 0 && current > mSessionTargetNewTime) {
			SessionStart ();
		}

		//Check Flush
		if (mFlushTargetTime > 0 && current > mFlushTargetTime) {
			_FlushFirebaseEvents ();
		}
	}

	void OnApplicationPause (bool isPause)
	{
		// On resume, a session whose timeout passed in the background ends at the moment the app
		// left the foreground, as the next launch would end it; otherwise the Update timers take over.
		if (!isPause) {
			if (mSessionTargetEndTime > 0 && MyClasses.MyTime.CurrentUnixTime > mSessionTargetEndTime) {
				SessionEnd (CacheSessionPauseTime);
			}
			return;
		}

		PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] OnApplicationPause()");

		// The pause time is recorded only while a session start is cached, and doStart and resume
		// use it as the forced end.
		if (CacheSessionStartTime > 0) {
			CacheSessionPauseTime = MyClasses.MyTime.CurrentUnixTime;
		}

		_FlushFirebaseEvents ();
	}

	void OnDestroy () {
		Session++;
	}


	/// <summary>
	/// A null argument leaves that property unchanged, while soft_ver and fcm_token are set on
	/// every call.
	/// </summary>
	public void UpdateUserProperties(string userID = null, string gender = null) {
        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] UpdateUserProperties() - userID=" + userID + " - sex=" + gender);

        FirebaseAnalytics.SetProperty (EProperty.soft_ver.ToString(), Application.version);
		FirebaseAnalytics.SetProperty (EProperty.fcm_token.ToString(), gameManager.FirebaseManager.Token);

		if (userID != null) {
			FirebaseAnalytics.SetProperty (EProperty.user_id.ToString(), userID);
		}

		if (gender != null) {
			FirebaseAnalytics.SetProperty (EProperty.sex.ToString(), gender);
		}
	}

	public void AppReOpen() {

        // The first open only raises the count to 1. It sends nothing and stores no version, so
        // the next open cannot report game_update either.
        if (CacheCountAppOpen == 0) 
        {
			// first open
			CacheCountAppOpen++;
			return;
		}

		PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] AppReOpen() - CacheCountAppOpen=" + CacheCountAppOpen);
		
		Dictionary<string, string> data		= new Dictionary<string, string> ();
		_AddTimestamp (ref data);
		_AddIntoFirebase (EEvent.app_reopen, data);

		CacheCountAppOpen++;

		//Check new version
		if (!string.IsNullOrEmpty (CacheLastVersion) && CacheLastVersion != Application.version) {
			Dictionary<string, string> updData	= new Dictionary<string, string> ();
			updData.Add (EParam.app_version.ToString(), Application.version);
			_AddIntoFirebase (EEvent.game_update, updData);
		}
		CacheLastVersion = Application.version;

		UpdateUserProperties ();
	}

	/// <summary>
	/// The session ID joins the open count and start time, so a count of 3 and a time of 5000 give
	/// "ses3_5000". The deadlines count from now even when resuming an older start, and the save
	/// count resets on resume as well.
	/// </summary>
	public void SessionStart(long forceStartTime = 0) {
		PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] SessionStart()" + (forceStartTime > 0 ? " - resume" : string.Empty));

		long currentTime = MyClasses.MyTime.CurrentUnixTime;
		long time			= forceStartTime > 0 ? forceStartTime : currentTime;
		CurrentSessionID	= "ses" + CacheCountAppOpen + "_" + time;
		mSessionTargetMinTime	= currentTime + SESSION_MIN_DURATION;
		mSessionTargetEndTime	= currentTime + SESSION_TIMEOUT_DURATION;
		mSessionTargetNewTime	= -1;
		CacheSessionStartTime	= time;
		CacheSessionEndTime		= mSessionTargetEndTime;
		CacheSessionCountSave	= 0;
	}

	public void SessionEnd(long forceEndTime = 0) {
		long start = CacheSessionStartTime;
		long end = forceEndTime > 0 ? forceEndTime : MyClasses.MyTime.CurrentUnixTime;
		// A start after the end, or a negative time, reports nothing and keeps the session
		// running.
		if (start < 0 || end < 0 || end < start) {
			return;
		}

		long duration = end - start;
		// A forced end skips the minimum-length check. Otherwise, for example, a start of 1000000
		// and an end of 1004000 (4 s) is ignored, while an end of 1045000 reports num_sec 45.
		if (duration >= SESSION_MIN_DURATION || forceEndTime > 0) {
			PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] SessionEnd()");

			Dictionary <string, string> data		= new Dictionary<string, string> ();
			_AddSessionID (ref data);
			data.Add (EParam.num_sec.ToString(), (duration / 1000).ToString());
			_AddIntoFirebase (EEvent.session_length, data);
			_SendToAppsFlyer (EEvent.session_length.ToString(), data);

			CacheSessionStartTime	= 0;
			CacheSessionEndTime		= 0;
			mSessionTargetMinTime	= -1;
			mSessionTargetEndTime	= -1;
			// The next session starts one second later through Update.
			mSessionTargetNewTime	= MyClasses.MyTime.CurrentUnixTime + 1000;

			//Saves Used
			Dictionary <string, string> dataSave	= new Dictionary<string, string> ();
			_AddSessionID (ref dataSave);
			// The save count goes to AppsFlyer only, never to the Firebase queue.
			dataSave.Add (EParam.num_save.ToString(), CacheSessionCountSave.ToString());
			_SendToAppsFlyer (EEvent.saves_used.ToString(), dataSave);
			CacheSessionCountSave = 0;
		}
	}

	/// <summary>
	/// Holds a deferred disconnect event that is sent only on reconnection. A later disconnect
	/// replaces an earlier unsent one, and the payload keeps the session ID from the moment of
	/// disconnection.
	/// </summary>
	Action trackdisconnect;
	public void OnInternetConnectChanged(bool isConnect) {
		PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] Connect Status Change to " + isConnect);

		Dictionary <string, string> data		= new Dictionary<string, string> ();
		_AddSessionID (ref data);

		if (!isConnect) {
			trackdisconnect = () => {
				_SendToAppsFlyer (EEvent.session_without_connectivity.ToString(), data);
			};
		} else {
			if (trackdisconnect != null) {
				trackdisconnect();
				trackdisconnect = null;
			}

			_SendToAppsFlyer (EEvent.session_with_connectivity.ToString(), data);
		}
	}

	public void OnPlayerAction() {
		// Only a running session's timeout is extended; between sessions this does nothing.
		if (mSessionTargetEndTime > 0) {
			_CalculateSessionEndTime ();
		}
	}

	public void EmulationBoot() {
		if (mIsEmulationBooted) {
			return;
		}

		PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] EmulationBoot()");

		// Seconds since startup, truncated toward zero.
		int delta = (int)Time.realtimeSinceStartup;
		Dictionary <string, string> data		= new Dictionary<string, string> ();
		data.Add (EParam.sec_since_startup.ToString(), delta.ToString());
		_AddIntoFirebase (EEvent.emu_boot, data);
		_SendToAppsFlyer (EEvent.emu_boot.ToString(), data);

		mIsEmulationBooted = true;
	}

	public void LeaderboardOpen() {
		PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] LeaderboardOpen()");
		
		Dictionary <string, string> data		= new Dictionary<string, string> ();
		_AddSessionID (ref data);
		_AddTimestamp (ref data);
		_AddIntoFirebase (EEvent.leaderboard, data);
	}

	public void AgeGateComplete(int age, bool male, bool female) {
		PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] AgeGateComplete() - age=" + age);

		Dictionary <string, string> data		= new Dictionary<string, string> ();
		_AddSessionID (ref data);
		_AddTimestamp (ref data);
		data.Add (EParam.age.ToString(), age.ToString());
		_AddIntoFirebase (EEvent.age_gate, data);

		if (male || female) {
			// If both flags are true the value is "male"; if neither is true no property is set.
			UpdateUserProperties (null, male ? "male" : "female");
		}
	}

	
	public void AdInitialize() {
		if (mIsAdInit) {
			return;
		}

		PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] AdInitialize()");

		Dictionary <string, string> data		= new Dictionary<string, string> ();
		_AddIntoFirebase (EEvent.ad_init, data);

		mIsAdInit = true;
	}

	public void AdComplete() {
		if (mIsAdInitCompleted) {
			return;
		}

		PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] AdComplete()");
		
		Dictionary <string, string> data		= new Dictionary<string, string> ();
		_AddIntoFirebase (EEvent.ad_complete, data);

		mIsAdInitCompleted = true;
	}


	public void PauseMenuOpen() {
		PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] PauseMenuOpen()");

		Dictionary <string, string> data		= new Dictionary<string, string> ();
		_AddSessionID (ref data);
		_AddTimestamp (ref data);
		_AddIntoFirebase (EEvent.pause_start, data);
		_SendToAppsFlyer (EEvent.pause_start.ToString(), data);

		// Opening the menu again before closing it restarts the timing from the later call.
		mPauseMenuOpenTime = MyClasses.MyTime.CurrentUnixTime;
	}

	public void PauseMenuClose() {
		if (mPauseMenuOpenTime == -1) {
			return;
		}

		PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] PauseMenuClose()");
		// Whole seconds, truncated, so 95500 ms becomes 95.
		int duration = (int)((MyClasses.MyTime.CurrentUnixTime - mPauseMenuOpenTime) / 1000);

		Dictionary <string, string> data		= new Dictionary<string, string> ();
		_AddSessionID (ref data);
		_AddTimestamp (ref data);
		data.Add (EParam.num_sec.ToString(), duration.ToString());
		_AddIntoFirebase (EEvent.pause_duration, data);
		_SendToAppsFlyer (EEvent.pause_duration.ToString(), data);

		mPauseMenuOpenTime = -1;
	}

	public void CountSave() {
		PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] CountSave()");
		// Counted per session, then reported and reset in SessionEnd.
		CacheSessionCountSave++;
	}

    /// <summary>
    /// These helpers call AppsFlyer directly, without the lowercasing and logging done in
    /// _SendToAppsFlyer.
    /// </summary>
    public void sendAppsFlyerAdClickEvent(string ad_id) {

        Dictionary<string, string> data = new Dictionary<string, string>();

        data.Add("source", GameConfigs.gameName);
        data.Add("ad_id", ad_id);
        AppsFlyer.trackRichEvent("ad_cpp_click", data);

    }

    public void sendAppsFlyerContentViewEndEvent(string ad_Type, string ad_Location)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();

        data.Add("adLocation", ad_Location);
        data.Add("af_ad_type", ad_Type);
        AppsFlyer.trackRichEvent("sd_content_view_end", data);
    }

    public void sendAppsFlyerAdViewEvent(string view_complete, string content_type, string ad_id, string ad_Type, string ad_Location)
    {

        Dictionary<string, string> data = new Dictionary<string, string>();

        data.Add("adLocation", ad_Location);
        data.Add("af_ad_type", ad_Type);
        data.Add("view_complete", view_complete);
        data.Add("content_type", content_type);
        data.Add("ad_id", ad_id);

        AppsFlyer.trackRichEvent("ad_view", data);

    }

    public void SendRewindEvent(string rewindStatus)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("rewind_status", rewindStatus);
        AppsFlyer.trackRichEvent("rewind", data);
    }

    public void AdRequest(EAdType type) {
		PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] AdRequest() - " + type.ToString());

		Dictionary <string, string> data		= new Dictionary<string, string> ();
		_AddSessionID (ref data);
		_AddTimestamp (ref data);
		data.Add (EParam.type.ToString(), type.ToString());
		_AddIntoFirebase (EEvent.ad_request, data);
		_SendToAppsFlyer (EEvent.ad_request.ToString(), data);
	}

	public void AdImpression(EAdType type) {
		PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] AdImpression() - " + type.ToString());

		Dictionary <string, string> data		= new Dictionary<string, string> ();
		_AddSessionID (ref data);
		_AddTimestamp (ref data);
		data.Add (EParam.type.ToString(), type.ToString());
		_AddIntoFirebase (EEvent.ad_impression, data);

        // An impression also sends ad_view and sd_content_view_end to AppsFlyer, with an empty ad
        // ID and the adImpression location.
        sendAppsFlyerAdViewEvent("successful_view", "launch_game", string.Empty, type.ToString(), AnalyticsManager.AdLocation.adImpression.ToString());
        sendAppsFlyerContentViewEndEvent(type.ToString(), AnalyticsManager.AdLocation.adImpression.ToString());
	}

    public void BuyNoAds()
    {
        PhoenixDebug.Log("[" + typeof(AnalyticsManager).Name + "] BuyNoAds()");

        Dictionary<string, string> data = new Dictionary<string, string>();
        _AddSessionID(ref data);
        _AddTimestamp(ref data);

        _SendToAppsFlyer(EEvent.iap_no_ads.ToString(), data);
    }

    public void BuyNoAdsAfPurchase(OnePF.Purchase purchase, string sku, string receiptId)
    {
        PhoenixDebug.Log("IAP - [" + typeof(AnalyticsManager).Name + "] BuyNoAdsAfPurchase(" + sku + ")");

        string storeSku = string.Empty;

        // storeSku is always the first entry of Android_NoAdsItem, whatever sku was bought.
        storeSku = GameConfigs.Android_NoAdsItem[0];

        PhoenixDebug.Log("IAP - [" + typeof(AnalyticsManager).Name + "] send AppsFlyer with sku = " + sku + " and storeSku = " + storeSku);

        AccountManager.Instance.removeAdsThisGameCachedDetails = new AccountManager.CachedSKUDetails();

        // The price, item type and currency of the purchased sku are copied into AccountManager's
        // cached details before the event is built.
        OnePF.SkuDetails skuDetails = IAPManager.getInventoryInstance().GetSkuDetails(sku);

        AccountManager.Instance.removeAdsThisGameCachedDetails.Price = skuDetails.Price;
        AccountManager.Instance.removeAdsThisGameCachedDetails.ItemType = skuDetails.ItemType;
        AccountManager.Instance.removeAdsThisGameCachedDetails.CurrencyCode = skuDetails.CurrencyCode;

        Dictionary<string, string> data = new Dictionary<string, string>();

        AccountManager.CachedSKUDetails cachedSKUDetails = AccountManager.Instance.removeAdsThisGameCachedDetails;
        if (cachedSKUDetails != null)
        {
            string price = cachedSKUDetails.Price;


            // Removes every character that is not a digit, '.' or ','. Replace removes all copies
            // of that character, and i-- re-checks the one that shifted into place, so "$1.99"
            // becomes "1.99".
            for (int i = 0; i < price.Length; i++)
            {
                if (!Char.IsDigit(price[i]) && price[i] != '.' && price[i] != ',')
                {
                    string element = price[i].ToString();
                    price = price.Replace(element, string.Empty);
                    i--;
                }
            }

            float revenue = 0f;
            // Parsing uses the current culture's number format, and a failed parse leaves revenue
            // at 0.
            float.TryParse(price, out revenue);
            revenue *= 1f;

            data.Add("af_revenue", revenue.ToString());
            data.Add("af_content_type", cachedSKUDetails.ItemType);
            // af_price carries the stripped text, not the parsed float.
            data.Add("af_price", price);
            data.Add("af_quantity", "1");
            data.Add("af_currency", cachedSKUDetails.CurrencyCode);
            data.Add("af_validated", "true");
            data.Add("af_receipt_id", receiptId);
            data.Add("af_content_id", storeSku);
            printDebugDictionary(data);
            _SendToAppsFlyer("af_purchase",data);
        }
        else
        {
            PhoenixDebug.LogError("IAP - cachedSKUDetails is null");
        }
    }

    public void AdClicked(EAdType type) {
		PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] AdClicked() - " + type.ToString());

		Dictionary <string, string> data		= new Dictionary<string, string> ();
		_AddSessionID (ref data);
		_AddTimestamp (ref data);

		// incent has no matching event, so it logs nothing to Firebase.
		if (type == EAdType.banner) {
			_AddIntoFirebase (EEvent.ad_banner_clicked, data);
		} else if (type == EAdType.interstitial) {
			_AddIntoFirebase (EEvent.ad_interstitial_clicked, data);
		} else if (type == EAdType.native) {
			_AddIntoFirebase (EEvent.ad_native_clicked, data);
		}
	}

    void _AddSessionID(ref Dictionary <string, string> data) {
		// Uses Add, so calling this twice on the same dictionary throws on the duplicate key.
		data.Add (EParam.ses_id.ToString(), CurrentSessionID);
	}

	void _AddTimestamp(ref Dictionary <string, string> data) {
		data.Add (EParam.timestamp.ToString(), MyClasses.MyTime.CurrentUnixTime.ToString());
	}

	//Send to third party
	void _SendToAppsFlyer(string type, Dictionary <string, string> data) {
		PhoenixDebug.LogError ("[" + typeof(AnalyticsManager).Name + "] _SendToAppsFlyer() - " + type.ToLower());
        // Event names are lowercased before sending, so callers may pass names in any case.
        AppsFlyer.trackRichEvent(type.ToLower(),data);
    }

	//Add to queue before send to Firebase SDK
	void _AddIntoFirebase(EEvent type, Dictionary <string, string> data) {
		Event evt 		= new Event();
		evt.Type		= type;
		evt.Data		= data;
		mListEvent.Add (evt);

		// The fifth queued event triggers a flush. Otherwise the deadline is pushed back ten
		// seconds on every add, so events queued at 0 s, 4 s and 8 s flush at about 18 s.
		if (mListEvent.Count >= EVENT_FLUSH_NUMBER) {
			_FlushFirebaseEvents ();
		} else {
			mFlushTargetTime = MyClasses.MyTime.CurrentUnixTime + EVENT_FLUSH_TIME;
		}

		// Every queued event counts as player activity: it extends a running session only, and
		// between sessions the pending new-session target stays in charge.
		OnPlayerAction ();
	}

	void _FlushFirebaseEvents() {
		// Before initialisation the queue and its deadline are kept, so events pile up past five
		// and each add retries the flush.
		if (gameManager.FirebaseManager.IsFBinit <= 0) {
			return;
		}

		PhoenixDebug.Log ("[" + typeof(AnalyticsManager).Name + "] _Flush()");

		int total = mListEvent.Count;
		for (int i = 0; i < total; i++) {
            // Each queued item becomes one Firebase event named "firebase-" plus the product name.
            // Its single parameter is keyed by the lowercased event type and holds the payload as
            // JSON.
            FirebaseAnalytics.LogEvent(string.Format("firebase-{0}", Application.productName), new Dictionary<string, string> { { mListEvent[i].Type.ToString().ToLower(), Json.Serialize (mListEvent[i].Data) } });
			PhoenixDebug.Log("FIREBASE",mListEvent[i].Type.ToString() + " - " + Json.Serialize (mListEvent[i].Data));
		}

		mListEvent.Clear ();
		mFlushTargetTime = -1;
	}

	void _CalculateSessionEndTime () {
		// The timeout is capped at MyTime.TomorrowUnixTime. Ten minutes before it, the session
		// ends at that point; two hours before it, the session ends 30 minutes from now.
		long diff = MyClasses.MyTime.TomorrowUnixTime - MyClasses.MyTime.CurrentUnixTime;
		if (diff > SESSION_TIMEOUT_DURATION) {
			mSessionTargetEndTime = MyClasses.MyTime.CurrentUnixTime + SESSION_TIMEOUT_DURATION;
		} else {
			mSessionTargetEndTime = MyClasses.MyTime.CurrentUnixTime + diff;
		}
		CacheSessionEndTime = mSessionTargetEndTime;
	}
    
    void printDebugDictionary(Dictionary<string, string> dict) 
    {
        // Logs each entry on its own line, in the dictionary's enumeration order.
        foreach (KeyValuePair<string, string> entry in dict)
        {
            PhoenixDebug.Log ("Key: " + entry.Key + " value " + entry.Value);
        }
    }
}
