using UnityEngine;

/// <summary>
/// Pairs one store with the bundle ID that store uses for a purchase item.
/// </summary>
[System.Serializable]
public class StorePurchaseItem
{
	public IAPStore m_store;
	public string m_bundleID = string.Empty;
}

[System.Serializable]
public class PurchaseItem
{
	public string m_name;
	public int m_tier;
    public StorePurchaseItem[] m_storeItems;
	public bool m_isConsumable = true;
    public int m_hooverID;

    //gets the store bundle ID from this PurchaseItem, returns null if there isnt a bundle ID
    public string GetStoreItemBundleID(IAPStore store)
    {
        // m_storeItems must not be null; if a store is listed twice, the first entry wins.
        foreach (StorePurchaseItem storeItem in m_storeItems)
        {
            if (storeItem.m_store == store)
            {
                return storeItem.m_bundleID;
            }
        }
        return null;
    }
}

[System.Serializable]
public class PurchaseEvent
{
	public int productId;					//the id of the product from the server
	public int premiumCurrencyPurchased;	//how much premium currency has been purchased
	public int basicCurrencyPurchased;		//how much basic currency has been purchased
	public int level;						//the player level at time of purchase
	public int premiumCurrency;				//the players premium currency after purchase
	public int basicCurrency;				//the basic currency after purchase
	
	public double iapPrice;					//the price the player has paid in their PURCHASED currency
	public string iapCurrency = string.Empty;	//the currency the player paid in (GBP / USD)
	public byte[] transactionReceiptBytes;
	public string transactionReceipt = string.Empty;
	public int receiptLength;				//the length of the receipt in characters (text)
	public int receiptBytesLength;			//the length of the receipt in bytes (data)
	public int transactionTime;				//the time it took to purchase the item in MS
	public string transactionIdentifier = string.Empty;	//string token identifying the transaction
	public string bundleId = string.Empty;
	public string location = string.Empty;

	/// <summary>
	/// transactionReceiptBytes and receiptBytesLength are not written. Numbers use the current
	/// culture's formatting, so iapPrice may use a comma as its decimal separator.
	/// </summary>
	public string ToXML ()
	{
		string xml = string.Empty;
		
		xml += "<transactionIdentifier>" + transactionIdentifier + "</transactionIdentifier>\n";
		xml += "<bundleId>" + bundleId + "</bundleId>\n";
		xml += "<productId>" + productId + "</productId>\n";
		xml += "<premiumCurrencyPurchased>" + premiumCurrencyPurchased + "</premiumCurrencyPurchased>\n";
		xml += "<basicCurrencyPurchased>" + basicCurrencyPurchased + "</basicCurrencyPurchased>\n";
		xml += "<level>" + level + "</level>\n";
		xml += "<premiumCurrency>" + premiumCurrency + "</premiumCurrency>\n";
		xml += "<basicCurrency>" + basicCurrency + "</basicCurrency>\n";
		xml += "<iapPrice>" + iapPrice + "</iapPrice>\n";
		xml += "<iapCurrency>" + iapCurrency + "</iapCurrency>\n";
		xml += "<transactionReceipt>" + transactionReceipt + "</transactionReceipt>\n";
		xml += "<receiptLength>" + receiptLength + "</receiptLength>\n";
		xml += "<transactionTime>" + transactionTime + " </transactionTime>\n";
		xml += "<location>" + location + "</location>";
	
		return xml;
	}
}

/// <summary>
/// Base type for one store. Subclasses do the store work and report back through
/// PurchaseItemSuccess/Fail and RestorePurchasesSuccess/Fail.
/// </summary>
public class IAPItem : ManagedItem
{
	public IAPStore m_store;

	protected string m_lastTransactionIdentifier = string.Empty;
	protected System.DateTime m_lastPurchaseStartDateTime = System.DateTime.Now;
	
	bool m_purchasing;
	float m_startPurchaseTime;
	protected float m_checkRegisteredItemsTime;
	
	protected bool m_itemsRegistered;

	System.Action<string, PurchaseEvent> PurchaseItemSuccessCallback;
	System.Action<string> PurchaseItemFailCallback;
	
	bool isRestoring;
	System.Action RestorePurchasesSuccessCallback;
	System.Action<string> RestorePurchasesFailCallback;

