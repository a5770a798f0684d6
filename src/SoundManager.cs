using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays named sounds on a pool of SoundChannels, the channels below this object. A sound takes a
/// free channel, or else the channel playing the lowest priority below its own; when every channel
/// plays something as important, the new sound is dropped. Nothing plays while the sound volume is
/// 0. Subclasses register themselves as their scene's instance through SetInstance, called at Awake.
/// </summary>
public class SoundManager : MonoBehaviour 
{
	public List<SoundItem> m_audioClips = new List<SoundItem>();
	
	private SoundChannel[] channels;
	
	void Awake()
	{
		channels = gameObject.GetComponentsInChildren<SoundChannel>(true);
		SetInstance();
	}
	
	public virtual void SetInstance()
	{
	}
	
	public void PlaySound(string soundName)
	{
		PlaySound(soundName, 0f, -1);
	}
	
	/// <summary>
	/// Starts the sound after delay seconds. Each play takes its own channel, so several delayed
	/// plays of one sound overlap.
	/// </summary>
	public void PlaySound(string soundName, float delay, int priority)
	{
		if(PlayerProfile.soundVolume <= 0)
			return;
		
		SoundItem item = m_audioClips.Find(s => s.soundName == soundName);
		if(item == null)
		{
			Debug.LogWarning(GetType() + ": no sound named " + soundName);
			return;
		}
		
		SoundChannel channel = null;
		foreach(SoundChannel c in channels)
		{
			if(!c.audioSource.isPlaying)
			{
				channel = c;
				break;
			}
			if(c.soundPriority < priority && (channel == null || c.soundPriority < channel.soundPriority))
			{
				channel = c;
			}
		}
		if(channel == null)
			return;
		
		channel.soundPriority = priority;
		channel.audioSource.Stop();
		channel.audioSource.clip = item.soundFile;
		channel.audioSource.volume = PlayerProfile.soundVolume;
		channel.audioSource.PlayDelayed(delay);
	}
}
