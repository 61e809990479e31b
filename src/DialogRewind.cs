/*
 * Runs the rewind power-up during play. A cooldown counts down while the game is not paused, drawn
 * as a shrinking pie mesh and an mm:ss label; when it runs out, the rewind button becomes
 * clickable. A click pauses play and asks for confirmation: no-ads versions rewind directly, while
 * others watch an interstitial whose dismissal triggers Rewind. On the fifth and fifteenth rewind,
 * eligible players are offered a remove-ads purchase instead; a confirmed purchase unlocks ads
 * locally and grants the rewind. Setup must supply the ads and game managers before Update runs.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using Zenject;
using MyClasses;

public class DialogRewind : BaseGameDialog
{
    public Text m_TextCooldown;
    /// <summary>
    /// Becomes true once the cooldown reaches zero and is reset by Rewind. It alone decides whether
    /// the button is interactable.
    /// </summary>
    private bool m_CanRewind = false;

    private AdsManager m_adManager;
    private PhoenixManager m_phoenixManager;

    public Button rewindButton;

    public GameObject m_CooldownObject;

    public AudioSource rewindAudio;
	
    /// <summary>
    /// OnEnable overwrites both values with twice GameConfigs.rewindDuration, replacing the
    /// inspector value each time the dialog is enabled.
    /// </summary>
    public float m_TimeCooldownMax = 10f;
    private float m_TimeCooldown = 10f;

    private MeshRenderer m_MeshRenderer;
    private MeshFilter m_MeshFilter;

    /// <summary>
    /// Scratch data for the pie mesh. quaternion turns a point by angleStep degrees about Z, and
    /// the vertex and triangle lists are refilled and emptied on every MakeCircle call.
    /// </summary>
    Quaternion quaternion;
    float angleStep = 1f;
    List<Vector3> vertexList = new List<Vector3>();
    List<int> triangleList = new List<int>();
    Mesh mesh;

    private float m_CircleRadius = 38f;
    /// <summary>
    /// Holds the rewind yes/no dialog; while it is non-null, OnRewindButtonClicked does nothing.
    /// </summary>
    private Dialog2Buttons confirmDialog;

    /// <summary>
    /// Number of completed rewinds, kept in PlayerPrefs under key_rewindCount so it survives
    /// restarts. The purchase offer appears when it equals 4 or 14.
    /// </summary>
    private int rewindCount;

    //IAP SET UP
    [Inject]
    IAPManager iapManager;

    [Inject] protected AnalyticsManager _analyticsManager;
    [Inject] protected AccountManager _accManager;

    private DialogConfirmation dialogNoAdsPurchaseSuccess;

    private DialogConfirmation dialogRemoveAdConfirmed;

    void OnEnable()
    {
        // For example, rewindDuration 30 gives a 60-second cooldown.
        m_TimeCooldownMax = GameConfigs.rewindDuration * 2;
        m_TimeCooldown = GameConfigs.rewindDuration * 2;
    }

    // Use this for initialization
    void Start() 
	{
        mesh = new Mesh();
        m_MeshFilter = m_CooldownObject.GetComponent<MeshFilter>();
        m_MeshRenderer = m_CooldownObject.GetComponent<MeshRenderer>();

        quaternion = Quaternion.Euler(0, 0, angleStep);

        // Seeds the fan: vertex 0 is the centre, vertex 1 the top of the circle, and vertex 2 the
        // top turned by one angle step. MakeCircle restores exactly this seed after each build.
        vertexList.Add(new Vector3(0, 0, 0));
        vertexList.Add(new Vector3(0, m_CircleRadius, 0));
        vertexList.Add(quaternion * vertexList[1]);

        m_TimeCooldown = m_TimeCooldownMax;

        m_TextCooldown.gameObject.SetActive(false);

        // Loading the persisted count ties the purchase offer to total rewinds rather than rewinds
        // this session.
        rewindCount = PlayerPrefs.GetInt("key_rewindCount", 0);

        m_MeshRenderer.sortingOrder = 100;
    }

    public void Setup(AdsManager am, PhoenixManager pm)
    {
        m_adManager = am;
        m_phoenixManager = pm;
    }

    private void Update()
    {
        // The countdown freezes while the game is paused. m_phoenixManager is read here, so Setup
        // must run before the first Update.
        if (!m_phoenixManager.IsPauseGame())
        {
            m_TimeCooldown -= Time.deltaTime;
        }

        // Truncates to whole seconds; for example, 75.6 s gives minute 1 and second 15, shown as
        // 01:15s.
        int minute = (int)(m_TimeCooldown) / 60;
        int second = (int)(m_TimeCooldown) % 60;

        string minuteStr = minute.ToString();
        string secondStr = second.ToString();
        if (minute < 10)
        {
            minuteStr = "0" + minuteStr;
        }
        if (second < 10)
        {
            secondStr = "0" + secondStr;
        }
		

        // Scales the remaining fraction to 0–360 degrees (×100, then ×3.6); for example, 30 of 60
        // s left gives 180, a half circle. Once the timer drops below zero, degrees fall under 3
        // and MakeCircle hides the circle.
        float degrees = (m_TimeCooldown / m_TimeCooldownMax) * 100f * 3.6f;
				
		MakeCircle((int)degrees);

        m_TextCooldown.text = minuteStr + ":" + secondStr + "s";

        // The timer keeps counting below zero, so this label replaces the countdown text every
        // frame until Rewind resets it.
        if (m_TimeCooldown <= 0)
        {
            m_CanRewind = true;
            m_TextCooldown.text = "time\nrewind";
        }

        if (m_CanRewind)
        {
            rewindButton.interactable = true;
        }
        else
        {
            rewindButton.interactable = false;
        }
    }
    
    public void OnRewindButtonClicked(string data = null)
    {
        // Ignored until the cooldown ends and while a confirmation dialog is held. InterruptGame
        // pauses play before any dialog opens.
        if (m_CanRewind && confirmDialog == null)
        {
            gameManager.PlayGameScene.InterruptGame();

            // No-ads versions skip the ad: Yes goes straight to Rewind, and No or closing resumes
            // the game.
            if (AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame))
            {
                string title = MyLocalizationManager.LoadKey("_REWIND_HEADER").ToUpper();
                string content = string.Format(MyLocalizationManager.LoadKey("_REWIND_CONTENT_PREMIUM"), GameConfigs.rewindDuration);
				confirmDialog = gameManager.CreateYesNoDialog(string.Empty, title, content,
					MyLocalizationManager.LoadKey("_DIALOG_BUTTON_YES"), MyLocalizationManager.LoadKey("_DIALOG_BUTTON_NO"),
					Rewind, OnRewindNo, true, true, OnRewindNo);
            }
            else if(!NetworkManager.Instance.IsConnect)
            {
                // Retrying re-enters this method; cancelling resumes the game.
                gameManager.CreateNoInternetDialog(string.Empty, OnRewindButtonClicked, OnRewindNo, this != null);
            }
			else
			{
                // Counts 4 and 14 mean this is the fifth or fifteenth rewind. Eligible players
                // then see the purchase offer in place of the normal confirmation: Buy calls
                // RemoveAdsThisGame, and the ad button calls OnRewindYes.
                if (rewindCount == 4 || rewindCount == 14)
                {
                    if (!AccountManager.Instance.IsPremiumUser(GameConfigs.indexGame)
                        && !AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame)
                        && !AccountManager.Instance.IsUnderAge)
                    {
                        gameManager.PlayGameScene.skipShowingAdOnResume = true;

                        string title = MyLocalizationManager.LoadKey("_REWIND_IAP_HEADER").ToUpper();
                        string content = MyLocalizationManager.LoadKey("_REWIND_IAP_CONTENT");
                        string btnAdsText = MyLocalizationManager.LoadKey("_REWIND_IAP_WATCH_AD").ToUpper();

                        string btnPriceText = IAPManager.removeAdsPrice_Item(GameConfigs.indexGame);
                        // Falls back to a fixed label price when the store lookup has no valid
                        // price.
                        if (btnPriceText.Contains("InvalidValue"))
                        {
                            btnPriceText = "$1.99";
                        }
                        string btnBuyText = string.Format(MyLocalizationManager.LoadKey("_REWIND_IAP_BUY")
                                                          .ToUpper(), btnPriceText);

                        gameManager.CreateYesNoDialog("usedialog2options", title, content,
                                                      btnBuyText, btnAdsText,
                                                      RemoveAdsThisGame, OnRewindYes, 
													  true, true, OnRewindNo);

                        return;
                    }
                }

                // Players who are not at an offer count, or not eligible for the offer, get the
                // plain confirmation, where Yes leads to the interstitial through OnRewindYes.
                gameManager.PlayGameScene.skipShowingAdOnResume = true;

                string title_ = MyLocalizationManager.LoadKey("_REWIND_HEADER").ToUpper();
				string content_ = string.Format(MyLocalizationManager.LoadKey("_REWIND_CONTENT_FREEMIUM"), 
			                            GameConfigs.rewindDuration);
				confirmDialog = gameManager.CreateYesNoDialog(string.Empty, title_, content_, 
				                       MyLocalizationManager.LoadKey("_DIALOG_BUTTON_YES"), MyLocalizationManager.LoadKey("_DIALOG_BUTTON_NO"), 
				                       OnRewindYes, OnRewindNo,
				                       true, true, OnRewindNo);
			}
		}
	}

    /// <summary>
    /// Rebuilds the pie as a triangle fan from the centre. Each loop step adds one triangle joining
    /// the centre, the newest rim point and the one before it, then turns the newest point by
    /// angleStep to make the next. For example, degrees 180 gives 179 triangles spanning 179
    /// degrees from the top. Below 3 degrees the object is hidden instead.
    /// </summary>
    public void MakeCircle(int degrees)
    {
        if (degrees < 3)
        {
            m_CooldownObject.SetActive(false);
            return;
        }

        m_CooldownObject.SetActive(true);

        // Clearing first keeps old triangle indices from pointing past a shorter new vertex array
        // when the vertices are assigned.
        mesh.Clear();

        for (int i = 0; i < degrees - 1; i++)
        {
            triangleList.Add(0);
            triangleList.Add(vertexList.Count - 1);
            triangleList.Add(vertexList.Count - 2);

            vertexList.Add(quaternion * vertexList[vertexList.Count - 1]);
        }

        mesh.vertices = vertexList.ToArray();
        mesh.triangles = triangleList.ToArray();
        m_MeshFilter.mesh = mesh;

        // The lists are shared across calls, so they are emptied and reseeded for the next build.
        triangleList.Clear();
        vertexList.Clear();
        vertexList.Add(new Vector3(0, 0, 0));
        vertexList.Add(new Vector3(0, m_CircleRadius, 0));
        vertexList.Add(quaternion * vertexList[1]);
    }

    public void SetCooldownCircleVisibility(bool isVisible)
    {
        m_MeshRenderer.enabled = isVisible;
    }

    /// <summary>
    /// Toggles the Button component itself, separately from the interactable flag that Update sets
    /// every frame.
    /// </summary>
    public void SetRewindButtonVisibility(bool isVisible)
    {
        this.rewindButton.enabled = isVisible;
    }

    public void RemoveAdsThisGame(string data = null)
    {
        // Offline, a retry re-runs OnRewindButtonClicked. Online, a purchase starts only when no
        // loading dialog is up, so a second tap during a purchase starts nothing.
        if (!NetworkManager.Instance.IsConnect)
        {
            gameManager.CreateNoInternetSignInRequiredDialog(OnRewindButtonClicked, null, null, this != null);
        }
		else if (GameManager.mLoadingDialog == null)
        {
            purchaseItem(IAPManager.SKU_REMOVEADS_ITEM[GameConfigs.indexGame]);
        }
    }

    public void purchaseItem(string productID, bool isSubscription = false)
    {
        PhoenixDebug.Log("IAP", "purchaseItem CALLED");
        // GameManager.mLoadingDialog holds a single shared loading dialog. Any existing one is
        // finished before the purchase dialog replaces it, and the new one has its button turned
        // off.
        if (GameManager.mLoadingDialog != null)
        {
            GameManager.mLoadingDialog.FinishedLoading("");
            GameManager.mLoadingDialog = null;
        }

        GameManager.mLoadingDialog = gameManager.CreateLoadingDialog("", MyLocalizationManager.LoadKey("_DIALOG_PURCHASE_NO_ADS_PROCESSING"));
        GameManager.mLoadingDialog.SetActiveButton(false);

        // Both store calls report back through OnPurchaseSuccessed or OnPurchaseFailed.
        if (!isSubscription)
            iapManager.purchaseProduct(productID, OnPurchaseSuccessed, OnPurchaseFailed);
        else
            iapManager.purchaseSubscription(productID, OnPurchaseSuccessed, OnPurchaseFailed);
    }

    #region onepf
    private void OnPurchaseSuccessed(OnePF.Purchase purchaseInfo)
    {
        PhoenixDebug.Log("IAP", "OnPurchaseSuccess CALLED");
        PhoenixDebug.Log("IAP", "OnPurchaseSuccessed: " + purchaseInfo);

        if (GameManager.mLoadingDialog != null)
        {
            GameManager.mLoadingDialog.FinishedLoading("");
            GameManager.mLoadingDialog = null;
        }

        // A null purchase only closes the loading dialog. A real one gets a fresh loading dialog
        // that stays up until ClampUserRole closes it.
        if (purchaseInfo != null)
        {
            GameManager.mLoadingDialog = gameManager.CreateLoadingDialog("", MyLocalizationManager.LoadKey("_DIALOG_PURCHASE_NO_ADS_PROCESSING"));
            GameManager.mLoadingDialog.SetActiveButton(false);

            FinishPurchase(purchaseInfo);
        }
    }

    private void FinishPurchase(OnePF.Purchase purchaseInfo)
    {
        // Clears the selected SKU and records the purchase for analytics. It then shows a success
        // dialog whose confirm and close both call ClampUserRole, with the SKU in confirmData, so
        // dismissing it either way applies the purchase.
        iapManager.selectedSku = null;

        PhoenixDebug.Log("IAP_MainMenu:: _OnClientVerifyPaymentCallback status=SUCCESS");

        if (_analyticsManager != null)
        {
            _analyticsManager.BuyNoAdsAfPurchase(purchaseInfo, purchaseInfo.Sku, purchaseInfo.OrderId);
        }

        string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_SUCCESS");
        string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_PURCHASE_NO_ADS_SUCCESS");

        this.dialogNoAdsPurchaseSuccess = this.GameManager.CreateConfirmationDialog("", title, content);
        this.dialogNoAdsPurchaseSuccess.confirmAction = ClampUserRole;
        this.dialogNoAdsPurchaseSuccess.closeAction = ClampUserRole;
        this.dialogNoAdsPurchaseSuccess.confirmData = purchaseInfo.Sku;
    }
    #endregion
	private void _OnCheckPayment(string msg)
    {
        // Handles a payment-check result string. Empty means the purchase failed, and text
        // containing "ERROR:" is shown as-is. Anything else is treated as a payment ID: it
        // subscribes the user's paying status and opens the same success dialog that leads to
        // ClampUserRole.
        PhoenixDebug.Log("IAP", "OnCheckPayment CALLED - PAYMENT ID: " + msg);

        iapManager.selectedSku = null;

        if (string.IsNullOrEmpty(msg))
        {
            this.GameManager.CreateConfirmationDialog("", MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR"), MyLocalizationManager.LoadKey("_DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_CANT_BUY"));
        }
        else if (msg.Contains("ERROR:"))
        {
            this.GameManager.CreateConfirmationDialog("", MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR"), msg);
        }
        else
        {
            this.GameManager.FirebaseManager.SubscribeUserPayingStatus();

            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_SUCCESS");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_PURCHASE_NO_ADS_SUCCESS");

            this.dialogNoAdsPurchaseSuccess = this.GameManager.CreateConfirmationDialog("", title, content);
            this.dialogNoAdsPurchaseSuccess.confirmAction = ClampUserRole;
            this.dialogNoAdsPurchaseSuccess.closeAction = ClampUserRole;
            this.dialogNoAdsPurchaseSuccess.confirmData = msg;
        }
    }

    private void OnPurchaseFailed(int error, string message)
    {
        PhoenixDebug.LogError("IAP", "OnPurchaseFailed: eror: " + error + " ; message: " + message);

        if (GameManager.mLoadingDialog != null)
        {
            GameManager.mLoadingDialog.FinishedLoading("");
            GameManager.mLoadingDialog = null;
        }

        // Only the "Item Already Owned" message gets its own dialog; every failure then resumes
        // the game through OnRewindNo.
        if (message.Contains("Item Already Owned"))
        {
            this.GameManager.CreateConfirmationDialog("", MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR"), MyLocalizationManager.LoadKey("_DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_ALREADY_OWNED"));
        }

        OnRewindNo();
    }

    /************************END IAP INTEGRATION*************************/
    private void ClampUserRole(string paymentID)
    {
        // Runs when the success dialog is confirmed or closed. It closes the loading dialog and
        // asks AccountManager to enable the purchase locally, with ClampUserRoleCallback as the
        // result handler. It then shows the remove-ads notice, saves prefs, updates ads and grants
        // the rewind at once, so the purchase replaces watching the ad.
        PhoenixDebug.Log("IAP", "ClampUserRole: " + paymentID);

        if (GameManager.mLoadingDialog != null)
        {
            PhoenixDebug.Log("IAP", "ClampUserRole - GameManager.mLoadingDialog != null - CLOSING mLoadingDialog");
            GameManager.mLoadingDialog.FinishedLoading("");
            GameManager.mLoadingDialog = null;
        }

        AccountManager.Instance.setKeyIsEnableLocalIAP(paymentID, ClampUserRoleCallback);
        string desc = string.Empty;
        if (AccountManager.Instance.IsNoAdsVersion_All)
        {
            desc = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_REMOVE_ADS_ALL_GAME");
        }
        else
        {
            desc = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_REMOVE_ADS_THIS_GAME");
        }
        dialogRemoveAdConfirmed = this.GameManager.CreateConfirmationDialog("", MyLocalizationManager.LoadKey("_REMOVE_ADS_TITLE"), desc);
        dialogRemoveAdConfirmed.ClosePreviousDialogs = true;

        PlayerPrefs.Save();

        GameSceneComponent.UpdateAds(false);
        GameSceneComponent.UpdateNoAdsButton();

        Rewind(string.Empty);
    }

    private void ClampUserRoleCallback(string msg)
    {
        PhoenixDebug.Log("IAP", "ClampUserRoleCallback.msg: " + msg);

        if (msg.Contains("ERROR:"))
        {
            // Takes the text after the last colon as the error code; for example, "ERROR:120"
            // gives "120", which shows the already-used dialog. Any other code first checks the
            // connection, then reports either a connection error or a restore error.
            string st = msg.Substring(msg.LastIndexOf(":") + 1);
            PhoenixDebug.Log("IAP", "Cannot upgrade User's Role");

            if (st == "120")
            {
                string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_UPDATE_USER_ERROR_ALREADY_USE");
                string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_UPDATE_USER_ERROR_ALREADY_USE");
                this.GameManager.CreateConfirmationDialog("", title, content);
            }
            else
            {
                StartCoroutine(ServicesManager.Instance.checkInternetConnection(ClampUser_Error));
            }
        }
        else
        {
            // On success the remove-ads notice and the ad updates from ClampUserRole are repeated.
            string desc = string.Empty;
            if (AccountManager.Instance.IsNoAdsVersion_All)
            {
                desc = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_REMOVE_ADS_ALL_GAME");
            }
            else
            {
                desc = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_REMOVE_ADS_THIS_GAME");
            }
            dialogRemoveAdConfirmed = this.GameManager.CreateConfirmationDialog("", MyLocalizationManager.LoadKey("_REMOVE_ADS_TITLE"), desc);
            dialogRemoveAdConfirmed.ClosePreviousDialogs = true;
            GameSceneComponent.UpdateAds(false);
            GameSceneComponent.UpdateNoAdsButton();
        }
    }

    private void ClampUser_Error(bool isConnected)
    {
        if (!isConnected)
        {
            ServicesManager.Instance.showConnectionError();
        }
        else
        {
            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_RESTORE_PURCHASE_ERROR");
            string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_RESTORE_PURCHASE_ERROR");
            this.GameManager.CreateConfirmationDialog("", title, content);
        }
    }

    public void OnRewindYes(string data = null)
    {
        PhoenixDebug.LogError("#RW - ON REWIND YES");

        // Unhooks itself from the confirmation dialog's close action, so a later close of that
        // dialog does not call this again.
        if (confirmDialog != null && confirmDialog.closeAction != null)
        {
            confirmDialog.closeAction -= OnRewindYes;
        }

        _analyticsManager.SendRewindEvent("af_rewind_freemium_ad_view_accepted");

        // Marks the game as interrupted by the ad and routes the ad callbacks: dismissal calls
        // Rewind, and showing logs the view. If no interstitial is ready, one is loaded, and
        // Rewind is still reached only through the dismissal callback.
        gameManager.PlayGameScene.isInterruptedByRewardVideo = true;

        m_adManager.skipShowingAdOnResume = true;
        m_adManager.onActionInterstitialDismissedEvent  = Rewind;
        m_adManager.onActionInterstitialShownEvent = _OnInterstialShown;

        if (m_adManager.IsInterstitialLoaded)
        {
            m_adManager.ShowInterstitial();
        }
        else
        {
            PhoenixDebug.Log("ADS", "PlayGameScene INTERSTITIAL NOT LOADED, START CALLING IN FOREGROUND");
            m_adManager.LoadInterstitial(true, true);
        }
    }

    private void _OnInterstialShown(string data = null)
    {
        // Clears itself first so the view is logged once per shown ad.
        m_adManager.onActionInterstitialShownEvent = null;
        _analyticsManager.sendAppsFlyerAdViewEvent("successful_view", "rewind_game", string.Empty, AnalyticsManager.EAdType.interstitial.ToString(), AnalyticsManager.AdLocation.rewind.ToString());
    }

    public void OnRewindNo(string data = null)
    {
        PhoenixDebug.LogError("#RW - ON REWIND NO");

        // Uses Unity's object check: with no game manager set, the game is not resumed, but the
        // rejection is still logged.
        if (m_phoenixManager)
        {
            gameManager.PlayGameScene.ReturnToGame();
        }

        _analyticsManager.SendRewindEvent("af_rewind_freemium_ad_view_rejected");
    }

    void Rewind(string data = null)
    {
        // Only no-ads versions log the premium events here; ad-supported rewinds are logged in
        // OnRewindYes.
        if (AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame))
        {
            _analyticsManager.SendRewindEvent("af_rewind_premium_ad_view_accepted");
            _analyticsManager.sendAppsFlyerContentViewEndEvent(AnalyticsManager.EAdType.interstitial.ToString(), AnalyticsManager.AdLocation.rewind.ToString());
        }

        // Each rewind moves the count toward the 4 and 14 offer points, and PlayerPrefs keeps it
        // across sessions.
        rewindCount++;
        PlayerPrefs.SetInt("key_rewindCount", rewindCount);

        gameManager.PlayGameScene.isInterruptedByRewardVideo = false;

        // Dropping the ad callbacks keeps later interstitials from triggering another rewind.
        m_adManager.onActionInterstitialDismissedEvent = null;
        m_adManager.onActionInterstitialShownEvent = null;

        // Restarts the full cooldown and locks the button; Update re-enables it when the timer
        // next reaches zero.
        m_TimeCooldown = m_TimeCooldownMax;
        m_CanRewind = false;
        
        // Resuming, the video and the sound need the game manager from Setup; without it only the
        // counter and cooldown change.
        if (m_phoenixManager)
        {
            gameManager.PlayGameScene.ReturnToGameOnRewind();
            m_phoenixManager.PlayReWindVideo();
            rewindAudio.Play();
        }
    }
}
