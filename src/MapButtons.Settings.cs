/*
 * Drives the settings panel and its sub-panels (legal, support code, info, languages, reset), the
 * buy-lives and buy-special popups, the help-friends popup and the restore-purchases flow. Each
 * Enable* method takes a bool: true fills localized text and shows the panel, false hides it only
 * if it is active in the hierarchy. The Update* methods poll Escape and mouse button 0 each frame
 * for their panel and move between panels through SetState. RestorePurchases must run before
 * CheckPurchases or RestorePurchasesFail, because it fills oldSpikeValue, oldWoodstockValue and
 * oldLivesValue, which those callbacks read to commit or roll back.
 */
using UnityEngine;
using System;

public partial class MapButtons : MonoBehaviour
{
	/// <summary>
	/// With true, lays out and fills the panel and then schedules its pop-in animation 0.25 s
	/// later; with false, it only plays the hide animation, and only if the panel is active in the
	/// hierarchy, so hiding an already hidden panel does nothing.
	/// </summary>
	void EnableSettings(bool result)
	{
		if(result == true)
		{
			// With localization off, the languages button is pushed 2000 units aside and
			// deactivated, and Info, Sound and Music are moved to margins 135, 3 and -131.
			// landscapeMarginX is copied from marginX so both orientations get the same spot, and
			// UpdateUI applies it.
			if(PlayerProfile.isLocalizationEnabled == false)
			{
				UIElement element = settings_Languages.transform.parent.GetComponent<UIElement>();
				element.marginX = 2000;
				element.landscapeMarginX = element.marginX;
				element.UpdateUI();
				
				element.gameObject.SetActive(false);
				
				element = settings_Info.transform.parent.GetComponent<UIElement>();
				element.marginX = 135;
				element.landscapeMarginX = element.marginX;
				element.UpdateUI();
				element.transform.localRotation = Quaternion.Euler(90f, 180f, 0f);
				
				// Sound
				element = settings_Sound.transform.GetComponent<UIElement>();
				element.marginX = 3;
				element.landscapeMarginX = element.marginX;
				element.UpdateUI();
				element.transform.localRotation = Quaternion.Euler(90f, 180f, 0f);
				
				// Music
				element = settings_Music.transform.GetComponent<UIElement>();
				element.marginX = -131;
				element.landscapeMarginX = element.marginX;
				element.UpdateUI();
				element.transform.localRotation = Quaternion.Euler(90f, 180f, 0f);
			}
			
			// The ResetGame button shows the restore-purchases label, and in UpdateSettings it
			// starts RestorePurchases.
			settings_ResetGameText.text = Localization.Get("restore_purchases");
			
			if(GameManager.Instance != null && GameManager.Instance.IsConnected() == true)
			{
				settings_FacebookText.text = Localization.Get("log_out");
			}
			else
			{
				settings_FacebookText.text = Localization.Get("log_in");
			}
			
			settings_SupportCodeText.text = Localization.Get("support_code");
			settings_LegalText.text = Localization.Get("legal");
			settings_Title.text = Localization.Get("settings").ToUpper();
			settings_Title.RebuildText();
			
			darkenBackground.FadeIn();
			
			// Volume above zero disables the button's own component and turns on the renderer of
			// its first child; zero volume does the reverse. Sound below follows the same rule.
			if(PlayerProfile.musicVolume > 0)
			{
				settings_Music.enabled = false;
				
				settings_Music.transform.GetChild(0).gameObject.renderer.enabled = true;
			}
			else
			{
				settings_Music.enabled = true;
				
				settings_Music.transform.GetChild(0).gameObject.renderer.enabled = false;
			}
			
			if(PlayerProfile.soundVolume > 0)
			{
				settings_Sound.enabled = false;
				
				settings_Sound.transform.GetChild(0).gameObject.renderer.enabled = true;
			}
			else
			{
				settings_Sound.enabled = true;
				
				settings_Sound.transform.GetChild(0).gameObject.renderer.enabled = false;
			}
			
			// Flag indexes by prefix: de 0, es 1, fr 2, it 3, en 4, pt 5. Each of these six
			// prefixes leaves exactly one flag active; any other prefix leaves the flags as they
			// were.
			switch(Localization.prefix)
			{
			case "en":
				settings_Flags[0].SetActive(false);
				settings_Flags[1].SetActive(false);
				settings_Flags[2].SetActive(false);
				settings_Flags[3].SetActive(false);
				settings_Flags[4].SetActive(true);
				settings_Flags[5].SetActive(false);
				break;
			case "fr":
				settings_Flags[0].SetActive(false);
				settings_Flags[1].SetActive(false);
				settings_Flags[2].SetActive(true);
				settings_Flags[3].SetActive(false);
				settings_Flags[4].SetActive(false);
				settings_Flags[5].SetActive(false);
				break;
			case "it":
				settings_Flags[0].SetActive(false);
				settings_Flags[1].SetActive(false);
				settings_Flags[2].SetActive(false);
				settings_Flags[3].SetActive(true);
				settings_Flags[4].SetActive(false);
				settings_Flags[5].SetActive(false);
				break;
			case "de":
				settings_Flags[0].SetActive(true);
				settings_Flags[1].SetActive(false);
				settings_Flags[2].SetActive(false);
				settings_Flags[3].SetActive(false);
				settings_Flags[4].SetActive(false);
				settings_Flags[5].SetActive(false);
				break;
			case "es":
				settings_Flags[0].SetActive(false);
				settings_Flags[1].SetActive(true);
				settings_Flags[2].SetActive(false);
				settings_Flags[3].SetActive(false);
				settings_Flags[4].SetActive(false);
				settings_Flags[5].SetActive(false);
				break;
			case "pt":
				settings_Flags[0].SetActive(false);
				settings_Flags[1].SetActive(false);
				settings_Flags[2].SetActive(false);
				settings_Flags[3].SetActive(false);
				settings_Flags[4].SetActive(false);
				settings_Flags[5].SetActive(true);
				break;
			}
		}
		
		if(result == true)
		{
			// Invoke runs on the animation component, so StartAnimation fires 0.25 s after the
			// text above is set.
			settings.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
		}
		else if(settings.activeInHierarchy == true)
		{
			settings.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		}
	}
	
