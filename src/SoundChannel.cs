/*
 * Holds an AudioSource, falling back to its GameObject's own, and a priority.
 */
using UnityEngine;

public class SoundChannel : MonoBehaviour 
{
	
	public AudioSource audioSource = null;
	
	void Awake()
	{
		if(audioSource == null)
		{
			audioSource = this.gameObject.GetComponent<AudioSource>();	
		}
	}
	
	public int soundPriority = -1;
}
