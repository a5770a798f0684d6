/*
 * Runs the map and title screen UI as a state machine held in state. Start localizes labels and
 * may schedule DelayedButtonUpdate, which picks the first state. SetState turns off the panel of
 * the outgoing state and turns on the panel of the incoming one. Each frame, Update detects swipes
 * and fades music; once nextClick has passed it runs the per-state handler and clears the swipe
 * flags. CheckTimers rebuilds the blocker, clue and life countdowns from PlayerProfile times.
 * CheckBadDevices decides whether the screen needs recalibration, then either reloads the landing
 * scene once or shows an interstitial and unlocks rotation.
 */
using UnityEngine;
using System;

public partial class MapButtons : MonoBehaviour {		

    /// <summary>
    /// Stores the recalibration decision in hasRecalibratedScreen. On Android the result starts
    /// true, is cleared for exact model matches and for two model prefixes, then is forced back to
    /// true when the diagonal exceeds 5 inches. On other platforms it is true only when the longer
    /// side is at least 1600 pixels. The first true result, while isBadDevice is false, loads the
    /// landing scene; every other outcome shows an interstitial if a GameManager exists.
    /// </summary>
    void CheckBadDevices(){
        
        bool check = true;
        
        bool result = false;
        if(Application.platform == RuntimePlatform.Android){
            if(check){
                result = true;
                
                // The model string is lowered before matching, so matching ignores case. Any exact
                // match in this list clears the result.
                switch(SystemInfo.deviceModel.ToLower()){
                case "samsung gt-n7100":result = false;break;
                case "samsung gt-n7000":result = false;break;
                case "samsung gt-i9300":result = false;break;
                case "samsung gt-i9100":result = false;break;
                case "samsung gt-p7510":result = false;break;
                case "samsung gt-p5113":result = false;break;
                case "samsung gt-p3110":result = false;break;
                case "samsung galaxy nexus":result = false;break;
                case "samsung nexus 10":result = false;break;
    
                case "sony ericsson lt26i":result = false;break;
                case "sony ericsson lt18i":result = false;break;
                
                case "htc htc one xl":result = false;break;
                case "htc htc one x":result = false;break;
                case "htc htc one s":result = false;break;
                case "htc htc sensation z710e":result = false;break;
                
                case "asus nexus 7":result = false;break;
                
                case "dell venue 8 3830":result = false;break;
                case "motorola xt925":result = false;break;
                case "lge nexus 4":result = false;break;
                }
                
                // Substring checks clear whole model families that are not listed by exact name
                // above.
                if(SystemInfo.deviceModel.ToLower().Contains("samsung gt-i")){
                    result = false;
                }
                
                if(SystemInfo.deviceModel.ToLower().Contains("samsung gt-n")){
                    result = false;
                }

                PlayerProfile.dpi = Screen.dpi;
                PlayerProfile.screenDim = Mathf.Max(Screen.width, Screen.height)*1f/Screen.dpi;

                // This is the diagonal in inches: pixel diagonal divided by dpi. Example: 1280x800
                // at 200 dpi gives sqrt(1638400+640000) ≈ 1509 px, or about 7.5 in. If Screen.dpi
                // reports 0, the float division gives infinity, which also passes the test below.
                PlayerProfile.screenDim = Mathf.Sqrt(Screen.width*Screen.width*1f+Screen.height*Screen.height*1f)/Screen.dpi;

                // Screen size wins over the model list: any diagonal above 5 inches sets the
                // result again, even for models cleared above.
                if(PlayerProfile.screenDim > 5f){
                    result = true;
                }
                
                
            }else{
                result = false;
            }

        }else{
            // Examples: 2048x1536 gives 2048 ≥ 1600, so the result is true; 1136x640 leaves it
            // false.
            if(Mathf.Max(Screen.width, Screen.height) >= 1600){
                result = true;
            }
        }
        
        hasRecalibratedScreen = result;
        
        // isBadDevice is set before LoadLevel, so a later call that finds it set takes the
        // interstitial branch instead of reloading again.
        if(!isBadDevice && result){
            isBadDevice = true;
            
            Debug.LogWarning("Calibrate Screen");
            Application.LoadLevel("LandingScene");
        }else{
            if(GameManager.Instance != null){
                GameManager.Instance.ShowInterstitial();
            }else{
                Debug.Log("No GameManager to ShowInterstitial");
            }
        }
        
        
        // While isBadDevice is set, this method never unlocks autorotation.
        if(!isBadDevice){
            UnlockScreen();
        }
    }
    
    
	/// <summary>
	/// Each autorotate side is allowed only when its PlayerProfile flag is set and the global
	/// rotation lock is off. The flags are set before AutoRotation is chosen, so rotation starts
	/// with the allowed set already in place.
	/// </summary>
	void UnlockScreen(){
        bool isRotLocked = GameManager.IsRotationLocked();

        Screen.autorotateToLandscapeLeft = PlayerProfile.ol && !isRotLocked;
        Screen.autorotateToLandscapeRight = PlayerProfile.or && !isRotLocked;
		Screen.autorotateToPortraitUpsideDown = PlayerProfile.od && !isRotLocked;
		Screen.autorotateToPortrait = PlayerProfile.ou && !isRotLocked;
        
		GameManager.SetOrientation(UnityEngine.ScreenOrientation.AutoRotation);
    }
    
