using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// The player's saved state: lives and their refill timer, premium currency, boosters, items, level
/// progress and stars, the clue blockers, the rating prompt, volumes and language. Load reads every
/// value from PlayerPrefs (a key the device does not have yet gives the new-player value) and Save
/// writes them all back under the same keys; the methods that change a value save it themselves,
/// while values the callers assign directly are saved by the caller or by the next Save.
/// Flags that only live for one run (booster choices, tutorial, the last-level and cleared-blocker
/// marks) are not saved.
/// </summary>
public static class PlayerProfile
{
	public const string CURRENT_VERSION = "1.0.0";
	
	/// <summary>The last level. Its blocker (at 510, like every 15th level from 30) ends the story.</summary>
	public const int MAX_LEVEL = 510;
	
	/// <summary>Camera zoom factor applied by UI.SetupCamera.</summary>
	public const float cameraScale = 1f;
	
	// Lives: 5, or 8 with the Sidekick item. One life comes back every LIFE_MINUTES.
	const int LIVES = 5;
	const int LIVES_WITH_SIDEKICK = 8;
	const int LIFE_MINUTES = 30;
	// Refilling the lives costs this much premium currency per missing life.
	const int LIFE_PRICE = 3;
	// Blockers stand on every 15th level from 30 on. After a clue the next search waits this long.
	const int FIRST_BLOCKER = 30;
	const int BLOCKER_STEP = 15;
	const int CLUE_HOURS = 24;
	// After the login prompt has been shown it waits this many days before it shows again.
	const int FACEBOOK_PROMPT_DAYS = 3;
	
	#region Values the callers assign
	public static int progress = 1;
	public static int clipboards = 0;
	public static int videoFails = 0;
	public static int nVideosTotal = 0;
	public static int nVideosPerClue = 0;
	public static int hasWatchedIntro = 0;
	public static int ratingsNextLevel = 9;
	public static int ratingsHasRated = 0;
	public static int itemSpike = 0;
	public static int itemWoodstock = 0;
	
	// Per run only.
	public static bool booster1 = false;
	public static bool booster2 = false;
	public static bool booster3 = false;
	public static bool mapBlockerCleared = false;
	public static bool isTutorial = false;
	public static bool isPlayingLastLevel = false;
	public static bool pesterLives = false;
	public static float dpi = 0f;
	public static float screenDim = 0f;
	#endregion
	
	#region Values changed through the methods below
	static int lives = LIVES;
	static int maxLives = LIVES;
	static DateTime lifeTime = DateTime.MinValue;
	static int currency = 0;
	static int[] boosters = new int[3];
	static int blocker = FIRST_BLOCKER;
	static int clues = -1;
	static int lastClues = -1;
	static DateTime clueTime = DateTime.MinValue;
	static int notifyOn = 0;
	static int facebookPrompt = 1;
	static int facebookLoggedIn = 0;
	static int savedGame = -1;
	static int model = 0;
	static int group = 0;
	static float music = 1f;
	static float sound = 1f;
	static int[] stars = new int[MAX_LEVEL];
	static int[] scores = new int[MAX_LEVEL];
	static bool loaded = false;
	#endregion
	
	/// <summary>
	/// Lives left. Losing a life while the lives were full starts the refill timer: the next life comes
	/// LIFE_MINUTES later. Losing more while it runs leaves the timer as it is. Never below 0.
	/// </summary>
	public static int nLives{
		get{ return lives; }
		set{
			bool wasFull = lives >= maxLives;
			lives = Mathf.Max(0, value);
			StartLifeTimer(wasFull);
		}
	}
	
	/// <summary>
	/// Most lives the player can hold: 5, or 8 with the Sidekick item (set again by Load from itemSpike).
	/// Raising it above full lives starts the refill timer for the new ones.
	/// </summary>
	public static int MAX_LIVES{
		get{ return maxLives; }
		set{
			bool wasFull = lives >= maxLives;
			maxLives = value;
			StartLifeTimer(wasFull);
		}
	}
	
