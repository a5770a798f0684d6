/*
 * Effects sound manager with a static instance; only the first SetInstance caller keeps it.
 */
using UnityEngine;

public class FXSoundManager : SoundManager 
{
	
	private static FXSoundManager instance = null;
	public static FXSoundManager Instance
	{
        get { 
			return instance; 
		}
    }
					
	public override void SetInstance()
	{
		if(FXSoundManager.instance == null)
			FXSoundManager.instance = this;
	}
	
}
