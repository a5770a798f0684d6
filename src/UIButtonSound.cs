using UnityEngine;

/// <summary>
/// The sounds of one button: pressed, released, and its action done. An empty name plays the
/// UISoundManager's default for that moment.
/// </summary>
public class UIButtonSound : GameSound 
{
	public string m_downSound = string.Empty;
	public string m_releaseSound = string.Empty;
	public string m_actionSound = string.Empty;
}
