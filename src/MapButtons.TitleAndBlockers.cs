/*
 * Handles the per-frame input for the title screen, pause menu and social login prompt, and fills
 * in the clue-blocker, video and search dialogs before they are shown. Each Update handler follows
 * one pattern: on mouse down every button of the screen is offered to CheckMouseDown; on mouse up
 * an else-if chain of CheckMouseUp picks at most one button, runs its action (a SetState call or a
 * delayed Invoke by method name), and ReleaseButton then gets sound flags for that action. Each
 * Enable method takes a bool: true rebuilds the dialog from PlayerProfile and schedules its pop-in
 * animation 0.25 s later, while false only plays the hide animation, and only if the dialog is
 * active. EnableDefault uses prevState to decide which dialog, if any, follows a return from the
 * title screen.
 */
using UnityEngine;
using System;

public partial class MapButtons : MonoBehaviour
{
	/// <summary>
	/// Escape and Close both go back to the title screen. Login returns there too, after starting
	/// the atlas load and social connect when a GameManager exists. Neither sound flag is set on
	/// this screen.
	/// </summary>
	private void UpdateFacebookPrompt()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			SetState(GameState.TitleScreen);
		}
		if (Input.GetMouseButtonDown(0))
		{
			CheckMouseDown(facebookPrompt_Close);
			CheckMouseDown(facebookPrompt_Login);
		}
		if (Input.GetMouseButtonUp(0))
		{
			bool playButtonSFX = false;
			bool playBackButtonSFX = false;

			// The else-if chain means a single release triggers at most one button's action,
			// checked in this order.
			if (CheckMouseUp(facebookPrompt_Close))
			{
				SetState(GameState.TitleScreen);
			}
			else if (CheckMouseUp(facebookPrompt_Login))
			{
				if (GameManager.Instance != null)
				{
					// StartCoroutine runs the atlas loader on this component, so the coroutine
					// stops if this GameObject is deactivated or destroyed.
					StartCoroutine(SocialManager.Instance.GetComponent<FaceAtlas>().LoadAtlas(null));
					GameManager.Instance.SocialConnect(SocialType.FACEBOOK);
				}
				SetState(GameState.TitleScreen);
			}

			ReleaseButton(playButtonSFX, playBackButtonSFX);
		}
	}

	private void UpdatePause()
	{
		// Escape is rate-limited by nextClick: a press at Time.time 10.0 sets nextClick to 10.125,
		// and further Escape presses before then are ignored.
		if (Input.GetKeyDown(KeyCode.Escape) && Time.time > nextClick)
		{
			nextClick = Time.time + 0.125f;
			SetState(GameState.Default);
		}
		if (Input.GetMouseButtonDown(0))
		{
			CheckMouseDown(pause_Exit);
			CheckMouseDown(pause_Music);
			CheckMouseDown(pause_Sound);
			CheckMouseDown(pause_Return);
		}
		if (Input.GetMouseButtonUp(0))
		{
			bool playButtonSFX = false;
			bool playBackButtonSFX = false;

			if (CheckMouseUp(pause_Exit))
			{
				playButtonSFX = true;
				// The Exiting state is set at once and LoadMenu runs 0.25 s later. Invoke finds
				// the method by its name string, so renaming LoadMenu would quietly break this
				// call.
				SetState(GameState.Exiting);
				Invoke("LoadMenu", 0.25f);
			}
			else if (CheckMouseUp(pause_Return))
			{
				// Return is the only pause button that uses the back-button sound; the other three
				// use the normal button sound.
				playBackButtonSFX = true;
				SetState(GameState.Default);
			}
			else if (CheckMouseUp(pause_Music))
			{
				playButtonSFX = true;
				ToggleMusic();
			}
			else if (CheckMouseUp(pause_Sound))
			{
				playButtonSFX = true;
				ToggleSound();
			}

			ReleaseButton(playButtonSFX, playBackButtonSFX);			
		}
	}

	private void UpdateTitleScreen()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape on the title screen leaves the game through the ExitGame state rather than
			// returning to an earlier screen.
			SetState(GameState.ExitGame);
		}
		if (Input.GetMouseButtonDown(0))
		{
			CheckMouseDown(titleScreen_Play);
			CheckMouseDown(titleScreen_Settings);
			CheckMouseDown(titleScreen_Help);
			CheckMouseDown(titleScreen_More);
			CheckMouseDown(titleScreen_Facebook);
		}
		if (Input.GetMouseButtonUp(0))
		{
			bool playButtonSFX = false;

			if (CheckMouseUp(titleScreen_Play))
			{
				playButtonSFX = true;

				// A hasWatchedIntro value below 1 sends Play to the intro scene after 0.1 s; any
				// other value goes to the map after 0.125 s.
				if (PlayerProfile.hasWatchedIntro < 1)
				{
					Invoke("PlayIntro", 0.1f);
				}
				else
				{
					// The orientation switch puts the shorter side in width for portrait and the
					// longer side for landscape, so 1920 by 1080 reported in portrait gives width
					// 1080 and height 1920. Other orientations keep Screen's own values.
					int width = Screen.width;
					int height = Screen.height;
					switch (Screen.orientation)
					{
					case UnityEngine.ScreenOrientation.Portrait:
					case UnityEngine.ScreenOrientation.PortraitUpsideDown:
						width = Mathf.Min(Screen.width, Screen.height);
						height = Mathf.Max(Screen.width, Screen.height);
						break;
					case UnityEngine.ScreenOrientation.LandscapeLeft:
					case UnityEngine.ScreenOrientation.LandscapeRight:
						width = Mathf.Max(Screen.width, Screen.height);
						height = Mathf.Min(Screen.width, Screen.height);
						break;
					}

					Invoke("LoadMap", 0.125f);
				}
			}
			else if (CheckMouseUp(titleScreen_Settings))
			{
				playButtonSFX = true;
				SetState(GameState.Settings);
			}
			else if (CheckMouseUp(titleScreen_Help))
			{
				playButtonSFX = true;
				Invoke("OpenHelp", 0.25f);
			}
			else if (CheckMouseUp(titleScreen_More))
			{
				playButtonSFX = true;
				Invoke("OpenMoreGames", 0.25f);
			}
			else if (CheckMouseUp(titleScreen_Facebook))
			{
				playButtonSFX = true;
				if (GameManager.Instance != null)
				{
					// This does the same as the prompt's Login button, but it does not change
					// state, so the title screen stays up.
					StartCoroutine(SocialManager.Instance.GetComponent<FaceAtlas>().LoadAtlas(null));
					GameManager.Instance.SocialConnect(SocialType.FACEBOOK);
				}
			}

			// This call passes only the normal sound flag, because no title-screen button uses the
			// back sound.
			ReleaseButton(playButtonSFX);
		}
	}

	/// <summary>
	/// This is reached through Invoke from the title screen's Play button, and the scene name must
	/// match a scene in the build.
	/// </summary>
	private void PlayIntro()
	{
		Application.LoadLevel("IntroAnimation");
	}

	/// <summary>
	/// The sound volume flips between 0 and 1 based on its current value. Turning sound on disables
	/// the button component and shows its first child's renderer, and turning it off does the
	/// opposite. The settings button is always updated, so calling this from the pause menu keeps
	/// the settings view in step. The pause button is updated only when calledFromSettings is
	/// false.
	/// </summary>
	private void ToggleSound(bool calledFromSettings = false)
	{
		if (PlayerProfile.soundVolume <= 0)
		{
			if (!calledFromSettings)
			{
				pause_Sound.enabled = false;
				pause_Sound.transform.GetChild(0).gameObject.renderer.enabled = true;
			}
			settings_Sound.enabled = false;
			settings_Sound.transform.GetChild(0).gameObject.renderer.enabled = true;
			PlayerProfile.SetSoundVolume(1);
		}
		else
		{
			if (!calledFromSettings)
			{
				pause_Sound.enabled = true;
				pause_Sound.transform.GetChild(0).gameObject.renderer.enabled = false;
			}
			settings_Sound.enabled = true;
			settings_Sound.transform.GetChild(0).gameObject.renderer.enabled = false;
			PlayerProfile.SetSoundVolume(0);
		}
	}

	/// <summary>
	/// This mirrors ToggleSound for music and also switches the music component itself on or off to
	/// match the new volume.
	/// </summary>
	private void ToggleMusic(bool calledFromSettings = false)
	{
		if (PlayerProfile.musicVolume <= 0)
		{
			if (!calledFromSettings)
			{
				pause_Music.enabled = false;
				pause_Music.transform.GetChild(0).gameObject.renderer.enabled = true;
			}
			settings_Music.enabled = false;
			settings_Music.transform.GetChild(0).gameObject.renderer.enabled = true;
			PlayerProfile.SetMusicVolume(1);

			music.enabled = true;
		}
		else
		{
			if (!calledFromSettings)
			{
				pause_Music.enabled = true;
				pause_Music.transform.GetChild(0).gameObject.renderer.enabled = false;
			}
			settings_Music.enabled = true;
			settings_Music.transform.GetChild(0).gameObject.renderer.enabled = false;
			PlayerProfile.SetMusicVolume(0);

			music.enabled = false;
		}
	}

	/// <summary>
	/// canDrag follows result in both directions, but every other step runs only when the map is
	/// being shown.
	/// </summary>
	private void EnableDefault(bool result)
	{
		streamingMap.canDrag = result;

		if (result)
		{
			// The prev/next button refresh is sent to the map component and delayed by 0.01 s
			// rather than called directly.
			streamingMap.Invoke("UpdatePrevNextButtons", 0.01f);
			AnimationManager.globalPause = false;
			didPlayerTryToPlay = false;
			map.SetActive(result);
			titleScreen.SetActive(!result);
			
			// About 15% of entries play the character's full animation, and the rest only jolt it.
			if (UnityEngine.Random.value < 0.15f)
			{
				ActivateCurrentCharacterAnim();
			}
			else
			{
				JoltCurrentCharacterAnim();
			}
			
			// Deactivating and then reactivating the text object runs its components' OnDisable
			// and OnEnable again.
			default_NextLifeText.gameObject.SetActive(false);
			default_NextLifeText.gameObject.SetActive(true);
			
			darkenBackground.FadeIn(false);
			
			bool playerSpammedHelpRequest = false;
			
			// Only a return from the title screen runs the checks below. playerSpammedHelpRequest
			// acts as a "dialog already chosen" flag, so each later check is skipped once an
			// earlier one has picked a state.
			switch (prevState)
			{
			default:
				break;

			case GameState.TitleScreen:
				
				playerSpammedHelpRequest = false;
				
				// The whole chain is skipped while a purchase is in progress. It still runs when
				// there is no GameManager, but every check that needs one then fails.
				if (GameManager.Instance == null || !GameManager.Instance.isPerformingPurchase)
				{					
					if (PlayerProfile.blockerProgress > -1 && PlayerProfile.lastBlockerProgress > -1)
					{
						if (state == GameState.Default && PlayerProfile.progress < PlayerProfile.MAX_LEVEL)
						{
							if (GameManager.Instance != null && GameManager.Instance.HasValidatedRequests())
							{
								// CountValidatedRequests fills helpIDs by ref. Any positive count
								// adds exactly one to blockerProgress, while the full count goes
								// to nValidatedHelp, so 3 validated requests give nValidatedHelp 3
								// but only one more clue.
								int validatedCount = GameManager.Instance.CountValidatedRequests(ref helpIDs);
								
								if (validatedCount > 0)
								{
									nValidatedHelp = validatedCount;
									PlayerProfile.SetBlockerProgress(PlayerProfile.blockerProgress + 1);
									PlayerProfile.SetNextClue();
									
									// Cancelling the blocker's pending Invoke stops a scheduled
									// StartAnimation from popping it back in over the
									// ClueDiscovered dialog.
									mapBlocker.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
									mapBlocker.SetActive(false);
									
									SetState(GameState.ClueDiscovered);
									
									if (SSRAnalytics.Instance != null)
									{
										SSRAnalytics.Instance.SendClueReceivedEvent(PlayerProfile.blockerProgress);
									}
									
									// The video counter is reset both in memory and in
									// PlayerPrefs, so the reset also holds after a restart.
									PlayerProfile.nVideosPerClue = 0;	
									PlayerPrefs.SetInt("nVideosPerClue", 0);	
									
									playerSpammedHelpRequest = true;
								}
								
								// Validated requests are deleted whenever HasValidatedRequests was
								// true, even when the count came back as zero.
								GameManager.Instance.DeleteValidatedHelpRequests();
							}
						}
						
						CheckTimers();
					}
						
					// Friends' requests are offered only when no clue dialog was chosen and the
					// state is still Default.
					if (!playerSpammedHelpRequest && state == GameState.Default)
					{							
						if (GameManager.Instance != null && GameManager.Instance.HasFriendsRequests())
						{
							SetState(GameState.HelpFriends);
							playerSpammedHelpRequest = true;
						}	
					}
				
					// A negative lastBlockerProgress leads to the thought bubble. Otherwise the
					// map blocker opens only when no validated requests are waiting and
					// monetizationModel is 0. AnchorBlockerProgress runs every time this branch is
					// entered.
					if (!playerSpammedHelpRequest && PlayerProfile.blockerProgress > -1)
					{
						if (PlayerProfile.lastBlockerProgress > -1)
						{
							if (state == GameState.Default && PlayerProfile.progress < PlayerProfile.MAX_LEVEL)
							{									
								if (GameManager.Instance != null && !GameManager.Instance.HasValidatedRequests() && 
									PlayerProfile.monetizationModel == 0)
								{
									SetState(GameState.MapBlocker);
								}
							}
					
							CheckTimers();
						}
						else
						{
							SetState(GameState.ThoughtBubble);
						}
						
						PlayerProfile.AnchorBlockerProgress();
					}
				}
				
				break;
			}

			// This flag is cleared on every map entry, whichever prevState it came from.
			firstEnteredMap = false;

			//clear the deck
			if (state == GameState.Default)
			{
				helpFriends.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
				helpFriends.SetActive(false);
				clueDiscovered.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
				clueDiscovered.SetActive(false);
			}
		}
	}
	
	private void EnableMapBlocker(bool result)
	{
		if (result)
		{
            // debugCount rises on each entry. Once it exceeds 100 an error is logged, and the
            // monetizationModel redirect is skipped, so this dialog is built instead.
            debugCount++;
        	if(debugCount > 100)
       		{
				Debug.LogError("Error: UI Loop Detected!");
       		}
			else if (PlayerProfile.monetizationModel == 0)
			{
				//prevState determines which dialogue will be used to notify the player to ask their friends
				
				state = prevState;
				// When monetizationModel is 0, state is set directly back to prevState without
				// SetState, then changed to MapBlocker2. The return skips building this dialog.
				SetState(GameState.MapBlocker2);
				return;
			}
			
			//get rid of any other UI elements if they are still onscreen
			
			helpFriends.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			helpFriends.SetActive(false);
			clueDiscovered.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			clueDiscovered.SetActive(false);
			preGame.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			preGame.SetActive(false);
			preGame2.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			preGame2.SetActive(false);
			speechBubble.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			speechBubble.SetActive(false);
			speechBubble2.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			speechBubble2.SetActive(false);
			thoughtBubble.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			thoughtBubble.SetActive(false);
			thoughtBubble2.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			thoughtBubble2.SetActive(false);
			
			mapBlocker_ContinueSearchText.text = Localization.Get("continue_searching");
			mapBlocker_FacebookText.text = Localization.Get("ask_friends");
			mapBlocker_SkipText.text = Localization.Get("get_all_clues");
			mapBlocker_Title.text = Localization.Get("three_clues_needed");
			// AutoWrap runs after the new title text is set. German text gets a smaller size and
			// wider line spacing, and every other language resets both to 1 so German values do
			// not stay behind.
			mapBlocker_Title.GetComponent<AutoWrap>().Apply(false);
			
			switch (Localization.prefix)
			{
				case "de":
					mapBlocker_Title.characterSize = 0.85f;
					mapBlocker_Title.lineSpacing = 1.3f;
					break;
					
				default:
					mapBlocker_Title.characterSize = 1;
					mapBlocker_Title.lineSpacing = 1;
					break;
			}
			
			mapBlocker_Title.RebuildText(false);
		
			darkenBackground.FadeIn(true);
			
			// Integer division chooses the clue image set: a blockerLevel of 60 gives (60-30)/15 =
			// 2, and 74 also gives 2. Values past the last image are clamped to the last child of
			// ClueParent1, and that index is then used for all three parents.
			int n = (PlayerProfile.blockerLevel - 30)/15;
			
			if (n > mapBlocker_ClueParent1.childCount - 1)
			{
				Debug.LogWarning("Clue images are missing; n = " + n);
				n = mapBlocker_ClueParent1.childCount - 1;
			}
			
			// Slot k's clue image shows once blockerProgress reaches k, the item icon marks only
			// the next slot to find, and question marks cover unfound slots. For example, a
			// blockerProgress of 1 shows clue 1, item 2 and question marks 2 and 3.
			mapBlocker_ClueParent1.GetChild(n).gameObject.SetActive(PlayerProfile.blockerProgress > 0);
			mapBlocker_ClueParent2.GetChild(n).gameObject.SetActive(PlayerProfile.blockerProgress > 1);
			mapBlocker_ClueParent3.GetChild(n).gameObject.SetActive(PlayerProfile.blockerProgress > 2);	
			
			mapBlocker_Item1.gameObject.SetActive(PlayerProfile.blockerProgress == 0);
			mapBlocker_Item2.gameObject.SetActive(PlayerProfile.blockerProgress == 1);
			mapBlocker_Item3.gameObject.SetActive(PlayerProfile.blockerProgress == 2);
			
			mapBlocker_Question1.enabled = PlayerProfile.blockerProgress < 1;
			mapBlocker_Question2.enabled = PlayerProfile.blockerProgress < 2;
			mapBlocker_Question3.enabled = PlayerProfile.blockerProgress < 3;
			
			// With fewer than three clues the search, ask, skip and timer controls show; at three
			// or more only Next shows.
			mapBlocker_ContinueSearch.gameObject.SetActive(PlayerProfile.blockerProgress < 3);
			mapBlocker_Facebook.gameObject.SetActive(PlayerProfile.blockerProgress < 3);
			mapBlocker_Skip.gameObject.SetActive(PlayerProfile.blockerProgress < 3);
			mapBlocker_TimeBar.gameObject.SetActive(PlayerProfile.blockerProgress < 3);
			mapBlocker_Next.gameObject.SetActive(PlayerProfile.blockerProgress > 2);
			
			mapBlocker_Title.RebuildText(false);

			// The skip cost drops 15, 10, 5 as clues are found. No case covers 3 or more, so the
			// old text stays, but Skip is hidden then anyway.
			switch (PlayerProfile.blockerProgress)
			{
			case 0:
				mapBlocker_SkipCost.text = "" + 15;
				break;
			case 1:
				mapBlocker_SkipCost.text = "" + 10;
				break;
			case 2:
				mapBlocker_SkipCost.text = "" + 5;
				break;
			}
			
			mapBlocker_SkipCost.RebuildText(false);
		}
		
		if (result)
		{
			// The pop-in is delayed 0.25 s. The hide animation runs only when the dialog is active
			// in the hierarchy, so hiding an inactive dialog does nothing.
			mapBlocker.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
		}
		else if (mapBlocker.activeInHierarchy)
		{
			mapBlocker.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		}
	}
	
	private void EnableMapBlocker2(bool result)
	{
		if (result)
		{
			// Clearing newVideoWatched here means the next watch-videos dialog pops a slot only if
			// a video was watched after this point.
			newVideoWatched = false;
			
			//get rid of any other UI elements if they are still onscreen
			
			helpFriends.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			helpFriends.SetActive(false);
			clueDiscovered.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			clueDiscovered.SetActive(false);
			preGame.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			preGame.SetActive(false);
			preGame2.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			preGame2.SetActive(false);
			speechBubble.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			speechBubble.SetActive(false);
			speechBubble2.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			speechBubble2.SetActive(false);
			thoughtBubble.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			thoughtBubble.SetActive(false);
			thoughtBubble2.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			thoughtBubble2.SetActive(false);
			
			mapBlocker2_ContinueSearchText.text = Localization.Get("earn_clues");
			mapBlocker2_FacebookText.text = Localization.Get("ask_friends");
			mapBlocker2_SkipText.text = Localization.Get("get_all_clues");
			mapBlocker2_Title.text = Localization.Get("three_clues_needed");
			mapBlocker2_Title.GetComponent<AutoWrap>().Apply(false);
			
			switch (Localization.prefix)
			{
				case "de":
					mapBlocker2_Title.characterSize = 0.85f;
					mapBlocker2_Title.lineSpacing = 1.3f;
					break;
					
				default:
					mapBlocker2_Title.characterSize = 1;
					mapBlocker2_Title.lineSpacing = 1;
					break;
			}
			
			mapBlocker2_Title.RebuildText(false);
		
			darkenBackground.FadeIn(true);
			
			int n = (PlayerProfile.blockerLevel - 30)/15;
			
			if (n > mapBlocker2_ClueParent1.childCount - 1)
			{
				Debug.LogWarning("Clue images are missing; n = " + n);
				n = mapBlocker2_ClueParent1.childCount - 1;
			}
			
			mapBlocker2_ClueParent1.GetChild(n).gameObject.SetActive(PlayerProfile.blockerProgress > 0);
			mapBlocker2_ClueParent2.GetChild(n).gameObject.SetActive(PlayerProfile.blockerProgress > 1);
			mapBlocker2_ClueParent3.GetChild(n).gameObject.SetActive(PlayerProfile.blockerProgress > 2);	
						
			// Only the slot of the newest clue pops in: blockerProgress 2 animates the second
			// slot. The flag is then cleared so the pop plays once.
			if (newClueFound)
			{
				switch (PlayerProfile.blockerProgress)
				{
				case 1:
					mapBlocker2_ClueParent1.GetChild(n).gameObject.GetComponent<BouncePopAnimationLossy>().StartAnimation();
					break;
				case 2:
					mapBlocker2_ClueParent2.GetChild(n).gameObject.GetComponent<BouncePopAnimationLossy>().StartAnimation();
					break;
				case 3:
					mapBlocker2_ClueParent3.GetChild(n).gameObject.GetComponent<BouncePopAnimationLossy>().StartAnimation();
					break;
				}
				
				newClueFound = false;
			}
			
			mapBlocker2_Item1.gameObject.SetActive(PlayerProfile.blockerProgress == 0);
			mapBlocker2_Item2.gameObject.SetActive(PlayerProfile.blockerProgress == 1);
			mapBlocker2_Item3.gameObject.SetActive(PlayerProfile.blockerProgress == 2);
			
			mapBlocker2_Question1.enabled = PlayerProfile.blockerProgress < 1;
			mapBlocker2_Question2.enabled = PlayerProfile.blockerProgress < 2;
			mapBlocker2_Question3.enabled = PlayerProfile.blockerProgress < 3;
			
			mapBlocker2_ContinueSearch.gameObject.SetActive(PlayerProfile.blockerProgress < 3);
			mapBlocker2_Facebook.gameObject.SetActive(PlayerProfile.blockerProgress < 3);
			mapBlocker2_Skip.gameObject.SetActive(PlayerProfile.blockerProgress < 3);
			mapBlocker2_TimeBar.gameObject.SetActive(PlayerProfile.blockerProgress < 3);
			mapBlocker2_Next.gameObject.SetActive(PlayerProfile.blockerProgress > 2);
			
			mapBlocker2_Title.RebuildText(false);

			switch (PlayerProfile.blockerProgress)
			{
			case 0:
				mapBlocker2_SkipCost.text = "" + 15;
				break;
			case 1:
				mapBlocker2_SkipCost.text = "" + 10;
				break;
			case 2:
				mapBlocker2_SkipCost.text = "" + 5;
				break;
			}
			
			mapBlocker2_SkipCost.RebuildText(false);
		}
		
		if (result)
		{
			mapBlocker2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
		}
		else if (mapBlocker2.activeInHierarchy)
		{
			mapBlocker2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		}
	}
	
	private void EnableWatchVideos(bool result)
	{
		if (result)
		{
			watchVideos_Title.text = Localization.Get("earn_clues2");
			
			watchVideos_Title.RebuildText(false);
			watchVideos_Title.GetComponent<AutoWrap>().Apply(false);
			
			// The button reads "watch video" below three clipboards and "get clue" at three or
			// more.
			if (PlayerProfile.clipboards < 3)
			{
				watchVideos_ButtonText.text = Localization.Get("watch_video");
			}
			else
			{
				watchVideos_ButtonText.text = Localization.Get("get_clue");
			}
			
			// The clipboard count 1 to 3 shows that many slots. Any other value, including 0 and
			// values above 3, uses the default branch, which hides all three slots.
			switch (PlayerProfile.clipboards)
			{
			case 1:				
				watchVideos_ClueParent1.SetActive(true);
				watchVideos_ClueParent2.SetActive(false);
				watchVideos_ClueParent3.SetActive(false);
				
				// Only the slot matching the current count pops in; the flag is not cleared here.
				if (newVideoWatched)
				{
					watchVideos_ClueParent1.transform.GetChild(0).GetComponent<BouncePopAnimation>().StartAnimation();
				}
				
				watchVideos_DefaultIcon.SetActive(true);
				watchVideos_ClueIcon.SetActive(false);
			
				break;
				
			case 2:
				watchVideos_ClueParent1.SetActive(true);
				watchVideos_ClueParent2.SetActive(true);
				watchVideos_ClueParent3.SetActive(false);
				
				if (newVideoWatched)
				{
					watchVideos_ClueParent2.transform.GetChild(0).GetComponent<BouncePopAnimation>().StartAnimation();
				}
				
				watchVideos_DefaultIcon.SetActive(true);
				watchVideos_ClueIcon.SetActive(false);
				
				break;
				
			case 3:
				watchVideos_ClueParent1.SetActive(true);
				watchVideos_ClueParent2.SetActive(true);
				watchVideos_ClueParent3.SetActive(true);
				
				if (newVideoWatched)
				{
					watchVideos_ClueParent3.transform.GetChild(0).GetComponent<BouncePopAnimation>().StartAnimation();
				}
				
				watchVideos_DefaultIcon.SetActive(false);
				watchVideos_ClueIcon.SetActive(true);
				
				// This repeats the map blocker's index rule: (blockerLevel-30)/15, clamped to the
				// last child of MapBlocker2's first clue parent.
				int n = (PlayerProfile.blockerLevel - 30)/15;
				
				if (n > mapBlocker2_ClueParent1.childCount - 1)
				{
					Debug.LogWarning("Clue image out of bounds: " + n + " Using the last image in the stack");
					n = mapBlocker2_ClueParent1.childCount - 1;
				}
				
				// The icon takes the uv and vertex arrays of the MapBlocker2 clue image that
				// matches blockerProgress: 1 uses the first parent, 2 the second, and any other
				// value the third.
				switch (PlayerProfile.blockerProgress)
				{
				case 1:
					watchVideos_Icon.mesh.uv = mapBlocker2_ClueParent1.GetChild(n).GetChild(0).GetComponent<MeshFilter>().mesh.uv;
					watchVideos_Icon.mesh.vertices = mapBlocker2_ClueParent1.GetChild(n).GetChild(0).GetComponent<MeshFilter>().mesh.vertices;
					break;
				case 2:
					watchVideos_Icon.mesh.uv = mapBlocker2_ClueParent2.GetChild(n).GetChild(0).GetComponent<MeshFilter>().mesh.uv;
					watchVideos_Icon.mesh.vertices = mapBlocker2_ClueParent2.GetChild(n).GetChild(0).GetComponent<MeshFilter>().mesh.vertices;
					break;
				default:
					watchVideos_Icon.mesh.uv = mapBlocker2_ClueParent3.GetChild(n).GetChild(0).GetComponent<MeshFilter>().mesh.uv;
					watchVideos_Icon.mesh.vertices = mapBlocker2_ClueParent3.GetChild(n).GetChild(0).GetComponent<MeshFilter>().mesh.vertices;
					break;
				}
				
				break;
				
			default:
				watchVideos_DefaultIcon.SetActive(true);
				watchVideos_ClueIcon.SetActive(false);
				
				watchVideos_ClueParent1.SetActive(false);
				watchVideos_ClueParent2.SetActive(false);
				watchVideos_ClueParent3.SetActive(false);
			
				break;
			}
		}
		
		if (result)
		{
			watchVideos.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
		}
		else if (watchVideos.activeInHierarchy)
		{
			watchVideos.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		}
	}
	
	private void EnableSearching1(bool result)
	{
		if (result)
		{
			// Each search spot is positioned through the UIElement on its parent, not on the spot
			// object itself.
			UIElement ae = searching1_a.transform.parent.GetComponent<UIElement>();
			UIElement be = searching1_b.transform.parent.GetComponent<UIElement>();
			UIElement ce = searching1_c.transform.parent.GetComponent<UIElement>();
				
			// videoFails picks one of four layouts for the three spots. Cases 4, 5 and 6 repeat
			// the default, 1 and 2 layouts, and the default covers 0 and every value not listed.
			// Portrait and landscape margins are always set to the same values.
			switch (PlayerProfile.videoFails)
			{
			default:
				ae.marginX = -140;
				ae.marginY = 53;
				ae.landscapeMarginX = -140;
				ae.landscapeMarginY = 53;
				be.marginX = 92;
				be.marginY = 29;
				be.landscapeMarginX = 92;
				be.landscapeMarginY = 29;
				ce.marginX = -51;
				ce.marginY = -67;
				ce.landscapeMarginX = -51;
				ce.landscapeMarginY = -67;
				break;
			case 1:
				ae.marginX = 106;
				ae.marginY = -71;
				ae.landscapeMarginX = 106;
				ae.landscapeMarginY = -71;
				be.marginX = -45;
				be.marginY = 68;
				be.landscapeMarginX = -45;
				be.landscapeMarginY = 68;
				ce.marginX = -84;
				ce.marginY = -68;
				ce.landscapeMarginX = -84;
				ce.landscapeMarginY = -68;
				break;
			case 2:
				ae.marginX = -26;
				ae.marginY = -19;
				ae.landscapeMarginX = -26;
				ae.landscapeMarginY = -19;
				be.marginX = 27;
				be.marginY = 43;
				be.landscapeMarginX = 27;
				be.landscapeMarginY = 43;
				ce.marginX = -156;
				ce.marginY = -6;
				ce.landscapeMarginX = -156;
				ce.landscapeMarginY = -6;
				break;
			case 3:
				ae.marginX = 44;
				ae.marginY = -8;
				ae.landscapeMarginX = 44;
				ae.landscapeMarginY = -8;
				be.marginX = -41;
				be.marginY = 56;
				be.landscapeMarginX = -41;
				be.landscapeMarginY = 56;
				ce.marginX = -124;
				ce.marginY = -39;
				ce.landscapeMarginX = -124;
				ce.landscapeMarginY = -39;
				break;
			case 4:
				ae.marginX = -140;
				ae.marginY = 53;
				ae.landscapeMarginX = -140;
				ae.landscapeMarginY = 53;
				be.marginX = 92;
				be.marginY = 29;
				be.landscapeMarginX = 92;
				be.landscapeMarginY = 29;
				ce.marginX = -51;
				ce.marginY = -67;
				ce.landscapeMarginX = -51;
				ce.landscapeMarginY = -67;
				break;
			case 5:
				ae.marginX = 106;
				ae.marginY = -71;
				ae.landscapeMarginX = 106;
				ae.landscapeMarginY = -71;
				be.marginX = -45;
				be.marginY = 68;
				be.landscapeMarginX = -45;
				be.landscapeMarginY = 68;
				ce.marginX = -84;
				ce.marginY = -68;
				ce.landscapeMarginX = -84;
				ce.landscapeMarginY = -68;
				break;
			case 6:
				ae.marginX = -26;
				ae.marginY = -19;
				ae.landscapeMarginX = -26;
				ae.landscapeMarginY = -19;
				be.marginX = 27;
				be.marginY = 43;
				be.landscapeMarginX = 27;
				be.landscapeMarginY = 43;
				ce.marginX = -156;
				ce.marginY = -6;
				ce.landscapeMarginX = -156;
				ce.landscapeMarginY = -6;
				break;
			}
					
			// Clearing isInPosition before UpdateUI makes each element apply its new margins
			// instead of staying where it was.
			ae.isInPosition = false;
			be.isInPosition = false;
			ce.isInPosition = false;
			
			ae.UpdateUI();
			be.UpdateUI();
			ce.UpdateUI();
			
			searching1_title.text = Localization.Get("search");
			searching1_title.RebuildText(false);
			searching1_desc.text = Localization.Get("select_a_place");	
		}
		
		if (result)
		{
			searching1.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
		}
		else if (searching1.activeInHierarchy)
		{
			searching1.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		}
	}
}
