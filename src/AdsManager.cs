using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

/// <summary>
/// The game's ads over MoPub: the interstitial (loaded in the background, or in the foreground
/// behind DialogLoadingAd and shown when it arrives), the rewarded video, the cross-promotion shown
/// at the main menu, and banners by slot. No ad is requested or shown while the age policy
/// forbids ads or the player has removed them; every request, impression and click goes to
/// analytics.
/// </summary>
public class AdsManager : MonoBehaviour
{
	public const int NATIVE_ADS_MAIN_MENU_INDEX = 0;

	private const string LOADING_AD_INTERSTITIAL = "{\"interstitial\":\"1\"}";

	[Inject]
	protected AnalyticsManager _analyticsManager;

	[Inject]
	protected GameManager _gameManager;

	/// <summary>
	/// DialogLoadingAd, opened while an interstitial loads in the foreground.
	/// </summary>
	public BaseGameDialog prefabDialogLoadingAd;

	// Plain fields: callers set them with "=" and clear them with "= null".
	public Action<string> onActionBannerLoadedEvent;
	public Action<string> onActionInterstitialShownEvent;
	public Action<string> onActionInterstitialDismissedEvent;

	public Action<string> onActionInterstitialLoadedEvent;
	public Action<string> onActionInterstitialFailedEvent;
	public Action<string> onActionRewardedVideoFyberLoadedEvent;
	public Action<string> onActionRewardedVideoFyberFailedEvent;
	public Action<string> onActionCrossPromotionLoadedEvent;
	public Action<string> onActionCrossPromotionFailedEvent;

	/// <summary>
	/// The cross-promotion has been dealt with (shown, failed or not wanted); the main-menu banner
	/// waits for it.
	/// </summary>
	public bool isTapdaqXPromoShown = false;

	/// <summary>
	/// Set while an ad is up, so that coming back from it shows no other ad; cleared when the ad
	/// is closed or the app resumes.
	/// </summary>
	public bool skipShowingAdOnResume = false;

	private bool isAdsManagerInited = false;
	private bool isInitializing = false;

	private bool isLoadingInterstitial = false;
	private bool isShowingInterstitial = false;
	private bool pendingInterstitialRequest = false;

	private bool isLoadingRewardedVideo = false;
	private bool pendingRewardedVideoRequest = false;

	private bool isLoadingXPromo = false;
	private bool isShowingXPromo = false;
	private bool pendingXPromoRequest = false;

	// The foreground interstitial load in progress, and its loading dialog.
	private bool foregroundPending = false;
	private bool foregroundShow = false;
	private bool closingForegroundDialog = false;
	private DialogLoadingAd foregroundDialog;

	private class BannerSlot
	{
		public string adUnitId;
		public bool created;
		public bool loaded;
		public bool wantVisible;
		public bool visible;
	}

	private Dictionary<int, BannerSlot> banners = new Dictionary<int, BannerSlot>();

	public bool IsAdsManagerInited
	{
		get { return isAdsManagerInited; }
	}

	private string InterstitialUnit
	{
		get { return GameConfigs.Android_Fullscreen; }
	}

	private string RewardedVideoUnit
	{
		get { return GameConfigs.Android_RewardVideo; }
	}

	private string XPromoUnit
	{
		get { return GameConfigs.Android_XPromo; }
	}

	/// <summary>
	/// Ads are allowed for this player's age and this game's ads have not been removed.
	/// </summary>
	private bool CanShowAds
	{
		get
		{
			if (!AgeGatePolicy.IsAdsAvailable)
			{
				return false;
			}
			AccountManager account = AccountManager.Instance;
			return account == null || !account.IsNoAdsVersion(GameConfigs.indexGame);
		}
	}

	private bool CanShowCrossPromotion
	{
		get
		{
			AccountManager account = AccountManager.Instance;
			return CanShowAds && (account == null || account.ShowCrossPromotionOnStartUp);
		}
	}

