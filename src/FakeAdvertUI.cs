/*
 * Debug menu that draws a column of full-width buttons every frame in OnGUI to query and drive the
 * ad managers: availability checks through AdManager, caching on the Chartboost and Tapjoy
 * managers, showing through GameManager, and forced Chartboost init and per-network plays. Query
 * results go to the log.
 */
using UnityEngine;

public class FakeAdvertUI : MonoBehaviour 
{
	public GUIStyle m_guiSkin;
	
	// Config values
	public float m_lineHeight = 50;
	public float m_margin = 5;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	void OnGUI()
	{
		// Each button spans the screen width minus a margin on each side, and each row moves down
		// by line height plus margin; with 50 and 5, rows start at y 5, 60, 115 and so on.
		Rect buttonRect = new Rect(m_margin,m_margin,Screen.width - 2*m_margin, m_lineHeight);
		
		if(GUI.Button(buttonRect,"Is Connected?"))
		{
			Debug.Log ("Is Connected?" + AdManager.Instance.IsConnected());
		}
		buttonRect.y += m_lineHeight+m_margin;
		
		if(GUI.Button(buttonRect,"Has Cached Interstitial?"))
		{
			Debug.Log ("Has Cached Interstitial?" + AdManager.Instance.IsInterstitialAvailable());
		}
		buttonRect.y += m_lineHeight+m_margin;
		
		if(GUI.Button(buttonRect,"Cache Interstitial"))
		{
			// Requires ChartboostAdManager.Instance, which is set only once that manager's
			// OnEnable has run.
			ChartboostAdManager.Instance.CacheInterstitial();
		}
		buttonRect.y += m_lineHeight+m_margin;
		
		if(GUI.Button(buttonRect,"Show Interstitial"))
		{
			GameManager.Instance.ShowInterstitial();		
		}	
		buttonRect.y += m_lineHeight+m_margin;
		
		if(GUI.Button(buttonRect,"Has Cached Video?"))
		{
			Debug.Log ("Has Cached Video?" + AdManager.Instance.IsVideoAvailable());
		}
		buttonRect.y += m_lineHeight+m_margin;
		
		if(GUI.Button(buttonRect,"Cache Videos"))
		{
			ChartboostAdManager.Instance.CacheVideo();
			TapJoyAdManager.Instance.CacheVideo();		
		}
		buttonRect.y += m_lineHeight+m_margin;
		
		if(GUI.Button(buttonRect,"Play Video"))
		{
			// Decoupled from the cache status
			GameManager.Instance.PlayVideo(null);
		}
		buttonRect.y += m_lineHeight+m_margin;
		
		// Force the app ids
		if(GUI.Button(buttonRect,"Force CB Init?"))
		{
			Debug.Log ("Force CB Init appId:" + ChartboostAdManager.Instance.m_appId);
			// Re-runs SDK init with whatever IDs the manager holds, which are its inspector values
			// when no store matched.
			Chartboost.CBBinding.init (ChartboostAdManager.Instance.m_appId, ChartboostAdManager.Instance.m_appSignature);
		}
		buttonRect.y += m_lineHeight+m_margin;
		
		if(GUI.Button(buttonRect,"Force CB Play Video"))
		{
			ChartboostAdManager.Instance.PlayVideo();
		}
		buttonRect.y += m_lineHeight+m_margin;
		
		if(GUI.Button(buttonRect,"Force Tapjoy Play Video"))
		{
			TapJoyAdManager.Instance.PlayVideo();
		}
	}
	
	// Callback functions
	public void ShowInterstitialCB()
	{
		// Only logs; nothing in this class calls it.
		Debug.Log ("FakeUI::ShowInterstitialCB");
	}
	
	public void PlayVideoCB()
	{
		Debug.Log ("FakeUI::PlayVideoCB");
	}
}
