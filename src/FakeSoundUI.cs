/*
 * Debug screen that lists the sound names registered with the FX and UI sound managers, and offers
 * buttons that trigger three effects through GameManager.
 */
using UnityEngine;

using System.Collections.Generic;

public class FakeSoundUI : MonoBehaviour
{

	public List<string> m_existingFXSounds = new List<string>();
	public List<string> m_existingUISounds = new List<string>();
	
	private float lineHeight = 35;
	
    /// <summary>
    /// Both sound manager instances must already be set when this runs, or the loops dereference
    /// null.
    /// </summary>
    void Start()
    {
		foreach(SoundItem soundItem in FXSoundManager.Instance.m_audioClips)
		{
			m_existingFXSounds.Add(soundItem.soundName);
		}
		
		foreach(SoundItem soundItem in UISoundManager.Instance.m_audioClips)
		{
			m_existingUISounds.Add(soundItem.soundName);
		}
	}
	
    void OnGUI()
    {
	    // Fake actions
        Rect buttonRect = new Rect(10, 10, Screen.width - 20, lineHeight - 5);
        if (GUI.Button(buttonRect, "Play Chili"))
        {
			GameManager.Instance.PlayChiliFX();
		}
		// Each button sits one 35 px line below the previous one and is 30 px tall.
		buttonRect.y += lineHeight;

        if (GUI.Button(buttonRect, "Play Choco Layour"))
        {
			GameManager.Instance.PlayChocoLayourFX();
		}
		buttonRect.y += lineHeight;
        if (GUI.Button(buttonRect, "Play Egg Fall"))
        {
			GameManager.Instance.PlayEggFallFX();
		}
	}
}