	void Awake()
	{
		MoPubAndroid.OnSdkInitializedEvent += OnSdkInitialized;
		MoPubAndroid.OnInterstitialLoadedEvent += OnInterstitialLoaded;
		MoPubAndroid.OnInterstitialFailedEvent += OnInterstitialFailed;
		MoPubAndroid.OnInterstitialShownEvent += OnInterstitialShown;
		MoPubAndroid.OnInterstitialDismissedEvent += OnInterstitialDismissed;
		MoPubAndroid.OnInterstitialClickedEvent += OnInterstitialClicked;
		MoPubAndroid.OnRewardedVideoLoadedEvent += OnRewardedVideoLoaded;
		MoPubAndroid.OnRewardedVideoFailedEvent += OnRewardedVideoFailed;
		MoPubAndroid.OnAdLoadedEvent += OnBannerLoaded;
		MoPubAndroid.OnAdFailedEvent += OnBannerFailed;
	}

	void OnDestroy()
	{
		MoPubAndroid.OnSdkInitializedEvent -= OnSdkInitialized;
		MoPubAndroid.OnInterstitialLoadedEvent -= OnInterstitialLoaded;
		MoPubAndroid.OnInterstitialFailedEvent -= OnInterstitialFailed;
		MoPubAndroid.OnInterstitialShownEvent -= OnInterstitialShown;
		MoPubAndroid.OnInterstitialDismissedEvent -= OnInterstitialDismissed;
		MoPubAndroid.OnInterstitialClickedEvent -= OnInterstitialClicked;
		MoPubAndroid.OnRewardedVideoLoadedEvent -= OnRewardedVideoLoaded;
		MoPubAndroid.OnRewardedVideoFailedEvent -= OnRewardedVideoFailed;
		MoPubAndroid.OnAdLoadedEvent -= OnBannerLoaded;
		MoPubAndroid.OnAdFailedEvent -= OnBannerFailed;
	}

	void OnApplicationPause(bool pause)
	{
		// The one resume the flag was set for has come.
		if (!pause && skipShowingAdOnResume && !isShowingInterstitial && !isShowingXPromo)
		{
			skipShowingAdOnResume = false;
		}
	}

	#region init

	/// <summary>
	/// Starts the ad SDK; once it is up, the interstitial is preloaded when ads are allowed.
	/// </summary>
	public void InitAndPreload()
	{
		if (isAdsManagerInited || isInitializing)
		{
			return;
		}
		isInitializing = true;
		PhoenixDebug.Log("ADS", "InitAndPreload");
		Analytics(a => a.AdInitialize());
		if (MoPubAndroid.IsSdkInitialized)
		{
			OnSdkInitialized(InterstitialUnit);
		}
		else
		{
			MoPubAndroid.InitializeSdk(InterstitialUnit);
		}
	}

	private void OnSdkInitialized(string adUnitId)
	{
		if (isAdsManagerInited)
		{
			return;
		}
		isInitializing = false;
		isAdsManagerInited = true;
		PhoenixDebug.Log("ADS", "SDK initialised");
		Analytics(a => a.AdComplete());

		if (CanShowAds || pendingInterstitialRequest)
		{
			pendingInterstitialRequest = false;
			LoadInterstitialInBackground(false);
		}
		if (pendingRewardedVideoRequest)
		{
			pendingRewardedVideoRequest = false;
			LoadFyberRewardVideoInForeground();
		}
		if (pendingXPromoRequest)
		{
			pendingXPromoRequest = false;
			LoadXPromotion();
		}
	}

	#endregion

	#region interstitial

	public bool IsInterstitialLoaded
	{
		get { return MoPubAndroid.IsInterstitialReady(InterstitialUnit); }
	}

