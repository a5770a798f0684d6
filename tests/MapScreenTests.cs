/*
 * Starts at progress 1 and follows the title's Play, level 1's marker and the pre-level popup into
 * the level.
 */
using Xunit;

/// <summary>The map screen: from the title screen to a level, and what the map shows.</summary>
public class MapScreenTests : MapTest
{
	[Fact]
	public void PlayOnTheTitleScreenOpensTheMapAndTheCurrentLevelStartsThroughTheGoBetweenScene()
	{
		string title = StartTitle(("progress", 1));
		Assert.Contains("titleScreen_PlayText \"Play\"", title);
		Click("titleScreen/titleScreen_Play");
		string map = Run("wait 0.5");
		Assert.Equal(MapButtons.GameState.Default, State);
		Assert.Contains("default_nLives \"5\"", map);
		Assert.Contains("default_nextText \"16 - 30\"", map);

		string popup = Run("click StreamingMap/map1/redObj/red1");
		Assert.Contains("preGame_Title \"LEVEL 1\"", popup);
		Assert.Contains("preGame_ScoreTarget \"2100\"", popup);
		Run("wait 0.5");
		Click("preGame/preGame_Play");
		string level = Run("wait 0.5");
		// MemoryCleaningScene loads first, then BasicScene, in that order.
		Assert.Contains("scene loaded: MemoryCleaningScene\nscene loaded: BasicScene", level);
		Assert.Equal("level_1", LevelStateMachine.levelFileName);
	}
}
