/*
 * Plays the named effect through the FX sound manager, with a delay and the inherited priority.
 */
using UnityEngine;



public class FXSound : GameSound 
{
    public string m_sound = string.Empty;

    public float m_delay = 0.1f;

    public void PlaySound()
	{
		if(m_sound == string.Empty || FXSoundManager.Instance == null)
			return;
		FXSoundManager.Instance.PlaySound(m_sound, m_delay, m_priority);
	}
}
