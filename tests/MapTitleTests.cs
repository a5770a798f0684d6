using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The map screen's title, settings and support jobs: the title buttons, the exit popup, the agreement,
/// the login and rating prompts, Settings with its panels, restore purchases, resume and the device check.
/// </summary>
public class MapTitleTests : MapTest
{
	const string Privacy = "http://www.studio.example/privacy.php", Terms = "http://studio.example/terms/?page=terms";

	static bool Android { get { return Application.platform == RuntimePlatform.Android; } }

	/// <summary>Presses the button of that text on the first open alert (the order differs by build).</summary>
	string Answer(string button)
	{
		int i = Array.IndexOf(Host.Alerts[0].buttons, button);
		Assert.True(i >= 0, "no button " + button + " on " + Host.Alerts[0]);
		return Run("answer " + i);
	}

	string OpenSettings(params (string key, int value)[] profile)
	{
		StartTitle(profile);
		return Open("titleScreen/titleScreen_Settings");
	}

	// ---- title, intro and legal ----

	[Fact]
	public void TitleButtonsOpenTheHelpAndGamesPagesAndConnectToFacebook()
	{
		StartTitle();
		Open("titleScreen/titleScreen_Help");
		Open("titleScreen/titleScreen_More");
		Assert.Equal(new[] { "http://help.studio.example/snoopyssugardrop/help/en", "http://www.studio.example/games.php" }, Host.Urls);

		Open("titleScreen/titleScreen_Facebook");
		Assert.True(GameManager.Instance.IsConnected());
		Assert.Equal(1, PlayerPrefs.GetInt("hasEverLoggedIntoFacebook"));
		Assert.Equal(MapButtons.GameState.TitleScreen, State);
	}

