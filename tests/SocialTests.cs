/*
 * Drives the SocialTestUI and FakeLevelFriendsUI scenes and GameManager's social calls against the
 * local server, with TestPlayer signed in through Facebook. Connect signs in and waits, so the
 * friends and the server's answers are in place before a test asserts. Help reads the help a
 * player has received by draining the server call with ServerTests.Call. The tests cover the
 * friend list and its XML copy, leaderboard pages, help requests in both directions, high-score
 * tables and face atlas slots.
 */
using System.Collections.Generic;
using System.Linq;
using SignIn;
using UnityEngine;
using Xunit;

/// <summary>The social test screens, and GameManager's friends, help and high-score rules on the local server.</summary>
public class SocialTests : GameTest
{
	static GameManager Game { get { return GameManager.Instance; } }

	void Connect()
	{
		Game.SocialConnect(SocialType.FACEBOOK);
		Run("wait 0.05");
	}

	static Dictionary<string, string> Help(string player)
	{
		// Help stays null if the callback never runs; no status callback is given.
		Dictionary<string, string> help = null;
		ServerTests.Call(Server.Connection.GetHelp(player, h => help = h, null));
		return help;
	}

	[Fact]
	public void SocialTestUIConnectsShowsTheFriendsPublishesAndDisconnects()
	{
		StartScene("SocialTestUI");
		Assert.Contains("gui box \"FACEBOOK\"", Run("screen"));
		Run("gui INIT");
		Run("gui CONNECT");
		string screen = Run("wait 0.05");
		// After CONNECT the user's name and id, a picture placeholder and the friends are shown.
		// Publish then makes one post, and the request goes to all four friends in list order.
		Assert.Contains("gui box \"NAME : Terry Player (TestPlayer)\"", screen);
		Assert.Contains("gui box \"[picture of TestPlayer]\"", screen);
		Assert.Contains("gui box \"Mike Green (Mike)\"", screen);
		Run("gui Publish");
		Run("gui Send request");
		Assert.Single(SignInService.Posts);
		Assert.Equal(new[] { "John", "Kevin", "Anna", "Mike" }, SignInService.Requests.Single().to);

		Run("gui DISCONNECT");
		Assert.Contains("gui button \"CONNECT\"", Run("wait 0.05"));
		Assert.Contains("Connected FACEBOOK as Terry Player (TestPlayer)\nFriends: 4\nSocialTestGUI ConnectSuccessCB FACEBOOK\nSocialTestGUI PublishSuccessCB\nSocialTestGUI RequestSuccessCB\nDisconnected FACEBOOK", SocialManager.Instance.LogString);
	}

	[Fact]
	public void SocialTestUISavesTheFriendsToXMLAndShowsThemAgainWithoutConnecting()
	{
		StartScene("SocialTestUI");
		Run("gui INIT");
		Run("gui CONNECT");
		Run("gui To XML");
		Run("gui DISCONNECT");
		// Clearing the sign-in service before reloading means the names shown after Load XML come
		// from the saved file, not from a connection.
		SignInService.Reset();
		Run("load SocialTestUI");
		Run("gui Load XML");
		string screen = Run("wait 0.05");
		Assert.Contains("gui button \"CONNECT AND REFRESH\"", screen);
		Assert.Contains("gui box \"NAME : Terry Player (TestPlayer)\"", screen);
		Assert.Contains("gui box \"Anna Brown (Anna)\"", screen);
	}

	[Fact]
	public void FakeLevelFriendsUIPagesThroughTheLevelsHighScores()
	{
		StartScene("FakeLevelFriendsUI");
		Connect();
		// The screen shows the level before the one last chosen (a static other runs may have set).
		LevelStateMachine.levelIndex = 1;
		Run("load FakeLevelFriendsUI");
		string page1 = Run("wait 0.05");
		// Page 1 of 2 holds three rows, each matched across lines as rank, name, score. The user
		// is rank 4, with score 0, on page 2.
		Assert.Contains("gui textarea \"1 / 2\"", page1);
		foreach (string row in new[] { "\"1\" .*\n.*\"Anna\" .*\n.*\"3200\"", "\"2\" .*\n.*\"John\" .*\n.*\"2100\"", "\"3\" .*\n.*\"Kevin\" .*\n.*\"1800\"" })
			Assert.Matches(row, page1);
		Run("gui >");
		string page2 = Run("wait 0.05");
		Assert.Contains("gui textarea \"2 / 2\"", page2);
		Assert.Matches("\\[picture of TestPlayer\\].*\n.*\"4\" .*\n.*\"Terry\" .*\n.*\"0\"", page2);
		Assert.DoesNotContain("Kevin", page2);
	}

