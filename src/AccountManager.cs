using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Zenject;
using MiniJSON;
using CaldeZa;
using OnePF;

/// <summary>
/// The player's account: sign-in state and age (through PhoenixSDK), the remove-ads purchases per
/// game index (kept in PlayerPrefs once the store reported them), the news badge, the gamepad
/// bindings file and the flags the menus keep between runs.
/// </summary>
public class AccountManager : MonoBehaviour
{
	/// <summary>
	/// Store data of the purchased no-ads product, for the purchase analytics.
	/// </summary>
	public class CachedSKUDetails
	{
		public string Price;
		public string ItemType;
		public string CurrencyCode;
	}

	private const string KEY_LOCAL_AGE = "local_age";
	private const string KEY_LOCAL_IAP = "key_local_iap_";
	private const string KEY_LOCAL_PREMIUM = "key_local_premium_";
	private const string KEY_LOCAL_SAVE_FOR_RECONNECT = "key_local_save_for_reconnect";
	private const string KEY_SHOW_CROSS_PROMOTION = "key_show_cross_promotion_on_start_up";
	private const string KEY_HIDE_SUBSCRIBE_DIALOG = "key_hide_subscribe_dialog";
	private const string KEY_NEWS_VERSION = "key_news_version";
	private const string KEY_NEWS_SEEN_VERSION = "key_news_seen_version";
	private const string KEY_PREMIUM_PRICE = "key_premium_price";
	private const string CONTROLLER_CONFIG_FILE = "/controller_config.txt";

	// Error code given to setKeyIsEnableLocalIAP's callback when the store does not own the item.
	private const int ERR_NOT_OWNED = 404;

	private static AccountManager mInstance;

	[Inject]
	protected PhoenixSDK _phoenixSDK;

	[Inject]
	protected IAPManager _iapManager;

	public CachedSKUDetails removeAdsThisGameCachedDetails;

	/// <summary>
	/// A purchase was asked for through the sign-in.
	/// </summary>
	public bool buyAfterLogin = false;

	/// <summary>
	/// One-shot flag for the cloud-save transfer prompt of the main menu.
	/// </summary>
	public bool IsReadyToPromptForCloudSaveTransfer { get; set; }

	private bool isLoadingNews = false;
	private bool isLoadingPremiumPrice = false;
	private string premiumPrice;
	private bool isControllerConfigLoaded = false;

