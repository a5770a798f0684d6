/*
 * Test harness that fires each Server.Connection request from a button and shows the outcome in
 * two text panes. Each button starts its request as a coroutine with two callbacks: a success
 * callback that writes its data to debugResultsInfo, and the shared GetConnectionInfo, which
 * writes the statuses to debugConnectionInfo and clears the results on any failure. Some flows
 * chain. Get Help Requests fills testHelpRequests, which enables Send Help, and a non-infinite
 * refund code triggers a second ValidateRefund request. Get DLC reports the single locally stored
 * version folder, and GetDLCSuccess replaces all stored version folders with the downloaded files,
 * kept inside the DLC folder.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using ServerNamespace.Server;

public class TestServer : MonoBehaviour
{
	/// <summary>
	/// Button rectangles are computed once in Start from Screen.width, so they do not follow later
	/// screen resizes.
	/// </summary>
	private Rect changeServers;
	private Rect CRC32andMD5;
	private Rect saveGameDataRect;
	private Rect getHeaderDataRect;
	private Rect getPublicDataRect;
	private Rect getPrivateDataRect;
	private Rect getFriendsPublicDataRect;
	private Rect sendHelpRequestRect;
	private Rect getHelpRequestsRect;
	private Rect sendHelpRect;
	private Rect getHelpRect;
	private Rect deleteHelpRect;
	private Rect requestRefundRect;
	private Rect getDLCRect;
	
	private Rect debugConnectionInfoRect;
	private Rect debugResultsInfoRect;
	
	
	/// <summary>
	/// Inspector-editable values fed into the requests as the acting player, level and data
	/// payloads.
	/// </summary>
	public string testPlayerID = "TestPlayer";
	public int testLevel = 10;
	public string testHeaderData = "Header Data (version, etc).";
	public string testPublicData = "Public Data (level, score, etc).";
	public string testPrivateData = "Private Data (everything else).";
	/// <summary>
	/// This comma-separated list is split into an ID array for Get Friends and Send Help Request;
	/// no trimming is applied, so spaces around commas stay in the IDs.
	/// </summary>
	public string testGetFriendsList = "John,Kevin";
	/// <summary>
	/// Second player identity, used by Get Help Requests and Send Help, while the other help
	/// actions use testPlayerID.
	/// </summary>
	public string testGetHelpRequestsAs = "Kevin";
	public string testRequestRefund = "CANDY1";
	
	/// <summary>
	/// Text shown in the left and right panes; each callback replaces it rather than appending to
	/// it.
	/// </summary>
	private string debugConnectionInfo = string.Empty;
	private string debugResultsInfo = string.Empty;
	
	/// <summary>
	/// Help requests last returned by GetHelpRequestsSuccess and sent back as-is by Send Help; that
	/// button is drawn only while this holds entries.
	/// </summary>
	Dictionary<string,string> testHelpRequests;

	
	void Start()
	{
		// Created here so the Count check in OnGUI works before any request has completed.
		testHelpRequests = new Dictionary<string,string>();
		
		// The buttons form a grid of 60 px rows every 80 px (y = 20, 100, 180, 260, 340). On an
		// 800 px screen, quarter-width buttons are 180 wide at x = 10, 210, 410, 610. The five
		// help buttons use fifths: 140 wide at x = 10, 170, 330, 490, 650.
		changeServers = new Rect(10,     20, Screen.width*0.25f - 20, 60);
		CRC32andMD5   = new Rect(10 + Screen.width*0.25f, 20, Screen.width*0.25f - 20, 60);
		saveGameDataRect = new Rect(10,100,Screen.width*0.25f - 20,60);
		getHeaderDataRect = new Rect(10,180,Screen.width*0.25f - 20,60);
		getPublicDataRect = new Rect(10 + Screen.width*0.25f, 180, Screen.width*0.25f - 20, 60);
		getPrivateDataRect = new Rect(10 + Screen.width*0.5f, 180, Screen.width*0.25f - 20, 60);
		getFriendsPublicDataRect = new Rect(10 + Screen.width*0.75f, 180, Screen.width*0.25f - 20, 60);
		sendHelpRequestRect = new Rect(10, 260, Screen.width*0.2f - 20, 60);
		getHelpRequestsRect = new Rect(10 + Screen.width*0.2f, 260, Screen.width*0.2f - 20, 60);
		sendHelpRect = new Rect(10 + Screen.width*0.4f, 260, Screen.width*0.2f - 20, 60);
		getHelpRect = new Rect(10 + Screen.width*0.6f, 260, Screen.width*0.2f - 20, 60);
		deleteHelpRect = new Rect(10 + Screen.width*0.8f, 260, Screen.width*0.2f - 20, 60);
		requestRefundRect = new Rect(10, 340, Screen.width*0.25f - 20, 60);
		getDLCRect = new Rect(10 + Screen.width*0.5f, 340, Screen.width*0.25f - 20, 60);
		
		// Two half-width panes, 360 px tall, below the buttons: connection status on the left,
		// request results on the right.
		debugConnectionInfoRect	  = new Rect(10, 420, Screen.width*0.5f - 20, 360);
		debugResultsInfoRect = new Rect(10 + Screen.width*0.5f, 420, Screen.width*0.5f - 20, 360);
	}
	
	void OnGUI()
	{
		if(GUI.Button(changeServers, "Change servers environment\n(Current: " + Server.Connection.Environment + ")"))
		{
			// Toggles between the two environments; any value other than Production switches to
			// Production.
			if(Server.Connection.Environment == Server.ServersEnvironment.Production)
			{
				Server.Connection.Environment = Server.ServersEnvironment.Development;
			}
			else
			{
				Server.Connection.Environment = Server.ServersEnvironment.Production;
			}
		}
		
		// Sends the three test segments concatenated into one string; the label marks this test as
		// meant for the Development environment.
		if(GUI.Button(CRC32andMD5, "Test CRC32 and MD5" + "\n(" + Server.ServersEnvironment.Development + " only)"))
		{
			StartCoroutine(Server.Connection.TestCRC32andMD5(testHeaderData + testPublicData + testPrivateData, TestCRC32andMD5Success));
		}
		
		if(GUI.Button(saveGameDataRect, "Save Game Data"))
		{
			StartCoroutine(Server.Connection.SaveGameData(testPlayerID, testLevel, testHeaderData, testPublicData, testPrivateData, true, SaveGameDataSuccess, GetConnectionInfo));
		}
		
		if(GUI.Button(getHeaderDataRect, "Get Header Data"))
		{
			// Each Get button asks for one data segment of the trimmed player ID, and all three
			// share one result callback.
			StartCoroutine(Server.Connection.GetGameData(testPlayerID.Trim(), Server.DataSegments.HeaderData, true, GetGameDataSuccess, GetConnectionInfo));
		}
		
		if(GUI.Button(getPublicDataRect, "Get Public Data"))
		{
			StartCoroutine(Server.Connection.GetGameData(testPlayerID.Trim(), Server.DataSegments.PublicData, true, GetGameDataSuccess, GetConnectionInfo));
		}
		
		if(GUI.Button(getPrivateDataRect, "Get Private Data"))
		{
			StartCoroutine(Server.Connection.GetGameData(testPlayerID.Trim(), Server.DataSegments.PrivateData, true, GetGameDataSuccess, GetConnectionInfo));
		}
		
		if(GUI.Button(getFriendsPublicDataRect, "Get Friends' Public Data"))
		{
			string[] testFacebookIDs = testGetFriendsList.Split(',');
			StartCoroutine(Server.Connection.GetFriends(testPlayerID, testFacebookIDs, GetFriendsSuccess, GetConnectionInfo));
		}
		
		if(GUI.Button(sendHelpRequestRect, "Send Help Request as:\n" + testPlayerID))
		{
			string[] testFacebookIDs = testGetFriendsList.Split(',');
			StartCoroutine(Server.Connection.SendHelpRequest(testPlayerID, testFacebookIDs, testLevel.ToString(), SendHelpRequestSuccess, GetConnectionInfo));
		}
		
		if(GUI.Button(getHelpRequestsRect, "Get Help Requests as:\n" + testGetHelpRequestsAs))
		{
			StartCoroutine(Server.Connection.GetHelpRequests(testGetHelpRequestsAs, GetHelpRequestsSuccess, GetConnectionInfo));
		}
		
		// The short-circuit keeps the button hidden until a Get Help Requests call has returned at
		// least one request.
		if(testHelpRequests.Count > 0 && GUI.Button(sendHelpRect, "Send Help as:\n" + testGetHelpRequestsAs))
		{
			StartCoroutine(Server.Connection.SendHelp(testGetHelpRequestsAs, testHelpRequests, SendHelpSuccess, GetConnectionInfo));
		}
		
		if(GUI.Button(getHelpRect, "Get Help as:\n" + testPlayerID))
		{
			StartCoroutine(Server.Connection.GetHelp(testPlayerID, GetHelpSuccess, GetConnectionInfo));
		}
		
		if(GUI.Button(deleteHelpRect, "Delete Help as:\n" + testPlayerID))
		{
			StartCoroutine(Server.Connection.DeleteHelp(testPlayerID, DeleteHelpSuccess, GetConnectionInfo));
		}
		
		if(GUI.Button(requestRefundRect, "Request Refund Code:\n" + testRequestRefund))
		{
			StartCoroutine(Server.Connection.RequestRefund(testPlayerID, testRequestRefund, RequestRefundSuccess, GetConnectionInfo));
		}
		
		if(GUI.Button(getDLCRect, "Get DLC"))
		{
			// Trying to inject a DLC version we already have locally
			string DLCVersionTest = string.Empty;
			
			// Local DLC root, persistentDataPath/DLC/, with a trailing separator so names can be
			// appended directly.
			string documentsPath = Application.persistentDataPath + Path.DirectorySeparatorChar + "DLC" + Path.DirectorySeparatorChar;
			try
	        {
            	DirectoryInfo di = new DirectoryInfo(documentsPath);
        		// Looks for version folders named Server.Connection.Version followed by a dot and
        		// any suffix. Only a single match is reported; with zero or several matches, an
        		// empty version is sent.
        		DirectoryInfo[] directories = di.GetDirectories(Server.Connection.Version + ".*");
	        	if(directories.Length == 1)
	        	{
                    DLCVersionTest = directories[0].Name;
        		}
			}
		    catch (System.Exception ex)
		    {
				// Errors here, such as the DLC folder not existing yet, are logged, and the
				// request still goes out with an empty version.
				Debug.Log( "Error: " + ex.Message);
	        }
			
			StartCoroutine( Server.Connection.GetDLC(
				testPlayerID, 
				DLCVersionTest, 
				false,
				GetDLCSuccess,
				GetConnectionInfo
			) );
		}
		
		// Both panes are redrawn every frame from the two strings the callbacks update.
		GUI.TextArea(debugConnectionInfoRect, debugConnectionInfo);
		GUI.TextArea(debugResultsInfoRect, debugResultsInfo);
	}
	
	/// <summary>
	/// Failure callback shared by every request. It logs and shows the connection info and both
	/// statuses, and clears the results pane unless both statuses are Success, so an older result
	/// does not sit next to a failure.
	/// </summary>
	private void GetConnectionInfo(Server.ConnectionStatus connectionStatus, Server.TransactionStatus transactionStatus, string connectionInfo = "")
	{
		Debug.Log(connectionInfo);
		Debug.Log("connectionStatus: " + connectionStatus);
		Debug.Log("transactionStatus: " + transactionStatus);
		
		debugConnectionInfo = connectionInfo + "\nconnectionStatus: " + connectionStatus + "\ntransactionStatus: " + transactionStatus;
		if(connectionStatus != Server.ConnectionStatus.Success || transactionStatus != Server.TransactionStatus.Success)
		{
			debugResultsInfo = string.Empty;
		}
	}
	
	/// <summary>
	/// Puts the checksum result in the connection pane and clears the results pane.
	/// </summary>
	private void TestCRC32andMD5Success(string result)
	{
		debugConnectionInfo = result;
		debugResultsInfo = string.Empty;
	}
	
	private void SaveGameDataSuccess(bool wasSuccessful)
	{
		Debug.Log("SaveGameDataSuccess:");
		Debug.Log("wasSuccessful: " + wasSuccessful);
		
		debugResultsInfo = "SaveGameDataSuccess:" + "\n" +
						   "wasSuccessful: " + wasSuccessful;
	}
	
	/// <summary>
	/// dateLastSaved is 0 when the caller omits it.
	/// </summary>
	private void GetGameDataSuccess(string gameData, System.UInt32 dateLastSaved = 0)
	{
		Debug.Log("GetGameDataSuccess:");
		Debug.Log("gameData: " + gameData);
		Debug.Log("dateLastSaved: " + dateLastSaved);
		
		debugResultsInfo = "GetGameDataSuccess:" + "\n" +
						   "gameData: " + gameData + "\n" + 
						   "dateLastSaved: " + dateLastSaved;
	}
	
	private void GetFriendsSuccess(Dictionary<string, string> friends)
	{
		Debug.Log("GetFriendsSuccess:");
		Debug.Log("numOfFriends: " + friends.Count);
		
		string friendsInfo = string.Empty;
		// Appends a two-line entry per friend after the count line.
		foreach (KeyValuePair<string,string> pair in friends)
		{
			Debug.Log("facebookID: " + pair.Key);
			Debug.Log("publicData: " + pair.Value);
			
			friendsInfo += "\n" + 
						   "facebookID: " + pair.Key + "\n" +
						   "publicData: " + pair.Value;
		}
		
		debugResultsInfo = "GetFriendsSuccess:" + "\n" +
						   "numOfFriends: " + friends.Count + friendsInfo;
	}
	
	private void SendHelpRequestSuccess(ushort numOfFriends)
	{
		Debug.Log("SendHelpRequestSuccess:");
		Debug.Log("numOfFriends: " + numOfFriends);
		
		debugResultsInfo = "SendHelpRequestSuccess:" + "\n" +
						   "numOfFriends: " + numOfFriends;
	}
	
	private void GetHelpRequestsSuccess(Dictionary<string, string> helpRequests)
	{
		Debug.Log("GetHelpRequestsSuccess:");
		Debug.Log("numOfHelpRequests: " + helpRequests.Count);
		
		string helpRequestsInfo = string.Empty;
		foreach (KeyValuePair<string,string> pair in helpRequests)
		{
			Debug.Log("facebookID: " + pair.Key);
			Debug.Log("requestData: " + pair.Value);
			
			helpRequestsInfo += "\n" + 
							    "facebookID: " + pair.Key + "\n" +
							    "requestData: " + pair.Value;
		}
		debugResultsInfo = "GetHelpRequestsSuccess:" + "\n" +
						   "numOfHelpRequests: " + helpRequests.Count + helpRequestsInfo;
		
		// Keeps the received requests so Send Help can answer them; the button in OnGUI appears
		// once this holds entries.
		testHelpRequests = helpRequests;
	}
	
	private void SendHelpSuccess(ushort numOfFriends)
	{
		Debug.Log("SendHelpSuccess:");
		Debug.Log("numOfFriends: " + numOfFriends);
		
		debugResultsInfo = "SendHelpSuccess:" + "\n" +
						   "numOfFriends: " + numOfFriends;
	}
	
	private void GetHelpSuccess(Dictionary<string, string> helpRequests)
	{
		Debug.Log("GetHelpSuccess:");
		Debug.Log("numOfHelpReceived: " + helpRequests.Count);
		
		string helpRequestsInfo = string.Empty;
		foreach (KeyValuePair<string,string> pair in helpRequests)
		{
			Debug.Log("facebookID: " + pair.Key);
			Debug.Log("helpRequestData: " + pair.Value);
			
			helpRequestsInfo += "\n" + 
							    "facebookID: " + pair.Key + "\n" +
							    "helpRequestData: " + pair.Value;
		}
		debugResultsInfo = "GetHelpSuccess:" + "\n" +
						   "numOfHelpReceived: " + helpRequests.Count + helpRequestsInfo;
	}
	
	private void DeleteHelpSuccess(bool success)
	{
		Debug.Log("DeleteHelpSuccess:");
		Debug.Log("success: " + success);
		
		debugResultsInfo = "DeleteHelpSuccess:" + "\n" +
						   "success: " + success;
	}
	
	private void RequestRefundSuccess(string playerID, string refundCode, bool infiniteCode, byte resourceType, string value)
	{
		Debug.Log("RequestRefundSuccess:");
		Debug.Log("infiniteCode: " + infiniteCode);
		debugResultsInfo = "RequestRefundSuccess:" + "\n" +
						   "infiniteCode: " + infiniteCode;
		
		// An infinite code is treated as already valid and reported directly. Otherwise a
		// ValidateRefund request for the same player and code must succeed before
		// ValidateRefundSuccess shows the resource.
		if(infiniteCode)
		{
			ValidateRefundSuccess(resourceType, value);
		}
		else
		{
			StartCoroutine(Server.Connection.ValidateRefund(playerID, refundCode, resourceType, value, ValidateRefundSuccess, GetConnectionInfo));
		}
	}
	
	/// <summary>
	/// Reached either directly for infinite codes or as the ValidateRefund success callback; shows
	/// the resource type and value.
	/// </summary>
	private void ValidateRefundSuccess(byte resourceType, string value)
	{
		Debug.Log("ValidateRefundSuccess:");
		Debug.Log("resourceType: " + resourceType);
		Debug.Log("value: " + value);
		
		debugResultsInfo = "ValidateRefundSuccess:" + "\n" +
						   "resourceType: " + resourceType + "\n" +
						   "value: " + value;
	}
	
	private void GetDLCSuccess(string DLCVersion, Dictionary<string, byte[]> DLCFiles)
	{
		Debug.Log("GetDLCSuccess:");
		Debug.Log("numOfDLCFiles: " + DLCFiles.Count);
		
		// The version line comes first, then two lines per file.
		string DLCInfo = "\n" + "DLCVersion: " + DLCVersion;
		foreach (KeyValuePair<string,byte[]> pair in DLCFiles)
		{
			Debug.Log("DLC filename: " + pair.Key);
			Debug.Log("DLC data: " + pair.Value);
			
			DLCInfo += "\n" + 
					   "DLC filename: " + pair.Key + "\n" + 
					   "DLC data: " + pair.Value;
		}
		debugResultsInfo = "GetDLCSuccess:" + "\n" +
						   "numOfDLCFiles: " + DLCFiles.Count + DLCInfo;
		
		// Same DLC root that the Get DLC button scans.
		string documentsPath = Application.persistentDataPath + Path.DirectorySeparatorChar + "DLC" + Path.DirectorySeparatorChar;
		try
        {
           	// Created on the first download so the directory listing below does not fail.
           	if(!Directory.Exists(documentsPath))
           	{
           		Directory.CreateDirectory(documentsPath);
           	}
			
			DirectoryInfo di = new DirectoryInfo(documentsPath);
			DirectoryInfo[] directories = di.GetDirectories();
			
            // Every existing version folder is removed before writing, leaving only the new one;
            // this keeps the single-match lookup in the Get DLC button unambiguous.
            foreach (DirectoryInfo d in directories)
			{
				d.Delete(true);
			}
			
			foreach (KeyValuePair<string,byte[]> pair in DLCFiles)
			{
				string name = pair.Key;
				byte[] data = pair.Value;
				
            	// Files go into a folder named after the received version inside the DLC root.
            	string specificDocumentsPath = di + DLCVersion + Path.DirectorySeparatorChar;
				string filePath = specificDocumentsPath + name;
				// Both the version and the file name arrive through the GetDLC callback, so either
				// could contain separators or "..". Any resolved path outside its parent is
				// skipped; a version of "../x", for example, resolves outside the DLC root and is
				// rejected.
				if(!IsInsideFolder(documentsPath, specificDocumentsPath) || !IsInsideFolder(specificDocumentsPath, filePath))
				{
					Debug.Log( "Error: DLC file path outside of DLC folder: " + filePath);
					continue;
				}
				// CreateDirectory does nothing when the folder already exists, so it can run for
				// every file.
				Directory.CreateDirectory(specificDocumentsPath);
				using(FileStream fs = File.Open(filePath, FileMode.OpenOrCreate))
				{
					fs.Write(data, 0, data.Length);
				}
			}
        }
	    catch (System.Exception ex)
	    {
			// Any IO failure ends the whole write loop; files already written stay on disk.
			Debug.Log( "Error: " + ex.Message);
        }
	}
	
	/// <summary>
	/// Normalizes both paths with GetFullPath, resolving ".." and relative parts, and appends one
	/// separator to each so whole folder names are compared. "/d/DLC/1.0/" starts with "/d/DLC/"
	/// and passes, while "/d/DLCX/" fails, as does "/d/DLC/../x", which becomes "/d/x/". A path
	/// equal to the folder itself passes; the ordinal comparison is case-sensitive.
	/// </summary>
	private static bool IsInsideFolder(string folder, string path)
	{
		string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
		string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
		return fullPath.StartsWith(fullFolder, System.StringComparison.Ordinal);
	}
}