	[Fact]
	public void HelpIsAskedOfFriendsAndOnlyHelpWithTheCurrentBlockerCounts()
	{
		StartScene("SocialTestUI");
		// A one-second refresh lets the later one-second wait poll the server again, which turns
		// HasValidatedRequests from false to true.
		SocialManager.Instance.m_serverRefreshTime = 1;
		Connect();
		Game.ShowHelpRequest(SocialType.FACEBOOK);
		Run("wait 0.05");
		Dictionary<string, string> requests = null;
		ServerTests.Call(Server.Connection.GetHelpRequests("Mike", r => requests = r, null));
		// Mike, a friend, received TestPlayer's request for 30.
		Assert.Equal("30", requests["TestPlayer"]);

		// John answers; Kevin answers an older request of the player's, for level 15.
		ServerTests.Call(Server.Connection.SendHelp("John", requests, n => { }, null));
		ServerTests.Call(Server.Connection.SendHelpRequest("TestPlayer", new[] { "Kevin" }, "15", n => { }, null));
		ServerTests.Call(Server.Connection.SendHelp("Kevin", new Dictionary<string, string> { { "TestPlayer", "15" } }, n => { }, null));
		Assert.False(Game.HasValidatedRequests());
		Run("wait 1");

		Assert.True(Game.HasValidatedRequests());
		string[] ids = new string[3];
		// Only John's help matches the current request of 30; Kevin's was for 15. The ref array
		// comes back replaced by one holding just the counted ids.
		Assert.Equal(1, Game.CountValidatedRequests(ref ids));
		Assert.Equal(new[] { "John" }, ids);
		Game.DeleteValidatedHelpRequests();
		Run("wait 0.05");
		Assert.False(Game.HasValidatedRequests());
		// Deleting clears all help TestPlayer received on the server, Kevin's for 15 as well.
		Assert.Empty(Help("TestPlayer"));
	}

	[Fact]
	public void FriendsAskingForHelpAreShownAndHelped()
	{
		StartScene("SocialTestUI");
		ServerTests.Call(Server.Connection.SendHelpRequest("Stranger", new[] { "TestPlayer" }, "60", n => { }, null));
		// Stranger is not a friend, and before connecting there are no requests to report.
		Assert.False(Game.HasFriendsRequests());
		Connect();

		Assert.True(Game.HasFriendsRequests());
		SocialUserData d1, d2, d3;
		string c1, c2, c3;
		// The three slots are filled in order; unused ones get null data and an empty count.
		Game.GetHelpRequestsData(out d1, out c1, out d2, out c2, out d3, out c3);
		// Kevin's request waits on the local server from the start.
		Assert.Equal(("Kevin", "30", null, "", null, ""), (d1.m_id, c1, d2, c2, d3, c3));

		Game.ValidateHelpRequests();
		// Validating clears the flag at once. The help to Kevin, for 30, reaches the server after
		// the wait, and the non-friend gets none.
		Assert.False(Game.HasFriendsRequests());
		Run("wait 0.05");
		Assert.Equal("30", Help("Kevin")["TestPlayer"]);
		Assert.Empty(Help("Stranger"));
	}

