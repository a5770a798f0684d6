/*
 * Plays the map scene through the host's text commands (click, drag, key, wait, load) and checks
 * two things: the printout of labels each command returns, and the live MapButtons and
 * StreamingMap objects. Each test writes PlayerPrefs first and then calls StartMap or StartTitle,
 * because the profile is read when the scene starts. Page and ClickPage reach the page in slot 1
 * of the streaming map. Tap turns a character's world position into a screen press. A wait follows
 * each action so popups and page turns finish before the next assertion.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>The map's own jobs: its pages and characters, the pre-level popups, the shop, the lives and the pause menu.</summary>
public class MapPlayTests : MapTest
{
	/// <summary>
	/// Looked up through MapButtons on every read, so it follows the map object of whichever scene
	/// is loaded, including after a reload.
	/// </summary>
	StreamingMap Map { get { return Buttons.streamingMap; } }
	/// <summary>
	/// Slot 1 of mapData, read by the tests as the page on show; at progress 40 its firstLevel is
	/// 31.
	/// </summary>
	MapData Page { get { return Map.mapData[1]; } }

	/// <summary>Clicks an object of the page on show ("redObj/red10"), whichever slot holds it.</summary>
	string ClickPage(string child) { return Run("click " + Host.PathOf(Page.transform) + "/" + child); }

	// Logged in from the title, on the map once the friend asking for help (waiting on the local server) is put off.
	void ConnectedMap()
	{
		// Logs in first, so the map opens connected to the local server.
		Open("titleScreen/titleScreen_Facebook");
		// Play waits 1 second instead of Open's default 0.5 before the escape.
		Open("titleScreen/titleScreen_Play", 1);
		Run("key escape");
		Run("wait 0.5");
	}

	/// <summary>
	/// Screen x and y are pixels; z is the depth from the camera, which the Snoopy test compares to
	/// tell what is drawn in front.
	/// </summary>
	static Vector3 OnScreen(Component c) { return Camera.main.WorldToScreenPoint(c.transform.position); }

	/// <summary>Taps a character's body, above where he stands (his feet are on a level's label or marker).</summary>
	string Tap(Component character)
	{
		Vector3 p = OnScreen(character);
		// A drag that starts and ends on one point acts as a tap. The +80 puts it above the feet,
		// since Unity screen y grows upward. InvariantCulture keeps the '.' decimal point that the
		// command parser reads.
		return Run(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {0} {1}", p.x, p.y + 80));
	}



	// ---- the map ----

	[Fact]
	public void NextPrevAndSwipesTurnThePagesAndTheRangeLabelsFollow()
	{
		// Pages hold 15 levels, so progress 40 opens on index 2 (levels 31-45), and the labels
		// name the neighbouring ranges.
		string map = StartMap(("progress", 40));
		Assert.Contains("default_nextText \"46 - 60\"", map);
		Assert.Contains("default_prevText \"16 - 30\"", map);

		Click("map/default_Next");
		map = Run("wait 1");
		// One Next moves from index 2 to index 3, levels 46-60, all beyond progress 40.
		Assert.Equal(3, Map.mapIndex);
		Assert.Contains("default_nextText \"61 - 75\"", map);
		Assert.Contains("default_prevText \"31 - 45\"", map);
		// The levels beyond the progress are not shown.
		Assert.DoesNotContain("numberObj", map);

		// A swipe up turns back, down forward.
		Run("drag 320 300 320 900");
		// Two swipes back go from index 3 to index 2 to index 1.
		Run("wait 1");
		Run("drag 320 300 320 900");
		map = Run("wait 1");
		// Levels 16-30 all lie below progress 40, so every label is numbered (label 15 reads 16+14
		// = 30) and no current-level marker is lit.
		Assert.Equal(16, Page.firstLevel);
		Assert.Contains("number15 \"30\"", map);
		Assert.DoesNotContain(true, Enumerable.Range(0, 15).Select(i => Page.redObj.GetChild(i).renderer.enabled));
		// One swipe forward returns to levels 31-45.
		Run("drag 320 900 320 300");
		Run("wait 1");
		Assert.Equal(31, Page.firstLevel);

		// Nothing comes before the first page.
		Click("map/default_Prev");
		// From index 2, two Prev clicks reach index 0.
		Run("wait 1");
		Click("map/default_Prev");
		map = Run("wait 1");
		Assert.Equal(0, Map.mapIndex);
		// The first page drops the prev label and clears prevOn; a further swipe back leaves the
		// index at 0.
		Assert.DoesNotContain("default_prevText", map);
		Assert.False(Buttons.prevOn);
		Run("drag 320 300 320 900");
		Run("wait 1");
		Assert.Equal(0, Map.mapIndex);
	}

	[Fact]
	public void TheRangeLabelsLoseTheirSpacesPastLevel100AndTheLastPageTurnsNoFurther()
	{
		// Progress 500 opens index 33, since (500-1)/15 = 33, which holds levels 496-510. The
		// labels 511-525 and 481-495 are written without spaces.
		string map = StartMap(("progress", 500));
		Assert.Contains("default_nextText \"511-525\"", map);
		Assert.Contains("default_prevText \"481-495\"", map);

		// The map ends on page 34, levels 511-525.
		Click("map/default_Next");
		map = Run("wait 1");
		// Index 34 is the last page: it has no next label and nextOn is false, and neither a Next
		// click nor a forward swipe moves it.
		Assert.Equal(34, Map.mapIndex);
		Assert.DoesNotContain("default_nextText", map);
		Assert.False(Buttons.nextOn);
		Click("map/default_Next");
		Run("drag 320 900 320 300");
		Run("wait 1");
		Assert.Equal(34, Map.mapIndex);
	}

	[Fact]
	public void TheMapOpensOnTheProgressPageWithPassedLevelsNumberedAndStarredAndTheCurrentOneMarked()
	{
		// The stars string has one digit per level, with '0' for none; index 30 is level 31 and
		// index 34 is level 35.
		char[] stars = new string('0', PlayerProfile.MAX_LEVEL).ToCharArray();
		stars[30] = '2';
		stars[34] = '3';
		PlayerPrefs.SetString("stars", new string(stars));
		string map = StartMap(("progress", 40));

		// Progress 40 opens on index 2, levels 31-45.
		Assert.Equal(2, Map.mapIndex);
		// Passed levels 31-39 show their numbers; the current level 40 shows no number.
		for (int level = 31; level < 40; level++) Assert.Contains("\"" + level + "\"", map);
		Assert.DoesNotContain("\"40\"", map);
		// Exactly one marker is lit, child 9 (level 31+9 = 40), and it is the renderer the page
		// keeps as redButton.
		Assert.Equal(new[] { 9 }, Enumerable.Range(0, 15).Where(i => Page.redObj.GetChild(i).renderer.enabled));
		Assert.Same(Page.redObj.GetChild(9).renderer, Page.redButton);
		// Each passed level's star holder stands on its label and shows the level's stars.
		Func<int, int> shown = i =>
		{
			// Under label i the holder is named stars(i+1); the count of its enabled children is
			// the stars shown.
			Transform holder = Page.numberObj.GetChild(i).Find("stars" + (i + 1));
			return Enumerable.Range(0, holder.childCount).Count(s => holder.GetChild(s).renderer.enabled);
		};
		// Labels 0-9 are levels 31-40: level 31 shows 2 stars, level 35 shows 3, and the current
		// level 40 shows none.
		Assert.Equal(new[] { 2, 0, 0, 0, 3, 0, 0, 0, 0, 0 }, Enumerable.Range(0, 10).Select(shown));
	}

	[Fact]
	public void TurningBackToTheFirstPageShowsTheStarsOfEveryLevelOnIt()
	{
		// "0102" gives levels 1-4 the stars 0, 1, 0 and 2, and the rest are zero-padded. Progress
		// 20 opens index 1, so Prev reaches the first page.
		PlayerPrefs.SetString("stars", "0102".PadRight(PlayerProfile.MAX_LEVEL, '0'));
		StartMap(("progress", 20));
		Click("map/default_Prev");
		Run("wait 1");
		Assert.Equal(1, Page.firstLevel);
		Assert.Equal(new[] { 0, 1, 0, 2 }, Enumerable.Range(0, 4).Select(i => Page.numberObj.GetChild(i).Find("stars" + (i + 1))).Select(h => Enumerable.Range(0, h.childCount).Count(s => h.GetChild(s).renderer.enabled)));
	}

	[Fact]
	public void EachPageShowsItsGroupsTextureWhateverGroupsWereLoadedBefore()
	{
		// Pages 0-11 are group 1, 12-23 group 2, 24 on group 3, here from a grouping file ending in a newline.
		string resources = Path.Combine(DataPath, "Resources");
		// The resources are copied to a writable folder so that a grouping file can replace the
		// shipped one there.
		Directory.CreateDirectory(resources);
		foreach (string file in Directory.GetFiles(Host.ResourcesPath)) File.Copy(file, Path.Combine(resources, Path.GetFileName(file)));
		File.WriteAllText(Path.Combine(resources, "MapGrouping.txt"), "12,24\n6,18\n");
		Host.ResourcesPath = resources;
		// Progress 200 opens index 13, since (200-1)/15 = 13.
		StartMap(("progress", 200));
		// Walking back over pages 13, 12 and 11 crosses the group boundary between 12 and 11,
		// where the texture changes from MapGroup_2 to MapGroup_1.
		foreach (int page in new[] { 13, 12, 11 })
		{
			Assert.Equal(page, Map.mapIndex);
			Assert.Equal("MapGroup_" + (page < 12 ? 1 : 2), Page.mapSection.sharedMaterial.mainTexture.name);
			Click("map/default_Prev");
			Run("wait 1");
		}
		// After the texture swaps, the host log must not contain "not ready".
		Assert.DoesNotContain("not ready", Host.Log);
	}

	[Fact]
	public void AfterReplayingAnEarlierLevelTheMapComesBackOnThatLevelsPage()
	{
		StartMap(("progress", 40));
		Click("map/default_Prev");
		Run("wait 1");
		// After Prev the page on show is levels 16-30, so number3 is level 18.
		ClickPage("numberObj/number3");
		Run("wait 0.5");
		Click("preGame/preGame_Play");
		Assert.Contains("scene loaded: BasicScene", Run("wait 0.5"));

		// Reloading the map after the level must restore index 1, the replayed level's page, not
		// the progress page.
		Run("load map");
		string map = Run("wait 1");
		Assert.Equal(MapButtons.GameState.Default, State);
		Assert.Equal(1, Map.mapIndex);
		Assert.Contains("default_nextText \"31 - 45\"", map);
	}

	[Fact]
	public void SnoopyStandsOnTheCurrentLevelWithWoodstockBesideHimSpikeInHisPlaceAndTheyLeaveWithThePage()
	{
		// itemWoodstock 1 brings Woodstock onto the map beside Snoopy.
		StartMap(("progress", 40), ("itemWoodstock", 1));
		// Marker child 9 is the current level 40.
		Vector3 red = OnScreen(Page.redObj.GetChild(9));
		Assert.Equal(red.x, OnScreen(Map.snoopy).x, 1);
		Assert.Equal(red.y, OnScreen(Map.snoopy).y, 1);
		// A smaller depth than the marker means Snoopy is drawn in front of it.
		Assert.True(OnScreen(Map.snoopy).z < red.z);
		// Level 10 of a page faces left, a little smaller than the page's first level.
		ScreenScale marker = Page.redObj.GetChild(9).GetComponent<ScreenScale>();
		Assert.True(Map.snoopy.mirrorX);
		// His scale is the marker's scale times its corr times 0.85.
		Assert.Equal(marker.scale * marker.corr * 0.85f, Map.snoopy.forcedScale, 4);
		Assert.True(OnScreen(Map.woodstock).x < red.x);
		// Woodstock stands left of the marker at its height, checked to 0 decimal places.
		Assert.Equal(red.y, OnScreen(Map.woodstock).y, 0);
		// Spike's place on the page of levels 31-45.
		Assert.Same(Page.transform, Map.spike.transform.parent);
		// The local offset is scaled by both UI factors, so it stays on the same place on the page
		// at any screen size.
		Assert.Equal(new Vector3(226 * UI.GetScale() * UI.GetUIScale(), 2 * UI.GetScale() * UI.GetUIScale(), -0.1f), Map.spike.transform.localPosition);
		Assert.Equal(0.67f, Map.spike.forcedScale);

		// The characters belong to the progress page, so turning away hides all three and turning
		// back shows Snoopy and Spike again.
		Click("map/default_Next");
		Run("wait 1");
		Assert.False(Map.snoopy.gameObject.activeSelf || Map.spike.gameObject.activeSelf || Map.woodstock.gameObject.activeSelf);
		Click("map/default_Prev");
		Run("wait 1");
		Assert.True(Map.snoopy.gameObject.activeSelf && Map.spike.gameObject.activeSelf);
	}

	[Fact]
	public void TheCharacterPlaysItsTappedClipSnoopyOpensTheLevelAndSpikeIsOffered()
	{
		StartMap(("progress", 40));
		// The tapped clip (16 frames) plays, and the idle one (1 frame) comes back when it is over.
		ClickPage("character");
		// The tapped clip has 16 frames; after 0.6 seconds the 1-frame idle clip is back.
		Assert.Equal(16, Page.character.anim.GetFrames());
		Run("wait 0.6");
		Assert.Equal(1, Page.character.anim.GetFrames());

		// A tap on Snoopy opens the pre-level popup for the current level, 40.
		Tap(Map.snoopy);
		Assert.Equal(MapButtons.GameState.PreGame, State);
		Assert.Equal(40, LevelStateMachine.levelIndex);
		Run("wait 0.3");
		Run("key Escape");
		Run("wait 0.3");

		// Tapping Spike offers the Sidekick, and closing the offer returns to the map.
		ClickPage("spike");
		Assert.Contains("buySpecial_Title \"Get the Sidekick\"", Run("wait 0.5"));
		Click("buySpecial/buySpecial_Close");
		Run("wait 0.3");
		Assert.Equal(MapButtons.GameState.Default, State);
	}

	[Fact]
	public void ATapOnSpikeOverALevelLabelOffersSpikeAndLeavesTheLevelShut()
	{
		StartMap(("progress", 40));
		// Label 35 laid under Spike's body: both take the press, and the label's release is refused.
		Vector3 body = OnScreen(Map.spike) + new Vector3(0, 80, 0);
		// Label 4 is level 35, a passed level that would open its popup.
		Transform label = Page.numberObj.GetChild(4);
		// The label keeps its own depth and is moved only across the screen.
		label.position = Camera.main.ScreenToWorldPoint(new Vector3(body.x, body.y, OnScreen(label).z));
		Tap(Map.spike);
		Assert.Equal(MapButtons.GameState.BuySpecial, State);
	}

	[Fact]
	public void AtABlockerSnoopyAndPlayOpenTheBlockerAndTheCharacterTheThoughtBubble()
	{
		// A blocker at level 45, with its progress set, opens the blocker popup as soon as the map
		// appears; Escape closes it.
		StartMap(("progress", 45), ("blockerLevel", 45), ("blockerProgress", 1), ("lastBlockerProgress", 1), ("monetizationModel", 1));
		Assert.Equal(MapButtons.GameState.MapBlocker, State);
		Run("wait 0.3");
		Run("key Escape");
		Run("wait 0.3");
		// Snoopy stands on the blocker level's label.
		Assert.Equal(OnScreen(Page.numberObj.GetChild(14)).x, OnScreen(Map.snoopy).x, 1);

		// Snoopy and Play both reopen the blocker instead of a level popup, while the page's
		// character opens the thought bubble.
		Tap(Map.snoopy);
		Assert.Equal(MapButtons.GameState.MapBlocker, State);
		Run("wait 0.3");
		Run("key Escape");
		Run("wait 0.3");
		Click("map/default_Play");
		Assert.Equal(MapButtons.GameState.MapBlocker, State);
		Run("wait 0.3");
		Run("key Escape");
		Run("wait 0.3");
		ClickPage("character");
		Assert.Equal(MapButtons.GameState.ThoughtBubble, State);
	}

	[Fact]
	public void FriendsFacesStandOnTheLevelsTheyHaveReached()
	{
		// The test logs in from the title without pressing Play, so its pages are drawn before any
		// friend data arrives.
		StartTitle(("progress", 13));
		Click("titleScreen/titleScreen_Facebook");
		Run("wait 0.5");
		// Back on the map after a level: its pages are drawn again, now with the friends.
		Run("load map");
		Run("wait 1");
		// Anna has reached level 5 and John level 12.
		Func<int, bool> face = i => Page.facesObj.GetChild(i).GetChild(0).renderer.enabled && Page.facesObj.GetChild(i).GetChild(0).GetChild(0).renderer.enabled;
		// Slots 4 and 11 are levels 5 and 12 on the first page; a slot counts only when both its
		// frame and the picture inside are shown.
		Assert.Equal(new[] { 4, 11 }, Enumerable.Range(0, 15).Where(face));
		// The slot's second child stays hidden while the face is shown.
		Assert.False(Page.facesObj.GetChild(11).GetChild(1).renderer.enabled);
		// The picture's mesh carries UVs, so the face image is mapped onto it.
		Assert.NotEmpty(Page.facesObj.GetChild(11).GetChild(0).GetChild(0).GetComponent<MeshFilter>().sharedMesh.uv);
	}

	// ---- the pre-level popups ----

	[Fact]
	public void ALevelLabelOpensItsPopupWithTargetStarsAndBoostersAndCloseDropsTheBoosters()
	{
		// 37 zeros then "2" gives level 38 two stars; number8 on levels 31-45 is level 38.
		PlayerPrefs.SetString("stars", new string('0', 37) + "2");
		StartMap(("progress", 40), ("nBooster1", 2));
		string popup = ClickPage("numberObj/number8");
		Assert.Equal(MapButtons.GameState.PreGame, State);
		Assert.Contains("preGame_Title \"LEVEL 38\"", popup);
		Assert.Contains("preGame_ScoreTarget \"5800\"", popup);
		Assert.Contains("preGame_Description \"Bring down 3 ingredients in 30 moves.\"", popup);
		Assert.Contains("preGame_SelectBoosters \"Select boosters:\"", popup);
		Assert.Equal("level_38", LevelStateMachine.levelFileName);
		// Two stars earned shows the first two of the three target stars.
		Assert.Equal(new[] { true, true, false }, new[] { Buttons.preGame_star1.enabled, Buttons.preGame_star2.enabled, Buttons.preGame_star3.enabled });
		Run("wait 0.5");

		// Choosing the swirl sets booster3 and shows its highlight; closing the popup clears the
		// choice.
		Click("preGame/preGame_BoosterSwirlHolder/preGame_BoosterSwirl");
		Assert.True(PlayerProfile.booster3 && Buttons.preGame_BoosterSwirlHighlight.activeSelf);
		Run("wait 0.3");
		Click("preGame/preGame_Close");
		Run("wait 0.3");
		Assert.Equal(MapButtons.GameState.Default, State);
		Assert.False(PlayerProfile.booster3);
	}

	[Fact]
	public void TutorialLevelsShowTheirHintWithoutBoostersAndASavedLevelContinues()
	{
		// On the first page, number9 is level 9, whose popup shows a hint instead of the booster
		// choice. hasSavedGame 11 makes level 11's button read Continue.
		StartMap(("progress", 12), ("hasSavedGame", 11));
		string popup = ClickPage("numberObj/number9");
		Assert.Contains("preGame_Description \"Match next to the chocolate to clear it!\"", popup);
		Assert.DoesNotContain("preGame_SelectBoosters", popup);
		Run("wait 0.3");
		Run("key Escape");
		Run("wait 0.3");

		popup = ClickPage("numberObj/number11");
		Assert.Contains("preGame_PlayText \"Continue\"", popup);
		Assert.True(Buttons.preGame_Tutorial2.activeSelf);
		Assert.DoesNotContain("preGame_SelectBoosters", popup);
	}

	[Fact]
	public void ConnectedTheLevelPopupListsTheFriendsHighScoresInPages()
	{
		StartTitle(("progress", 13));
		ConnectedMap();
		// Connected, the label opens the PreGame2 popup, whose first page lists friends in rows
		// 1-3.
		string popup = ClickPage("numberObj/number1");
		Assert.Equal(MapButtons.GameState.PreGame2, State);
		Assert.Contains("preGame2_Title \"Level 1\"", popup);
		Assert.Contains("preGame2_Friend1/preGame2_FriendText1 \"Anna\\n3200\"", popup);
		Assert.Contains("preGame2_Friend3/preGame2_FriendText3 \"Kevin\\n1800\"", popup);
		Assert.Equal("picture of TestPlayer", Buttons.preGame2_FaceMaterial1.mainTexture.name);
		Assert.True(Buttons.preGame2_Face1.activeSelf);
		Run("wait 0.5");

		// The next page begins at rank 4 with the player's own row, score 0, and has no second
		// row.
		Click("preGame2/preGame2_Next");
		popup = Run("wait 0.3");
		// The fourth row is the player's own, with the player's face.
		Assert.Contains("preGame2_Rank1 \"4\"", popup);
		Assert.Contains("preGame2_FriendText1 \"Terry\\n0\"", popup);
		Assert.DoesNotContain("preGame2_Friend2", popup);
		Assert.True(Buttons.preGame2_PlayerFace1.activeSelf && !Buttons.preGame2_Face1.activeSelf);

		// A swipe right goes back a page.
		popup = Run("drag 100 600 500 600");
		Assert.Contains("preGame2_FriendText1 \"Anna\\n3200\"", popup);
	}

	[Fact]
	public void ConnectedTheCurrentLevelWithoutAScoreShowsADashForThePlayer()
	{
		StartTitle(("progress", 12));
		ConnectedMap();
		// Level 12: Kevin's 2530, then the player with no score yet.
		string popup = ClickPage("redObj/red12");
		Assert.Contains("preGame2_FriendText1 \"Kevin\\n2530\"", popup);
		Assert.Contains("preGame2_FriendText2 \"Terry\\n-\"", popup);
		Assert.False(Buttons.preGame2_Next.gameObject.activeSelf);
	}

	// A third friend at level 7 makes a page to turn; the boosters still open their offer.
	[Fact]
	public void WithAFriendsPageToTurnTheBoostersOpenTheirOffer()
	{
		StartTitle(("progress", 13));
		// The seventh score in the saved data is level 7's 3000, which gives that level a third
		// friend row and hence a second page.
		OnServer(Server.Connection.SaveGameData("Mike", 8, "", "level=8;scores=0,0,0,0,0,0,3000", "", false, ok => { }, null));
		ConnectedMap();
		ClickPage("numberObj/number7");
		Run("wait 0.5");
		Assert.True(Buttons.preGame2_Next.gameObject.activeSelf);
		Click("preGame2/preGame2_BoosterPoppingHolder/preGame2_BoosterPopping");
		Assert.Contains("buyBooster_Title \"Popping Candy\"", Run("wait 0.5"));
	}

	[Fact]
	public void BoostersAreBoughtWithCurrencyOrSendThePlayerToTheShop()
	{
		// 20 coins against a price of 15 leaves 5.
		StartMap(("progress", 40), ("premiumCurrency", 20));
		ClickPage("numberObj/number8");
		Run("wait 0.5");
		Click("preGame/preGame_BoosterStripesHolder/preGame_BoosterStripes");
		string offer = Run("wait 0.5");
		Assert.Contains("buyBooster_Title \"Striped Candy\"", offer);
		Assert.Contains("buyBooster_Price \"15\"", offer);
		Click("buyBooster/buyBooster_Yes");
		string popup = Run("wait 0.5");
		// The purchase returns to the popup with the booster selected, its count at 3 and 5 coins
		// left.
		Assert.Equal(MapButtons.GameState.PreGame, State);
		Assert.Contains("preGame_nBooster1 \"3\"", popup);
		Assert.Contains("default_PremiumCurrencyText \"5\"", popup);
		Assert.True(PlayerProfile.booster1);
		Assert.Equal(3, PlayerPrefs.GetInt("nBooster2"));

		// The second booster cannot be paid with 5 coins, so the shop opens showing the balance of
		// 5 and no booster is added.
		Click("preGame/preGame_BoosterPoppingHolder/preGame_BoosterPopping");
		Run("wait 0.5");
		Click("buyBooster/buyBooster_Yes");
		Assert.Contains("currency_Title \"5\"", Run("wait 0.5"));
		Assert.Equal(MapButtons.GameState.Currency, State);
		Assert.Equal(0, PlayerProfile.nBooster3);
	}

	// ---- lives ----

	[Fact]
	public void PlayWithoutLivesOffersTheRefillAndThenStartsTheLevel()
	{
		// With 0 lives, map Play still opens level 40's popup; the lives check comes at the
		// popup's Play.
		StartMap(("progress", 40), ("nLives", 0), ("premiumCurrency", 20));
		Click("map/default_Play");
		Assert.Equal(40, LevelStateMachine.levelIndex);
		Run("wait 0.5");
		Click("preGame/preGame_Play");
		string offer = Run("wait 0.5");
		// Without the Sidekick the refill comes with its offer.
		Assert.Equal(MapButtons.GameState.BuyLives2, State);
		// The refill costs 15, and without itemSpike the offer also advertises the Sidekick.
		Assert.Contains("buyLives2_Cost \"15\"", offer);
		Assert.Contains("buyLives2_DescBlue \"Get the Sidekick for up to 8 lives!\"", offer);

		// Paying 15 of 20 coins refills to 5 lives, leaves 5 coins and returns to the popup, whose
		// Play now loads the level.
		Click("buyLives2/buyLives2_Yes");
		string popup = Run("wait 0.5");
		Assert.Equal(MapButtons.GameState.PreGame, State);
		Assert.Contains("default_nLives \"5\"", popup);
		Assert.Contains("default_PremiumCurrencyText \"5\"", popup);
		Click("preGame/preGame_Play");
		Assert.Contains("scene loaded: BasicScene", Run("wait 0.5"));
	}

	[Fact]
	public void WithTheSidekickTheLivesOfferIsPlainWithoutFundsItOpensTheShopAndClosingWithNoLivesKeepsAReminder()
	{
		// With itemSpike the plain offer opens, costing 24; 5 coins are too few, so Yes opens the
		// shop, and closing the shop goes back to the offer.
		StartMap(("progress", 40), ("itemSpike", 1), ("nLives", 0), ("premiumCurrency", 5));
		Click("map/default_Lives");
		string offer = Run("wait 0.5");
		Assert.Equal(MapButtons.GameState.BuyLives, State);
		Assert.Contains("buyLives_Cost \"24\"", offer);
		Click("buyLives/buyLives_Yes");
		Run("wait 0.5");
		Assert.Equal(MapButtons.GameState.Currency, State);
		Click("currency/currency_Close");
		Run("wait 0.5");
		Assert.Equal(MapButtons.GameState.BuyLives, State);

		// Closing the offer with no lives leaves a reminder, pesterLives and pesterTime, and
		// spends no coins.
		Click("buyLives/buyLives_Close");
		Run("wait 0.3");
		Assert.Equal(MapButtons.GameState.Default, State);
		Assert.Equal(1, PlayerPrefs.GetInt("pesterLives"));
		Assert.True(PlayerPrefs.HasKey("pesterTime"));
		Assert.Equal(5, PlayerProfile.premiumCurrency);
	}

	[Fact]
	public void TheNextLifeCountsDownAndLivesDueWhileAwayComeBack()
	{
		// The next life was due 45 minutes ago.
		SaveDate("nextLife", TimeSpan.FromMinutes(-45));
		string map = StartMap(("progress", 40), ("nLives", 2));
		// Two periods of 30 minutes ran out: two lives back, the next due in 15 minutes.
		Assert.Contains("default_nLives \"4\"", map);
		// The countdown may read 15:00 or, once a second has passed, 14:xx.
		Assert.Matches("default_NextLifeText \"1[45]:[0-5][0-9]\"", map);
		Assert.Equal(4, PlayerPrefs.GetInt("nLives"));

		// With 4 of 5 lives, the lives icon opens the offer that includes the Sidekick.
		Click("map/default_Lives");
		Run("wait 0.5");
		Assert.Equal(MapButtons.GameState.BuyLives2, State);
	}

	// ---- the shop ----

	[Fact]
	public void TheShopShowsTheStoresPricesAndAnUnpaidPurchaseFailsOrIsCancelled()
	{
		// The store sells the Bowl (its next purchase paid), and nothing else.
		TestData.Pay("Bowl", "$4.99");
		// With 7 coins, the shop shows the store's price only for the Bowl; Button1 has no price
		// and reads "...".
		StartMap(("progress", 40), ("abTestingGroup", 0), ("premiumCurrency", 7));
		Click("map/default_PremiumCurrencyHolder/default_PremiumCurrency");
		string shop = Run("wait 0.5");
		Assert.Contains("currency_ButtonText1a \"Bundle\"", shop);
		Assert.Contains("currency_ButtonText2 \"$4.99\"", shop);
		Assert.Contains("currency_ButtonText1 \"...\"", shop);
		Assert.Contains("currency_Bundles5 \"2000\"", shop);

		Click("currency/currency_Button1");
		// The unpriced item fails to buy, and after CancelNext the Bowl's purchase is cancelled;
		// both leave the coins at 7.
		Assert.Contains("alert \"Purchase failed\"", Run("wait 0.5"));
		Run("answer 0");
		TestData.CancelNext();
		Click("currency/currency_Button2");
		Assert.Contains("alert \"Purchase canceled\" The purchase could not be completed.", Run("wait 0.5"));
		Run("answer 0");
		Assert.Equal(7, PlayerProfile.premiumCurrency);

		// The third try is paid: 7 + 125 = 132 coins, shown both in the shop and on the map.
		Click("currency/currency_Button2");
		shop = Run("wait 0.5");
		Assert.Contains("alert \"Purchase complete\" You got 125 coins!", shop);
		Assert.Contains("currency_Title \"132\"", shop);
		Assert.Contains("default_PremiumCurrencyText \"132\"", shop);
		Run("answer 0");
		Click("currency/currency_Close");
		Run("wait 0.3");
		Assert.Equal(MapButtons.GameState.Default, State);
	}

	[Fact]
	public void TheSidekickIsOfferedFromTheLivesOfferAndBuyingItReloadsTheMapWithEightLives()
	{
		TestData.Pay("Sidekick Spike", "$2.99");
		// 3 of 5 lives opens the offer with the Sidekick's Info buttons; closing the Info popup
		// returns to that offer.
		StartMap(("progress", 40), ("nLives", 3));
		Click("map/default_Lives");
		Run("wait 0.5");
		Click("buyLives2/buyLives2_Info");
		Run("wait 0.5");
		Assert.Equal(MapButtons.GameState.BuySpecial, State);
		Click("buySpecial/buySpecial_Close");
		Run("wait 0.5");
		Assert.Equal(MapButtons.GameState.BuyLives2, State);

		Click("buyLives2/buyLives2_Info2");
		Assert.Contains("buySpecial_ButtonText \"$2.99\"", Run("wait 0.5"));
		// Answering the purchase alert reloads the map with itemSpike set and MAX_LIVES 8.
		Click("buySpecial/buySpecial_Yes");
		Assert.Contains("alert \"Purchase complete\" You got: Sidekick", Run("wait 0.5"));
		Assert.Contains("scene loaded: map", Run("answer 0"));
		string map = Run("wait 1");
		Assert.Equal(1, PlayerPrefs.GetInt("itemSpike"));
		Assert.Equal(8, PlayerProfile.MAX_LIVES);
		Assert.True(Buttons.default_SpikeIcon.activeSelf);
		// 3 of 8 lives now opens the plain offer.
		Click("map/default_Lives");
		Run("wait 0.5");
		Assert.Equal(MapButtons.GameState.BuyLives, State);
	}

	// ---- pause and sounds ----

	[Fact]
	public void PauseTogglesMusicAndSoundReturnsToTheMapAndExitsToTheTitle()
	{
		// Default progress profile: lives are full, so the lives icon opens nothing.
		StartMap(("progress", 40));
		// Full lives: the lives icon sells nothing.
		Click("map/default_Lives");
		Run("wait 0.3");
		Assert.Equal(MapButtons.GameState.Default, State);
		Click("map/default_Pause");
		Run("wait 0.5");
		Assert.Equal(MapButtons.GameState.Pause, State);
		// The music button's first child is lit while music plays; both toggles set their volumes
		// to 0.
		Assert.True(Buttons.pause_Music.transform.GetChild(0).renderer.enabled);
		Click("pause/pause_MusicHolder/pause_Music");
		Run("wait 0.3");
		Click("pause/pause_SoundHolder/pause_Sound");
		Run("wait 0.3");
		Assert.Equal(0, PlayerPrefs.GetFloat("musicVolume") + PlayerPrefs.GetFloat("soundVolume"));
		Assert.False(Buttons.music.enabled);
		Assert.False(Buttons.pause_Sound.transform.GetChild(0).renderer.enabled);
		Click("pause/pause_Return");
		Run("wait 0.3");
		Assert.Equal(MapButtons.GameState.Default, State);

		// Escape on the map opens the pause menu again, and the music toggle turns the music back
		// on.
		Run("key Escape");
		Run("wait 0.3");
		Click("pause/pause_MusicHolder/pause_Music");
		Run("wait 0.3");
		Assert.True(Buttons.music.enabled);
		// Exit leaves the map for the title screen.
		Click("pause/pause_Exit");
		string title = Run("wait 0.5");
		Assert.Equal(MapButtons.GameState.TitleScreen, State);
		Assert.Contains("titleScreen_PlayText \"Play\"", title);
	}

	[Fact]
	public void AtSoundVolumeZeroTheMapPlaysNoSound()
	{
		// The volume is saved before the scene starts, so the map reads 0 on load.
		PlayerPrefs.SetFloat("soundVolume", 0);
		// A blocker whose progress and last progress are both 3 opens the all-found popup at
		// start; closing it plays no sound.
		StartMap(("progress", 30), ("blockerLevel", 30), ("blockerProgress", 3), ("lastBlockerProgress", 3));
		Assert.Equal(MapButtons.GameState.AllFound, State);
		Click("allFound/allFound_Close");
		Run("wait 0.5");
		Assert.Empty(Host.Sounds);
	}
}
