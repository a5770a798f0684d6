using UnityEngine;

/// <summary>
/// The game's persistent root: it lives through every scene (Manager keeps the first one and drops
/// later copies) and holds the other managers below it.
/// </summary>
public class GameManager : Manager<ManagedItem>
{
	public static GameManager Instance {
		get {
			return instance as GameManager;
		}
	}
	
	public void PlayChiliFX()
	{
		PlayFX("pu_chili");
	}
	
	public void PlayChocoLayourFX()
	{
		PlayFX("pu_choco_layour");
	}
	
	public void PlayEggFallFX()
	{
		PlayFX("pu_ingredient_drop");
	}
	
	void PlayFX(string soundName)
	{
		if(FXSoundManager.Instance != null)
			FXSoundManager.Instance.PlaySound(soundName, 0f, 1);
	}
	
	#region Store, ads and alerts
	
	/// <summary>Premium currency each currency bundle credits; the other bundles are items.</summary>
	static readonly System.Collections.Generic.Dictionary<string, int> m_bundleCurrency = new System.Collections.Generic.Dictionary<string, int> {
		{ "Bite", 15 }, { "Bunch", 25 }, { "Bundle", 50 }, { "Bowl", 125 },
		{ "Bag", 200 }, { "Basket", 350 }, { "Box", 800 }, { "Barrel", 2000 },
	};
	
	/// <summary>True from PurchaseBundle until the store answers.</summary>
	public bool isPerformingPurchase = false;
	/// <summary>The shown name of the item being bought, set by the map before PurchaseBundle.</summary>
	public string lastItemName = string.Empty;
	public int lastLevel = -1;
	public bool m_firstLaunch = true;
	
	System.Action<int> m_purchaseResult;
	
	/// <summary>
	/// An alert with one OK button; onClose (may be null) runs when it is pressed. On Android the
	/// callback must be a method of a MonoBehaviour, as the answer comes back by its object's name.
	/// </summary>
	public void ShowAlertView(string title, string msg, System.Action onClose)
	{
		switch (Application.platform)
		{
		case RuntimePlatform.Android:
			PopupManager.ShowAlertView(title, msg, Localization.Get("ok"), onClose);
			break;
		default:
			new U3DXT.iOS.Native.UIKit.UIAlertView(title, msg, new PopupDelegate(onClose), Localization.Get("ok")).Show();
			break;
		}
	}
	
	public void ShowYesNoPopup(string title, string msg, string yes, string no, System.Action onYes)
	{
		ShowYesNoPopup(title, msg, yes, no, onYes, null);
	}
	
	public void ShowYesNoPopup(string title, string msg, System.Action onYes, System.Action onNo)
	{
		ShowYesNoPopup(title, msg, Localization.Get("yes"), Localization.Get("no"), onYes, onNo);
	}
	
	/// <summary>
	/// A two-button alert. On iOS "no" is the cancel button (button 0) and "yes" button 1; on Android
	/// "yes" is the first button. Both callbacks may be null.
	/// </summary>
	public void ShowYesNoPopup(string title, string msg, string yes, string no, System.Action onYes, System.Action onNo)
	{
		switch (Application.platform)
		{
		case RuntimePlatform.Android:
			PopupManager.ShowYesNoPopup(title, msg, yes, no, onYes, onNo);
			break;
		default:
			new U3DXT.iOS.Native.UIKit.UIAlertView(title, msg, new PopupDelegate(onNo, onYes), no, yes).Show();
			break;
		}
	}
	
