/*
 * Runs the clue-search flow of the map screen. From the watch-videos panel the player plays a
 * rewarded video, then picks a spot in Searching1, then sees a timed result in Searching2. Each
 * found fragment adds a clipboard, and the third clipboard advances blocker progress to the next
 * clue. The Enable* methods show or hide a popup: true fills its text and schedules the bounce-in,
 * false plays the hide animation. The Update* methods poll input each frame for the current state.
 * didFindClueFragment and finishSearching are set in EnableSearching2 and read by
 * UpdateSearching2, and every PlayerProfile counter change is written straight to PlayerPrefs.
 */
using UnityEngine;
using System;

public partial class MapButtons : MonoBehaviour {

	/// <summary>
	/// The search outcome is decided here, when Searching2 opens, and only revealed later. The tier
	/// checks run in ascending order and each one overwrites the last. For example, progress 80
	/// matches the 45, 60 and 75 tiers, so the chance ends at 0.24 and the video requirement at 6.
	/// </summary>
	private void EnableSearching2(bool result) {
		if (result) {
			searching2TextSwap = false;
			didFindClueFragment = false;
			#region Percentage
			float percentage = 0.33f;
			int videosRequiredForClue = 5;
			#region Blocker 16
			if (PlayerProfile.progress >= 45) {
				percentage = 0.30f;
			}
			#endregion
			#region Blocker 17
			if (PlayerProfile.progress >= 60) {
				percentage = 0.27f;
			}
			#endregion
			#region Blocker 18
			if (PlayerProfile.progress >= 75) {
				percentage = 0.24f;
				videosRequiredForClue = 6;
			}
			#endregion
			#region Blocker 19
			if (PlayerProfile.progress >= 90) {
				percentage = 0.22f;
			}
			#endregion
			#region Blocker 20
			if (PlayerProfile.progress >= 105) {
				percentage = 0.20f;
			}
			#endregion
			#endregion
			// This is a guaranteed find when blockerLevel is 30 and both blockerProgress and
			// clipboards are still 0.
			if (
				PlayerProfile.blockerLevel == 30 &&
				PlayerProfile.blockerProgress == 0 &&
				PlayerProfile.clipboards == 0)
			{
				didFindClueFragment = true;
			}
			else if (
				UnityEngine.Random.value < percentage ||
				PlayerProfile.videoFails >= (videosRequiredForClue - 1))
			{
				didFindClueFragment = true;
			}
			#region Finish Searching
			// Searching2 lasts 7 seconds. UpdateSearching2 swaps the description to the result
			// text 2.5 seconds before the end, at 4.5 seconds, and closes the popup at 7 seconds
			// or on a click after the swap.
			finishSearching = Time.time + 7f;
			#endregion
			#region Text
			searching2_title.text = Localization.Get("search");
			searching2_title.RebuildText(false);
			searching2_desc.text = Localization.Get("searching_area");
			#endregion
			// Both result animations are stopped first so that a result from an earlier search
			// can't keep playing. Then only the matching one is started, 0.3 seconds later.
			searching2_lose.GetComponent<AnimationManager>().Stop();
			searching2_win.GetComponent<AnimationManager>().Stop();
			// videoFails is the pity counter used above. It is reset on a find and raised on a
			// miss, and it is saved at once so it survives a restart.
			if (didFindClueFragment) {
				PlayerProfile.videoFails = 0;
				PlayerPrefs.SetInt("videoFails", PlayerProfile.videoFails);
				searching2_win.GetComponent<AnimationManager>().Invoke("Play", 0.3f);
			}
			else {
				PlayerProfile.videoFails += 1;
				PlayerPrefs.SetInt("videoFails", PlayerProfile.videoFails);
				searching2_lose.GetComponent<AnimationManager>().Invoke("Play", 0.3f);
			}
		}
		// The same show/hide pattern is used by the other Enable* methods. Hiding only animates
		// when the popup is active in the hierarchy.
		if (result) {
			searching2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
		}
		else if (searching2.activeInHierarchy) {
			searching2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		}
	}