	[Fact]
	public void EscapeOnTheTitleAsksToQuitNoGoesBackAndYesQuits()
	{
		StartTitle();
		Assert.Contains("exitGame_title \"Quit the game?\"", Run("key Escape"));
		Run("wait 0.3");
		Open("exitGame/exitGame_no");
		Assert.Equal(MapButtons.GameState.TitleScreen, State);
		Assert.False(Buttons.exitGame.activeSelf);

		Run("key Escape");
		Run("wait 0.3");
		Click("exitGame/exitGame_yes");
		Assert.False(Host.QuitRequested);
		Run("wait 0.5");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void AFreshProfileIsShownTheAgreementAndTheLoginPromptAndPlayStartsTheIntro()
	{
		StartScene("map");
		if (Application.loadedLevelName == "LandingScene") Run("load map");
		Assert.Equal(Localization.Get("eula"), Host.Alerts.Last().message);
		Answer("Read the terms");
		Run("wait 0.3");
		Assert.Equal(Terms, Host.Urls.Single());

		string prompt = Run("wait 1");
		Assert.Contains("facebookPrompt_Text1 \"Play with your friends!\"", prompt);
		Open("facebookPrompt/facebookPrompt_Close");
		Assert.Equal(MapButtons.GameState.TitleScreen, State);
		Assert.False(GameManager.Instance.IsConnected());

		Click("titleScreen/titleScreen_Play");
		Run("wait 0.2");
		Assert.Equal("IntroAnimation", Application.loadedLevelName);
	}

	[Fact]
	public void TheLoginPromptLogsInAndIsNotDueAgainForDays()
	{
		StartScene("map");
		if (Application.loadedLevelName == "LandingScene") Run("load map");
		Run("wait 1");
		Open("facebookPrompt/facebookPrompt_Login");
		Assert.True(GameManager.Instance.IsConnected());
		Assert.Equal(MapButtons.GameState.TitleScreen, State);
		Assert.False(Buttons.facebookPrompt.activeSelf);
		Assert.True(new DateTime(long.Parse(PlayerPrefs.GetString("nextFacebookPrompt"))) > DateTime.Now.AddDays(1));
	}

	[Fact]
	public void TheRatingPromptAsksAgainAfterLaterAndNeverAgainAfterRateNowOpensTheStore()
	{
		StartTitle(("progress", 9));
		Run("load map");
		Run("wait 0.2");
		Assert.Equal("Rate us", Host.Alerts.Single().title);
		Answer("Later");
		Assert.Equal(36, PlayerPrefs.GetInt("ratingsNextLevel"));

		PlayerProfile.SetProgress(36);
		Run("load map");
		Run("wait 0.2");
		Answer("Rate now");
		Assert.Equal(Android ? "https://play.google.com/store/apps/details?id=com.example.game"
			: "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=YOUR_APP_STORE_ID&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software", Host.Urls.Single());
		Assert.Equal(1, PlayerPrefs.GetInt("ratingsHasRated"));

		Run("load map");
		Run("wait 0.2");
		Assert.Empty(Host.Alerts);
		Assert.Equal(MapButtons.GameState.Default, State);
	}

	// The scene's own managers give way to the kept ones in the frame it loads, at any clock value.
	[Fact]
	public void TheMapLoadedAgainAfterAWhileKeepsOneSetOfManagers()
	{
		StartTitle();
		Run("wait 32");
		for (int i = 0; i < 8; i++) Run("load map");
		Run("wait 0.1");
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(GameManager)));
	}

	// ---- settings and support ----

	[Fact]
	public void SettingsShowTheirLabelsAndTheTogglesSaveTheVolumesAndSwapTheirLooks()
	{
		string settings = OpenSettings();
		foreach (string label in new[] { "Title \"SETTINGS\"", "ResetGameText \"Restore purchases\"", "FacebookText \"Log in\"", "SupportCodeText \"Support code\"", "LegalText \"Legal\"" })
			Assert.Contains("settings/settings_" + label, settings);
		Renderer music = Buttons.settings_Music, sound = Buttons.settings_Sound;
		Assert.True(!music.enabled && music.transform.GetChild(0).renderer.enabled);

		Open("settings/settings_Music");
		Open("settings/settings_Sound");
		Assert.Equal(0f, PlayerPrefs.GetFloat("musicVolume", 1));
		Assert.Equal(0f, PlayerPrefs.GetFloat("soundVolume", 1));
		Assert.True(music.enabled && !music.transform.GetChild(0).renderer.enabled);
		Assert.True(sound.enabled && !sound.transform.GetChild(0).renderer.enabled);
		Assert.False(Buttons.music.enabled);

		Open("settings/settings_Music");
		Assert.Equal(1f, PlayerPrefs.GetFloat("musicVolume"));
		Assert.True(Buttons.music.enabled && !music.enabled);
		Run("key Escape");
		Assert.Equal(MapButtons.GameState.TitleScreen, State);
	}

	[Fact]
	public void SettingsLogInAndLogOutOnlyAfterYes()
	{
		OpenSettings();
		Open("settings/settings_Facebook");
		Assert.True(GameManager.Instance.IsConnected());
		Assert.Equal(MapButtons.GameState.TitleScreen, State);

		foreach (string answer in new[] { "No", "Yes" })
		{
			Assert.Contains("settings_FacebookText \"Log out\"", Open("titleScreen/titleScreen_Settings"));
			Open("settings/settings_Facebook");
			Assert.Equal(Localization.Get("facebook_disconnect_message"), Host.Alerts.Single().message);
			Answer(answer);
			Assert.Equal(answer == "No", GameManager.Instance.IsConnected());
		}
		Assert.Contains("settings_FacebookText \"Log in\"", Open("titleScreen/titleScreen_Settings"));
	}

	[Fact]
	public void LegalOpensThePrivacyPolicyAndTheTermsAndClosesToSettings()
	{
		OpenSettings();
		string legal = Open("settings/settings_Legal");
		Assert.Contains("legal_PrivacyPolicyText \"Privacy policy\"", legal);
		Assert.Contains("Responsible for this game", legal);
		Open("legal/legal_PrivacyPolicy");
		Open("legal/legal_TermsOfUse");
		Assert.Equal(new[] { Privacy, Terms }, Host.Urls);

		Open("legal/legal_Close");
		Assert.Equal(MapButtons.GameState.Settings, State);
		Assert.False(Buttons.legal.activeSelf);
	}

	[Fact]
	public void ChoosingALanguageSavesItRelabelsTheScreensAndPicksItsTermsPage()
	{
		OpenSettings();
		Open("settings/settings_LanguagesHolder/settings_Languages");
		Assert.True(Buttons.language_US.transform.GetChild(0).gameObject.activeSelf);

		string french = Open("language/language_FR");
		Assert.Contains("titleScreen_PlayText \"Jouer\"", french);
		Assert.Contains("language_Title \"Langue\"", french);
		Assert.True(Buttons.language_FR.transform.GetChild(0).gameObject.activeSelf);
		Assert.False(Buttons.language_US.transform.GetChild(0).gameObject.activeSelf);
		Assert.Equal("fr", PlayerPrefs.GetString("language"));

		Assert.Contains("settings_Title \"PARAMÈTRES\"", Open("language/language_Close"));
		Assert.True(Buttons.settings_Flags[2].activeSelf);
		Assert.False(Buttons.settings_Flags[4].activeSelf);
		Open("settings/settings_Legal");
		Open("legal/legal_TermsOfUse");
		Assert.Equal("http://www.studio.example/terms/?lang=FR", Host.Urls.Single());
	}

	[Fact]
	public void InfoShowsTheAboutTextAndEscapeReturnsToSettings()
	{
		OpenSettings();
		string about = Open("settings/settings_InfoHolder/settings_Info");
		Assert.Contains("info_Title \"About us\"", about);
		Assert.Contains("gui box \"v" + PlayerProfile.CURRENT_VERSION + "\n", about);
		Run("key Escape");
		Run("wait 0.3");
		Assert.Equal(MapButtons.GameState.Settings, State);
		Assert.False(Buttons.info.activeSelf);
	}

	[Fact]
	public void SupportCodesGiveCurrencyOrLevelsOnceAndUnknownCodesFail()
	{
		OpenSettings(("progress", 5));
		Open("settings/settings_SupportCode");
		TextMesh submit = Buttons.supportCode_SubmitText;
		Assert.Equal(0.5f, submit.color.a);
		Run("type CANDY1");
		Run("wait 0.1");
		Assert.Equal(1f, submit.color.a);
		string accepted = Open("supportCode/supportCode_Submit");
		Assert.Contains("supportCode_Message1 \"<color=#00aa00ff>Code accepted!</color>\"", accepted);
		Assert.Contains("supportCode_Message2 \"<color=#00aa00ff>You got 50 coins!</color>\"", accepted);
		Assert.Equal(50, PlayerPrefs.GetInt("premiumCurrency"));
		Assert.Equal(0.5f, submit.color.a);

		Run("type CANDY1");
		string used = Open("supportCode/supportCode_Submit");
		Assert.Contains("supportCode_Message1 \"<color=#ff0000ff>Invalid code</color>\"", used);
		Assert.Contains("supportCode_Message2 \"<color=#ff0000ff>No internet connection.</color>\"", used);
		Run("type NOPE");
		Assert.Contains("supportCode_Message1 \"<color=#ff0000ff>Invalid code</color>\"", Open("supportCode/supportCode_Submit"));
		Assert.Equal(50, PlayerPrefs.GetInt("premiumCurrency"));

		Run("type LEVELS20");
		Assert.Contains("Levels unlocked up to 20", Open("supportCode/supportCode_Submit"));
		Assert.Equal(20, PlayerPrefs.GetInt("progress"));
		Assert.True(PlayerProfile.GetStars(19) == 3 && PlayerProfile.GetStars(20) == 0);
		int loads = Host.ScenesLoaded.Count;
		Open("supportCode/supportCode_Close");
		Assert.Equal("map", Host.ScenesLoaded.Skip(loads).Single());
		Assert.Equal(MapButtons.GameState.TitleScreen, State);
	}

	[Fact]
	public void RestorePurchasesFindsNothingAndTakesBackWhatTheStoreDoesNotKnow()
	{
		OpenSettings(("itemSpike", 1), ("nLives", 7));
		Click("settings/settings_ResetGame");
		Run("wait 0.5");
		Assert.Equal(MapButtons.GameState.Default, State);
		Assert.Equal(Localization.Get("no_items_to_restore"), Host.Alerts.Single().message);
		Assert.Equal(0, PlayerPrefs.GetInt("itemSpike"));
		Assert.Equal(5, PlayerProfile.nLives);
		Assert.False(Buttons.default_SpikeIcon.activeSelf);
		Answer("OK");
		Assert.Empty(Host.Alerts);
	}

