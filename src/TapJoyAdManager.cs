using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Links the game to the Tapjoy rewarded video network. The first instance to wake becomes the
/// shared Instance and survives scene loads, and later copies skip the event subscriptions.
/// </summary>
public class TapJoyAdManager : AdItem, ITapjoyEvent
{
    private static string ENABLE_LOGGING_IOS = "TJC_OPTION_ENABLE_LOGGING";
    private static string ENABLE_LOGGING_ANDROID = "enable_logging";
    
	private static TapJoyAdManager instance;
	public static TapJoyAdManager Instance
	{
		get
		{
			return instance;
		}
		set
		{
			instance = value;
		}
	}

    public ChartboostInfo[] m_cbInfos;

    public string m_appId = "YOUR_TAPJOY_APP_ID";
    public string m_appSignature = "YOUR_TAPJOY_APP_SIGNATURE";
    public string m_currencyId = string.Empty;

    private string	tapPointsLabel = string.Empty;
	private bool	m_hasCompletedVideo		= false;
	private bool	m_hasSentCallback		= false;

	private TapjoyEvent directPlayEvent;
	private bool autoRefresh 		= false;
	private bool viewIsShowing 		= false;
	private bool directPlayContent 	= false;
	private bool shouldTransition 	= false;

    private void Start()
	{
        // The Android plugin makes JNI calls from this thread, so it is attached to the VM before
        // the connect request.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJNI.AttachCurrentThread();
        }
        IAPStore store = IAPStore.IOS;
        // Without a GameManager the store falls back to GOOGLE_PLAY, so the IOS initial value is
        // always overwritten.
        if(GameManager.Instance != null)
        {
            store = GameManager.Instance.GetAppStore();
        }
        else
        {
            store = IAPStore.GOOGLE_PLAY;
        }
        ChartboostInfo cbInfo = null;
        // Every entry and store is scanned with no break, so when several entries list the same
        // store the last one wins.
        foreach(ChartboostInfo cb in m_cbInfos)
        {
            foreach(IAPStore st in cb.stores)
            {
                if(st == store)
                {
                    cbInfo = cb;
                }
            }
        }
        // With no matching entry the serialized m_appId and m_appSignature are kept and used for
        // the connect.
        if(cbInfo == null)
        {
            Debug.LogWarning("ChartboostAdManager::Init NO APP for " + store.ToString());
        }
        else
        {
            m_appId = cbInfo.appID;
            m_appSignature = cbInfo.appSignature;
        }
        Dictionary<string, object> flags = new Dictionary<string, object>();
        // Android and iOS use different option keys for logging. Other platforms, including the
        // editor, never connect, so directPlayEvent stays null there.
        if (Application.platform == RuntimePlatform.Android)
        {
			flags.Add(ENABLE_LOGGING_ANDROID, true);
            Debug.Log("TapjoyAdManager::RequestTapjoyConnect(" + m_appId + ")");
            TapjoyPlugin.RequestTapjoyConnect(m_appId, m_appSignature, flags);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
			flags.Add(ENABLE_LOGGING_IOS, true);
            flags.Add("TJC_OPTION_COLLECT_MAC_ADDRESS", "1");
            TapjoyPlugin.RequestTapjoyConnect(m_appId, m_appSignature, flags);
        }
    }

    void Awake()
    {
		// Only the first instance subscribes. OnDestroy still unsubscribes on any instance, which
		// removes nothing when that instance never subscribed.
		if ( null == Instance )
		{
			Instance = this;

			DontDestroyOnLoad(gameObject);
			
			DontDestroyOnLoad(this);
			
			Debug.Log("TapjoyAdManager::C#: Awaking and adding Tapjoy Events");
			
			// Subscribe to the Tapjoy Connect callbacks
			TapjoyPlugin.connectCallSucceeded += HandleTapjoyConnectSuccess;
			TapjoyPlugin.connectCallFailed += HandleTapjoyConnectFailed;
			
			// Subscribe to the Tap Points callbacks
			TapjoyPlugin.getTapPointsSucceeded += HandleGetTapPointsSucceeded;
			TapjoyPlugin.getTapPointsFailed += HandleGetTapPointsFailed;
			
			TapjoyPlugin.spendTapPointsSucceeded += HandleSpendTapPointsSucceeded;
			TapjoyPlugin.spendTapPointsFailed += HandleSpendTapPointsFailed;
			
			TapjoyPlugin.awardTapPointsSucceeded += HandleAwardTapPointsSucceeded;
			TapjoyPlugin.awardTapPointsFailed += HandleAwardTapPointsFailed;

			// Subscribe to the Virtual Currency callback
			TapjoyPlugin.tapPointsEarned += HandleTapPointsEarned;
			
			// Subscribe to the General Ad callbacks
			TapjoyPlugin.getFullScreenAdSucceeded += HandleGetFullScreenAdSucceeded;
			TapjoyPlugin.getFullScreenAdFailed += HandleGetFullScreenAdFailed;
			
			TapjoyPlugin.getDisplayAdSucceeded += HandleGetDisplayAdSucceeded;
			TapjoyPlugin.getDisplayAdFailed += HandleGetDisplayAdFailed;
			
			// Subscribe for the Video callbacks
			TapjoyPlugin.videoAdStarted += HandleVideoAdStarted;
			TapjoyPlugin.videoAdFailed += HandleVideoAdFailed;
			TapjoyPlugin.videoAdCompleted += HandleVideoAdCompleted;
			
			// Subscribe for callbacks for when views appear/disappear
			TapjoyPlugin.viewOpened += HandleViewOpened;
			TapjoyPlugin.viewClosed += HandleViewClosed;
			
			// Subscribe for the Timed Offers callbacks
			TapjoyPlugin.showOffersFailed += HandleShowOffersFailed;

		}
    }
	
	
	void OnApplicationPause ( bool pause )
	{
		Debug.Log("TapjoyAdManager::C#: Application Pause: " + pause + " expected transition: " + shouldTransition);
		// While a direct play video is being shown, pause and resume are not forwarded to the
		// plugin; shouldTransition is cleared once the video's view has closed.
		if ( shouldTransition == false )
		{
			if ( pause == true )
			{
				TapjoyPlugin.AppPause();
			}
			else
			{
				TapjoyPlugin.AppResume();
			}
		}
	}
	
	void OnDestroy()
	{
		Debug.Log("TapjoyAdManager::C#: Destroying and removing Tapjoy Events");
		
		// Remove the Tapjoy Connect callbacks
		TapjoyPlugin.connectCallSucceeded -= HandleTapjoyConnectSuccess;
		TapjoyPlugin.connectCallFailed -= HandleTapjoyConnectFailed;
		
		// Remove the Tap Points callbacks
		TapjoyPlugin.getTapPointsSucceeded -= HandleGetTapPointsSucceeded;
		TapjoyPlugin.getTapPointsFailed -= HandleGetTapPointsFailed;
		
		TapjoyPlugin.spendTapPointsSucceeded -= HandleSpendTapPointsSucceeded;
		TapjoyPlugin.spendTapPointsFailed -= HandleSpendTapPointsFailed;
		
		TapjoyPlugin.awardTapPointsSucceeded -= HandleAwardTapPointsSucceeded;
		TapjoyPlugin.awardTapPointsFailed -= HandleAwardTapPointsFailed;

		// Remove the Virtual Currency callback
		TapjoyPlugin.tapPointsEarned -= HandleTapPointsEarned;
		
		// Remove the General Ad callbacks
		TapjoyPlugin.getFullScreenAdSucceeded -= HandleGetFullScreenAdSucceeded;
		TapjoyPlugin.getFullScreenAdFailed -= HandleGetFullScreenAdFailed;
		
		TapjoyPlugin.getDisplayAdSucceeded -= HandleGetDisplayAdSucceeded;
		TapjoyPlugin.getDisplayAdFailed -= HandleGetDisplayAdFailed;
		
		// Remove the Video callbacks
		TapjoyPlugin.videoAdStarted -= HandleVideoAdStarted;
		TapjoyPlugin.videoAdFailed -= HandleVideoAdFailed;
		TapjoyPlugin.videoAdCompleted -= HandleVideoAdCompleted;
		
		// Remove the view open/close callbacks
		TapjoyPlugin.viewOpened -= HandleViewOpened;
		TapjoyPlugin.viewClosed -= HandleViewClosed;
		
		// Remove the Timed Offers callbacks
		TapjoyPlugin.showOffersFailed -= HandleShowOffersFailed;		
	}



	/// <summary>
	/// Preloading is started by the connect success and dismissal handlers, so this method only
	/// logs.
	/// </summary>
	public override void CacheVideo()
    {
        Debug.Log("TapjoyAdManager::CacheVideo");
    }

	/// <summary>
	/// The completion flags are reset before showing, so the result reported on view close belongs
	/// to this play. If no content is ready no view opens and no result is reported.
	/// </summary>
	public override void PlayVideo()
    {
        Debug.Log("TapjoyAdManager::PlayVideo");
		m_hasCompletedVideo		= false;
		m_hasSentCallback		= false;
		
		// directPlayContent is true only after a send or readiness callback for the watchVideo
		// event, so directPlayEvent is not null here.
		if ( directPlayContent == true )
		{
			if ( directPlayEvent.IsContentReady() == true )
			{
				shouldTransition = true;
            	directPlayEvent.Show();
			}
			else
			{
				Debug.Log("TapjoyAdManager::PlayVideo NO directPlayEvent.IsContentReady");
			}
        }
        else
        {
            Debug.Log("TapjoyAdManager::PlayVideo NO directPlayContent");
        }
    }

	/// <summary>
	/// Reports false until the connect succeeds and the first watchVideo event has been created.
	/// </summary>
	public override bool HasCachedVideo()
    {
        bool hasCachedVideo = false;
        if (directPlayEvent != null)
        {
            if (directPlayEvent.IsContentReady())
            {
                hasCachedVideo = true;
            }
        }
        Debug.Log("TapjoyAdManager::HasCachedVideo?" + hasCachedVideo);
        return hasCachedVideo;
    }

	

	// TapJoy Connect callbacks
	public void HandleTapjoyConnectSuccess()
	{
		Debug.Log("TapjoyAdManager::C#: HandleTapjoyConnectSuccess");
		
		// A watchVideo event with preload is sent right after connecting, so HasCachedVideo can
		// turn true without a call to CacheVideo.
		directPlayEvent = new TapjoyEvent("watchVideo", this);
		directPlayEvent.EnablePreload(true);
		directPlayEvent.Send();

	}
	
	public void HandleTapjoyConnectFailed()
	{
		Debug.Log("TapjoyAdManager::C#: HandleTapjoyConnectFailed");
	}
	
	// TapPoint callbacks
	void HandleGetTapPointsSucceeded(int points)
	{
		Debug.Log("TapjoyAdManager::C#: HandleGetTapPointsSucceeded: " + points);
		// The label uses the plugin's stored total, not the points argument.
		tapPointsLabel = "Total TapPoints: " + TapjoyPlugin.QueryTapPoints();
	}

	public void HandleGetTapPointsFailed()
	{
		Debug.Log("TapjoyAdManager::C#: HandleGetTapPointsFailed");
	}

	public void HandleSpendTapPointsSucceeded(int points)
	{
		Debug.Log("TapjoyAdManager::C#: HandleSpendTapPointsSucceeded: " + points);
		tapPointsLabel = "Total TapPoints: " + TapjoyPlugin.QueryTapPoints();
	}

	public void HandleSpendTapPointsFailed()
	{
		Debug.Log("TapjoyAdManager::C#: HandleSpendTapPointsFailed");
	}

	public void HandleAwardTapPointsSucceeded()
	{
		Debug.Log("TapjoyAdManager::C#: HandleAwardTapPointsSucceeded");
		tapPointsLabel = "Total TapPoints: " + TapjoyPlugin.QueryTapPoints();
	}

	public void HandleAwardTapPointsFailed()
	{
		Debug.Log("TapjoyAdManager::C#: HandleAwardTapPointsFailed");
	}

	// Virtual Currency callback
	public void HandleTapPointsEarned(int points)
	{
		Debug.Log("TapjoyAdManager::C#: CurrencyEarned: " + points);
		tapPointsLabel = "Currency Earned: " + points;
		
		// Shows an alert telling the user how much virtual currency was earned.
		TapjoyPlugin.ShowDefaultEarnedCurrencyAlert();

	}


	// General Ad callbacks
	public void HandleGetFullScreenAdSucceeded()
	{
		Debug.Log("TapjoyAdManager::C#: HandleGetFullScreenAdSucceeded");
		TapjoyPlugin.ShowFullScreenAd();
	}
	
	public void HandleGetFullScreenAdFailed()
	{
		Debug.Log("TapjoyAdManager::C#: HandleGetFullScreenAdFailed");
	}
	
	public void HandleGetDisplayAdSucceeded()
	{
		Debug.Log("TapjoyAdManager::C#: HandleGetDisplayAdSucceeded");
		if ( viewIsShowing == false )
		{
			TapjoyPlugin.ShowDisplayAd();	
		}
	}
	
	public void HandleGetDisplayAdFailed()
	{
		Debug.Log("TapjoyAdManager::C#: HandleGetDisplayAdFailed");
	}
	
	// Video callbacks
	public void HandleVideoAdStarted()
	{
		Debug.Log("TapjoyAdManager::C#: HandleVideoAdStarted");
	}
	
	public void HandleVideoAdFailed()
	{
		Debug.Log("TapjoyAdManager::C#: HandleVideoAdFailed");
		// A failed video is marked as completed too, so the player is still reported a finished
		// video when the view closes.
		m_hasCompletedVideo = true;
	}
	
	public void HandleVideoAdCompleted()
	{
		Debug.Log("TapjoyAdManager::C#: HandleVideoAdCompleted");
		m_hasCompletedVideo = true;
	}
	
	// View callbacks
	public void HandleViewOpened(TapjoyViewType viewType)
	{
		Debug.Log("TapjoyAdManager::C#: HandleViewOpened");
		viewIsShowing = true;
	}
	
	public void HandleViewClosed(TapjoyViewType viewType)
	{
		Debug.Log("TapjoyAdManager::C#: HandleViewClosed");
		viewIsShowing = false;
		shouldTransition = false;
		
		// Only the first close after PlayVideo reports a result, and the flag stays set until the
		// next PlayVideo.
		if ( m_hasSentCallback == true )
		{
			// Since this can get called more than one time, ignore multiple calls
			return;
		}
		
		// Reports through the AdItem base whether the video finished before the view was closed.
		HasCompletedVideo(m_hasCompletedVideo);
		m_hasSentCallback = true;
	}

	// Offers Error callback
	public void HandleShowOffersFailed()
	{
		Debug.Log("TapjoyAdManager::C#: HandleShowOffersFailed");
	}

    // ----- ITapjoyEvent Calls -----
    
    // Called when content is returned from the Tapjoy server indicating if it is
    // available to view.
    // tapjoyEvent is the TapjoyEvent that requested content.
    // TRUE if there is content available to view.
    public void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable)
    {
		Debug.Log("TapjoyAdManager::C#: SendEventSucceeded, contentIsAvailable: " + contentIsAvailable + " for event: " + tapjoyEvent.GetName() + " / compare to directPlayEvent:" + directPlayEvent.GetName());
		
		// Events are matched by name, and every event here is named watchVideo, so a stale
		// watchVideo event also updates directPlayContent.
		if ( tapjoyEvent.GetName() == directPlayEvent.GetName() )
		{
			Debug.Log("TapjoyAdManager::C#: SendEventSucceeded directPlayContent = contentIsAvailable" );
			directPlayContent = contentIsAvailable;
		}
    }

    // Called if there has been an error on the Tapjoy servers.
    public void SendEventFailed(TapjoyEvent tapjoyEvent, string error)
    {
        Debug.Log("TapjoyAdManager::C#: SendEventFailed for event: " + tapjoyEvent.GetName() + " with error: " + error);
    }

    // Called whent the content is ready to be shown or it has become unavailable
    // to show for what ever reason.
    // status is 1 if content is avaiable and 0 if content is not available
    public void ContentIsReady(TapjoyEvent tapjoyEvent, int status)
    {
		Debug.Log("TapjoyAdManager::C#: ContentIsReady for event: " + tapjoyEvent.GetName() + " with status: " + status + " / compare to directPlayEvent:" + directPlayEvent.GetName());
		
		if ( tapjoyEvent.GetName() == directPlayEvent.GetName() )
		{
			Debug.Log("TapjoyAdManager::C#: ContentIsReady directPlayContent = contentIsAvailable" );
			// Status 1 means the content can be shown. Any other value clears directPlayContent.
			directPlayContent = (status == 1);
		}
    }

    // Called when a content view is displayed.
    // tapjoyEvent is the TapjoyEvent that requested content.
    public void ContentDidAppear(TapjoyEvent tapjoyEvent)
    {
		Debug.Log("TapjoyAdManager::C#: ContentDidAppear for event: " + tapjoyEvent.GetName());
    }

    // Called when a content view is dismissed.
    // tapjoyEvent is the TapjoyEvent that requested content.
    public void ContentDidDisappear(TapjoyEvent tapjoyEvent)
    {
        Debug.Log("TapjoyAdManager::C#: ContentDidDisappear for event: " + tapjoyEvent.GetName());
		
		// A watchVideo event is used up once it is dismissed, so a new one is preloaded for the
		// next PlayVideo.
		if ( tapjoyEvent.GetName() == directPlayEvent.GetName() )
		{
			// The direct play event is used up once dismissed, so load a new one.
			directPlayEvent = new TapjoyEvent("watchVideo", this);
			directPlayEvent.EnablePreload(true);
			directPlayEvent.Send();
			tapPointsLabel = "Loading next direct play event.";
		}
    }

    // Called when there is a requested action that needs to be handled.
    public void DidRequestAction(TapjoyEvent tapjoyEvent, TapjoyEventRequest request)
    {
        Debug.Log("TapjoyAdManager::C#: DidRequestAction type:" + request.type
        	+ ", identifier:" + request.identifier + ", quantity:" + request.quantity);
        
        // Notify Tapjoy that we have processed the request
        request.EventRequestCompleted();
        
    }
}
