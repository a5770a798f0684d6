using UnityEngine;
using System.Collections.Generic;

#if UNITY_ANDROID
using OnePF;

public class IAPAndroid : IAPItem
{
	const string SKU = "sku";
	public string m_publicKey = "key";
	
	Dictionary<string, SkuDetails > m_products = new Dictionary<string, SkuDetails >();
	
	Inventory m_inventory;

	bool isStoreAvailable = false;
	
	//the item being purchased
	private string pendingPurchaseItem = string.Empty;
	//true while a purchase waits for a requested consumption to finish.  This is used to start the billing event once it has.
	private bool performPurchaseAfterConsume = false;
	
	void OnEnable ()
	{
		// Listen to all billing events
		OpenIABEventManager.billingSupportedEvent +=  billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		OpenIABEventManager.transactionRestoredEvent += transactionRestoredEvent;
		OpenIABEventManager.restoreFailedEvent += restoreFailedEvent;
		OpenIABEventManager.restoreSucceededEvent += restoreSucceededEvent;
	}
	
	void OnDisable ()
	{
		// Remove all event handlers
		OpenIABEventManager.billingSupportedEvent -=  billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
		OpenIABEventManager.transactionRestoredEvent -= transactionRestoredEvent;
		OpenIABEventManager.restoreFailedEvent -= restoreFailedEvent;
		OpenIABEventManager.restoreSucceededEvent -= restoreSucceededEvent;
	}

	public override void Init ()
	{
		if (m_isInit) return;

        base.Init();
		
		if (m_products == null) m_products = new Dictionary<string, SkuDetails >();
		
		foreach (PurchaseItem purchaseItem in IAPManager.Instance.m_purchaseItems)
		{	
			foreach (StorePurchaseItem item in purchaseItem.m_storeItems)
			{
				if (item.m_store == IAPStore.GOOGLE_PLAY)
				{
					Debug.Log("IAPAndroid::Init mapSku " + item.m_bundleID);
					OpenIAB.mapSku(item.m_bundleID, OpenIAB_Android.STORE_GOOGLE, item.m_bundleID);
					m_products .Add(item.m_bundleID, null);
				}
			}
		}
		
		foreach (KeyValuePair<string, SkuDetails > pair in m_products)
		{
			Debug.Log("added bundle " + pair.Key);
		}
		
		string publicKey = m_publicKey;
		Options opt = new Options();
		opt.storeKeys = new Dictionary<string, string>
		{
			{ OpenIAB_Android.STORE_GOOGLE, publicKey },	
		};
		
		OpenIAB.init(opt);

	}

	public override void RegisterItems (bool force = false)
	{
		Debug.Log("IAPAndroid::RegisterItems force?" + force);
		if ( !isStoreAvailable )
			return;
		
        string[] skuList = new string[m_products.Count];
		int index = 0;
		foreach (KeyValuePair<string, SkuDetails > pair in m_products)
		{
			skuList[index] = pair.Key;
			index ++;
		}
		
		string log = "skuList:";
		foreach (string sku in skuList)
		{
			log += "\n" + sku;
		}
		Debug.Log(log);
		
        if (force) OpenIAB.queryInventory(skuList);
		else OpenIAB.queryInventory();
		
	}

	public bool ConsumeItem(string name)
    {
        bool isConsumable = IAPManager.Instance.IsConsumable(m_store, name);

        if (isConsumable && m_inventory != null)
        {
            Purchase purchase = m_inventory.GetPurchase(name);
            if (purchase != null)
            {
                OpenIAB.consumeProduct(purchase);
				return true;
            }
        }
		return false;
    }
	public override void PurchaseItem(string name)
    {
		if ( !m_itemsRegistered )
		{
			purchaseFailedEvent("Items not registered yet");
			return;
		}
		performPurchaseAfterConsume = false;
		pendingPurchaseItem = string.Empty;
		
		bool isConsumable = IAPManager.Instance.IsConsumable(m_store, name);

		Debug.Log("IAPAndroid::PurchaseItem " + name + " consumable ? " + isConsumable);
		
		//means this is a non-consumable and is owned, so this is a restore
		if (!isConsumable && HasPurchasedItem(name))
		{
			// Non-consumables cannot be purchased twice, and we know we have it...
			PurchaseItemSuccess(name);
            return;
		}
		
		if (isConsumable && m_inventory != null)
        {
			//attempt to consume the item before buying it again
            Purchase purchase = m_inventory.GetPurchase(name);
            if (purchase != null)
            {
				//the purchase is made once the consume has finished (consumePurchaseSucceededEvent)
				pendingPurchaseItem = name;
				performPurchaseAfterConsume = true;
                OpenIAB.consumeProduct(purchase);
				return;
            }
        }

        OpenIAB.purchaseProduct(name, string.Empty);
		
	}
	
	public override bool HasPurchasedItem (string name)
	{
		if (m_inventory != null)
		{
			if (m_inventory.HasPurchase(name)) return true;
			else return false;
		}
		return false;
	}
	
	public override void RestorePurchases ()
	{
		Debug.Log("IAPAndroid::RestorePurchases");
		
		OpenIAB.restoreTransactions();
	}

	public override string GetBundlePrice(string bundleID)
	{
        Debug.Log("IAPAndroid::GetBundlePrice for " + bundleID);
        if (m_products != null &&
            m_products.ContainsKey(bundleID) &&
            m_products[bundleID] != null &&
            m_products[bundleID].Price != string.Empty)
        {
            return m_products[bundleID].Price;
        }
		
		if (m_inventory != null)
		{
			SkuDetails s = m_inventory.GetSkuDetails(bundleID);
			if ( s != null && s.Price != string.Empty ) 
			{
				Debug.Log("SKUDetails for " + bundleID + "\nPrice:" + s.Price + "\nJSON:" + s.Json);
				return s.Price;
			}
		}
		return "...";
	}

