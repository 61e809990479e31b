/*
 * Runs a numeric-keypad age dialog that the physical back button cannot close. Start loads age
 * thresholds from a JSON resource into AgeGatePolicy, finds the toggles and buttons, and greys out
 * Done and Delete while the entry is empty. AddText and DeleteText edit an entry of up to two
 * digits, and isValidAge parses it into tempAge. OnButtonOKClicked then sends that age to
 * PlayerPrefs, analytics, the account, push-notification permission, Firebase and the main menu.
 * On a rejected age it clears the entry and shows a localized age-limit message.
 */
using MiniJSON;
using MyClasses;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class AgeGateGG : BaseGameDialog
{

    [Inject] AnalyticsManager mAnalyticsManager;
    private const string key_age_avaliable = "key_age_avaliable";

    public Text inputField;
    private int tempAge = 0;
    public Animator mainAgeGateAnimator;
    /// <summary>
    /// Shares its PlayerPrefs key with AgeGate.IsAgeAvaliable. Here a missing key reads as 1,
    /// meaning first launch, and an accepted age writes 0.
    /// </summary>
    public static bool FirstTimeLauchGame
    {
        get { return PlayerPrefs.GetInt(key_age_avaliable, 1) == 1; }
        set
        {
            PlayerPrefs.SetInt(key_age_avaliable, value ? 1 : 0);
        }
    }

    private GameObject ageGatePanel;
    private Toggle mTgMale;
    private Toggle mTgFemale;
    private Button mBtnDelete;
    private Button mBtnDone;
    private Image mImgBtnDelete;
    private Image mImgBtnDone;
    private MainMenuScene m_MainMenuScene;
    public override void OnOpen(string data)
    {
        base.OnOpen(data);
        CanBeClosedByPhysicalBackBtn = false;
    }

    // Use this for initialization
    void Start()
    {
        ageGatePanel = MyUtilities.FindObject(gameObject, "AgeGatePanel");

        ReadAgeGateConfig();

        // Hidden while FirstTimeLauchGame is still true, shown on later openings.
        MyUtilities.FindObject(gameObject, "btnClose").SetActive(FirstTimeLauchGame ? false : true);
        mTgMale = MyUtilities.FindObject(gameObject, "maleToggle").GetComponent<Toggle>();
        mTgFemale = MyUtilities.FindObject(gameObject, "femaleToggle").GetComponent<Toggle>();

        GameObject goBtnDelete = MyUtilities.FindObject(gameObject, "btnx");
        GameObject goBtnDone = MyUtilities.FindObject(gameObject, "btnEnter");

        mBtnDelete = goBtnDelete.GetComponent<Button>();
        mBtnDone = goBtnDone.GetComponent<Button>();

        mImgBtnDelete = goBtnDelete.GetComponent<Image>();
        mImgBtnDone = goBtnDone.GetComponent<Image>();

        mTgMale.isOn = false;
        mTgFemale.isOn = false;
        _RefreshButtonStatus();

        m_MainMenuScene = transform.parent.gameObject.GetComponent<MainMenuScene>();

    }
    void OnEnable()
    {
        // On the first activation OnEnable runs before Start, when the toggles are still
        // unassigned; later re-enables reset both to off.
        if ((mTgFemale != null))
        {
            mTgMale.isOn = false;
            mTgFemale.isOn = false;
        }
    }

    void CheckAgeGate()
    {
    }
    #region textfield UI Method
    /// <summary>
    /// Done and Delete share one state. Both are enabled with the default material once any digit
    /// is entered, and both are non-interactable with the grayscale material while the entry is
    /// empty.
    /// </summary>
    private void _RefreshButtonStatus()
    {
        if (inputField.text != string.Empty)
        {
            mImgBtnDone.material = null;
            mBtnDone.interactable = true;

            mImgBtnDelete.material = null;
            mBtnDelete.interactable = true;
        }
        else
        {
            mImgBtnDone.material = MyAssetManager.Get2DGrayScale();
            mBtnDone.interactable = false;

            mImgBtnDelete.material = MyAssetManager.Get2DGrayScale();
            mBtnDelete.interactable = false;
        }
    }
    /// <summary>
    /// Rejects a leading zero and caps the entry at two digits, so values run from 1 to 99. After
    /// pressing 4 and 2, a third digit is ignored but still plays the sound; a rejected leading
    /// zero returns before the sound.
    /// </summary>
    public void AddText(int i)
    {

        if (i == 0 && inputField.text.Length == 0)
        {
            return;
        }
        if (inputField.text.Length < 2)
        {
            inputField.text += i.ToString();
        };
        _RefreshButtonStatus();

        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.POP);
        }
    }

    public void DeleteText()
    {
        if (inputField.text.Length > 0)
        {
            inputField.text = inputField.text.Remove(inputField.text.Length - 1, 1);
        }
        _RefreshButtonStatus();
    }
    #endregion

    /// <summary>
    /// Writes the parsed number into tempAge as a side effect, and OnButtonOKClicked reads it from
    /// there; a failed parse leaves tempAge at 0.
    /// </summary>
    private bool isValidAge()
    {
        if (inputField.text.Length > 3) { return false;}
        if (Int32.TryParse(inputField.text, out tempAge))
        {
            return AgeGatePolicy.IsValidAge(tempAge);
        }

        return false;
    }

    void SetActiveFalse()
    {
        gameObject.SetActive(false);
    }

    public void OnButtonOKClicked()
    {
        if (isValidAge())
        {
            FirstTimeLauchGame = false;
            // Falls back to a scene lookup of the GameCore clone when injection has not filled the
            // field.
            if (mAnalyticsManager == null)
                mAnalyticsManager = GameObject.Find("GameCore(Clone)").GetComponent<AnalyticsManager>();
            mAnalyticsManager.AgeGateComplete(tempAge, mTgMale.isOn, mTgFemale.isOn);
            PlayerPrefs.SetInt("local_age", tempAge);
            AccountManager.Instance.UserAge = tempAge;
            // IsUnderAge is read after UserAge is set on the line above, so cross promotion
            // follows the new age.
            AccountManager.Instance.ShowCrossPromotionOnStartUp = !AccountManager.Instance.IsUnderAge;
            OnCloseClicked(string.Empty);
            ShowNativeAds();

            TogglePushNotificationStatus();
            gameManager.FirebaseManager.SubscribeAge(tempAge);

            if (GameManager.MainMenuScene != null)
            {
                gameManager.MainMenuScene.UpdateMoreGamesButton();
                gameManager.MainMenuScene.GameSceneComponent.UpdateAds(false);
                gameManager.MainMenuScene.GameSceneComponent.UpdateNoAdsButton();
            }

            // Only an authenticated account gets the age uploaded; otherwise it stays in
            // PlayerPrefs and AccountManager.
            if (AccountManager.Instance.IsAuthenticated)
            {
                PhoenixDebug.Log("AGEGATE", "UPLOADING AGE TO SERVER | AGE = " + tempAge);
                AccountManager.Instance.UpdateUserAge(tempAge);
            }
        }
        else
        {
            inputField.text = string.Empty;
            if (gameManager == null)
            {
                gameManager = GameObject.FindObjectOfType<GameManager>();
            }
            string title = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_AGE_GATE_AGE_LIMIT");
            // The localized content is a format string filled with the minimum and maximum ages
            // from AgeGatePolicy.
            string content = string.Format(MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_AGE_GATE_AGE_LIMIT"), AgeGatePolicy.REQUIRED_AGE, AgeGatePolicy.MAX_AGE);
            gameManager.CreateConfirmationDialog(string.Empty, title, content, null);
        }
        // Runs on both branches, so clearing the entry after a rejected age disables Done and
        // Delete again.
        _RefreshButtonStatus();

    }
    public void ShowNativeAds()
    {
        if (m_MainMenuScene)
        {
            m_MainMenuScene.ShowNativeBanner();
        }
    }
    #region button handle
    /// <summary>
    /// Male and female exclude each other but may both be off; turning one on clears the other.
    /// </summary>
    public void OnButtonMaleClicked()
    {
        if (mTgMale.isOn && mTgFemale.isOn)
        {
            mTgFemale.isOn = false;
        }
        _RefreshButtonStatus();
        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.POP);
        }

    }

    public void OnButtonFemaleClicked()
    {
        if (mTgFemale.isOn && mTgMale.isOn)
        {
            mTgMale.isOn = false;
        }
        _RefreshButtonStatus();
        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.POP);
        }

    }

    /// <summary>
    /// Overrides the AgeGatePolicy thresholds from Resources/Configs/AgeGateConfig; a missing asset
    /// or a null deserialize result keeps the existing values.
    /// </summary>
    private void ReadAgeGateConfig()
    {
        string path = "Configs/AgeGateConfig";
        TextAsset configAsset = Resources.Load(path) as TextAsset;

        if (configAsset == null)
        {
            return;
        }
        Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize(configAsset.text);

        if (data == null)
        {
            return;
        }
        // Keys are applied in order. If one is missing or not an integer, the exception is logged,
        // thresholds before it keep their new values and the rest keep their old ones.
        try
        {
            AgeGatePolicy.REQUIRED_AGE = int.Parse(data["MinAge"].ToString());
            AgeGatePolicy.MAX_AGE = int.Parse(data["MaxAge"].ToString());
            AgeGatePolicy.PUSHNOTIFICATIONS_AGE = int.Parse(data["PushNotificationAge"].ToString());
            AgeGatePolicy.SOCIALNETWORKS_AGE = int.Parse(data["SocialNetworksAge"].ToString());
            AgeGatePolicy.ADS_AGE = int.Parse(data["AdsAge"].ToString());

        }
        catch (Exception e)
        {
            PhoenixDebug.LogError("[AgeGateGG] Age Gate config error: " + e);
        }
    }

    private void TogglePushNotificationStatus()
    {
        NofiticationPermission.AllowNotification = AgeGatePolicy.IsPushNotificationsAvailable;
    }
    #endregion
}
