/*
 * Handles per-frame input for the map screen's popups: map blocker, next clue, clue discovered,
 * thought and speech bubbles, the two pre-game panels, currency shop and booster purchase. Most
 * handlers share one pattern: on mouse down each button goes through CheckMouseDown, on mouse up
 * an else-if chain of CheckMouseUp lets at most one button act, and ReleaseButton is then told
 * whether one did. Escape usually repeats the close action. Popups move between each other through
 * SetState and share the fields state, nextClick, itemType, isPreGame2 and nValidatedHelp, plus
 * static PlayerProfile data. Play buttons leave the map through LoadLevel after a short delay.
 */
using UnityEngine;
using System;

public partial class MapButtons : MonoBehaviour
{
	/// <summary>
	/// Reached by name through Invoke from both pre-game Play buttons, 0.25 s after the press. It
	/// clears the blocker-cleared flag, records the current streaming map index, sets the tutorial
	/// flags and then switches scene.
	/// </summary>
	private void LoadLevel()
	{
		PlayerProfile.mapBlockerCleared = false;
		
		lastPlayedMapIndex = streamingMap.mapIndex;
		
		// Loading the level that equals PlayerProfile.progress stores -1 here instead of the
		// streaming map index.
		if ( LevelStateMachine.levelIndex == PlayerProfile.progress ) {
			lastPlayedMapIndex = -1;
		}
		
		// Levels 1 to 6 use tutorial index level minus one, so level 4 gives 3. A fixed set of
		// later levels get explicit indices that are not in level order (9 gives 6, 11 gives 14,
		// 16 gives 7). Any other level only clears isTutorial and leaves Tutorial.tutorialIndex as
		// it was.
		if ( LevelStateMachine.levelIndex == 1 ) {
			Tutorial.tutorialIndex = LevelStateMachine.levelIndex-1;
			PlayerProfile.isTutorial = true;
		} else if ( LevelStateMachine.levelIndex == 2 ) {
			Tutorial.tutorialIndex = LevelStateMachine.levelIndex-1;
			PlayerProfile.isTutorial = true;
		} else if ( LevelStateMachine.levelIndex == 3 ) {
			Tutorial.tutorialIndex = LevelStateMachine.levelIndex-1;
			PlayerProfile.isTutorial = true;
		} else if ( LevelStateMachine.levelIndex == 4 ) {
			Tutorial.tutorialIndex = LevelStateMachine.levelIndex-1;
			PlayerProfile.isTutorial = true;
		} else if ( LevelStateMachine.levelIndex == 5 ) {
			Tutorial.tutorialIndex = LevelStateMachine.levelIndex-1;
			PlayerProfile.isTutorial = true;
		} else if ( LevelStateMachine.levelIndex == 6 ) {
			Tutorial.tutorialIndex = LevelStateMachine.levelIndex-1;
			PlayerProfile.isTutorial = true;
		} else if ( LevelStateMachine.levelIndex == 9 ) {
			Tutorial.tutorialIndex = 6;
			PlayerProfile.isTutorial = true;
		} else if ( LevelStateMachine.levelIndex == 11 ) {
			Tutorial.tutorialIndex = 14;
			PlayerProfile.isTutorial = true;
		} else if ( LevelStateMachine.levelIndex == 16 ) {
			Tutorial.tutorialIndex = 7;
			PlayerProfile.isTutorial = true;
		} else if ( LevelStateMachine.levelIndex == 31 ) {
			Tutorial.tutorialIndex = 8;
			PlayerProfile.isTutorial = true;
		} else if ( LevelStateMachine.levelIndex == 46 ) {
			Tutorial.tutorialIndex = 9;
			PlayerProfile.isTutorial = true;
		} else if ( LevelStateMachine.levelIndex == 61 ) {
			Tutorial.tutorialIndex = 10;
			PlayerProfile.isTutorial = true;
		} else if ( LevelStateMachine.levelIndex == 65 ) {
			Tutorial.tutorialIndex = 11;
			PlayerProfile.isTutorial = true;
		} else if ( LevelStateMachine.levelIndex == 70 ) {
			Tutorial.tutorialIndex = 12;
			PlayerProfile.isTutorial = true;
		} else if ( LevelStateMachine.levelIndex == 91 ) {
			Tutorial.tutorialIndex = 15;
			PlayerProfile.isTutorial = true;
		} else if ( LevelStateMachine.levelIndex == 151 ) {
			Tutorial.tutorialIndex = 16;
			PlayerProfile.isTutorial = true;
		} else {
			PlayerProfile.isTutorial = false;
		}
		
		// The static target is assigned before the load call, so the scene is reached through
		// MemoryCleaningScene with BasicScene recorded as the destination.
		MemoryCleaner.targetScene = "BasicScene";
		Application.LoadLevel( "MemoryCleaningScene" );
	}
	