	/// <summary>
	/// Labels are localized before any panel is shown. The first state is not set here but in
	/// DelayedButtonUpdate, 0.05 s later.
	/// </summary>
	void Start () {
        

        
        RefreshDefault();
		Localize();

        // When mapBlockerCleared is true, DelayedButtonUpdate is not scheduled here, so Start
        // leaves state as it is.
        if(!PlayerProfile.mapBlockerCleared){
            Invoke("DelayedButtonUpdate", 0.05f);    
        }
        

		if(PlayerProfile.hasWatchedIntro < 1){
			

            if(GameManager.Instance != null){
    			// create the text you want in the box
                switch(Application.platform){
                // Both branches show the same popup. LegalYes runs when its confirm button is
                // pressed.
                default:GameManager.Instance.ShowYesNoPopup(string.Empty, Localization.Get("eula"), Localization.Get("read_agreement2"), Localization.Get("ok"), LegalYes);break;
                case RuntimePlatform.Android:GameManager.Instance.ShowYesNoPopup(string.Empty, Localization.Get("eula"), Localization.Get("read_agreement2"), Localization.Get("ok"), LegalYes);break;
                }

            }else{
                Debug.Log("MapButtons::Start no GameManager yet");
            }
            

		}
        
        
        // Each androidCorr element moves 20 units on both its portrait and its landscape vertical
        // margin.
        if(Application.platform == RuntimePlatform.Android){
            int yDiff = 20;
            foreach(UIElement element in androidCorr){
                element.marginY += yDiff;
                element.landscapeMarginY += yDiff;
            }
        }
	}
	
	/// <summary>
	/// OpenTermsOfUse is started 0.25 s later through Invoke, which finds the method by its string
	/// name, so renaming that method leaves this call pointing at nothing.
	/// </summary>
	void LegalYes(){
		
		Debug.Log("########## Clicked on EULA");
        
        Invoke("OpenTermsOfUse", 0.25f);

        
      
	}
	
	/// <summary>
	/// With full lives, the next-life label shows the localized "full" text, its child text is
	/// cleared and AutoWrap is applied. needToResetLife is then set so that CheckTimers undoes the
	/// wrap once a countdown resumes. drawingFullText is cleared, so the next CheckTimers pass
	/// redraws the full text itself.
	/// </summary>
	void Localize(){
		
		drawingFullText = false;
		if(PlayerProfile.nLives >= PlayerProfile.MAX_LIVES){
				 
			default_NextLifeText.transform.GetChild(0).GetComponent<TextMesh>().text = string.Empty;
			default_NextLifeText.text = Localization.Get ("full");
			needToResetLife = true;
			default_NextLifeText.gameObject.GetComponent<AutoWrap>().Apply(false);
		}else{
			needToResetLife = false;
			default_NextLifeText.gameObject.GetComponent<AutoWrap>().Reset();
		}
		
		titleScreen_FacebookText.text = Localization.Get("facebook");
		titleScreen_HelpText.text = Localization.Get("help");
		titleScreen_MoreText.text = Localization.Get("more");
		titleScreen_PlayText.text = Localization.Get("play");
		titleScreen_SettingsText.text = Localization.Get("options");
        
        language_Title.text = Localization.Get("language");
		
		// RebuildText is called after every assignment so that the new strings are laid out again.
		titleScreen_FacebookText.RebuildText(false);
		titleScreen_HelpText.RebuildText(false);
		titleScreen_MoreText.RebuildText(false);
		titleScreen_PlayText.RebuildText(false);
		titleScreen_SettingsText.RebuildText(false);
        
        language_Title.RebuildText(false);
        
	}
	
