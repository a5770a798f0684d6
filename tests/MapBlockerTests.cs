/*
 * Drives the map through the clue blocker flow: each test starts the game from a profile of saved
 * key/value pairs, clicks or opens buttons by path and checks the MapButtons game state,
 * PlayerPrefs and the printed screen. AtBlocker and Arrive build the profile and start the map,
 * and Help runs a server coroutine to its end in place. Tests with friends first put help requests
 * and help on the local server, then sign in from the title screen so the map finds them on
 * arrival. Some tests set PlayerProfile fields or the state directly, so the order of those steps
 * matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SignIn;
using UnityEngine;
using Xunit;
using State = MapButtons.GameState;

/// <summary>
/// The map's clue blockers: the blocker popups, the video search, the clue countdown, the clues
/// friends find, the last clue and the next page, the bubbles, and helping friends.
/// </summary>
public class MapBlockerTests : MapTest
{
	// A player at the first blocker (level 30) who has been shown it: clues found, model (0 videos, 1 friends and currency).
	string AtBlocker(int clues, int model, params (string, int)[] more)
	{
		// The four fixed pairs come first and the extra ones after; for example AtBlocker(1, 1,
		// ("premiumCurrency", 5)) gives progress 30, one clue found, model 1 and 5 currency.
		// Setting lastBlockerProgress to the same count as blockerProgress makes the map open the
		// blocker popup at once; ANewBlockerIsIntroducedByTheThoughtAndSpeechBubbles leaves it out
		// and gets the bubbles.
		return Arrive(new[] { ("progress", 30), ("blockerProgress", clues), ("lastBlockerProgress", clues), ("monetizationModel", model) }.Concat(more).ToArray());
	}

	// The map from the title screen, once what it opens has popped in.
	string Arrive(params (string, int)[] profile)
	{
		StartMap(profile);
		// The half second lets the popup the map opens finish appearing before its text is read
		// from the returned screen.
		return Run("wait 0.5");
	}


	/// <summary>
	/// Each child of a clue parent is one clue image, so the index picks the clue and activeSelf
	/// tells whether it is shown.
	/// </summary>
	static bool Shown(Component clueParent, int child) { return clueParent.transform.GetChild(child).gameObject.activeSelf; }
	/// <summary>
	/// Some clue parents are GameObject fields, so this overload passes on their transform, which
	/// is a Component.
	/// </summary>
	static bool Shown(GameObject clueParent, int child) { return Shown(clueParent.transform, child); }

	static Dictionary<string, string> Help(string id)
	{
		Dictionary<string, string> help = null;
		IEnumerator call = Server.Connection.GetHelp(id, h => help = h, null);
		// The coroutine runs to completion with no frames in between; help stays null if its
		// callback never ran.
		while (call.MoveNext()) { }
		return help;
	}

	[Fact]
	public void MapBlockerShowsTheCluesFoundAsksFriendsAndSendsAPlayerWithoutFundsToTheShop()
	{
		// At one clue the skip costs 10, which is more than the 5 currency held, so the skip below
		// cannot be paid.
		string blocker = AtBlocker(1, 1, ("premiumCurrency", 5));
		Assert.Equal(State.MapBlocker, State);
		Assert.Contains("mapBlocker_ContinueSearchText \"Keep searching\"", blocker);
		Assert.Contains("mapBlocker_FacebookText \"Ask friends\"", blocker);
		Assert.Contains("mapBlocker_SkipCost \"10\"", blocker);
		// Only the first clue slot is filled, and there is no Next button while clues are missing.
		Assert.True(Shown(Buttons.mapBlocker_ClueParent1, 0));
		Assert.False(Shown(Buttons.mapBlocker_ClueParent2, 0));
		Assert.True(Buttons.mapBlocker_Item2.gameObject.activeSelf);
		Assert.False(Buttons.mapBlocker_Next.gameObject.activeSelf);

		// Asking friends logs the player in and sends the request to every friend.
		Open("mapBlocker/mapBlocker_Facebook", 1);
		Assert.Equal("TestPlayer", SignInService.User.id);
		// A single request goes out, addressed to all four friends of the signed-in test player.
		Assert.Equal(4, SignInService.Requests.Single().to.Count);

		Open("mapBlocker/mapBlocker_Skip", 1);
		// With too little currency the skip opens the shop, and no clue is granted for it.
		Assert.Equal(State.Currency, State);
		Assert.Equal(1, PlayerPrefs.GetInt("blockerProgress"));
		// Closing the shop returns to the blocker popup rather than to the map.
		Open("currency/currency_Close", 1);
		Assert.Equal(State.MapBlocker, State);
		// Below three clues, closing goes back to the map (model 1: friends and currency only).
		Open("mapBlocker/mapBlocker_Close", 1);
		Assert.Equal(State.Default, State);
	}

	[Fact]
	public void SkipCostsFifteenTenOrFiveAndFindsEveryClue()
	{
		// The skip cost falls by five for each clue found: 10 at one clue in the test above, 5 at
		// the two here.
		AtBlocker(2, 1, ("premiumCurrency", 20), ("nVideosPerClue", 2));
		Assert.Contains("mapBlocker_SkipCost \"5\"", Run("wait 0.1"));
		Open("mapBlocker/mapBlocker_Skip", 1);
		Assert.Equal(State.AllFound, State);
		// The skip charges its price: 20 − 5 leaves 15.
		Assert.Equal(15, PlayerPrefs.GetInt("premiumCurrency"));
		// The skip finds the missing clue too, so the count reaches three and the per-clue video
		// count starts over.
		Assert.Equal(3, PlayerPrefs.GetInt("lastBlockerProgress"));
		Assert.Equal(0, PlayerPrefs.GetInt("nVideosPerClue"));
		// Finding clues by skipping also starts a wait of about a day before the next clue.
		Assert.True(PlayerProfile.nextClue > DateTime.Now.AddHours(23));
	}

	[Fact]
	public void MapBlocker2EarnsCluesWithVideosOnceTheWaitIsOverAndCloses()
	{
		string blocker = AtBlocker(0, 0);
		// Model 0 opens the video version of the blocker instead of the friends-and-currency one.
		Assert.Equal(State.MapBlocker2, State);
		Assert.Contains("mapBlocker2_ContinueSearchText \"Earn clues\"", blocker);
		// No nextClue time was saved, so the timer shows no wait left.
		Assert.Contains("mapBlocker2_TimerText \"00:00:00\"", blocker);
		string videos = Open("mapBlocker2/mapBlocker2_ContinueSearch", 1);
		Assert.Equal(State.WatchVideos, State);
		Assert.Contains("watchVideos_ButtonText \"Watch video\"", videos);
		Open("watchVideos/watchVideos_Close", 1);
		Open("mapBlocker2/mapBlocker2_Close", 1);
		Assert.Equal(State.Default, State);
	}

	[Fact]
	public void NextClueCountsDownTogglesTheReminderAndOpensTheVideosWhenTheWaitEnds()
	{
		// The next clue is saved two hours ahead before the map loads, so continuing opens the
		// countdown instead of the videos.
		SaveDate("nextClue", TimeSpan.FromHours(2));
		AtBlocker(1, 0);
		string countdown = Open("mapBlocker2/mapBlocker2_ContinueSearch", 1);
		Assert.Equal(State.NextClue, State);
		Assert.Contains("nextClue_Title \"Next video in\"", countdown);
		// Only the prefix is checked, since a few seconds pass between saving the date and reading
		// the timer.
		Assert.Contains("nextClue_TimerText \"01:59:5", countdown);
		Assert.False(Buttons.nextClue_NotifyMeTick.enabled);
		Open("nextClue/nextClue_NotifyMe", 1);
		// The reminder tick is stored in PlayerPrefs as well as on the button.
		Assert.True(Buttons.nextClue_NotifyMeTick.enabled);
		Assert.Equal(1, PlayerPrefs.GetInt("notify"));
		Open("nextClue/nextClue_Next", 1);
		Assert.Equal(State.MapBlocker2, State);

		// The countdown leaves by itself when the time comes (the clock is the device's).
		SaveDate("nextClue", TimeSpan.FromSeconds(1));
		// The profile is read again so that PlayerProfile.nextClue takes the one-second date just
		// saved.
		PlayerProfile.Load();
		Open("mapBlocker2/mapBlocker2_ContinueSearch", 1);
		Assert.Equal(State.NextClue, State);
		while (DateTime.Now < PlayerProfile.nextClue) Run("wait 0.1");
		// The loop waits on DateTime.Now because the countdown follows the device clock, not game
		// time; the extra wait gives the state one more frame to switch.
		Run("wait 0.1");
		Assert.Equal(State.WatchVideos, State);
	}

	// The first search at the first blocker always finds a clipboard.
	[Fact]
	public void AVideoLeadsToTheSearchAndTheFirstSearchFindsAClipboard()
	{
		AtBlocker(0, 0);
		Open("mapBlocker2/mapBlocker2_ContinueSearch", 1);
		Open("watchVideos/watchVideos_Play", 1);
		// The music stops while the video plays and starts again once the search opens.
		Assert.False(Buttons.music.isPlaying);
		// Four seconds cover the video and the switch to the search screen.
		string search = Run("wait 4");
		Assert.Equal(State.Searching1, State);
		Assert.True(Buttons.music.isPlaying);
		Assert.Contains("searching1_desc \"Pick a place to search\"", search);
		// Each video watched to its end adds one to the lifetime count.
		Assert.Equal(1, PlayerPrefs.GetInt("nVideosTotal"));

		Open("searching1/searching1_bHolder/searching1_b", 1);
		Assert.Contains("searching2_desc \"Searching the area...\"", Run("wait 0.1"));
		// The search text changes from searching to its result after about 4.3 seconds, and three
		// seconds later the video screen comes back.
		Assert.Contains("searching2_desc \"You found part of a clue!\"", Run("wait 4.3"));
		Assert.Contains("watchVideos_ButtonText \"Watch video\"", Run("wait 3"));
		Assert.Equal(State.WatchVideos, State);
		// The win gives a clipboard rather than a whole clue, so only the first clue slot of the
		// video screen is shown.
		Assert.Equal(1, PlayerPrefs.GetInt("clipboards"));
		Assert.True(Buttons.watchVideos_ClueParent1.activeSelf);
		Assert.False(Buttons.watchVideos_ClueParent2.activeSelf);
	}

	[Fact]
	public void TheThirdClipboardGivesAClueThatTheBlockerShows()
	{
		// Two clipboards already held plus a win make three. Four misses in a row at progress 30
		// make the search a sure win, as SearchChancesFallWithProgressAndEnoughMissesInARowWin
		// shows for progress below 75.
		AtBlocker(1, 0, ("clipboards", 2), ("videoFails", 4));
		Open("mapBlocker2/mapBlocker2_ContinueSearch", 1);
		Open("watchVideos/watchVideos_Play", 1);
		Run("wait 4");
		Open("searching1/searching1_cHolder/searching1_c", 1);
		Run("wait 4.5");
		// A tap ends the search once its result shows.
		string videos = Open("searching2/searching2_title", 1);
		Assert.Contains("watchVideos_ButtonText \"Get clue!\"", videos);
		// The third clipboard turns into a clue, taking the count from 1 to 2, and the miss, video
		// and timer counters start over.
		Assert.Equal(2, PlayerPrefs.GetInt("blockerProgress"));
		Assert.Equal(0, PlayerPrefs.GetInt("videoFails"));
		Assert.Equal(0, PlayerPrefs.GetInt("nVideosPerClue"));
		Assert.True(PlayerProfile.nextClue > DateTime.Now.AddHours(23));

		Open("watchVideos/watchVideos_Play", 1);
		Assert.Equal(State.MapBlocker2, State);
		// The clipboards are used up once the clue is taken, and the blocker shows the new clue in
		// its second slot.
		Assert.Equal(0, PlayerPrefs.GetInt("clipboards"));
		Assert.True(Shown(Buttons.mapBlocker2_ClueParent2, 0));
		// At two clues the skip cost drops to 5.
		Assert.Contains("mapBlocker2_SkipCost \"5\"", Run("wait 0.1"));
	}

	// Each search wins by the chance for the player's level, and surely after enough misses in a row.
	[Fact]
	public void SearchChancesFallWithProgressAndEnoughMissesInARowWin()
	{
		AtBlocker(1, 0);
		// Each of the 400 rounds puts the miss count back and enters Searching2 directly, which
		// draws the result at once. A win sets videoFails to 0, and a miss stores fails + 1, which
		// the else branch checks. The wide ranges leave room for chance in 400 draws.
		Func<int, int, double> wins = (progress, fails) =>
		{
			PlayerProfile.progress = progress;
			int won = 0;
			for (int i = 0; i < 400; i++)
			{
				PlayerProfile.videoFails = fails;
				Buttons.SetState(State.Searching2);
				if (PlayerProfile.videoFails == 0) won++;
				else Assert.Equal(fails + 1, PlayerPrefs.GetInt("videoFails"));
			}
			return won / 400.0;
		};
		Assert.InRange(wins(30, 0), 0.26, 0.40);
		Assert.InRange(wins(105, 0), 0.14, 0.26);
		// Four misses in a row always win at progress 74, but at 75 the chance falls back to the
		// normal one, and five misses are needed.
		Assert.Equal(1, wins(74, 4));
		Assert.InRange(wins(75, 4), 0.17, 0.31);
		Assert.Equal(1, wins(75, 5));
		// Leaves the search state so that no search is left running after the test.
		Buttons.SetState(State.Default);
	}

	[Fact]
	public void WithoutAVideoTheSearchStartsAnywayAndWithoutANetworkAnAlertSaysSo()
	{
		AtBlocker(0, 0);
		Open("mapBlocker2/mapBlocker2_ContinueSearch", 1);
		// The list of ad networks is copied so it can be put back once both alerts have been
		// checked.
		List<AdItem> networks = AdManager.Instance.m_items.ToList();
		AdManager.Instance.m_items.Clear();
		// With no ad network at all the player gets an alert and stays on the video screen.
		Assert.Contains("alert \"\" No internet connection. [0: OK]", Open("watchVideos/watchVideos_Play", 1));
		Run("answer 0");
		Assert.Equal(State.WatchVideos, State);

		// An ad network with nothing to show.
		AdItem empty = new GameObject("NoFill").AddComponent<AdItem>();
		// An initialised network that has no video to show counts as online, so the search starts
		// without a video.
		empty.m_isInit = true;
		AdManager.Instance.m_items.Add(empty);
		Assert.Contains("alert \"\" No video right now. Let's search anyway! [0: OK]", Open("watchVideos/watchVideos_Play", 1));
		Run("answer 0");
		Assert.Equal(State.Searching1, State);
		// The video count still rises when no video was available.
		Assert.Equal(1, PlayerPrefs.GetInt("nVideosTotal"));

		// A video closed before its end counts nothing.
		AdManager.Instance.m_items = networks;
		// The original networks are back, so the next video really plays.
		Run("wait 1");
		Open("searching1/searching1_aHolder/searching1_a", 1);
		// The 7.5 seconds cover the search and its result, after which the video screen returns.
		Run("wait 7.5");
		Assert.Equal(State.WatchVideos, State);
		// Makes the next video close before it ends.
		ChartboostSDK.Chartboost.TestCloseNextVideoEarly();
		Open("watchVideos/watchVideos_Play", 1);
		Run("wait 2");
		Assert.Equal(State.WatchVideos, State);
		// Both counters keep the values they had before, because the early close adds nothing.
		Assert.Equal(1, PlayerPrefs.GetInt("nVideosTotal"));
		Assert.Equal(1, PlayerPrefs.GetInt("nVideosPerClue"));
	}

	[Fact]
	public void AFriendsHelpShowsTheClueTheyFoundWhenThePlayerComesBack()
	{
		// The game starts on the title screen, not the map, so the help can be put on the server
		// before signing in.
		StartTitle(("progress", 30), ("blockerProgress", 0), ("lastBlockerProgress", 0), ("monetizationModel", 1));
		OnServer(Server.Connection.SendHelpRequest("TestPlayer", new[] { "John" }, "30", n => { }, null));
		// The request and the friend's help are both for the blocker at 30, so the help counts.
		OnServer(Server.Connection.SendHelp("John", new Dictionary<string, string> { { "TestPlayer", "30" } }, n => { }, null));
		Open("titleScreen/titleScreen_Facebook", 1);
		Click("titleScreen/titleScreen_Play");
		string clue = Run("wait 1");
		Assert.Equal(State.ClueDiscovered, State);
		Assert.Contains("clueDiscovered_Title \"A friend found a clue!\"", clue);
		Assert.Contains("clueDiscovered_FacebookText \"John\"", clue);
		Assert.Contains("sound: pu_collection", clue);
		Assert.True(Shown(Buttons.clueDiscovered_ClueParent, 0));
		// The friend's help adds one clue, and the popup plays the collection sound.
		Assert.Equal(1, PlayerPrefs.GetInt("blockerProgress"));
		// The help record is used up on the server, so the player has none left to collect.
		Assert.Empty(Help("TestPlayer"));

		Open("clueDiscovered/clueDiscovered_Next", 1);
		Assert.Equal(State.MapBlocker, State);
	}

	// Up to three helpers each give a clue, one popup after another; help with an earlier blocker gives none.
	[Fact]
	public void SeveralHelpersGiveAClueEachAndHelpWithAnotherBlockerCountsForNothing()
	{
		StartTitle(("progress", 45), ("blockerLevel", 45), ("blockerProgress", 0), ("lastBlockerProgress", 0), ("monetizationModel", 1));
		foreach (string friend in new[] { "John", "Kevin", "Anna" })
		{
			// Two friends answer requests for the blocker at 45, and one answers a request for the
			// earlier blocker at 30, which adds no clue.
			OnServer(Server.Connection.SendHelpRequest("TestPlayer", new[] { friend }, friend == "Anna" ? "30" : "45", n => { }, null));
			OnServer(Server.Connection.SendHelp(friend, new Dictionary<string, string> { { "TestPlayer", "" } }, n => { }, null));
		}
		Open("titleScreen/titleScreen_Facebook", 1);
		Click("titleScreen/titleScreen_Play");
		// The popups do not follow the order the help was sent in: the second friend's comes
		// first.
		Assert.Contains("clueDiscovered_FacebookText \"Kevin\"", Run("wait 1"));
		Assert.True(Shown(Buttons.clueDiscovered_ClueParent, 3));
		Click("clueDiscovered/clueDiscovered_Next");
		// Between two popups the state is None while the next one opens.
		Assert.Equal(State.None, State);
		Assert.Contains("clueDiscovered_FacebookText \"John\"", Run("wait 1"));
		// Only the two helpers for the current blocker count, so the clues stop at 2 even after
		// every popup is closed.
		Assert.Equal(2, PlayerPrefs.GetInt("blockerProgress"));
		// The second clue shows a different child of the same clue parent than the first.
		Assert.True(Shown(Buttons.clueDiscovered_ClueParent, 4));
		Open("clueDiscovered/clueDiscovered_Next", 1);
		Assert.Equal(State.MapBlocker, State);
		Assert.Equal(2, PlayerPrefs.GetInt("blockerProgress"));
	}

	[Fact]
	public void AllCluesFoundPlaysTheCollectionSoundsShowsTheNextCharacterAndOpensTheNextPage()
	{
		string found = AtBlocker(3, 0);
		Assert.Equal(State.AllFound, State);
		Assert.Contains("allFound_Title \"All clues found!\"", found);
		Assert.Contains("allFound_CharacterText \"THE GARDENER has seen her!\"", found);
		Host.Sound[] collected = Host.Sounds.Where(s => s.clip == "pu_collection").ToArray();
		// The first sound is the reference, and the other two come 0.3 s and 0.6 s after it.
		Assert.Equal(new[] { 0.3, 0.6 }, collected.Skip(1).Select(s => Math.Round(s.time - collected[0].time, 2)));
		// Each sound plays on its own source, so none cuts off another.
		Assert.Equal(3, collected.Select(s => s.source).Distinct().Count());
		AnimationManager character = Buttons.allFound_animations[0].transform.GetChild(0).GetComponent<AnimationManager>();
		Assert.True(character.isPlaying && character.gameObject.activeInHierarchy);
		Assert.True(new[] { Buttons.allFound_ClueParent1, Buttons.allFound_ClueParent2, Buttons.allFound_ClueParent3 }.All(p => Shown(p, 0)));

		Click("allFound/allFound_Next");
		Assert.Equal(State.Default, State);
		// Next moves the player past the blocker level and sets up the blocker at 45. A
		// blockerProgress of -1 means its clue search has not started.
		Assert.Equal(31, PlayerPrefs.GetInt("progress"));
		Assert.Equal(45, PlayerPrefs.GetInt("blockerLevel"));
		Assert.Equal(-1, PlayerPrefs.GetInt("blockerProgress"));
		Assert.True(PlayerProfile.mapBlockerCleared);
		// Two seconds later the map shows the next page of levels.
		Assert.Contains("default_nextText \"46 - 60\"", Run("wait 2"));
	}

	// Blockers at odd levels use the second bubbles (the first ones after a half-second delay).
	[Fact]
	public void ANewBlockerIsIntroducedByTheThoughtAndSpeechBubbles()
	{
		// lastBlockerProgress is not in this profile, so the new blocker is introduced by bubbles
		// before its popup.
		Arrive(("progress", 45), ("blockerLevel", 45), ("blockerProgress", 0), ("monetizationModel", 1));
		Assert.Equal(State.ThoughtBubble, State);
		// Level 45 is odd, so the second thought bubble is used.
		Assert.True(Buttons.thoughtBubble2.activeSelf);
		Assert.False(Buttons.thoughtBubble.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("lastBlockerProgress"));
		Click("map/default_Play");
		string speech = Run("wait 1");
		Assert.Contains("speechBubble_Text2 \"Let's ask around. Someone must have seen her.\"", speech);
		// The second speech bubble is used here as well, and the first stays hidden.
		Assert.False(Buttons.speechBubble.activeSelf);
		Open("map/default_Play", 1);
		Assert.Equal(State.MapBlocker, State);
	}

	// The last level has no blocker: its bubble, a second one, then the map.
	[Fact]
	public void TheLastLevelsBubblesEndOnTheMap()
	{
		// No monetization model is given, and the level is the last one, so only the bubbles
		// follow.
		Arrive(("progress", 510), ("blockerLevel", 510), ("blockerProgress", 0));
		Click("map/default_Play");
		Assert.Contains("speechBubble_Text \"Home at last... is she here?\"", Run("wait 1"));
		Click("map/default_Play");
		// The first bubble is closing and the second has not opened yet.
		Assert.Equal(State.None, State);
		Assert.Contains("speechBubble_Text \"You found her! Thank you for playing. More levels soon!\"", Run("wait 1"));
		Open("map/default_Play", 1);
		Assert.Equal(State.Default, State);
	}

	[Fact]
	public void FriendsAskingForHelpAreShownAndHelpGoesToThemThroughTheServer()
	{
		// Kevin's request for the blocker at 30 waits on the local server from the start.
		StartTitle(("progress", 12));
		Open("titleScreen/titleScreen_Facebook", 1);
		Click("titleScreen/titleScreen_Play");
		string help = Run("wait 1");
		Assert.Equal(State.HelpFriends, State);
		Assert.Contains("helpFriends_Title \"Help your friends!\"", help);
		Assert.Contains("helpFriends_Name1 \"Kevin\"", help);
		// Only one friend is asking, so the second row stays hidden.
		Assert.False(Buttons.helpFriends_GO2.activeSelf);
		// One of the three clues of the blocker at 30.
		Assert.Equal(1, Enumerable.Range(0, 3).Count(i => Shown(Buttons.helpFriends_Clue1, i)));

		Open("helpFriends/helpFriends_Help", 1);
		Assert.Equal(State.Default, State);
		// Helping stores the blocker level on the server under the friend's record, keyed by the
		// player's id.
		Assert.Equal("30", Help("Kevin")["TestPlayer"]);
		// No requests are left once the help has been sent.
		Assert.False(GameManager.Instance.HasFriendsRequests());
	}

	// Arriving from the title: a friend's clue first, then friends' requests, then the blocker.
	[Fact]
	public void ArrivingOnTheMapAFriendsClueComesBeforeRequestsAndRequestsBeforeTheBlocker()
	{
		StartTitle(("progress", 30), ("blockerProgress", 0), ("lastBlockerProgress", 0));
		OnServer(Server.Connection.SendHelpRequest("TestPlayer", new[] { "John" }, "30", n => { }, null));
		OnServer(Server.Connection.SendHelp("John", new Dictionary<string, string> { { "TestPlayer", "" } }, n => { }, null));
		Open("titleScreen/titleScreen_Facebook", 1);
		Click("titleScreen/titleScreen_Play");
		Run("wait 1");
		// A friend's clue is handled first, before any request.
		Assert.Equal(State.ClueDiscovered, State);

		// Each return to the title screen waits briefly so the screen is in place before Play is
		// clicked.
		Buttons.SetState(State.TitleScreen);
		Run("wait 0.3");
		Click("titleScreen/titleScreen_Play");
		Run("wait 1");
		// The second arrival shows the friends' requests.
		Assert.Equal(State.HelpFriends, State);
		Open("helpFriends/helpFriends_Help", 1);

		Buttons.SetState(State.TitleScreen);
		Run("wait 0.3");
		Click("titleScreen/titleScreen_Play");
		Run("wait 1");
		// No model is set, so it is 0, and the blocker that follows is the video version.
		Assert.Equal(State.MapBlocker2, State);
	}
}