	/// <summary>
	/// This does the same reset as the clipboards-full branches in UpdateWatchVideos. It clears
	/// clipboards, then goes back to the map blocker with newClueFound set while blockerProgress is
	/// below 3, or to AllFound otherwise. state is assigned directly first, so SetState runs with
	/// WatchVideos as the current state.
	/// </summary>
	private void AllClipboards() {
		state = GameState.WatchVideos;
		PlayerProfile.clipboards = 0;
		PlayerPrefs.SetInt("clipboards", 0);
		if (PlayerProfile.blockerProgress < 3) {
			newClueFound = true;
			SetState(GameState.MapBlocker2);
		}
		else {
			SetState(GameState.AllFound);
		}
	}

	/// <summary>
	/// This is the per-frame input for the watch-videos panel. Escape is throttled by nextClick,
	/// which UpdateSearching2 pushes half a second ahead when it closes.
	/// </summary>
	private void UpdateWatchVideos() {
		#region Cancel
		if (Input.GetKeyDown(KeyCode.Escape) && Time.time > nextClick) {
			nextClick = Time.time + 0.5f;
			SetState(GameState.MapBlocker2);
		}
		#endregion
		#region Mouse Down
		if (Input.GetMouseButtonDown(0)) {
			CheckMouseDown(watchVideos_Close, 25);
			CheckMouseDown(watchVideos_Play, 0);
		}
		#endregion
		#region Mouse Up
		// buttonsHidden becomes true only when Close returns to the map with fewer than 3
		// clipboards, and it is handed to ReleaseButton.
		if (Input.GetMouseButtonUp(0)) {
			bool buttonsHidden = false;
			if (CheckMouseUp(watchVideos_Close, 25, true)) {
				if (PlayerProfile.clipboards < 3) {
					buttonsHidden = true;
					SetState(GameState.MapBlocker2);
				}
				else {
					PlayerProfile.clipboards = 0;
					PlayerPrefs.SetInt("clipboards", 0);
					if (PlayerProfile.blockerProgress < 3) {
						newClueFound = true;
						SetState(GameState.MapBlocker2);
					}
					else {
						SetState(GameState.AllFound);
					}
				}
			}
			else if (CheckMouseUp(watchVideos_Play, 0, true)) {
				if (PlayerProfile.clipboards < 3) {
					if (GameManager.Instance.IsAdConnected()) {
						if (GameManager.Instance.IsVideoAvailable()) {
							state = GameState.None;
							music.Pause();
							watchVideos.SetActive(false);
							Invoke("DelayPlayVideo", 0.05f);
						}
						else {
							GameManager.Instance.ShowAlertView(string.Empty, Localization.Get("no_video"), ForceClueSearch);
							Debug.Log("Videos Not Available");
						}
					}
					else {
						GameManager.Instance.ShowAlertView(string.Empty, Localization.Get("no_connection"), null);
					}
				}
				else {
					PlayerProfile.clipboards = 0;
					PlayerPrefs.SetInt("clipboards", 0);
					if (PlayerProfile.blockerProgress < 3) {
						newClueFound = true;
						SetState(GameState.MapBlocker2);
					}
					else {
						SetState(GameState.AllFound);
					}
				}
			}
			ReleaseButton(buttonsHidden, false);
		}
		#endregion
	}

	/// <summary>
	/// This is the spot-picking step after a video. All three buttons act the same: each one sets
	/// state to None so later clicks are ignored, then opens Searching2 after 0.2 seconds. Escape
	/// opens it at once, with no delay.
	/// </summary>
	private void UpdateSearching1() {
		#region Cancel
		if (Input.GetKeyDown(KeyCode.Escape)) {
			DelayedSearching2();
		}
		#endregion
		#region Mouse Down
		if (Input.GetMouseButtonDown(0)) {
			CheckMouseDown(searching1_a, 25);
			CheckMouseDown(searching1_b, 25);
			CheckMouseDown(searching1_c, 25);
		}
		#endregion
		#region Mouse Up
		if (Input.GetMouseButtonUp(0)) {
			bool buttonsHidden = false;
			if (CheckMouseUp(searching1_a, 75, true)) {
				buttonsHidden = true;
				state = GameState.None;
				Invoke("DelayedSearching2", 0.2f);
			}
			else if (CheckMouseUp(searching1_b, 75, true)) {
				buttonsHidden = true;
				state = GameState.None;
				Invoke("DelayedSearching2", 0.2f);
			}
			else if (CheckMouseUp(searching1_c, 75, true)) {
				buttonsHidden = true;
				state = GameState.None;
				Invoke("DelayedSearching2", 0.2f);
			}
			ReleaseButton(buttonsHidden, false);
		}
		#endregion
	}