	public static AccountManager Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType<AccountManager>();
			}
			return mInstance;
		}
	}

	public PhoenixSDK mPhoenixSDK
	{
		get
		{
			return MyClasses.MyUtilities.FindBeside(this, ref _phoenixSDK);
		}
	}

	private IAPManager Store
	{
		get
		{
			return MyClasses.MyUtilities.FindBeside(this, ref _iapManager);
		}
	}

	void Awake()
	{
		mInstance = this;
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	void Start()
	{
		if (NetworkManager.Instance != null && NetworkManager.Instance.IsConnect)
		{
			LoadPremiumPrice();
		}
	}

	#region account

	public bool IsAuthenticated
	{
		get
		{
			return mPhoenixSDK != null && mPhoenixSDK.IsAuthenticated;
		}
	}

	/// <summary>
	/// The age given at the age gate; -1 until then.
	/// </summary>
	public int UserAge
	{
		get
		{
			return PlayerPrefs.GetInt(KEY_LOCAL_AGE, -1);
		}
		set
		{
			PlayerPrefs.SetInt(KEY_LOCAL_AGE, value);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// A known age below the standard age. An unknown age (-1) is not under age, as the age policy
	/// treats -1.
	/// </summary>
	public bool IsUnderAge
	{
		get
		{
			int age = UserAge;
			return age >= 0 && age < AgeGatePolicy.STANDARD_AGE;
		}
	}

	/// <summary>
	/// Sends the age to the server (for a signed-in player).
	/// </summary>
	public void UpdateUserAge(int age)
	{
		if (mPhoenixSDK == null)
		{
			return;
		}
		mPhoenixSDK.UpdateUserAge(age,
			(int value) =>
			{
				PhoenixDebug.Log("AGEGATE", "UpdateUserAge - server age = " + value);
			},
			(int errorCode, string message) =>
			{
				PhoenixDebug.LogError("AGEGATE", "UpdateUserAge failed: " + errorCode + " " + message);
			});
	}

	#endregion

	#region purchases

	/// <summary>
	/// Per game index: its remove-ads product is on sale (it has a SKU).
	/// </summary>
	public static bool[] isProductionAllowed
	{
		get
		{
			string[] skus = IAPManager.SKU_REMOVEADS_ITEM;
			bool[] allowed = new bool[skus.Length];
			for (int i = 0; i < skus.Length; i++)
			{
				allowed[i] = !string.IsNullOrEmpty(skus[i]);
			}
			return allowed;
		}
	}

	private static int AllGamesIndex
	{
		get { return IAPManager.SKU_REMOVEADS_ITEM.Length - 1; }
	}

	private static string SkuOf(int gameIndex)
	{
		string[] skus = IAPManager.SKU_REMOVEADS_ITEM;
		return gameIndex >= 0 && gameIndex < skus.Length ? skus[gameIndex] : null;
	}

	/// <summary>
	/// The purchase of that game index was granted on this device.
	/// </summary>
	public bool IsLocalPaidUser(int gameIndex)
	{
		return PlayerPrefs.GetInt(KEY_LOCAL_IAP + gameIndex, 0) == 1;
	}

	/// <summary>
	/// The player bought that game's remove-ads: granted here, or owned in the store's inventory.
	/// </summary>
	public bool IsPaidUser(int gameIndex)
	{
		if (IsLocalPaidUser(gameIndex))
		{
			return true;
		}
		string sku = SkuOf(gameIndex);
		return sku != null && Store != null && Store.GetPurchase(sku) != null;
	}

	public bool IsPremiumUser(int gameIndex)
	{
		return PlayerPrefs.GetInt(KEY_LOCAL_PREMIUM + gameIndex, 0) == 1 || IsSubscribeUser;
	}

	public void setKeyIsLocalPremiumUser(int index, bool value)
	{
		PlayerPrefs.SetInt(KEY_LOCAL_PREMIUM + index, value ? 1 : 0);
	}

	/// <summary>
	/// The all-games remove-ads (the last SKU) is owned.
	/// </summary>
	public bool IsNoAdsVersion_All
	{
		get
		{
			int all = AllGamesIndex;
			return all >= 0 && (IsPaidUser(all) || IsPremiumUser(all));
		}
	}

	/// <summary>
	/// No ads in that game: its own purchase, premium, or the all-games purchase.
	/// </summary>
	public bool IsNoAdsVersion(int gameIndex)
	{
		return IsPaidUser(gameIndex) || IsPremiumUser(gameIndex) || IsNoAdsVersion_All;
	}

	/// <summary>
	/// The build has a subscription product.
	/// </summary>
	public bool isSubscriptionAllowed
	{
		get { return !string.IsNullOrEmpty(GameConfigs.Android_Subscription); }
	}

	/// <summary>
	/// The store owns the subscription.
	/// </summary>
	public bool IsSubscribeUser
	{
		get
		{
			return isSubscriptionAllowed && Store != null && Store.GetPurchase(GameConfigs.Android_Subscription) != null;
		}
	}

	/// <summary>
	/// Grants the bought item on this device, then has the server check the store's purchase and
	/// raise the player's role for it. The callback gets the SKU on success, or "ERROR:&lt;code&gt;". An item the store does not
	/// own (and that was not granted before) is not granted: "ERROR:404".
	/// </summary>
	public void setKeyIsEnableLocalIAP(string paymentId, Action<string> callback)
	{
		int index = Array.IndexOf(IAPManager.SKU_REMOVEADS_ITEM, paymentId);
		Purchase purchase = Store != null ? Store.GetPurchase(paymentId) : null;
		bool owned = purchase != null;
		bool grantedBefore = index >= 0 && IsLocalPaidUser(index);
		PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "setKeyIsEnableLocalIAP " + paymentId + " index " + index + " owned " + owned);

		if (!owned && !grantedBefore)
		{
			if (callback != null)
			{
				callback("ERROR:" + ERR_NOT_OWNED);
			}
			return;
		}
		if (index >= 0)
		{
			PlayerPrefs.SetInt(KEY_LOCAL_IAP + index, 1);
			PlayerPrefs.Save();
		}

		if (mPhoenixSDK == null)
		{
			if (callback != null)
			{
				callback("ERROR:" + PhoenixSDK.ERR_UNAUTHORIZE);
			}
			return;
		}
		PhoenixSDK.OnFailed onFailed = (int errorCode, string message) =>
		{
			PhoenixDebug.LogError(PhoenixDebug.TAG_IAP, "ClampUserRole failed: " + errorCode + " " + message);
			if (callback != null)
			{
				callback("ERROR:" + errorCode);
			}
		};
		Action clamp = () => mPhoenixSDK.ClampUserRole(paymentId,
			(string playerId) =>
			{
				PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "ClampUserRole ok for player " + playerId + ", role " + mPhoenixSDK.UserRole);
				if (callback != null)
				{
					callback(paymentId);
				}
			}, onFailed);
		if (!owned)
		{
			clamp();
			return;
		}
		// The server raises the role only for a payment it has checked: the store's purchase goes first.
		CheckStorePurchase(purchase, (string checkedPaymentId) => clamp(), onFailed);
	}

	/// <summary>
	/// Restores purchases: purchases holds the store's purchase for each remove-ads SKU in SKU
	/// order (null when not owned). Each one is checked with the server; the checked ones are
	/// granted on this device. onResult gets true when at least one was restored.
	/// </summary>
	public void CheckPurchase(Purchase[] purchases, PhoenixSDK.OnFailed onFailed, Action<bool> onResult)
	{
		string[] skus = IAPManager.SKU_REMOVEADS_ITEM;
		List<int> toCheck = new List<int>();
		if (purchases != null)
		{
			for (int i = 0; i < purchases.Length && i < skus.Length; i++)
			{
				if (purchases[i] != null && purchases[i].Sku == skus[i])
				{
					toCheck.Add(i);
				}
			}
		}
		if (toCheck.Count == 0 || mPhoenixSDK == null)
		{
			PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "CheckPurchase - nothing to restore");
			if (onResult != null)
			{
				onResult(false);
			}
			return;
		}

		int pending = toCheck.Count;
		bool restored = false;
		foreach (int index in toCheck)
		{
			int gameIndex = index;
			Purchase purchase = purchases[gameIndex];
			CheckStorePurchase(purchase,
				(string result) =>
				{
					PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "CheckPurchase - restored " + purchase.Sku);
					PlayerPrefs.SetInt(KEY_LOCAL_IAP + gameIndex, 1);
					PlayerPrefs.Save();
					restored = true;
					pending--;
					if (pending == 0 && onResult != null)
					{
						onResult(restored);
					}
				},
				(int errorCode, string message) =>
				{
					PhoenixDebug.LogError(PhoenixDebug.TAG_IAP, "CheckPurchase - " + purchase.Sku + " refused: " + errorCode + " " + message);
					if (onFailed != null)
					{
						onFailed(errorCode, message);
					}
					pending--;
					if (pending == 0 && onResult != null)
					{
						onResult(restored);
					}
				});
		}
	}

	/// <summary>Has the server check a purchase of the store; it answers the payment id.</summary>
	private void CheckStorePurchase(Purchase purchase, PhoenixSDK.OnSucceed<string> succeed, PhoenixSDK.OnFailed failed)
	{
		string packageName = string.IsNullOrEmpty(purchase.PackageName) ? GameConfigs.android_BundleID : purchase.PackageName;
		mPhoenixSDK.CheckPaymentGG(false, packageName, purchase.Sku, purchase.Token, purchase.OrderId, CurrencyOf(purchase.Sku), succeed, failed);
	}

	private static string CurrencyOf(string sku)
	{
		Inventory inventory = IAPManager.getInventoryInstance();
		SkuDetails details = inventory != null ? inventory.GetSkuDetails(sku) : null;
		return details != null && details.CurrencyCode != null ? details.CurrencyCode : string.Empty;
	}

	/// <summary>
	/// The server's price of this game's premium item ("$4.99"), used when the store gives none;
	/// empty until the server has answered once.
	/// </summary>
	public string PremiumPrice
	{
		get
		{
			if (string.IsNullOrEmpty(premiumPrice))
			{
				premiumPrice = PlayerPrefs.GetString(KEY_PREMIUM_PRICE, string.Empty);
				if (NetworkManager.Instance != null && NetworkManager.Instance.IsConnect)
				{
					LoadPremiumPrice();
				}
			}
			return premiumPrice;
		}
	}

	private void LoadPremiumPrice()
	{
		string sku = SkuOf(GameConfigs.indexGame);
		if (isLoadingPremiumPrice || string.IsNullOrEmpty(sku) || mPhoenixSDK == null)
		{
			return;
		}
		isLoadingPremiumPrice = true;
		mPhoenixSDK.GetPremiumPrice(sku, PhoenixSDK.PlatformOS.Android,
			(global::PremiumPrice price) =>
			{
				isLoadingPremiumPrice = false;
				if (price != null && !string.IsNullOrEmpty(price.price))
				{
					premiumPrice = price.price;
					PlayerPrefs.SetString(KEY_PREMIUM_PRICE, premiumPrice);
				}
				PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "PremiumPrice = " + premiumPrice);
			},
			(int errorCode, string message) =>
			{
				isLoadingPremiumPrice = false;
				PhoenixDebug.LogError(PhoenixDebug.TAG_IAP, "PremiumPrice failed: " + errorCode + " " + message);
			});
	}

	#endregion

	#region news

	private static string NewsIndexUrl
	{
		get
		{
			return "https://" + PhoenixSDK.BASE_SERVER_PROD + "/" + PhoenixSDK.BASE_CONFIG + "/news.txt";
		}
	}

	/// <summary>
	/// There is news the player has not opened yet: the server's news version is above the last
	/// one seen. Clearing it marks the current version as seen.
	/// </summary>
	public bool IsNewNews
	{
		get
		{
			return PlayerPrefs.GetInt(KEY_NEWS_VERSION, 0) > PlayerPrefs.GetInt(KEY_NEWS_SEEN_VERSION, 0);
		}
		set
		{
			int version = PlayerPrefs.GetInt(KEY_NEWS_VERSION, 0);
			if (!value)
			{
				PlayerPrefs.SetInt(KEY_NEWS_SEEN_VERSION, version);
			}
			else if (version <= PlayerPrefs.GetInt(KEY_NEWS_SEEN_VERSION, 0))
			{
				PlayerPrefs.SetInt(KEY_NEWS_SEEN_VERSION, version - 1);
			}
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Asks the server for the news version; IsNewNews follows its answer.
	/// </summary>
	public void LoadNewsUpdate()
	{
		if (isLoadingNews)
		{
			return;
		}
		isLoadingNews = true;
		StartCoroutine(DownloadNewsUpdate());
	}

	private IEnumerator DownloadNewsUpdate()
	{
		WWW www = new WWW(NewsIndexUrl);
		yield return www;
		isLoadingNews = false;

		if (www.error != null)
		{
			PhoenixDebug.Log("PHX", "LoadNewsUpdate - error: " + www.error);
			yield break;
		}
		Dictionary<string, object> dict = null;
		try
		{
			dict = Json.Deserialize(www.text) as Dictionary<string, object>;
		}
		catch (Exception e)
		{
			PhoenixDebug.LogError("PHX", "LoadNewsUpdate - bad answer: " + e.Message);
		}
		object versionValue;
		int version;
		if (dict == null || !dict.TryGetValue("version", out versionValue) || versionValue == null
			|| !int.TryParse(versionValue.ToString(), out version))
		{
			PhoenixDebug.LogError("PHX", "LoadNewsUpdate - no version in: " + www.text);
			yield break;
		}
		PlayerPrefs.SetInt(KEY_NEWS_VERSION, version);
		PlayerPrefs.Save();
		PhoenixDebug.Log("PHX", "LoadNewsUpdate - version " + version + ", new = " + IsNewNews);
	}

	#endregion

	#region controller config

	private static string ControllerConfigPath
	{
		get { return GameConfigs.SETTING_PATH + CONTROLLER_CONFIG_FILE; }
	}

	/// <summary>
	/// The gamepad bindings, read from the saved file the first time.
	/// </summary>
	public ControllerConfig ControllerConfigManager
	{
		get
		{
			if (!isControllerConfigLoaded)
			{
				isControllerConfigLoaded = true;
				string path = ControllerConfigPath;
				if (File.Exists(path))
				{
					try
					{
						ControllerConfig.Instance.Deserialize(File.ReadAllText(path));
					}
					catch (Exception e)
					{
						PhoenixDebug.LogError("PHX", "ControllerConfig - read failed: " + e.Message);
					}
				}
			}
			return ControllerConfig.Instance;
		}
	}

	/// <summary>
	/// Writes the bindings to their file and, for a signed-in player, uploads it.
	/// </summary>
	public void SaveControllerConfig()
	{
		string path = ControllerConfigPath;
		try
		{
			if (!Directory.Exists(GameConfigs.SETTING_PATH))
			{
				Directory.CreateDirectory(GameConfigs.SETTING_PATH);
			}
			File.WriteAllText(path, ControllerConfigManager.Serialize());
		}
		catch (Exception e)
		{
			PhoenixDebug.LogError("PHX", "SaveControllerConfig - write failed: " + e.Message);
			return;
		}
		PhoenixDebug.Log("PHX", "SaveControllerConfig - saved to " + path);

		if (!IsAuthenticated)
		{
			return;
		}
		mPhoenixSDK.UploadControllerConfig(path, mPhoenixSDK.ControllerConfigID,
			(CloudControllerConfigUploadResult result) =>
			{
				PhoenixDebug.Log("PHX", "SaveControllerConfig - uploaded");
			},
			(int errorCode, string message) =>
			{
				PhoenixDebug.LogError("PHX", "SaveControllerConfig - upload failed: " + errorCode + " " + message);
			});
	}

	#endregion

	#region flags

	/// <summary>
	/// A save made offline (slot -1) waits to be resumed or uploaded.
	/// </summary>
	public bool HasLocalSaveForReconnect
	{
		get { return PlayerPrefs.GetInt(KEY_LOCAL_SAVE_FOR_RECONNECT, 0) == 1; }
		set { PlayerPrefs.SetInt(KEY_LOCAL_SAVE_FOR_RECONNECT, value ? 1 : 0); PlayerPrefs.Save(); }
	}

	/// <summary>
	/// The cross-promotion may show at start-up (not for under-age players).
	/// </summary>
	public bool ShowCrossPromotionOnStartUp
	{
		get { return PlayerPrefs.GetInt(KEY_SHOW_CROSS_PROMOTION, 1) == 1; }
		set { PlayerPrefs.SetInt(KEY_SHOW_CROSS_PROMOTION, value ? 1 : 0); PlayerPrefs.Save(); }
	}

	/// <summary>
	/// The player subscribed to the newsletter: it is not offered again.
	/// </summary>
	public bool HasRequestedToHideSubscribeDialog
	{
		get { return PlayerPrefs.GetInt(KEY_HIDE_SUBSCRIBE_DIALOG, 0) == 1; }
		set { PlayerPrefs.SetInt(KEY_HIDE_SUBSCRIBE_DIALOG, value ? 1 : 0); PlayerPrefs.Save(); }
	}

	#endregion
}