#if UNITY_ANDROID
	[Fact]
	public void RestorePurchasesThatFindTheSidekickKeepFullLives()
	{
		TestData.Pay("Sidekick Spike", "$1.99");
		OpenSettings(("itemSpike", 1), ("nLives", 8));
		// Bought on this device, then the store's inventory is read again (as the shop does).
		GameManager.Instance.PurchaseBundle("Sidekick Spike", r => { });
		Run("wait 0.5");
		GameManager.Instance.CheckRegisteredItems(false);
		Click("settings/settings_ResetGame");
		Run("wait 0.5");
		Assert.Equal(1, PlayerPrefs.GetInt("itemSpike"));
		Assert.Equal(8, PlayerProfile.nLives);
	}
#endif

	// ---- lifecycle and device ----

	[Fact]
	public void ResumingReturnsTheMapsOwnScreensToTheMapAndLeavesSettingsOpen()
	{
		StartMap();
		Open("map/default_Pause");
		Assert.Equal(MapButtons.GameState.Pause, State);
		Run("pause");
		Run("resume");
		Assert.Equal(MapButtons.GameState.Default, State);
		Assert.True(Buttons.default_Pause.gameObject.activeSelf && Buttons.map.activeSelf && !Buttons.titleScreen.activeSelf);

		Run("wait 0.3");
		Open("map/default_Pause");
		Open("pause/pause_Exit");
		Open("titleScreen/titleScreen_Settings");
		Run("pause");
		Run("resume");
		Assert.Equal(MapButtons.GameState.Settings, State);
	}

	[Theory]
	[InlineData(640, 1136, 326)]
	[InlineData(1536, 2048, 264)]
	[InlineData(1200, 1920, 320)]
	public void TheFirstMapLoadSendsScreensToCalibrateToTheLandingSceneOnce(int width, int height, float dpi)
	{
		Host.SetScreen(width, height, dpi);
		PlayerPrefs.SetInt("hasWatchedIntro", 1);
		PlayerProfile.Load();
		StartScene("map");
		// On Android every device off the list is calibrated; elsewhere only screens of 1600 pixels or more.
		bool calibrate = Android || Math.Max(width, height) >= 1600;
		Assert.Equal(calibrate ? "LandingScene" : "map", Application.loadedLevelName);
		Assert.Equal(!calibrate, Screen.orientation == UnityEngine.ScreenOrientation.AutoRotation);

		Run("load map");
		Run("wait 0.5");
		Assert.Equal("map", Application.loadedLevelName);
		// A 6 to 7.5 inch Android screen reloads the map once more after the calibration.
		int maps = Android && width == 1200 ? 3 : 2;
		Assert.Equal(maps, Host.ScenesLoaded.Count(s => s == "map"));
		Assert.Equal(calibrate ? 1 : 0, Host.ScenesLoaded.Count(s => s == "LandingScene"));
	}

	// ---- the rules they rest on ----

	[Theory]
	[InlineData(53, "Rate now", 9)]
	[InlineData(53, "Later", 13)]
	[InlineData(36, "Rate now", 36)]
	[InlineData(36, "Later", 40)]
	public void TheRatingTargetStepsThroughItsCycleAndLaterAddsFour(int target, string answer, int next)
	{
		StartTitle(("progress", target), ("ratingsNextLevel", target));
		Run("load map");
		Run("wait 0.2");
		Answer(answer);
		Assert.Equal(next, PlayerPrefs.GetInt("ratingsNextLevel"));
		Assert.Equal(next, PlayerProfile.ratingsNextLevel);
		Assert.Equal(answer == "Later" ? 0 : 1, PlayerProfile.ratingsDontAsk);
	}

	[Fact]
	public void LevelCodesNeverLowerProgressAndOnlyARaiseReloadsTheMap()
	{
		OpenSettings(("progress", 50));
		Open("settings/settings_SupportCode");
		Run("type OPEN45");
		Assert.Contains("Levels unlocked up to 45", Open("supportCode/supportCode_Submit"));
		Assert.Equal(50, PlayerProfile.progress);
		Run("type MACY");
		Assert.Contains("supportCode_Message2 \"<color=#00aa00ff><b>;-)</b></color>\"", Open("supportCode/supportCode_Submit"));

		int loads = Host.ScenesLoaded.Count;
		Open("supportCode/supportCode_Close");
		Assert.Equal(MapButtons.GameState.Settings, State);
		Assert.Equal(loads, Host.ScenesLoaded.Count);
	}
}
