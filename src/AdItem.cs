using UnityEngine;

/// <summary>
/// One ad network under the AdManager. Each network overrides what it offers (interstitials, rewarded
/// videos); the others do nothing and report nothing cached. The result of a video started through
/// PlayVideo(onDone) reaches onDone once, when the network reports it through HasCompletedVideo.
/// </summary>
public class AdItem : ManagedItem
{
	protected bool m_hasCachedInterstitial = false;
	protected bool m_hasCachedVideo = false;
	
	System.Action<bool> m_videoCallback;
	
	public virtual void CacheInterstitial() {}
	
	public virtual bool HasCachedInterstitial()
	{
		return m_hasCachedInterstitial;
	}
	
	public virtual void ShowInterstitial() {}
	
	public virtual void CacheVideo() {}
	
	public virtual bool HasCachedVideo()
	{
		return m_hasCachedVideo;
	}
	
	public virtual void PlayVideo() {}
	
	public void PlayVideo(System.Action<bool> onDone)
	{
		m_videoCallback = onDone;
		PlayVideo();
	}
	
	/// <summary>
	/// Called by the network when a video it played ends, completed or not; a result nobody waits
	/// for (a video played straight on the network) is only logged.
	/// </summary>
	protected void HasCompletedVideo(bool completed)
	{
		Debug.Log(GetType() + "::HasCompletedVideo " + completed);
		System.Action<bool> callback = m_videoCallback;
		m_videoCallback = null;
		if (callback != null)
		{
			callback(completed);
		}
	}
}
