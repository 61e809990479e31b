/*
 * Gives a game scene shared purchase and ad behaviour. The constructor takes the scene's
 * GameManager, then fills any manager reference that is still null from components on the
 * GameCore(Clone) object. RestorePurchase collects the stored remove-ads purchases and hands them
 * to the account check. That check's callback shows a success or error dialog and, on success,
 * refreshes the ads and the no-ads button. UpdateAds records premium flags, then either hides the
 * main-menu banner or re-shows it and loads an interstitial.
 */
using UnityEngine;

using Zenject;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using OnePF;

public class GameSceneComponent
{
    [Inject]
    private IAPManager iapManager;

    [Inject]
    protected AdsManager _adManager;

    private BaseGameScene curGameScene;
    private GameManager gameManager;


    public GameSceneComponent(BaseGameScene gameScene)
    {
        curGameScene = gameScene;
        gameManager = curGameScene.GameManager;

        // Each fallback below needs a GameCore(Clone) object to exist in a loaded scene.
        GameObject gameCore = GameObject.Find("GameCore(Clone)");

        if (iapManager == null)
        {
            iapManager = gameCore.GetComponent<IAPManager>();
        }

        if (gameManager == null)
        {
            gameManager = gameCore.GetComponent<GameManager>();
        }

        if (_adManager == null)
        {
            _adManager = gameCore.GetComponent<AdsManager>();
        }

        
    }

    public AdsManager GetAdsManager()
    {
        return _adManager;
    }

    public void RestorePurchase()
    {
        List<Purchase> purchaseReturn = new List<Purchase>();
        // One purchase is looked up per remove-ads SKU, in SKU order, so the array passed on lines
        // up with SKU_REMOVEADS_ITEM.
        for (int i = 0; i < IAPManager.SKU_REMOVEADS_ITEM.Length; i++)
        {
            purchaseReturn.Add(iapManager.GetPurchase(IAPManager.SKU_REMOVEADS_ITEM[i]));
        }
        //check purchase
        AccountManager.Instance.CheckPurchase(purchaseReturn.ToArray(), null, OnRestorePurchaseCBSuccess);
    }

    private void OnRestorePurchaseCBSuccess(bool status)
    {
        if (status)
        {
            string title = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_RESTORE_PURCHASE_SUCCESS");
            string content = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_RESTORE_PURCHASE_SUCCESS");
            
            gameManager.CreateConfirmationDialog(string.Empty, title, content);
            UpdateAds();
            UpdateNoAdsButton();
        }
        else
        {
            gameManager.CreateConfirmationDialog(string.Empty, MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_RESTORE_PURCHASE_ERROR"), MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_RESTORE_PURCHASE_ERROR"));
        }
    }

    public void UpdateAds(bool isSubscription = false)
    {
        //set when purchase all ads
        if (AccountManager.Instance.IsNoAdsVersion_All)
            AccountManager.Instance.setKeyIsLocalPremiumUser(IAPManager.SKU_REMOVEADS_ITEM.Length - 1, true);

        if (AccountManager.Instance.IsPaidUser(GameConfigs.indexGame))
            AccountManager.Instance.setKeyIsLocalPremiumUser(GameConfigs.indexGame, true);

        // PlayerPrefs is flushed before the ad state changes.
        PlayerPrefs.Save();

        // Only the main-menu native banner index is hidden here.
        if (AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame))
        {
			_adManager.HideLoadedBanner(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX);
        }
        else
        {
            // The banner refresh applies only in a MainMenuScene. The interstitial is loaded in
            // any scene unless one is already loaded.
            MainMenuScene mngmainMenu = curGameScene as MainMenuScene;
            if (mngmainMenu != null)
            {
                mngmainMenu.isShowingNativeBanner = true;
                mngmainMenu.RefreshBanner();
            }

            //load interstitial
            if (!_adManager.IsInterstitialLoaded)
                _adManager.LoadInterstitial(false, true);
        }
    }

    public void UpdateNoAdsButton()
    {        
        Button noAdsBtn = null;
        PhoenixDebug.LogFormat("UpdateNoAdsButton in {0}", curGameScene.name);
        MainMenuScene mngmainMenu = curGameScene as MainMenuScene;
        // Only main-menu and choose-game scenes supply a no-ads button; any other scene returns
        // early.
        if (mngmainMenu == null)
        {
            ChooseGameScene chooseGame = curGameScene as ChooseGameScene;
            if (chooseGame == null)
                return;
            noAdsBtn = chooseGame.btnNoAds;
        }
        else
        {
            noAdsBtn = mngmainMenu.btnNoAds;
        }

        if (noAdsBtn != null)
        {
            bool activeAction = false;
            
            // The button stays clickable until the all-games purchase is owned, even if the
            // current game alone is ad-free.
            if (!AccountManager.Instance.IsNoAdsVersion_All)
            {
                activeAction = true;
            }
            
            PhoenixDebug.LogFormat("UPDATE NO ADS BUTTON Action{0}", activeAction);
            noAdsBtn.interactable = activeAction;
        }
    }

    public void UpdateLeaderboardButton()
    {
        MainMenuScene mngmainMenu = curGameScene as MainMenuScene;
        if (mngmainMenu != null)
        {
        }
    }
}
