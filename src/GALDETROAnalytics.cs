using UnityEngine;

/// <summary>
/// Analytics of the puzzle being played: the map sets the current puzzle's number and name before a
/// level starts. The analytics service itself is not part of the game; each change is logged.
/// </summary>
public class GALDETROAnalytics : MonoBehaviour
{
	public static GALDETROAnalytics Instance { get; private set; }
	
	public int currentPuzzleNumber;
	public string currentPuzzleName = string.Empty;
	
	void Awake()
	{
		if (Instance == null)
			Instance = this;
	}
	
	public void SetCurrentPuzzleNumber(int number)
	{
		currentPuzzleNumber = number;
		Debug.Log("GALDETROAnalytics: puzzle " + number);
	}
	
	public void SetCurrentPuzzleName(string name)
	{
		currentPuzzleName = name;
		Debug.Log("GALDETROAnalytics: puzzle name " + name);
	}
}