	/// <summary>
	/// On the first load this goes to TitleScreen; on a fresh launch it may swap that for None and
	/// open a prompt 0.25 s later. On later loads it shows the ratings popup when progress equals
	/// ratingsNextLevel and ratingsDontAsk is 0, then goes to Default. The black overlay is hidden
	/// in every case.
	/// </summary>
	void DelayedButtonUpdate(){
		
        

		if(firstLoadedGame == true){
			firstLoadedGame = false;
			SetState(GameState.TitleScreen);
			
			if(isFreshLaunch){
				
                
                if(PlayerProfile.showFacebookPrompt > 0 && PlayerProfile.hasEverLoggedIntoFacebook < 1){
                    // Moving to None runs the title panel's disable path before the prompt opens.
                    SetState(GameState.None);
                    base.Invoke ("OpenFacebookPrompt", 0.25f);
                }
				
				// isFreshLaunch is cleared only inside the first-load branch, so the prompt check
				// runs at most once.
				isFreshLaunch = false;
			}
		}else{
			
            if(PlayerProfile.ratingsDontAsk < 1 && PlayerProfile.progress == PlayerProfile.ratingsNextLevel){
                
                // The current target is saved before the popup is shown; RatingsYes and RatingsNo
                // then move it on.
                PlayerPrefs.SetInt("ratingsNextLevel", PlayerProfile.ratingsNextLevel);
                GameManager.Instance.ShowYesNoPopup(Localization.Get("rate_us"), Localization.Get("ratings_body"), Localization.Get("ratings_yes"), Localization.Get("ratings_no"), RatingsYes, RatingsNo);

            }
			
			// Default is entered at once, while the ratings popup is still showing.
			SetState(GameState.Default);
            if(lastPlayedMapIndex != -1){
            }
			
		}
		
		
		HideCharacters();
		
		// turn off black overlay
		blackOverlay.SetActive(false);
        
	}
    
    /// <summary>
    /// Android opens one store page and every other platform opens the other, through the default
    /// case. ratingsNextLevel then cycles 9 → 32 → 53 → 9; any other value is left unchanged. The
    /// value is saved, and ratingsHasRated is recorded, although DelayedButtonUpdate reads only
    /// ratingsDontAsk.
    /// </summary>
    void RatingsYes(){
        
        string appID = "YOUR_APP_STORE_ID";
        string bundleID = "com.example.game";


        switch(Application.platform){
        default:
            Application.OpenURL("itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id="+appID+"&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software");
            break;
        case RuntimePlatform.Android:
            Application.OpenURL("https://play.google.com/store/apps/details?id="+bundleID);
            break;
        }
        
        switch(PlayerProfile.ratingsNextLevel){
        case 9:PlayerProfile.ratingsNextLevel = 32;break;
        case 32:PlayerProfile.ratingsNextLevel = 53;break;
        case 53:PlayerProfile.ratingsNextLevel = 9;break;
        }
        PlayerPrefs.SetInt("ratingsNextLevel", PlayerProfile.ratingsNextLevel);
        PlayerProfile.ratingsHasRated = 1;
        PlayerPrefs.SetInt("ratingsHasRated", PlayerProfile.ratingsHasRated);
        Debug.Log("Clicked on Yes.");
    }
    /// <summary>
    /// The target moves one step along the cycle, then 4 is added: 9 becomes 36, 32 becomes 57, 53
    /// becomes 13. A value already pushed off the cycle, such as 36, matches no case, so the next
    /// "later" gives 40.
    /// </summary>
    void RatingsNo(){
        
        switch(PlayerProfile.ratingsNextLevel){
        case 9:PlayerProfile.ratingsNextLevel = 32;break;
        case 32:PlayerProfile.ratingsNextLevel = 53;break;
        case 53:PlayerProfile.ratingsNextLevel = 9;break;
        }
        
        PlayerProfile.ratingsNextLevel += 4;
        
        PlayerPrefs.SetInt("ratingsNextLevel", PlayerProfile.ratingsNextLevel);
        Debug.Log("Clicked on Later. Next level: "+PlayerProfile.ratingsNextLevel);
    }
    

	
	
	
	void HideCharacters(){
		
		
	}
	
	// reset map position
	void SetCorrectMapPosition(){
		
		
	}
	