	/// <summary>
	/// Loads the interstitial. In the foreground the loading dialog is shown until it arrives, and
	/// it is then shown when show is set; the dismissed callback also runs when no ad could be
	/// had, so the caller always goes on. A background load only preloads.
	/// </summary>
	public void LoadInterstitial(bool foreground, bool show)
	{
		if (!foreground)
		{
			LoadInterstitialInBackground(false);
			return;
		}
		if (!CanShowAds)
		{
			RaiseInterstitialDismissed("ads not available");
			return;
		}
		if (IsInterstitialLoaded)
		{
			if (show)
			{
				ShowInterstitial();
			}
			return;
		}
		if (foregroundPending)
		{
			// One foreground load at a time; its outcome is waited for.
			foregroundShow = foregroundShow || show;
			return;
		}
		if (NetworkManager.Instance != null && !NetworkManager.Instance.IsConnect)
		{
			RaiseInterstitialDismissed("no connection");
			return;
		}

		foregroundPending = true;
		foregroundShow = show;
		foregroundDialog = OpenLoadingAdDialog();
		if (foregroundDialog == null)
		{
			// Without the dialog the load runs alone and its result ends the wait.
			LoadInterstitialInBackground(false);
		}
	}

	private DialogLoadingAd OpenLoadingAdDialog()
	{
		GameManager gm = GetGameManager();
		if (gm == null || prefabDialogLoadingAd == null)
		{
			PhoenixDebug.LogError("ADS", "LoadInterstitial - no loading dialog to open");
			return null;
		}
		DialogLoadingAd dialog = null;
		try
		{
			// The dialog starts the load itself when it opens.
			dialog = gm.DIALOG_OPENER.OpenDialog(prefabDialogLoadingAd, LOADING_AD_INTERSTITIAL) as DialogLoadingAd;
		}
		catch (Exception e)
		{
			PhoenixDebug.LogError("ADS", "LoadInterstitial - loading dialog failed: " + e.Message);
			if (dialog != null)
			{
				dialog.OnDoneClicked(string.Empty);
			}
			return null;
		}
		if (dialog == null || dialog.isClosed)
		{
			return null;
		}
		dialog.onFinishedLoad = OnForegroundLoadFinished;
		dialog.closeAction = OnForegroundDialogClosed;
		return dialog;
	}

	private void OnForegroundLoadFinished(bool loaded)
	{
		if (!foregroundPending)
		{
			return;
		}
		if (loaded)
		{
			foregroundPending = false;
			CloseForegroundDialog();
			if (foregroundShow)
			{
				ShowInterstitial();
			}
			return;
		}
		// With the dialog the player reads the failure and closes it (OnForegroundDialogClosed).
		if (foregroundDialog == null)
		{
			foregroundPending = false;
			RaiseInterstitialDismissed("failed");
		}
	}

	private void OnForegroundDialogClosed(string data)
	{
		if (closingForegroundDialog)
		{
			return;
		}
		foregroundDialog = null;
		if (foregroundPending)
		{
			foregroundPending = false;
			RaiseInterstitialDismissed("closed");
		}
	}

	private void CloseForegroundDialog()
	{
		if (foregroundDialog == null)
		{
			return;
		}
		DialogLoadingAd dialog = foregroundDialog;
		foregroundDialog = null;
		closingForegroundDialog = true;
		dialog.OnCloseClicked(string.Empty);
		closingForegroundDialog = false;
	}

	/// <summary>
	/// Requests an interstitial unless one is loaded or on its way (force requests anyway).
	/// </summary>
	public void LoadInterstitialInBackground(bool force)
	{
		if (!CanShowAds)
		{
			RaiseInterstitialFailed("ads not available");
			return;
		}
		if (!force && (isLoadingInterstitial || IsInterstitialLoaded))
		{
			return;
		}
		if (!MoPubAndroid.IsSdkInitialized)
		{
			pendingInterstitialRequest = true;
			InitAndPreload();
			return;
		}
		isLoadingInterstitial = true;
		PhoenixDebug.Log("ADS", "request interstitial");
		Analytics(a => a.AdRequest(AnalyticsManager.EAdType.interstitial));
		MoPubAndroid.RequestInterstitialAd(InterstitialUnit);
	}

	/// <summary>
	/// Shows the loaded interstitial; the dismissed callback runs when it closes, or at once when
	/// there is no ad to show.
	/// </summary>
	public void ShowInterstitial()
	{
		if (!CanShowAds)
		{
			RaiseInterstitialDismissed("ads not available");
			return;
		}
		PhoenixDebug.Log("ADS", "show interstitial");
		isShowingInterstitial = true;
		skipShowingAdOnResume = true;
		// Not ready: the SDK answers with the failed event, which ends the show.
		MoPubAndroid.ShowInterstitialAd(InterstitialUnit);
	}