	/// <summary>
	/// Opens after 0.125 s and closes after 0.25 s by toggling the legal object through OpenLegal
	/// and CloseLegal; the title is rebuilt after its text changes.
	/// </summary>
	void EnableLegal(bool result)
	{
		if(result == true)
		{
			legal_Title.text = Localization.Get("legal_title").ToUpper();
			
			legal_PrivacyPolicyText.text = Localization.Get("privacy_policy");
			legal_TermsOfUseText.text = Localization.Get("terms_of_use");
			
			legal_Title.RebuildText();
			
			Invoke("OpenLegal", 0.125f);
		}
		else if(legal.activeInHierarchy == true)
		{
			Invoke("CloseLegal", 0.25f);
		}
	}
	
	void EnableSupportCode(bool result)
	{
		if(result == true)
		{
			supportCode_SubmitText.text = Localization.Get("submit");
			supportCode_Title.text = Localization.Get("enter_code");
			
			supportCode_Title.RebuildText();
			
			// Each opening starts with isCodeSubmitted false and both message lines blanked, so
			// the result of an earlier submission is not carried over.
			isCodeSubmitted = false;
			supportCode_Message1.text = " ";
			supportCode_Message2.text = " ";
			
			Invoke("OpenSupportCode", 0.125f);
		}
		else if(supportCode.activeInHierarchy == true)
		{
			Invoke("CloseSupportCode", 0.25f);
		}
	}
	
	void OpenLegal()
	{
		legal.SetActive(true);
	}
	
	void CloseLegal()
	{
		legal.SetActive(false);
	}
	
	void OpenSupportCode()
	{
		supportCode.SetActive(true);
	}
	
	void CloseSupportCode()
	{
		supportCode.SetActive(false);
	}
	
	void EnableLanguages(bool result)
	{
		if(result == true)
		{
			// SetupLanguages runs at once, while the animation is only scheduled, so the language
			// list is set up before the panel pops in.
			language.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
			
			SetupLanguages();
		}
		else if(language.activeInHierarchy == true)
		{
			language.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		}
	}
	
	void EnableInfo(bool result)
	{
		if(result == true)
		{
			info_Title.text = Localization.Get("about_us");
			
			info_Title.RebuildText();
			
			Invoke("OpenInfo", 0.125f);
		}
		else if(info.activeInHierarchy == true)
		{
			Invoke("CloseInfo", 0.25f);
		}
	}
	