	public GameState GetState(){
		return state;
	}
    /// <summary>
    /// Order of steps: return while reloading, set the camera clip, block pre-game requests, tear
    /// down the old state only on a real change, assign state, then enable the new state.
    /// </summary>
    public void SetState(GameState newState){
		
		
		if(isReloadingScene) return;
		
		
		if(newState == GameState.TitleScreen) {
			// The clip plane is set even when newState equals the current state.
			Camera.main.farClipPlane = 11;
		}else{
			Camera.main.farClipPlane = 15;
		}
		
		
		// Pre-game requests are dropped while clickedOnCharacter is set. UpdateDefault clears that
		// flag on every mouse release.
		if(newState == GameState.PreGame || newState == GameState.PreGame2){
			if(clickedOnCharacter){
				return;
			}
		}
		
		// Asking for the current state skips teardown, but the enable switch below still runs, so
		// that state's enable method is called again.
		if(newState != state){
			// nextClick is pushed to at least 0.125 s ahead and is never moved earlier. Update
			// skips per-state input until then.
			if(Time.time + 0.125f > nextClick) {
				nextClick = Time.time + 0.125f;
			}
			
			prevState = state;
		
			// Teardown uses the old state. None has no case here or in the enable switch.
			switch(state){
			case GameState.Default: EnableDefault(false); break;

			case GameState.MapBlocker: EnableMapBlocker(false); break;
			case GameState.MapBlocker2: EnableMapBlocker2(false); break;
			case GameState.NextClue: EnableNextClue(false); break;
			case GameState.ClueDiscovered: EnableClueDiscovered(false); break;

			case GameState.ThoughtBubble: EnableThoughtBubble(false); break;
			case GameState.SpeechBubble: EnableSpeechBubble(false); break;
				
			case GameState.PreGame: EnablePreGame(false); break;
			case GameState.PreGame2: EnablePreGame2(false); break;

			case GameState.BuyBooster: EnableBuyBooster(false); break;
				
			case GameState.Pause: EnablePause(false); break;
			case GameState.Exiting: EnableExiting(false); break;

				
			case GameState.TitleScreen: EnableTitleScreen(false); break;
			
			case GameState.AllFound: EnableAllFound(false); break;
				
			case GameState.Currency: EnableCurrency(false); break;
					
			case GameState.Settings: EnableSettings(false); break;
			case GameState.Legal: EnableLegal(false); break;
			case GameState.Languages: EnableLanguages(false); break;
				
			case GameState.Info: EnableInfo(false); break;
			case GameState.SupportCode: EnableSupportCode(false); break;
				
			case GameState.BuyLives: EnableBuyLives(false); break;
				
				

			case GameState.HelpFriends: EnableHelpFriends(false); break;
			case GameState.ResetGame: EnableResetGame(false); break;
				
			case GameState.FacebookPrompt: EnableFacebookPrompt(false); break;
				
				
			case GameState.BuyLives2: EnableBuyLives2(false); break;

			case GameState.BuySpecial: EnableBuySpecial(false); break;
				
				
			case GameState.ExitGame: EnableExitGame(false); break;
				
			case GameState.WatchVideos: EnableWatchVideos(false); break;
			case GameState.Searching1: EnableSearching1 (false); break;
			case GameState.Searching2: EnableSearching2 (false); break;
			}
		}
		
		// state is assigned before the enable switch, so the enable methods already see the new
		// value.
		state = newState;
		
		switch(state){
		case GameState.Default: EnableDefault(true); break;

		case GameState.MapBlocker: 
                // Once blockerProgress reaches 3, both blocker states send you to AllFound. state
                // is overwritten, so GetState reports AllFound while prevState keeps the state
                // that came before.
                if(PlayerProfile.blockerProgress >= 3){
                    state = GameState.AllFound;
                    EnableAllFound(true);
                }else{
                    EnableMapBlocker(true); 
                }
                break;
        case GameState.MapBlocker2: 
                if(PlayerProfile.blockerProgress >= 3){
                    state = GameState.AllFound;
                    EnableAllFound(true);
                }else{
                    EnableMapBlocker2(true); 
                }
                break;
                
        case GameState.NextClue: EnableNextClue(true); break;
        case GameState.ClueDiscovered: EnableClueDiscovered(true); break;

        case GameState.ThoughtBubble: EnableThoughtBubble(true); break;
        case GameState.SpeechBubble: EnableSpeechBubble(true); break;


        case GameState.PreGame: EnablePreGame(true); break;
        case GameState.PreGame2: EnablePreGame2(true); break;

        case GameState.BuyBooster: EnableBuyBooster(true); break;

		case GameState.Pause: EnablePause(true); break;
		case GameState.Exiting: EnableExiting(true); break;

			
		case GameState.TitleScreen: EnableTitleScreen(true); break;

        case GameState.AllFound: EnableAllFound(true); break;
        
		case GameState.Currency: EnableCurrency(true); break;

		case GameState.Settings: EnableSettings(true); break;
		case GameState.Legal: EnableLegal(true); break;
        case GameState.Languages: EnableLanguages(true); break;
			
		case GameState.Info: EnableInfo(true); break;
		case GameState.SupportCode: EnableSupportCode(true); break;

		case GameState.BuyLives: EnableBuyLives(true); break;
			
		 
			
		case GameState.HelpFriends: EnableHelpFriends(true); break;
		case GameState.ResetGame: EnableResetGame(true); break;

		case GameState.FacebookPrompt: EnableFacebookPrompt(true); break;
			
			
		case GameState.BuyLives2: EnableBuyLives2(true); break;

		case GameState.BuySpecial: EnableBuySpecial(true); break;
			
			
		case GameState.ExitGame: EnableExitGame(true); break;
			
		case GameState.WatchVideos: EnableWatchVideos(true); break;		
		case GameState.Searching1: EnableSearching1 (true); break;		
		case GameState.Searching2: EnableSearching2 (true); break;			
		}
	}
	