	private void OnInterstitialLoaded(string adUnitId)
	{
		if (adUnitId == XPromoUnit)
		{
			OnXPromoLoaded(adUnitId);
			return;
		}
		if (adUnitId != InterstitialUnit)
		{
			return;
		}
		isLoadingInterstitial = false;
		PhoenixDebug.Log("ADS", "interstitial loaded");
		RaiseEvent(onActionInterstitialLoadedEvent, adUnitId);
		if (foregroundPending && foregroundDialog == null)
		{
			OnForegroundLoadFinished(true);
		}
	}

	private void OnInterstitialFailed(string adUnitId, string error)
	{
		if (adUnitId == XPromoUnit)
		{
			OnXPromoFailed(adUnitId, error);
			return;
		}
		if (adUnitId != InterstitialUnit)
		{
			return;
		}
		PhoenixDebug.Log("ADS", "interstitial failed: " + error);
		if (isShowingInterstitial)
		{
			isShowingInterstitial = false;
			skipShowingAdOnResume = false;
			RaiseInterstitialFailed(error);
			RaiseInterstitialDismissed(error);
			return;
		}
		isLoadingInterstitial = false;
		RaiseInterstitialFailed(error);
		if (foregroundPending && foregroundDialog == null)
		{
			OnForegroundLoadFinished(false);
		}
	}

	private void OnInterstitialShown(string adUnitId)
	{
		if (adUnitId == XPromoUnit)
		{
			Analytics(a => a.AdImpression(AnalyticsManager.EAdType.interstitial));
			return;
		}
		if (adUnitId != InterstitialUnit)
		{
			return;
		}
		PhoenixDebug.Log("ADS", "interstitial shown");
		Analytics(a => a.AdImpression(AnalyticsManager.EAdType.interstitial));
		RaiseEvent(onActionInterstitialShownEvent, adUnitId);
	}

	private void OnInterstitialDismissed(string adUnitId)
	{
		if (adUnitId == XPromoUnit)
		{
			OnXPromoDismissed(adUnitId);
			return;
		}
		if (adUnitId != InterstitialUnit)
		{
			return;
		}
		PhoenixDebug.Log("ADS", "interstitial dismissed");
		isShowingInterstitial = false;
		skipShowingAdOnResume = false;
		RaiseInterstitialDismissed(adUnitId);
		// The next one is ready for the next break.
		if (CanShowAds)
		{
			LoadInterstitialInBackground(false);
		}
	}

	private void OnInterstitialClicked(string adUnitId)
	{
		Analytics(a => a.AdClicked(AnalyticsManager.EAdType.interstitial));
	}

	private void RaiseInterstitialFailed(string reason)
	{
		RaiseEvent(onActionInterstitialFailedEvent, reason);
	}

	private void RaiseInterstitialDismissed(string reason)
	{
		RaiseEvent(onActionInterstitialDismissedEvent, reason);
	}

	#endregion

	#region rewarded video

	/// <summary>
	/// Requests a rewarded video; the loaded or failed event tells the outcome.
	/// </summary>
	public void LoadFyberRewardVideoInForeground()
	{
		if (!CanShowAds)
		{
			RaiseEvent(onActionRewardedVideoFyberFailedEvent, "ads not available");
			return;
		}
		if (MoPubAndroid.HasRewardedVideo(RewardedVideoUnit))
		{
			RaiseEvent(onActionRewardedVideoFyberLoadedEvent, RewardedVideoUnit);
			return;
		}
		if (isLoadingRewardedVideo)
		{
			return;
		}
		if (!MoPubAndroid.IsSdkInitialized)
		{
			pendingRewardedVideoRequest = true;
			InitAndPreload();
			return;
		}
		isLoadingRewardedVideo = true;
		PhoenixDebug.Log("ADS", "request rewarded video");
		Analytics(a => a.AdRequest(AnalyticsManager.EAdType.incent));
		MoPubAndroid.RequestRewardedVideo(RewardedVideoUnit);
	}