	/// <summary>
	/// This is called while state is None, either by a delayed Invoke or by Escape. state is set
	/// back to Searching1 first, so SetState switches from that state to Searching2.
	/// </summary>
	private void DelayedSearching2() {
		state = GameState.Searching1;
		SetState(GameState.Searching2);
	}

	/// <summary>
	/// The finishSearching &gt; 0 guard stops this from firing again after it closes, because
	/// closing resets the value to 0. searching2TextSwap makes the result text swap happen only
	/// once per search.
	/// </summary>
	private void UpdateSearching2() {
		if (finishSearching > 0f && Time.time > finishSearching - 2.5f && !searching2TextSwap) {
			searching2TextSwap = true;
			if (didFindClueFragment) {
				searching2_desc.text = Localization.Get("video_win");
			}
			else {
				searching2_desc.text = Localization.Get("video_lose");
			}
		}
		if (finishSearching > 0f) {
			// The popup closes on timeout, or early on a click or Escape, but only after the
			// result text has been shown.
			if (Time.time > finishSearching || (searching2TextSwap && (Input.GetMouseButtonUp(0) || Input.GetKeyDown(KeyCode.Escape)))) {
				// nextClick is pushed half a second ahead, so the Escape that closed this popup
				// doesn't also trigger the Escape check in UpdateWatchVideos.
				nextClick = Time.time + 0.5f;
				#region Win
				if (didFindClueFragment) {
					PlayerProfile.clipboards += 1;
					// newVideoWatched is set just before the switch, so within it the bounce of
					// the newest clue slot always runs.
					newVideoWatched = true;
					// The clipboard count decides how many of the three clue slots are shown. For
					// example, 2 shows slots 1 and 2 and bounces slot 2. Counts outside 1 to 3
					// hide all three slots.
					switch (PlayerProfile.clipboards) {
					case 1:
						watchVideos_ClueParent1.SetActive(true);
						watchVideos_ClueParent2.SetActive(false);
						watchVideos_ClueParent3.SetActive(false);
						if (newVideoWatched) {
							watchVideos_ClueParent1.transform.GetChild(0).GetComponent<BouncePopAnimation>().StartAnimation();
						}
						break;
					case 2:
						watchVideos_ClueParent1.SetActive(true);
						watchVideos_ClueParent2.SetActive(true);
						watchVideos_ClueParent3.SetActive(false);
						if (newVideoWatched) {
							watchVideos_ClueParent2.transform.GetChild(0).GetComponent<BouncePopAnimation>().StartAnimation();
						}
						break;
					case 3:
						watchVideos_ClueParent1.SetActive(true);
						watchVideos_ClueParent2.SetActive(true);
						watchVideos_ClueParent3.SetActive(true);
						if (newVideoWatched) {
							watchVideos_ClueParent3.transform.GetChild(0).GetComponent<BouncePopAnimation>().StartAnimation();
						}
						// The third fragment completes a clue: blocker progress rises by one, the
						// next clue is set, and the per-clue video count resets. clipboards stays
						// at 3 until the player taps Close or Play on the watch-videos panel.
						PlayerProfile.SetBlockerProgress(PlayerProfile.blockerProgress + 1);
						PlayerProfile.SetNextClue();
						if (SSRAnalytics.Instance != null) {
							// An analytics exception is caught and only logged, so it can't stop
							// the clue being awarded.
							try {
								SSRAnalytics.Instance.SendClueEarnedEvent(PlayerProfile.blockerProgress);
							}
							catch {
								Debug.LogWarning("###### SSRAnalytics Error");
							}
						}
						PlayerProfile.nVideosPerClue = 0;
						PlayerPrefs.SetInt("nVideosPerClue", 0);
						break;
					default:
						watchVideos_ClueParent1.SetActive(false);
						watchVideos_ClueParent2.SetActive(false);
						watchVideos_ClueParent3.SetActive(false);
						break;
					}
					newVideoWatched = false;
					// The new clipboard count is saved whatever it is, including counts that fall
					// into the default case.
					PlayerPrefs.SetInt("clipboards", PlayerProfile.clipboards);
				}
				#endregion
				finishSearching = 0f;
				SetState(GameState.WatchVideos);
			}
		}
	}