	void Update () {

		if(isReloadingScene) return;

		// The press position and time are recorded only when nextClick is not blocking input.
		if(Input.GetMouseButtonDown(0) && Time.time > nextClick){
			mouseDownOn = Input.mousePosition;
			mouseDownAt = Time.time;
		}
		
		
		if(Input.GetMouseButtonUp(0)) {
			
			Vector3 diff = Input.mousePosition - mouseDownOn;
			float distance = diff.magnitude;

            float swipeLength = 0.1f;
            
            
            // A swipe is a move longer than 10% of the longer screen side, made within 0.75 s. On
            // 1920x1080 that means more than 192 px. The larger axis sets the direction, and a tie
            // counts as vertical.
            if(distance > Mathf.Max(Screen.width, Screen.height)*swipeLength&& Time.time - mouseDownAt < 0.75f){

                
				if(Mathf.Abs(diff.x) > Mathf.Abs(diff.y)){
				  if (diff.x > 0) {
				    swipeR = true;
                  }else{
				    swipeL = true;
                  }
				}else{
				  if (diff.y > 0) {
				    swipeU = true;
                  }else{
				    swipeD = true;
                  }
				}

			}
			
		}
		
		
		
		if(fadeOutMusic){
			// The factor runs from 1 at startFadeOut to 0 after fadeOutDuration and then stays at
			// 0. Example: with a 2 s duration, 0.5 s in gives a volume of 0.75.
			float fadeout = 1f-Mathf.Clamp01((Time.time - startFadeOut) / fadeOutDuration);
			audio.volume = 1f * fadeout;
		}

		
		UpdateBounceBack();
		
		
		if(Input.GetKeyDown("c") && Application.isEditor){
            
		}

		if(Input.GetKeyDown("h") && Application.isEditor){
            
		}
		
        // Swipe flags are reset only on unblocked frames, so a swipe seen during a blocked frame
        // lasts until the next handler runs.
        if(Time.time > nextClick){
			UpdateUniversal();
            switch(state){
            	// CheckTimers runs only alongside Default, the two blocker states and NextClue.
            	case GameState.Default: UpdateDefault(); CheckTimers(); break;

				case GameState.MapBlocker: UpdateMapBlocker(); CheckTimers(); break;
				case GameState.MapBlocker2: UpdateMapBlocker2(); CheckTimers(); break;
				case GameState.NextClue: UpdateNextClue(); CheckTimers(); break;
				case GameState.ClueDiscovered: UpdateClueDiscovered(); break;
			
				case GameState.ThoughtBubble: UpdateThoughtBubble(); break;
				case GameState.SpeechBubble: UpdateSpeechBubble(); break;
			
            	case GameState.PreGame: UpdatePreGame(); break;
                case GameState.PreGame2: UpdatePreGame2(); break;

                case GameState.BuyBooster: UpdateBuyBooster(); break;
			
			
				case GameState.Pause: UpdatePause(); break;

				
				case GameState.TitleScreen: UpdateTitleScreen(); break;

				case GameState.AllFound: UpdateAllFound(); break;

					
				case GameState.Currency: UpdateCurrency(); break;

				case GameState.Settings: UpdateSettings(); break;
				case GameState.Legal: UpdateLegal(); break;
				case GameState.Languages: UpdateLanguages(); break; 
					
				case GameState.Info: UpdateInfo(); break;
				case GameState.SupportCode: UpdateSupportCode(); break;
					
				case GameState.BuyLives: UpdateBuyLives(); break;
					

					
				case GameState.HelpFriends: UpdateHelpFriends(); break;
				case GameState.ResetGame: UpdateResetGame(); break;

				case GameState.FacebookPrompt: UpdateFacebookPrompt(); break;
					
					
				case GameState.BuyLives2: UpdateBuyLives2(); break;
					
				case GameState.BuySpecial: UpdateBuySpecial(); break;
					
				case GameState.ExitGame: UpdateExitGame(); break;
					
				case GameState.WatchVideos: UpdateWatchVideos(); break;
				case GameState.Searching1: UpdateSearching1 (); break;			
				case GameState.Searching2: UpdateSearching2 (); break;			
            }
			
			swipeU = false;
			swipeD = false;
			swipeL = false;
			swipeR = false;
        }
	}
	

	
	/// <summary>
	/// Holds the blocker and clue countdowns, the check for all clues found, and the next-life
	/// countdown or "full" label. It is called every frame from Update and once from OnLoadMap.
	/// </summary>
	void CheckTimers(){
        
        bool needsTimer = false;
        
        switch(state){
        case GameState.AllFound: needsTimer = true;break;
        case GameState.MapBlocker: needsTimer = true;break;
        case GameState.MapBlocker2: needsTimer = true;break;
        case GameState.NextClue: needsTimer = true;break;
        }
        
        // The countdown runs only when monetizationModel is 0, after the first map entry, below
        // the max level and with blockerProgress from 0 to 2.
        if(PlayerProfile.monetizationModel == 0 && needsTimer && firstEnteredMap == false && PlayerProfile.progress < PlayerProfile.MAX_LEVEL && PlayerProfile.blockerProgress > -1 && PlayerProfile.blockerProgress < 3){
            if(PlayerProfile.progress < PlayerProfile.MAX_LEVEL){
                // The time remaining until nextClue; it becomes negative once that time has
                // passed.
                TimeSpan remainingTime = PlayerProfile.nextClue.Subtract(DateTime.Now);
                
                string title = string.Empty;
                
                mapBlocker_TimerText.text = Localization.Get(remainingTime, 3);
                mapBlocker_TimerText.transform.GetChild(0).GetComponent<TextMesh>().text = title;
                
                
                mapBlocker2_TimerText.text = Localization.Get(remainingTime, 3);
                mapBlocker2_TimerText.transform.GetChild(0).GetComponent<TextMesh>().text = title;
                
                // TIMETOUNLOCK is 1440 minutes for every blocker level.
                float TIMETOUNLOCK = 0;
        
                switch(PlayerProfile.blockerLevel){
                case 30:TIMETOUNLOCK = 24 * 60;break;
                case 45:TIMETOUNLOCK = 24 * 60;break;
                default:TIMETOUNLOCK = 24 * 60;break;
                }
                
                // The bar fill is the share of time elapsed. Example: 360 minutes left gives 1 -
                // 360/1440 = 0.75. Negative time left clamps to 1, and more than 1440 minutes left
                // clamps to 0.
                mapBlocker_TimeBar.fac = Mathf.Clamp01(1f - ((float)remainingTime.TotalMinutes / TIMETOUNLOCK));
                mapBlocker_TimeBar.UpdateBar();
                
                mapBlocker2_TimeBar.fac = Mathf.Clamp01(1f - ((float)remainingTime.TotalMinutes / TIMETOUNLOCK));
                mapBlocker2_TimeBar.UpdateBar();
                
                
                
                nextClue_TimerText.text = Localization.Get(remainingTime, 3);
                nextClue_TimerText.transform.GetChild(0).GetComponent<TextMesh>().text = title;
                
                nextClue_TimeBar.fac = Mathf.Clamp01(1f - ((float)remainingTime.TotalMinutes / TIMETOUNLOCK));
                nextClue_TimeBar.UpdateBar();
            }
            
        }

        // This completion check runs whatever the monetization model. When all clues are found,
        // both blockers are hidden and their pending invokes cancelled, then the state moves to
        // AllFound.
        if(!firstEnteredMap && PlayerProfile.progress < PlayerProfile.MAX_LEVEL && PlayerProfile.blockerProgress > -1 && PlayerProfile.blockerProgress < 3){
			if(PlayerProfile.progress < PlayerProfile.MAX_LEVEL){
                if(PlayerProfile.AllCluesFound()){

					mapBlocker.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
					mapBlocker.SetActive(false);

					mapBlocker2.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
					mapBlocker2.SetActive(false);

          
					// Setting 3 stops this block and the countdown block from running again, since
					// both need blockerProgress below 3.
					PlayerProfile.blockerProgress = 3;
                    
                    SetState(GameState.AllFound);
				}
            }
        }
        
        if(PlayerProfile.nLives < PlayerProfile.MAX_LIVES){
			
			drawingFullText = false;
			
			TimeSpan remainingTime = PlayerProfile.nextLife.Subtract(DateTime.Now);
		
			string title = string.Empty;
			
			default_NextLifeText.text = Localization.Get (remainingTime, 2);
			
			// Once nextLife has passed, a life is granted and the Default view refreshed. The
			// label has already been given the negative time this frame.
			if(remainingTime.TotalSeconds < 0d) {
				PlayerProfile.LifeGained();
				RefreshDefault();
			}
			
			default_NextLifeText.transform.GetChild(0).GetComponent<TextMesh>().text = title;
			
			// needToResetLife makes AutoWrap reset only once after the full text is left.
			if(needToResetLife){
				needToResetLife = false;
				default_NextLifeText.gameObject.GetComponent<AutoWrap>().Reset();
			}
				
				
        }else{
			
			// drawingFullText makes the full text get set once, not on every frame.
			if(!drawingFullText){
				
				drawingFullText = true;
				default_NextLifeText.transform.GetChild(0).GetComponent<TextMesh>().text = string.Empty;
				default_NextLifeText.text = Localization.Get ("full");
				
				default_NextLifeText.gameObject.GetComponent<AutoWrap>().Apply(false);
				needToResetLife = true;
			}
		}
        
	}
	
