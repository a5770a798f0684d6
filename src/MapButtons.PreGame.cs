/*
 * Builds and animates the map's pre-game popups and speech bubbles. EnableSpeechBubble picks one
 * of two bubbles by PlayerProfile.blockerLevel, sets its localized text and pops or hides it.
 * EnablePreGame and EnablePreGame2 each take a show/hide flag. On show they copy selectedLevel
 * into LevelStateMachine's static fields, load the level file for its score target and
 * description, choose between tutorial text and booster selection, and refresh the booster
 * counters. EnablePreGame2 also pages through friend highscores with GetHighscoreData. Both panels
 * share isPreGame2, prevState and darkenBackground, and EnablePreGame2 also resets
 * preGame2_currentPage before the first page is loaded.
 */
using System;
using UnityEngine;

/// <summary>
/// Manages user input in the game map
/// </summary>
public partial class MapButtons : MonoBehaviour
{
	#region speechbubbles 
    /// <summary>
    /// Shows (result true) or hides (result false) the speech bubble for the current
    /// PlayerProfile.blockerLevel. Only multiples of 15 from 30 to 510 have a case. Any other value
    /// skips the switch and leaves both bubbles as they were, though a true result still fades the
    /// background and delays clicks.
    /// </summary>
    private void EnableSpeechBubble(bool result)
    {
        if (result)
        {
            // Only the showing path touches the background and the click delay; hiding does
            // neither.
            darkenBackground.FadeIn(false);

            // Pushes nextClick to at least half a second from now and never moves it earlier. With
            // Time.time 10 and nextClick 10.2 it becomes 10.5; with nextClick 11 it stays 11.
            if (Time.time + 0.5f > nextClick)
                nextClick = Time.time + 0.5f;
        }

        // Cases alternate between the two bubbles. Multiples of 30 fill speechBubble and
        // deactivate speechBubble2, and odd multiples of 15 do the reverse, so one bubble is left
        // for the animation. The key number is blockerLevel / 15 - 1: 30 gives speech_bubble_1, 45
        // gives speech_bubble_2 and 510 gives speech_bubble_33.
        switch (PlayerProfile.blockerLevel)
        {
            // Every case follows this order: set the text, deactivate the other bubble, then
            // either schedule StartAnimation half a second later, matching the click delay above,
            // or call AnimateHide at once.
            case 30:
                speechBubble_Text.text = Localization.Get("speech_bubble_1");
                speechBubble2.SetActive(false);
                // Unity's Invoke finds StartAnimation by its string name, so renaming that method
                // on BouncePopAnimationLossy breaks every call like this one without a compile
                // error.
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                break;

            // Odd multiple of 15, so this is the mirror of the case above and uses the second
            // bubble and its text field.
            case 45:
                speechBubble_Text2.text = Localization.Get("speech_bubble_2");
                speechBubble.SetActive(false);
                if (result)
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 60:
                speechBubble_Text.text = Localization.Get("speech_bubble_3");
                speechBubble2.SetActive(false);
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 75:
                speechBubble_Text2.text = Localization.Get("speech_bubble_4");
                speechBubble.SetActive(false);
                if (result)
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 90:
                speechBubble_Text.text = Localization.Get("speech_bubble_5");
                speechBubble2.SetActive(false);
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 105:
                speechBubble_Text2.text = Localization.Get("speech_bubble_6");
                speechBubble.SetActive(false);
                if (result)
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
               
                break;

            case 120:
                speechBubble_Text.text = Localization.Get("speech_bubble_7");
                speechBubble2.SetActive(false);
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 135:
                speechBubble_Text2.text = Localization.Get("speech_bubble_8");
                speechBubble.SetActive(false);
                if (result)
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 150:
                speechBubble_Text.text =Localization.Get("speech_bubble_9");
                speechBubble2.SetActive(false);
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 165:
                speechBubble_Text2.text = Localization.Get("speech_bubble_10");
                speechBubble.SetActive(false);
                if (result)
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 180:
                speechBubble_Text.text =Localization.Get("speech_bubble_11");
                speechBubble2.SetActive(false);
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 195:
                speechBubble_Text2.text = Localization.Get("speech_bubble_12");
                speechBubble.SetActive(false);
                if (result)
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 210:
                speechBubble_Text.text = Localization.Get("speech_bubble_13");
                speechBubble2.SetActive(false);
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 225:
                speechBubble_Text2.text = Localization.Get("speech_bubble_14");
                speechBubble.SetActive(false);
                if (result)
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 240:
                speechBubble_Text.text = Localization.Get("speech_bubble_15");
                speechBubble2.SetActive(false);
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 255:
                speechBubble_Text2.text = Localization.Get("speech_bubble_16");
                speechBubble.SetActive(false);
                if (result)
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 270:
                speechBubble_Text.text = Localization.Get("speech_bubble_17");
                speechBubble2.SetActive(false);
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 285:
                speechBubble_Text2.text = Localization.Get("speech_bubble_18");
                speechBubble.SetActive(false);
                if (result)
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 300:
                speechBubble_Text.text = Localization.Get("speech_bubble_19");
                speechBubble2.SetActive(false);
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 315:
                speechBubble_Text2.text = Localization.Get("speech_bubble_20");
                speechBubble.SetActive(false);
                if (result)
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 330:
                speechBubble_Text.text = Localization.Get("speech_bubble_21");
                speechBubble2.SetActive(false);
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 345:
                speechBubble_Text2.text = Localization.Get("speech_bubble_22");
                speechBubble.SetActive(false);
                if (result)
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 360:
                speechBubble_Text.text = Localization.Get("speech_bubble_23");
                speechBubble2.SetActive(false);
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 375:
                speechBubble_Text2.text = Localization.Get("speech_bubble_24");
                speechBubble.SetActive(false);
                if (result)
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
               
                break;

            case 390:
                speechBubble_Text.text = Localization.Get("speech_bubble_25");
                speechBubble2.SetActive(false);
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 405:
                speechBubble_Text2.text = Localization.Get("speech_bubble_26");
                speechBubble.SetActive(false);
                if (result)
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 420:
                speechBubble_Text.text = Localization.Get("speech_bubble_27");
                speechBubble2.SetActive(false);
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 435:
                speechBubble_Text2.text = Localization.Get("speech_bubble_28");
                speechBubble.SetActive(false);
                if (result)
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 450:
                speechBubble_Text.text = Localization.Get("speech_bubble_29");
                speechBubble2.SetActive(false);
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 465:
                speechBubble_Text2.text = Localization.Get("speech_bubble_30");
                speechBubble.SetActive(false);
                if (result)
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 480:
                speechBubble_Text.text = Localization.Get("speech_bubble_31");
                speechBubble2.SetActive(false);
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 495:
                speechBubble_Text2.text = Localization.Get("speech_bubble_32");
                speechBubble.SetActive(false);
                if (result)
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;

            case 510:
                speechBubble_Text.text = Localization.Get("speech_bubble_33");
                speechBubble2.SetActive(false);
                if (result)
                    speechBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
                else
                    speechBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
                
                break;
        }

        // Runs after the switch, so at the last level with showSecondBubble set, the end text
        // replaces whatever the matching case wrote, in both bubbles. It changes text only; which
        // bubble is active and animating is still decided by the switch.
        if (PlayerProfile.blockerLevel == PlayerProfile.MAX_LEVEL && showSecondBubble)
        {
            speechBubble_Text.text = Localization.Get("speech_bubble_end");
            speechBubble_Text2.text = Localization.Get("speech_bubble_end");
        }
    }
    #endregion