	[Fact]
	public void HighScoresRankTheUserAndFriendsByPageAndFriendsMarkTheirLevel()
	{
		StartScene("SocialTestUI");
		int[] ranks = new int[3], scores = new int[3];
		string[] names = new string[3];
		string f1 = " ", f2 = " ", f3 = " ";
		int count = -1;
		Game.GetHighscoreData2(0, 0, ref f1, ref f2, ref f3, ref ranks, ref scores, ref names, ref count);
		// Before connecting no row is filled: the count is 0, the id slot keeps its blank and the
		// rank is -1.
		Assert.Equal((0, " ", -1), (count, f1, ranks[0]));
		Assert.Equal("", Game.GetFriendIDWithLevelMaxAt(4));

		PlayerProfile.SetProgress(3);
		PlayerProfile.SetStarValue(0, 2, 2100, true);
		Connect();
		// The user's level-0 score of 2100 ties John's, and the user's own id slot shows "-".
		Game.GetHighscoreData2(0, 0, ref f1, ref f2, ref f3, ref ranks, ref scores, ref names, ref count);
		// On John's score the user comes first.
		Assert.Equal(new[] { "Anna", "-", "John" }, new[] { f1, f2, f3 });
		Assert.Equal(new[] { 1, 2, 3 }, ranks);
		Assert.Equal(new[] { "Anna", "Terry", "John" }, names);
		Assert.Equal(4, count);
		Game.GetHighscoreData2(0, 1, ref f1, ref f2, ref f3, ref ranks, ref scores, ref names, ref count);
		Assert.Equal(new[] { "Kevin", " ", " " }, new[] { f1, f2, f3 });
		// Page 1 holds only Kevin, at rank 4; empty slots get a blank id and -1 for rank and
		// score.
		Assert.Equal(new[] { 4, -1, -1 }, ranks);
		Assert.Equal(new[] { 1800, -1, -1 }, scores);
		// Past John's last level only the user and Kevin have scores.
		Game.GetHighscoreData2(11, 0, ref f1, ref f2, ref f3, ref ranks, ref scores, ref names, ref count);
		Assert.Equal((2, "Kevin", "-", " "), (count, f1, f2, f3));

		// GetFriendIDWithLevelMaxAt gives Anna for 4 and John for 11, and an empty string for 3,
		// where no friend matches.
		Assert.Equal(new[] { "Anna", "John", "" }, new[] { 4, 11, 3 }.Select(Game.GetFriendIDWithLevelMaxAt));

		// Connecting saved the user's progress where friends see it.
		Dictionary<string, string> seen = null;
		ServerTests.Call(Server.Connection.GetFriends("John", new[] { "TestPlayer" }, f => seen = f, null));
		// The scores list three values, the first being the 2100 set above.
		Assert.Equal("level=3;scores=2100,0,0", seen["TestPlayer"]);
	}

	[Fact]
	public void TheFaceAtlasDrawsEachFaceFromItsOwnSlot()
	{
		StartScene("SocialTestUI");
		FaceAtlas atlas = SocialManager.Instance.GetComponent<FaceAtlas>();
		Assert.Same(atlas, Game.faceAtlas);
		// Loading starts before connecting, and the half-second wait lets both finish.
		Game.StartCoroutine(atlas.LoadAtlas(null));
		Connect();
		Run("wait 0.5");
		Assert.True(atlas.isAtlasLoaded);
		Assert.Equal("FaceAtlas", atlas.m_material.mainTexture.name);

		// Six faces (the default, the user, four friends) in a 3 x 2 grid.
		Vector2[] Face(string id)
		{
			// Face maps a fresh quad to an id's slot, checks that it shares the atlas material,
			// and returns its corner UVs.
			GameObject quad = TestData.Quad("face", 1);
			atlas.SetMesh(quad, id, true);
			Assert.Same(atlas.m_material, quad.renderer.sharedMaterial);
			return quad.GetComponent<MeshFilter>().mesh.uv;
		}
		// Cells are 1/3 wide and 1/2 tall. An unknown id gets the top-left cell, with corners
		// (0,1), (1/3,1), (0,0.5), (1/3,0.5). TestPlayer's cell starts at u = 1/3 on the top row,
		// and Anna's at u = 1/3, v = 0.5 on the lower row.
		Assert.Equal(new[] { new Vector2(0, 1), new Vector2(1 / 3f, 1), new Vector2(0, 0.5f), new Vector2(1 / 3f, 0.5f) }, Face("unknown"));
		Assert.Equal(new Vector2(1 / 3f, 1), Face("TestPlayer")[0]);
		Assert.Equal(new Vector2(1 / 3f, 0.5f), Face("Anna")[0]);
	}
}
