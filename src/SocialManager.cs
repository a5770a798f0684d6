using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SignIn;

/// <summary>
/// The player's social network (FACEBOOK, through its SDK): initialises it, connects and disconnects,
/// keeps the user's and friends' data with their pictures, publishes on the wall and sends requests
/// to friends. While connected it fetches from the game server, again every m_serverRefreshTime
/// seconds, what the friends' devices saved there (their progress and scores), the friends asking the
/// user for help and the help friends gave. The user and friends can be saved to an XML file and
/// loaded back, so the social screens can be tried without connecting. It manages the FaceAtlas
/// beside it.
/// </summary>
public class SocialManager : Manager<FaceAtlas>
{
	const string XML_FILE = "SocialData.xml";
	
	SocialUserData m_user;
	Dictionary<string, SocialUserData> m_friends = new Dictionary<string, SocialUserData>();
	bool m_loadFromXML = false;
	
	/// <summary>Seconds between two fetches from the game server while connected.</summary>
	public float m_serverRefreshTime = 60f;
	
	// What the game server last gave for the user: the friends' public data, the friends asking for
	// help (requester → request data) and the help friends gave (helper → data).
	List<FriendPlayerData> m_friendsData = new List<FriendPlayerData>();
	Dictionary<string, string> m_helpRequests = new Dictionary<string, string>();
	Dictionary<string, string> m_helpReceived = new Dictionary<string, string>();
	IEnumerator m_refresh;
	
	public static SocialManager Instance {
		get {
			return instance as SocialManager;
		}
	}
	
	/// <summary>True while the user and friends shown are the ones loaded from the XML file.</summary>
	public bool LoadFromXML { get { return m_loadFromXML; } }
	
	public bool IsInit(SocialType type)
	{
		return SignInService.IsInitialized;
	}
	
	public bool IsConnected(SocialType type)
	{
		return SignInService.User != null;
	}
	
	public void Initialize(SocialType type, Action<SocialType> onSuccess, Action<SocialType, string> onFail)
	{
		Log("Initialize " + type);
		SignInService.Init(() => { if (onSuccess != null) onSuccess(type); });
	}
	
	/// <summary>Logs the user in (initialising first if needed) and fetches the friends.</summary>
	public void Connect(SocialType type, Action<SocialType> onSuccess, Action<SocialType, string> onFail)
	{
		if (!IsInit(type))
			SignInService.Init(null);
		SignInService.Login(account =>
		{
			m_user = new SocialUserData(account.id, account.firstName, account.lastName, account.picture);
			m_loadFromXML = false;
			Log("Connected " + type + " as " + m_user.GetInfoString());
			SignInService.GetFriends(SetFriends, error => Log("Friends of " + type + " failed: " + error));
			if (m_refresh != null) StopCoroutine(m_refresh);
			m_refresh = RefreshFromServer(type);
			StartCoroutine(m_refresh);
			if (onSuccess != null) onSuccess(type);
		},
		error =>
		{
			Log("Connect " + type + " failed: " + error);
			if (onFail != null) onFail(type, error);
		});
	}
	
	/// <summary>
	/// Logs out and forgets what the game server gave. The user's and friends' data stay as they were
	/// until a connect or a load replaces them.
	/// </summary>
	public void Disconnect(SocialType type)
	{
		SignInService.Logout();
		m_friendsData.Clear();
		m_helpRequests.Clear();
		m_helpReceived.Clear();
		Log("Disconnected " + type);
	}
	
	IEnumerator RefreshFromServer(SocialType type)
	{
		while (IsConnected(type))
		{
			string id = GetUserID(type);
			StartCoroutine(Server.Connection.GetFriends(id, m_friends.Keys.ToArray(), friends => m_friendsData = friends.Select(pair => FriendPlayerData.Parse(pair.Key, pair.Value)).ToList(), LogServerStatus));
			StartCoroutine(Server.Connection.GetHelpRequests(id, requests => m_helpRequests = requests, LogServerStatus));
			StartCoroutine(Server.Connection.GetHelp(id, help => m_helpReceived = help, LogServerStatus));
			yield return new WaitForSeconds(m_serverRefreshTime);
		}
		m_refresh = null;
	}
	
	/// <summary>Logs a game server call that failed.</summary>
	public void LogServerStatus(Server.ConnectionStatus connectionStatus, Server.TransactionStatus transactionStatus, string connectionInfo)
	{
		Log("Server: " + connectionStatus + ", " + transactionStatus + ": " + connectionInfo);
	}
	
