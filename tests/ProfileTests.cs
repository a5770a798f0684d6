/*
 * Checks PlayerProfile and Localization directly, without clicks. A run is started on the test's
 * prefs folder (StartRun, or StartScene followed by Load), values are set through the profile's
 * methods, and the results are read from the static fields and from PlayerPrefs. Restart builds a
 * new Player.Session on a folder and loads again, so anything that survives it came from saved
 * prefs rather than memory. A second folder acts as a separate player whose values must not mix
 * with the first. One test also scans the script sources for Localization keys and checks them
 * against the text table.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ProfileTests : GameTest
{
	/// <summary>Starts a run on this test's prefs folder and loads the profile, as the map does on its first Awake.</summary>
	void StartRun()
	{
		StartScene(() => { });
		PlayerProfile.Load();
	}

	/// <summary>A new run of the game: the engine restarts and reads the prefs saved in the folder.</summary>
	void Restart(string dataPath)
	{
		// The session is constructed only for its effect of switching to that folder; the instance
		// is not kept.
		new Player.Session(dataPath);
		StartRun();
	}

	[Fact]
	public void ProfileIsSavedAndLoadedBackInTheNextRun()
	{
		StartRun();
		Assert.Equal(1, PlayerProfile.progress);
		Assert.Equal(5, PlayerProfile.nLives);
		Assert.Equal(0, PlayerProfile.premiumCurrency);

		PlayerProfile.AddCurrency(40);
		PlayerProfile.AddBooster(2, 3);
		PlayerProfile.itemSpike = 1;
		PlayerProfile.clipboards = 2;
		PlayerProfile.ratingsHasRated = 1;
		PlayerProfile.SetStarValue(4, 2, 1500, false);
		PlayerProfile.SetProgress(12);
		PlayerProfile.SetMusicVolume(0);
		PlayerProfile.SetLocalization("it");
		PlayerProfile.Save();
		// The keys the other scripts write themselves hold the same values.
		Assert.Equal(1, PlayerPrefs.GetInt("itemSpike"));
		Assert.Equal(2, PlayerPrefs.GetInt("clipboards"));
		Assert.Equal(1, PlayerPrefs.GetInt("ratingsHasRated"));

		Restart(DataPath);
		Assert.Equal(40, PlayerProfile.premiumCurrency);
		Assert.Equal(3, PlayerProfile.nBooster2);
		Assert.Equal(1, PlayerProfile.itemSpike);
		// MAX_LIVES follows itemSpike: 8 with it, and 5 without it, as the other folder below
		// shows.
		Assert.Equal(8, PlayerProfile.MAX_LIVES);
		Assert.Equal(2, PlayerProfile.clipboards);
		// ratingsDontAsk is 1 because ratingsHasRated was saved as 1.
		Assert.Equal(1, PlayerProfile.ratingsDontAsk);
		Assert.Equal(2, PlayerProfile.GetStars(4));
		Assert.Equal(12, PlayerProfile.progress);
		Assert.Equal(0f, PlayerProfile.musicVolume);
		Assert.Equal("it", Localization.prefix);
		Assert.Equal("Gioca", Localization.Get("play"));

		// Another folder is another player: nothing of this one is left in memory.
		string other = DataPath + "-other";
		// The finally block deletes the second folder so it does not carry into later runs.
		try
		{
			Restart(other);
			Assert.Equal(0, PlayerProfile.premiumCurrency);
			Assert.Equal(0, PlayerProfile.itemSpike);
			Assert.Equal(5, PlayerProfile.MAX_LIVES);
			Assert.Equal(0, PlayerProfile.GetStars(4));
			Assert.Equal(1, PlayerProfile.progress);
			Assert.Equal("en", Localization.prefix);
		}
		finally
		{
			if (Directory.Exists(other)) Directory.Delete(other, true);
		}
	}

	[Fact]
	public void LosingALifeStartsTheRefillTimerAndLifeGainedMovesItOn()
	{
		StartRun();
		DateTime before = DateTime.Now;
		PlayerProfile.nLives -= 1;
		DateTime first = PlayerProfile.nextLife;
		Assert.InRange(first, before.AddMinutes(30), DateTime.Now.AddMinutes(30));

		PlayerProfile.nLives -= 1;
		Assert.Equal(first, PlayerProfile.nextLife);

		PlayerProfile.LifeGained();
		Assert.Equal(4, PlayerProfile.nLives);
		// The timer moves on 30 minutes from its old target, not from the current time.
		Assert.Equal(first.AddMinutes(30), PlayerProfile.nextLife);

		PlayerProfile.LifeGained();
		Assert.Equal(5, PlayerProfile.nLives);
		Assert.Equal(0, PlayerProfile.GetLivesCost());
	}

	[Fact]
	public void AnExpiredTimerGivesOneLifePerPeriodMissedThenStops()
	{
		StartScene(() => { });
		PlayerPrefs.SetInt("nLives", 1);
		PlayerPrefs.SetString("nextLife", DateTime.Now.AddMinutes(-70).Ticks.ToString());
		PlayerProfile.Load();

		// What CheckTimers and RefreshDefault do between them while the timer is in the past.
		int calls = 0;
		while (PlayerProfile.nLives < PlayerProfile.MAX_LIVES && PlayerProfile.nextLife < DateTime.Now)
		{
			PlayerProfile.LifeGained();
			Assert.True(++calls < 10, "LifeGained never moved the timer on");
		}
		// Seventy minutes overdue with a 30-minute period: the target goes −70 → −40 → −10 → +20
		// minutes, so three calls take lives from 1 to 4 before the loop stops.
		Assert.Equal(3, calls);
		Assert.Equal(4, PlayerProfile.nLives);
		Assert.True(PlayerProfile.nextLife > DateTime.Now);
	}

	[Fact]
	public void LocalizationSwitchesLanguageAndWritesCountdowns()
	{
		StartRun();
		Assert.Equal("Play", Localization.Get("play"));
		PlayerProfile.SetLocalization("de");
		Assert.Equal("Spielen", Localization.Get("play"));
		Assert.Equal("de", PlayerPrefs.GetString("language"));

		// The second argument is the number of fields. With two fields minutes do not wrap at 60
		// (90:00), and a negative span prints as zeros.
		Assert.Equal("29:05", Localization.Get(new TimeSpan(0, 29, 5), 2));
		Assert.Equal("90:00", Localization.Get(TimeSpan.FromMinutes(90), 2));
		Assert.Equal("23:59:59", Localization.Get(TimeSpan.FromHours(24) - TimeSpan.FromSeconds(1), 3));
		Assert.Equal("00:00:00", Localization.Get(TimeSpan.FromMinutes(-3), 3));
	}

	[Fact]
	public void MissingKeysAndLanguagesFallBackAndNumbersAreGroupedByLanguage()
	{
		StartRun();
		Assert.Equal("no_such_key", Localization.Get("no_such_key"));
		Assert.Equal("", Localization.Get((string)null));

		PlayerProfile.SetLocalization("xx");
		Assert.Equal("en", Localization.prefix);
		Assert.Equal("en", PlayerPrefs.GetString("language"));

		// Group separators depend on the language: a comma for en, a space for fr, a dot for pt.
		Assert.Equal("1,250", Localization.Get(1250));
		Assert.Equal("-1,234,567", Localization.Get(-1234567));
		Assert.Equal("999", Localization.Get(999));
		PlayerProfile.SetLocalization("fr");
		Assert.Equal("1 250", Localization.Get(1250));
		PlayerProfile.SetLocalization("pt");
		Assert.Equal("1.250", Localization.Get(1250));
	}

	[Fact]
	public void EveryKeyTheScriptsAskForHasATextInAllSixLanguages()
	{
		// CallerFilePath gives this file's path as compiled. Two directory levels up is taken as
		// the folder that holds src.
		string root = Path.GetDirectoryName(Path.GetDirectoryName(SourcePath()));
		// Only literal string keys passed to Localization.Get are matched; keys built at run time
		// are not checked.
		var keys = Directory.GetFiles(Path.Combine(root, "src"), "*.cs")
			.SelectMany(f => Regex.Matches(File.ReadAllText(f), "Localization\\.Get\\s*\\(\\s*\"([^\"]+)\"").Select(m => m.Groups[1].Value))
			.Distinct().ToList();
		// The header row is skipped and column 0 is the key. ToDictionary throws if a key appears
		// twice.
		var rows = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.txt"))
			.Skip(1).Select(l => l.Split('\t')).ToDictionary(r => r[0]);

		// The lower bound fails the test if the scan finds almost nothing, instead of passing an
		// empty key list.
		Assert.True(keys.Count > 200);
		Assert.Empty(keys.Except(rows.Keys));
		// Each row must have seven tab-separated columns, the key plus six languages, none of them
		// blank.
		Assert.Empty(rows.Values.Where(r => r.Length != 7 || r.Any(c => c.Trim().Length == 0)).Select(r => r[0]));
	}

	static string SourcePath([CallerFilePath] string path = "") { return path; }

	[Fact]
	public void CurrencyAndBoostersNeverGoBelowZero()
	{
		StartRun();
		PlayerProfile.AddCurrency(20);
		PlayerProfile.AddCurrency(-30);
		// A withdrawal larger than the balance is refused outright rather than clamped: 20 − 30
		// leaves 20, while 20 − 15 gives 5.
		Assert.Equal(20, PlayerProfile.premiumCurrency);
		PlayerProfile.AddCurrency(-15);
		Assert.Equal(5, PlayerProfile.premiumCurrency);
		Assert.Equal(5, PlayerPrefs.GetInt("premiumCurrency"));

		PlayerProfile.AddBooster(1, 3);
		PlayerProfile.AddBooster(1, -5);
		PlayerProfile.AddBooster(4, 2);
		// Booster 1 goes from 3 to 0 under −5, and AddBooster(4, 2) adds nothing to boosters 1 to
		// 3.
		Assert.Equal(0, PlayerProfile.nBooster1 + PlayerProfile.nBooster2 + PlayerProfile.nBooster3);

		PlayerProfile.nLives = 2;
		Assert.Equal(9, PlayerProfile.GetLivesCost());
		PlayerProfile.RestoreLives();
		Assert.Equal(5, PlayerProfile.nLives);
	}

	[Fact]
	public void ABlockerHoldsProgressUntilItsCluesAreFound()
	{
		StartRun();
		PlayerProfile.SetProgress(30);
		Assert.Equal(30, PlayerProfile.blockerLevel);
		Assert.Equal(-1, PlayerProfile.blockerProgress);

		// Winning the blocker's level puts the blocker up instead of opening level 31.
		PlayerProfile.SetProgress(31);
		Assert.Equal(30, PlayerProfile.progress);
		Assert.Equal(0, PlayerProfile.blockerProgress);
		Assert.Equal(-1, PlayerProfile.lastBlockerProgress);
		Assert.False(PlayerProfile.AllCluesFound());

		PlayerProfile.SetNextClue();
		Assert.True(PlayerProfile.nextClue > DateTime.Now.AddHours(23));
		PlayerProfile.SetBlockerProgress(3);
		// Three clues anchored make AllCluesFound true and record 3 as lastBlockerProgress.
		PlayerProfile.AnchorBlockerProgress();
		Assert.True(PlayerProfile.AllCluesFound());
		Assert.Equal(3, PlayerProfile.lastBlockerProgress);

		PlayerProfile.SetNextBlockerLevel();
		Assert.Equal(31, PlayerProfile.progress);
		// Clearing the blocker opens 31, moves the next blocker to 45 and resets blockerProgress
		// to −1.
		Assert.Equal(45, PlayerProfile.blockerLevel);
		Assert.Equal(-1, PlayerProfile.blockerProgress);

		// A support code jumps past the blockers below the level it opens.
		PlayerProfile.SetProgress(100);
		Assert.Equal(105, PlayerProfile.blockerLevel);

		PlayerProfile.SetStarValue(5, 3, 2000, true);
		PlayerProfile.SetStarValue(5, 1, 100, true);
		// Stars keep the best result: 3, then 1, stays 3. Indices −1 and MAX_LEVEL lie out of
		// range and read 0.
		Assert.Equal(3, PlayerProfile.GetStars(5));
		Assert.Equal(0, PlayerProfile.GetStars(-1));
		Assert.Equal(0, PlayerProfile.GetStars(PlayerProfile.MAX_LEVEL));

		PlayerProfile.AddCurrency(7);
		PlayerProfile.ResetGame();
		Assert.Equal(1, PlayerProfile.progress);
		Assert.Equal(0, PlayerProfile.GetStars(5));
		Assert.Equal(30, PlayerProfile.blockerLevel);
		// ResetGame returns progress, stars and the first blocker to their start but keeps
		// currency.
		Assert.Equal(7, PlayerProfile.premiumCurrency);
	}

	[Fact]
	public void RatingsDontAskReadsTheSavedRatedFlag()
	{
		StartRun();
		Assert.Equal(0, PlayerProfile.ratingsDontAsk);
		Assert.Equal(9, PlayerProfile.ratingsNextLevel);

		// What the rating prompt's "Rate now" writes.
		PlayerProfile.ratingsHasRated = 1;
		PlayerPrefs.SetInt("ratingsHasRated", PlayerProfile.ratingsHasRated);
		Assert.Equal(1, PlayerProfile.ratingsDontAsk);

		Restart(DataPath);
		Assert.Equal(1, PlayerProfile.ratingsDontAsk);
	}
}