	/// <summary>
	/// This mirrors DelayPlayVideo for the PlayV4VCAd path. It puts state back to Searching1 after
	/// starting the ad.
	/// </summary>
	private void DelayPlayV4VC() {
		PlayV4VCAd(adcolonyZoneID, false, false);
		state = GameState.Searching1;
	}

	/// <summary>
	/// The video is started after a short Invoke delay. state is restored to Searching1 only after
	/// PlayVideo has been called with PlayVideoCallback.
	/// </summary>
	private void DelayPlayVideo() {
		GameManager.Instance.PlayVideo(PlayVideoCallback);
		state = GameState.Searching1;
	}

	/// <summary>
	/// This is the callback for the no-video alert. It treats the search as if a video had finished
	/// successfully.
	/// </summary>
	public void ForceClueSearch() {
		PlayVideoCallback(true);
	}

	/// <summary>
	/// This runs after a video whether it succeeded or not. It resumes music and restores the
	/// allowed autorotation directions from PlayerProfile. Every direction is turned off while
	/// GameManager reports rotation as locked.
	/// </summary>
	private void PlayVideoCallback(bool success) {
		music.Play();
		bool orientationLock = GameManager.IsRotationLocked();
		Screen.autorotateToLandscapeLeft = PlayerProfile.ol && !orientationLock;
		Screen.autorotateToLandscapeRight = PlayerProfile.or && !orientationLock;
		Screen.autorotateToPortraitUpsideDown = PlayerProfile.od && !orientationLock;
		Screen.autorotateToPortrait = PlayerProfile.ou && !orientationLock;
		GameManager.SetOrientation(UnityEngine.ScreenOrientation.AutoRotation);
		Debug.Log("On Video Finished");
		// Only a successful video raises the total and per-clue video counts and moves on to spot
		// picking. A failure returns to the watch-videos panel.
		if (success) {
			PlayerProfile.nVideosTotal++;
			PlayerProfile.nVideosPerClue++;
			PlayerPrefs.SetInt("nVideosTotal", PlayerProfile.nVideosTotal);
			PlayerPrefs.SetInt("nVideosPerClue", PlayerProfile.nVideosPerClue);
			watchVideos.SetActive(false);
			SetState(GameState.Searching1);
		}
		else {
			SetState(GameState.WatchVideos);
			Debug.LogWarning("V4VC FAILED!");
		}
	}

