/*
 * Runs the map scene's menu and popup layer. Public fields hold each popup's on flag, root object
 * and clickable renderers and labels, and private fields track the current GameState, input, swipe
 * and timing values. Awake loads the player profile, sets up the music toggle and may skip the
 * title screen. OnLevelWasLoaded can schedule one delayed reload of the "map" scene, guarded by
 * static flags that outlive the component. InitializeAds registers OnVideoFinished and
 * OnV4VCResult with AdColony before configuring it; PlayV4VCAd pauses music and locks rotation,
 * OnVideoFinished restores both, and OnV4VCResult records a rewarded view and picks the next
 * state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class MapButtons : MonoBehaviour
{
    public bool isButtonDown = false;
    public bool firstEnteredMap = true;
    public LevelList levelList;
    public MapManager mapManager;
    public AudioSource music;
    public VertexColorFade darkenBackground;
    public GameObject blackOverlay; 
    
        public bool returnToDefault = false;
    
    public Transform[] mapCharacters;
    
    bool isFreshLaunch = true;
    
    /// <summary>
    /// state is the GameState on screen and prevState the one before it, both starting at
    /// TitleScreen; OnV4VCResult changes the state through SetState rather than by assigning the
    /// field.
    /// </summary>
    GameState state = GameState.TitleScreen;
    GameState prevState = GameState.TitleScreen;
    int buttonID = -1;
    
    /// <summary>
    /// Each popup block below follows one pattern: a public on flag, the popup's root GameObject,
    /// and the Renderer, TextMesh and BitmapText parts it shows. As public fields of a
    /// MonoBehaviour, these can be assigned in the Inspector.
    /// </summary>
    public bool searching2On = false;
    public GameObject searching2;
    public GameObject searching2_win;
    public GameObject searching2_lose;
    public BitmapText searching2_title;
    public TextMesh searching2_desc;
    
    public bool searching1On = false;
    public GameObject searching1;
    public Renderer searching1_a;
    public Renderer searching1_b;
    public Renderer searching1_c;
    public BitmapText searching1_title;
    public TextMesh searching1_desc;
    
    public bool exitGameOn = false;
    public GameObject exitGame;
    public Renderer exitGame_yes;
    public Renderer exitGame_no;
    public BitmapText exitGame_title;
    
    public bool buySpecialOn = false;
    public GameObject buySpecial;
    public BitmapText buySpecial_Title;
    public BitmapText buySpecial_DescRed;
    public Renderer buySpecial_Close;
    public Renderer buySpecial_Yes;
    public TextMesh buySpecial_DescBlue;
    public TextMesh buySpecial_ButtonText;
    
    public bool buyLives2On = false;
    public GameObject buyLives2;
    public BitmapText buyLives2_Title;
    public BitmapText buyLives2_Cost;
    public Renderer buyLives2_Close;
    public Renderer buyLives2_Yes;
    public Renderer buyLives2_Info;
    public Renderer buyLives2_Info2;
    public TextMesh buyLives2_DescBlue;
    public TextMesh buyLives2_ButtonText;
    public TextMesh buyLives2_RefillLifeBar;
    
    public bool facebookPromptOn = false;
    public GameObject facebookPrompt;
    public Renderer facebookPrompt_Close;
    public Renderer facebookPrompt_Login;
    public TextMesh facebookPrompt_Text1;
    public TextMesh facebookPrompt_Text2;
    public TextMesh facebookPrompt_Text3;
    
    public bool confirmPurchaseOn = false;
    public GameObject confirmPurchase;
    public TextMesh confirmPurchase_currency;
    
    public bool resetGameOn = false;
    public GameObject resetGame;
    public BitmapText resetGame_Title;
    public Renderer resetGame_Close;
    public Renderer resetGame_Yes;
    public Renderer resetGame_No;
    public TextMesh resetGame_WarningText;
    
    public bool helpFriendsOn = false;
    public GameObject helpFriends;
    public BitmapText helpFriends_Title;
    public BitmapText helpFriends_HelpText;
    public Renderer helpFriends_Close;
    public Renderer helpFriends_Help;
    public Renderer helpFriends_Face1;
    public Renderer helpFriends_Face2;
    public Renderer helpFriends_Face3;
    public GameObject helpFriends_Clue1;
    public GameObject helpFriends_Clue2;
    public GameObject helpFriends_Clue3;
    public TextMesh helpFriends_FindTheClues;
    public TextMesh helpFriends_Name1;
    public TextMesh helpFriends_Name2;
    public TextMesh helpFriends_Name3;
    public GameObject helpFriends_GO1;
    public GameObject helpFriends_GO2;
    public GameObject helpFriends_GO3;
    
    public bool buyLivesOn = false;
    public GameObject buyLives;
    public BitmapText buyLives_Title;
    public BitmapText buyLives_Cost;
    public Renderer buyLives_Close;
    public Renderer buyLives_PremiumCurrency;
    public Renderer buyLives_Yes;
    public Renderer buyLives_No;
    public TextMesh buyLives_PremiumCurrencyText;
    public TextMesh buyLives_RefillLifeBar;
    /// <summary>
    /// Starts at 15, the same value boosterPrice starts at, and is private, so only this class can
    /// change it.
    /// </summary>
    int livesCost = 15;
    
    public bool supportCodeOn = false;
    public GameObject supportCode;
    public BitmapText supportCode_Title;
    public Renderer supportCode_Close;
    public Renderer supportCode_Submit;
    public SupportCode supportCodeClass;
    public TextMesh supportCode_SubmitText;
    public TextMesh supportCode_Message1;
    public TextMesh supportCode_Message2;
    public TextMesh supportCode_Message3;
    
    public bool infoOn = false;
    public GameObject info;
    public BitmapText info_Title;
    public Renderer info_Close;
    
    public bool languageOn = false;
    public GameObject language;
    public BitmapText language_Title;
    public Renderer language_Close;
    public Renderer language_US;
    public Renderer language_FR;
    public Renderer language_IT;
    public Renderer language_DE;
    public Renderer language_ES;
    public Renderer language_PT;
    
    public bool legalOn = false;
    public GameObject legal;
    public BitmapText legal_Title;
    public Renderer legal_Close;
    public Renderer legal_PrivacyPolicy;
    public Renderer legal_TermsOfUse;
    public TextMesh legal_PrivacyPolicyText;
    public TextMesh legal_TermsOfUseText;
    
    public bool settingsOn = false;
    public GameObject settings;
    public BitmapText settings_Title;
    public Renderer settings_Close;
    public Renderer settings_ResetGame;
	public Renderer settings_Facebook;
    public Renderer settings_SupportCode;
    public Renderer settings_Legal;
    public Renderer settings_Music;
    public Renderer settings_Sound;
    public Renderer settings_Info;
    public Renderer settings_Languages;
    
    public TextMesh settings_ResetGameText;
	public TextMesh settings_FacebookText;
    public TextMesh settings_SupportCodeText;
    public TextMesh settings_LegalText;
    public GameObject[] settings_Flags;
    
    public bool currencyOn = false;
    public GameObject currency;
    public BitmapText currency_Title;
    public Renderer currency_Button1;
    public Renderer currency_Button2;
    public Renderer currency_Button3;
    public Renderer currency_Button4;
    public Renderer currency_Button5;
    public Renderer currency_Button6;
    public Renderer currency_Close;
    public TextMesh currency_ButtonText1;
    public TextMesh currency_ButtonText2;
    public TextMesh currency_ButtonText3;
    public TextMesh currency_ButtonText4;
    public TextMesh currency_ButtonText5;
    public TextMesh currency_ButtonText6;
    public TextMesh currency_ButtonText1a;
    public TextMesh currency_ButtonText2a;
    public TextMesh currency_ButtonText3a;
    public TextMesh currency_ButtonText4a;
    public TextMesh currency_ButtonText5a;
    public TextMesh currency_ButtonText6a;
    public TextMesh currency_Description;
    public GameObject[] currency_abGroup0;
    public GameObject[] currency_abGroup1;
    public GameObject[] currency_abGroup2;
    public BitmapText[] currency_Bundles;
    
    public bool titleScreenOn = false;
    public GameObject titleScreen;
    public BitmapText titleScreen_PlayText;
    public BitmapText titleScreen_SettingsText;
    public BitmapText titleScreen_HelpText;
    public BitmapText titleScreen_MoreText;
    public BitmapText titleScreen_FacebookText;
    public Renderer titleScreen_Play;
    public Renderer titleScreen_Settings;
    public Renderer titleScreen_Help;
    public Renderer titleScreen_More;
	public Renderer titleScreen_Facebook;
    
	int margin = 40;
	
    public GameObject map;
    public bool nextOn = true;
    public bool prevOn = true;
    
    public bool defaultOn = false;
    public UIText default_nLives;
    public BitmapText default_nextText;
    public BitmapText default_prevText;
    public Renderer default_PremiumCurrency;
    public Renderer default_Lives;
	public Renderer default_Pause;
    public Renderer default_Play;
    public Renderer default_Next;
    public Renderer default_Prev;
    public TextMesh default_NextLifeText;
    public TextMesh default_PremiumCurrencyText;
    public GameObject default_SpikeIcon;
	
    public bool mapBlockerOn = false;
    public GameObject mapBlocker;
    public BitmapText mapBlocker_Title;
    public BitmapText mapBlocker_SkipCost;
    public ScoreBarBackground mapBlocker_TimeBar;
    public Renderer mapBlocker_ContinueSearch;
    public Renderer mapBlocker_Facebook;
    public Renderer mapBlocker_Skip;
    public Renderer mapBlocker_Close;
    public Renderer mapBlocker_Next;
    public TextMesh mapBlocker_TimerText;
    public TextMesh mapBlocker_ContinueSearchText;
    public TextMesh mapBlocker_FacebookText;
    public TextMesh mapBlocker_SkipText;
    public Renderer mapBlocker_Item1;
    public Renderer mapBlocker_Item2;
    public Renderer mapBlocker_Item3;
    public Renderer mapBlocker_Question1;
    public Renderer mapBlocker_Question2;
    public Renderer mapBlocker_Question3;
    public Transform mapBlocker_ClueParent1;
    public Transform mapBlocker_ClueParent2;
    public Transform mapBlocker_ClueParent3;
    
    public bool mapBlocker2On = false;
    public GameObject mapBlocker2;
    public BitmapText mapBlocker2_Title;
    public BitmapText mapBlocker2_SkipCost;
    public ScoreBarBackground mapBlocker2_TimeBar;
    public Renderer mapBlocker2_ContinueSearch;
    public Renderer mapBlocker2_Facebook;
    public Renderer mapBlocker2_Skip;
    public Renderer mapBlocker2_Close;
    public Renderer mapBlocker2_Next;
    public TextMesh mapBlocker2_TimerText;
    public TextMesh mapBlocker2_ContinueSearchText;
    public TextMesh mapBlocker2_FacebookText;
    public TextMesh mapBlocker2_SkipText;
    public Renderer mapBlocker2_Item1;
    public Renderer mapBlocker2_Item2;
    public Renderer mapBlocker2_Item3;
    public Renderer mapBlocker2_Question1;
    public Renderer mapBlocker2_Question2;
    public Renderer mapBlocker2_Question3;
    public Transform mapBlocker2_ClueParent1;
    public Transform mapBlocker2_ClueParent2;
    public Transform mapBlocker2_ClueParent3;
    
    public bool allFoundOn = false;
    public GameObject allFound;
    public BitmapText allFound_Title;
    public Renderer allFound_Close;
    public Renderer allFound_Next;
    public TextMesh allFound_CharacterText;
    public GameObject[] allFound_animations;
    public Transform allFound_ClueParent1;
    public Transform allFound_ClueParent2;
    public Transform allFound_ClueParent3;
    
    public bool clickedOnCharacter = false;
    float nextClickOnCharacter = 0f;
    
    public bool watchVideosOn = false;
    public GameObject watchVideos;
    public BitmapText watchVideos_Title;
    public Renderer watchVideos_Close;
    public Renderer watchVideos_Play;
    public GameObject watchVideos_ClueParent1;
    public GameObject watchVideos_ClueParent2;
    public GameObject watchVideos_ClueParent3;
    public GameObject watchVideos_DefaultIcon;
    public GameObject watchVideos_ClueIcon;
    public MeshFilter watchVideos_Icon;
    public TextMesh watchVideos_ButtonText;
    
    public bool nextClueOn = false;
    public GameObject nextClue;
    public BitmapText nextClue_Title;
    public ScoreBarBackground nextClue_TimeBar;
    public Renderer nextClue_NotifyMe;
    public Renderer nextClue_NotifyMeTick;
    public Renderer nextClue_Next;
    public TextMesh nextClue_TimerText;
    public TextMesh nextClue_NotifyMeText;
    
    public bool clueDiscoveredOn = false;
    public GameObject clueDiscovered;
    public BitmapText clueDiscovered_Title;
    public Renderer clueDiscovered_Next;
    public GameObject clueDiscovered_FacebookStuff;
    public Renderer clueDiscovered_FacebookPortrait;
    public TextMesh clueDiscovered_FacebookText;
    public Transform clueDiscovered_ClueParent;
    
    public bool thoughtBubbleOn = false;
    public GameObject thoughtBubble;
    public GameObject thoughtBubble2;
    
    public bool speechBubbleOn = false;
    public GameObject speechBubble;
    public GameObject speechBubble2;
    public TextMesh speechBubble_Text;
    public TextMesh speechBubble_Text2;
    bool drawingFullText = false;
    
    public bool preGameOn = false;
    public GameObject preGame;
    public BitmapText preGame_Title;
    public BitmapText preGame_ScoreTarget;
    public BitmapText preGame_PlayText;
    public BitmapText preGame_nBooster1;
    public BitmapText preGame_nBooster2;
    public BitmapText preGame_nBooster3;
    public Renderer preGame_Play;
    public Renderer preGame_Close;
    public Renderer preGame_BoosterStripes;
    public Renderer preGame_BoosterPopping;
    public Renderer preGame_BoosterSwirl;
    public Renderer preGame_star1;
    public Renderer preGame_star2;
    public Renderer preGame_star3;
	public Renderer preGame_Tutorial;
	public GameObject preGame_Tutorial2;
	public GameObject preGame_BoosterStripesHighlight;
	public GameObject preGame_BoosterPoppingHighlight;
	public GameObject preGame_BoosterSwirlHighlight;
    public TextMesh preGame_Description;
    public TextMesh preGame_SelectBoosters;
    
    public bool preGame2On = false;
    public GameObject preGame2;
    public BitmapText preGame2_Title;
    public BitmapText preGame2_ScoreTarget;
    public BitmapText preGame2_PlayText;
    public BitmapText preGame2_nBooster1;
    public BitmapText preGame2_nBooster2;
    public BitmapText preGame2_nBooster3;
    public Renderer preGame2_Play;
    public Renderer preGame2_Close;
    public Renderer preGame2_BoosterStripes;
    public Renderer preGame2_BoosterPopping;
    public Renderer preGame2_BoosterSwirl;
    public Renderer preGame2_star1;
    public Renderer preGame2_star2;
    public Renderer preGame2_star3;
	public Renderer preGame2_Tutorial;
	public GameObject preGame2_Tutorial2;
	public GameObject preGame2_BoosterStripesHighlight;
	public GameObject preGame2_BoosterPoppingHighlight;
	public GameObject preGame2_BoosterSwirlHighlight;
    public TextMesh preGame2_Description;
    public TextMesh preGame2_SelectBoosters;
    public bool preGame2SubPanel = false;
    bool isPreGame2 = false;
    
    public GameObject preGame2_FacebookTab;
    public GameObject preGame2_Friend1;
    public GameObject preGame2_Friend2;
    public GameObject preGame2_Friend3;
    public GameObject preGame2_Face1;
    public GameObject preGame2_Face2;
    public GameObject preGame2_Face3;
    public GameObject preGame2_PlayerFace1;
    public GameObject preGame2_PlayerFace2;
    public GameObject preGame2_PlayerFace3;
    public BitmapText preGame2_Rank1;
    public BitmapText preGame2_Rank2;
    public BitmapText preGame2_Rank3;
    public TextMesh preGame2_FriendText1;
    public TextMesh preGame2_FriendText2;
    public TextMesh preGame2_FriendText3;
	
    public Material preGame2_FaceMaterial1;
    public Material preGame2_FaceMaterial2;
    public Material preGame2_FaceMaterial3;
    
    public Renderer preGame2_Next;
    public Renderer preGame2_Prev;
    public Renderer preGame2_Highscores;
    int nValidatedHelp = 0;
    
    public bool buyBoosterOn = false;
    public GameObject buyBooster;
    public BitmapText buyBooster_Title;
    public BitmapText buyBooster_Price;
    public Renderer buyBooster_PremiumCurrency;
    public Renderer buyBooster_Close;
    public Renderer buyBooster_Yes;
    public Renderer buyBooster_No;
    public TextMesh buyBooster_Description;
    public TextMesh buyBooster_BuyPack;
    public TextMesh buyBooster_PremiumCurrencyText;
    public GameObject buyBooster_Pack1;
    public GameObject buyBooster_Pack2;
    public GameObject buyBooster_Pack3;
    
    public GameObject pause;
    public Renderer pause_Return;
    public Renderer pause_Music;
    public Renderer pause_Sound;
    public Renderer pause_Exit;
    
    Transform buttonDown;
    float nextClick = 0;
    
    /// <summary>
    /// These flags are static, so they belong to the class rather than to a MapButtons instance and
    /// keep their values when a scene load replaces the component. OnLevelWasLoaded depends on
    /// reloaded staying true after ReloadScene runs.
    /// </summary>
    static bool hasRecalibratedScreen = false;
    static bool reloaded = false;
    /// <summary>
    /// This is an instance field, so a MapButtons created by a newly loaded scene starts with it
    /// false, unlike the static reloaded.
    /// </summary>
    bool isReloadingScene = false;
    static bool isBadDevice = false;
    public int w1 = 0;
    public int h1 = 0;
    public int w2 = 0;
    public int h2 = 0;
    bool checkResNextFrame = false;
    public UIElement[] androidCorr;
    
    /// <summary>
    /// These start empty; InitializeAds fills them for the running platform just before passing
    /// them to AdColony.Configure.
    /// </summary>
    public string adcolonyAppID = string.Empty;
    public string adcolonyZoneID = string.Empty;
    public string adcolonyVersion = string.Empty;
    
    bool fadeOutMusic = false;
    float startFadeOut;
    float fadeOutDuration = 0.25f;
    Vector3 mouseDownOn = Vector3.zero;
    float mouseDownAt;
    bool swipeU = false;
    bool swipeD = false;
    bool swipeL = false;
    bool swipeR = false;
    bool needToResetLife = false;
    
    public StreamingMap streamingMap;
    int selectedLevel = 0;
    bool waitForSecondMouseUp = false;
    bool didPlayerTryToPlay = false;
    int itemType = 0;
    int boosterPrice = 15;
    /// <summary>
    /// The array has a fixed length of three, so valid indices are 0 to 2 and any higher index
    /// throws IndexOutOfRangeException.
    /// </summary>
    string[] helpIDs = new string[3];
    int debugCount = 0;
    
    bool newClueFound = false;
    bool newVideoWatched = false;
    bool didFindClueFragment = false;

    bool searching2TextSwap = false;
    float finishSearching;
    bool hasPlayedCollectedSound = false;
    public bool showSecondBubble = false;
    
    bool isPlayerFaceSetup = false;
    bool isLoggedIntoFacebook = false;
    int preGame2_currentPage = -1;
    
    int item = 0;
    int oldSpikeValue = 0;
    int oldWoodstockValue = 0;
    int oldLivesValue = 0;
    
    bool isMapReloadRequired = false;
    bool isCodeSubmitted = false;
    bool isSupportCodeSubmitEnabled = true;
    int nPip = 0;
    float nextPip = 0;
    float pipDelta = 0.25f;
    float supportCodeSubmittedAt;
    
    /// <summary>
    /// These are public and static, so other classes can read them without a MapButtons reference
    /// and they survive scene loads; ReloadScene sets firstLoadedGame back to true before loading
    /// the map scene.
    /// </summary>
    public static bool firstLoadedGame = true;
    public static int lastPlayedMapIndex = -1;
	
    Transform bounceBack;
    float startBounceBack;

    /// <summary>
    /// Sets the store, app and zone values for the platform, hooks the two video callbacks and
    /// configures AdColony. It must run before PlayV4VCAd, or the callbacks that resume music and
    /// apply rewards are not attached.
    /// </summary>
    public void InitializeAds()
    {
        // Only Android gets the Google store values. IPhonePlayer shares its label with default,
        // so every other platform, the editor included, is configured with the iOS values.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                adcolonyVersion = "version:1.7.0,store:google";
                adcolonyAppID = "ADCOLONY_ANDROID_APP_ID";
                adcolonyZoneID = "ADCOLONY_ANDROID_ZONE_ID";
                break;
            case RuntimePlatform.IPhonePlayer:
            default:
                adcolonyVersion = "version:1.7.0,store:iOS";
                adcolonyAppID = "ADCOLONY_IOS_APP_ID";
                adcolonyZoneID = "ADCOLONY_IOS_ZONE_ID";
                break;
        }
        
        // The callbacks are assigned before Configure so they are in place before any video can
        // run. Plain assignment replaces any handler set earlier instead of adding a second one.
        AdColony.OnVideoFinished = OnVideoFinished;
        AdColony.OnV4VCResult = OnV4VCResult;
        // The zone array holds a single entry, the zone ID chosen by the switch above.
        AdColony.Configure(adcolonyVersion, adcolonyAppID, new string[] { adcolonyZoneID });
    }

    /// <summary>
    /// Plays a rewarded video only if one is ready for zoneID. prePopup true goes through OfferV4VC
    /// and false through ShowV4VC, and postPopup is passed unchanged to either call.
    /// </summary>
    public void PlayV4VCAd(string zoneID, bool prePopup, bool postPopup)
    {
        if (AdColony.IsV4VCAvailable(zoneID))
        {
            // Music is paused and all four autorotate directions are switched off, so the current
            // orientation holds during the video; OnVideoFinished undoes both.
            music.Pause();
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.autorotateToPortrait = false;
            // The watch-videos popup is hidden before the ad plays. If the reward fails,
            // OnV4VCResult returns to GameState.WatchVideos.
            watchVideos.SetActive(false);
            
            if (prePopup)
                AdColony.OfferV4VC(postPopup, zoneID);
            else
                AdColony.ShowV4VC(postPopup, zoneID);
        }
        else
        {
            // When no video is available, nothing is paused or locked and the state is not
            // changed; the player sees only an alert with the localized no_video text.
            GameManager.Instance.ShowAlertView(string.Empty, Localization.Get("no_video"), null);
            Debug.Log("V4VC Ad Not Available");
        }
    }

    /// <summary>
    /// The result argument is not read, so music resumes and rotation is restored whether or not
    /// the video played to the end.
    /// </summary>
    void OnVideoFinished(bool result)
    {
        music.Play();
        // A direction is allowed again only when its PlayerProfile flag (ol, or, od or ou) is true
        // and GameManager reports rotation as unlocked. For example, with rotation locked all four
        // stay false even if every flag is true. The @ before or is C#'s verbatim-identifier
        // prefix.
        bool rotationLocked = GameManager.IsRotationLocked();
        Screen.autorotateToLandscapeLeft = PlayerProfile.ol && !rotationLocked;
        Screen.autorotateToLandscapeRight = PlayerProfile.@or && !rotationLocked;
        Screen.autorotateToPortraitUpsideDown = PlayerProfile.od && !rotationLocked;
        Screen.autorotateToPortrait = PlayerProfile.ou && !rotationLocked;
        // AutoRotation is requested after the flags are set, so the screen can settle on any
        // direction that was just re-enabled.
        GameManager.SetOrientation(UnityEngine.ScreenOrientation.AutoRotation);
        Debug.Log("On Video Finished");
    }

    /// <summary>
    /// Only success is read; name and amount are ignored, so a reward counts the same whatever name
    /// or amount the SDK reports.
    /// </summary>
    void OnV4VCResult(bool success, string name, int amount)
    {
        if (success)
        {
            // Both counters go up by one and are written to PlayerPrefs under matching key names,
            // so the stored and in-memory values agree. For example, totals of 4 and 1 become 5
            // and 2.
            PlayerProfile.nVideosTotal++;
            PlayerProfile.nVideosPerClue++;
            PlayerPrefs.SetInt("nVideosTotal", PlayerProfile.nVideosTotal);
            PlayerPrefs.SetInt("nVideosPerClue", PlayerProfile.nVideosPerClue);
            watchVideos.SetActive(false);
            // A rewarded view moves on to Searching1, and a failed one sends the player back to
            // WatchVideos.
            SetState(GameState.Searching1);
        }
        else
        {
            SetState(GameState.WatchVideos);
            Debug.LogWarning("V4VC FAILED!");
        }
    }

    /// <summary>
    /// Runs when the component wakes. It sets up the profile, music and sound before the title
    /// screen is shown or skipped, and the sound volume is applied last.
    /// </summary>
    void Awake()
    {
        Debug.Log("MapButtons::Awake");
        CheckBadDevices();
        
        // The profile is read only while hasBeenLoaded is false, so a later scene load keeps the
        // values already in memory.
        if (!PlayerProfile.hasBeenLoaded)
            PlayerProfile.Load();
        
        // When volume is zero or less, the button's own renderer is shown and its first child is
        // hidden; otherwise it is the reverse. The music AudioSource is enabled only when volume
        // is above zero. GetChild(0) needs pause_Music to have at least one child, or it throws.
        if (PlayerProfile.musicVolume > 0)
        {
            pause_Music.enabled = false;
            pause_Music.transform.GetChild(0).gameObject.renderer.enabled = true;
            music.enabled = true;
        }
        else
        {
            pause_Music.enabled = true;
            pause_Music.transform.GetChild(0).gameObject.renderer.enabled = false;
            music.enabled = false;
        }
        
        // Once the map blocker has been cleared, the title screen is hidden at once and
        // DelayedButtonUpdate is called. Otherwise the title screen keeps its scene state.
        if (PlayerProfile.mapBlockerCleared && !isReloadingScene)
        {
            titleScreen.SetActive(false);
            DelayedButtonUpdate();
        }
        
        // The stored sound volume is applied through the profile's setter after the music toggle
        // has been set up.
        PlayerProfile.SetSoundVolume(PlayerProfile.soundVolume);
    }

    /// <summary>
    /// Unity calls this with the build index of the loaded scene. A reload is scheduled only when
    /// the scene is 0, hasRecalibratedScreen is true, screenDim is strictly between 6 and 7.5, and
    /// reloaded is false. For example, a screenDim of 7.0 qualifies, but 6.0 or 7.5 does not.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (level == 0 && hasRecalibratedScreen && PlayerProfile.screenDim > 6f && PlayerProfile.screenDim < 7.5f && !reloaded)
        {
            Debug.Log("RELOAD MAP level:" + level + " lastLevel:" + GameManager.Instance.lastLevel + " firstLaunch:" + GameManager.Instance.m_firstLaunch + " reloaded:" + reloaded);
            // ReloadScene sets the static reloaded to true before loading, so the next
            // OnLevelWasLoaded takes the cancelled branch and the reload does not repeat.
            StartCoroutine(ReloadScene());
        }
        else
        {
            Debug.Log("RELOAD MAP CANCELLED level:" + level + " lastLevel:" + GameManager.Instance.lastLevel + " firstLaunch:" + GameManager.Instance.m_firstLaunch + " reloaded:" + reloaded);
        }
    }

    /// <summary>
    /// Marks the reload first, then waits 0.25 seconds of scaled game time before resetting the
    /// first-load flags and loading the scene. If Time.timeScale is 0, the wait does not finish.
    /// </summary>
    IEnumerator ReloadScene()
    {
        isReloadingScene = true;
        reloaded = true;
        yield return new WaitForSeconds(0.25f);
        // firstLoadedGame is static, so the true set here is the value code in the reloaded scene
        // reads.
        firstLoadedGame = true;
        firstEnteredMap = true;
        // Loading by name requires a scene called map in the build settings.
        Application.LoadLevel("map");
    }
}
