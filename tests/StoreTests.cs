using System;
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using U3DXT.iOS.Native.UIKit;
using Xunit;

/// <summary>The store, the ad networks and the native alerts, through GameManager and the ad test screen.</summary>
public class StoreTests : GameTest
{
	/// <summary>Answers the alerts GameManager opens; on Android the answer comes back by this object's name.</summary>
	public class AlertListener : MonoBehaviour
	{
		public readonly List<string> heard = new List<string>();
		public void Yes() { heard.Add("yes"); }
		public void No() { heard.Add("no"); }
		public void Closed() { heard.Add("closed"); }
	}


	List<int> Buy(string bundle)
	{
		List<int> results = new List<int>();
		GameManager.Instance.PurchaseBundle(bundle, results.Add);
		Assert.True(GameManager.Instance.isPerformingPurchase);
		Run("wait 0.5");
		Assert.False(GameManager.Instance.isPerformingPurchase);
		return results;
	}

	bool Logged(string line) { return Host.Log.Contains("log: " + line); }

	[Fact]
	public void FakeAdvertUIShowsAnInterstitialAndPlaysVideosThroughTheSDKEvents()
	{
		StartScene("FakeAdvertUI");
		Run("wait 1");
		// Tapjoy connects with the app id chosen for the build's store.
		Assert.True(Logged("Tapjoy: connecting app TAPJOY_" + GameManager.Instance.GetAppStore() + "_APP_ID"));
		Run("gui Is Connected?");
		Run("gui Has Cached Interstitial?");
		Assert.True(Logged("Is Connected?True") && Logged("Has Cached Interstitial?True"));

		Run("gui Show Interstitial");
		Run("wait 0.1");
		Assert.True(ChartboostSDK.Chartboost.isImpressionVisible());
		Run("wait 2.5");
		Assert.False(ChartboostSDK.Chartboost.isImpressionVisible());
		Assert.True(AdManager.Instance.IsInterstitialAvailable());

		Run("gui Play Video");
		Run("wait 3.5");
		Assert.True(Logged("ChartboostAdManager::HasCompletedVideo True"));
		Run("gui Force Tapjoy Play Video");
		Run("wait 3.5");
		Assert.True(Logged("TapJoyAdManager::HasCompletedVideo True"));
		Assert.True(AdManager.Instance.IsVideoAvailable());
		// Once the video is over, Tapjoy hears the app's pause again.
		Run("pause");
		Assert.True(Logged("Tapjoy: app paused"));
	}

	[Fact]
	public void APurchaseFailsUnpaidAndCreditsNothing()
	{
		StartScene("FakeAdvertUI");
		Run("wait 1");
		Assert.Equal(new[] { -1 }, Buy("Bowl"));
		Assert.Equal(0, PlayerProfile.premiumCurrency);
		Assert.False(GameManager.Instance.HasPurchasedItem("Bowl"));
	}

	[Fact]
	public void ARestoreFindsNothing()
	{
		StartScene("FakeAdvertUI");
		Run("wait 1");
		List<string> heard = new List<string>();
		GameManager.Instance.RestorePurchases(() => heard.Add("restored"), e => heard.Add("failed: " + e));
		Run("wait 0.5");
		Assert.Equal(new[] { "restored" }, heard);
		Assert.False(GameManager.Instance.HasPurchasedItem("Sidekick Spike") || GameManager.Instance.HasPurchasedItem("Dr. Woodstock"));
	}