    /// <summary>
    /// Fills and shows (result true) or hides (result false) the regular pre-game panel for
    /// selectedLevel. On show it also loads the level file to read the score target and description
    /// before the pop animation starts.
    /// </summary>
    private void EnablePreGame(bool result)
    {
        // Analytics is optional: nothing is reported when no instance exists. This block runs on
        // both the show and the hide path.
        if(GALDETROAnalytics.Instance != null)
        {
            // Each analytics call has its own try/catch, so a failed number call still lets the
            // name be sent. Neither failure stops the panel; errors only become warnings.
            try
            {
                GALDETROAnalytics.Instance.SetCurrentPuzzleNumber(selectedLevel);
            }
            catch (Exception e)
            {
                Debug.LogWarning("GALDETROAnalytics ERROR! " + e);
            }
            try
            {
                GALDETROAnalytics.Instance.SetCurrentPuzzleName(levelList.GetLevelName(selectedLevel));
            }
            catch (Exception e)
            {
                Debug.LogWarning("GALDETROAnalytics ERROR! " + e);
            }
        }
        
        if (result)
        {
            // Everything below reads the level through these static fields, so they must be set
            // first. levelID is the same number as a string, so 12 becomes "12".
            LevelStateMachine.levelIndex = selectedLevel;
            LevelStateMachine.levelID = "" + selectedLevel;
            LevelStateMachine.levelFileName = levelList.GetLevelName(selectedLevel);

            // True only when the chosen level equals the saved progress value. With progress 15,
            // choosing level 15 gives true and replaying level 14 gives false.
            PlayerProfile.isPlayingLastLevel = selectedLevel == PlayerProfile.progress;

            // The booster heading is the localized text followed by a colon.
            preGame_SelectBoosters.text = Localization.Get("select_boosters") + ":";
        
            #region button text
            // hasSavedGame holds a level number, and values of -1 or below count as no save. The
            // button reads continue only when that number is this level. The smaller size and
            // wider spacing go with continue and are reset for play, so switching levels never
            // keeps the other style.
            if (LevelStateMachine.levelIndex == PlayerProfile.hasSavedGame &&  PlayerProfile.hasSavedGame > -1)
            {
                preGame_PlayText.text = Localization.Get("continue");
                preGame_PlayText.characterSize = 0.5f;
                preGame_PlayText.lineSpacing = 1.8f;
            }
            else
            {
                preGame_PlayText.text = Localization.Get("play");
                preGame_PlayText.characterSize = 0.8f;
                preGame_PlayText.lineSpacing = 1f;
            }
            preGame_PlayText.RebuildText();
            #endregion

            // Marks the regular panel, not the leaderboard variant, as the one in use;
            // EnablePreGame2 sets this to true.
            isPreGame2 = false;
            #region star target
            // FileManager.Load fills levelData from the level file. m3 and the returned levelID
            // are not used afterwards; only levelData's score and description matter here.
            LevelData levelData = new LevelData();
            Match3 m3 = null;
            string levelID;
            FileManager.Load(LevelStateMachine.levelFileName, ref m3, ref levelData, out levelID);

            // Stars are looked up with levelIndex - 1, while levelIndex itself counts from 1,
            // since the tutorial cases start at 1. The icons light by threshold: 0 stars shows
            // none, 2 shows the first two, and 3 or more shows all three.
            int stars = PlayerProfile.GetStars(LevelStateMachine.levelIndex - 1);
            preGame_star1.enabled = stars > 0;
            preGame_star2.enabled = stars > 1;
            preGame_star3.enabled = stars > 2;

            // The target shown is nScore3 from the loaded data, turned into text by concatenation
            // with an empty string.
            preGame_ScoreTarget.text = "" + levelData.nScore3;
            preGame_ScoreTarget.RebuildText();
            #endregion
            
            // Levels above 6 get the real description and the booster picker. The exceptions are 9
            // and 11, which carry tutorials, and the level holding a saved game. So 7 goes here,
            // while 3, 9, 11 or a level equal to hasSavedGame go to the else branch.
            if (LevelStateMachine.levelIndex > 6 && LevelStateMachine.levelIndex != 9 && LevelStateMachine.levelIndex != 11 && LevelStateMachine.levelIndex != PlayerProfile.hasSavedGame)
            {
                #region preGame_Description
                preGame_Description.text = LevelStateMachine.GetLevelDescription(ref levelData);
                preGame_SelectBoosters.gameObject.SetActive(true);
                preGame_BoosterPopping.gameObject.SetActive(true);
                preGame_BoosterSwirl.gameObject.SetActive(true);
                preGame_BoosterStripes.gameObject.SetActive(true);
                // Tutorial is a component toggled with enabled, while Tutorial2 is a whole object
                // toggled with SetActive; both are turned off here.
                preGame_Tutorial.enabled = false;
                preGame_Tutorial2.gameObject.SetActive(false);
                #endregion
            }
            else
            {
                // Booster picking is hidden for tutorial levels and for a resumed saved game.
                preGame_SelectBoosters.gameObject.SetActive(false);
                preGame_BoosterPopping.gameObject.SetActive(false);
                preGame_BoosterSwirl.gameObject.SetActive(false);
                preGame_BoosterStripes.gameObject.SetActive(false);
                // Level 11 uses the second tutorial object instead of the first. Every other level
                // in this branch, the saved-game level included, uses the first.
                if (LevelStateMachine.levelIndex == 11)
                {
                    preGame_Tutorial2.gameObject.SetActive(true);
                    preGame_Tutorial.enabled = false;
                }
                else  if (LevelStateMachine.levelIndex == PlayerProfile.hasSavedGame)
                {
                    preGame_Tutorial2.gameObject.SetActive(false);
	                preGame_Tutorial.enabled = true;
                }
                else
                {
                    preGame_Tutorial2.gameObject.SetActive(false);
	                preGame_Tutorial.enabled = true;
                }

                // Maps levels 1 to 6 to tutorial1 to tutorial6, level 9 to tutorial7 and level 11
                // to tutorial8. Any other level reaching here gets a single space.
                switch (LevelStateMachine.levelIndex)
                {
                    case 1: preGame_Description.text = Localization.Get("tutorial1"); break;
                    case 2: preGame_Description.text = Localization.Get("tutorial2");  break;
                    case 3: preGame_Description.text = Localization.Get("tutorial3"); break;
                    case 4: preGame_Description.text = Localization.Get("tutorial4"); break;
                    case 5: preGame_Description.text = Localization.Get("tutorial5"); break;
                    case 6: preGame_Description.text = Localization.Get("tutorial6"); break;
                    case 9: preGame_Description.text = Localization.Get("tutorial7"); break;
                    case 11: preGame_Description.text = Localization.Get("tutorial8"); break;
                    default: preGame_Description.text = " "; break;
                }
                // A resumed saved game always ends with the real level description, replacing the
                // tutorial text. A saved game on level 4 shows level 4's description, not
                // tutorial4.
                if (LevelStateMachine.levelIndex == PlayerProfile.hasSavedGame)
                {
                	preGame_Description.text  = LevelStateMachine.GetLevelDescription(ref levelData);
                }
            }

            darkenBackground.FadeIn(true);

            // The title is the upper-cased localized level word, a space and the number, so level
            // 8 gives that word in capitals followed by " 8". Both branches build the same string.
            if (LevelStateMachine.levelIndex > 6)
                preGame_Title.text = Localization.Get("level").ToUpper() + " " + LevelStateMachine.levelIndex;
            else
                preGame_Title.text = Localization.Get("level").ToUpper() + " " + LevelStateMachine.levelIndex;
            preGame_Title.lineSpacing = 1f;
            preGame_Title.characterSize = 1f;
            preGame_Title.RebuildText();

            SetupBoosters();

            // Counter labels do not follow the profile numbering: the first shows nBooster2, the
            // second nBooster3 and the third nBooster1. Keep this mapping when moving or renaming
            // the labels.
            preGame_nBooster1.text = "" + PlayerProfile.nBooster2;
            preGame_nBooster2.text = "" + PlayerProfile.nBooster3;
            preGame_nBooster3.text = "" + PlayerProfile.nBooster1;
            preGame_nBooster1.RebuildText();
            preGame_nBooster2.RebuildText();
            preGame_nBooster3.RebuildText();
        }
        
        // Animation is handled apart from the content. When showing, the panel pops at once if the
        // previous state was Default; otherwise StartAnimation is scheduled 0.25 s later by name.
        // When hiding, AnimateHide runs only if the panel is active in the hierarchy, so hiding an
        // inactive panel does nothing.
        if (result)
        {
            if (prevState == GameState.Default)
                preGame.GetComponent<BouncePopAnimationLossy>().StartAnimation();
            else
                preGame.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
        }
        else if (preGame.activeInHierarchy)
            preGame.GetComponent<BouncePopAnimationLossy>().AnimateHide();
    }