	void EnableResetGame(bool result)
	{
		if(result == true)
		{
			// French titles use characterSize 0.8 and lineSpacing 0.9; every other prefix resets
			// both to 1, so switching away from French restores the normal size.
			switch(Localization.prefix)
			{
				case "fr":
					resetGame_Title.characterSize = 0.8f;
					resetGame_Title.lineSpacing = 0.9f;
				break;
				default:
					resetGame_Title.characterSize = 1f;
					resetGame_Title.lineSpacing = 1f;
				break;
			}
			
			resetGame_WarningText.text = Localization.Get("reset_game_warning");
			resetGame_Title.text = Localization.Get("reset_game_title").ToUpper();
			
			resetGame_Title.RebuildText();
			
			resetGame.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
		}
		else if(resetGame.activeInHierarchy == true)
		{
			resetGame.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		}
	}

	void OpenInfo()
	{
		info.SetActive(true);
	}
	
	void CloseInfo()
	{
		info.SetActive(false);
	}

	void EnableBuyLives(bool result)
	{
		// Without at least one itemSpike, this panel is not shown: state is set back to prevState
		// and SetState is asked for BuyLives2 instead, skipping HighlightCurrency and all setup
		// below.
		if(result == true &&
			PlayerProfile.itemSpike < 1)
		{
			state = prevState;
			SetState(GameState.BuyLives2);
		}
		else
		{
			HighlightCurrency(result);
			
			if(result == true)
			{
				darkenBackground.FadeIn();
				
				// item 0 is lives, priced by PlayerProfile.GetLivesCost and kept in livesCost;
				// items 1 and 2 show a fixed cost of 5. Any other item value leaves the previous
				// texts in place.
				switch(item)
				{
				case 0:
					buyLives_Title.text = Localization.Get("buy_more_lives");
					buyLives_RefillLifeBar.text = Localization.Get("refill_lives_for");
					livesCost = PlayerProfile.GetLivesCost();
					buyLives_Cost.text = "" + livesCost;
					break;
				case 1:
					buyLives_Title.text = Localization.Get("extra_time");
					buyLives_RefillLifeBar.text = Localization.Get("buy_15_seconds");
					buyLives_Cost.text = "" + 5;
					break;
				case 2:
					buyLives_Title.text = Localization.Get("extra_moves");
					buyLives_RefillLifeBar.text = Localization.Get("buy_5_moves");
					buyLives_Cost.text = "" + 5;
					break;
				}

				buyLives_Cost.RebuildText();
				buyLives_Title.RebuildText();
				
				buyLives_Title.GetComponent<AutoWrap>().Apply();
				
				buyLives.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
			}
			else if(buyLives.activeInHierarchy == true)
			{
				buyLives.GetComponent<BouncePopAnimationLossy>().AnimateHide();
			}
		}
	}

	void EnableBuyLives2(bool result)
	{
		HighlightCurrency(result);
		
		if(result == true)
		{
			darkenBackground.FadeIn();

			// Same item mapping as EnableBuyLives, with an extra blue description line for each
			// item and an info button label.
			switch(item)
			{
			case 0:
				buyLives2_Title.text = Localization.Get("buy_more_lives");
				buyLives2_RefillLifeBar.text = Localization.Get("refill_lives_for");
				buyLives2_DescBlue.text = Localization.Get("spike_desc3");
				livesCost = PlayerProfile.GetLivesCost();
				buyLives2_Cost.text = "" + livesCost;
				break;
			case 1:
				buyLives2_Title.text = Localization.Get("extra_time");
				buyLives2_RefillLifeBar.text = Localization.Get("buy_15_seconds");
				buyLives2_Cost.text = "" + 5;
				buyLives2_DescBlue.text = Localization.Get("woodstock_desc4");
				break;
			case 2:
				buyLives2_Title.text = Localization.Get("extra_moves");
				buyLives2_RefillLifeBar.text = Localization.Get("buy_5_moves");
				buyLives2_Cost.text = "" + 5;
				buyLives2_DescBlue.text = Localization.Get("woodstock_desc3");
				break;
			}
			
			buyLives2_ButtonText.text = Localization.Get("info");
			
			buyLives2_Cost.RebuildText(true);
			buyLives2_Title.RebuildText(true);
			
			buyLives2_Title.GetComponent<AutoWrap>().Apply();
			
			buyLives2.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
		}
		else if(buyLives2.activeInHierarchy == true)
		{
			buyLives2.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		}
	}