	void Update ()
	{
		if (IAPManager.Instance.GetCurrentStore () != m_store) return;
		
		//register the items during game load, this can fail, so is retried at intervals
		if ( !m_itemsRegistered && IAPManager.Instance != null )
		{
			// The interval is in seconds, and the timer runs only until a subclass sets
			// m_itemsRegistered.
			m_checkRegisteredItemsTime += Time.deltaTime;
			if ( m_checkRegisteredItemsTime >= IAPManager.Instance.m_checkItemRegistration )
			{
				RegisterItems();
				m_checkRegisteredItemsTime = 0;
			}
		}
	}

	public virtual void RegisterItems (bool force = false) {}
	
	/// <summary>
	/// Only one callback pair is kept: a new purchase replaces the previous pair, and the pair is
	/// never cleared afterwards.
	/// </summary>
	public void PurchaseItem (string name, System.Action<string, PurchaseEvent> success, System.Action<string> failure)
	{
		PurchaseItemSuccessCallback = success;
		PurchaseItemFailCallback = failure;
		
		// transactionTime in the success event is measured from this moment.
		m_lastPurchaseStartDateTime = System.DateTime.Now;
		
		PurchaseItem (name);
	}

	public virtual void PurchaseItem (string name)
	{
    }

	protected void PurchaseItemSuccess (string bundleID, PurchaseEvent pEvent = null)
	{
        Log("PurchaseItem Success " + m_store);

        //the more recent Unity versions seem to have two callbacks
        if (pEvent != null)
        {
            pEvent.transactionTime = (int)(System.DateTime.Now - m_lastPurchaseStartDateTime).TotalMilliseconds;
			
			// Only the last identifier is remembered, so only a back-to-back repeat is dropped. An
			// empty identifier matches the initial value and is dropped until another identifier
			// has been recorded. A null pEvent skips this check.
			if (pEvent.transactionIdentifier == m_lastTransactionIdentifier)
			{
				Log("PurchaseItemSuccess cancelled, IAP callback twice!");
				return;
				
			}
			
			m_lastTransactionIdentifier = pEvent.transactionIdentifier;
            pEvent.productId = IAPManager.Instance.GetHooverID ( IAPManager.Instance.GetBundleName(m_store, bundleID));
            pEvent.bundleId = bundleID;
        }

        // The stored callback wins even if it belongs to an earlier purchase. GameManager receives
        // the result only when no callback was ever given.
        if (PurchaseItemSuccessCallback != null)
        {
            PurchaseItemSuccessCallback(IAPManager.Instance.GetBundleName(m_store, bundleID), pEvent);
        }
        else if (GameManager.Instance != null)
        {
			GameManager.Instance.PurchaseBundleSuccess(IAPManager.Instance.GetBundleName(m_store, bundleID), pEvent);
        }
			
	}
	
	protected void PurchaseItemFail (string error)
	{
		Log("PurchaseItem Fail " + m_store + " error : " + error);
		
		// Failures have no GameManager fallback: with no callback they are only logged.
		if (PurchaseItemFailCallback != null)
		{
			PurchaseItemFailCallback(error);
		}
	}

	public virtual bool HasPurchasedItem (string name)
	{
		return false;
	}
	
	public void RestorePurchases (System.Action success, System.Action<string> failure)
	{

		Debug.Log ("RestorePurchases " + m_store); 
		
		RestorePurchasesSuccessCallback = success;
		RestorePurchasesFailCallback = failure;
		
		RestorePurchases();
	}
	
	public virtual void RestorePurchases () {}
	
	protected void RestorePurchasesSuccess ()
	{
		Debug.Log ("RestorePurchasesSuccess " + m_store); 
	
		if (RestorePurchasesSuccessCallback != null)
		{
			RestorePurchasesSuccessCallback();
		}
	}
	
	protected void RestorePurchasesFail (string error)
	{
		Debug.Log ("RestorePurchasesFail " + m_store + " error : " + error); 
		
		if (RestorePurchasesFailCallback != null)
		{
			RestorePurchasesFailCallback(error);
		}
	}

	/// <summary>
	/// Stores that do not override this return an empty price.
	/// </summary>
	public virtual string GetBundlePrice (string bundleID) { return string.Empty; }
	
	protected void Log(string text)
	{
		if ( IAPManager.Instance != null )
		{
			IAPManager.Instance.Log(text);
		}
	}
}