	/// <summary>
	/// Zero-pads to two digits: 7 gives "07" and 12 gives "12". A negative value also gets the
	/// prefix, so -3 gives "0-3".
	/// </summary>
	string StringPad(int num){
		string result = string.Empty + num;
		if(num < 10){
			result = "0"+result;
		}
		return result;
	}
	
	void UpdateUniversal(){
		if (Input.GetMouseButtonDown(0)) {
		}
		if (Input.GetMouseButtonUp(0)) {
		}
	}
	
	
	
	void UnlockDrag(){

	}

	// pragma mark - Character Controls

	void JoltCurrentCharacterAnim() {
	}
	void ActivateCurrentCharacterAnim() {
	}

	

	// pragma mark - Default
	public void ClickedOnSnoopy(){
	
        // Works only in Default. At the blocker level with the blocker active, the max level shows
        // a thought bubble without the second bubble; otherwise monetizationModel 0 picks
        // MapBlocker2 and any other value picks MapBlocker. In every other case the pre-game opens
        // for the current progress.
        if(state == GameState.Default){
            if(PlayerProfile.progress == PlayerProfile.blockerLevel && PlayerProfile.blockerProgress > -1){
                if(PlayerProfile.progress >= PlayerProfile.MAX_LEVEL){
    				showSecondBubble = false;
                    SetState(GameState.ThoughtBubble);
				}else{
					if(PlayerProfile.monetizationModel == 0){
                    	SetState(GameState.MapBlocker2);
					}else{
						SetState(GameState.MapBlocker);
					}
                }
            }else{
				selectedLevel = PlayerProfile.progress;
                SetState(GameState.PreGame2);
			}
        }
	}
	
