// Stand-in for the Tapjoy ad SDK's Unity plugin (TapjoyPlugin, TapjoyEvent and the ITapjoyEvent
// callbacks). A connect request succeeds on a later frame. A sent event asks for content, which is
// available; with preload on it is then ready to show. Showing it opens the video view, plays the
// video to the end (videoAdCompleted) unless a test's own call (TestCloseNextVideoEarly) has the
// viewer close it first, and closes the view (viewClosed, then ContentDidDisappear). No tap points are
// ever earned, and no full-screen or display ad is ever offered.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum TapjoyViewType { OFFERWALL, FULLSCREEN, DAILY_REWARD, VIDEO }

public interface ITapjoyEvent
{
	void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable);
	void SendEventFailed(TapjoyEvent tapjoyEvent, string error);
	void ContentIsReady(TapjoyEvent tapjoyEvent, int status);
	void ContentDidAppear(TapjoyEvent tapjoyEvent);
	void ContentDidDisappear(TapjoyEvent tapjoyEvent);
	void DidRequestAction(TapjoyEvent tapjoyEvent, TapjoyEventRequest request);
}

/// <summary>An action the content asks the game for; the stand-in's content never asks.</summary>
public class TapjoyEventRequest
{
	public int type;
	public string identifier = "";
	public int quantity;
	public void EventRequestCompleted() { }
}

public class TapjoyEvent
{
	const float ContentTime = 0.5f;

	readonly string name;
	readonly ITapjoyEvent callback;
	bool preload, ready;

	public TapjoyEvent(string eventName, ITapjoyEvent callback)
	{
		name = eventName;
		this.callback = callback;
	}

	public string GetName() { return name; }
	public void EnablePreload(bool enable) { preload = enable; }
	public bool IsContentReady() { return ready; }

	public void Send()
	{
		Host.Later(ContentTime, () =>
		{
			if (!TapjoyPlugin.connected) { callback.SendEventFailed(this, "Tapjoy is not connected"); return; }
			callback.SendEventSucceeded(this, true);
			if (!preload) return;
			ready = true;
			callback.ContentIsReady(this, 1);
		});
	}

	/// <summary>Shows the content once; an event whose content is not ready shows nothing.</summary>
	public void Show()
	{
		if (!ready) return;
		ready = false;
		TapjoyPlugin.PlayVideo(() => callback.ContentDidAppear(this), () => callback.ContentDidDisappear(this));
	}
}

public static class TapjoyPlugin
{
	const float ConnectTime = 0.5f, VideoTime = 3f, EarlyClose = 1f;

	public static event Action connectCallSucceeded, connectCallFailed, getTapPointsFailed, spendTapPointsFailed;
	public static event Action awardTapPointsSucceeded, awardTapPointsFailed, getFullScreenAdSucceeded, getFullScreenAdFailed;
	public static event Action getDisplayAdSucceeded, getDisplayAdFailed, videoAdStarted, videoAdFailed, videoAdCompleted, showOffersFailed;
	public static event Action<int> getTapPointsSucceeded, spendTapPointsSucceeded, tapPointsEarned;
	public static event Action<TapjoyViewType> viewOpened, viewClosed;

	internal static bool connected;
	static bool closeNextVideoEarly;
	static int points;

	static TapjoyPlugin() { Host.Resetting += Reset; }

	static void Reset()
	{
		connectCallSucceeded = connectCallFailed = getTapPointsFailed = spendTapPointsFailed = null;
		awardTapPointsSucceeded = awardTapPointsFailed = getFullScreenAdSucceeded = getFullScreenAdFailed = null;
		getDisplayAdSucceeded = getDisplayAdFailed = videoAdStarted = videoAdFailed = videoAdCompleted = showOffersFailed = null;
		getTapPointsSucceeded = spendTapPointsSucceeded = tapPointsEarned = null;
		viewOpened = viewClosed = null;
		connected = closeNextVideoEarly = false;
		points = 0;
	}

	/// <summary>Test only: the viewer closes the next video before its end.</summary>
	public static void TestCloseNextVideoEarly() { closeNextVideoEarly = true; }

	/// <summary>Connects on a later frame; the app id asked for is logged.</summary>
	public static void RequestTapjoyConnect(string appId, string secretKey, Dictionary<string, object> flags)
	{
		Debug.Log("Tapjoy: connecting app " + appId);
		Host.Later(ConnectTime, () =>
		{
			connected = true;
			if (connectCallSucceeded != null) connectCallSucceeded();
		});
	}

	/// <summary>The app's pause and resume, logged; the stand-in keeps no session time.</summary>
	public static void AppPause() { Debug.Log("Tapjoy: app paused"); }
	public static void AppResume() { Debug.Log("Tapjoy: app resumed"); }
	public static int QueryTapPoints() { return points; }

	/// <summary>The SDK's own alert telling the player how many points were earned.</summary>
	public static void ShowDefaultEarnedCurrencyAlert()
	{
		Host.ShowAlert(new Host.Alert("", "You've just earned " + points + " points!", new[] { "OK" }, i => { }));
	}

	/// <summary>The plugin offers no full-screen or display ad, so there is none to show.</summary>
	public static void ShowFullScreenAd() { }
	public static void ShowDisplayAd() { }

	internal static void PlayVideo(Action appeared, Action disappeared)
	{
		bool early = closeNextVideoEarly;
		closeNextVideoEarly = false;
		Host.Later(0, () =>
		{
			Debug.Log("Tapjoy: video on screen");
			if (viewOpened != null) viewOpened(TapjoyViewType.VIDEO);
			appeared();
			if (videoAdStarted != null) videoAdStarted();
		});
		Host.Later(early ? EarlyClose : VideoTime, () =>
		{
			Debug.Log("Tapjoy: video closed" + (early ? " before its end" : ""));
			if (!early && videoAdCompleted != null) videoAdCompleted();
			if (viewClosed != null) viewClosed(TapjoyViewType.VIDEO);
			disappeared();
		});
	}
}
