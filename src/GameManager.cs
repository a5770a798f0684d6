using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The game's persistent root: it lives through every scene (Manager keeps the first one and drops
/// later copies) and holds the other managers below it.
/// </summary>
public class GameManager : Manager<ManagedItem>
{
	public static GameManager Instance {
		get {
			return instance as GameManager;
		}
	}
	
	#region Social and game server
	
	/// <summary>The friends' faces: the FaceAtlas on SocialManager, the one the map and its popups draw through.</summary>
	public FaceAtlas faceAtlas {
		get {
			return SocialManager.Instance != null ? SocialManager.Instance.GetComponent<FaceAtlas>() : null;
		}
	}
	
	string UserID {
		get {
			return SocialManager.Instance.GetUserID(SocialType.FACEBOOK);
		}
	}
	
	public bool IsConnected()
	{
		return SocialManager.Instance != null && SocialManager.Instance.IsConnected(SocialType.FACEBOOK);
	}
	
	/// <summary>Logs in (SocialManager then fetches the friends' data); the game is then saved on the server.</summary>
	public void SocialConnect(SocialType type)
	{
		if(SocialManager.Instance != null)
			SocialManager.Instance.Connect(type, OnSocialConnected, OnSocialConnectFailed);
	}
	
	void OnSocialConnected(SocialType type)
	{
		PlayerProfile.SetLoggedIntoFacebook();
		SaveGameOnServer(true);
	}
	
	void OnSocialConnectFailed(SocialType type, string error)
	{
		Log("SocialConnect " + type + " failed: " + error);
	}
	
	public void SocialDisconnect(SocialType type)
	{
		if(SocialManager.Instance != null)
			SocialManager.Instance.Disconnect(type);
	}
	
	/// <summary>
	/// Saves the game on the server under the user's id, while connected. The public part is what
	/// friends see: the level reached and each level's best score. checkData goes to the server call.
	/// </summary>
	public void SaveGameOnServer(bool checkData)
	{
		if(!IsConnected())
			return;
		int[] scores = new int[PlayerProfile.progress];
		for(int i = 0; i < scores.Length; i++)
			scores[i] = PlayerProfile.GetScore(i);
		string header = "version=" + PlayerProfile.CURRENT_VERSION;
		string publicData = new FriendPlayerData(UserID, PlayerProfile.progress, scores).ToPublicData();
		string privateData = "currency=" + PlayerProfile.premiumCurrency + ";boosters=" + PlayerProfile.nBooster1 + "," + PlayerProfile.nBooster2 + "," + PlayerProfile.nBooster3 +
			";spike=" + PlayerProfile.itemSpike + ";woodstock=" + PlayerProfile.itemWoodstock;
		StartCoroutine(Server.Connection.SaveGameData(UserID, PlayerProfile.progress, header, publicData, privateData, checkData, saved => Log("Game saved on the server"), SocialManager.Instance.LogServerStatus));
	}
	
	/// <summary>Asks the friends for help with the blocker the player is at (the network's request, then the server); logs in first if needed.</summary>
	public void ShowHelpRequest(SocialType type)
	{
		if(SocialManager.Instance == null)
			return;
		if(!IsConnected())
		{
			SocialManager.Instance.Connect(type, connected => { OnSocialConnected(connected); ShowHelpRequest(connected); }, OnSocialConnectFailed);
			return;
		}
		SocialPublishData request = new SocialPublishData();
		request.m_message = Localization.Get("ask_friends");
		SocialManager.Instance.SendRequest(type, request, (cancelled, friends) => {
			if(!cancelled && friends.Count > 0)
				StartCoroutine(Server.Connection.SendHelpRequest(UserID, friends.ToArray(), PlayerProfile.blockerLevel.ToString(), sent => Log("Help asked of " + sent + " friends"), SocialManager.Instance.LogServerStatus));
		}, error => Log("ShowHelpRequest failed: " + error));
	}
	