	/// <summary>The friends' public data on the game server (the friends who have saved a game there).</summary>
	public List<FriendPlayerData> FriendsData { get { return m_friendsData; } }
	
	/// <summary>The friends asking the user for help: requester → the request's data.</summary>
	public Dictionary<string, string> HelpRequests { get { return m_helpRequests; } }
	
	/// <summary>The help friends gave the user: helper → the data of the request answered.</summary>
	public Dictionary<string, string> HelpReceived { get { return m_helpReceived; } }
	
	void SetFriends(List<Account> friends)
	{
		m_friends.Clear();
		foreach (Account friend in friends)
			m_friends[friend.id] = new SocialUserData(friend.id, friend.firstName, friend.lastName, friend.picture);
		Log("Friends: " + m_friends.Count);
	}
	
	public void GetFriendsRequest(SocialType type, Action<bool> onSuccess, Action<string> onFail)
	{
		SignInService.GetFriends(friends => { SetFriends(friends); onSuccess(false); }, onFail);
	}
	
	public void PublishOnWall(SocialType type, SocialPublishData data, Action<bool> onSuccess, Action<string> onFail)
	{
		SignInService.Publish(data != null ? data.m_message : string.Empty, () => onSuccess(false), onFail);
	}
	
	/// <summary>Sends a request to friends; onSuccess gets the ids of the friends who got it.</summary>
	public void SendRequest(SocialType type, SocialPublishData data, Action<bool, List<string>> onSuccess, Action<string> onFail)
	{
		SignInService.SendRequest(data != null ? data.m_message : string.Empty, to => onSuccess(false, to), onFail);
	}
	
	/// <summary>The user, or null when there is none.</summary>
	public SocialUserData GetUserData(SocialType type)
	{
		return m_user;
	}
	
	public Texture GetUserPicture(SocialType type)
	{
		return m_user != null ? m_user.m_picture : null;
	}
	
	/// <summary>The connected user's id, or empty when not connected.</summary>
	public string GetUserID(SocialType type)
	{
		return IsConnected(type) && m_user != null ? m_user.m_id : string.Empty;
	}
	
	public Dictionary<string, SocialUserData> GetFriends(SocialType type)
	{
		return m_friends;
	}
	
	/// <summary>The friend with this id, or null.</summary>
	public SocialUserData GetFriendWithID(SocialType type, string id)
	{
		SocialUserData friend;
		return id != null && m_friends.TryGetValue(id, out friend) ? friend : null;
	}
	
	static string XmlPath { get { return Path.Combine(Application.persistentDataPath, XML_FILE); } }
	
	static XElement ToElement(string name, SocialUserData data)
	{
		return new XElement(name, new XAttribute("id", data.m_id), new XAttribute("firstName", data.m_firstName), new XAttribute("lastName", data.m_lastName));
	}
	
	static SocialUserData FromElement(XElement e)
	{
		string id = (string)e.Attribute("id");
		Texture2D picture = new Texture2D(50, 50);
		picture.name = "picture of " + id;
		return new SocialUserData(id, (string)e.Attribute("firstName"), (string)e.Attribute("lastName"), picture);
	}
	
	/// <summary>Saves the user and friends to the XML file and gives its text.</summary>
	public string ToXML()
	{
		XElement root = new XElement("social");
		if (m_user != null)
			root.Add(ToElement("user", m_user));
		foreach (SocialUserData friend in m_friends.Values)
			root.Add(ToElement("friend", friend));
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(XmlPath, root.ToString());
		Log("Saved " + (m_user != null ? 1 : 0) + " user and " + m_friends.Count + " friends to " + XML_FILE);
		return root.ToString();
	}
	
	/// <summary>Loads the user and friends saved by ToXML, pictures blank; nothing changes without the file.</summary>
	public void FromXML()
	{
		if (!File.Exists(XmlPath))
		{
			Log("No " + XML_FILE + " to load");
			return;
		}
		XElement root = XElement.Parse(File.ReadAllText(XmlPath));
		XElement user = root.Element("user");
		m_user = user != null ? FromElement(user) : null;
		m_friends.Clear();
		foreach (XElement friend in root.Elements("friend"))
		{
			SocialUserData data = FromElement(friend);
			m_friends[data.m_id] = data;
		}
		m_loadFromXML = m_user != null;
		Log("Loaded " + XML_FILE + ": " + m_friends.Count + " friends");
	}
}