	void EnableBuySpecial(bool result)
	{
		if(result == true)
		{
			darkenBackground.FadeIn();
			
			// Items 1 and 2 fill the same texts. The button text is the store price that
			// GameManager returns for the bundle name.
			switch(item)
			{
			case 0:
				buySpecial_Title.text = Localization.Get("buy_spike");
				buySpecial_DescBlue.text = Localization.Get("spike_desc");
				buySpecial_DescRed.text = Localization.Get("spike_desc2");
				buySpecial_ButtonText.text = GameManager.Instance.GetBundlePrice("Sidekick Spike");
				break;
			case 1:
				buySpecial_Title.text = Localization.Get("buy_woodstock");
				buySpecial_DescBlue.text = Localization.Get("woodstock_desc");
				buySpecial_DescRed.text = Localization.Get("woodstock_desc2");
				buySpecial_ButtonText.text = GameManager.Instance.GetBundlePrice("Dr. Woodstock");
				break;
			case 2:
				buySpecial_Title.text = Localization.Get("buy_woodstock");
				buySpecial_DescBlue.text = Localization.Get("woodstock_desc");
				buySpecial_DescRed.text = Localization.Get("woodstock_desc2");
				buySpecial_ButtonText.text = GameManager.Instance.GetBundlePrice("Dr. Woodstock");
				break;
			}

			buySpecial_DescRed.RebuildText(true);
			
			buySpecial_DescRed.GetComponent<AutoWrap>().Apply();
			buySpecial_Title.GetComponent<AutoWrap>().Apply();
			
			buySpecial.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
		}
		else if(buySpecial.activeInHierarchy == true)
		{
			buySpecial.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		}
	}
	
	void EnableHelpFriends(bool result)
	{
		if(result == true)
		{
			// CancelInvoke on each animation component drops any StartAnimation still queued on
			// it, so a delayed pop-in cannot bring back the map blocker, clue or pre-game panels
			// after they are switched off here.
			mapBlocker.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			mapBlocker.SetActive(false);
			clueDiscovered.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			clueDiscovered.SetActive(false);
			preGame.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			preGame.SetActive(false);
			preGame2.GetComponent<BouncePopAnimationLossy>().CancelInvoke();
			preGame2.SetActive(false);

			// German titles use characterSize 0.75 and lineSpacing 1.5; all other prefixes reset
			// both to 1.
			switch(Localization.prefix)
			{
				case "de":
					helpFriends_Title.characterSize = 0.75f;
					helpFriends_Title.lineSpacing = 1.5f;
					break;
				default:
					helpFriends_Title.characterSize = 1f;
					helpFriends_Title.lineSpacing = 1f;
					break;
			}

			helpFriends_FindTheClues.text = Localization.Get("find_the_clues");
			helpFriends_HelpText.text = Localization.Get("help_button");
			
			helpFriends_HelpText.RebuildText();
			
			helpFriends_Title.text = Localization.Get("help_your_friends");
			
			helpFriends_Title.RebuildText();
			
			darkenBackground.FadeIn();
			
			// Friend faces, names and clues are filled before the pop-in animation is scheduled.
			SetHelpFriendsData();
			
			helpFriends.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
		}
		else if(helpFriends.activeInHierarchy == true)
		{
			helpFriends.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		}
	}
	