	// The requests of people on the friends list (requester → level); others are not shown.
	Dictionary<string, string> FriendsRequests()
	{
		Dictionary<string, string> requests = new Dictionary<string, string>();
		if(IsConnected())
			foreach(KeyValuePair<string, string> pair in SocialManager.Instance.HelpRequests)
				if(SocialManager.Instance.GetFriendWithID(SocialType.FACEBOOK, pair.Key) != null)
					requests[pair.Key] = pair.Value;
		return requests;
	}
	
	/// <summary>Whether friends are asking the player for help.</summary>
	public bool HasFriendsRequests()
	{
		return FriendsRequests().Count > 0;
	}
	
	/// <summary>The first three friends asking for help and the blocker level each is at ("" and null for none).</summary>
	public void GetHelpRequestsData(out SocialUserData data1, out string clue1, out SocialUserData data2, out string clue2, out SocialUserData data3, out string clue3)
	{
		SocialUserData[] data = new SocialUserData[3];
		string[] clues = { string.Empty, string.Empty, string.Empty };
		int n = 0;
		foreach(KeyValuePair<string, string> pair in FriendsRequests())
		{
			if(n == 3)
				break;
			data[n] = SocialManager.Instance.GetFriendWithID(SocialType.FACEBOOK, pair.Key);
			clues[n++] = pair.Value;
		}
		data1 = data[0]; clue1 = clues[0];
		data2 = data[1]; clue2 = clues[1];
		data3 = data[2]; clue3 = clues[2];
	}
	
	/// <summary>Helps every friend asking: the server hands each the help and their request goes.</summary>
	public void ValidateHelpRequests()
	{
		Dictionary<string, string> requests = FriendsRequests();
		if(requests.Count == 0)
			return;
		foreach(string id in requests.Keys)
			SocialManager.Instance.HelpRequests.Remove(id);
		StartCoroutine(Server.Connection.SendHelp(UserID, requests, helped => Log("Helped " + helped + " friends"), SocialManager.Instance.LogServerStatus));
	}
	
	/// <summary>Whether friends have helped the player (with any blocker).</summary>
	public bool HasValidatedRequests()
	{
		return IsConnected() && SocialManager.Instance.HelpReceived.Count > 0;
	}
	
	/// <summary>
	/// The friends who helped with the blocker the player is at, their ids into ids; gives how many.
	/// Help given for an earlier blocker does not count.
	/// </summary>
	public int CountValidatedRequests(ref string[] ids)
	{
		string level = PlayerProfile.blockerLevel.ToString();
		ids = (IsConnected() ? SocialManager.Instance.HelpReceived : new Dictionary<string, string>()).Where(pair => pair.Value == level).Select(pair => pair.Key).ToArray();
		return ids.Length;
	}
	
	/// <summary>Forgets the help received, here and on the server.</summary>
	public void DeleteValidatedHelpRequests()
	{
		if(!IsConnected())
			return;
		SocialManager.Instance.HelpReceived.Clear();
		StartCoroutine(Server.Connection.DeleteHelp(UserID, deleted => Log("Help received deleted"), SocialManager.Instance.LogServerStatus));
	}
	
	/// <summary>The first friend whose furthest level is this one (zero-based), or empty.</summary>
	public string GetFriendIDWithLevelMaxAt(int level)
	{
		if(IsConnected())
			foreach(FriendPlayerData friend in SocialManager.Instance.FriendsData)
				if(friend.m_level - 1 == level)
					return friend.m_id;
		return string.Empty;
	}
	
	// A level's high scores (zero-based level): the user and each friend with a score there, best first,
	// the user ahead of friends on the same score. None without a connection.
	List<KeyValuePair<string, int>> GetHighscores(int level)
	{
		List<KeyValuePair<string, int>> scores = new List<KeyValuePair<string, int>>();
		if(!IsConnected())
			return scores;
		scores.Add(new KeyValuePair<string, int>(UserID, PlayerProfile.GetScore(level)));
		foreach(FriendPlayerData friend in SocialManager.Instance.FriendsData)
			if(friend.GetScore(level) > 0)
				scores.Add(new KeyValuePair<string, int>(friend.m_id, friend.GetScore(level)));
		return scores.OrderByDescending(pair => pair.Value).ToList();
	}
	
