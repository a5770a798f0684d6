using UnityEngine;

/// <summary>
/// The support screen's code entry: while the panel is open it draws a text field over the panel and
/// keeps what the player typed in str (the map screen reads it, submits it and clears it).
/// </summary>
public class SupportCode : MonoBehaviour
{
	public string str = string.Empty;
	
	void OnGUI()
	{
		str = GUI.TextField(new Rect(Screen.width * 0.15f, Screen.height * 0.45f, Screen.width * 0.7f, Screen.height * 0.06f), str);
	}
}
