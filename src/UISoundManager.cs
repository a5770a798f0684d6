using UnityEngine;

/// <summary>
/// Scene singleton for interface sounds, like FXSoundManager. The button sounds take a button's
/// UIButtonSound, which may be missing: then the defaults below play.
/// </summary>
public class UISoundManager : SoundManager 
{
	public string m_defaultDownSound = "ui_button_down";
	public string m_defaultReleaseSound = "ui_button_release";
	public string m_defaultActionSound = "ui_button_action";
	
	private static UISoundManager instance = null;
	public static UISoundManager Instance
	{
        get { 
			return instance; 
		}
    }
					
	public override void SetInstance()
	{
		if(UISoundManager.instance == null)
			UISoundManager.instance = this;
	}
	
	public void PlayDownSound(UIButtonSound button)
	{
		PlayButtonSound(button == null ? null : button.m_downSound, m_defaultDownSound, button);
	}
	
	public void PlayReleaseSound(UIButtonSound button)
	{
		PlayButtonSound(button == null ? null : button.m_releaseSound, m_defaultReleaseSound, button);
	}
	
	public void PlayActionSound(UIButtonSound button)
	{
		PlayButtonSound(button == null ? null : button.m_actionSound, m_defaultActionSound, button);
	}
	
	void PlayButtonSound(string soundName, string defaultName, UIButtonSound button)
	{
		PlaySound(string.IsNullOrEmpty(soundName) ? defaultName : soundName, 0f, button == null ? -1 : button.m_priority);
	}
}