	// Fills one page (three rows) of a level's high scores: rank (1 the best), score and first name, or
	// -1, -1 and "" for an empty row. Gives the rows' ids (null for an empty row) and how many there are in all.
	string[] GetHighscorePage(int level, int page, int[] ranks, int[] scores, string[] names, out int count)
	{
		List<KeyValuePair<string, int>> highscores = GetHighscores(level);
		count = highscores.Count;
		string[] ids = new string[3];
		for(int i = 0; i < 3; i++)
		{
			int n = page * 3 + i;
			if(n < 0 || n >= highscores.Count)
			{
				ranks[i] = scores[i] = -1;
				names[i] = string.Empty;
				continue;
			}
			ids[i] = highscores[n].Key;
			ranks[i] = n + 1;
			scores[i] = highscores[n].Value;
			SocialUserData person = Person(ids[i]);
			names[i] = person != null ? person.FirstName : ids[i];
		}
		return ids;
	}
	
	SocialUserData Person(string id)
	{
		return id == UserID ? SocialManager.Instance.GetUserData(SocialType.FACEBOOK) : SocialManager.Instance.GetFriendWithID(SocialType.FACEBOOK, id);
	}
	
	/// <summary>One page of a level's high scores (zero-based level) with each row's picture (null for none).</summary>
	public void GetHighscoreData(int level, int page, ref Texture2D picture1, ref Texture2D picture2, ref Texture2D picture3, ref int[] ranks, ref int[] scores, ref string[] names)
	{
		int count;
		string[] ids = GetHighscorePage(level, page, ranks, scores, names, out count);
		Texture2D[] pictures = new Texture2D[3];
		for(int i = 0; i < 3; i++)
			if(ids[i] != null && Person(ids[i]) != null)
				pictures[i] = Person(ids[i]).m_picture as Texture2D;
		picture1 = pictures[0];
		picture2 = pictures[1];
		picture3 = pictures[2];
	}
	
	/// <summary>
	/// One page of a level's high scores (zero-based level) with each row's face id: "-" for the user,
	/// a friend's id, " " for an empty row. count gets how many rows there are in all.
	/// </summary>
	public void GetHighscoreData2(int level, int page, ref string friend1, ref string friend2, ref string friend3, ref int[] ranks, ref int[] scores, ref string[] names, ref int count)
	{
		string[] ids = GetHighscorePage(level, page, ranks, scores, names, out count);
		for(int i = 0; i < 3; i++)
			ids[i] = ids[i] == null ? " " : ids[i] == UserID ? "-" : ids[i];
		friend1 = ids[0];
		friend2 = ids[1];
		friend3 = ids[2];
	}
	
	#endregion
	
	public void PlayChiliFX()
	{
		PlayFX("pu_chili");
	}
	
	public void PlayChocoLayourFX()
	{
		PlayFX("pu_choco_layour");
	}
	
	public void PlayEggFallFX()
	{
		PlayFX("pu_ingredient_drop");
	}
	
	void PlayFX(string soundName)
	{
		if(FXSoundManager.Instance != null)
			FXSoundManager.Instance.PlaySound(soundName, 0f, 1);
	}
	
	#region Store, ads and alerts
	
	/// <summary>Premium currency each currency bundle credits; the other bundles are items.</summary>
	static readonly System.Collections.Generic.Dictionary<string, int> m_bundleCurrency = new System.Collections.Generic.Dictionary<string, int> {
		{ "Bite", 15 }, { "Bunch", 25 }, { "Bundle", 50 }, { "Bowl", 125 },
		{ "Bag", 200 }, { "Basket", 350 }, { "Box", 800 }, { "Barrel", 2000 },
	};
	
