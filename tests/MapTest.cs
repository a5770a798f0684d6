using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests of the map scene: each starts the game's first scene on a saved profile, as a player who has
/// played before (intro watched, agreement accepted, the Facebook prompt not due).
/// </summary>
public abstract class MapTest : GameTest
{
	protected MapTest()
	{
		// The map screen's statics live as long as the game does; each test is a new run.
		foreach (string name in new[] { "hasRecalibratedScreen", "reloaded", "isBadDevice" })
			typeof(MapButtons).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		MapButtons.firstLoadedGame = true;
		MapButtons.lastPlayedMapIndex = -1;
		LevelStateMachine.levelIndex = 1;
	}

	/// <summary>Saves a profile date (as PlayerProfile keeps them, in ticks) this long from now.</summary>
	protected static void SaveDate(string key, TimeSpan fromNow)
	{
		PlayerPrefs.SetString(key, DateTime.Now.Add(fromNow).Ticks.ToString(CultureInfo.InvariantCulture));
	}

	// What another device left on the game server (a friend's game, request or help), before this player connects.
	protected void OnServer(IEnumerator call)
	{
		GameManager.Instance.StartCoroutine(call);
		Run("wait 0.1");
	}

	protected MapButtons Buttons { get { return Host.Find("MapButtons").GetComponent<MapButtons>(); } }

	/// <summary>Saves the profile values (PlayerPrefs ints) a test starts from, then starts the map on its title screen.</summary>
	protected string StartTitle(params (string key, int value)[] profile)
	{
		PlayerPrefs.SetInt("hasWatchedIntro", 1);
		SaveDate("nextFacebookPrompt", TimeSpan.FromDays(30));
		foreach ((string key, int value) in profile) PlayerPrefs.SetInt(key, value);
		PlayerProfile.Load();
		StartScene("map");
		Run("wait 0.1");
		// On Android an unlisted device is sent to the calibration scene first, which returns to the map.
		if (Application.loadedLevelName == "LandingScene") Run("load map");
		return Run("wait 0.5");
	}

	/// <summary>Starts on the title screen and presses Play: the map (or what the map opens first).</summary>
	protected string StartMap(params (string key, int value)[] profile)
	{
		StartTitle(profile);
		Run("click MapButtons/titleScreen/titleScreen_Play");
		return Run("wait 0.5");
	}

	protected MapButtons.GameState State { get { return Buttons.GetState(); } }

	protected string Click(string path) { return Run("click MapButtons/" + path); }

	/// <summary>Clicks a button and waits for what it opens to pop in.</summary>
	protected string Open(string path, float seconds = 0.5f)
	{
		Click(path);
		return Run("wait " + seconds.ToString(CultureInfo.InvariantCulture));
	}
}
