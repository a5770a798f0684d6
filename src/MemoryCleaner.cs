using UnityEngine;

/// <summary>
/// The go-between scene's script: the scene that is left behind is gone by the time this starts, so it
/// frees what that scene loaded and then loads the scene it was sent to (targetScene).
/// </summary>
public class MemoryCleaner : MonoBehaviour
{
	public static string targetScene = "map";
	
	void Start()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		Application.LoadLevel(targetScene);
	}
}
