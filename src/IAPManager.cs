/*
 * Starts the store's billing connection and keeps, in static fields shared by every instance, the
 * last inventory read and the purchases owned by SKU. Start clears that state, maps each
 * remove-ads SKU and the optional subscription to the Google store under the same name, and calls
 * OpenIAB.init with the public key read from the JSON config. The store answers through
 * OpenIABEventManager events: billing supported triggers an inventory query, and a successful
 * query replaces the inventory and rebuilds the owned table. A purchase stores its two callbacks
 * until the store's success or failure event, which clears both and calls the matching one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using OnePF;

/// <summary>
/// The store (OpenIAB): starts billing, reads the inventory of the remove-ads products and buys
/// them. A product counts as owned only when the store's inventory or a purchase it reported says
/// so; a consumed purchase is owned no more.
/// </summary>
public class IAPManager : MonoBehaviour
{
	/// <summary>
	/// Returned by the price lookups whenever the index, the SKU, the inventory or the store's
	/// price is missing.
	/// </summary>
	private const string INVALID_PRICE = "InvalidValue";

	/// <summary>
	/// Null until the first successful inventory query of this run; both fields are static, so they
	/// outlive a scene change and Start resets them.
	/// </summary>
	private static Inventory inventory = null;
	private static Dictionary<string, Purchase> ownedPurchases = new Dictionary<string, Purchase>();

	/// <summary>
	/// SKU of the purchase in progress.
	/// </summary>
	public string selectedSku;

	/// <summary>
	/// Set by the billing events; it only decides whether a purchase triggers a fresh inventory
	/// query.
	/// </summary>
	private bool isBillingSupported = false;
	/// <summary>
	/// Callbacks of the purchase in progress; a new purchase overwrites them and each store answer
	/// clears both.
	/// </summary>
	private Action<Purchase> onPurchaseSuccess;
	private Action<int, string> onPurchaseFailed;

	/// <summary>
	/// The remove-ads SKUs by game index; the last one removes the ads of all games.
	/// </summary>
	public static string[] SKU_REMOVEADS_ITEM
	{
		get
		{
			// With no configured SKUs this is an empty array, so the loops in Start and
			// ProductSkus run zero times and every game index fails the range check.
			return GameConfigs.Android_NoAdsItem != null ? GameConfigs.Android_NoAdsItem : new string[0];
		}
	}

	public static Inventory getInventoryInstance()
	{
		return inventory;
	}

	/// <summary>
	/// The store price of that game's remove-ads product, or a text containing "InvalidValue" when
	/// the store has not given one.
	/// </summary>
	public static string removeAdsPrice_Item(int gameIndex)
	{
		// For example, with two SKUs, index 2 is out of range and gives INVALID_PRICE without
		// reaching the inventory.
		if (gameIndex < 0 || gameIndex >= SKU_REMOVEADS_ITEM.Length)
		{
			return INVALID_PRICE;
		}
		return PriceOf(SKU_REMOVEADS_ITEM[gameIndex]);
	}

	public string GetPriceFromSKUDetails(string sku)
	{
		return PriceOf(sku);
	}

	private static string PriceOf(string sku)
	{
		// Before the first inventory query succeeds every SKU has no price.
		if (inventory == null || string.IsNullOrEmpty(sku))
		{
			return INVALID_PRICE;
		}
		SkuDetails details = inventory.GetSkuDetails(sku);
		if (details == null || string.IsNullOrEmpty(details.Price))
		{
			return INVALID_PRICE;
		}
		return details.Price;
	}

	/// <summary>
	/// The store's purchase of sku while it is owned, else null.
	/// </summary>
	public Purchase GetPurchase(string sku)
	{
		// Only purchases recorded by an inventory query or a purchase event are found; a consumed
		// SKU has been removed.
		if (string.IsNullOrEmpty(sku))
		{
			return null;
		}
		Purchase purchase;
		if (ownedPurchases.TryGetValue(sku, out purchase))
		{
			return purchase;
		}
		return null;
	}

	void Awake()
	{
		// Subscribing here, before Start calls OpenIAB.init, means the first billing events
		// already find their handlers.
		OpenIABEventManager.billingSupportedEvent += OnBillingSupported;
		OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupported;
		OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
		OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
		OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceeded;
		OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailed;
		OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
		OpenIABEventManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
	}

	void OnDestroy()
	{
		// The events are static, so without this removal they would keep calling the handlers of a
		// destroyed component.
		OpenIABEventManager.billingSupportedEvent -= OnBillingSupported;
		OpenIABEventManager.billingNotSupportedEvent -= OnBillingNotSupported;
		OpenIABEventManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
		OpenIABEventManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
		OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
		OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailed;
		OpenIABEventManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
		OpenIABEventManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;
	}

	void Start()
	{
		// What an earlier run read belongs to that run's store connection.
		inventory = null;
		ownedPurchases.Clear();

		string[] skus = SKU_REMOVEADS_ITEM;
		for (int i = 0; i < skus.Length; i++)
		{
			OpenIAB.mapSku(skus[i], OpenIAB_Android.STORE_GOOGLE, skus[i]);
		}
		if (!string.IsNullOrEmpty(GameConfigs.Android_Subscription))
		{
			OpenIAB.mapSku(GameConfigs.Android_Subscription, OpenIAB_Android.STORE_GOOGLE, GameConfigs.Android_Subscription);
		}

		Options options = new Options();
		options.storeKeys = new Dictionary<string, string>();
		// An empty key is used when the config has none.
		options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, ReadPublicKey());
		options.prefferedStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE };
		// The inventory is read from OnBillingSupported instead.
		options.checkInventory = false;

		PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "OpenIAB.init with " + skus.Length + " remove-ads products");
		OpenIAB.init(options);
	}

	private static string ReadPublicKey()
	{
		// A config that is not a JSON object, or lacks the key or has it null, gives an empty
		// string; a non-string value is turned into text.
		Dictionary<string, object> config = Json.Deserialize(ConfigString.value) as Dictionary<string, object>;
		object key;
		if (config != null && config.TryGetValue("android_PublicKey", out key) && key != null)
		{
			return key.ToString();
		}
		return string.Empty;
	}

	private string[] ProductSkus()
	{
		// For example, two remove-ads SKUs plus a set subscription give three SKUs to query.
		List<string> skus = new List<string>(SKU_REMOVEADS_ITEM);
		if (!string.IsNullOrEmpty(GameConfigs.Android_Subscription))
		{
			skus.Add(GameConfigs.Android_Subscription);
		}
		return skus.ToArray();
	}

	public void purchaseProduct(string sku, Action<Purchase> onSuccess, Action<int, string> onFailed)
	{
		StartPurchase(sku, onSuccess, onFailed, false);
	}

	public void purchaseSubscription(string sku, Action<Purchase> onSuccess, Action<int, string> onFailed)
	{
		StartPurchase(sku, onSuccess, onFailed, true);
	}

	private void StartPurchase(string sku, Action<Purchase> onSuccess, Action<int, string> onFailed, bool isSubscription)
	{
		PhoenixDebug.Log(PhoenixDebug.TAG_IAP, (isSubscription ? "purchaseSubscription " : "purchaseProduct ") + sku);
		// selectedSku is cleared on a failure but stays set after a success.
		selectedSku = sku;
		onPurchaseSuccess = onSuccess;
		onPurchaseFailed = onFailed;
		// The store answers unavailable billing itself, through purchaseFailedEvent.
		if (isSubscription)
		{
			OpenIAB.purchaseSubscription(sku);
		}
		else
		{
			OpenIAB.purchaseProduct(sku);
		}
	}

	private void OnBillingSupported()
	{
		PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "billing supported");
		isBillingSupported = true;
		OpenIAB.queryInventory(ProductSkus());
	}

	private void OnBillingNotSupported(string error)
	{
		PhoenixDebug.LogError(PhoenixDebug.TAG_IAP, "billing not supported: " + error);
		isBillingSupported = false;
	}

	private void OnQueryInventorySucceeded(Inventory inv)
	{
		inventory = inv;
		// Rebuilt from scratch, so a SKU the store no longer reports stops counting as owned; null
		// purchases and empty SKUs are skipped, and a repeated SKU keeps its last purchase.
		ownedPurchases.Clear();
		if (inv != null)
		{
			List<Purchase> purchases = inv.GetAllPurchases();
			if (purchases != null)
			{
				foreach (Purchase purchase in purchases)
				{
					if (purchase != null && !string.IsNullOrEmpty(purchase.Sku))
					{
						ownedPurchases[purchase.Sku] = purchase;
					}
				}
			}
		}
		PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "inventory: " + ownedPurchases.Count + " owned");
	}

	private void OnQueryInventoryFailed(string error)
	{
		// The previous inventory and owned table stay as they were.
		PhoenixDebug.LogError(PhoenixDebug.TAG_IAP, "query inventory failed: " + error);
	}

	private void OnPurchaseSucceeded(Purchase purchase)
	{
		PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "purchase succeeded: " + (purchase != null ? purchase.Sku : "null"));
		if (purchase != null && !string.IsNullOrEmpty(purchase.Sku))
		{
			// Recorded at once, so GetPurchase finds it before the new inventory query answers.
			ownedPurchases[purchase.Sku] = purchase;
		}
		// The callback is taken and both fields cleared before it runs, so a callback that starts
		// another purchase keeps the callbacks it just set.
		Action<Purchase> callback = onPurchaseSuccess;
		onPurchaseSuccess = null;
		onPurchaseFailed = null;
		// The inventory is read again so that it holds the new purchase and its product details.
		if (isBillingSupported)
		{
			OpenIAB.queryInventory(ProductSkus());
		}
		if (callback != null)
		{
			callback(purchase);
		}
	}

	private void OnPurchaseFailed(int errorCode, string message)
	{
		PhoenixDebug.LogError(PhoenixDebug.TAG_IAP, "purchase failed: " + errorCode + " " + message);
		selectedSku = null;
		Action<int, string> callback = onPurchaseFailed;
		onPurchaseSuccess = null;
		onPurchaseFailed = null;
		if (callback != null)
		{
			// A null message reaches the callback as an empty string.
			callback(errorCode, message == null ? string.Empty : message);
		}
	}

	private void OnConsumePurchaseSucceeded(Purchase purchase)
	{
		PhoenixDebug.Log(PhoenixDebug.TAG_IAP, "consumed: " + (purchase != null ? purchase.Sku : "null"));
		if (purchase != null && !string.IsNullOrEmpty(purchase.Sku))
		{
			// Only the owned table changes; the inventory keeps the purchase until the next
			// successful query.
			ownedPurchases.Remove(purchase.Sku);
		}
	}

	private void OnConsumePurchaseFailed(string error)
	{
		// The purchase stays in the owned table.
		PhoenixDebug.LogError(PhoenixDebug.TAG_IAP, "consume failed: " + error);
	}
}