	/// <summary>
	/// This shows the popup for all clues collected. CancelInvoke cancels every pending Invoke on
	/// this component, such as a delayed Searching2, and local notifications are cleared.
	/// </summary>
	private void EnableAllFound(bool result) {
		if (result) {
			CancelInvoke();
			clueDiscovered.SetActive(false);
			GameManager.CancelAllLocalNotifications();
			GameManager.ClearLocalNotifications();
			#region Text
			// The title size and line spacing are adjusted per localization prefix. Any prefix not
			// listed uses size 1 and spacing 1.
			switch (Localization.prefix) {
			case "it":
			case "de":
				allFound_Title.characterSize = 0.75f;
				allFound_Title.lineSpacing = 1.5f;
				break;
			case "es":
			case "pt":
			case "fr":
				allFound_Title.characterSize = 0.75f;
				allFound_Title.lineSpacing = 1f;
				break;
			default:
				allFound_Title.characterSize = 1f;
				allFound_Title.lineSpacing = 1f;
				break;
			}
			darkenBackground.FadeIn(true);
			allFound_Title.text = Localization.Get("all_clues_found");
			allFound_Title.RebuildText(false);
			#endregion
			// Blocker Index
			int blockerIndex = (PlayerProfile.blockerLevel - 30) / 15;
			// animationIndex keeps the unclamped value. The text switch and the animations bound
			// check use it, while blockerIndex may be clamped below.
			int animationIndex = blockerIndex;
			// Clue Images
			if (blockerIndex > allFound_ClueParent1.childCount - 1) {
				Debug.LogWarning("Clue images are missing; n = " + blockerIndex);
				blockerIndex = allFound_ClueParent1.childCount - 1;
			}
			// Character Animations; Map Assets
			if (animationIndex < allFound_animations.Length) {
				// The character shown comes from the map after the current one. For example,
				// progress 61 gives floor(60 / 15) = 4, then the animation named Character_6 is
				// loaded from mapData[2] once SetMap has run.
				int nextMapIndex = Mathf.FloorToInt((PlayerProfile.progress - 1)/15f);
				Debug.Log("nextMapIndex: " + nextMapIndex);
				streamingMap.SetMap(nextMapIndex, true, true);
				AnimationManager characterAnimation = allFound_animations[0].transform.GetChild(0).GetComponent<AnimationManager>();
				characterAnimation.packedImage = streamingMap.mapData[2].character.packedImage;
				characterAnimation.overrideMaterial = streamingMap.mapData[2].character.overrideMaterial;
				characterAnimation.FindPackedImage();
				characterAnimation.LoadAnimation("Character_" + (nextMapIndex + 2));
				allFound_animations[0].SetActive(true);
				characterAnimation.Play();
				allFound_ClueParent1.GetChild(blockerIndex).gameObject.SetActive(true);
				allFound_ClueParent2.GetChild(blockerIndex).gameObject.SetActive(true);
				allFound_ClueParent3.GetChild(blockerIndex).gameObject.SetActive(true);
				// hasPlayedCollectedSound makes the three-sound chime play only once, even if this
				// popup is shown again.
				if (PlayerProfile.soundVolume > 0 && !hasPlayedCollectedSound) {
					hasPlayedCollectedSound = true;
					UISoundManager.Instance.PlaySound("pu_collection", 0.6f, -1);
					UISoundManager.Instance.PlaySound("pu_collection", 0.9f, -1);
					UISoundManager.Instance.PlaySound("pu_collection", 1.2f, -1);
				}
			}
			#region New Character Text
			// animationIndex chooses the localization key for the character's name. Case 6 pairs
			// it with a different suffix key, and indices outside 0 to 33 leave the text as it
			// was.
			switch (animationIndex) {
			case 0:
				allFound_CharacterText.text = Localization.Get("sally").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 1:
				allFound_CharacterText.text = Localization.Get("linus").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 2:
				allFound_CharacterText.text = Localization.Get("lucy").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 3:
				allFound_CharacterText.text = Localization.Get("schroeder").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 4:
				allFound_CharacterText.text = Localization.Get("pig_pen").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 5:
				allFound_CharacterText.text = Localization.Get("marcie").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			// Events
			case 6:
				allFound_CharacterText.text = Localization.Get("char6").ToUpper() + " " + Localization.Get("has_seen_belle2");
				break;
			case 7:
				allFound_CharacterText.text = Localization.Get("char7").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 8:
				allFound_CharacterText.text = Localization.Get("char8").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 9:
				allFound_CharacterText.text = Localization.Get("char9").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 10:
				allFound_CharacterText.text = Localization.Get("char10").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 11:
				allFound_CharacterText.text = Localization.Get("char11").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 12:
				allFound_CharacterText.text = Localization.Get("char12").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 13:
				allFound_CharacterText.text = Localization.Get("char13").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 14:
				allFound_CharacterText.text = Localization.Get("char14").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 15:
				allFound_CharacterText.text = Localization.Get("char15").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 16:
				allFound_CharacterText.text = Localization.Get("char16").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 17:
				allFound_CharacterText.text = Localization.Get("char17").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 18:
				allFound_CharacterText.text = Localization.Get("char18").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 19:
				allFound_CharacterText.text = Localization.Get("char19").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 20:
				allFound_CharacterText.text = Localization.Get("char20").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 21:
				allFound_CharacterText.text = Localization.Get("char21").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 22:
				allFound_CharacterText.text = Localization.Get("char22").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 23:
				allFound_CharacterText.text = Localization.Get("char23").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 24:
				allFound_CharacterText.text = Localization.Get("char24").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 25:
				allFound_CharacterText.text = Localization.Get("char25").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 26:
				allFound_CharacterText.text = Localization.Get("char26").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 27:
				allFound_CharacterText.text = Localization.Get("char27").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 28:
				allFound_CharacterText.text = Localization.Get("char28").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 29:
				allFound_CharacterText.text = Localization.Get("char29").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 30:
				allFound_CharacterText.text = Localization.Get("char30").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 31:
				allFound_CharacterText.text = Localization.Get("char31").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 32:
				allFound_CharacterText.text = Localization.Get("char32").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			case 33:
				allFound_CharacterText.text = Localization.Get("char33").ToUpper() + " " + Localization.Get("has_seen_belle");
				break;
			}
			#endregion
		}
		if (result) {
			allFound.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
		}
		else if (allFound.activeInHierarchy) {
			allFound.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		}
	}