	//***************** Events callbacks ********************/
	
	// Called after the [OpenIAB.init] is done. When [available] is [true],
	// OpenIAB and billing are available. Otherwise it's not supported and
	// billing operations will fail.	
	void billingSupportedEvent() {
		Debug.Log("billingSupportedEvent");

		isStoreAvailable = true;
		
		RegisterItems(true);
	}

	void billingNotSupportedEvent(string error) {
		Debug.Log("billingNotSupportedEvent: " + error);

		isStoreAvailable = false;
	}

	//Called when [OpenIAB.queryInventory] succeeded.
	void queryInventorySucceededEvent(Inventory inventory) {
		Debug.Log("queryInventorySucceededEvent");
		inventory.PurchaseMapLog();
		inventory.SKUMapLog();
		List <string> owned = inventory.GetAllOwnedSkus();
		foreach (string p in owned)
		{
			Debug.Log("IAPAndroid::queryInventorySucceededEvent own " + p);
		}
		
		m_inventory = inventory;

        if (!m_itemsRegistered)
        {
			//list of skus that are in our dictionary that need to refreshed with SkuDetails
			List<string> keys = new List<string>();
			//grab all the keys first
			foreach (KeyValuePair<string, SkuDetails > pair in m_products)
			{
				keys.Add(pair.Key);
				Debug.Log("new bundle ?");
			}
			
			//grab the details for each sku and save it
			foreach (string sku in keys)
			{
				Debug.Log("check bundle " + sku);
				SkuDetails skuDetails = inventory.GetSkuDetails (sku);
				m_products[sku] = skuDetails;
				if (skuDetails != null)
				{
					Debug.Log(sku + " price : " + skuDetails.Price);
				}
			}
        }

        m_itemsRegistered = true;
		Debug.Log("end queryInventorySucceededEvent");
	}

	//Called when [OpenIAB.queryInventory] failed.
	void queryInventoryFailedEvent(string error) {
		Debug.Log("queryInventoryFailedEvent: " + error);
	}

	//This callback is called when purchase succeed and product is consumable.
	// Thus you have to consume it within 3 days, or it will be refunded
	// automatically.
	void purchaseSucceededEvent(Purchase purchase) {
		Debug.Log("purchaseSucceededEvent:\n" + purchase.OriginalJson + "\n sku:" + purchase.Sku);
		
		//the purchase reported by the store is trusted, the receipt is not verified here
		if (purchase != null && purchase.Sku != string.Empty)
		{
			PurchaseEvent pEvent = new PurchaseEvent();
			
			string found = string.Empty;
            string hooverID = string.Empty;
			
			//find the sku id string
			pEvent.bundleId = purchase.Sku;
			pEvent.transactionIdentifier = purchase.OrderId;
			pEvent.transactionReceipt = purchase.Token;
			SkuDetails details;
			if (m_products.TryGetValue(purchase.Sku, out details) && details != null)
			{
				pEvent.iapPrice = (double) details.PriceValue;
				pEvent.iapCurrency = details.CurrencyCode;
			}

			PurchaseItemSuccess(purchase.Sku, pEvent);

			bool isConsumable = IAPManager.Instance.IsConsumable (m_store, purchase.Sku);

			Debug.Log("IAPAndroid::PurchaseItem " + purchase.Sku + " consumable ? " + isConsumable);
			
			if (isConsumable)
			{
				OpenIAB.consumeProduct(purchase);
			}
		}
		else
		{
			PurchaseItemFail("Error");
		}
	}

	//Called when purchase failed because of network error, user cancellation
	// and so on.
	void purchaseFailedEvent(string error) {
		Debug.Log("purchaseFailedEvent: " + error);
		
		if (error != null && error.Contains ("-1005")) {
			PurchaseItemFail("Cancelled");
		}
		else
		{
			PurchaseItemFail("Error");
		}
	}
	
	//Called when [OpenIAB.consumeProduct] succeeded.
	void consumePurchaseSucceededEvent(Purchase purchase) {
		Debug.Log("consumePurchaseSucceededEvent: " + purchase);
		
		//if there is a purchase waiting (usually when a user tried to buy a consumed product), perform it now!
		//(straight to the store: the inventory from the last query still lists the consumed purchase)
		if ( performPurchaseAfterConsume && pendingPurchaseItem == purchase.Sku )
		{
			OpenIAB.purchaseProduct(purchase.Sku, string.Empty);
			pendingPurchaseItem = string.Empty;
			performPurchaseAfterConsume = false;
		}
	}

	void consumePurchaseFailedEvent(string error) {
		Debug.Log("consumePurchaseFailedEvent: " + error);
		
		//a purchase waiting on the consume still goes to the store, which answers whether it can be bought
		if ( performPurchaseAfterConsume )
		{
			OpenIAB.purchaseProduct(pendingPurchaseItem, string.Empty);
			pendingPurchaseItem = string.Empty;
			performPurchaseAfterConsume = false;
		}
	}

	// Called to report successful restore result. Not all receipts
	// availability are reported. That means some most recent receipts might
	// be missing.
	void transactionRestoredEvent(string result) {
		Debug.Log("transactionRestoredEvent: " + result);
	}

	void restoreFailedEvent(string error) {
		Debug.Log("restoreFailedEvent: " + error);
		
		RestorePurchasesFail(error);
	}

	// Called when Restore process completed. Doesn't mean anything actually.
	// Might be usefull for nonconsumable products to know.
	void restoreSucceededEvent() {
		Debug.Log("restoreSucceededEvent");
		
		RestorePurchasesSuccess();
	}
}
#endif
