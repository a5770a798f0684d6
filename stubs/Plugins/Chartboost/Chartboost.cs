// Stand-in for the Chartboost ad SDK: the ChartboostSDK.Chartboost static API with its events, and the
// older Chartboost.CBBinding.init the game also calls. After init, a cache request loads an ad on a
// later frame (didCache...); a show displays it (loading it first if it is not cached) and closes it
// on its own a little later (didDismiss... then didClose...), caching the next one as the SDK's
// auto-cache does. A rewarded video plays to the end (didCompleteRewardedVideo) unless a test's own
// call (TestCloseNextVideoEarly) has the viewer close it first. Requests before init fail to load.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Chartboost
{
	public static class CBBinding
	{
		public static void init(string appId, string appSignature) { ChartboostSDK.Chartboost.Start(appId, appSignature); }
	}
}

namespace ChartboostSDK
{
	public enum CBImpressionError { Internal, InternetUnavailable, TooManyConnections, WrongOrientation, FirstSessionInterstitialsDisabled, NetworkFailure, NoAdFound, SessionNotStarted, ImpressionAlreadyVisible }

	public sealed class CBLocation
	{
		static readonly Dictionary<string, CBLocation> locations = new Dictionary<string, CBLocation>();
		readonly string name;
		CBLocation(string name) { this.name = name; }

		public static readonly CBLocation Default = locationFromName("Default");

		public static CBLocation locationFromName(string name)
		{
			CBLocation l;
			if (!locations.TryGetValue(name, out l)) locations[name] = l = new CBLocation(name);
			return l;
		}

		public override string ToString() { return name; }
	}

	/// <summary>An in-play ad; the game keeps one in a field and never asks for it.</summary>
	public class CBInPlay { }

	public static class Chartboost
	{
		const float LoadTime = 0.5f, InterstitialTime = 2f, VideoTime = 3f, EarlyClose = 1f;
		/// <summary>The reward a completed rewarded video reports, as set on the SDK's dashboard.</summary>
		const int Reward = 1;

		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial, didFailToLoadMoreApps, didFailToLoadRewardedVideo;
		public static event Action<CBLocation> didDismissInterstitial, didCloseInterstitial, didClickInterstitial, didCacheInterstitial, didDisplayInterstitial;
		public static event Action<CBLocation> didDismissMoreApps, didCloseMoreApps, didClickMoreApps, didCacheMoreApps, didDisplayMoreApps;
		public static event Action<CBLocation> didDismissRewardedVideo, didCloseRewardedVideo, didClickRewardedVideo, didCacheRewardedVideo, didDisplayRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		enum Kind { Interstitial, MoreApps, RewardedVideo }

		static string appId;
		static readonly HashSet<string> cached = new HashSet<string>();
		static bool visible, closeNextVideoEarly;

		static Chartboost() { Host.Resetting += Reset; }

		static void Reset()
		{
			didFailToLoadInterstitial = didFailToLoadMoreApps = didFailToLoadRewardedVideo = null;
			didDismissInterstitial = didCloseInterstitial = didClickInterstitial = didCacheInterstitial = didDisplayInterstitial = null;
			didDismissMoreApps = didCloseMoreApps = didClickMoreApps = didCacheMoreApps = didDisplayMoreApps = null;
			didDismissRewardedVideo = didCloseRewardedVideo = didClickRewardedVideo = didCacheRewardedVideo = didDisplayRewardedVideo = null;
			didCompleteRewardedVideo = null;
			appId = null;
			cached.Clear();
			visible = closeNextVideoEarly = false;
		}

		internal static void Start(string id, string signature) { appId = id; }

		/// <summary>Test only: the viewer closes the next rewarded video before its end.</summary>
		public static void TestCloseNextVideoEarly() { closeNextVideoEarly = true; }

		public static bool isImpressionVisible() { return visible; }