	/// <summary>True from PurchaseBundle until the store answers.</summary>
	public bool isPerformingPurchase = false;
	/// <summary>The shown name of the item being bought, set by the map before PurchaseBundle.</summary>
	public string lastItemName = string.Empty;
	public int lastLevel = -1;
	public bool m_firstLaunch = true;
	
	System.Action<int> m_purchaseResult;
	
	/// <summary>
	/// An alert with one OK button; onClose (may be null) runs when it is pressed. On Android the
	/// callback must be a method of a MonoBehaviour, as the answer comes back by its object's name.
	/// </summary>
	public void ShowAlertView(string title, string msg, System.Action onClose)
	{
		switch (Application.platform)
		{
		case RuntimePlatform.Android:
			PopupManager.ShowAlertView(title, msg, Localization.Get("ok"), onClose);
			break;
		default:
			new U3DXT.iOS.Native.UIKit.UIAlertView(title, msg, new PopupDelegate(onClose), Localization.Get("ok")).Show();
			break;
		}
	}
	
	public void ShowYesNoPopup(string title, string msg, string yes, string no, System.Action onYes)
	{
		ShowYesNoPopup(title, msg, yes, no, onYes, null);
	}
	
	public void ShowYesNoPopup(string title, string msg, System.Action onYes, System.Action onNo)
	{
		ShowYesNoPopup(title, msg, Localization.Get("yes"), Localization.Get("no"), onYes, onNo);
	}
	
	/// <summary>
	/// A two-button alert. On iOS "no" is the cancel button (button 0) and "yes" button 1; on Android
	/// "yes" is the first button. Both callbacks may be null.
	/// </summary>
	public void ShowYesNoPopup(string title, string msg, string yes, string no, System.Action onYes, System.Action onNo)
	{
		switch (Application.platform)
		{
		case RuntimePlatform.Android:
			PopupManager.ShowYesNoPopup(title, msg, yes, no, onYes, onNo);
			break;
		default:
			new U3DXT.iOS.Native.UIKit.UIAlertView(title, msg, new PopupDelegate(onNo, onYes), no, yes).Show();
			break;
		}
	}
	