	/// <summary>
	/// Fills up to three friend slots from GameManager's help requests; if GameManager.Instance is
	/// null, nothing changes.
	/// </summary>
	public void SetHelpFriendsData()
	{
		if(GameManager.Instance != null)
		{
			string clue1 = string.Empty;
			string clue2 = string.Empty;
			string clue3 = string.Empty;
			SocialUserData data1 = null;
			SocialUserData data2 = null;
			SocialUserData data3 = null;
	
			GameManager.Instance.GetHelpRequestsData(out data1, out clue1, out data2, out clue2, out data3, out clue3);
	
			int[] offsets = {};
	
			// The int overload of Random.Range excludes the maximum, so pick is 0 to 3. Each
			// offsets list is a permutation of 0,1,2, so the three friends always get different
			// offsets within their group.
			int pick = UnityEngine.Random.Range(0, 4);
	
			switch(pick)
			{
			case 0:
				offsets = new int[]{0,1,2};
				break;
			case 1:
				offsets = new int[]{1,0,2};
				break;
			case 2:
				offsets = new int[]{1,2,0};
				break;
			case 3:
				offsets = new int[]{2,0,1};
				break;
			default:
				offsets = new int[]{2,1,0};
				break;
			}
	
			// The clue string must parse as an integer, or Convert.ToInt32 throws. The division is
			// integer division, so RoundToInt gets a whole number. Each group of 3 children is
			// picked by (clue-30)/15 and offset within the group by offsets. For example, "60" gives
			// (60-30)/15 = 2, so index 2*3 + offsets[0], which is 6 to 8. An empty clue gives index
			// 0.
			int randomClue1 = clue1 != string.Empty ? (Mathf.RoundToInt((Convert.ToInt32(clue1)-30)/15) * 3 + offsets[0]) : (0);
			int randomClue2 = clue2 != string.Empty ? (Mathf.RoundToInt((Convert.ToInt32(clue2)-30)/15) * 3 + offsets[1]) : (0);
			int randomClue3 = clue3 != string.Empty ? (Mathf.RoundToInt((Convert.ToInt32(clue3)-30)/15) * 3 + offsets[2]) : (0);
	
			// A slot with data gets its face mesh from the FaceAtlas on SocialManager, the first
			// name, an active slot object and exactly one clue child turned on, the one at
			// randomClue1; an index past childCount turns every child off. A slot without data is
			// hidden, and its clue children are left unchanged.
			if(data1 != null)
			{
				SocialManager.Instance.GetComponent<FaceAtlas>().SetMesh(helpFriends_Face1.gameObject, data1.m_id, true);
				helpFriends_Name1.text = data1.FirstName;
	
				if(helpFriends_GO1 != null)
				{
					helpFriends_GO1.SetActive(true);
				}
	
				for(int j = 0; j < helpFriends_Clue1.transform.childCount; j++)
				{
					helpFriends_Clue1.transform.GetChild(j).gameObject.SetActive(j == randomClue1 ? true : false);
				}
			}
			else if(helpFriends_GO1 != null)
			{
				helpFriends_GO1.SetActive(false);
			}
	
			if(data2 != null)
			{
				SocialManager.Instance.GetComponent<FaceAtlas>().SetMesh(helpFriends_Face2.gameObject, data2.m_id, true);
				helpFriends_Name2.text = data2.FirstName;
	
				if(helpFriends_GO2 != null)
				{
					helpFriends_GO2.SetActive(true);
				}
	
				for(int j = 0; j < helpFriends_Clue2.transform.childCount; j++)
				{
					helpFriends_Clue2.transform.GetChild(j).gameObject.SetActive(j == randomClue2 ? true : false);
				}
			}
			else if(helpFriends_GO2 != null)
			{
				helpFriends_GO2.SetActive(false);
			}
	
			if(data3 != null)
			{
				SocialManager.Instance.GetComponent<FaceAtlas>().SetMesh(helpFriends_Face3.gameObject, data3.m_id, true);
				helpFriends_Name3.text = data3.FirstName;
	
				if(helpFriends_GO3 != null)
				{
					helpFriends_GO3.SetActive(true);
				}
	
				for(int j = 0; j < helpFriends_Clue3.transform.childCount; j++)
				{
					helpFriends_Clue3.transform.GetChild(j).gameObject.SetActive(j == randomClue3 ? true : false);
				}
			}
			else if(helpFriends_GO3 != null)
			{
				helpFriends_GO3.SetActive(false);
			}
		}
	}

	void Disconnect()
	{
		GameManager.Instance.SocialDisconnect(SocialType.FACEBOOK);
	}