	void UpdateDefault () {
		if(Input.GetKeyDown(KeyCode.Escape)){
			if(Time.time > nextClick) {
				nextClick = Time.time + 0.125f;
				SetState(GameState.Pause);
			}
		}
		
		// The press phase passes each button with its own margin; the release phase below checks
		// the same buttons again.
		if (Input.GetMouseButtonDown(0) && Time.time > nextClick) {

			CheckMouseDown(default_Pause, 0);			
			CheckMouseDown(default_Play, 0);
			CheckMouseDown(default_PremiumCurrency, 0);
			CheckMouseDown(default_Lives, 0);
			CheckMouseDown(default_Next, 25);
			CheckMouseDown(default_Prev, 25);
            
            // 15 level markers are checked on map entry 1. The selectedLevel formula below assumes
            // the same 15 per page.
            for(int i=0; i<15; i++){
                CheckMouseDown(streamingMap.mapData[1].numberObj.GetChild(i).renderer, 10);
            }
			
            if(streamingMap.mapData[1].redButton != null){
                CheckMouseDown(streamingMap.mapData[1].redButton, 10);
            }

		}


		
		if (Input.GetMouseButtonUp(0) && Time.time > nextClick) {
			
			

			bool clicked = false;
			bool dirty = false;


			
			
			if(!dirty){
					// level selects
					if(Mathf.Abs(streamingMap.phase) < .05){
    			
                        for(int i=0; i<15; i++){
                            if(CheckMouseUp(streamingMap.mapData[1].numberObj.GetChild(i).renderer, 40, true)){
                                // Level number = page index * 15 + child index + 1. Example:
                                // mapIndex 2 and child 4 give 35.
                                selectedLevel = (streamingMap.mapIndex * 15) + i + 1;
                                clicked = true;
                                SetState(GameState.PreGame2);
                            }
                        }
                        
                        if(streamingMap.mapData[1].redButton != null){
                			if(CheckMouseUp(streamingMap.mapData[1].redButton, 40, true)){
                				selectedLevel = PlayerProfile.progress;
                				clicked = true;
                                SetState(GameState.PreGame2);
                			}
                        }

					}		
				
				// At most one branch of this else-if chain fires per release. The level checks
				// above are separate, so one release can both pick a level and hit a button.
				if(CheckMouseUp(default_PremiumCurrency, 0, true)) {
					clicked = true;
					SetState(GameState.Currency);
				}else if(CheckMouseUp(default_Lives, 0, true)) {
					clicked = true;
					// The lives button uses up the click even when lives are full, but changes
					// state only when they are not.
					if(PlayerProfile.nLives < PlayerProfile.MAX_LIVES){
						SetState(GameState.BuyLives);
					}
				}else if(CheckMouseUp(default_Next, 25, true)){
					clicked = true;
					// A short 0.05 s block follows each page turn.
					nextClick = Time.time + 0.05f;
	                streamingMap.AutoForward();
				}else if(CheckMouseUp(default_Prev, 25, true)){
					clicked = true;
					nextClick = Time.time + 0.05f;
	                streamingMap.AutoBack();
				}else if(CheckMouseUp(default_Pause, 0, true)){
					clicked = true;
					SetState(GameState.Pause);
				}else if(CheckMouseUp(default_Play, 0, true)){
					clicked = true;
					
					// Same routing as ClickedOnSnoopy: blocker, thought bubble or pre-game.
					if(PlayerProfile.progress == PlayerProfile.blockerLevel && PlayerProfile.blockerProgress > -1){
                        
                        if(PlayerProfile.progress >= PlayerProfile.MAX_LEVEL){
    						showSecondBubble = false;
    						SetState(GameState.ThoughtBubble);
						}else{
                            if(PlayerProfile.monetizationModel == 0){
                                SetState(GameState.MapBlocker2);
                            }else{
                                SetState(GameState.MapBlocker);
                            }
						}

					}else{
						selectedLevel = PlayerProfile.progress;
						SetState(GameState.PreGame2);
					}
				}
			}
			// clickedOnCharacter is cleared on every release, so later pre-game requests go
			// through.
			clickedOnCharacter = false;
			// ReleaseButton is told whether any handler fired.
			ReleaseButton(clicked);

		}
	}

