using UnityEngine;

/// <summary>
/// The level being played: which level the map sent (levelIndex, 1-based; levelID, the same number as
/// text; levelFileName, its level file) and the play state of that level: the score, the candies
/// removed per colour and the jelly cleared, as the board reports them.
/// </summary>
public class LevelStateMachine : MonoBehaviour
{
	public static int levelIndex = 1;
	public static string levelID = "1";
	public static string levelFileName = "level_1";
	/// <summary>Whether the player has made a move in this level yet.</summary>
	public static bool firstMoveMade;
	
	/// <summary>Where the goal shows each of the three ingredients (red, orange, yellow).</summary>
	public Transform[] ingredientGoals = new Transform[3];
	
	public int score;
	public int[] candiesRemoved = new int[6];
	public int jellyCleared;
	
	public void SetScore(int newScore)
	{
		score = newScore;
	}
	
	/// <summary>A candy of this colour (Red 0 to Purple 5) was cleared.</summary>
	public void CandyRemoved(int colourIndex)
	{
		if (colourIndex >= 0 && colourIndex < candiesRemoved.Length)
			candiesRemoved[colourIndex]++;
	}
	
	public void JellyCleared(Match3.Int2 pos)
	{
		jellyCleared++;
	}
	
	/// <summary>Where a cleared ingredient flies to: its place in the goal, or this object when the goal has none.</summary>
	public Vector3 GetObjectivePosForIngredient(int index)
	{
		if (index >= 0 && index < ingredientGoals.Length && ingredientGoals[index])
			return ingredientGoals[index].position;
		return transform.position;
	}
	
	/// <summary>The level's goal in the current language, e.g. "Reach 5,000 points in 25 moves."</summary>
	public static string GetLevelDescription(ref LevelData levelData)
	{
		switch (levelData.objective)
		{
		case LevelData.Objective.Jelly:
			return string.Format(Localization.Get("level_goal_jelly"), Localization.Get(levelData.nGoal), levelData.nMoves);
		case LevelData.Objective.Ingredients:
			return string.Format(Localization.Get("level_goal_ingredients"), Localization.Get(levelData.nGoal), levelData.nMoves);
		default:
			return string.Format(Localization.Get("level_goal_score"), Localization.Get(levelData.nScore3), levelData.nMoves);
		}
	}
}