	private void OnRewardedVideoLoaded(string adUnitId)
	{
		if (adUnitId != RewardedVideoUnit)
		{
			return;
		}
		isLoadingRewardedVideo = false;
		RaiseEvent(onActionRewardedVideoFyberLoadedEvent, adUnitId);
	}

	private void OnRewardedVideoFailed(string adUnitId, string error)
	{
		if (adUnitId != RewardedVideoUnit)
		{
			return;
		}
		isLoadingRewardedVideo = false;
		PhoenixDebug.Log("ADS", "rewarded video failed: " + error);
		RaiseEvent(onActionRewardedVideoFyberFailedEvent, error);
	}

	#endregion

	#region cross promotion

	public bool MPXPromoReady
	{
		get { return MoPubAndroid.IsInterstitialReady(XPromoUnit); }
	}

	/// <summary>
	/// Preloads the cross-promotion. When it is not wanted it counts as dealt with at once.
	/// </summary>
	public void LoadXPromotion()
	{
		if (!CanShowCrossPromotion)
		{
			isTapdaqXPromoShown = true;
			RaiseEvent(onActionCrossPromotionFailedEvent, "cross promotion not available");
			return;
		}
		if (isLoadingXPromo || MPXPromoReady)
		{
			return;
		}
		if (!MoPubAndroid.IsSdkInitialized)
		{
			pendingXPromoRequest = true;
			return;
		}
		isLoadingXPromo = true;
		PhoenixDebug.Log("ADS", "request cross promotion");
		Analytics(a => a.AdRequest(AnalyticsManager.EAdType.interstitial));
		MoPubAndroid.RequestInterstitialAd(XPromoUnit);
	}

	public void ShowXPromotion(string placement)
	{
		if (!CanShowCrossPromotion || !MPXPromoReady)
		{
			PhoenixDebug.Log("ADS", "ShowXPromotion " + placement + " - nothing to show");
			return;
		}
		PhoenixDebug.Log("ADS", "ShowXPromotion " + placement);
		isTapdaqXPromoShown = true;
		isShowingXPromo = true;
		skipShowingAdOnResume = true;
		MoPubAndroid.ShowInterstitialAd(XPromoUnit);
	}

	private void OnXPromoLoaded(string adUnitId)
	{
		isLoadingXPromo = false;
		PhoenixDebug.Log("ADS", "cross promotion loaded");
		RaiseEvent(onActionCrossPromotionLoadedEvent, adUnitId);

		// The main menu asked for it before it had arrived.
		MainMenuScene menu = MainMenu();
		if (menu != null && menu.isReadyToShowXPromo && !isTapdaqXPromoShown && menu.IsForeground)
		{
			ShowXPromotion("MainMenu");
		}
	}

	private void OnXPromoFailed(string adUnitId, string error)
	{
		PhoenixDebug.Log("ADS", "cross promotion failed: " + error);
		isLoadingXPromo = false;
		bool wasShowing = isShowingXPromo;
		isShowingXPromo = false;
		if (wasShowing)
		{
			skipShowingAdOnResume = false;
		}
		isTapdaqXPromoShown = true;
		RaiseEvent(onActionCrossPromotionFailedEvent, error);
		ShowMainMenuBanner();
	}

	private void OnXPromoDismissed(string adUnitId)
	{
		PhoenixDebug.Log("ADS", "cross promotion dismissed");
		isShowingXPromo = false;
		skipShowingAdOnResume = false;
		ShowMainMenuBanner();
	}

	/// <summary>
	/// The main-menu banner waits for the cross-promotion; once that is dealt with the menu may
	/// show it.
	/// </summary>
	private void ShowMainMenuBanner()
	{
		MainMenuScene menu = MainMenu();
		if (menu != null && menu.IsForeground)
		{
			menu.ShowNativeBanner();
		}
	}

	#endregion

	#region banners