	// ====================================================================
	// MAP BLOCKER
	// ====================================================================
	
	private void UpdateMapBlocker()
	{
		// Escape matches the Close and ContinueSearch buttons below. With fewer than three clues,
		// monetization model 1 returns to the map and any other model shows NextClue. At three or
		// more clues the blocker is cleared.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(PlayerProfile.blockerProgress < 3) {
				if(PlayerProfile.monetizationModel == 1)
				{
					SetState(GameState.Default);
				}
				else
					SetState(GameState.NextClue);
			} else
				BlockerCleared();

		}
		
		if(Input.GetMouseButtonDown(0)) {
			// Close buttons pass 25 here and to CheckMouseUp, where other buttons pass 0. Every
			// popup in this file keeps that split, except that the pre-game-2 Next/Prev arrows
			// also use 25.
			CheckMouseDown(mapBlocker_Close, 25);
			CheckMouseDown(mapBlocker_ContinueSearch, 0);
			CheckMouseDown(mapBlocker_Facebook, 0);
			CheckMouseDown(mapBlocker_Skip, 0);
			CheckMouseDown(mapBlocker_Next, 0);
			
		}
		
		if(Input.GetMouseButtonUp(0)) {
			// This stays false when the release hit no button, yet ReleaseButton is still called,
			// so every mouse-up in this state reaches it.
			bool releaseButton = false;
			
			if(CheckMouseUp(mapBlocker_Close, 25, true)) {
				releaseButton = true;
				
				if(PlayerProfile.blockerProgress < 3) {
					if(PlayerProfile.monetizationModel == 1)
					{
						SetState(GameState.Default);
					}
					else
						SetState(GameState.NextClue);
				} else
					BlockerCleared();
				
			} else if(CheckMouseUp(mapBlocker_ContinueSearch, 0, true)) {
				releaseButton = true;
				
				if(PlayerProfile.blockerProgress < 3) {
					if(PlayerProfile.monetizationModel == 1)
					{
						SetState(GameState.Default);
					}
					else
						SetState(GameState.NextClue);
				} else
					BlockerCleared();
				
			} else if(CheckMouseUp(mapBlocker_Facebook, 0, true)) {
				releaseButton = true;
				
				if(GameManager.Instance != null)
					GameManager.Instance.ShowHelpRequest(SocialType.FACEBOOK);
				
			} else if(CheckMouseUp(mapBlocker_Skip, 0, true)) {
				releaseButton = true;
				// The skip price falls as clues are found: 15 at progress 0 or any value other
				// than 1 and 2, 10 at 1, and 5 at 2. For example, progress 2 with 7 premium
				// currency can skip for 5.
				int price = 15;
				if(PlayerProfile.blockerProgress == 1)	price = 10;
				if(PlayerProfile.blockerProgress == 2) 	price = 5;
				
				// An affordable skip sets progress to 3 and anchors it, schedules the next clue,
				// deducts the price, and resets the per-clue video count both in the profile and
				// in PlayerPrefs before AllFound is shown. Without enough currency the shop opens
				// instead.
				if(PlayerProfile.premiumCurrency >= price) {
					PlayerProfile.SetBlockerProgress(3);
					PlayerProfile.AnchorBlockerProgress();
					PlayerProfile.SetNextClue();
					PlayerProfile.AddCurrency(-1*price);
					if(SSRAnalytics.Instance != null) SSRAnalytics.Instance.SendCluesBoughtEvent(price);
					PlayerProfile.nVideosPerClue = 0;
					PlayerPrefs.SetInt("nVideosPerClue", 0);
					
					SetState(GameState.AllFound);
					RefreshDefault();
				} else {
					SetState(GameState.Currency);
				}
			} else if(CheckMouseUp(mapBlocker_Next, 0, true)) {
				releaseButton = true;
				BlockerCleared();
			}
			ReleaseButton(releaseButton);
		}
	}
	
	/// <summary>
	/// Differs from the first blocker in three ways. Escape is only honoured once Time.time has
	/// passed nextClick. Close always returns to the map. ContinueSearch decides between
	/// WatchVideos and NextClue by time. Close and ContinueSearch leave releaseButton false.
	/// </summary>
	private void UpdateMapBlocker2()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && Time.time > nextClick)
		{
			SetState(GameState.Default);
		}
		
		if(Input.GetMouseButtonDown(0)) {
			CheckMouseDown(mapBlocker2_Close, 25);
			CheckMouseDown(mapBlocker2_ContinueSearch, 0);
			CheckMouseDown(mapBlocker2_Facebook, 0);
			CheckMouseDown(mapBlocker2_Skip, 0);
			CheckMouseDown(mapBlocker2_Next, 0);
			
		}
		
		if(Input.GetMouseButtonUp(0)) {
			bool releaseButton = false;
			
			if(CheckMouseUp(mapBlocker2_Close, 25, true)) {
				SetState(GameState.Default);
				
			} else if(CheckMouseUp(mapBlocker2_ContinueSearch, 0, true)) {
				// DateTime.Now is local time and is compared directly with the stored
				// PlayerProfile.nextClue moment.
				if(System.DateTime.Now >= PlayerProfile.nextClue)
				{
					SetState(GameState.WatchVideos);
				}
				else
				{
					Debug.Log(PlayerProfile.nextClue);
					SetState(GameState.NextClue);
				}
				
			} else if(CheckMouseUp(mapBlocker2_Facebook, 0, true)) {
				releaseButton = true;
				
				if(GameManager.Instance != null)
					GameManager.Instance.ShowHelpRequest(SocialType.FACEBOOK);
				
			} else if(CheckMouseUp(mapBlocker2_Skip, 0, true)) {
				releaseButton = true;
				// Uses the same 15/10/5 pricing and purchase steps as the first blocker's Skip.
				int price = 15;
				if(PlayerProfile.blockerProgress == 1)	price = 10;
				if(PlayerProfile.blockerProgress == 2) 	price = 5;
				
				if(PlayerProfile.premiumCurrency >= price) {
					PlayerProfile.SetBlockerProgress(3);
					PlayerProfile.AnchorBlockerProgress();
					PlayerProfile.SetNextClue();
					PlayerProfile.AddCurrency(-1*price);
					if(SSRAnalytics.Instance != null) SSRAnalytics.Instance.SendCluesBoughtEvent(price);
					PlayerProfile.nVideosPerClue = 0;
					PlayerPrefs.SetInt("nVideosPerClue", 0);
					
					SetState(GameState.AllFound);
					RefreshDefault();
				} else {
					SetState(GameState.Currency);
				}
			} else if(CheckMouseUp(mapBlocker2_Next, 0, true)) {
				releaseButton = true;
				BlockerCleared();
			}
			ReleaseButton(releaseButton);
		}
	}
	
	private void UpdateAllFound()
	{
		// Escape, Close and Next all end the same way, in BlockerCleared.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			BlockerCleared();
		}
		
		if(Input.GetMouseButtonDown(0)) {
			CheckMouseDown(allFound_Close, 25);
			CheckMouseDown(allFound_Next, 0);
			
		}
		
		if(Input.GetMouseButtonUp(0)) {
			bool releaseButton = false;
			
			if(CheckMouseUp(allFound_Close, 25, true)) {
				releaseButton = true;
				BlockerCleared();
				
			} else if(CheckMouseUp(allFound_Next, 0, true)) {
				releaseButton = true;
				BlockerCleared();
			}
			ReleaseButton(releaseButton);
		}
	}
	
	/// <summary>
	/// Moves the profile to the next blocker level, marks it cleared, returns to the map and resets
	/// the first-entry and first-load flags.
	/// </summary>
	private void BlockerCleared()
	{
		PlayerProfile.SetNextBlockerLevel();
		PlayerProfile.mapBlockerCleared = true;
		SetState(GameState.Default);
		firstEnteredMap = false;
		firstLoadedGame = false;
		
		// UnlockNextMap is called by name 0.65 s later, so the string has to keep matching a
		// method on streamingMap's component.
		streamingMap.Invoke("UnlockNextMap", 0.65f);
	}
	
	// ====================================================================
	// NEXT CLUE
	// ====================================================================
	
	private void UpdateNextClue()
	{
		// The clue time is checked before any input each frame. Once it has passed, the popup
		// switches to WatchVideos and that frame's input is ignored.
		if(System.DateTime.Now >= PlayerProfile.nextClue)
		{
			SetState(GameState.WatchVideos);
		}
		else
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				SetState(GameState.MapBlocker2);
			}
			if(Input.GetMouseButtonDown(0)) {
				CheckMouseDown(nextClue_Next, 0);
				CheckMouseDown(nextClue_NotifyMe, 0);
				
			}
			
			if(Input.GetMouseButtonUp(0)) {
				bool releaseButton = false;
				
				if (CheckMouseUp(nextClue_Next, 0, true)) {
					releaseButton = true;
					SetState(GameState.MapBlocker2);
					
				} else if (CheckMouseUp(nextClue_NotifyMe, 0, true)) {
					releaseButton = true;
					// The tick image follows the toggled value and is shown only while notify is
					// above zero.
					PlayerProfile.ToggleNotify();
					nextClue_NotifyMeTick.enabled = PlayerProfile.notify > 0;
				}
				
				ReleaseButton(releaseButton);
			}
		}
	}
	
	// ====================================================================
	// CLUE DISCOVERED
	// ====================================================================
	
	private void UpdateClueDiscovered()
	{
		if(Input.GetKeyDown(KeyCode.Escape)) {
			CloseClueDiscovered();
		}
		
		if(Input.GetMouseButtonDown(0)) {
			CheckMouseDown(clueDiscovered_Next, 0);
			
		}
		
		if(Input.GetMouseButtonUp(0)) {
			bool releaseButton = false;
			
			if (CheckMouseUp(clueDiscovered_Next, 0, true)) {
				releaseButton = true;
				CloseClueDiscovered();
				
			}
			
			ReleaseButton(releaseButton);
		}
	}
	
	/// <summary>
	/// Each close spends one validated help. A clue is only granted while more than one help
	/// remains and progress is below 3.
	/// </summary>
	private void CloseClueDiscovered()
	{
		// Capping at 3 bounds how many clues a batch can grant. Starting from 5, the value is
		// capped to 3. The first close grants a clue (3 becomes 2), the popup reopens and the
		// second close grants another (2 becomes 1), and the third close only decrements to 0 and
		// shows MapBlocker.
		if(nValidatedHelp > 3)	nValidatedHelp = 3;
		if(nValidatedHelp > 1 && PlayerProfile.blockerProgress < 3) {
			PlayerProfile.SetBlockerProgress(PlayerProfile.blockerProgress+1);
			PlayerProfile.SetNextClue();
			// Cancelling the bounce component's pending invokes before hiding the blocker keeps
			// scheduled animation calls from running on the hidden popup.
			mapBlocker.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			mapBlocker.gameObject.SetActive(false);
			nValidatedHelp--;
			// State None holds the screen without a popup until OpenNextClueFound reopens
			// ClueDiscovered 0.25 s later.
			SetState(GameState.None);
			Invoke ("OpenNextClueFound", 0.25f);
			
			if(SSRAnalytics.Instance != null)
				SSRAnalytics.Instance.SendClueReceivedEvent( PlayerProfile.blockerProgress );
			
			PlayerProfile.nVideosPerClue = 0;
			PlayerPrefs.SetInt("nVideosPerClue", 0);
		} else {
			nValidatedHelp--;
			SetState(GameState.MapBlocker);
		}
	}
	
	void OpenNextClueFound() {
		// The state field is written directly, bypassing SetState, so the following SetState moves
		// to ClueDiscovered from Default rather than from None.
		state = GameState.Default;
		SetState(GameState.ClueDiscovered);
	}
	
	// ====================================================================
	// THOUGHT BUBBLE
	// ====================================================================
	
	private void UpdateThoughtBubble()
	{
		// nextClick gives a 0.5 s cooldown so a single press cannot advance more than one bubble.
		if(Input.GetKeyDown(KeyCode.Escape) && Time.time > nextClick) {
			nextClick = Time.time + 0.5f;
			SetState(GameState.SpeechBubble);
		}
		
		if(Input.GetMouseButtonUp(0)) {
			// When waitForSecondMouseUp is set, the next release is swallowed and the flag is
			// cleared, so a click only advances the bubble on a later release.
			if(waitForSecondMouseUp) {
				waitForSecondMouseUp = false;
			} else if(Time.time > nextClick) {
				nextClick = Time.time + 0.5f;
				SetState(GameState.SpeechBubble);
			}
		}
	}
	
	// ====================================================================
	// SPEECH BUBBLE
	// ====================================================================
	
	private void UpdateSpeechBubble()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && Time.time > nextClick)
		{
			nextClick = Time.time + 0.5f;
			// Below MAX_LEVEL the speech bubble leads to the map blocker. At MAX_LEVEL the first
			// dismissal hides everything and ReachedLastLevel reopens the bubble 0.25 s later with
			// showSecondBubble set. The second dismissal returns to the map.
			if(PlayerProfile.blockerLevel != PlayerProfile.MAX_LEVEL)
				SetState(GameState.MapBlocker);
			else
			{
				if(!showSecondBubble)
				{
					SetState(GameState.None);
					Invoke("ReachedLastLevel", 0.25f);
				}
				else
					SetState(GameState.Default);
			}
		}
		
		// Escape has already pushed nextClick forward, so a release in the same frame fails this
		// check and is not handled twice.
		if(Input.GetMouseButtonUp(0) && Time.time > nextClick) {
			nextClick = Time.time + 0.5f;
			if(PlayerProfile.blockerLevel != PlayerProfile.MAX_LEVEL)
				SetState(GameState.MapBlocker);
			else
			{
				if(!showSecondBubble)
				{
					SetState(GameState.None);
					Invoke("ReachedLastLevel", 0.25f);
				}
				else
					SetState(GameState.Default);
			}
		}
	}
	
	private void ReachedLastLevel()
	{
		showSecondBubble = true;
		SetState(GameState.SpeechBubble);
	}
	
	// ====================================================================
	// PRE GAME
	// ====================================================================
	
	private void UpdatePreGame()
	{
		// Leaving the pre-game panel clears all three booster selections, so none carry over to a
		// later level.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			PlayerProfile.booster1 = false;
			PlayerProfile.booster2 = false;
			PlayerProfile.booster3 = false;
			SetState(GameState.Default);
		}
		
		if(Input.GetMouseButtonDown(0)) {
			CheckMouseDown(preGame_Play, 0);
			CheckMouseDown(preGame_Close, 25);
			CheckMouseDown(preGame_BoosterPopping, 0);
			CheckMouseDown(preGame_BoosterStripes, 0);
			CheckMouseDown(preGame_BoosterSwirl, 0);
			
		}
		
		if(Input.GetMouseButtonUp(0)) {
			bool releaseButton = false;
			bool soundPlayed = false;
			
			if(CheckMouseUp(preGame_Play, 0, true)) {
				// With no lives, Play records that the player tried and opens BuyLives. Otherwise
				// the music fades and LoadLevel runs after 0.25 s.
				if( PlayerProfile.nLives > 0 ) {
					fadeOutMusic = true;
					releaseButton = true;
					Invoke ("LoadLevel", 0.25f);
				} else {
					didPlayerTryToPlay=true;
					SetState(GameState.BuyLives);
				}
			} else if(CheckMouseUp(preGame_Close, 25, false)) {
				releaseButton = true;
				PlayerProfile.booster1 = false;
				PlayerProfile.booster2 = false;
				PlayerProfile.booster3 = false;
				SetState(GameState.Default);
				
			} else if(CheckMouseUp(preGame_BoosterStripes, 0, false)) {
				releaseButton = true;
				// The button names and stock counters are crossed. Stripes toggles booster1 but
				// needs nBooster2, Popping toggles booster2 but needs nBooster3, and Swirl toggles
				// booster3 but needs nBooster1. The itemType values 1, 2 and 3 set here keep that
				// pairing for UpdateBuyBooster.
				if(PlayerProfile.nBooster2 > 0) {
					PlayerProfile.booster1 = !PlayerProfile.booster1;
					preGame_BoosterStripesHighlight.SetActive( PlayerProfile.booster1 );
					SetupBoosters(.25f);
				} else {
					// soundPlayed is true only on branches that played the dialogue-open sound,
					// and it is handed to ReleaseButton.
					soundPlayed = true;
					UISoundManager.Instance.PlaySound("ui_dialogue_open");
					itemType = 1;
					SetState(GameState.BuyBooster);
				}
			} else if(CheckMouseUp(preGame_BoosterPopping, 0, false)) {
				releaseButton = true;
				if(PlayerProfile.nBooster3 > 0) {
					PlayerProfile.booster2 = !PlayerProfile.booster2;
					preGame_BoosterPoppingHighlight.SetActive( PlayerProfile.booster2 );
					SetupBoosters(.25f);
				} else {
					soundPlayed = true;
					UISoundManager.Instance.PlaySound("ui_dialogue_open");
					itemType = 2;
					SetState(GameState.BuyBooster);
				}
			} else if(CheckMouseUp(preGame_BoosterSwirl, 0, false)) {
				releaseButton = true;
				if(PlayerProfile.nBooster1 > 0) {
					PlayerProfile.booster3 = !PlayerProfile.booster3;
					preGame_BoosterSwirlHighlight.SetActive( PlayerProfile.booster3 );
					SetupBoosters(.25f);
				} else {
					soundPlayed = true;
					UISoundManager.Instance.PlaySound("ui_dialogue_open");
					itemType = 3;
					SetState(GameState.BuyBooster);
				}
			}
			ReleaseButton(releaseButton, soundPlayed);
		}
	}
	
	/// <summary>
	/// Same as UpdatePreGame, except no dialogue sound is played before BuyBooster, and the
	/// Next/Prev arrows page highscore data.
	/// </summary>
	private void UpdatePreGame2()
	{
		if(Input.GetKeyDown(KeyCode.Escape)) {
			PlayerProfile.booster1 = false;
			PlayerProfile.booster2 = false;
			PlayerProfile.booster3 = false;
			SetState(GameState.Default);
		}
		
		if(Input.GetMouseButtonDown(0)) {
			CheckMouseDown(preGame2_Play, 0);
			CheckMouseDown(preGame2_Close, 25);
			CheckMouseDown(preGame2_BoosterPopping, 0);
			CheckMouseDown(preGame2_BoosterStripes, 0);
			CheckMouseDown(preGame2_BoosterSwirl, 0);
			CheckMouseDown(preGame2_Next, 25);
			CheckMouseDown(preGame2_Prev, 25);
			
		}
		
		if(Input.GetMouseButtonUp(0)) {
			bool releaseButton = false;
			
			if(CheckMouseUp(preGame2_Play, 0, true)) {
				if( PlayerProfile.nLives > 0 ) {
					fadeOutMusic = true;
					releaseButton = true;
					Invoke ("LoadLevel", 0.25f);
				} else {
					didPlayerTryToPlay=true;
					SetState(GameState.BuyLives);
				}
			} else if(CheckMouseUp(preGame2_Close, 25, true)) {
				releaseButton = true;
				PlayerProfile.booster1 = false;
				PlayerProfile.booster2 = false;
				PlayerProfile.booster3 = false;
				SetState(GameState.Default);
				
			} else if(CheckMouseUp(preGame2_BoosterStripes, 0, true)) {
				releaseButton = true;
				if(PlayerProfile.nBooster2 > 0) {
					PlayerProfile.booster1 = !PlayerProfile.booster1;
					preGame2_BoosterStripesHighlight.SetActive( PlayerProfile.booster1 );
					SetupBoosters(.25f);
				} else {
					itemType = 1;
					SetState(GameState.BuyBooster);
				}
			} else if(CheckMouseUp(preGame2_BoosterPopping, 0, true)) {
				releaseButton = true;
				if(PlayerProfile.nBooster3 > 0) {
					PlayerProfile.booster2 = !PlayerProfile.booster2;
					preGame2_BoosterPoppingHighlight.SetActive( PlayerProfile.booster2 );
					SetupBoosters(.25f);
				} else {
					itemType = 2;
					SetState(GameState.BuyBooster);
				}
			} else if(CheckMouseUp(preGame2_BoosterSwirl, 0, true)) {
				releaseButton = true;
				if(PlayerProfile.nBooster1 > 0) {
					PlayerProfile.booster3 = !PlayerProfile.booster3;
					preGame2_BoosterSwirlHighlight.SetActive( PlayerProfile.booster3 );
					SetupBoosters(.25f);
				} else {
					itemType = 3;
					SetState(GameState.BuyBooster);
				}
			} else if(CheckMouseUp(preGame2_Next, 25, true) || preGame2_Next.gameObject.activeInHierarchy && ((swipeL && Screen.height > Screen.width) || (swipeU && Screen.height <= Screen.width))) {
				GetHighscoreData(1);
				
			} else if(CheckMouseUp(preGame2_Prev, 25, true) || preGame2_Prev.gameObject.activeInHierarchy &&((swipeR && Screen.height > Screen.width) || (swipeD && Screen.height <= Screen.width))) {
				GetHighscoreData(0);
			}
			ReleaseButton(releaseButton);
		}
	}
	
	// ====================================================================
	// CURRENCY
	// ====================================================================
	
	private void UpdateCurrency()
	{
		// Escape and Close both return to prevState, the popup that opened the shop.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			SetState(prevState);
		}
		
		if(Input.GetMouseButtonDown(0)) {
			CheckMouseDown(currency_Close, 25);
			CheckMouseDown(currency_Button1, 0);
			CheckMouseDown(currency_Button2, 0);
			CheckMouseDown(currency_Button3, 0);
			CheckMouseDown(currency_Button4, 0);
			CheckMouseDown(currency_Button5, 0);
			CheckMouseDown(currency_Button6, 0);
			
		}
		
		if(Input.GetMouseButtonUp(0)) {
			
			bool releaseButton = false;
			
			// The A/B group picks the bundle behind each of the six buttons. Group 1 starts with
			// Bite, group 2 starts with Bunch, and any other group shifts every name one button
			// left and ends with Barrel.
			switch (PlayerProfile.abTestingGroup) {
			case 1:
				if(CheckMouseUp(currency_Close, 25, true)) {
					releaseButton = true;
					SetState(prevState);
					
				} else if(CheckMouseUp(currency_Button1, 0, true)) {
					releaseButton = true;
					PerformIAP("Bite");

				} else if(CheckMouseUp(currency_Button2, 0, true)) {
					releaseButton = true;
					PerformIAP("Bundle");
					
				} else if(CheckMouseUp(currency_Button3, 0, true)) {
					releaseButton = true;
					PerformIAP("Bowl");

				} else if(CheckMouseUp(currency_Button4, 0, true)) {
					releaseButton = true;
					PerformIAP("Bag");

				} else if(CheckMouseUp(currency_Button5, 0, true)) {
					releaseButton = true;
					PerformIAP("Basket");

				} else if(CheckMouseUp(currency_Button6, 0, true)) {
					releaseButton = true;
					PerformIAP("Box");
					
				} 
				
				break;
			case 2:
				if(CheckMouseUp(currency_Close, 25, true)) {
					releaseButton = true;
					SetState(prevState);
					
				} else if(CheckMouseUp(currency_Button1, 0, true)) {
					releaseButton = true;
					PerformIAP("Bunch");
					
				} else if(CheckMouseUp(currency_Button2, 0, true)) {
					releaseButton = true;
					PerformIAP("Bundle");
					
				} else if(CheckMouseUp(currency_Button3, 0, true)) {
					releaseButton = true;
					PerformIAP("Bowl");
					
				} else if(CheckMouseUp(currency_Button4, 0, true)) {
					releaseButton = true;
					PerformIAP("Bag");
					
				} else if(CheckMouseUp(currency_Button5, 0, true)) {
					releaseButton = true;
					PerformIAP("Basket");
					
				} else if(CheckMouseUp(currency_Button6, 0, true)) {
					releaseButton = true;
					PerformIAP("Box");
					
				} 
				
				break;
			default:
				if(CheckMouseUp(currency_Close, 25, true)) {
					releaseButton = true;
					SetState(prevState);
					
				} else if(CheckMouseUp(currency_Button1, 0, true)) {
					releaseButton = true;
					PerformIAP("Bundle");
					
				} else if(CheckMouseUp(currency_Button2, 0, true)) {
					releaseButton = true;
					PerformIAP("Bowl");
					
				} else if(CheckMouseUp(currency_Button3, 0, true)) {
					releaseButton = true;
					PerformIAP("Bag");
					
				} else if(CheckMouseUp(currency_Button4, 0, true)) {
					releaseButton = true;
					PerformIAP("Basket");
					
				} else if(CheckMouseUp(currency_Button5, 0, true)) {
					releaseButton = true;
					PerformIAP("Box");
					
				} else if(CheckMouseUp(currency_Button6, 0, true)) {
					releaseButton = true;
					PerformIAP("Barrel");
					
				} 
				
				break;
			}
			
			ReleaseButton(releaseButton);
		}
	}
	
	/// <summary>
	/// Does nothing when no GameManager instance exists. Otherwise the purchase result comes back
	/// later through PerformIAPResult.
	/// </summary>
	private void PerformIAP(string bundleName) {
		if(GameManager.Instance != null) {
			GameManager.Instance.PurchaseBundle(bundleName, PerformIAPResult);
		}
	}
	
	/// <summary>
	/// Decodes the purchase result: -1 means failed, 0 means cancelled, and -10 means an item
	/// purchase, whose alert action runs ShowWoodstockOrSpike. Any other value, such as 50, is
	/// shown as the currency amount received. Currency labels are refreshed before the alert and
	/// again after it.
	/// </summary>
	public void PerformIAPResult(int currencyPurchased) {
		Debug.Log("Mapbuttons::PerformIAPResult currencyPurchased:" + currencyPurchased);
		default_PremiumCurrencyText.text = PlayerProfile.premiumCurrency.ToString();
		
		string title = string.Empty;
		string message = string.Empty;
		System.Action resultAction = null;
		
		if(currencyPurchased == -1) {
			title = Localization.Get("transaction_failed");
			message = Localization.Get("unable_to_connect");
		} else if(currencyPurchased == 0) {
			title = Localization.Get("transaction_canceled");
			message = Localization.Get("unable_to_complete");
		} else if(currencyPurchased == -10) {
			title = Localization.Get("purchase_complete");
			message = Localization.Get("got_item")+" "+GameManager.Instance.lastItemName;
			resultAction = streamingMap.ShowWoodstockOrSpike;
		} else {
			title = Localization.Get("purchase_complete");
			message = Localization.Get("got_currency1")+" "+currencyPurchased+" "+Localization.Get("got_currency2");
		}
		GameManager.Instance.ShowAlertView(title, message, resultAction);
		
		currency_Title.text = "" + PlayerProfile.premiumCurrency;
		currency_Title.RebuildText();
	}
	
	void OnApplicationPause(bool result) {
		// Runs only when the app resumes. Any listed state is reset by passing through TitleScreen
		// back to Default, which reopens the map without a popup. Unlisted states, such as
		// WatchVideos, are left as they are.
		if(!result) {
			bool back = false;
			switch(state) {
			case GameState.AllFound: back = true; break;
			case GameState.BuyBooster: back = true; break;
			case GameState.BuyLives: back = true; break;
			case GameState.ClueDiscovered: back = true; break;
			case GameState.Currency: back = true; break;
			case GameState.Default: back = true; break;
			case GameState.MapBlocker: back = true; break; 
			case GameState.MapBlocker2: back = true; break;
			case GameState.NextClue: back = true; break; 
			case GameState.Pause: back = true; break;
			case GameState.PreGame: back = true; break;
			case GameState.PreGame2: back = true; break;
			case GameState.SpeechBubble: back = true; break;
			case GameState.ThoughtBubble: back = true; break;
			case GameState.None: back = true; break;
			}
			if(back) {
				SetState(MapButtons.GameState.TitleScreen);
				SetState(MapButtons.GameState.Default);
			}
		}
	}
	
	// ====================================================================
	// BUY BOOSTER
	// ====================================================================
	
	private void UpdateBuyBooster()
	{
		if(Input.GetKeyDown(KeyCode.Escape)) {
			// isPreGame2 decides which pre-game panel Escape, Close, No and a successful Yes
			// return to.
			if(isPreGame2) {
				SetState(GameState.PreGame2);
			} else {
				SetState(GameState.PreGame);
			}
		}
		
		if(Input.GetMouseButtonDown(0)) {
			CheckMouseDown(default_PremiumCurrency, 0);
			CheckMouseDown(buyBooster_Close, 25);
			CheckMouseDown(buyBooster_Yes, 0);
			CheckMouseDown(buyBooster_No, 0);
			
		}
		
		if(Input.GetMouseButtonUp(0)) {
			bool releaseButton = false;
			
			if(CheckMouseUp(default_PremiumCurrency, 0, true)) {
				releaseButton = true;
				SetState(MapButtons.GameState.Currency);
				
			} else if(CheckMouseUp(buyBooster_Close, 25, false)) {
				releaseButton = true;
				if(isPreGame2) {
					SetState(GameState.PreGame2);
				} else {
					SetState(GameState.PreGame);
				}
				
			} else if(CheckMouseUp(buyBooster_Yes, 0, true)) {
				releaseButton = true;
				
				// itemType comes from the pre-game booster buttons. Each case buys 3 of the
				// crossed booster type at boosterPrice and selects it. For example, type 1 adds
				// booster 2 and sets booster1. A shortfall opens the shop instead.
				switch(itemType) {
				case 1:
					if(PlayerProfile.premiumCurrency >= boosterPrice) {
						PlayerProfile.AddBooster(2, 3);
						PlayerProfile.AddCurrency(-boosterPrice);
						PlayerProfile.booster1 = true;
						if(SSRAnalytics.Instance != null) SSRAnalytics.Instance.SendBoosterPurchased(SSRAnalytics.PowerUp.Striped, boosterPrice);
						RefreshDefault();
						if(isPreGame2) {
							SetState(GameState.PreGame2);
						} else {
							SetState(GameState.PreGame);
						}
					} else {
						SetState(MapButtons.GameState.Currency);
					}
					break;
				case 2:
					if(PlayerProfile.premiumCurrency >= boosterPrice) {
						PlayerProfile.AddBooster(3, 3);
						PlayerProfile.AddCurrency(-boosterPrice);
						PlayerProfile.booster2 = true;
						if(SSRAnalytics.Instance != null) SSRAnalytics.Instance.SendBoosterPurchased(SSRAnalytics.PowerUp.Popping, boosterPrice);
						RefreshDefault();
						if(isPreGame2) {
							SetState(GameState.PreGame2);
						} else {
							SetState(GameState.PreGame);
						}
					} else {
						SetState(MapButtons.GameState.Currency);
					}
					break;
				case 3:
					if(PlayerProfile.premiumCurrency >= boosterPrice) {
						PlayerProfile.AddBooster(1, 3);
						PlayerProfile.AddCurrency(-boosterPrice);
						if(SSRAnalytics.Instance != null) SSRAnalytics.Instance.SendBoosterPurchased(SSRAnalytics.PowerUp.Rainbow, boosterPrice);
						PlayerProfile.booster3 = true;
						RefreshDefault();
						if(isPreGame2) {
							SetState(GameState.PreGame2);
						} else {
							SetState(GameState.PreGame);
						}
					} else {
						SetState(MapButtons.GameState.Currency);
					}
					break;
				}
				// Runs after every Yes press, including one that only opened the shop for lack of
				// currency.
				if(GameManager.Instance != null) {
					GameManager.Instance.SaveGameOnServer(false);
				}
			} else if(CheckMouseUp(buyBooster_No, 0, true)) {
				releaseButton = true;
				if(isPreGame2) {
					SetState(GameState.PreGame2);
				} else {
					SetState(GameState.PreGame);
				}
			}
			ReleaseButton(releaseButton);
		}
	}
}
