using UnityEngine;
using System.Collections.Generic;
using System;

public class IAPManager : Manager<IAPItem>
{
	
	public PurchaseItem[] m_purchaseItems;
	
	public int m_checkItemRegistration = 30;
	
	public int m_timeout = 60;
	
	public static IAPManager Instance {
		get {
			return instance as IAPManager;
		}

	}

	private Dictionary<string, string> m_ISOToSymbolCurrencyMap = new Dictionary<string, string>();
	private Dictionary<string, string> m_symbolToISOCurrencyMap = new Dictionary<string, string>();

	public int Timeout {
		get;
		set;
	}


	// Use this for initialization
	public override void Init ()
	{
		base.Init ();
		
		
	}
	
	public IAPStore GetCurrentStore()
	{
		IAPStore store = IAPStore.IOS;
		
		#if UNITY_ANDROID 
			store = IAPStore.GOOGLE_PLAY;
		#elif UNITY_WP8
			store = IAPStore.WINDOWS_STORE;
		#endif	
		
		return store;
	}

	public void CheckRegisteredItems(bool force = false)
	{
		
		IAPStore store = IAPStore.IOS;
		
		#if UNITY_ANDROID 
		store = IAPStore.GOOGLE_PLAY;
		#elif UNITY_WP8
		store = IAPStore.WINDOWS_STORE;
		#endif	
		
		foreach( IAPItem item in m_items)
		{
			if (item.m_store == store){
				item.RegisterItems(force);
				return;
			}
		}
	}


	
	
	public void PurchaseItem( string name, Action<string, PurchaseEvent> success = null, Action<string> failure = null)
	{	
		Debug.Log("IAPManager PurchaseItem " + name);
		
		IAPStore store = IAPStore.IOS;
		
		#if UNITY_ANDROID 
		store = IAPStore.GOOGLE_PLAY;
		#elif UNITY_WP8
		store = IAPStore.WINDOWS_STORE;
		#endif	

		foreach( IAPItem item in m_items)
		{
			if (item.m_store == store){
				foreach ( PurchaseItem purchase in m_purchaseItems)
				{
					if ( purchase.m_name.CompareTo( name) == 0)
					{
						item.PurchaseItem(purchase.GetStoreItemBundleID(store), success, failure);
						return;
					}
				}
			}
		}
		
	}
	
	
	public List<string> GetBundleIDs( IAPStore store )
	{
		List<string> bundleIDList = new List<string>();
		
		string logStr = "IAPManager GetBundleIDs";
		
		foreach ( PurchaseItem purchase in m_purchaseItems)
		{
			string bundleID = purchase.GetStoreItemBundleID( store);
			logStr += "\n" + bundleID;
			if(bundleID != null && bundleID != string.Empty)
			{
				bundleIDList.Add(bundleID);
			}
		}
		
		return bundleIDList;
	}
	
	public string GetBundleName( IAPStore store, string bundleID)
	{
		foreach ( PurchaseItem purchase in m_purchaseItems)
		{
			foreach ( StorePurchaseItem storeItem in purchase.m_storeItems)
			{	
				if(storeItem.m_store == store && storeItem.m_bundleID == bundleID)
				{
					return purchase.m_name;
				}
			}
		}
		return string.Empty;
	}
	public int GetHooverID( string bundleName)
	{
		foreach (PurchaseItem purchase in m_purchaseItems)
		{
			if (purchase.m_name == bundleName)
			{
				return purchase.m_hooverID;
			}
		}
		return -1;
	}
	
	public string GetBundlePrice(string bundleName)
	{
		IAPStore store = IAPStore.IOS;
		
		#if UNITY_ANDROID 
		store = IAPStore.GOOGLE_PLAY;
		#elif UNITY_WP8
		store = IAPStore.WINDOWS_STORE;
		#endif	
		
		foreach ( PurchaseItem purchase in m_purchaseItems)
		{
			if (purchase.m_name == bundleName)
			{
				foreach ( StorePurchaseItem storeItem in purchase.m_storeItems)
				{
					if (storeItem.m_store == store)
					{
						foreach( IAPItem item in m_items)
						{
							if (item.m_store == store)
							{
								return item.GetBundlePrice(storeItem.m_bundleID);
							}
						}
					}
				}
			}
		}
		return "Bundle/Store not found";
	}
	
	
	
	public bool IsConsumable( IAPStore store, string bundleID)
	{
		foreach ( PurchaseItem purchase in m_purchaseItems)
		{
			foreach ( StorePurchaseItem storeItem in purchase.m_storeItems)
			{	
				if(storeItem.m_store == store && storeItem.m_bundleID == bundleID)
				{
					return purchase.m_isConsumable;
				}
			}
		}
		
		UnityEngine.Debug.Log("IAPManager::Isconsumable " + store.ToString() + " bundle not found: " + bundleID );
		return true;
	}
	
	public bool HasPurchasedItem(string name,  Action<string, PurchaseEvent> success = null, Action<string> failure = null)
	{	
		Log("IAPManager HasPurchasedItem " + name);
		
		IAPStore store = IAPStore.IOS;
		
		#if UNITY_ANDROID 
		store = IAPStore.GOOGLE_PLAY;
		#elif UNITY_WP8
		store = IAPStore.WINDOWS_STORE;
		#endif	

		foreach( IAPItem item in m_items)
		{
			if (item.m_store == store){
				foreach ( PurchaseItem purchase in m_purchaseItems)
				{
					if ( purchase.m_name.CompareTo( name) == 0)
					{
						  bool result = item.HasPurchasedItem(purchase.GetStoreItemBundleID(store));
							return result;
					}
				}
			}
		}
		return false;
	}
	

	public void RestorePurchases( Action success = null, Action<string> failure = null)
	{
		
		#if UNITY_EDITOR
			if (failure!=null){
				failure("editor");
			}
			return;
		#endif
		
		Log("IAPManager RestorePurchases");
		
		IAPStore store = IAPStore.IOS;
		
		#if UNITY_ANDROID 
		store = IAPStore.GOOGLE_PLAY;
		#elif UNITY_WP8
		store = IAPStore.WINDOWS_STORE;
		#endif	

		foreach( IAPItem item in m_items)
		{
			if (item.m_store == store)
			{
				item.RestorePurchases(success, failure);
				return;
			}
		}
		
		if (failure != null)
		{
			failure("No IAPItem found");
		}
	}
	
}