	private BannerSlot Slot(int slot, bool create)
	{
		BannerSlot banner;
		if (!banners.TryGetValue(slot, out banner) && create)
		{
			string[] units = GameConfigs.Android_Banner;
			if (units == null || units.Length == 0)
			{
				return null;
			}
			banner = new BannerSlot();
			banner.adUnitId = units[slot >= 0 && slot < units.Length ? slot : 0];
			banners[slot] = banner;
		}
		return banner;
	}

	/// <summary>
	/// Loads (or reloads) the banner of the slot; it stays hidden until ShowLoadedBanner.
	/// </summary>
	public void LoadBanner(int slot)
	{
		if (!CanShowAds)
		{
			return;
		}
		BannerSlot banner = Slot(slot, true);
		if (banner == null)
		{
			return;
		}
		if (banner.created)
		{
			MoPubAndroid.DestroyBanner(banner.adUnitId);
		}
		banner.created = true;
		banner.loaded = false;
		banner.visible = false;
		Analytics(a => a.AdRequest(AnalyticsManager.EAdType.banner));
		MoPubAndroid.CreateBanner(banner.adUnitId, MoPubAdPosition.BottomCenter);
	}

	public void ShowLoadedBanner(int slot)
	{
		BannerSlot banner = Slot(slot, true);
		if (banner == null)
		{
			return;
		}
		if (!CanShowAds)
		{
			HideLoadedBanner(slot);
			return;
		}
		banner.wantVisible = true;
		if (banner.loaded)
		{
			SetBannerVisible(banner, true);
		}
	}

	public void HideLoadedBanner(int slot)
	{
		BannerSlot banner = Slot(slot, false);
		if (banner == null)
		{
			return;
		}
		banner.wantVisible = false;
		if (banner.created)
		{
			SetBannerVisible(banner, false);
		}
	}

	public void DestroyBanner(int slot)
	{
		BannerSlot banner = Slot(slot, false);
		if (banner == null)
		{
			return;
		}
		if (banner.created)
		{
			MoPubAndroid.DestroyBanner(banner.adUnitId);
		}
		banners.Remove(slot);
	}

	private void SetBannerVisible(BannerSlot banner, bool visible)
	{
		MoPubAndroid.ShowBanner(banner.adUnitId, visible);
		if (visible && !banner.visible)
		{
			Analytics(a => a.AdImpression(AnalyticsManager.EAdType.banner));
		}
		banner.visible = visible;
	}

	private void OnBannerLoaded(string adUnitId, float height)
	{
		bool found = false;
		foreach (BannerSlot banner in banners.Values)
		{
			if (banner.adUnitId == adUnitId && banner.created)
			{
				found = true;
				banner.loaded = true;
				// A new banner comes up visible: it is shown only when it was asked for.
				banner.visible = true;
				SetBannerVisible(banner, banner.wantVisible && CanShowAds);
			}
		}
		if (found)
		{
			RaiseEvent(onActionBannerLoadedEvent, adUnitId);
		}
	}

	private void OnBannerFailed(string adUnitId, string error)
	{
		foreach (BannerSlot banner in banners.Values)
		{
			if (banner.adUnitId == adUnitId)
			{
				PhoenixDebug.Log("ADS", "banner failed: " + error);
				banner.loaded = false;
				banner.visible = false;
			}
		}
	}

	#endregion

	private void RaiseEvent(Action<string> handler, string data)
	{
		if (handler != null)
		{
			handler(data);
		}
	}

	private void Analytics(Action<AnalyticsManager> report)
	{
		if (_analyticsManager == null)
		{
			_analyticsManager = GetComponent<AnalyticsManager>();
		}
		if (_analyticsManager == null)
		{
			_analyticsManager = FindObjectOfType<AnalyticsManager>();
		}
		if (_analyticsManager != null)
		{
			report(_analyticsManager);
		}
	}

	private GameManager GetGameManager()
	{
		return MyClasses.MyUtilities.FindBeside(this, ref _gameManager);
	}

	private MainMenuScene MainMenu()
	{
		GameManager gm = GetGameManager();
		return gm != null ? gm.MainMenuScene : null;
	}
}
