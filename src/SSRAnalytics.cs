using UnityEngine;

/// <summary>
/// The game's analytics events for clues, boosters and lives bought or earned. The analytics service
/// itself is not part of the game; each event is written to the log with its values.
/// </summary>
public class SSRAnalytics : MonoBehaviour
{
	public enum PowerUp { Striped, Popping, Rainbow }
	
	public static SSRAnalytics Instance { get; private set; }
	
	void Awake()
	{
		if (Instance == null)
			Instance = this;
	}
	
	public void SendCluesBoughtEvent(int price) { Send("clues_bought", "price=" + price); }
	
	public void SendClueReceivedEvent(int progress) { Send("clue_received", "progress=" + progress); }
	
	public void SendClueEarnedEvent(int progress) { Send("clue_earned", "progress=" + progress); }
	
	public void SendBoosterPurchased(PowerUp powerUp, int price) { Send("booster_purchased", "powerup=" + powerUp + " price=" + price); }
	
	public void SendLivesRefilledEvent(int lives, int cost) { Send("lives_refilled", "lives=" + lives + " cost=" + cost); }
	
	void Send(string eventName, string values)
	{
		Debug.Log("SSRAnalytics: " + eventName + " " + values + " level=" + PlayerProfile.progress);
	}
}