		public static void cacheInterstitial(CBLocation location) { Cache(Kind.Interstitial, location, null); }
		public static bool hasInterstitial(CBLocation location) { return cached.Contains(Key(Kind.Interstitial, location)); }
		public static void showInterstitial(CBLocation location) { Show(Kind.Interstitial, location); }
		public static void cacheMoreApps(CBLocation location) { Cache(Kind.MoreApps, location, null); }
		public static bool hasMoreApps(CBLocation location) { return cached.Contains(Key(Kind.MoreApps, location)); }
		public static void showMoreApps(CBLocation location) { Show(Kind.MoreApps, location); }
		public static void cacheRewardedVideo(CBLocation location) { Cache(Kind.RewardedVideo, location, null); }
		public static bool hasRewardedVideo(CBLocation location) { return cached.Contains(Key(Kind.RewardedVideo, location)); }
		public static void showRewardedVideo(CBLocation location) { Show(Kind.RewardedVideo, location); }

		static string Key(Kind kind, CBLocation location) { return kind + "/" + location; }

		/// <summary>Loads an ad, then tells the game it is cached (or that it failed) and runs next.</summary>
		static void Cache(Kind kind, CBLocation location, Action next)
		{
			string key = Key(kind, location);
			if (cached.Contains(key) && next == null) { Host.Later(0, () => Raise(kind, "cache", location)); return; }
			Host.Later(LoadTime, () =>
			{
				if (appId == null) { RaiseFail(kind, location, CBImpressionError.SessionNotStarted); return; }
				cached.Add(key);
				Raise(kind, "cache", location);
				if (next != null) next();
			});
		}

		static void Show(Kind kind, CBLocation location)
		{
			if (visible) { Host.Later(0, () => RaiseFail(kind, location, CBImpressionError.ImpressionAlreadyVisible)); return; }
			string key = Key(kind, location);
			if (!cached.Contains(key)) { Cache(kind, location, () => Show(kind, location)); return; }
			cached.Remove(key);
			visible = true;
			bool early = kind == Kind.RewardedVideo && closeNextVideoEarly;
			if (kind == Kind.RewardedVideo) closeNextVideoEarly = false;
			Host.Later(0, () => { Debug.Log("Chartboost: " + kind + " on screen at " + location); Raise(kind, "display", location); });
			Host.Later(kind == Kind.Interstitial || kind == Kind.MoreApps ? InterstitialTime : early ? EarlyClose : VideoTime, () =>
			{
				if (kind == Kind.RewardedVideo && !early && didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, Reward);
				visible = false;
				Debug.Log("Chartboost: " + kind + " closed" + (early ? " before its end" : ""));
				Raise(kind, "dismiss", location);
				Raise(kind, "close", location);
				Cache(kind, location, null);
			});
		}

		static void Raise(Kind kind, string what, CBLocation location)
		{
			Action<CBLocation> e = null;
			switch (kind + "/" + what)
			{
			case "Interstitial/cache": e = didCacheInterstitial; break;
			case "Interstitial/display": e = didDisplayInterstitial; break;
			case "Interstitial/dismiss": e = didDismissInterstitial; break;
			case "Interstitial/close": e = didCloseInterstitial; break;
			case "MoreApps/cache": e = didCacheMoreApps; break;
			case "MoreApps/display": e = didDisplayMoreApps; break;
			case "MoreApps/dismiss": e = didDismissMoreApps; break;
			case "MoreApps/close": e = didCloseMoreApps; break;
			case "RewardedVideo/cache": e = didCacheRewardedVideo; break;
			case "RewardedVideo/display": e = didDisplayRewardedVideo; break;
			case "RewardedVideo/dismiss": e = didDismissRewardedVideo; break;
			case "RewardedVideo/close": e = didCloseRewardedVideo; break;
			}
			if (e != null) e(location);
		}

		static void RaiseFail(Kind kind, CBLocation location, CBImpressionError error)
		{
			Action<CBLocation, CBImpressionError> e = kind == Kind.Interstitial ? didFailToLoadInterstitial : kind == Kind.MoreApps ? didFailToLoadMoreApps : didFailToLoadRewardedVideo;
			if (e != null) e(location, error);
		}
	}
}