	#region Facebook Prompt

	/// <summary>
	/// This popup is only opened through SetState, so the state machine calls EnableFacebookPrompt.
	/// </summary>
	private void OpenFacebookPrompt() {
		SetState(GameState.FacebookPrompt);
	}

	/// <summary>
	/// PlayerProfile.SetNextFacebookPrompt is called every time the prompt is shown, before the
	/// bounce-in is scheduled.
	/// </summary>
	private void EnableFacebookPrompt(bool result) {
		if (result) {
			facebookPrompt_Text1.text = Localization.Get("facebook_prompt1");
			facebookPrompt_Text2.text = Localization.Get("facebook_prompt2");
			facebookPrompt_Text3.text = Localization.Get("log_in");
			darkenBackground.FadeIn(true);
			PlayerProfile.SetNextFacebookPrompt();
		}
		if (result) {
			facebookPrompt.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
		}
		else if (facebookPrompt.activeInHierarchy) {
			facebookPrompt.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		}
	}

	#endregion

	#region Next Clue

	/// <summary>
	/// The it and pt prefixes get a smaller title. The notify tick shows whether
	/// PlayerProfile.notify is above 0.
	/// </summary>
	private void EnableNextClue(bool result) {
		if (result) {
			#region Text
			switch (Localization.prefix) {
			case "it":
			case "pt":
				nextClue_Title.characterSize = 0.8f;
				nextClue_Title.lineSpacing = 1f;
				break;
			default:
				nextClue_Title.characterSize = 1f;
				nextClue_Title.lineSpacing = 1f;
				break;
			}
			nextClue_Title.text = Localization.Get("next_video_in");
			nextClue_Title.RebuildText(false);
			nextClue_NotifyMeText.text = Localization.Get("notify_me");
			nextClue_NotifyMeTick.enabled = PlayerProfile.notify > 0;
			#endregion
			darkenBackground.FadeIn(true);
		}
		if (result) {
			nextClue.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
		}
		else if (nextClue.activeInHierarchy) {
			nextClue.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		}
	}

	#endregion

	#region Clue Discovered