	[Fact]
	public void AnAlertsButtonsReachTheirCallbacks()
	{
		AlertListener listener = null;
		StartScene(() =>
		{
			Scenes.Managers();
			listener = new GameObject("AlertListener").AddComponent<AlertListener>();
		});
		GameManager.Instance.ShowYesNoPopup("Log out", "Sure?", listener.Yes, listener.No);
		Host.Alert alert = Host.Alerts.Single();
		Assert.Equal(new[] { "No", "Yes" }, alert.buttons.OrderBy(b => b));
		Run("answer " + Array.IndexOf(alert.buttons, "Yes"));
		GameManager.Instance.ShowYesNoPopup("", "Rate?", "Rate now", "Later", listener.Yes);
		Run("answer " + Array.IndexOf(Host.Alerts.Single().buttons, "Later"));
		GameManager.Instance.ShowAlertView("Purchase failed", "Unable to connect to the store.", listener.Closed);
		Assert.Equal(new[] { "OK" }, Host.Alerts.Single().buttons);
		Run("answer 0");
		Assert.Empty(Host.Alerts);
		Assert.Equal(new[] { "yes", "closed" }, listener.heard);
	}

#if UNITY_ANDROID
	[Fact]
	public void AnAlertWhoseCallbackIsALambdaStillOpens()
	{
		StartScene(() => Scenes.Managers());
		GameManager.Instance.ShowAlertView("Saved", "Done.", () => Debug.Log("closed"));
		Run("answer 0");
		GameManager.Instance.ShowYesNoPopup("Log out", "Sure?", () => Debug.Log("yes"), null);
		Assert.Equal(2, Host.Alerts.Single().buttons.Length);
		Run("answer 0");
		Assert.Empty(Host.Alerts);
	}
#endif

	[Fact]
	public void RatingsAlertYesOpensTheReviewPageAndLaterMovesTheNextPrompt()
	{
		StartScene(() => Scenes.Managers());
		new UIAlertView("Rate us", "Enjoying the game?", new RatingsPopupDelegate(), "No thanks", "Yes").Show();
		Run("answer 1");
		Assert.StartsWith("itms-apps://itunes.apple.com/", Host.Urls.Single());
		Assert.Equal(32, PlayerProfile.ratingsNextLevel);
		Assert.Equal(1, PlayerPrefs.GetInt("ratingsHasRated"));

		new UIAlertView("Rate us", "Enjoying the game?", new RatingsPopupDelegate(), "No thanks", "Yes").Show();
		Run("answer 0");
		Assert.Equal(57, PlayerPrefs.GetInt("ratingsNextLevel"));
		Assert.Single(Host.Urls);
	}

	[Fact]
	public void PurchaseBundleAnswersCancelledCurrencyOrItemAndCreditsWhatWasPaid()
	{
		StartScene("FakeAdvertUI");
		Run("wait 1");
		TestData.CancelNext();
		Assert.Equal(new[] { 0 }, Buy("Basket"));

		TestData.Pay("Basket", "$4.99");
		Assert.Equal(new[] { 350 }, Buy("Basket"));
		Assert.Equal(350, PlayerPrefs.GetInt("premiumCurrency"));
		Assert.Equal(new[] { -1 }, Buy("Basket"));

		TestData.Pay("Sidekick Spike", "$1.99");
		Assert.Equal(new[] { -10 }, Buy("Sidekick Spike"));
		Assert.Equal(1, PlayerPrefs.GetInt("itemSpike"));
		Assert.Equal(8, PlayerProfile.MAX_LIVES);
		Assert.Equal(350, PlayerProfile.premiumCurrency);
	}