	void LoadMenu(){
		SetState(GameState.TitleScreen);
	}
	void LoadMap(){
	
		// Model 1 goes through the blocker logic in OnLoadMap; any other model goes straight to
		// Default.
		if(PlayerProfile.monetizationModel == 1){
			OnLoadMap();
		} else {
			SetState(GameState.Default);
		}
	}
	
	void OnLoadMap() {

		// With the blocker active and an anchored earlier progress, MapBlocker is layered over
		// Default when requests are not validated. Without an earlier progress, a ThoughtBubble is
		// shown instead. The progress is anchored afterwards in both cases.
		bool didDelayedFull = false;
		if(PlayerProfile.blockerProgress > -1){
            if(PlayerProfile.lastBlockerProgress > -1){
                
				if(PlayerProfile.progress < PlayerProfile.MAX_LEVEL && GameManager.Instance != null && !GameManager.Instance.HasValidatedRequests()){
                    didDelayedFull = true;

                    SetState(GameState.Default);

                    // The state is checked because SetState returns early while reloading and
                    // leaves state unchanged.
                    if(state == GameState.Default){

                            // fire blocker over map about what happened with IAP
                            SetState(GameState.MapBlocker);
                    }
                }
                
                // CheckTimers is called directly so that the countdowns and the completion check
                // are current before Update runs.
                CheckTimers();
                
            }else{
                
                didDelayedFull = true;
                SetState(GameState.Default);

                
                if(state == GameState.Default){

                    // modal box telling the user what is wrong
                    SetState(GameState.ThoughtBubble);
                }
                
            }

            PlayerProfile.AnchorBlockerProgress();
        }

		// didDelayedFull stops a second SetState(Default) that would call EnableDefault(true)
		// again.
		if(!didDelayedFull){
            SetState(GameState.Default);
		}
	}
	
	
	
}