    /// <summary>
    /// Leaderboard variant of EnablePreGame: the same level setup on the preGame2 widgets, plus a
    /// friends highscore list loaded page by page through GetHighscoreData.
    /// </summary>
    private void EnablePreGame2(bool result)
    {
        // Without a connection on a device, the request is rerouted. state is set to Default,
        // isPreGame2 is cleared and SetState(GameState.PreGame) is called, and returning skips
        // analytics, animation and any highscore request. In the editor this path is never taken,
        // whatever the connection.
        if (!GameManager.Instance.IsConnected() && !Application.isEditor)
        {
            state = GameState.Default;
            isPreGame2 = false;
            SetState(GameState.PreGame);
            return;
        }
        // Same separate try/catch reporting as EnablePreGame, so one failed call does not block
        // the other or the panel.
        if(GALDETROAnalytics.Instance != null)
        {
            try
            {
                GALDETROAnalytics.Instance.SetCurrentPuzzleNumber(selectedLevel);
            }
            catch (Exception e)
            {
                Debug.LogWarning("GALDETROAnalytics ERROR! " + e);
            }
            try
            {
                GALDETROAnalytics.Instance.SetCurrentPuzzleName(levelList.GetLevelName(selectedLevel));
			}
			catch (Exception e)
			{
				Debug.LogWarning("GALDETROAnalytics ERROR! " + e);
			}
        }
        
        if (result)
        {
            LevelStateMachine.levelIndex = selectedLevel;
            LevelStateMachine.levelID = "" + selectedLevel;
            LevelStateMachine.levelFileName = levelList.GetLevelName(selectedLevel);

            PlayerProfile.isPlayingLastLevel = selectedLevel == PlayerProfile.progress;

            // Set before the content is filled, marking the leaderboard panel as the one in use.
            isPreGame2 = true;

            preGame2_SelectBoosters.text = Localization.Get("select_boosters") + ":";
        
            #region button text
            // Same continue or play choice and styling as the regular panel, applied to the
            // preGame2 label.
            if (LevelStateMachine.levelIndex == PlayerProfile.hasSavedGame &&  PlayerProfile.hasSavedGame > -1)
            {
                preGame2_PlayText.text = Localization.Get("continue");
                preGame2_PlayText.characterSize = 0.5f;
                preGame2_PlayText.lineSpacing = 1.8f;
            }
            else
            {
                preGame2_PlayText.text = Localization.Get("play");
                preGame2_PlayText.characterSize = 0.8f;
                preGame2_PlayText.lineSpacing = 1f;
            }
            preGame2_PlayText.RebuildText();
            #endregion

            #region star target
            LevelData levelData = new LevelData();
            Match3 m3 = null;
            string levelID;
            // Loads levelData the same way as the regular panel; only its score target and
            // description are used.
            FileManager.Load(LevelStateMachine.levelFileName, ref m3, ref levelData, out levelID);

            // Same levelIndex - 1 lookup and star thresholds as the regular panel.
            int stars = PlayerProfile.GetStars(LevelStateMachine.levelIndex - 1);
            preGame2_star1.enabled = stars > 0;
            preGame2_star2.enabled = stars > 1;
            preGame2_star3.enabled = stars > 2;

            preGame2_ScoreTarget.text = "" + levelData.nScore3;
            preGame2_ScoreTarget.RebuildText();
            #endregion
           
            // Same level split as EnablePreGame. Normal levels above 6 show the description and
            // booster picker; levels 1 to 6, 9, 11 and the saved-game level hide the picker.
            if (LevelStateMachine.levelIndex > 6 && LevelStateMachine.levelIndex != 9 && LevelStateMachine.levelIndex != 11 && LevelStateMachine.levelIndex != PlayerProfile.hasSavedGame)
            {
                #region preGame_Description
                preGame2_Description.text = LevelStateMachine.GetLevelDescription(ref levelData);
                preGame2_SelectBoosters.gameObject.SetActive(true);
                preGame2_BoosterPopping.gameObject.SetActive(true);
                preGame2_BoosterSwirl.gameObject.SetActive(true);
                preGame2_BoosterStripes.gameObject.SetActive(true);
                preGame2_Tutorial.enabled = false;
                preGame2_Tutorial2.gameObject.SetActive(false);
                #endregion
            }
            else
            {
                preGame2_SelectBoosters.gameObject.SetActive(false);
                preGame2_BoosterPopping.gameObject.SetActive(false);
                preGame2_BoosterSwirl.gameObject.SetActive(false);
                preGame2_BoosterStripes.gameObject.SetActive(false);
                if (LevelStateMachine.levelIndex == 11)
                {
                    preGame2_Tutorial2.gameObject.SetActive(true);
                    preGame2_Tutorial.enabled = false;
                }
                else  if (LevelStateMachine.levelIndex == PlayerProfile.hasSavedGame)
                {
                    preGame2_Tutorial2.gameObject.SetActive(false);
	                preGame2_Tutorial.enabled = true;
                }
                else
                {
                    preGame2_Tutorial2.gameObject.SetActive(false);
	                preGame2_Tutorial.enabled = true;
                }

                switch (LevelStateMachine.levelIndex)
                {
                    case 1: preGame2_Description.text = Localization.Get("tutorial1"); break;
                    case 2: preGame2_Description.text = Localization.Get("tutorial2");  break;
                    case 3: preGame2_Description.text = Localization.Get("tutorial3"); break;
                    case 4: preGame2_Description.text = Localization.Get("tutorial4"); break;
                    case 5: preGame2_Description.text = Localization.Get("tutorial5"); break;
                    case 6: preGame2_Description.text = Localization.Get("tutorial6"); break;
                    case 9: preGame2_Description.text = Localization.Get("tutorial7"); break;
                    case 11: preGame2_Description.text = Localization.Get("tutorial8"); break;
                    default: preGame2_Description.text = " "; break;
                }
                // The saved-game level again ends with its real description instead of tutorial
                // text.
                if (LevelStateMachine.levelIndex == PlayerProfile.hasSavedGame)
                {
                	preGame2_Description.text  = LevelStateMachine.GetLevelDescription(ref levelData);
                }
            }

            darkenBackground.FadeIn(true);

            // Unlike the regular panel, the title here keeps the localized word's own casing.
            if (LevelStateMachine.levelIndex > 6)
                preGame2_Title.text = Localization.Get("level") + " " + LevelStateMachine.levelIndex;
            else
                preGame2_Title.text = Localization.Get("level") + " " + LevelStateMachine.levelIndex;
            preGame2_Title.lineSpacing = 1f;
            preGame2_Title.characterSize = 1f;
            preGame2_Title.RebuildText();

            SetupBoosters();

            // Same counter order as the regular panel: nBooster2, nBooster3, then nBooster1.
            preGame2_nBooster1.text = "" + PlayerProfile.nBooster2;
            preGame2_nBooster2.text = "" + PlayerProfile.nBooster3;
            preGame2_nBooster3.text = "" + PlayerProfile.nBooster1;
            preGame2_nBooster1.RebuildText();
            preGame2_nBooster2.RebuildText();
            preGame2_nBooster3.RebuildText();

            // Reset to -1 so the next call does not hit the same-page early return in
            // GetHighscoreData. Without it, reopening the panel while the stored page is 0 would
            // leave the previous level's entries on screen.
            preGame2_currentPage = -1;
            GetHighscoreData(0);
        }
        
        // Same animation rules as the regular panel: immediate after Default, delayed by 0.25 s
        // otherwise, and hide only when active.
        if (result)
        {
            if (prevState == GameState.Default)
                preGame2.GetComponent<BouncePopAnimationLossy>().StartAnimation();
            else
                preGame2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
        }
        else if (preGame2.activeInHierarchy)
            preGame2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
    }