	/// <summary>When the next life comes back (only meaningful while lives are below MAX_LIVES).</summary>
	public static DateTime nextLife{ get{ return lifeTime; } }
	
	public static int premiumCurrency{ get{ return currency; } }
	
	/// <summary>Booster stock: 1 rainbow swirl, 2 striped, 3 popping (see AddBooster).</summary>
	public static int nBooster1{ get{ return boosters[0]; } }
	public static int nBooster2{ get{ return boosters[1]; } }
	public static int nBooster3{ get{ return boosters[2]; } }
	
	/// <summary>The level the next clue blocker stands on.</summary>
	public static int blockerLevel{ get{ return blocker; } }
	
	/// <summary>Clues found at the current blocker: -1 while no blocker is up, then 0 to 3.</summary>
	public static int blockerProgress{
		get{ return clues; }
		set{ clues = value; }
	}
	
	/// <summary>The blocker progress the player was last shown (-1: the blocker has not been introduced yet).</summary>
	public static int lastBlockerProgress{ get{ return lastClues; } }
	
	/// <summary>When the next clue search (video) is allowed.</summary>
	public static DateTime nextClue{ get{ return clueTime; } }
	
	/// <summary>1 when the player asked to be told when the next clue search is allowed.</summary>
	public static int notify{ get{ return notifyOn; } }
	
	/// <summary>1 when the login prompt may show at this launch (see SetNextFacebookPrompt).</summary>
	public static int showFacebookPrompt{ get{ return facebookPrompt; } }
	
	public static int hasEverLoggedIntoFacebook{ get{ return facebookLoggedIn; } }
	
	/// <summary>Level index of the game saved in the middle of a level, or -1.</summary>
	public static int hasSavedGame{ get{ return savedGame; } }
	
	/// <summary>0: blockers are opened with videos and a timer; 1: with friends' help or currency only.</summary>
	public static int monetizationModel{ get{ return model; } }
	
	/// <summary>The shop variant shown to this player (0, 1 or 2), drawn once on the first run and kept.</summary>
	public static int abTestingGroup{ get{ return group; } }
	
	/// <summary>The rating prompt is no longer shown once the player has rated the game: the same saved value as ratingsHasRated.</summary>
	public static int ratingsDontAsk{ get{ return ratingsHasRated; } }
	
	public static float musicVolume{ get{ return music; } }
	public static float soundVolume{ get{ return sound; } }
	
	public static bool hasBeenLoaded{ get{ return loaded; } }
	
	public static bool isLocalizationEnabled{ get{ return true; } }
	
	// Orientations the game may rotate to (landscape left/right, portrait upside down/up).
	public static readonly bool ol = true;
	public static readonly bool @or = true;
	public static readonly bool od = true;
	public static readonly bool ou = true;
	
	#region Load and save
	
