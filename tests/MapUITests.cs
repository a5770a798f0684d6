/*
 * Drives the MapUI overlay in its own scene through the host's text commands (click by object
 * path, key, wait, prefs) and checks the component's public fields and the host's printed output.
 * StartMapUI has to run first in each test, because it loads the scene and fills the field that
 * every assert reads.
 */
using UnityEngine;
using Xunit;

/// <summary>The older map overlay (MapUI): its pause menu, its popup and its exit popup.</summary>
public class MapUITests : GameTest
{
	MapUI ui;

	void StartMapUI()
	{
		StartScene("MapUI");
		ui = Host.Find("MapUI").GetComponent<MapUI>();
	}

	[Fact]
	public void ThePauseMenuTogglesSoundAndMusicSavesTheVolumesAndExitsToTheMainMenu()
	{
		StartMapUI();
		Run("click MapUI/pauseButton");
		Assert.True(ui.pauseMenu.gameObject.activeSelf);
		Assert.False(ui.pauseButton.gameObject.activeSelf);

		Run("wait 0.4");
		Run("click MapUI/pauseMenu/pause_soundButton");
		// Music is pressed twice, so it ends on again: the prefs dump shows musicVolume 1 beside
		// soundVolume 0 from the single sound press.
		Run("click MapUI/pauseMenu/pause_musicButton");
		Run("click MapUI/pauseMenu/pause_musicButton");
		string prefs = Run("prefs");
		Assert.Contains("soundVolume = 0", prefs);
		Assert.Contains("musicVolume = 1", prefs);
		Assert.True(ui.pause_soundButton.enabled);
		Assert.False(ui.pause_soundButton.transform.GetChild(0).renderer.enabled);

		Run("click MapUI/pauseMenu/pause_backButton");
		Assert.False(ui.pauseMenu.gameObject.activeSelf);
		Assert.True(ui.pauseButton.gameObject.activeSelf);
		Run("wait 0.4");
		// With the menu closed, Escape opens the pause menu, and a second Escape from there loads
		// MainMenu.
		Run("key escape");
		Assert.Equal(MapUI.GamePhase.PauseMenu, ui.gameState);
		Run("wait 0.4");
		Assert.Contains("scene loaded: MainMenu", Run("key escape"));
	}

	[Fact]
	public void ThePopupHoldsTheMapAndTheExitPopupsYesLoadsTheMainMenu()
	{
		StartMapUI();
		ui.EnablePopup(true);
		Assert.False(ui.dummyMap.enabled);
		Run("wait 0.4");
		Run("click MapUI/popupMenu/popup_noButton");
		Assert.True(ui.dummyMap.enabled);
		Assert.Equal(MapUI.GamePhase.Default, ui.gameState);

		ui.EnableExitGame(true);
		Assert.Contains("text MapUI/exitGame/exitGame_title \"Quit the game?\"", Run("wait 0.4"));
		Run("click MapUI/exitGame/exitGame_noButton");
		Assert.Equal(MapUI.GamePhase.Default, ui.gameState);
		Run("wait 0.4");
		ui.EnableExitGame(true);
		Run("wait 0.4");
		// Yes loads nothing in its own frame; the scene load shows up during the next 0.6 s wait.
		Assert.DoesNotContain("MainMenu", Run("click MapUI/exitGame/exitGame_yesButton"));
		Assert.Contains("scene loaded: MainMenu", Run("wait 0.6"));
	}
}