	/// <summary>
	/// mapBlocker and helpFriends have their pending invokes cancelled before being deactivated.
	/// Otherwise a scheduled StartAnimation could show them again behind this popup.
	/// </summary>
	private void EnableClueDiscovered(bool result) {
		if (result) {
			darkenBackground.FadeIn(true);
			mapBlocker.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			mapBlocker.SetActive(false);
			helpFriends.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			helpFriends.SetActive(false);
		}
		if (result) {
			newClueFound = true;
			if (PlayerProfile.soundVolume > 0) {
				UISoundManager.Instance.PlaySound("pu_collection", 0.2f, -1);
			}
			#region Help Friends
			// nValidatedHelp is capped at 3. The helper shown is the last one counted, read from
			// helpIDs at index nValidatedHelp - 1, and the panel stays hidden when there is none.
			if (nValidatedHelp > 3) {
				nValidatedHelp = 3;
			}
			if (nValidatedHelp > 0) {
				string helpFriendID = (string)helpIDs.GetValue(nValidatedHelp - 1);
				SocialManager.Instance.GetComponent<FaceAtlas>().SetMesh(clueDiscovered_FacebookPortrait.gameObject, helpFriendID, true);
				SocialUserData helpFriend = SocialManager.Instance.GetFriendWithID(SocialType.FACEBOOK, helpFriendID);
				if (helpFriend != null) {
					string first = "" + SocialManager.Instance.GetFriendWithID(SocialType.FACEBOOK, helpFriendID).m_firstName;
					int maxLength = 12;
					// The friend's first name is cut to 12 characters to fit the label.
					if (first.Length > maxLength) {
						first = first.Substring(0, maxLength);
					}
					clueDiscovered_FacebookText.text = first;
					clueDiscovered_FacebookStuff.SetActive(true);
				}
				else {
					clueDiscovered_FacebookStuff.SetActive(false);
				}
			}
			else {
				clueDiscovered_FacebookStuff.SetActive(false);
			}
			#endregion
			#region Text
			clueDiscovered_Title.text = Localization.Get("clue_discovered");
			clueDiscovered_Title.RebuildText(false);
			#endregion
			// Clue Image
			int clueIndex = ((PlayerProfile.blockerLevel - 30) / 15) * 3 + PlayerProfile.blockerProgress - 1;
			if (clueIndex > clueDiscovered_ClueParent.childCount - 1) {
				Debug.LogWarning("Clue images are missing; n = " + clueIndex);
				clueIndex = clueDiscovered_ClueParent.childCount - 1;
			}
			// Only the child at clueIndex is active afterwards. Every other clue image is turned
			// off.
			for (int i = 0; i < clueDiscovered_ClueParent.childCount; i++) {
				clueDiscovered_ClueParent.GetChild(i).gameObject.SetActive(i == clueIndex);
			}
			clueDiscovered.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
		}
		else if (clueDiscovered.activeInHierarchy) {
			clueDiscovered.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		}
	}