	[Fact]
	public void APurchaseRecordsTheMillisecondsItTook()
	{
		StartScene("FakeAdvertUI");
		Run("wait 1");
		TestData.Pay("Basket", "$4.99");
		PurchaseEvent paid = null;
		DateTime start = DateTime.Now;
		IAPManager.Instance.PurchaseItem("Basket", (name, e) => paid = e);
		System.Threading.Thread.Sleep(50);
		Run("wait 0.5");
		Assert.InRange(paid.transactionTime, 50, (int)(DateTime.Now - start).TotalMilliseconds);
	}

#if !UNITY_ANDROID
	[Fact]
	public void TheIOSStoreCreditsAPurchaseThatCameBeforeItWasReadyAndReportsAFailedRestoreOnce()
	{
		// The store delivers a paid purchase before the game's store has finished starting.
		string id = Scenes.BundleID("Basket");
		TestData.Pay("Basket", "$4.99");
		U3DXT.iOS.IAP.IAPXT.Init(new[] { id });
		Run("wait 0.3");
		U3DXT.iOS.IAP.IAPXT.Buy(id);
		StartScene("FakeAdvertUI");
		Run("wait 0.5");
		Assert.Equal(350, PlayerPrefs.GetInt("premiumCurrency"));

		List<string> heard = new List<string>();
		TestData.CancelNext();
		GameManager.Instance.RestorePurchases(() => heard.Add("restored"), e => heard.Add("failed: " + e));
		Run("wait 0.5");
		Assert.Equal(new[] { "failed: Cannot connect to iTunes Store" }, heard);
	}
#endif

#if UNITY_ANDROID
	[Fact]
	public void ABasketStillOwnedIsConsumedBeforeItIsBoughtAgain()
	{
		// A paid Basket whose consume never came is still owned when the game's store starts.
		TestData.Pay("Basket", "$4.99");
		OnePF.OpenIAB.purchaseProduct(Scenes.BundleID("Basket"), string.Empty);
		Run("wait 0.3");
		StartScene("FakeAdvertUI");
		Run("wait 1");
		TestData.Pay("Basket", "$4.99");
		Assert.Equal(new[] { 350 }, Buy("Basket"));
		// The inventory still lists the consumed one: its consume fails and the purchase goes on.
		TestData.Pay("Basket", "$4.99");
		Assert.Equal(new[] { 350 }, Buy("Basket"));
	}
#endif

	[Fact]
	public void ABundlePriceComesFromTheStoreAndAnUnknownBundleHasNone()
	{
		TestData.Pay("Bowl", "$1.99");
		StartScene("FakeAdvertUI");
		Run("wait 1");
		Assert.Equal("$1.99", GameManager.Instance.GetBundlePrice("Bowl"));
		Assert.Equal("...", GameManager.Instance.GetBundlePrice("Bag"));
		Assert.Equal("Bundle/Store not found", GameManager.Instance.GetBundlePrice("Crate"));
	}

	[Fact]
	public void TheAdNetworksDisabledAndEnabledAgainStayAndReportTheirVideosAndRewards()
	{
		StartScene("FakeAdvertUI");
		Run("wait 1");
		ChartboostAdManager chartboost = ChartboostAdManager.Instance;
		AdManager.Instance.gameObject.SetActive(false);
		AdManager.Instance.gameObject.SetActive(true);
		List<bool> videos = new List<bool>();
		GameManager.Instance.PlayVideo(videos.Add);
		Run("wait 3.5");
		TapJoyAdManager.Instance.PlayVideo(videos.Add);
		Run("wait 3.5");
		Assert.True(chartboost != null);
		Assert.Equal(new[] { true, true }, videos);

		// A rewarded video shown with a callback calls it when watched to the end, not when closed early.
		int rewards = 0;
		chartboost.ShowRewardedVideo(() => rewards++);
		Run("wait 4");
		ChartboostSDK.Chartboost.TestCloseNextVideoEarly();
		chartboost.ShowRewardedVideo(() => rewards++);
		Run("wait 4");
		Assert.Equal(1, rewards);
	}

	[Fact]
	public void AVideoNotCachedOrClosedEarlyReportsFalse()
	{
		StartScene("FakeAdvertUI");
		List<bool> results = new List<bool>();
		Assert.False(GameManager.Instance.IsVideoAvailable());
		GameManager.Instance.PlayVideo(results.Add);
		Assert.Equal(new[] { false }, results);

		Run("wait 1");
		ChartboostSDK.Chartboost.TestCloseNextVideoEarly();
		GameManager.Instance.PlayVideo(results.Add);
		Run("wait 3");
		// With Chartboost's video used up, the next one plays on Tapjoy.
		TapjoyPlugin.TestCloseNextVideoEarly();
		ChartboostAdManager.Instance.ShowRewardedVideo();
		GameManager.Instance.PlayVideo(results.Add);
		Run("wait 3.5");
		Assert.Equal(new[] { false, false, false }, results);
		Assert.True(Logged("ChartboostAdManager::HasCompletedVideo True"));
	}
}