	/// <summary>
	/// Runs while the settings panel is open. Escape returns to TitleScreen, mouse-down registers
	/// presses on the buttons, and mouse-up acts on the first button in the else-if chain that
	/// reports a release.
	/// </summary>
	void UpdateSettings()
	{
        if(Input.GetKeyDown(KeyCode.Escape) == true)
        {
			SetState(GameState.TitleScreen);
        }

		if(Input.GetMouseButtonDown(0) == true)
		{
			CheckMouseDown(settings_Close, 0);
			CheckMouseDown(settings_ResetGame, 0);
			CheckMouseDown(settings_Facebook, 0);
			CheckMouseDown(settings_SupportCode, 0);
			CheckMouseDown(settings_Legal, 0);
			CheckMouseDown(settings_Music, 0);
			CheckMouseDown(settings_Sound, 0);
			CheckMouseDown(settings_Info, 0);

			// The languages button only takes presses while localization is enabled, matching
			// EnableSettings, which hides it otherwise.
			if(PlayerProfile.isLocalizationEnabled == true)
			{
				CheckMouseDown(settings_Languages, 0);
			}
		}

		if(Input.GetMouseButtonUp(0) == true)
		{
			bool playActionSound = false;

			if(CheckMouseUp(settings_Close, 0, true) == true)
			{
				playActionSound = true;
				
				SetState(GameState.TitleScreen);
			}
			else if(CheckMouseUp(settings_ResetGame, 0, true) == true)
			{
				// SetState(Default) runs first and state is then overwritten with None, so state
				// is neither Settings nor Default during the 0.25 s before RestorePurchases, which
				// calls SetState(Default) itself.
				SetState(GameState.Default);

				state = GameState.None;
				
				settings.SetActive(false);
				
				Invoke("RestorePurchases", 0.25f);
			}
			else if(CheckMouseUp(settings_Facebook, 0, true) == true)
			{
				playActionSound = true;
				
				isLoggedIntoFacebook = !isLoggedIntoFacebook;

				// When connected, a yes/no popup is shown with Disconnect as the yes action and no
				// action on no; when not connected, a social connect is started. Either way the
				// panel then returns to TitleScreen.
				if(GameManager.Instance != null && GameManager.Instance.IsConnected() == true)
				{
					if(GameManager.Instance != null)
					{
						GameManager.Instance.ShowYesNoPopup(Localization.Get("facebook_disconnect_title"),
															Localization.Get("facebook_disconnect_message"),
															Disconnect,
															null);
					}
				}
				else
				{
					if(GameManager.Instance != null)
					{
						GameManager.Instance.SocialConnect(SocialType.FACEBOOK);
					}
				}
				
				SetState(GameState.TitleScreen);
			}
			else if(CheckMouseUp(settings_SupportCode, 0, true) == true)
			{
				playActionSound = true;
				
				SetState(GameState.SupportCode);
			}
			else if(CheckMouseUp(settings_Legal, 0, true) == true)
			{
				playActionSound = true;
				
				SetState(GameState.Legal);
			}
			else if(CheckMouseUp(settings_Music, 0, true) == true)
			{
				ToggleMusic(true);
			}
			else if(CheckMouseUp(settings_Sound, 0, true) == true)
			{
				ToggleSound(true);
			}
			else if(CheckMouseUp(settings_Info, 0, true) == true)
			{
				SetState(GameState.Info);
			}
			else if(CheckMouseUp(settings_Languages, 0, true) == true)
			{
				SetState(GameState.Languages);
			}
			
			// ReleaseButton runs on every mouse-up. playActionSound is true only for the buttons
			// that leave this panel or open another through SetState.
			ReleaseButton(playActionSound);
		}
	}

	/// <summary>
	/// Called 0.25 s after the ResetGame button. hasWatchedIntro is set to 1 in the profile and in
	/// PlayerPrefs.
	/// </summary>
	void RestorePurchases()
	{
		PlayerProfile.hasWatchedIntro = 1;
		PlayerPrefs.SetInt("hasWatchedIntro", 1);

		// The current values are kept in fields so RestorePurchasesFail can put them back and
		// CheckPurchases can compare against them.
		oldSpikeValue = PlayerProfile.itemSpike;
		oldWoodstockValue = PlayerProfile.itemWoodstock;

		oldLivesValue = PlayerProfile.nLives;

		// Owned items are cleared and the life cap drops to 5 before the store restore, so only
		// what the store confirms is granted again. Example: 8 lives with itemSpike 1 becomes cap
		// 5 and 5 lives.
		PlayerProfile.itemSpike = 0;
		PlayerPrefs.SetInt("itemSpike", 0);

		PlayerProfile.MAX_LIVES = 5;
		
		if(PlayerProfile.nLives > PlayerProfile.MAX_LIVES)
		{
			PlayerProfile.nLives = PlayerProfile.MAX_LIVES;
		}
		
		PlayerProfile.itemWoodstock = 0;

		// CheckPurchases is the success callback and RestorePurchasesFail the failure callback;
		// both rely on the old* fields set above.
		GameManager.Instance.RestorePurchases(new Action(CheckPurchases), new Action<string>(RestorePurchasesFail));

		SetState(GameState.Default);
	}

	/// <summary>
	/// Rolls back what RestorePurchases cleared. The cap is 8 if the saved itemSpike was at least 1
	/// and 5 otherwise; lives return to their saved count. Example: saved spike 1 and 8 lives gives
	/// cap 8 and 8 lives again.
	/// </summary>
	void RestorePurchasesFail(string error)
	{
		Debug.Log("MapButtons::RestorePurchasesFail error : " + error + "\nRestore old values itemSpike=" + oldSpikeValue + ", itemWoodstock=" + oldWoodstockValue);

		PlayerProfile.itemSpike = oldSpikeValue;
		PlayerPrefs.SetInt("itemSpike", oldSpikeValue);

		PlayerProfile.MAX_LIVES = oldSpikeValue >= 1 ? 8 : 5;
		PlayerProfile.nLives = oldLivesValue;
		
		PlayerProfile.itemWoodstock = oldWoodstockValue;
		
		RefreshDefault();
	}

