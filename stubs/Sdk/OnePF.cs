// Stand-in for OpenIAB (OnePF) billing: a store that answers unpaid. Billing starts, the inventory
// lists only the products the host listed, nothing is owned, and a purchase fails ("User canceled")
// unless a test's own call (HostGrantNextPurchase / HostOwn) says otherwise. Answers come on a later
// frame through OpenIABEventManager's events.
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace OnePF
{
	public class Options
	{
		public bool checkInventory = true;
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
		public string[] prefferedStoreNames = new string[] { };
	}

	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
	}

	public class Purchase
	{
		public string OrderId { get; internal set; }
		public string PackageName { get; internal set; }
		public string Sku { get; internal set; }
		public string Token { get; internal set; }
		public string OriginalJson { get; internal set; }

		public override string ToString()
		{
			return "SKU:" + Sku + ";" + OriginalJson;
		}
	}

	public class SkuDetails
	{
		public string ItemType { get; internal set; }
		public string Sku { get; internal set; }
		public string Price { get; internal set; }
		public string CurrencyCode { get; internal set; }
	}

	public class Inventory
	{
		private readonly Dictionary<string, SkuDetails> details = new Dictionary<string, SkuDetails>();
		private readonly Dictionary<string, Purchase> purchases = new Dictionary<string, Purchase>();

		internal Inventory(IEnumerable<SkuDetails> d, IEnumerable<Purchase> p)
		{
			foreach (SkuDetails x in d) details[x.Sku] = x;
			foreach (Purchase x in p) purchases[x.Sku] = x;
		}

		public SkuDetails GetSkuDetails(string sku) { SkuDetails d; return sku != null && details.TryGetValue(sku, out d) ? d : null; }
		public List<Purchase> GetAllPurchases() { return new List<Purchase>(purchases.Values); }
	}

	public class OpenIABEventManager : MonoBehaviour
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void ClearListeners()
		{
			billingSupportedEvent = null; billingNotSupportedEvent = null; queryInventorySucceededEvent = null; queryInventoryFailedEvent = null;
			purchaseSucceededEvent = null; purchaseFailedEvent = null; consumePurchaseSucceededEvent = null; consumePurchaseFailedEvent = null;
		}

		internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void BillingNotSupported(string e) { if (billingNotSupportedEvent != null) billingNotSupportedEvent(e); }
		internal static void QueryInventorySucceeded(Inventory i) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(i); }
		internal static void QueryInventoryFailed(string e) { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(e); }
		internal static void PurchaseSucceeded(Purchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
		internal static void PurchaseFailed(int c, string e) { if (purchaseFailedEvent != null) purchaseFailedEvent(c, e); }
		internal static void ConsumeSucceeded(Purchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
		internal static void ConsumeFailed(string e) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(e); }
	}

	public static class OpenIAB
	{
		public const int USER_CANCELED = -1005;
		public const int BILLING_UNAVAILABLE = 3;
		public const int ITEM_ALREADY_OWNED = 7;

		private const string ITEM_TYPE_INAPP = "inapp";

		private static bool initialized;
		private static int orderCount;
		private static int grantNext;
		private static readonly Dictionary<string, Purchase> owned = new Dictionary<string, Purchase>();
		private static readonly Dictionary<string, SkuDetails> products = new Dictionary<string, SkuDetails>();
		private static readonly HashSet<string> issuedTokens = new HashSet<string>();

		public static bool HostBillingUnavailable;
		public static readonly List<string> HostRequests = new List<string>();

		public static void HostGrantNextPurchase() { grantNext++; }

		public static Purchase HostOwn(string sku) { return owned[sku] = NewPurchase(sku, ""); }

		// The stub server records a payment only for a token issued here for a granted purchase.
		internal static bool HostIssued(string token) { lock (issuedTokens) return token != null && issuedTokens.Contains(token); }

		public static void HostSetProduct(string sku, string price, string currencyCode)
		{
			products[sku] = new SkuDetails
			{
				ItemType = ITEM_TYPE_INAPP, Sku = sku, Price = price, CurrencyCode = currencyCode,
			};
		}

		public static void HostReset()
		{
			initialized = false; orderCount = 0; grantNext = 0; HostBillingUnavailable = false;
			owned.Clear(); products.Clear(); HostRequests.Clear();
			lock (issuedTokens) issuedTokens.Clear();
			OpenIABEventManager.ClearListeners();
		}

		/// <summary>
		/// Does nothing, so store SKUs are never mapped and the sku a caller passes is the one
		/// every call and the inventory see; OpenIAB records the store-specific SKU.
		/// </summary>
		public static void mapSku(string sku, string storeName, string storeSku)
		{
		}

		/// <summary>
		/// Options are ignored here, so store keys, preferred stores and checkInventory change
		/// nothing; OpenIAB hands them to the store it connects to.
		/// </summary>
		public static void init(Options options)
		{
			MainThreadDispatcher.Post(() =>
			{
				if (HostBillingUnavailable)
				{
					initialized = false;
					OpenIABEventManager.BillingNotSupported("Billing service unavailable on device");
					return;
				}
				initialized = true;
				OpenIABEventManager.BillingSupported();
			});
		}

		public static void queryInventory(string[] skus)
		{
			MainThreadDispatcher.Post(() =>
			{
				if (!initialized) { OpenIABEventManager.QueryInventoryFailed("Billing service unavailable on device"); return; }
				OpenIABEventManager.QueryInventorySucceeded(new Inventory(products.Values, owned.Values));
			});
		}

		public static void purchaseProduct(string sku, string developerPayload = "") { DoPurchase(sku, developerPayload); }
		/// <summary>
		/// Takes the same path as purchaseProduct, so a subscription is owned and consumed like any
		/// in-app item; OpenIAB buys it with the subscription item type.
		/// </summary>
		public static void purchaseSubscription(string sku, string developerPayload = "") { DoPurchase(sku, developerPayload); }

		private static void DoPurchase(string sku, string payload)
		{
			HostRequests.Add("purchase " + sku);
			MainThreadDispatcher.Post(() =>
			{
				if (!initialized) { OpenIABEventManager.PurchaseFailed(BILLING_UNAVAILABLE, "Billing service unavailable on device"); return; }
				if (owned.ContainsKey(sku)) { OpenIABEventManager.PurchaseFailed(ITEM_ALREADY_OWNED, "Unable to buy item (response: 7:Item Already Owned)"); return; }
				if (grantNext <= 0) { OpenIABEventManager.PurchaseFailed(USER_CANCELED, "User canceled."); return; }
				grantNext--;
				Purchase p = NewPurchase(sku, payload);
				owned[sku] = p;
				OpenIABEventManager.PurchaseSucceeded(p);
			});
		}

		public static void consumeProduct(Purchase purchase)
		{
			string sku = purchase != null ? purchase.Sku : null;
			HostRequests.Add("consume " + sku);
			MainThreadDispatcher.Post(() =>
			{
				if (!initialized) { OpenIABEventManager.ConsumeFailed("Billing service unavailable on device"); return; }
				if (sku == null || !owned.ContainsKey(sku)) { OpenIABEventManager.ConsumeFailed("Error consuming consumable " + sku + " (response: 8:Item not owned)"); return; }
				owned.Remove(sku);
				OpenIABEventManager.ConsumeSucceeded(purchase);
			});
		}

		private static Purchase NewPurchase(string sku, string payload)
		{
			orderCount++;
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			string orderId = "GPA.0000-0000-0000-" + orderCount.ToString("D5");
			string token = Guid.NewGuid().ToString("N");
			lock (issuedTokens) issuedTokens.Add(token);
			string json = MiniJSON.Json.Serialize(new Dictionary<string, object>
			{
				{ "orderId", orderId }, { "packageName", Application.identifier }, { "productId", sku },
				{ "purchaseTime", now }, { "purchaseState", 0 }, { "developerPayload", payload ?? "" }, { "purchaseToken", token },
			});
			return new Purchase
			{
				OrderId = orderId, PackageName = Application.identifier, Sku = sku, Token = token, OriginalJson = json,
			};
		}
	}
}
