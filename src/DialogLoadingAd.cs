/*
 * Shows a waiting dialog while an interstitial, a rewarded video or a cross promotion loads, and
 * reports the outcome through onFinishedLoad. OnLoaded reads JSON options that choose the ad type,
 * retry count, timeout and auto-close. OnOpen subscribes to the scene's AdsManager events and
 * starts the load. The failure handlers retry until tryCount reaches zero, then either close or
 * turn the dialog into an error message with an OK button. OnUpdateDialog counts the timeout down
 * and, when it runs out, unsubscribes and forces the final failure path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using MyClasses;
using MoPubInternal.ThirdParty.MiniJSON;
using Zenject;


public class DialogLoadingAd : BaseGameDialog
{
    GameObject mCanvas;
    MainMenuScene mainMenuScene;
    PlayGameScene playGameScene;
    public Text txtTitle;
    public Text txtButtonDone;
    public GameObject goButtonDone;
    public OnButtonDoneClicked onButtonDoneClicked;
    private AdsManager _adManager;
    /// <summary>
    /// At most one ad type is acted on: OnOpen and the timeout check interstitial, then rewarded
    /// video, then cross promotion, and stop at the first flag that is set.
    /// </summary>
    public bool loadInterstitial = false;
    public bool loadRewardedVideoFyber = false;
    public bool loadCrossPromotion = false;
    public bool autoClose = false;
    public Action<bool> onFinishedLoad = null;
    /// <summary>
    /// Seconds left before a forced failure; a negative value means the timer has already fired.
    /// </summary>
    private float timeOut = 0;
    /// <summary>
    /// Retries allowed after the first failure: count 2 gives up to three load attempts in total.
    /// </summary>
    public int tryCount = 1; 
    // Use this for initialization
    private void Awake()
    {
         // Picks the scene's AdsManager by scene name; in any other scene _adManager stays null.
         mCanvas = GameObject.FindGameObjectWithTag("Canvas");
         switch (SceneManager.GetActiveScene().name)
         {
             case "MainMenu":
                 mainMenuScene = mCanvas.GetComponent<MainMenuScene>();
                 _adManager = mainMenuScene.GameSceneComponent.GetAdsManager();
                 break;
             case "Game":   
                 playGameScene = mCanvas.GetComponent<PlayGameScene>();
                 _adManager = playGameScene.GameSceneComponent.GetAdsManager();
                 break;
         }
    }

    /// <summary>
    /// Options arrive as a JSON object; a null or non-object payload leaves every field as it was.
    /// </summary>
    public override void OnLoaded(string data)
    {
        if (data != null)
        {
            IDictionary dict = Json.Deserialize(data) as IDictionary;
            if (dict != null)
            {
                if (dict.Contains("title"))
                {
                    txtTitle.text = MyClasses.MyLocalizationManager.LoadKey(dict["title"].ToString());
                }
                if (dict.Contains("btn-text-1"))
                {
                    txtButtonDone.text = MyClasses.MyLocalizationManager.LoadKey(dict["btn-text-1"].ToString());
                }
                loadInterstitial = false;
                loadRewardedVideoFyber = false;
                loadCrossPromotion = false;
                autoClose = false;
                // Each flag is set just by the presence of its key; the value is ignored.
                if (dict.Contains("interstitial"))
                {
                    loadInterstitial = true;
                }
                else
                {
                    loadInterstitial = false;
                }
                if (dict.Contains("rewardedvideofyber"))
                {
                    loadRewardedVideoFyber = true;
                }
                else
                {
                    loadRewardedVideoFyber = false;
                }
                if (dict.Contains("crosspromotion"))
                {
                    loadCrossPromotion = true;
                }
                else
                {
                    loadCrossPromotion = false;
                }
                if (dict.Contains("count"))
                {
                    int tempCount;
                    // A failed parse gives 0, which sends the first failure straight to the final
                    // outcome.
                    int.TryParse((string)dict["count"], out tempCount);
                    tryCount = tempCount;
                }
                else
                {
                    tryCount = 1;
                }
                
                if (dict.Contains("timeout"))
                {
                    int tempTimeOut;
                    int.TryParse((string)dict["timeout"], out tempTimeOut);
                    timeOut = tempTimeOut;
                }
                else
                {
                    // Defaults to ten seconds when no timeout key is given.
                    timeOut = 10;
                }
                if (dict.Contains("autoclose"))
                {
                    autoClose = true;
                }
                else
                {
                    autoClose = false;
                }
            }
        }
    }
    /// <summary>
    /// Counts timeOut down by frame time. On the frame it drops below zero, tryCount is forced to 0
    /// and the handlers are removed first. Late AdsManager events are then ignored, and the direct
    /// call below takes the final-failure branch. Example: timeout 5 with count 2 ends after five
    /// seconds even if retries remain.
    /// </summary>
    public override void OnUpdateDialog()
    {
        base.OnUpdateDialog();
        // When OnLoaded never set a timeout, the initial 0 makes the first update expire it at
        // once.
        if (timeOut >=0)
        {
            timeOut -= Time.deltaTime;
            if (timeOut < 0)
            {
                tryCount = 0;
                _adManager.onActionInterstitialLoadedEvent -= onActionInterstitialLoadedEvent;
                _adManager.onActionInterstitialFailedEvent -= onActionInterstitialFailedEvent;

                _adManager.onActionRewardedVideoFyberLoadedEvent -= onActionRewardedVideoFyberLoadedEvent;
                _adManager.onActionRewardedVideoFyberFailedEvent -= onActionRewardedVideoFyberFailedEvent;

                _adManager.onActionCrossPromotionLoadedEvent -= onActionCrossPromotionLoadedEvent;
                _adManager.onActionCrossPromotionFailedEvent -= onActionCrossPromotionFailedEvent;
                if (loadInterstitial)
                {
                    onActionInterstitialFailedEvent("timeout");
                    return;
                }
                if (loadRewardedVideoFyber)
                {
                    onActionRewardedVideoFyberFailedEvent("timeout");
                    return;
                }
                if (loadCrossPromotion)
                {
                    onActionCrossPromotionFailedEvent("timeout");
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Restarts a background interstitial load 0.2 s later; it is scheduled after the auto-close on
    /// interstitial failure and after the done button.
    /// </summary>
    IEnumerator PendingCalbackFalseAds()
    {
        yield return new WaitForSeconds(0.2f);
        _adManager.LoadInterstitialInBackground(false);
    }

    /// <summary>
    /// Reports an already loaded interstitial after a 0.2 s delay, so onFinishedLoad(true) fires on
    /// a later frame than OnOpen.
    /// </summary>
    IEnumerator PendingCalbackFinishLoadAds()
    {
        yield return new WaitForSeconds(0.2f);
        onActionInterstitialLoadedEvent(string.Empty);
    }

    /// <summary>
    /// Without a network connection the dialog closes before base.OnOpen and before any event
    /// subscription, so no load starts.
    /// </summary>
    public override void OnOpen(string data)
    {
        if (!NetworkManager.Instance.IsConnect)
        {

            OnCloseClicked(string.Empty);
            return;
        }
        base.OnOpen(data + NO_SFX);

        _adManager.onActionInterstitialLoadedEvent += onActionInterstitialLoadedEvent;
        _adManager.onActionInterstitialFailedEvent += onActionInterstitialFailedEvent;

        _adManager.onActionRewardedVideoFyberLoadedEvent += onActionRewardedVideoFyberLoadedEvent;
        _adManager.onActionRewardedVideoFyberFailedEvent += onActionRewardedVideoFyberFailedEvent;

        _adManager.onActionCrossPromotionLoadedEvent += onActionCrossPromotionLoadedEvent;
        _adManager.onActionCrossPromotionFailedEvent += onActionCrossPromotionFailedEvent;
        if (loadInterstitial)
        {
           // An interstitial that is already loaded is not requested again; its success is
           // reported through the delayed coroutine instead.
           if(!_adManager.IsInterstitialLoaded)
            {
                _adManager.LoadInterstitialInBackground(false);
            }
           else
            {
                StartCoroutine("PendingCalbackFinishLoadAds");
            } 
            return;
        }
        if (loadRewardedVideoFyber)
        {
            _adManager.LoadFyberRewardVideoInForeground();
            return;
        }
        // Cross promotion sends no load request here; it only waits for the AdsManager events or
        // the timeout.
        if (loadCrossPromotion)
        {
            return;
        }
        // With no ad type selected, the dialog shows its done button straight away.
        SetActiveButtonDone(true);
    }
    /// <summary>
    /// Removes all six handlers so a closed dialog no longer reacts to AdsManager events; removing
    /// a handler that was never added does nothing.
    /// </summary>
    public override void OnClose(string data)
    {
        base.OnClose(data);

        _adManager.onActionInterstitialLoadedEvent -= onActionInterstitialLoadedEvent;
        _adManager.onActionInterstitialFailedEvent -= onActionInterstitialFailedEvent;

        _adManager.onActionRewardedVideoFyberLoadedEvent -= onActionRewardedVideoFyberLoadedEvent;
        _adManager.onActionRewardedVideoFyberFailedEvent -= onActionRewardedVideoFyberFailedEvent;

        _adManager.onActionCrossPromotionLoadedEvent -= onActionCrossPromotionLoadedEvent;
        _adManager.onActionCrossPromotionFailedEvent -= onActionCrossPromotionFailedEvent;

    }

    /// <summary>
    /// Each loaded handler ignores events for ad types this dialog did not request and only reports
    /// through onFinishedLoad; it does not close the dialog.
    /// </summary>
    private void onActionInterstitialLoadedEvent(string obj)
    {
        if (!loadInterstitial)
        {
            return;
        }
        if (onFinishedLoad != null)
        {
            onFinishedLoad(true);
        }
    }
    /// <summary>
    /// Example with count 1: the first failure drops tryCount to 0 and reloads. The second failure
    /// reports false, then with autoClose set it closes and schedules a background reload;
    /// otherwise it shows the localized failure title and an OK button.
    /// </summary>
    private void onActionInterstitialFailedEvent(string obj)
    {
        if (!loadInterstitial)
        {
            return;
        }
        if (tryCount <= 0)
        {
            if (onFinishedLoad != null)
            {
                onFinishedLoad(false);
            }
            if (autoClose)
            {
                OnCloseClicked(string.Empty);
                StartCoroutine("PendingCalbackFalseAds");
            }
            else
            {
                SetTitle(MyClasses.MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING_FAILED"));
                SetButtonDoneText(MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK"));
                SetActiveButtonDone(true);
            }
        }
        else
        {
            tryCount--;
            _adManager.LoadInterstitialInBackground(false);
        }
    }

    private void onActionRewardedVideoFyberLoadedEvent(string obj)
    {
        if (!loadRewardedVideoFyber)
        {
            return;
        }
        if (onFinishedLoad != null)
        {
            onFinishedLoad(true);
        }
    }
    /// <summary>
    /// Same retry scheme as the interstitial, except that auto-close schedules no background
    /// reload.
    /// </summary>
    private void onActionRewardedVideoFyberFailedEvent(string obj)
    {
        if (!loadRewardedVideoFyber)
        {
            return;
        }
        if (tryCount <= 0)
        {
            if (onFinishedLoad != null)
            {
                onFinishedLoad(false);
            }
            if (autoClose)
            {
                OnCloseClicked(string.Empty);
            }
            else
            {
                SetTitle(MyClasses.MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING_FAILED"));
                SetButtonDoneText(MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK"));
                SetActiveButtonDone(true);
            }
        }
        else
        {
            tryCount--;
            _adManager.LoadFyberRewardVideoInForeground();
        }
    }

    private void onActionCrossPromotionLoadedEvent(string obj)
    {
        if (!loadCrossPromotion)
        {
            return;
        }
        if (onFinishedLoad != null)
        {
            onFinishedLoad(true);
        }
    }
    /// <summary>
    /// Cross-promotion failures only use up retries; nothing is reloaded between them.
    /// </summary>
    private void onActionCrossPromotionFailedEvent(string obj)
    {
        if (!loadCrossPromotion)
        {
            return;
        }
        if (tryCount <= 0)
        {
            if (onFinishedLoad != null)
            {
                onFinishedLoad(false);
            }
            if (autoClose)
            {
                OnCloseClicked(string.Empty);
            }
            else
            {
                SetTitle(MyClasses.MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING_FAILED"));
                SetButtonDoneText(MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK"));
                SetActiveButtonDone(true);
            }
        }
        else
        {
            tryCount--;
        }
    }

    /// <summary>
    /// Notifies the listener with this dialog's GameObject before closing, then schedules the
    /// background interstitial reload.
    /// </summary>
    public void OnButtonClicked()
    {
        if (onButtonDoneClicked != null)
        {
            onButtonDoneClicked(this.gameObject);
        }
        OnCloseClicked(string.Empty);
        StartCoroutine("PendingCalbackFalseAds");
    }

    public void SetActiveButtonDone(bool value)
    {
        goButtonDone.SetActive(value);
    }

    public void SetTitle(string value)
    {
        txtTitle.text = value;
    }

    public void SetButtonDoneText(string value)
    {
        txtButtonDone.text = value;
    }

    /// <summary>
    /// Signature for onButtonDoneClicked; the sender is the dialog's own GameObject.
    /// </summary>
    public delegate void OnButtonDoneClicked(GameObject sender);
}

/// <summary>
/// Ad networks with fixed values 0 to 9.
/// </summary>
public enum IAdType
{
    Admob = 0,
    AdColony = 1,
    Chartboost = 2,
    Facebook = 3,
    Mopub = 4,
    MediaBrix = 5,
    Tapjoy = 6,
    UnityAds = 7,
    Vungle = 8,
    AppLovin = 9,
}