	/// <summary>
	/// This fills the currency shop for the player's A/B group. Group 1 and group 2 start at
	/// smaller bundles (15 and 25), while any other group uses the default list, which runs 50 to
	/// 2000.
	/// </summary>
	private void EnableCurrency(bool result) {
		if (result) {
			darkenBackground.FadeIn(true);
		}
		if (result) {
			#region Text
			currency_Description.text = Localization.Get("buy_more_beagle_bucks");
			int[] buyBundles = new int[] { 50, 125, 200, 350, 800, 2000 };
			switch (PlayerProfile.abTestingGroup) {
			case 1:
				currency_ButtonText1a.text = Localization.Get("currency_small");
				currency_ButtonText2a.text = Localization.Get("currency_bundle");
				currency_ButtonText3a.text = Localization.Get("currency_bowl");
				currency_ButtonText4a.text = Localization.Get("currency_bag");
				currency_ButtonText5a.text = Localization.Get("currency_basket");
				currency_ButtonText6a.text = Localization.Get("currency_box");
				foreach (GameObject go in currency_abGroup0) {
					go.SetActive(false);
				}
				foreach (GameObject go in currency_abGroup1) {
					go.SetActive(true);
				}
				foreach (GameObject go in currency_abGroup2) {
					go.SetActive(false);
				}
				buyBundles = new int[] { 15, 50, 125, 200, 350, 800 };
				break;
			case 2:
				currency_ButtonText1a.text = Localization.Get("currency_medium");
				currency_ButtonText2a.text = Localization.Get("currency_bundle");
				currency_ButtonText3a.text = Localization.Get("currency_bowl");
				currency_ButtonText4a.text = Localization.Get("currency_bag");
				currency_ButtonText5a.text = Localization.Get("currency_basket");
				currency_ButtonText6a.text = Localization.Get("currency_box");
				foreach (GameObject go in currency_abGroup0) {
					go.SetActive(false);
				}
				foreach (GameObject go in currency_abGroup1) {
					go.SetActive(false);
				}
				foreach (GameObject go in currency_abGroup2) {
					go.SetActive(true);
				}
				buyBundles = new int[] { 25, 50, 125, 200, 350, 800 };
				break;
			default:
				currency_ButtonText1a.text = Localization.Get("currency_bundle");
				currency_ButtonText2a.text = Localization.Get("currency_bowl");
				currency_ButtonText3a.text = Localization.Get("currency_bag");
				currency_ButtonText4a.text = Localization.Get("currency_basket");
				currency_ButtonText5a.text = Localization.Get("currency_box");
				currency_ButtonText6a.text = Localization.Get("currency_barrel");
				foreach (GameObject go in currency_abGroup0) {
					go.SetActive(true);
				}
				foreach (GameObject go in currency_abGroup1) {
					go.SetActive(false);
				}
				foreach (GameObject go in currency_abGroup2) {
					go.SetActive(false);
				}
				break;
			}
			// The loop expects currency_Bundles to hold at least six labels, one per entry in
			// buyBundles.
			for (int i = 0; i < 6; i++) {
				currency_Bundles[i].text = "" + buyBundles[i];
				currency_Bundles[i].RebuildText(true);
			}
			currency_Title.text = "" + PlayerProfile.premiumCurrency;
			currency_Title.RebuildText(false);
			#endregion
			#region Prices
			// CheckRegisteredItems(false) runs before the prices are read. Without a GameManager
			// instance the price labels keep whatever text they had before.
			if (GameManager.Instance != null) {
				GameManager.Instance.CheckRegisteredItems(false);
				switch (PlayerProfile.abTestingGroup) {
				case 1:
					currency_ButtonText1.text = GameManager.Instance.GetBundlePrice("Bite");
					currency_ButtonText2.text = GameManager.Instance.GetBundlePrice("Bundle");
					currency_ButtonText3.text = GameManager.Instance.GetBundlePrice("Bowl");
					currency_ButtonText4.text = GameManager.Instance.GetBundlePrice("Bag");
					currency_ButtonText5.text = GameManager.Instance.GetBundlePrice("Basket");
					currency_ButtonText6.text = GameManager.Instance.GetBundlePrice("Box");
					break;
				case 2:
					currency_ButtonText1.text = GameManager.Instance.GetBundlePrice("Bunch");
					currency_ButtonText2.text = GameManager.Instance.GetBundlePrice("Bundle");
					currency_ButtonText3.text = GameManager.Instance.GetBundlePrice("Bowl");
					currency_ButtonText4.text = GameManager.Instance.GetBundlePrice("Bag");
					currency_ButtonText5.text = GameManager.Instance.GetBundlePrice("Basket");
					currency_ButtonText6.text = GameManager.Instance.GetBundlePrice("Box");
					break;
				default:
					currency_ButtonText1.text = GameManager.Instance.GetBundlePrice("Bundle");
					currency_ButtonText2.text = GameManager.Instance.GetBundlePrice("Bowl");
					currency_ButtonText3.text = GameManager.Instance.GetBundlePrice("Bag");
					currency_ButtonText4.text = GameManager.Instance.GetBundlePrice("Basket");
					currency_ButtonText5.text = GameManager.Instance.GetBundlePrice("Box");
					currency_ButtonText6.text = GameManager.Instance.GetBundlePrice("Barrel");
					break;
				}
			}
			#endregion
			currency.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.125f);
		}
		else if (currency.activeInHierarchy) {
			currency.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		}
	}

	#endregion


	/// <summary>
	/// i / 2f is a whole number only for even i. For example, i = 4 gives 2 * 2 - 4 = 0 (true), and
	/// i = 3 gives 1.5, which rounds to 2, so 4 - 3 = 1 (false).
	/// </summary>
	private bool IsEven(int i) {
		return (float)Mathf.RoundToInt(i / 2f) * 2 - i == 0;
	}

	/// <summary>
	/// nextClick is only ever pushed forward to half a second from now, never pulled earlier. An
	/// even blockerLevel uses the first bubble with a 0.5 second delay, and an odd one uses the
	/// second bubble at once. In both cases the other bubble is deactivated.
	/// </summary>
	private void EnableThoughtBubble(bool result) {
		if (result) {
			darkenBackground.FadeIn(false);
			if ((Time.time + 0.5f) > nextClick) {
				nextClick = Time.time + 0.5f;
			}
		}
		if (IsEven(PlayerProfile.blockerLevel)) {
			thoughtBubble2.SetActive(false);
			if (result) {
				thoughtBubble.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.5f);
			}
			else {
				thoughtBubble.GetComponent<BouncePopAnimationLossy>().AnimateHide();
			}
		}
		else {
			thoughtBubble.SetActive(false);
			if (result) {
				thoughtBubble2.GetComponent<BouncePopAnimationLossy>().StartAnimation();
			}
			else {
				thoughtBubble2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
			}
		}
	}
}