	void CheckPurchases()
	{
		// An item counts as owned if the store reports it as bought or the profile already holds
		// it as 1.
		bool hasSpike = GameManager.Instance.HasPurchasedItem("Sidekick Spike") || PlayerProfile.itemSpike == 1;
		bool hasWoodstock = GameManager.Instance.HasPurchasedItem("Dr. Woodstock") || PlayerProfile.itemWoodstock == 1;
		bool reloadMap = false;

		if(hasSpike == true)
		{
			if(PlayerProfile.itemSpike < 1)
			{
				PlayerProfile.itemSpike = 1;
				PlayerPrefs.SetInt("itemSpike", 1);

				PlayerProfile.MAX_LIVES = 8;
			}

			// Saved lives are given back only if the spike was owned before the restore and the
			// count fits the current cap. Example: saved spike 1 and 7 lives, cap now 8, so lives
			// go from the clamped 5 back to 7.
			if(oldSpikeValue >= 1 &&
				oldLivesValue <= PlayerProfile.MAX_LIVES)
			{
				PlayerProfile.nLives = oldLivesValue;
			}
		}
		
		if(hasWoodstock == true)
		{
			PlayerProfile.itemWoodstock = 1;
			PlayerPrefs.SetInt("itemWoodstock", 1);

			// Woodstock is parented under Snoopy, activated and rescaled when MapManager and its
			// woodstock exist.
			if(MapManager.Instance != null &&
				MapManager.Instance.m_woodstock != null)
			{
				MapManager.Instance.m_woodstock.transform.parent = MapManager.Instance.m_snoopy.transform;
				MapManager.Instance.m_woodstock.gameObject.SetActive(true);
				
				// Scale shrinks over each block of 15 progress levels. progress 1 gives 1 -
				// 0.65*(1/15) ≈ 0.957, progress 15 gives 1 - 0.65 = 0.35, and progress 16 starts
				// the next block at ≈ 0.957 again.
				float s = 1.0f - (0.65f * ((PlayerProfile.progress * 1.0f - Mathf.Floor((PlayerProfile.progress - 1) * 1.0f / 15.0f) * 15.0f) / 15.0f));
				
				MapManager.Instance.m_woodstock.SetScale(s, true);
				MapManager.Instance.m_woodstock.Jolt();
				MapManager.Instance.m_woodstock.SetScale(s, true);
			}
		}
		
		// The profile is saved after both items are applied, so one save covers both changes.
		PlayerProfile.Save();
		
		string message = string.Empty;
		
		// With neither item the message says there is nothing to restore; with both, the two lines
		// are joined by a newline.
		if(hasSpike == false &&
			hasWoodstock == false)
		{
			message = Localization.Get("no_items_to_restore");
		}
		else
		{
			if(hasSpike == true)
			{
				message += Localization.Get("got_item") + " " + Localization.Get("sidekick_spike");
			}
			
			if(hasWoodstock == true)
			{
				if(message.Length > 0)
				{
					message += "\n";
				}

				message += Localization.Get("got_item") + " " + Localization.Get("dr_woodstock");
			}
		}
		
		// RefreshDefault runs before the alert, so the view is updated before the result message
		// shows.
		RefreshDefault();
		
		if(reloadMap)
		{
			GameManager.Instance.ShowAlertView(string.Empty, message, new Action(ReloadMap));
		}
		else
		{
			GameManager.Instance.ShowAlertView(string.Empty, message, null);
		}
	}

	/// <summary>
	/// Escape and the close button return to Settings. The two links open through Invoke 0.25 s
	/// after release.
	/// </summary>
	void UpdateLegal()
	{
        if(Input.GetKeyDown(KeyCode.Escape) == true)
        {
            SetState(GameState.Settings);
        }

		if(Input.GetMouseButtonDown(0) == true)
		{
			CheckMouseDown(legal_Close, 0);
			CheckMouseDown(legal_PrivacyPolicy, 0);
			CheckMouseDown(legal_TermsOfUse, 0);
		}
		
		if(Input.GetMouseButtonUp(0) == true)
		{
			bool playActionSound = false;
			
			if(CheckMouseUp(legal_Close, 0, true) == true)
			{
				playActionSound = true;
				
				SetState(GameState.Settings);
			}
			else if(CheckMouseUp(legal_PrivacyPolicy, 0, true) == true)
			{
				playActionSound = true;
				
				Invoke("OpenPrivacyPolicy", 0.25f);
			}
			else if(CheckMouseUp(legal_TermsOfUse, 0, true) == true)
			{
				playActionSound = true;
				
				Invoke("OpenTermsOfUse", 0.25f);
			}
			
			ReleaseButton(playActionSound);
		}
	}

