using UnityEngine;
using Xunit;

/// <summary>The older map overlay (MapUI): its pause menu, its popup and its exit popup.</summary>
public class MapUITests : GameTest
{
	MapUI ui;

	void StartMapUI()
	{
		StartScene(() =>
		{
			TestData.MainCamera();
			ui = new GameObject("MapUI", typeof(MapUI)).GetComponent<MapUI>();
			ui.dummyMap = new GameObject("DummyMap", typeof(DummyMap)).GetComponent<DummyMap>();
			ui.pauseButton = Button(ui.transform, "pauseButton", 0.3f, 0.7f);
			ui.pauseMenu = Panel("pauseMenu");
			ui.pause_soundButton = Toggle("sound", -0.2f);
			ui.pause_musicButton = Toggle("music", 0.2f);
			ui.pause_exitButton = Button(ui.pauseMenu, "exit", 0, -0.2f);
			ui.pause_exitButton.gameObject.AddComponent<BouncePopAnimation>();
			ui.pause_backButton = Button(ui.pauseMenu, "back", 0, -0.5f);
			GameObject darken = TestData.Quad("darken", 1);
			darken.AddComponent<VertexColour>();
			ui.pause_darkenBackground = darken.AddComponent<VertexColorFade>();

			ui.popupMenu = Panel("popup", typeof(BouncePopAnimationLossy));
			ui.popup_yesButton = Button(ui.popupMenu, "yes", -0.2f, 0);
			ui.popup_noButton = Button(ui.popupMenu, "no", 0.2f, 0);
			ui.popup_backButton = Button(ui.popupMenu, "back", 0, -0.5f);
			ui.popup_title = Text(ui.popupMenu, "title");
			ui.popup_description = Text(ui.popupMenu, "description");

			ui.exitGame = Panel("exitGame", typeof(BouncePopAnimationLossy));
			ui.exitGame_yesButton = Button(ui.exitGame, "yes", -0.2f, 0);
			ui.exitGame_noButton = Button(ui.exitGame, "no", 0.2f, 0);
			ui.exitGame_title = Text(ui.exitGame, "title");
		});
	}

	Transform Panel(string name, params System.Type[] components)
	{
		GameObject g = new GameObject(name, components);
		g.transform.parent = ui.transform;
		g.SetActive(false);
		return g.transform;
	}

	static Renderer Button(Transform parent, string name, float x, float y)
	{
		GameObject g = TestData.Quad(name, 0.08f);
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, 0);
		return g.renderer;
	}

	/// <summary>A sound or music button: its own renderer shows "off", its child's "on"; both start on.</summary>
	Renderer Toggle(string name, float x)
	{
		Renderer off = Button(ui.pauseMenu, name, x, 0.2f);
		off.gameObject.AddComponent<BouncePopAnimation>();
		off.enabled = false;
		Button(off.transform, "on", 0, 0).gameObject.AddComponent<BouncePopAnimation>();
		return off;
	}

	static TextMesh Text(Transform parent, string name)
	{
		GameObject g = new GameObject(name, typeof(TextMesh));
		g.transform.parent = parent;
		return g.GetComponent<TextMesh>();
	}

	[Fact]
	public void ThePauseMenuTogglesSoundAndMusicSavesTheVolumesAndExitsToTheMainMenu()
	{
		StartMapUI();
		Run("click MapUI/pauseButton");
		Assert.True(ui.pauseMenu.gameObject.activeSelf);
		Assert.False(ui.pauseButton.gameObject.activeSelf);

		Run("wait 0.4");
		Run("click MapUI/pauseMenu/sound");
		Run("click MapUI/pauseMenu/music");
		Run("click MapUI/pauseMenu/music");
		string prefs = Run("prefs");
		Assert.Contains("soundVolume = 0", prefs);
		Assert.Contains("musicVolume = 1", prefs);
		Assert.True(ui.pause_soundButton.enabled);
		Assert.False(ui.pause_soundButton.transform.GetChild(0).renderer.enabled);

		Run("click MapUI/pauseMenu/back");
		Assert.False(ui.pauseMenu.gameObject.activeSelf);
		Assert.True(ui.pauseButton.gameObject.activeSelf);
		Run("wait 0.4");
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
		Run("click MapUI/popup/no");
		Assert.True(ui.dummyMap.enabled);
		Assert.Equal(MapUI.GamePhase.Default, ui.gameState);

		ui.EnableExitGame(true);
		Assert.Contains("text MapUI/exitGame/title \"Quit the game?\"", Run("wait 0.4"));
		Run("click MapUI/exitGame/no");
		Assert.Equal(MapUI.GamePhase.Default, ui.gameState);
		Run("wait 0.4");
		ui.EnableExitGame(true);
		Run("wait 0.4");
		Assert.DoesNotContain("MainMenu", Run("click MapUI/exitGame/yes"));
		Assert.Contains("scene loaded: MainMenu", Run("wait 0.6"));
	}
}
