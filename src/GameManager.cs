using UnityEngine;

/// <summary>
/// The game's persistent root: it lives through every scene (Manager keeps the first one and drops
/// later copies) and holds the other managers below it.
/// </summary>
public class GameManager : Manager<ManagedItem>
{
	public static GameManager Instance {
		get {
			return instance as GameManager;
		}
	}
	
	public void PlayChiliFX()
	{
		PlayFX("pu_chili");
	}
	
	public void PlayChocoLayourFX()
	{
		PlayFX("pu_choco_layour");
	}
	
	public void PlayEggFallFX()
	{
		PlayFX("pu_ingredient_drop");
	}
	
	void PlayFX(string soundName)
	{
		if(FXSoundManager.Instance != null)
			FXSoundManager.Instance.PlaySound(soundName, 0f, 1);
	}
}