	/// <summary>
	/// Reads every saved value again, so nothing from an earlier profile is left in memory, and sets
	/// the language.
	/// </summary>
	public static void Load(){
		progress = PlayerPrefs.GetInt("progress", 1);
		clipboards = PlayerPrefs.GetInt("clipboards", 0);
		videoFails = PlayerPrefs.GetInt("videoFails", 0);
		nVideosTotal = PlayerPrefs.GetInt("nVideosTotal", 0);
		nVideosPerClue = PlayerPrefs.GetInt("nVideosPerClue", 0);
		hasWatchedIntro = PlayerPrefs.GetInt("hasWatchedIntro", 0);
		ratingsNextLevel = PlayerPrefs.GetInt("ratingsNextLevel", 9);
		ratingsHasRated = PlayerPrefs.GetInt("ratingsHasRated", 0);
		itemSpike = PlayerPrefs.GetInt("itemSpike", 0);
		itemWoodstock = PlayerPrefs.GetInt("itemWoodstock", 0);
		pesterLives = PlayerPrefs.GetInt("pesterLives", 0) > 0;
		
		maxLives = itemSpike >= 1 ? LIVES_WITH_SIDEKICK : LIVES;
		lives = Mathf.Clamp(PlayerPrefs.GetInt("nLives", maxLives), 0, maxLives);
		lifeTime = GetDate("nextLife");
		// A profile with lives missing but no timer saved starts the timer now.
		if(lives < maxLives && !PlayerPrefs.HasKey("nextLife"))
			lifeTime = DateTime.Now.AddMinutes(LIFE_MINUTES);
		
		currency = Mathf.Max(0, PlayerPrefs.GetInt("premiumCurrency", 0));
		for(int i = 0; i < boosters.Length; i++)
			boosters[i] = Mathf.Max(0, PlayerPrefs.GetInt("nBooster" + (i + 1), 0));
		
		blocker = PlayerPrefs.GetInt("blockerLevel", FIRST_BLOCKER);
		clues = PlayerPrefs.GetInt("blockerProgress", -1);
		lastClues = PlayerPrefs.GetInt("lastBlockerProgress", -1);
		clueTime = GetDate("nextClue");
		notifyOn = PlayerPrefs.GetInt("notify", 0);
		
		facebookPrompt = DateTime.Now >= GetDate("nextFacebookPrompt") ? 1 : 0;
		facebookLoggedIn = PlayerPrefs.GetInt("hasEverLoggedIntoFacebook", 0);
		savedGame = PlayerPrefs.GetInt("hasSavedGame", -1);
		model = PlayerPrefs.GetInt("monetizationModel", 0);
		if(PlayerPrefs.HasKey("abTestingGroup")){
			group = PlayerPrefs.GetInt("abTestingGroup");
		}else{
			group = UnityEngine.Random.Range(0, 3);
			PlayerPrefs.SetInt("abTestingGroup", group);
		}
		
		music = PlayerPrefs.GetFloat("musicVolume", 1f);
		sound = PlayerPrefs.GetFloat("soundVolume", 1f);
		
		ReadStars();
		
		booster1 = booster2 = booster3 = false;
		mapBlockerCleared = false;
		isTutorial = false;
		isPlayingLastLevel = false;
		
		Localization.prefix = PlayerPrefs.GetString("language", "en");
		
		loaded = true;
	}
	