	void OpenPrivacyPolicy()
	{
		Application.OpenURL("http://www.studio.example/privacy.php");
	}

	/// <summary>
	/// The "en" case shares the default branch, so any prefix without its own case opens the
	/// default terms page; the other cases pass their language in the query.
	/// </summary>
	void OpenTermsOfUse()
	{
		Debug.Log("MapButtons::OpenTermsOfUse");
		
		try
		{
		switch(Localization.prefix)
		{
			case "en":
			default:
				Application.OpenURL("http://studio.example/terms/?page=terms");
				break;
			case "fr":
				Application.OpenURL("http://www.studio.example/terms/?lang=FR");
				break;
			case "de":
				Application.OpenURL("http://www.studio.example/terms/?lang=DE");
				break;
			case "it":
				Application.OpenURL("http://www.studio.example/terms/?lang=IT");
				break;
			case "es":
				Application.OpenURL("http://www.studio.example/terms/?lang=ES");
				break;
			case "pt":
				Application.OpenURL("http://www.studio.example/terms/?lang=PT");
				break;
		}
		}
		catch(Exception e)
		{
			// Any exception from opening the page is logged and not rethrown, so the legal panel
			// keeps running.
			Debug.Log("MapButtons::OpenTermsOfUse exception:" + e.Message);
		}
	}

	void OpenMoreGames()
	{
		Application.OpenURL("http://www.studio.example/games.php");
	}

	void OpenFacebook()
	{
		Application.OpenURL("https://www.facebook.com/ExampleGamePage");
	}

	void OpenHelp()
	{
		// The current localization prefix is appended to the help path, so the page follows the
		// chosen language.
		Application.OpenURL("http://help.studio.example/snoopyssugardrop/help/" + Localization.prefix);
	}

	/// <summary>
	/// Escape and the close button return to Settings. A language button calls SetLocalization and
	/// SetupLanguages only when that language is not already current, and the panel stays open
	/// after a choice.
	/// </summary>
	void UpdateLanguages()
	{
        if(Input.GetKeyDown(KeyCode.Escape) == true)
        {
            SetState(GameState.Settings);
        }

		if(Input.GetMouseButtonDown(0) == true)
		{
			CheckMouseDown(language_Close, 0);
			
			CheckMouseDown(language_US, 0);
			CheckMouseDown(language_DE, 0);
			CheckMouseDown(language_FR, 0);
			CheckMouseDown(language_IT, 0);
			CheckMouseDown(language_ES, 0);
			CheckMouseDown(language_PT, 0);
		}
		
		if(Input.GetMouseButtonUp(0) == true)
		{
			bool playActionSound = false;
			
			if(CheckMouseUp(language_Close, 0, true) == true)
			{
				playActionSound = true;
				
				SetState(GameState.Settings);
			}
			else if(CheckMouseUp(language_US, 0, true) == true)
			{
				playActionSound = true;
				
				// The US button selects the "en" prefix.
				if(Localization.prefix != "en")
				{
					PlayerProfile.SetLocalization("en");
					SetupLanguages();
				}
			}
			else if(CheckMouseUp(language_FR, 0, true) == true)
			{
				playActionSound = true;
				
				if(Localization.prefix != "fr")
				{
					PlayerProfile.SetLocalization("fr");
					SetupLanguages();
				}
			}
			else if(CheckMouseUp(language_IT, 0, true) == true)
			{
				playActionSound = true;
				
				if(Localization.prefix != "it")
				{
					PlayerProfile.SetLocalization("it");
					SetupLanguages();
				}
			}
			else if(CheckMouseUp(language_DE, 0, true) == true)
			{
				playActionSound = true;
				
				if(Localization.prefix != "de")
				{
					PlayerProfile.SetLocalization("de");
					SetupLanguages();
				}
			}
			else if(CheckMouseUp(language_ES, 0, true) == true)
			{
				playActionSound = true;
				
				if(Localization.prefix != "es")
				{
					PlayerProfile.SetLocalization("es");
					SetupLanguages();
				}
			}
			else if(CheckMouseUp(language_PT, 0, true) == true)
			{
				playActionSound = true;
				
				if(Localization.prefix != "pt")
				{
					PlayerProfile.SetLocalization("pt");
					SetupLanguages();
				}
			}
			
			ReleaseButton(playActionSound);
		}
	}
}