	/// <summary>
	/// Whether the device's rotation lock is on. Only Android is asked: iOS applies its own lock to
	/// the autorotation the game allows.
	/// </summary>
	public static bool IsRotationLocked()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			return PopupManager.IsRotationLocked();
		}
		return false;
	}
	
	public static void SetOrientation(UnityEngine.ScreenOrientation orientation)
	{
		Screen.orientation = orientation;
	}
	
	public static void CancelAllLocalNotifications()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			PopupManager.CancelAllLocalNotifications();
		}
		else
		{
			NotificationServices.CancelAllLocalNotifications();
		}
	}
	
	public static void ClearLocalNotifications()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			PopupManager.ClearLocalNotifications();
		}
		else
		{
			NotificationServices.ClearLocalNotifications();
		}
	}
	
	/// <summary>The store this build sells through, as IAPManager picks it.</summary>
	public IAPStore GetAppStore()
	{
		IAPStore store = IAPStore.IOS;
		
		#if UNITY_ANDROID 
		store = IAPStore.GOOGLE_PLAY;
		#elif UNITY_WP8
		store = IAPStore.WINDOWS_STORE;
		#endif	
		
		return store;
	}
	
	/// <summary>
	/// Buys a bundle through the store. result hears the amount of currency credited, -10 for an
	/// item, 0 when the buyer cancelled and -1 when the purchase failed. A bundle the store list does
	/// not hold gets no answer (IAPManager calls neither callback).
	/// </summary>
	public void PurchaseBundle(string bundleName, System.Action<int> result)
	{
		if (IAPManager.Instance == null)
		{
			if (result != null) result(-1);
			return;
		}
		isPerformingPurchase = true;
		m_purchaseResult = result;
		IAPManager.Instance.PurchaseItem(bundleName, PurchaseBundlePaid, PurchaseBundleFailed);
	}
	
	/// <summary>
	/// Credits a paid bundle: its currency, or the item (Sidekick Spike raises the lives to 8). Also
	/// reached straight from the store for a purchase nobody waits for.
	/// </summary>
	public void PurchaseBundleSuccess(string bundleName, PurchaseEvent ev)
	{
		int amount;
		if (m_bundleCurrency.TryGetValue(bundleName, out amount))
		{
			PlayerProfile.AddCurrency(amount);
		}
		else if (bundleName == "Sidekick Spike")
		{
			PlayerProfile.itemSpike = 1;
			PlayerPrefs.SetInt("itemSpike", 1);
			PlayerProfile.MAX_LIVES = 8;
		}
		else if (bundleName == "Dr. Woodstock")
		{
			PlayerProfile.itemWoodstock = 1;
			PlayerPrefs.SetInt("itemWoodstock", 1);
		}
		else
		{
			Debug.LogWarning("GameManager::PurchaseBundleSuccess unknown bundle " + bundleName);
		}
		Debug.Log("GameManager::PurchaseBundleSuccess " + bundleName + (ev != null ? "\n" + ev.ToXML() : ""));
	}
	
	void PurchaseBundlePaid(string bundleName, PurchaseEvent ev)
	{
		PurchaseBundleSuccess(bundleName, ev);
		int amount;
		if (m_bundleCurrency.TryGetValue(bundleName, out amount))
			PurchaseBundleAnswer(amount);
		else if (bundleName == "Sidekick Spike" || bundleName == "Dr. Woodstock")
			PurchaseBundleAnswer(-10);
		else
			PurchaseBundleAnswer(-1);
	}
	
	void PurchaseBundleFailed(string error)
	{
		PurchaseBundleAnswer(error == "Cancelled" ? 0 : -1);
	}
	
	void PurchaseBundleAnswer(int result)
	{
		isPerformingPurchase = false;
		System.Action<int> callback = m_purchaseResult;
		m_purchaseResult = null;
		if (callback != null)
		{
			callback(result);
		}
	}
	
	/// <summary>The store's price text for a bundle, or "Bundle/Store not found".</summary>
	public string GetBundlePrice(string bundleName)
	{
		return IAPManager.Instance != null ? IAPManager.Instance.GetBundlePrice(bundleName) : string.Empty;
	}
	
	public void CheckRegisteredItems(bool force)
	{
		if (IAPManager.Instance != null)
		{
			IAPManager.Instance.CheckRegisteredItems(force);
		}
	}
	
	public void RestorePurchases(System.Action success, System.Action<string> failure)
	{
		if (IAPManager.Instance != null)
		{
			IAPManager.Instance.RestorePurchases(success, failure);
		}
		else if (failure != null)
		{
			failure("No IAPManager");
		}
	}
	
	public bool HasPurchasedItem(string bundleName)
	{
		return IAPManager.Instance != null && IAPManager.Instance.HasPurchasedItem(bundleName);
	}
	
	public void ShowInterstitial()
	{
		if (AdManager.Instance != null)
		{
			AdManager.Instance.ShowInterstitial();
		}
	}
	
	public bool IsAdConnected()
	{
		return AdManager.Instance != null && AdManager.Instance.IsConnected();
	}
	
	public bool IsVideoAvailable()
	{
		return AdManager.Instance != null && AdManager.Instance.IsVideoAvailable();
	}
	
	/// <summary>Plays a rewarded video; onDone (may be null) hears whether it was watched to the end.</summary>
	public void PlayVideo(System.Action<bool> onDone)
	{
		if (AdManager.Instance != null)
		{
			AdManager.Instance.PlayVideo(onDone);
		}
		else if (onDone != null)
		{
			onDone(false);
		}
	}
	
	#endregion
}