    /// <summary>
    /// Shows one page of up to three friend highscore rows for the current level. It returns at
    /// once when page equals the page already shown, so callers that need a reload set
    /// preGame2_currentPage to -1 first, as EnablePreGame2 does.
    /// </summary>
    private void GetHighscoreData(int page)
    {
        if (preGame2_currentPage == page)
            return;

        preGame2_currentPage = page;

        // Page 0 shows only Next and page 1 shows only Prev; any other page leaves both buttons as
        // they were. This runs before the GameManager check, so the buttons change even when no
        // data can be fetched.
        switch (preGame2_currentPage)
        {
            case 0:
                preGame2_Next.gameObject.SetActive(true);
                preGame2_Prev.gameObject.SetActive(false);
                break;

            case 1:
                preGame2_Next.gameObject.SetActive(false);
                preGame2_Prev.gameObject.SetActive(true);
                break;
        }

        // Without a GameManager nothing is loaded, and the three rows keep their previous content.
        if (GameManager.Instance != null)
        {
            // Buffers for three rows. The friend ids start as a single space, which the checks
            // below treat as an empty row, so a slot the call leaves untouched is hidden.
            int[] rank = new int[3];
            int[] score = new int[3];
            string[] names = new string[3];
            string friend0 = " ";
            string friend1 = " ";
            string friend2 = " ";

            // The player picture is set at most once: the flag turns true even when no user data
            // is found, so a missing picture is not retried.
            if (isPlayerFaceSetup == false)
            {
                // The picture comes from the user data for SocialType.FACEBOOK and becomes the
                // main texture of the player face material.
                SocialUserData fbdata = SocialManager.Instance.GetUserData(SocialType.FACEBOOK);
                if (fbdata != null)
                    preGame2_FaceMaterial1.mainTexture = fbdata.m_picture;
                isPlayerFaceSetup = true;
            }

            // getResult is filled by GetHighscoreData2 along with the ids, ranks, scores and
            // names. The level is passed as levelIndex - 1, the same offset used for stars.
            int getResult = 0;
            
            GameManager.Instance.GetHighscoreData2(LevelStateMachine.levelIndex - 1, preGame2_currentPage, ref friend0, ref friend1, ref friend2,
                                    ref rank, ref score, ref names, ref getResult);
            
            // Fewer than 4 results means there is no further page, so Next is hidden. A result of
            // 3 turns Next off; 4 or more leaves it as the page switch above set it.
            if (getResult < 4)
            {
                preGame2_Next.gameObject.SetActive(false);
            }

            // A row is shown only with an id other than the space and a non-negative rank and
            // score, so rank -1 hides the row even if a name came back. The text is the name over
            // the score, split by a newline.
            if (friend0 != " " && rank[0] >= 0 && score[0] >= 0)
            {
                preGame2_Friend1.SetActive(true);
                preGame2_FriendText1.text = names[0] + "\n" + score[0];
                preGame2_Rank1.text = "" + rank[0];
                preGame2_Rank1.RebuildText(true);

                // The id picks the picture. "-" marks the player's own entry and shows the player
                // face, "-1" shows no picture, and any other value goes to FaceAtlas.SetMesh as
                // the id used to fill the face mesh.
                switch (friend0)
                {
                    case "-": 
                        // The player's score becomes a dash only when this level equals progress,
                        // the score is 0 or less, and blockerProgress is negative. Level 15 with
                        // progress 15, score 0 and blockerProgress -1 shows the name over "-".
                        if (LevelStateMachine.levelIndex == PlayerProfile.progress && score[0] <= 0 && PlayerProfile.blockerProgress < 0)
                            preGame2_FriendText1.text = names[0] + "\n-";
                        
                        preGame2_Face1.SetActive(false);
                        preGame2_PlayerFace1.SetActive(true);
                        break;

                    case "-1":
                        preGame2_Face1.SetActive(false);
                        preGame2_PlayerFace1.SetActive(false);
                        break;
                        
                    default:
                        // FaceAtlas is fetched from the SocialManager object on each call, and the
                        // face is activated only after its mesh is set.
                        SocialManager.Instance.GetComponent<FaceAtlas>().SetMesh(preGame2_Face1, friend0, true);
                        preGame2_Face1.SetActive(true);
                        preGame2_PlayerFace1.SetActive(false);
                        break;
                }
            }
            else
                preGame2_Friend1.SetActive(false);

            // Second row, with the same visibility test and picture rules as the first.
            if (friend1 != " " && rank[1] >= 0 && score[1] >= 0)
            {
                preGame2_Friend2.SetActive(true);
                preGame2_FriendText2.text = names[1] + "\n" + score[1];
                preGame2_Rank2.text = "" + rank[1];
                preGame2_Rank2.RebuildText(true);

                switch (friend1)
                {
                    case "-":
                        // For this row the dash test checks only the level and blockerProgress,
                        // not the score, so any score is replaced when both hold.
                        if (LevelStateMachine.levelIndex == PlayerProfile.progress && PlayerProfile.blockerProgress < 0)
                            preGame2_FriendText2.text = names[1] + "\n-";

                        preGame2_Face2.SetActive(false);
                        preGame2_PlayerFace2.SetActive(true);
                        break;

                    case "-1":
                        preGame2_Face2.SetActive(false);
                        preGame2_PlayerFace2.SetActive(false);
                        break;

                    default:
                        SocialManager.Instance.GetComponent<FaceAtlas>().SetMesh(preGame2_Face2, friend1, true);
                        preGame2_Face2.SetActive(true);
                        preGame2_PlayerFace2.SetActive(false);
                        break;
                }
            }
            else
                preGame2_Friend2.SetActive(false);

            // Third row, with the same visibility test and picture rules as the second.
            if (friend2 != " " && rank[2] >= 0 && score[2] >= 0)
            {
                preGame2_Friend3.SetActive(true);
                preGame2_FriendText3.text = names[2] + "\n" + score[2];
                preGame2_Rank3.text = "" + rank[2];
                preGame2_Rank3.RebuildText(true);

                switch (friend2)
                {
                    case "-":
                        // Same dash test as the second row: current progress level and negative
                        // blockerProgress, with no score check.
                        if (LevelStateMachine.levelIndex == PlayerProfile.progress && PlayerProfile.blockerProgress < 0)
                            preGame2_FriendText3.text = names[2] + "\n-";

                        preGame2_Face3.SetActive(false);
                        preGame2_PlayerFace3.SetActive(true);
                        break;

                    case "-1":
                        preGame2_Face3.SetActive(false);
                        preGame2_PlayerFace3.SetActive(false);
                        break;

                    default:
                        SocialManager.Instance.GetComponent<FaceAtlas>().SetMesh(preGame2_Face3, friend2, true);
                        preGame2_Face3.SetActive(true);
                        preGame2_PlayerFace3.SetActive(false);
                        break;
                }
            }
            else
                preGame2_Friend3.SetActive(false);
        }
    }
}