	/// <summary>Writes every saved value to PlayerPrefs.</summary>
	public static void Save(){
		PlayerPrefs.SetInt("progress", progress);
		PlayerPrefs.SetInt("clipboards", clipboards);
		PlayerPrefs.SetInt("videoFails", videoFails);
		PlayerPrefs.SetInt("nVideosTotal", nVideosTotal);
		PlayerPrefs.SetInt("nVideosPerClue", nVideosPerClue);
		PlayerPrefs.SetInt("hasWatchedIntro", hasWatchedIntro);
		PlayerPrefs.SetInt("ratingsNextLevel", ratingsNextLevel);
		PlayerPrefs.SetInt("ratingsHasRated", ratingsHasRated);
		PlayerPrefs.SetInt("itemSpike", itemSpike);
		PlayerPrefs.SetInt("itemWoodstock", itemWoodstock);
		PlayerPrefs.SetInt("pesterLives", pesterLives ? 1 : 0);
		
		PlayerPrefs.SetInt("nLives", lives);
		SetDate("nextLife", lifeTime);
		PlayerPrefs.SetInt("premiumCurrency", currency);
		for(int i = 0; i < boosters.Length; i++)
			PlayerPrefs.SetInt("nBooster" + (i + 1), boosters[i]);
		
		PlayerPrefs.SetInt("blockerLevel", blocker);
		PlayerPrefs.SetInt("blockerProgress", clues);
		PlayerPrefs.SetInt("lastBlockerProgress", lastClues);
		SetDate("nextClue", clueTime);
		PlayerPrefs.SetInt("notify", notifyOn);
		PlayerPrefs.SetInt("hasEverLoggedIntoFacebook", facebookLoggedIn);
		PlayerPrefs.SetInt("hasSavedGame", savedGame);
		PlayerPrefs.SetInt("monetizationModel", model);
		PlayerPrefs.SetInt("abTestingGroup", group);
		
		PlayerPrefs.SetFloat("musicVolume", music);
		PlayerPrefs.SetFloat("soundVolume", sound);
		PlayerPrefs.SetString("language", Localization.prefix);
		
		WriteStars();
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Starts the game over: progress, stars, blockers and clues, the saved level and the lives timer
	/// (lives are refilled). What was bought (currency, boosters, items) and the settings are kept.
	/// </summary>
	public static void ResetGame(){
		progress = 1;
		Array.Clear(stars, 0, stars.Length);
		Array.Clear(scores, 0, scores.Length);
		blocker = FIRST_BLOCKER;
		clues = -1;
		lastClues = -1;
		clueTime = DateTime.MinValue;
		clipboards = 0;
		videoFails = 0;
		nVideosPerClue = 0;
		savedGame = -1;
		lives = maxLives;
		pesterLives = false;
		booster1 = booster2 = booster3 = false;
		mapBlockerCleared = false;
		Save();
	}
	
	#endregion
	
	#region Lives
	
	/// <summary>
	/// The refill timer has run out: one life comes back. Below MAX_LIVES the timer moves on by one
	/// period from where it stood, so time spent away gives back one life per period missed (the map
	/// calls this again while the timer is still in the past); at MAX_LIVES the timer stops.
	/// </summary>
	public static void LifeGained(){
		if(lives < maxLives)
			lives++;
		
		if(lives < maxLives){
			lifeTime = lifeTime.AddMinutes(LIFE_MINUTES);
		}else{
			pesterLives = false;
		}
		Save();
	}
	
	/// <summary>Fills the lives (bought with currency); the refill timer stops.</summary>
	public static void RestoreLives(){
		if(lives < maxLives)
			lives = maxLives;
		pesterLives = false;
		Save();
	}
	
	/// <summary>Premium currency to fill the lives: LIFE_PRICE a missing life, 0 when they are full.</summary>
	public static int GetLivesCost(){
		return Mathf.Max(0, maxLives - lives) * LIFE_PRICE;
	}
	
	/// <summary>
	/// The player closed the lives shop with no lives left: the reminder that the lives are full again
	/// is kept, saved with the time they will be full ("pesterTime"), for the local notification.
	/// Nothing is kept while pesterLives is off or the lives are full.
	/// </summary>
	public static void ResendPester(){
		if(!pesterLives || lives >= maxLives){
			pesterLives = false;
			PlayerPrefs.SetInt("pesterLives", 0);
			PlayerPrefs.DeleteKey("pesterTime");
			return;
		}
		
		DateTime full = lifeTime.AddMinutes(LIFE_MINUTES * (maxLives - lives - 1));
		PlayerPrefs.SetInt("pesterLives", 1);
		SetDate("pesterTime", full);
	}
	
	static void StartLifeTimer(bool wasFull){
		if(wasFull && lives < maxLives)
			lifeTime = DateTime.Now.AddMinutes(LIFE_MINUTES);
	}
	
	#endregion
	
	#region Currency and boosters
	
	/// <summary>
	/// Adds (or, negative, spends) premium currency and saves it. A spend larger than the balance is
	/// refused: nothing is taken and a warning is logged (callers check the balance first).
	/// </summary>
	public static void AddCurrency(int amount){
		if(currency + amount < 0){
			Debug.LogWarning("PlayerProfile: cannot spend " + (-amount) + " with a balance of " + currency);
			return;
		}
		currency += amount;
		PlayerPrefs.SetInt("premiumCurrency", currency);
	}
	
	/// <summary>
	/// Adds count boosters of a kind (1 rainbow swirl, 2 striped, 3 popping; negative uses them, not
	/// below 0) and saves the stock. Another kind is ignored with a warning.
	/// </summary>
	public static void AddBooster(int kind, int count){
		if(kind < 1 || kind > boosters.Length){
			Debug.LogWarning("PlayerProfile: no booster of kind " + kind);
			return;
		}
		boosters[kind - 1] = Mathf.Max(0, boosters[kind - 1] + count);
		PlayerPrefs.SetInt("nBooster" + kind, boosters[kind - 1]);
	}
	
	#endregion
	
	#region Progress and stars
	
	/// <summary>Stars (0 to 3) won on a level, by zero-based index; 0 for an index past the last level.</summary>
	public static int GetStars(int index){
		if(index < 0 || index >= stars.Length)
			return 0;
		return stars[index];
	}
	
	/// <summary>Best score on a level, by zero-based index; 0 for an index past the last level.</summary>
	public static int GetScore(int index){
		if(index < 0 || index >= scores.Length)
			return 0;
		return scores[index];
	}
	
	/// <summary>
	/// Records a result on a level (zero-based index): the best stars (0 to 3) and the best score are
	/// kept, so a poorer result never lowers them. save writes them to PlayerPrefs at once.
	/// </summary>
	public static void SetStarValue(int index, int nStars, int score, bool save){
		if(index < 0 || index >= stars.Length){
			Debug.LogWarning("PlayerProfile: no level with index " + index);
			return;
		}
		stars[index] = Mathf.Max(stars[index], Mathf.Clamp(nStars, 0, 3));
		scores[index] = Mathf.Max(scores[index], score);
		if(save)
			WriteStars();
	}
	
	/// <summary>
	/// Makes level the highest one open (at most MAX_LEVEL) and saves. The one step past the blocker's
	/// own level (its level just won) does not open the next level but puts the blocker up: clues 0,
	/// not yet introduced. A jump further (a support code) passes every blocker below the new level.
	/// </summary>
	public static void SetProgress(int level){
		if(progress == blocker && level == blocker + 1){
			if(clues < 0){
				clues = 0;
				lastClues = -1;
			}
		}else{
			progress = Mathf.Clamp(level, 1, MAX_LEVEL);
			if(progress > blocker){
				blocker = FirstBlockerFrom(progress);
				clues = -1;
				lastClues = -1;
			}
		}
		Save();
	}
	
	#endregion
	
	#region Blockers and clues
	
	/// <summary>Sets the clues found at the current blocker (-1 to 3) and saves.</summary>
	public static void SetBlockerProgress(int value){
		clues = Mathf.Clamp(value, -1, 3);
		Save();
	}
	
	/// <summary>Marks the current blocker progress as shown to the player and saves.</summary>
	public static void AnchorBlockerProgress(){
		lastClues = clues;
		Save();
	}
	
	/// <summary>A clue was found: the next search is allowed CLUE_HOURS from now. Saves.</summary>
	public static void SetNextClue(){
		clueTime = DateTime.Now.AddHours(CLUE_HOURS);
		Save();
	}
	
	/// <summary>True once the 3 clues of the current blocker are found.</summary>
	public static bool AllCluesFound(){
		return clues >= 3;
	}
	
	/// <summary>
	/// The blocker is cleared: the level after it opens, the next blocker stands 15 levels further
	/// and is not up yet. Saves.
	/// </summary>
	public static void SetNextBlockerLevel(){
		if(progress == blocker && progress < MAX_LEVEL)
			progress++;
		blocker = FirstBlockerFrom(Mathf.Max(progress, blocker + 1));
		clues = -1;
		lastClues = -1;
		Save();
	}
	
	/// <summary>Switches the clue reminder on or off and saves.</summary>
	public static void ToggleNotify(){
		notifyOn = notifyOn > 0 ? 0 : 1;
		PlayerPrefs.SetInt("notify", notifyOn);
	}
	
	static int FirstBlockerFrom(int level){
		if(level <= FIRST_BLOCKER)
			return FIRST_BLOCKER;
		return FIRST_BLOCKER + (level - FIRST_BLOCKER + BLOCKER_STEP - 1) / BLOCKER_STEP * BLOCKER_STEP;
	}
	
	#endregion
	
	#region Settings
	
	/// <summary>The login prompt has been shown: it waits FACEBOOK_PROMPT_DAYS before it shows again.</summary>
	public static void SetNextFacebookPrompt(){
		facebookPrompt = 0;
		SetDate("nextFacebookPrompt", DateTime.Now.AddDays(FACEBOOK_PROMPT_DAYS));
	}
	
	/// <summary>The player has logged in to the social network: the login prompt need not show again. Saves it.</summary>
	public static void SetLoggedIntoFacebook(){
		facebookLoggedIn = 1;
		PlayerPrefs.SetInt("hasEverLoggedIntoFacebook", facebookLoggedIn);
	}
	
	/// <summary>Sets the sound effects volume (0 to 1; 0 is off) and saves it.</summary>
	public static void SetSoundVolume(float volume){
		sound = Mathf.Clamp01(volume);
		PlayerPrefs.SetFloat("soundVolume", sound);
	}
	
	/// <summary>Sets the music volume (0 to 1; 0 is off) and saves it.</summary>
	public static void SetMusicVolume(float volume){
		music = Mathf.Clamp01(volume);
		PlayerPrefs.SetFloat("musicVolume", music);
	}
	
	/// <summary>Switches the language ("en", "fr", "it", "de", "es" or "pt"; anything else gives English) and saves it.</summary>
	public static void SetLocalization(string language){
		Localization.prefix = language;
		PlayerPrefs.SetString("language", Localization.prefix);
	}
	
	#endregion
	
	#region Storage helpers
	
	// Dates are kept as their tick count; a missing or broken value is DateTime.MinValue (long past).
	static DateTime GetDate(string key){
		long ticks;
		if(long.TryParse(PlayerPrefs.GetString(key, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks) &&
			ticks >= DateTime.MinValue.Ticks && ticks <= DateTime.MaxValue.Ticks)
			return new DateTime(ticks);
		return DateTime.MinValue;
	}
	
	static void SetDate(string key, DateTime date){
		PlayerPrefs.SetString(key, date.Ticks.ToString(CultureInfo.InvariantCulture));
	}
	
	// Stars are one digit a level ("stars"), scores a comma-separated list ("scores").
	static void ReadStars(){
		Array.Clear(stars, 0, stars.Length);
		Array.Clear(scores, 0, scores.Length);
		
		string starText = PlayerPrefs.GetString("stars", string.Empty);
		for(int i = 0; i < starText.Length && i < stars.Length; i++){
			if(starText[i] >= '0' && starText[i] <= '3')
				stars[i] = starText[i] - '0';
		}
		
		string[] scoreText = PlayerPrefs.GetString("scores", string.Empty).Split(',');
		for(int i = 0; i < scoreText.Length && i < scores.Length; i++){
			int score;
			if(int.TryParse(scoreText[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out score))
				scores[i] = Mathf.Max(0, score);
		}
	}
	
	static void WriteStars(){
		char[] starText = new char[stars.Length];
		string[] scoreText = new string[scores.Length];
		for(int i = 0; i < stars.Length; i++){
			starText[i] = (char)('0' + stars[i]);
			scoreText[i] = scores[i].ToString(CultureInfo.InvariantCulture);
		}
		PlayerPrefs.SetString("stars", new string(starText));
		PlayerPrefs.SetString("scores", string.Join(",", scoreText));
	}
	
	#endregion
}
