/*
 * Wraps the Chartboost SDK for one ad network. A single persistent component subscribes to the
 * SDK's interstitial, More Apps and rewarded-video events, picks the app ID and signature for the
 * current store, and initialises the SDK. Public cache, has and show methods, including the
 * overrides of the AdItem base, turn a location name or object into a CBLocation and forward it to
 * the SDK. Showing an interstitial saves GUI.enabled and then disables it; most dismiss, close and
 * click handlers write the saved value back. For rewarded videos, ShowRewardedVideo resets the
 * completion state, the complete event records success and fires the caller's action, and the
 * first dismiss or close reports the outcome through HasCompletedVideo.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// One credential set from the inspector: OnEnable picks the entry whose stores list contains the
/// current store and copies its appID and appSignature into m_appId and m_appSignature.
/// </summary>
[System.Serializable]
public class ChartboostInfo
{
	/// <summary>
	/// Stores this entry serves; OnEnable iterates this list for every entry, so it must be
	/// assigned.
	/// </summary>
	public List<IAPStore> stores;
	public string appID;
	public string appSignature;
}

public class ChartboostAdManager : AdItem 
{
	////////////////////////////////////////////////////////////////
	// FIELDS
	////////////////////////////////////////////////////////////////
	
	public ChartboostInfo[] m_cbInfos;

	//////////////////////////////////////////////////////
	// PRIVATE
	//////////////////////////////////////////////////////
	private static ChartboostAdManager instance = null;
	// Our in play ad mostly to keep track of the button
	private ChartboostSDK.CBInPlay inPlayAd;
	// A little hack to prevent code restarts (a bit like rewarded)
	private bool m_hasSentCallback = false;

	// We don't rely on the Chartboost semis of hasVideo so always go into cache loading here and then play
	private bool willShowInterstitial = false;
	
	// Verified Rewarded videos
	private Action ShowRewardedVideoCallback;
	
	//Whether the reward has been played in a rewarded view video
	private bool hasCompletedRewardedVideo = false;
	
	////////////////////////////////////////////////////////////////
	// FIELDS
	////////////////////////////////////////////////////////////////
	
	public string m_appId = "YOUR_CHARTBOOST_APP_ID";
	/// <summary>
	/// These stand when no ChartboostInfo matches the store, because OnEnable then passes them to
	/// init unchanged; FakeAdvertUI's forced init also reads both fields.
	/// </summary>
	public string m_appSignature = "YOUR_CHARTBOOST_APP_SIGNATURE";
	
	// GUI state to restore when an ad closes
	private bool m_oldGUIEnabled = true;

	////////////////////////////////////////////////////////////////
	// SINGLETON
	////////////////////////////////////////////////////////////////
	
	// Singleton
	public static ChartboostAdManager Instance
	{
		get
		{
			// Stays null until the first OnEnable, which compares against it to decide which copy
			// survives; callers such as FakeAdvertUI dereference it without a null check.
			return instance;
		}
		set
		{
			instance = value;
		}
	}
	
	////////////////////////////////////////////////////////////////
	// CALLBACKS (FOR EVENTS)
	////////////////////////////////////////////////////////////////
	
	private void DidFailToLoadInterstitialEvent(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error) 
	{
		// Clears the cached-interstitial flag after a failed load; DidCacheInterstitialEvent sets
		// it again on the next successful cache.
		m_hasCachedInterstitial = false;
	}
	
	private void DidDismissInterstitialEvent(ChartboostSDK.CBLocation location) 
	{
		// Restores the state saved by showChartboostInterstitial; dismiss, close and click may
		// each fire for one ad, and repeating the write is harmless because the same saved value
		// is written every time.
		GUI.enabled = m_oldGUIEnabled;
	}

	private void DidCloseInterstitialEvent(ChartboostSDK.CBLocation location) 
	{
		GUI.enabled = m_oldGUIEnabled;
	}
	
	private void DidClickInterstitialEvent(ChartboostSDK.CBLocation location) 
	{
		GUI.enabled = m_oldGUIEnabled;
	}
	
	private void DidCacheInterstitialEvent(ChartboostSDK.CBLocation location) 
	{
		// Marks the interstitial as cached before any show, so HasCachedInterstitial-style checks
		// agree with the show that may follow.
		m_hasCachedInterstitial = true;
		
		// A show requested while nothing was cached waits on this flag and plays here, at the
		// location that just finished caching; showChartboostInterstitial clears the flag so the
		// ad is shown once.
		if(willShowInterstitial == true)
		{
			showChartboostInterstitial(location);
		}
	}
	
	private void DidShowInterstitialEvent(ChartboostSDK.CBLocation location) 
	{
	}
	
	////////////////////////////////////////////////////////////////
	// More Apps
	////////////////////////////////////////////////////////////////
	private void DidFailToLoadMoreAppsEvent(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error) 
	{
		Debug.Log (string.Format("ChartboostAdManager::didFailToLoadMoreAppsEvent: {0}", error));
	}
	
	private void DidDismissMoreAppsEvent(ChartboostSDK.CBLocation location) 
	{
		// More Apps shows do not save GUI state, so this writes back the value saved by the last
		// interstitial show, or true if none has run.
		GUI.enabled = m_oldGUIEnabled;
	}
	
	private void DidCloseMoreAppsEvent(ChartboostSDK.CBLocation location) 
	{
		GUI.enabled = m_oldGUIEnabled;
	}
	
	private void DidClickMoreAppsEvent(ChartboostSDK.CBLocation location) 
	{
	}
	
	private void DidCacheMoreAppsEvent(ChartboostSDK.CBLocation location) 
	{
	}
	
	private void DidShowMoreAppsEvent(ChartboostSDK.CBLocation location) 
	{
	}
	
	////////////////////////////////////////////////////////////////
	// Rewarded Video 
	////////////////////////////////////////////////////////////////
	
	private void DidFailToLoadRewardedVideoEvent(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error) 
	{
		Debug.Log (string.Format("ChartboostAdManager::didFailToLoadRewardedVideoEvent: {0} at location {1}", error, location ));
		// Clears the cached-video flag after a failed load; DidCacheRewardedVideoEvent sets it
		// again.
		m_hasCachedVideo = false;
	}
	
	private void DidDismissRewardedVideoEvent(ChartboostSDK.CBLocation location) 
	{
		// Rewarded shows do not save GUI state, so this restores the value from the last
		// interstitial show, or true if none ran.
		GUI.enabled = m_oldGUIEnabled;
		
		Debug.Log ("ChartboostAdManager::didDismissRewardedVideoEvent: " + location);
		
		// Dismiss and close can both arrive for one video; m_hasSentCallback, reset by
		// ShowRewardedVideo, lets only the first of them report, passing whether the complete
		// event had already fired.
		if( m_hasSentCallback == false)
		{
			HasCompletedVideo(hasCompletedRewardedVideo);
			m_hasSentCallback = true;
		}
	}
	
	private void DidCloseRewardedVideoEvent(ChartboostSDK.CBLocation location) 
	{
		GUI.enabled = m_oldGUIEnabled;
		
		Debug.Log ("ChartboostAdManager::didCloseRewardedVideoEvent: " + location);
		
		// Same single-report guard as the dismiss handler, so whichever of the two runs first
		// sends the result.
		if( m_hasSentCallback == false)
		{
			HasCompletedVideo(hasCompletedRewardedVideo);
			m_hasSentCallback = true;
		}
	}
	
	private void DidClickRewardedVideoEvent(ChartboostSDK.CBLocation location) 
	{
		GUI.enabled = m_oldGUIEnabled;
	}
	
	private void DidCacheRewardedVideoEvent(ChartboostSDK.CBLocation location) 
	{
		Debug.Log ("ChartboostAdManager::didCacheRewardedVideoEvent: " + location);
		m_hasCachedVideo = true;
	}
	
	private void DidShowRewardedVideoEvent(ChartboostSDK.CBLocation location) 
	{
		Debug.Log ("ChartboostAdManager::didShowRewardedVideoEvent: " + location);
	}
	private void DidCompleteRewardedVideoEvent(ChartboostSDK.CBLocation location, int reward) 
	{
		Debug.Log ("ChartboostAdManager::DidCompleteRewardedVideoEvent: " + location + " for " + reward);
		// If this arrives before dismiss or close, their report passes true; if it arrives after,
		// they have already reported false.
		hasCompletedRewardedVideo = true;
		
		// The callback passed to ShowRewardedVideo hears of the watched video once.
		if (ShowRewardedVideoCallback != null)
		{
			// The field is cleared before the action runs, so the action may call
			// ShowRewardedVideo and register a new callback without this handler wiping it
			// afterwards.
			Action callback = ShowRewardedVideoCallback;
			ShowRewardedVideoCallback = null;
			callback();
		}
	}
	
	////////////////////////////////////////////////////////////////
	// UNITY LIFE CYLCES
	////////////////////////////////////////////////////////////////

	
	void OnEnable()
	{
		// The first enabled instance keeps the SDK subscriptions and survives scene loads, and
		// subscribes again when it is enabled again; any later copy destroys its own object before
		// subscribing or initialising.
		if (Instance == null || Instance == this) 
		{
			// The first instance claims the singleton and is kept across scene loads, so its SDK
			// handlers stay subscribed.
			Instance = this;
			DontDestroyOnLoad (this.gameObject);
			DontDestroyOnLoad (this);
			
			
			// Subscribe to all of the non-enterprise ad types for initial v2 implementation

			// Interstitial
			ChartboostSDK.Chartboost.didFailToLoadInterstitial += DidFailToLoadInterstitialEvent;
			// Each subscription here has a matching removal in OnDisable, and a re-enable adds
			// them again, so the handlers are never subscribed twice.
			ChartboostSDK.Chartboost.didDismissInterstitial += DidDismissInterstitialEvent;
			ChartboostSDK.Chartboost.didCloseInterstitial += DidCloseInterstitialEvent;
			ChartboostSDK.Chartboost.didClickInterstitial += DidClickInterstitialEvent;
			ChartboostSDK.Chartboost.didCacheInterstitial += DidCacheInterstitialEvent;
			ChartboostSDK.Chartboost.didDisplayInterstitial += DidShowInterstitialEvent;
			
			//More apps
			ChartboostSDK.Chartboost.didFailToLoadMoreApps += DidFailToLoadMoreAppsEvent;
			ChartboostSDK.Chartboost.didDismissMoreApps += DidDismissMoreAppsEvent;
			ChartboostSDK.Chartboost.didCloseMoreApps += DidCloseMoreAppsEvent;
			ChartboostSDK.Chartboost.didClickMoreApps += DidClickMoreAppsEvent;
			ChartboostSDK.Chartboost.didCacheMoreApps += DidCacheMoreAppsEvent;
			ChartboostSDK.Chartboost.didDisplayMoreApps += DidShowMoreAppsEvent;

			//Rewarded Videos
			ChartboostSDK.Chartboost.didFailToLoadRewardedVideo += DidFailToLoadRewardedVideoEvent;
			ChartboostSDK.Chartboost.didDismissRewardedVideo += DidDismissRewardedVideoEvent;
			ChartboostSDK.Chartboost.didCloseRewardedVideo += DidCloseRewardedVideoEvent;
			ChartboostSDK.Chartboost.didClickRewardedVideo += DidClickRewardedVideoEvent;
			ChartboostSDK.Chartboost.didCacheRewardedVideo += DidCacheRewardedVideoEvent;
			ChartboostSDK.Chartboost.didDisplayRewardedVideo += DidShowRewardedVideoEvent;
			ChartboostSDK.Chartboost.didCompleteRewardedVideo += DidCompleteRewardedVideoEvent;
						
			// Find the right app key
			IAPStore appStore = IAPStore.IOS;
			// Without a GameManager the store falls back to GOOGLE_PLAY; one of the two branches
			// always overwrites the IOS starting value.
			if(GameManager.Instance != null)
			{
				appStore = GameManager.Instance.GetAppStore();

			}else{
				appStore = IAPStore.GOOGLE_PLAY;
			}
			
			ChartboostInfo cbInfo = null;
			// Every entry and every store in it is scanned without stopping early, so the last
			// matching entry wins; if entries A and B both list GOOGLE_PLAY, B is chosen.
			// m_cbInfos must be assigned.
			foreach (ChartboostInfo info in m_cbInfos) 
			{
				foreach(IAPStore store in info.stores)
				{
					if(store == appStore)
					{				
						cbInfo = info;
					}
				}
			}

			// With no match, the inspector values of m_appId and m_appSignature are used as they
			// stand.
			if(cbInfo == null)
			{
				Debug.LogWarning("ChartboostAdManager::Init NO APP for " + appStore.ToString() );
			}
			else
			{
				m_appId = cbInfo.appID;
				m_appSignature = cbInfo.appSignature;
			}


			Debug.Log ("ChartboostAdManager::Init m_appId:" + m_appId);
			// This runs on every enable of the kept instance, not only on the first.
			Chartboost.CBBinding.init (m_appId, m_appSignature);
						
		} else 
		{
			// A duplicate destroys its whole GameObject, not just this component, and never
			// subscribes; its OnDisable removals leave the kept instance's handlers in place
			// because each delegate is bound to its own instance.
			Destroy(this.gameObject);
		}
	}

	void OnDisable() 
	{
		// Unsubscribe from all non-enterprise ad types
		ChartboostSDK.Chartboost.didFailToLoadInterstitial -= DidFailToLoadInterstitialEvent;
		// Mirrors the OnEnable subscriptions one for one and runs on every disable, including just
		// before the object is destroyed.
		ChartboostSDK.Chartboost.didDismissInterstitial -= DidDismissInterstitialEvent;
		ChartboostSDK.Chartboost.didCloseInterstitial -= DidCloseInterstitialEvent;
		ChartboostSDK.Chartboost.didClickInterstitial -= DidClickInterstitialEvent;
		ChartboostSDK.Chartboost.didCacheInterstitial -= DidCacheInterstitialEvent;
		ChartboostSDK.Chartboost.didDisplayInterstitial -= DidShowInterstitialEvent;
		
		//More apps
		ChartboostSDK.Chartboost.didFailToLoadMoreApps -= DidFailToLoadMoreAppsEvent;
		ChartboostSDK.Chartboost.didDismissMoreApps -= DidDismissMoreAppsEvent;
		ChartboostSDK.Chartboost.didCloseMoreApps -= DidCloseMoreAppsEvent;
		ChartboostSDK.Chartboost.didClickMoreApps -= DidClickMoreAppsEvent;
		ChartboostSDK.Chartboost.didCacheMoreApps -= DidCacheMoreAppsEvent;
		ChartboostSDK.Chartboost.didDisplayMoreApps -= DidShowMoreAppsEvent;

		//Rewarded Videos
		ChartboostSDK.Chartboost.didFailToLoadRewardedVideo -= DidFailToLoadRewardedVideoEvent;
		ChartboostSDK.Chartboost.didDismissRewardedVideo -= DidDismissRewardedVideoEvent;
		ChartboostSDK.Chartboost.didCloseRewardedVideo -= DidCloseRewardedVideoEvent;
		ChartboostSDK.Chartboost.didClickRewardedVideo -= DidClickRewardedVideoEvent;
		ChartboostSDK.Chartboost.didCacheRewardedVideo -= DidCacheRewardedVideoEvent;
		ChartboostSDK.Chartboost.didDisplayRewardedVideo -= DidShowRewardedVideoEvent;
		ChartboostSDK.Chartboost.didCompleteRewardedVideo -= DidCompleteRewardedVideoEvent;
	}
	
	void OnApplicationPause(bool paused)
	{
		
	}
	
	/////////////////////////////////////////////
	// Public Functions (legacy overrides)
	/////////////////////////////////////////////
	public bool IsImpressionVisible()
	{
		// Queries the SDK directly; no local state is consulted.
		return ChartboostSDK.Chartboost.isImpressionVisible();
	}
	
	// Interstitals - now available from non-CB classes (for standard portrait interstitials)
	public override void CacheInterstitial()
	{
		// The base-class entry points use the default location: caching passes the name "Default",
		// while the has and show paths pass CBLocation.Default.
		cacheChartboostInterstitial ();
	}
	
	public void cacheChartboostInterstitial(string location = "Default") {
		// The result of caching arrives later through DidCacheInterstitialEvent or
		// DidFailToLoadInterstitialEvent.
		ChartboostSDK.CBLocation ourLocation = ChartboostSDK.CBLocation.locationFromName (location);
		
		ChartboostSDK.Chartboost.cacheInterstitial ( ourLocation );
	}
	
	public override bool HasCachedInterstitial()
	{
		return hasChartboostCachedInterstitial ();
	}
	
	public bool hasChartboostCachedInterstitial( ChartboostSDK.CBLocation location = null  ) 
	{
		// A null location means CBLocation.Default, and the answer comes from the SDK rather than
		// from m_hasCachedInterstitial.
		ChartboostSDK.CBLocation ourLocation = location != null ? location : ChartboostSDK.CBLocation.Default;
		return ChartboostSDK.Chartboost.hasInterstitial ( ourLocation );
	}
	
	public override void ShowInterstitial()
	{
		showChartboostInterstitial ();
	}
	
	public void showChartboostInterstitial( ChartboostSDK.CBLocation location = null  ) 
	{
		// The save must come before the disable, so that the dismiss, close or click handler can
		// restore the state the caller had.
		m_oldGUIEnabled = GUI.enabled;
		GUI.enabled = false;
		
		ChartboostSDK.CBLocation ourLocation = location != null ? location : ChartboostSDK.CBLocation.Default;
		ChartboostSDK.Chartboost.showInterstitial ( ourLocation );
		
		// Clears any pending show request so that a later cache event does not show the ad again.
		willShowInterstitial = false;
	}
	
	// More Apps
	public void CacheMoreApps(string location = "Default")
	{
		// Each More Apps call converts the name to a location on every call; of the load outcomes,
		// only failures are logged.
		ChartboostSDK.CBLocation ourLocation = ChartboostSDK.CBLocation.locationFromName (location);
		ChartboostSDK.Chartboost.cacheMoreApps ( ourLocation );
	}
		
	public bool HasCachedMoreApps(string location = "Default")
	{
		ChartboostSDK.CBLocation ourLocation = ChartboostSDK.CBLocation.locationFromName (location);
		return ChartboostSDK.Chartboost.hasMoreApps ( ourLocation );
	}
	
	public void ShowMoreApps(string location = "Default")
	{
		ChartboostSDK.CBLocation ourLocation = ChartboostSDK.CBLocation.locationFromName (location);
		ChartboostSDK.Chartboost.showMoreApps( ourLocation );
	}
	
	// Video - only rewarded available
	public override bool HasCachedVideo()
	{
		return hasChartboostCachedVideo ();
	}
	
	public bool hasChartboostCachedVideo( ChartboostSDK.CBLocation location = null  ) 
	{
		ChartboostSDK.CBLocation ourLocation = location != null ? location : ChartboostSDK.CBLocation.Default;
		
		// The SDK is queried twice here, once for the log and once for the returned value.
		Debug.Log ("ChartboostAdManager::hasChartboostCachedVideo?" + ChartboostSDK.Chartboost.hasRewardedVideo ( ourLocation ));
		return ChartboostSDK.Chartboost.hasRewardedVideo ( ourLocation );
	}
	
	public override void CacheVideo()
	{		
		cacheChartboostVideo ();
	}
	
	public void cacheChartboostVideo(string location = "Default") 
	{
		Debug.Log("ChartboostAdManager::cacheChartboostVideo");
			ChartboostSDK.CBLocation ourLocation = ChartboostSDK.CBLocation.locationFromName (location);
		// The rewarded video is cached at CBLocation.Default.
		ChartboostSDK.Chartboost.cacheRewardedVideo ( ChartboostSDK.CBLocation.Default );	
	}
	
	public override void PlayVideo()
	{
		// No callback is passed, so a caller learns the outcome only through HasCompletedVideo
		// from the dismiss or close handler.
		Debug.Log("ChartboostAdManager::PlayVideo");
		ShowRewardedVideo ();
	}
	
	public void ShowRewardedVideo ( Action callback = null, ChartboostSDK.CBLocation location = null) 
	{
		Debug.Log("ChartboostAdManager::ShowRewardedVideo " + location + " vid available?"+hasChartboostCachedVideo (location));
		
		// Replaces any earlier pending callback; null is allowed, and the complete handler then
		// skips the call.
		ShowRewardedVideoCallback = callback;
		
		// If someone regenerates this callback, they wont have seen one too.
		m_hasSentCallback = false;
		
		// Set reward for off-by-one bug preventer
		hasCompletedRewardedVideo = false;
		
		// Temporary hard coding for compatibility
		ChartboostSDK.CBLocation ourLocation = location != null ? location : ChartboostSDK.CBLocation.Default;
		// The flags above are reset before this call so that this video's events start from fresh
		// state; the show itself uses CBLocation.Default.
		ChartboostSDK.Chartboost.showRewardedVideo ( ChartboostSDK.CBLocation.Default );
	}
	
	/////////////////////////////////////////////
	// End of Chartboost
	/////////////////////////////////////////////
}
