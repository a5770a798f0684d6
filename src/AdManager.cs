using UnityEngine;

/// <summary>
/// The ad networks under one manager (its AdItem children, in order): the game asks it, through
/// GameManager, whether ads are ready, and the first network holding an ad shows it. When it starts
/// (and again after each scene load) it has every network cache an interstitial and a video.
/// </summary>
public class AdManager : Manager<AdItem>
{
	public static AdManager Instance {
		get {
			return instance as AdManager;
		}
	}
	
	public override void Init()
	{
		base.Init();
		
		foreach (AdItem item in m_items)
		{
			item.CacheInterstitial();
			item.CacheVideo();
		}
	}
	
	/// <summary>Connected once it holds networks and every one of them has started.</summary>
	public bool IsConnected()
	{
		return m_items.Count > 0 && IsInit();
	}
	
	public bool IsInterstitialAvailable()
	{
		return FindInterstitial() != null;
	}
	
	public bool IsVideoAvailable()
	{
		return FindVideo() != null;
	}
	
	/// <summary>Shows the first cached interstitial; with none cached nothing is shown.</summary>
	public void ShowInterstitial()
	{
		AdItem item = FindInterstitial();
		if (item == null)
		{
			Log("ShowInterstitial: no interstitial cached");
			return;
		}
		item.ShowInterstitial();
	}
	
	/// <summary>Plays the first cached video; with none cached onDone hears false at once.</summary>
	public void PlayVideo(System.Action<bool> onDone)
	{
		AdItem item = FindVideo();
		if (item == null)
		{
			Log("PlayVideo: no video cached");
			if (onDone != null)
			{
				onDone(false);
			}
			return;
		}
		item.PlayVideo(onDone);
	}
	
	AdItem FindInterstitial()
	{
		foreach (AdItem item in m_items)
		{
			if (item.HasCachedInterstitial()) return item;
		}
		return null;
	}
	
	AdItem FindVideo()
	{
		foreach (AdItem item in m_items)
		{
			if (item.HasCachedVideo()) return item;
		}
		return null;
	}
}
