// Stand-in for the AdColony ad SDK's Unity plugin (the static AdColony class). Configure loads a
// video-for-virtual-currency ad for each zone; it is available a moment later. ShowV4VC plays it:
// OnVideoFinished and OnV4VCResult report the end, successful unless a test's own call
// (TestCloseNextVideoEarly) has the viewer close it first. OfferV4VC first asks the player in a native
// alert; a post popup tells the player the reward in another.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdColony
{
	public delegate void VideoFinishedDelegate(bool adWasShown);
	public delegate void V4VCResultDelegate(bool success, string name, int amount);

	const float LoadTime = 1f, VideoTime = 3f, EarlyClose = 1f;
	/// <summary>The reward a zone gives, as set on the SDK's dashboard.</summary>
	const string RewardName = "Credits";
	const int RewardAmount = 1;

	public static VideoFinishedDelegate OnVideoFinished;
	public static V4VCResultDelegate OnV4VCResult;

	static readonly HashSet<string> zones = new HashSet<string>(), ready = new HashSet<string>();
	static bool closeNextVideoEarly;

	static AdColony() { Host.Resetting += Reset; }

	static void Reset()
	{
		OnVideoFinished = null;
		OnV4VCResult = null;
		zones.Clear();
		ready.Clear();
		closeNextVideoEarly = false;
	}

	/// <summary>Test only: the viewer closes the next video before its end.</summary>
	public static void TestCloseNextVideoEarly() { closeNextVideoEarly = true; }

	public static void Configure(string version, string appId, string[] zoneIds)
	{
		foreach (string zone in zoneIds)
		{
			zones.Add(zone);
			Load(zone);
		}
	}

	static void Load(string zone) { Host.Later(LoadTime, () => ready.Add(zone)); }

	public static bool IsV4VCAvailable(string zoneId) { return ready.Contains(zoneId); }

	public static void OfferV4VC(bool postPopup, string zoneId)
	{
		if (!ready.Contains(zoneId)) return;
		Host.ShowAlert(new Host.Alert("", "Watch a video to earn " + RewardAmount + " " + RewardName + "?", new[] { "No, thanks", "Yes" },
			i => { if (i == 1) ShowV4VC(postPopup, zoneId); }));
	}

	public static void ShowV4VC(bool postPopup, string zoneId)
	{
		if (!ready.Remove(zoneId)) return;
		bool early = closeNextVideoEarly;
		closeNextVideoEarly = false;
		Host.Later(early ? EarlyClose : VideoTime, () =>
		{
			if (OnVideoFinished != null) OnVideoFinished(true);
			if (OnV4VCResult != null) OnV4VCResult(!early, RewardName, early ? 0 : RewardAmount);
			if (!early && postPopup) Host.ShowAlert(new Host.Alert("", "You earned " + RewardAmount + " " + RewardName + ".", new[] { "OK" }, i => { }));
			if (zones.Contains(zoneId)) Load(zoneId);
		});
	}
}
