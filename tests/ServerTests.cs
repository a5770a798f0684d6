/*
 * Clicks the TestServer scene's buttons and reads its two text areas, or calls Server.Connection
 * coroutines directly, to check the local server's saved data, friends, help, refund codes, DLC
 * and checksums. xUnit builds a fresh instance for each test, so every test starts in a newly
 * loaded scene. Press waits after each click, and Call drains a coroutine at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SignIn;
using UnityEngine;
using Xunit;

/// <summary>The server test screen, and the rules of the local game server behind it.</summary>
public class ServerTests : GameTest
{
	public ServerTests()
	{
		StartScene("TestServer");
	}

	/// <summary>Clicks the button, lets the server answer, and gives the (connection, results) panels.</summary>
	(string info, string result) Press(string button)
	{
		Run("gui " + button);
		// The short wait lets the server's answer reach the panels before they are read.
		Run("wait 0.05");
		// The first text area holds the connection info and the second the results.
		string[] panels = GUI.Controls.Where(c => c.kind == "textarea").Select(c => c.text).ToArray();
		return (panels[0], panels[1]);
	}

	/// <summary>Runs a server call to its end, as StartCoroutine would over the frames.</summary>
	internal static void Call(IEnumerator call) { while (call.MoveNext()) { } }

	[Fact]
	public void SavedGameDataComesBackBySegmentInItsOwnEnvironmentOnly()
	{
		Assert.Equal("SaveGameDataSuccess:\nwasSuccessful: True", Press("Save Game Data").result);
		Assert.StartsWith("GetGameDataSuccess:\ngameData: Header Data (version, etc).\ndateLastSaved: ", Press("Get Header Data").result);
		Assert.Contains("gameData: Public Data (level, score, etc).", Press("Get Public Data").result);
		Assert.Contains("gameData: Private Data (everything else).", Press("Get Private Data").result);

		// The toggle is clicked without Press's wait. The next Press reads Development, where
		// TestPlayer has no save, so only the info panel answers, with transaction NotFound.
		Run("gui Change servers environment");
		var answer = Press("Get Public Data");
		Assert.Contains("(Current: Development)", Run("screen"));
		Assert.Equal("GetGameData: no game saved for TestPlayer\nconnectionStatus: Success\ntransactionStatus: NotFound", answer.info);
		Assert.Equal("", answer.result);
	}

	[Fact]
	public void FriendsPublicDataListsTheFriendsWithASavedGame()
	{
		string result = Press("Get Friends' Public Data").result;
		// Two friends are counted, John then Kevin, each with the public data string of his save.
		Assert.StartsWith("GetFriendsSuccess:\nnumOfFriends: 2\nfacebookID: John\npublicData: level=12;scores=2100,", result);
		Assert.Contains("\nfacebookID: Kevin\npublicData: level=31;", result);
	}

	[Fact]
	public void AHelpRequestGoesToTheFriendsAndTheirHelpComesBack()
	{
		// The Send Help as button is absent at first and is pressed only after a request was
		// fetched.
		Assert.DoesNotContain("Send Help as", Run("screen"));
		Assert.Equal("SendHelpRequestSuccess:\nnumOfFriends: 2", Press("Send Help Request as").result);
		// The request sent with data 10 comes back under TestPlayer's id, and the help answering
		// it comes back from Kevin with the same 10.
		Assert.Equal("GetHelpRequestsSuccess:\nnumOfHelpRequests: 1\nfacebookID: TestPlayer\nrequestData: 10", Press("Get Help Requests as").result);
		Assert.Equal("SendHelpSuccess:\nnumOfFriends: 1", Press("Send Help as").result);
		Assert.Equal("GetHelpSuccess:\nnumOfHelpReceived: 1\nfacebookID: Kevin\nhelpRequestData: 10", Press("Get Help as").result);
		Assert.Equal("DeleteHelpSuccess:\nsuccess: True", Press("Delete Help as").result);
		Assert.Equal("GetHelpSuccess:\nnumOfHelpReceived: 0", Press("Get Help as").result);
		// Kevin's request was answered: helping again helps no one.
		Assert.Equal("SendHelpSuccess:\nnumOfFriends: 0", Press("Send Help as").result);
	}

	[Fact]
	public void ARefundCodeGivesItsRewardOnceAndAnInfiniteCodeShowsItsReward()
	{
		// The first use of CANDY1 is credited with resource type 0 and value 50. A second use is
		// refused as AlreadyExists on the info panel and leaves the results empty.
		Assert.Equal("ValidateRefundSuccess:\nresourceType: 0\nvalue: 50", Press("Request Refund Code").result);
		var again = Press("Request Refund Code");
		Assert.Equal("RequestRefund: code CANDY1 already used\nconnectionStatus: AlreadyExists\ntransactionStatus: Success", again.info);
		Assert.Equal("", again.result);

		// The code is the screen's inspector field.
		Host.Find("TestServer").GetComponent<TestServer>().testRequestRefund = "OPEN45";
		Assert.Equal("ValidateRefundSuccess:\nresourceType: 2\nvalue: level=45", Press("Request Refund Code").result);
	}

	[Fact]
	public void DLCReplacesTheOlderLocalVersionAndThenFindsNothingNewer()
	{
		string dlc = Path.Combine(DataPath, "DLC");
		Directory.CreateDirectory(Path.Combine(dlc, "1.0.0.0"));
		Assert.Equal("GetDLCSuccess:\nnumOfDLCFiles: 1\nDLCVersion: 1.0.0.1\nDLC filename: news.txt\nDLC data: System.Byte[]", Press("Get DLC").result);
		Assert.Equal(new[] { "1.0.0.1" }, Directory.GetDirectories(dlc).Select(Path.GetFileName));
		Assert.StartsWith("Downloadable content 1.0.0.1", File.ReadAllText(Path.Combine(dlc, "1.0.0.1", "news.txt")));

		// A second call finds nothing newer, reports NotFound and leaves the downloaded file in
		// place.
		Assert.Equal("GetDLC: nothing newer than 1.0.0.1\nconnectionStatus: Success\ntransactionStatus: NotFound", Press("Get DLC").info);
		Assert.True(File.Exists(Path.Combine(dlc, "1.0.0.1", "news.txt")));
	}

	[Fact]
	public void CRC32AndMD5AreThoseOfTheTestData()
	{
		Assert.Equal("CRC32: b98e6960\nMD5: 9cd03ef8610e9f3432928dc4f37268ea", Press("Test CRC32 and MD5").info);
	}

	[Fact]
	public void RefundCodesUnknownInfiniteAndAlreadyValidated()
	{
		List<string> status = new List<string>();
		List<string> rewards = new List<string>();
		// Each status is kept as connection/transaction, and each reward as code, infinite flag,
		// type and value, in call order.
		Server.ConnectionInfoCallback onStatus = (c, t, info) => status.Add(c + "/" + t);
		Server.RequestRefundCallback onRequest = (id, code, infinite, type, value) => rewards.Add(code + " " + infinite + " " + type + " " + value);

		Call(Server.Connection.RequestRefund("", "NOPE", onRequest, onStatus));
		Assert.Equal(new[] { "Success/NotFound" }, status);

		// An infinite code is never used up, for anyone (a player who is not logged in has no id).
		Call(Server.Connection.RequestRefund("", "open45", onRequest, onStatus));
		Call(Server.Connection.RequestRefund("Kevin", "OPEN45", onRequest, onStatus));
		Call(Server.Connection.ValidateRefund("Kevin", "OPEN45", 2, "level=45", (t, v) => rewards.Add("valid " + v), onStatus));
		// The lower-case open45 is accepted and echoed as the caller typed it.
		Assert.Equal(new[] { "open45 True 2 level=45", "OPEN45 True 2 level=45", "valid level=45" }, rewards);

		// A one-time code validated once is refused at its second validation, whatever the client claims it is worth.
		rewards.Clear();
		// John's first validation is credited with the server's type 1 and value 20, not his
		// claimed 0 and 9999. Kevin's second adds nothing and ends AlreadyExists/Success.
		Call(Server.Connection.ValidateRefund("John", "LEVELS20", 0, "9999", (t, v) => rewards.Add(t + " " + v), onStatus));
		Call(Server.Connection.ValidateRefund("Kevin", "LEVELS20", 1, "20", (t, v) => rewards.Add(t + " " + v), onStatus));
		Assert.Equal(new[] { "1 20" }, rewards);
		Assert.Equal("AlreadyExists/Success", status.Last());
	}
}