	/// <summary>
	/// Whether the device's rotation lock is on. Only Android is asked: iOS applies its own lock to
	/// the autorotation the game allows.
	/// </summary>
	public static bool IsRotationLocked()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			return PopupManager.IsRotationLocked();
		}
		return false;
	}
	
	public static void SetOrientation(UnityEngine.ScreenOrientation orientation)
	{
		Screen.orientation = orientation;
	}
	
	public static void CancelAllLocalNotifications()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			PopupManager.CancelAllLocalNotifications();
		}
		else
		{
			NotificationServices.CancelAllLocalNotifications();
		}
	}
	
	public static void ClearLocalNotifications()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			PopupManager.ClearLocalNotifications();
		}
		else
		{
			NotificationServices.ClearLocalNotifications();
		}
	}
	
	/// <summary>The store this build sells through, as IAPManager picks it.</summary>
	public IAPStore GetAppStore()
	{
		IAPStore store = IAPStore.IOS;
		
		#if UNITY_ANDROID 
		store = IAPStore.GOOGLE_PLAY;
		#elif UNITY_WP8
		store = IAPStore.WINDOWS_STORE;
		#endif	
		
		return store;
	}
	
	/// <summary>
	/// Buys a bundle through the store. result hears the amount of currency credited, -10 for an
	/// item, 0 when the buyer cancelled and -1 when the purchase failed. A bundle the store list does
	/// not hold gets no answer (IAPManager calls neither callback).
	/// </summary>
	public void PurchaseBundle(string bundleName, System.Action<int> result)
	{
		if (IAPManager.Instance == null)
		{
			if (result != null) result(-1);
			return;
		}
		isPerformingPurchase = true;
		m_purchaseResult = result;
		IAPManager.Instance.PurchaseItem(bundleName, PurchaseBundlePaid, PurchaseBundleFailed);
	}
	
	/// <summary>
	/// Credits a paid bundle: its currency, or the item (Sidekick Spike raises the lives to 8). Also
	/// reached straight from the store for a purchase nobody waits for.
	/// </summary>
	public void PurchaseBundleSuccess(string bundleName, PurchaseEvent ev)
	{
		int amount;
		if (m_bundleCurrency.TryGetValue(bundleName, out amount))
		{
			PlayerProfile.AddCurrency(amount);
		}
		else if (bundleName == "Sidekick Spike")
		{
			PlayerProfile.itemSpike = 1;
			PlayerPrefs.SetInt("itemSpike", 1);
			PlayerProfile.MAX_LIVES = 8;
		}
		else if (bundleName == "Dr. Woodstock")
		{
			PlayerProfile.itemWoodstock = 1;
			PlayerPrefs.SetInt("itemWoodstock", 1);
		}
		else
		{
			Debug.LogWarning("GameManager::PurchaseBundleSuccess unknown bundle " + bundleName);
		}
		Debug.Log("GameManager::PurchaseBundleSuccess " + bundleName + (ev != null ? "\n" + ev.ToXML() : ""));
	}
	
	void PurchaseBundlePaid(string bundleName, PurchaseEvent ev)
	{
		PurchaseBundleSuccess(bundleName, ev);
		int amount;
		if (m_bundleCurrency.TryGetValue(bundleName, out amount))
			PurchaseBundleAnswer(amount);
		else if (bundleName == "Sidekick Spike" || bundleName == "Dr. Woodstock")
			PurchaseBundleAnswer(-10);
		else
			PurchaseBundleAnswer(-1);
	}
	
	void PurchaseBundleFailed(string error)
	{
		PurchaseBundleAnswer(error == "Cancelled" ? 0 : -1);
	}
	
	void PurchaseBundleAnswer(int result)
	{
		isPerformingPurchase = false;
		System.Action<int> callback = m_purchaseResult;
		m_purchaseResult = null;
		if (callback != null)
		{
			callback(result);
		}
	}
	
	/// <summary>The store's price text for a bundle, or "Bundle/Store not found".</summary>
	public string GetBundlePrice(string bundleName)
	{
		return IAPManager.Instance != null ? IAPManager.Instance.GetBundlePrice(bundleName) : string.Empty;
	}
	
	public void CheckRegisteredItems(bool force)
	{
		if (IAPManager.Instance != null)
		{
			IAPManager.Instance.CheckRegisteredItems(force);
		}
	}
	
	public void RestorePurchases(System.Action success, System.Action<string> failure)
	{
		if (IAPManager.Instance != null)
		{
			IAPManager.Instance.RestorePurchases(success, failure);
		}
		else if (failure != null)
		{
			failure("No IAPManager");
		}
	}
	
	public bool HasPurchasedItem(string bundleName)
	{
		return IAPManager.Instance != null && IAPManager.Instance.HasPurchasedItem(bundleName);
	}
	
	public void ShowInterstitial()
	{
		if (AdManager.Instance != null)
		{
			AdManager.Instance.ShowInterstitial();
		}
	}
	
	public bool IsAdConnected()
	{
		return AdManager.Instance != null && AdManager.Instance.IsConnected();
	}
	
	public bool IsVideoAvailable()
	{
		return AdManager.Instance != null && AdManager.Instance.IsVideoAvailable();
	}
	
	/// <summary>Plays a rewarded video; onDone (may be null) hears whether it was watched to the end.</summary>
	public void PlayVideo(System.Action<bool> onDone)
	{
		if (AdManager.Instance != null)
		{
			AdManager.Instance.PlayVideo(onDone);
		}
		else if (onDone != null)
		{
			onDone(false);
		}
	}
	
	#endregion
}
