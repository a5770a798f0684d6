using UnityEngine;

/// <summary>
/// The level being played: which level the map sent (levelIndex, 1-based; levelID, the same number as
/// text; levelFileName, its level file) and the play state of that level.
/// </summary>
public class LevelStateMachine : MonoBehaviour
{
	public static int levelIndex = 1;
	public static string levelID = "1";
	public static string levelFileName = "level_1";
}
