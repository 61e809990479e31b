/*
 * Shows the remove-ads offer. The buy button's label comes from the store price for this game's
 * SKU, or falls back to a plain "BUY" when the store has no valid price. Price loading starts from
 * three places: OnEnable's init, Update re-running init, and the WaitLoadIAManager coroutine. All
 * of them wait for the IAP manager handed in through SetupIAPManager. After sign-in, Refresh
 * enables the button only for users who can still buy. Buy and restore clicks each check the
 * network, then sign-in, then act, and register themselves as the retry callback when offline.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Zenject;
using MyClasses;

public class DialogDorbetorForever : BaseGameDialog {
	
	public BaseGameDialog mPrefabRemoveAdsDescDialog;

    public MyUGUIButton mBuyFor;

	/// <summary>
	/// Invoked by removeAds with GameConfigs.indexGame; nothing happens when no handler is
	/// attached.
	/// </summary>
	public System.Action<int> RemoveAdsThisGame;

    /// <summary>
    /// Set through SetupIAPManager; while it is null, Update does nothing and WaitLoadIAManager
    /// keeps waiting.
    /// </summary>
    IAPManager iapManager;

    public void SetupIAPManager(IAPManager _iapM)
    {
        this.iapManager = _iapM;
    }


    public Text title;
    public Text txtRestorePurchase;
    public Text txtMessage;
    public GameObject goRestorePurchase;
    /// <summary>
    /// Set when WaitLoadIAManager finishes, on both of its paths; from then on Update stops
    /// re-running init.
    /// </summary>
    bool isCalled;
    bool hasRefreshed;

    void OnEnable()
    {
        PhoenixDebug.Log("PHX", "CHECKING DORBETOR FOREVER OPENING");
        MainMenuScene mainScene = FindObjectOfType<MainMenuScene>();
        // init still runs after this close request, since nothing returns here.
        if (mainScene.hideDorbetorForever)
        {
            OnCloseClicked("");
        }

		init();
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Label price used only when no IAP manager is set before init formats the button, because
    /// then no store lookup replaces it.
    /// </summary>
    string iapPrice = "$1.99";

    string getSku
    {
        get 
        {
            return IAPManager.SKU_REMOVEADS_ITEM[GameConfigs.indexGame];
        }
    }

    void init()
    {
        if (iapManager != null)
        {
            string sku = getSku;
            iapPrice = iapManager.GetPriceFromSKUDetails(sku);
        }


        // A lookup result containing "InvalidValue" means the store has no price. The server price
        // is then only logged and the button shows the literal BUY. For example, a store result of
        // "$2.49" instead fills the _DORBETOR_FOREVER_BUY_FOR template.
        if (iapPrice.Contains("InvalidValue"))
        {
            this.iapPrice = AccountManager.Instance.PremiumPrice;
            PhoenixDebug.Log("IAP", "Query GameServer price=" + this.iapPrice);

            this.mBuyFor.SetText("BUY");
        }
        else
        {
            this.mBuyFor.SetText(string.Format(MyLocalizationManager.LoadKey("_DORBETOR_FOREVER_BUY_FOR"), iapPrice));
        }
    

        this.goRestorePurchase.SetActive(false);
        this.txtMessage.text = string.Format(MyLocalizationManager.LoadKey("_DORBETOR_FOREVER_MESSAGE"), "2");
        // Each init call starts another WaitLoadIAManager, so calls from Update can run several
        // waits side by side until isCalled is set.
        this.StartCoroutine(WaitLoadIAManager());
    }


    void Update()
    {
        // Once an IAP manager exists, init runs every frame until WaitLoadIAManager sets isCalled.
        if (iapManager == null || this.isCalled)
            return;
       


        init();
    }

    IEnumerator WaitLoadIAManager()
    {
        while (iapManager == null)
        {
            yield return null;
        }

        
        this.iapPrice = iapManager.GetPriceFromSKUDetails(getSku);
        if (iapPrice.Contains("InvalidValue"))
        {
            this.iapPrice = AccountManager.Instance.PremiumPrice;
            PhoenixDebug.Log("IAP", "Query GameServer price=" + this.iapPrice);
            this.mBuyFor.SetText("BUY");
        }
        else
        {
            this.mBuyFor.SetText(string.Format(MyLocalizationManager.LoadKey("_DORBETOR_FOREVER_BUY_FOR"), iapPrice));
        }

        // Only an enabled buy button is refreshed, and only after sign-in completes.
        if (this.mBuyFor.enabled)
        {
            while (!AccountManager.Instance.IsAuthenticated)
            {
                yield return null;
            }
            this.Refresh();
            this.isCalled = true;
        }
        else
        {
            this.isCalled = true;
        }
    }
    
    public void OnButtonHintClicked()
    {
        DialogRemoveDescAds dialog = (DialogRemoveDescAds)this.gameManager.DIALOG_OPENER.OpenDialog(this.mPrefabRemoveAdsDescDialog);
    }
    
    public void OnButtonRestorePurchaseClicked(bool isConnected)
    {
        // Two outcomes. A no-ads version whose user is not both premium and allowed subscriptions
        // gets the "already" dialog. Every other case goes on to restore, for example a no-ads,
        // premium user with subscriptions allowed, or any non-no-ads version.
        bool processRestore = true;

        if (AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame))
        {
            if (AccountManager.Instance.IsPremiumUser(GameConfigs.indexGame) && AccountManager.Instance.isSubscriptionAllowed)
            {
                processRestore = false;
            }
        }
        else
        {
            processRestore = false;
        }

        if (processRestore)
        {
            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_RESTORE_PURCHASE_NO_ADS_ALREADY");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_RESTORE_PURCHASE_NO_ADS_ALREADY");

            this.gameManager.CreateConfirmationDialog(string.Empty, title, content);
        }
		else if(!NetworkManager.Instance.IsConnect)
		{
            // Registering this handler makes a connection retry run the whole check again; the
            // bool parameter is what lets it fit this callback.
            NetworkManager.Instance.onRetryCallback = OnButtonRestorePurchaseClicked;
            this.gameManager.CreateNoInternetSignInRequiredDialog(NetworkManager.Instance.OnConnectionRetry, null, null, true);
		}
		else if(!AccountManager.Instance.IsAuthenticated)
		{
            // Signs in first, then restores through the sign-in callback.
            ServicesManager.Instance.SignIn(restorePurchase, true);
		}
		else
		{
            restorePurchase(true);
		}
    }
    /// <summary>
    /// Restores through the main menu's game scene component; does nothing when either is missing.
    /// </summary>
    private void restorePurchase(bool success)
    {
        MainMenuScene mainScene = FindObjectOfType<MainMenuScene>();
        if (mainScene != null && mainScene.GameSceneComponent != null)
        {
            mainScene.GameSceneComponent.RestorePurchase();
        }
    }
    public void OnButtonFreePlayClicked()
    {
        this.OnCloseClicked("true,DorbetorForever");
    }

    public void OnButtonBuyPremiumClicked(bool tmp)
    {
        if (!NetworkManager.Instance.IsConnect)
        {
            NetworkManager.Instance.onRetryCallback = OnButtonBuyPremiumClicked;
            this.gameManager.CreateNoInternetSignInRequiredDialog(NetworkManager.Instance.OnConnectionRetry, null, null, this != null);
        }
        else if (!AccountManager.Instance.IsAuthenticated)
        {
            ServicesManager.Instance.SignIn(removeAds, true);
        }
        else
        {
            removeAds(true);
        }
    }

    /// <summary>
    /// success only sets buyAfterLogin, so the purchase is requested even after a failed sign-in if
    /// the user can still buy. That holds when subscriptions are allowed and the user is not
    /// subscribed, or when this game's product is allowed and the user is not premium.
    /// </summary>
    private void removeAds(bool success)
    {
        if(success) {
            AccountManager.Instance.buyAfterLogin = true;
        }


        if (
            ((AccountManager.Instance.isSubscriptionAllowed &&
            !AccountManager.Instance.IsSubscribeUser)||
            (AccountManager.isProductionAllowed[GameConfigs.indexGame] && !AccountManager.Instance.IsPremiumUser(GameConfigs.indexGame)))
        )
        {
            if (RemoveAdsThisGame != null)
            {
                RemoveAdsThisGame(GameConfigs.indexGame);
            }
        }
    }

    public void Refresh()
    {
        bool Enable = false;

        // Same eligibility test as removeAds, applied only to users who are not already paid
        // users. An ineligible user gets a grey, disabled button.
        if (!AccountManager.Instance.IsPaidUser(GameConfigs.indexGame))
        {
            if ((AccountManager.Instance.isSubscriptionAllowed &&
            !AccountManager.Instance.IsSubscribeUser) ||
            (AccountManager.isProductionAllowed[GameConfigs.indexGame] && !AccountManager.Instance.IsPremiumUser(GameConfigs.indexGame)))
            {
                Enable = true;
            }
        }
        

        if (!this.hasRefreshed)
        {
            this.hasRefreshed = true;
        }
            
        this.mBuyFor.SetGray(!Enable);
		this.mBuyFor.SetEnable(Enable);
    }
    
    public void PurchaseSuccess()
    {
        this.OnCloseClicked("true,DorbetorForever");
    }
}
