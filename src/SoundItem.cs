/*
 * Serializable pair binding an audio clip to a string name.
 */
using UnityEngine;

using System;

[Serializable]
public class SoundItem
{
	public AudioClip 	soundFile;
	public string 		soundName;
}
