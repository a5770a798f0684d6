// Stand-in for OnePF's OpenIAB Android billing plugin (the event API with string errors). The store it
// fronts is unpaid: billing is supported, the inventory holds no purchases and no product details,
// every purchase fails, and a restore succeeds finding nothing. Only a test's own call (TestPay,
// TestCancelNext) adds a product whose next purchase is paid, or has the buyer cancel. Every answer
// comes through OpenIABEventManager's events on a later frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace OnePF
{
	public class Options
	{
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
	}

	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
	}

	public class SkuDetails
	{
		public string Sku = "", Price = "", CurrencyCode = "", Json = "";
		public float PriceValue;
	}

	public class Purchase
	{
		public string Sku = "", OrderId = "", Token = "", OriginalJson = "";
		public override string ToString() { return "SKU:" + Sku + ";" + OriginalJson; }
	}

	public class Inventory
	{
		readonly Dictionary<string, SkuDetails> details;
		readonly Dictionary<string, Purchase> purchases;

		internal Inventory(Dictionary<string, SkuDetails> details, Dictionary<string, Purchase> purchases)
		{
			this.details = new Dictionary<string, SkuDetails>(details);
			this.purchases = new Dictionary<string, Purchase>(purchases);
		}

		public SkuDetails GetSkuDetails(string sku) { SkuDetails d; return details.TryGetValue(sku, out d) ? d : null; }
		public Purchase GetPurchase(string sku) { Purchase p; return purchases.TryGetValue(sku, out p) ? p : null; }
		public bool HasPurchase(string sku) { return purchases.ContainsKey(sku); }
		public List<string> GetAllOwnedSkus() { return purchases.Keys.ToList(); }
		public void PurchaseMapLog() { foreach (Purchase p in purchases.Values) Debug.Log("Purchase: " + p); }
		public void SKUMapLog() { foreach (SkuDetails d in details.Values) Debug.Log("SKU: " + d.Sku + " " + d.Price); }
	}

	public static class OpenIABEventManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;
		public static event Action<string> transactionRestoredEvent;
		public static event Action<string> restoreFailedEvent;
		public static event Action restoreSucceededEvent;

		internal static void Reset()
		{
			billingSupportedEvent = restoreSucceededEvent = null;
			billingNotSupportedEvent = queryInventoryFailedEvent = purchaseFailedEvent = consumePurchaseFailedEvent = transactionRestoredEvent = restoreFailedEvent = null;
			queryInventorySucceededEvent = null;
			purchaseSucceededEvent = consumePurchaseSucceededEvent = null;
		}

		internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void InventoryQueried(Inventory i) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(i); }
		internal static void PurchaseSucceeded(Purchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
		internal static void PurchaseFailed(string e) { if (purchaseFailedEvent != null) purchaseFailedEvent(e); }
		internal static void ConsumeSucceeded(Purchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
		internal static void ConsumeFailed(string e) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(e); }
		internal static void Restored(string sku) { if (transactionRestoredEvent != null) transactionRestoredEvent(sku); }
		internal static void RestoreSucceeded() { if (restoreSucceededEvent != null) restoreSucceededEvent(); }
	}

	public static class OpenIAB
	{
		const float StoreDelay = 0.2f;

		// The products the store sells (test-made only), what the player owns, and the test's settings.
		static readonly Dictionary<string, SkuDetails> catalogue = new Dictionary<string, SkuDetails>();
		static readonly Dictionary<string, Purchase> owned = new Dictionary<string, Purchase>();
		static readonly HashSet<string> paying = new HashSet<string>();
		static bool cancelNext;
		static int orders;

		static OpenIAB() { Host.Resetting += Reset; }

		static void Reset()
		{
			OpenIABEventManager.Reset();
			catalogue.Clear();
			owned.Clear();
			paying.Clear();
			cancelNext = false;
			orders = 0;
		}

		/// <summary>Test only: the store sells this product at this price, and its next purchase is paid.</summary>
		public static void TestPay(string sku, float priceValue, string currencyCode, string price)
		{
			catalogue[sku] = new SkuDetails { Sku = sku, PriceValue = priceValue, CurrencyCode = currencyCode, Price = price, Json = "{\"productId\":\"" + sku + "\",\"price\":\"" + price + "\"}" };
			paying.Add(sku);
		}

		/// <summary>Test only: the buyer cancels the next purchase.</summary>
		public static void TestCancelNext() { cancelNext = true; }

		public static void mapSku(string sku, string storeName, string storeSku) { }

		public static void init(Options options) { Host.Later(StoreDelay, OpenIABEventManager.BillingSupported); }

		public static void queryInventory() { queryInventory(catalogue.Keys.ToArray()); }

		public static void queryInventory(string[] skus)
		{
			Host.Later(StoreDelay, () => OpenIABEventManager.InventoryQueried(new Inventory(
				catalogue.Where(p => skus.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value), owned)));
		}

		public static void purchaseProduct(string sku, string developerPayload)
		{
			// As with the store's buy request, what is owned when the purchase is asked counts: a
			// consume still under way doesn't free the product.
			bool ownedNow = owned.ContainsKey(sku);
			Host.Later(StoreDelay, () =>
			{
				if (cancelNext) { cancelNext = false; OpenIABEventManager.PurchaseFailed("User canceled. (response: -1005:User cancelled)"); return; }
				if (!catalogue.ContainsKey(sku)) { OpenIABEventManager.PurchaseFailed("Unable to buy item (response: 4:Item Unavailable)"); return; }
				if (ownedNow || owned.ContainsKey(sku)) { OpenIABEventManager.PurchaseFailed("Unable to buy item (response: 7:Item Already Owned)"); return; }
				if (!paying.Remove(sku)) { OpenIABEventManager.PurchaseFailed("Unable to buy item (response: 6:Error)"); return; }
				orders++;
				string order = "GPA.0000-0000-0000-" + orders.ToString("00000", CultureInfo.InvariantCulture);
				Purchase p = new Purchase { Sku = sku, OrderId = order, Token = "token." + order, OriginalJson = "{\"orderId\":\"" + order + "\",\"productId\":\"" + sku + "\",\"developerPayload\":\"" + developerPayload + "\"}" };
				owned[sku] = p;
				OpenIABEventManager.PurchaseSucceeded(p);
			});
		}

		public static void consumeProduct(Purchase purchase)
		{
			Host.Later(StoreDelay, () =>
			{
				if (owned.Remove(purchase.Sku)) OpenIABEventManager.ConsumeSucceeded(purchase);
				else OpenIABEventManager.ConsumeFailed("Error consuming sku " + purchase.Sku + " (response: 8:Item not owned)");
			});
		}

		/// <summary>Reports what the player owns (only what a test paid for in this run), then succeeds.</summary>
		public static void restoreTransactions()
		{
			Host.Later(StoreDelay, () =>
			{
				foreach (string sku in owned.Keys.ToList()) OpenIABEventManager.Restored(sku);
				OpenIABEventManager.RestoreSucceeded();
			});
		}
	}
}
