/*
 * Runs the map scene's settings, support-code, lives, special-offer, reset and booster-purchase
 * popups. Each Update* method handles one GameState per frame: it polls Escape and the left mouse
 * button, CheckMouseDown records presses, CheckMouseUp picks the button that acts on release, and
 * ReleaseButton is told whether one did. A support code goes to the server in a coroutine;
 * RequestRefundSuccess either applies the reward at once or makes a second validation request, and
 * ValidateRefundSuccess or GetConnectionInfo clears isCodeSubmitted, which stops the "connecting"
 * dots. Rewards and purchases write into PlayerProfile, and a level unlock sets
 * isMapReloadRequired so that closing the support popup reloads the map scene.
 */
using UnityEngine;
using ServerNamespace;

public partial class MapButtons : MonoBehaviour
{
    /// <summary>
    /// Marks the current language in the settings list. Child 0 of the button matching
    /// Localization.prefix is activated and child 0 of the other five is deactivated, so one
    /// language shows as selected. A prefix matching no case leaves all six as they were.
    /// </summary>
    private void SetupLanguages()
	{
		switch (Localization.prefix)
		{
			case "en":
				language_US.transform.GetChild(0).gameObject.SetActive(true);
				language_FR.transform.GetChild(0).gameObject.SetActive(false);
                language_IT.transform.GetChild(0).gameObject.SetActive(false);
                language_DE.transform.GetChild(0).gameObject.SetActive(false);
                language_ES.transform.GetChild(0).gameObject.SetActive(false);
                language_PT.transform.GetChild(0).gameObject.SetActive(false);
				break;
			case "fr":
				language_US.transform.GetChild(0).gameObject.SetActive(false);
				language_FR.transform.GetChild(0).gameObject.SetActive(true);
                language_IT.transform.GetChild(0).gameObject.SetActive(false);
                language_DE.transform.GetChild(0).gameObject.SetActive(false);
                language_ES.transform.GetChild(0).gameObject.SetActive(false);
                language_PT.transform.GetChild(0).gameObject.SetActive(false);
				break;
            case "it":
                language_US.transform.GetChild(0).gameObject.SetActive(false);
                language_FR.transform.GetChild(0).gameObject.SetActive(false);
                language_IT.transform.GetChild(0).gameObject.SetActive(true);
                language_DE.transform.GetChild(0).gameObject.SetActive(false);
                language_ES.transform.GetChild(0).gameObject.SetActive(false);
                language_PT.transform.GetChild(0).gameObject.SetActive(false);
				break;
            case "de":
                language_US.transform.GetChild(0).gameObject.SetActive(false);
                language_FR.transform.GetChild(0).gameObject.SetActive(false);
                language_IT.transform.GetChild(0).gameObject.SetActive(false);
                language_DE.transform.GetChild(0).gameObject.SetActive(true);
                language_ES.transform.GetChild(0).gameObject.SetActive(false);
                language_PT.transform.GetChild(0).gameObject.SetActive(false);
                break;
            case "es":
                language_US.transform.GetChild(0).gameObject.SetActive(false);
                language_FR.transform.GetChild(0).gameObject.SetActive(false);
                language_IT.transform.GetChild(0).gameObject.SetActive(false);
                language_DE.transform.GetChild(0).gameObject.SetActive(false);
                language_ES.transform.GetChild(0).gameObject.SetActive(true);
                language_PT.transform.GetChild(0).gameObject.SetActive(false);
                break;
            case "pt":
                language_US.transform.GetChild(0).gameObject.SetActive(false);
                language_FR.transform.GetChild(0).gameObject.SetActive(false);
                language_IT.transform.GetChild(0).gameObject.SetActive(false);
                language_DE.transform.GetChild(0).gameObject.SetActive(false);
                language_ES.transform.GetChild(0).gameObject.SetActive(false);
                language_PT.transform.GetChild(0).gameObject.SetActive(true);
                break;
		}
		
		// Localize runs after the markers are set, whichever prefix matched, including none.
		Localize();
	}
    /// <summary>
    /// Handles the info popup each frame. Escape and the close button both go back to Settings.
    /// </summary>
    private void UpdateInfo()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SetState(GameState.Settings);
        }

        // A press is only recorded here. The close action runs in the release branch below, when
        // CheckMouseUp reports the close button.
        if (Input.GetMouseButtonDown(0))
        {
            CheckMouseDown(info_Close, 0);
        }

        if (Input.GetMouseButtonUp(0))
        {
            bool released = false;
            if (CheckMouseUp(info_Close, 0, true))
            {
                SetState(GameState.Settings);
                released = true;
            }
            // ReleaseButton runs on every mouse-up, with released saying whether any button acted.
            ReleaseButton(released);
        }
    }
    /// <summary>
    /// Handles the support-code popup each frame in three steps: dim or undim Submit to match the
    /// typed text, handle input, then animate the connecting dots while a request is pending.
    /// </summary>
    private void UpdateSupportCode()
    {
        #region Enable/Disable Submit
        // isSupportCodeSubmitEnabled makes the alpha change run only when the text switches
        // between empty and non-empty, not every frame. Submit is drawn at alpha 1 when text
        // exists and 0.5 when it is empty.
        if (isSupportCodeSubmitEnabled == false && supportCodeClass.str.Length > 0)
        {
            isSupportCodeSubmitEnabled = true;
            UI.RecursiveSetVertexAlpha(supportCode_Submit.transform, 1f);
            // Color is a struct, so the copy's alpha is changed and the copy is assigned back to
            // the text.
            Color currColor = supportCode_SubmitText.color;
            currColor.a = 1f;
            supportCode_SubmitText.color = currColor;
        }
        else if (isSupportCodeSubmitEnabled == true && supportCodeClass.str.Length <= 0)
        {
            isSupportCodeSubmitEnabled = false;
            UI.RecursiveSetVertexAlpha(supportCode_Submit.transform, 0.5f);
            Color currColor = supportCode_SubmitText.color;
            currColor.a = 0.5f;
            supportCode_SubmitText.color = currColor;
        }
        #endregion
        #region Input
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SetState(GameState.Settings);
        }

        if (Input.GetMouseButtonDown(0))
        {
            CheckMouseDown(supportCode_Close, 0);
            // Submit is only pressable while text exists, which matches its dimmed look when
            // empty.
            if (supportCodeClass.str.Length > 0)
                CheckMouseDown(supportCode_Submit, 0);
        }

        if (Input.GetMouseButtonUp(0))
        {
            bool released = false;
            if (CheckMouseUp(supportCode_Close, 0, true))
            {
                // ValidateRefundSuccess sets isMapReloadRequired after it raises progress. Closing
                // then reloads the map scene with firstLoadedGame set instead of going back to
                // Settings, so the map is rebuilt with the new progress.
                if(isMapReloadRequired)
                {
                    firstLoadedGame = true;
                    Application.LoadLevel("map");
                }
                else
                {
                    SetState(GameState.Settings);
                }
                released = true;
            }
            else if (CheckMouseUp(supportCode_Submit, 0, true))
            {
                // The text is checked again on release, since it can be cleared between the press
                // and the release.
                if (supportCodeClass.str.Length > 0)
                {
                    // The submit time holds back the connecting text for 0.35 s. isCodeSubmitted
                    // keeps the dots running until a server callback clears it.
                    supportCodeSubmittedAt = Time.time;
                    isCodeSubmitted = true;
                    // The result lines from any earlier attempt are blanked before the new
                    // request.
                    supportCode_Message1.text = " ";
                    supportCode_Message2.text = " ";
                    // The player's Facebook user ID is sent with the code to identify the account.
                    string playerID = SocialManager.Instance.GetUserID(SocialType.FACEBOOK);
                    string supportCode = supportCodeClass.str;
                    // The request runs as a coroutine and returns at once. Its result arrives
                    // later through RequestRefundSuccess, or through GetConnectionInfo with the
                    // connection and transaction status.
                    StartCoroutine(Server.Connection.RequestRefund(playerID, supportCode, RequestRefundSuccess, GetConnectionInfo));
                    released = true;
                    // The first dot step is due one pipDelta after submission.
                    nextPip = Time.time + pipDelta;
                }
            }
            ReleaseButton(released);
        }
        #endregion
        #region Pip Animation
        // The suffix is built from nPip before the counter advances, so a new count shows on the
        // next frame. Example: with nPip 2 the text ends in "..". Once Time.time passes nextPip it
        // becomes 3, then 4 wraps to 0, which gives no dots.
        if (isCodeSubmitted && Time.time > supportCodeSubmittedAt + 0.35f)
        {
            string pip = string.Empty;
            switch (nPip)
            {
                case 1: pip = "."; break;
                case 2: pip = ".."; break;
                case 3: pip = "..."; break;
            }

            if (Time.time > nextPip)
            {
                nextPip = Time.time + pipDelta;
                nPip++;

                if (nPip > 3)
                    nPip = 0;
            }
            // The localized connecting text is rebuilt every frame with the current suffix.
            supportCode_Message3.text = Localization.Get("connecting") + pip;
        }
        else if (supportCode_Message3.text.Length > 1)
        {
            // With no request pending, the text is reset to a single space. The length check above
            // 1 means this runs only once, not every frame.
            supportCode_Message3.text = " ";
        }
        #endregion
    }
    /// <summary>
    /// An infinite code is applied at once. Any other code needs a second server request to
    /// validate it, whose success also reaches ValidateRefundSuccess, so the reward is granted only
    /// after that second reply.
    /// </summary>
    private void RequestRefundSuccess(string playerID, string refundCode,  bool infiniteCode, byte resourceType, string value)
    {
        if (infiniteCode)
        {
            ValidateRefundSuccess(resourceType, value);
        }
        else
        {
            StartCoroutine(Server.Connection.ValidateRefund(playerID, refundCode, resourceType, value, ValidateRefundSuccess, GetConnectionInfo));
        }
    }
    /// <summary>
    /// Grants the reward chosen by resourceType: 0 adds currency, 1 unlocks levels up to an index,
    /// 2 reads a key=value command. The result is shown in green rich-text tags. The typed code is
    /// cleared, so the enable/disable step dims Submit on the next update.
    /// </summary>
    private void ValidateRefundSuccess(byte resourceType, string value)
    {
        // Clearing isCodeSubmitted first stops the connecting dots animation.
        isCodeSubmitted = false;
        supportCode_Message1.text = "<color=#00aa00ff>" + Localization.Get("code_accepted") + "</color>";
        supportCodeClass.str = string.Empty;
        int intValue = 0;
        switch (resourceType)
        {
            case 0://CURRENCY
                intValue = int.Parse(value);                // Currency Amount
                PlayerProfile.AddCurrency(intValue);        // Add currency to player
                // A count above 1 uses the got_currency2 key to close the message; 1 or less uses
                // got_currency3. Example: 5 uses got_currency2, 1 uses got_currency3.
                if (intValue > 1)
                    supportCode_Message2.text = "<color=#00aa00ff>" + Localization.Get("got_currency1") + " " + intValue + " " + Localization.Get("got_currency2") + "</color>";
                else
                    supportCode_Message2.text = "<color=#00aa00ff>" + Localization.Get("got_currency1") + " " + intValue + " " + Localization.Get("got_currency3") + "</color>";
                // RefreshDefault runs after the balance changes, as it does after a lives
                // purchase.
                RefreshDefault();
                break;
            case 1://LEVELS
                intValue = int.Parse(value);                // Level Index To Unlock
                supportCode_Message2.text = "<color=#00aa00ff>" + Localization.Get("unlocked_levels") + intValue + "</color>";
                // Progress is only raised, never lowered. Example: with progress 12 and value 8
                // only the message shows. With value 20, progress becomes 20, levels 0 to 19 get 3
                // stars, and the map is marked for reload. A value equal to progress also rewrites
                // the stars.
                if (PlayerProfile.progress <= intValue)
                {
                    isMapReloadRequired = true;
                    PlayerProfile.SetProgress(intValue);                    // Unlock Level
                    for (int i = 0; i < intValue; i++)                      // Setup - Get 3 Stars In All Previous Levels
                        PlayerProfile.SetStarValue(i, 3, 0, true);
                }
                break;
            case 2://INFINITE
                // The value is split at '=' into a key and its argument. Example: "level=15"
                // unlocks up to 15 in the same way as resource type 1.
                string[] components = value.Split(new char[]{'='});
                switch(components[0])
                {
                    case "level":// Unlock Levels Up To The Given Index
                        intValue = int.Parse(components[1]);                              // Level Index To Unlock
                        supportCode_Message2.text = "<color=#00aa00ff>" + Localization.Get("unlocked_levels") + intValue + "</color>";
                        if (PlayerProfile.progress <= intValue)
                        {
                            isMapReloadRequired = true;
                            PlayerProfile.SetProgress(intValue);                                    // Unlock Level
                            for (int i = 0; i < intValue; i++)                                      // Setup - Get 3 Stars In All Previous Levels
                                PlayerProfile.SetStarValue(i, 3, 0, true);
                        }
                        break;
                    // This key only shows a message and grants nothing. A key matching no case
                    // leaves the second line blank.
                    case "candy1_macy1":
                        supportCode_Message2.text = "<color=#00aa00ff><b>;-)</b></color>";
                    break;
                }
                break;
        }
    }
    /// <summary>
    /// Handles the status a server request reports. isCodeSubmitted is cleared for every status, so
    /// the dots stop. The second line's text is no_connection for any status other than Success.
    /// </summary>
    private void GetConnectionInfo(Server.ConnectionStatus connectionStatus, Server.TransactionStatus transactionStatus, string connectionInfo)
    {
        isCodeSubmitted = false;
        string failureMessage = Localization.Get("no_connection");
        switch(connectionStatus)
        {
            case Server.ConnectionStatus.Success:
                failureMessage = " ";
                break;
        }
        // AlreadyExists and CurruptedData show code_failed with the no_connection line. Otherwise,
        // a NotFound transaction shows code_failed alone. Any other combination leaves the lines
        // as they were blanked at submit.
        if (connectionStatus == Server.ConnectionStatus.AlreadyExists || connectionStatus == Server.ConnectionStatus.CurruptedData)
        {
            supportCode_Message1.text = "<color=#ff0000ff>" + Localization.Get("code_failed") + "</color>";
            supportCode_Message2.text = "<color=#ff0000ff>" + failureMessage + "</color>";
        }
        else if (transactionStatus == Server.TransactionStatus.NotFound)
        {
            supportCode_Message1.text = "<color=#ff0000ff>" + Localization.Get("code_failed") + "</color>";
            supportCode_Message2.text = " ";
        }
    }
    /// <summary>
    /// Clears the typed code and runs one update at once, so Submit dims without waiting for the
    /// next frame. That call also polls input for this frame.
    /// </summary>
    void ResetSupportCode()
    {
        supportCodeClass.str = string.Empty;
        UpdateSupportCode();
    }
    /// <summary>
    /// Handles the help-friends popup. Both Close and Help go back to Default. Help also asks
    /// GameManager to validate help requests, which is skipped when there is no GameManager
    /// instance.
    /// </summary>
    private void UpdateHelpFriends()
    {
        #region Input
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SetState(GameState.Default);
        }

        if (Input.GetMouseButtonDown(0))
        {
            CheckMouseDown(helpFriends_Close, 0);
            CheckMouseDown(helpFriends_Help, 0);
        }

        if (Input.GetMouseButtonUp(0))
        {
            bool released = false;
            if (CheckMouseUp(helpFriends_Close, 0, true))
            {
                SetState(GameState.Default);
                released = true;
            }
            else if (CheckMouseUp(helpFriends_Help, 0, true))
            {
                SetState(GameState.Default);
                released = true;
                if (GameManager.Instance != null)
                    GameManager.Instance.ValidateHelpRequests();
            }
            ReleaseButton(released);
        }
        #endregion
    }
    /// <summary>
    /// Handles the buy-lives popup. Leaving with zero lives sets pesterLives and calls ResendPester
    /// to re-arm the lives reminder. Yes buys a refill if the player can afford it, or opens the
    /// currency shop otherwise.
    /// </summary>
    private void UpdateBuyLives()
    {
        #region Input
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape re-arms the reminder only when didPlayerTryToPlay is also set. Close and No
            // check only for zero lives.
            if (didPlayerTryToPlay && PlayerProfile.nLives == 0) 
            {
                PlayerProfile.pesterLives = true;
                PlayerProfile.ResendPester();
            }
            SetState(GameState.Default);
        }

        if (Input.GetMouseButtonDown(0))
        {
            CheckMouseDown(buyLives_Close, 0);
            // The map's premium-currency counter can also be pressed here; it opens the currency
            // shop.
            CheckMouseDown(default_PremiumCurrency, 0);
            CheckMouseDown(buyLives_Yes, 0);
            CheckMouseDown(buyLives_No, 0);
        }

        if (Input.GetMouseButtonUp(0))
        {
            bool released = false;
            if (CheckMouseUp(buyLives_Close, 0, true))
            {
                if (PlayerProfile.nLives == 0)
                {
                    PlayerProfile.pesterLives = true;
                    PlayerProfile.ResendPester();
                }
                SetState(GameState.Default);
                released = true;
            }
            else if (CheckMouseUp(default_PremiumCurrency, 0, true))
            {
                SetState(GameState.Currency);
                released = true;
            }
            else if (CheckMouseUp(buyLives_No, 0, true))
            {
                if (PlayerProfile.nLives == 0)
                {
                    PlayerProfile.pesterLives = true;
                    PlayerProfile.ResendPester();
                }
                SetState(GameState.Default);
                released = true;
            }
            else if (CheckMouseUp(buyLives_Yes, 0, true))
            {
                // Example: with 40 currency and livesCost 30, 30 is deducted and lives are
                // refilled. With 20, nothing is spent and the currency shop opens.
                if (PlayerProfile.premiumCurrency >= livesCost)
                {
                    PlayerProfile.AddCurrency(-livesCost);
                    if (SSRAnalytics.Instance != null)
                        SSRAnalytics.Instance.SendLivesRefilledEvent(PlayerProfile.MAX_LIVES - PlayerProfile.nLives, livesCost);
                    PlayerProfile.RestoreLives();
                    RefreshDefault();
                    // prevState sets the return path. A purchase made from either pre-game screen
                    // goes back to that screen with fadeOutMusic set. From anywhere else it goes
                    // to Default.
                    if(prevState == GameState.PreGame)
                    {
                        fadeOutMusic = true;
                        released = true;
                        SetState(GameState.PreGame);
                    }
                    else if (prevState == GameState.PreGame2)
                    {
                        fadeOutMusic = true;
                        released = true;
                        SetState(GameState.PreGame2);
                    }
                    else
                        SetState(GameState.Default);
                }
                else
                {
                    SetState(GameState.Currency);
                }
                released = true;
            }
            ReleaseButton(released);
        }
        #endregion
    }
    void CancelBuyLives()
    {
    }
    /// <summary>
    /// Handles the second buy-lives popup. It has no No button, and either info button opens
    /// BuySpecial. Escape and Close re-arm the lives reminder on zero lives without checking
    /// didPlayerTryToPlay. Yes works as in UpdateBuyLives.
    /// </summary>
    private void UpdateBuyLives2()
    {
        #region Input
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (PlayerProfile.nLives == 0)
            {
                PlayerProfile.pesterLives = true;
                PlayerProfile.ResendPester();
            }
            SetState(GameState.Default);
        }

        if (Input.GetMouseButtonDown(0))
        {
            CheckMouseDown(buyLives2_Close, 0);
            CheckMouseDown(default_PremiumCurrency, 0);
            CheckMouseDown(buyLives2_Yes, 0);
            CheckMouseDown(buyLives2_Info, 0);
            CheckMouseDown(buyLives2_Info2, 0);
        }

        if (Input.GetMouseButtonUp(0))
        {
            bool released = false;
            if (CheckMouseUp(buyLives2_Close, 0, true))
            {
                if (PlayerProfile.nLives == 0)
                {
                    PlayerProfile.pesterLives = true;
                    PlayerProfile.ResendPester();
                }
                SetState(GameState.Default);
                released = true;
            }
            else if (CheckMouseUp(default_PremiumCurrency, 0, true))
            {
                SetState(GameState.Currency);
                released = true;
            }
            else if (CheckMouseUp(buyLives2_Info, 0, true))
            {
                SetState(GameState.BuySpecial);
                released = true;
            }
            else if (CheckMouseUp(buyLives2_Info2, 0, true))
            {
                SetState(GameState.BuySpecial);
                released = true;
            }
            else if (CheckMouseUp(buyLives2_Yes, 0, true))
            {
                if (PlayerProfile.premiumCurrency >= livesCost)
                {
                    PlayerProfile.AddCurrency(-livesCost);
                    // Any exception from the analytics call is caught and dropped, so lives are
                    // still restored after the currency is spent.
                    try
                    {
                        if (SSRAnalytics.Instance != null)
                            SSRAnalytics.Instance.SendLivesRefilledEvent(PlayerProfile.MAX_LIVES - PlayerProfile.nLives, livesCost);
                    }
                    catch { }
                    PlayerProfile.RestoreLives();
                    RefreshDefault();
                    if (prevState == GameState.PreGame)
                    {
                        fadeOutMusic = true;
                        released = true;
                        SetState(GameState.PreGame);
                    }
                    else if (prevState == GameState.PreGame2)
                    {
                        fadeOutMusic = true;
                        released = true;
                        SetState(GameState.PreGame2);
                    }
                    else
                        SetState(GameState.Default);
                }
                else
                {
                    SetState(GameState.Currency);
                }
                released = true;
            }
            ReleaseButton(released);
        }
        #endregion
    }
    /// <summary>
    /// Handles the special-offer popup. returnToDefault decides where leaving goes: to Default,
    /// clearing the flag so later visits return to BuyLives2, or back to BuyLives2.
    /// </summary>
    private void UpdateBuySpecial()
    {
        #region Input
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (returnToDefault)
            {
                returnToDefault = false;
                SetState(GameState.Default);
            }
            else
                SetState(GameState.BuyLives2);
        }

        if (Input.GetMouseButtonDown(0))
        {
            CheckMouseDown(buySpecial_Close, 0);
            CheckMouseDown(buySpecial_Yes, 0);
        }

        if (Input.GetMouseButtonUp(0))
        {
            bool released = false;
            if (CheckMouseUp(buySpecial_Close, 0, true))
            {
                if (returnToDefault)
                {
                    returnToDefault = false;
                    SetState(GameState.Default);
                }
                else 
                {
                    SetState(GameState.BuyLives2);
                    released = true;
                }
            }
            else if (CheckMouseUp(buySpecial_Yes, 0, true))
            {
                released = true;
                // item chooses the product. A purchase starts only while the player owns none of
                // it (count 0). GameManager.lastItemName is set to the localized name before
                // PerformIAP starts the purchase.
                switch (item)
                {
                    case 0:
                        if (PlayerProfile.itemSpike == 0)
                        {
                            GameManager.Instance.lastItemName = Localization.Get("sidekick_spike");
                            PerformIAP("Sidekick Spike");
                        }
                        break;
                    case 1:
                        if (PlayerProfile.itemWoodstock == 0)
                        {
                            GameManager.Instance.lastItemName = Localization.Get("dr_woodstock");
                            PerformIAP("Dr. Woodstock");
                        }
                        break;
                    case 2:
                        if (PlayerProfile.itemWoodstock == 0)
                        {
                            GameManager.Instance.lastItemName = Localization.Get("dr_woodstock");
                            PerformIAP("Dr. Woodstock");
                        }
                        break;
                }
            }
            ReleaseButton(released);
        }
        #endregion
    }
    /// <summary>
    /// Handles the reset-game confirmation. Close and No go back to Settings. Yes resets the player
    /// profile and reloads the map scene.
    /// </summary>
    private void UpdateResetGame()
    {
        #region Input
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SetState(GameState.Settings);
        }

        if (Input.GetMouseButtonDown(0))
        {
            CheckMouseDown(resetGame_Close, 0);
            CheckMouseDown(resetGame_Yes, 0);
            CheckMouseDown(resetGame_No, 0);
        }

        if (Input.GetMouseButtonUp(0))
        {
            bool released = false;
            if (CheckMouseUp(resetGame_Close, 0, true))
            {
                SetState(GameState.Settings);
                released = true;
            }
            else if (CheckMouseUp(resetGame_No, 0, true))
            {
                SetState(GameState.Settings);
                released = true;
            }
            else if (CheckMouseUp(resetGame_Yes, 0, true))
            {
                // The first-time flags, the far clip plane and the cleared lastPlayedMapIndex are
                // all set before ReloadMap loads the map scene again.
                firstEnteredMap = true;
                firstLoadedGame = true;
                PlayerProfile.ResetGame();
                Camera.main.farClipPlane = 11f;
                lastPlayedMapIndex = -1;
                ReloadMap();
                released = true;
            }
            ReleaseButton(released);
        }
        #endregion
    }
    void ReloadMap()
    {
        Application.LoadLevel("map");
    }
    /// <summary>
    /// Syncs one pre-game panel's booster icons with booster1 to booster3; isPreGame2 picks which
    /// of the two panels. Highlights are set to match the flags in every case. delay is only
    /// compared with zero. With no delay, each icon parent's SineScaleCandyLossy pulse is set to
    /// match its flag. With a delay, pulses are only switched on for selected boosters here.
    /// </summary>
    void SetupBoosters(float delay = 0f)
    {
        if (isPreGame2)
        {
            preGame2_BoosterStripesHighlight.SetActive(PlayerProfile.booster1);
            preGame2_BoosterPoppingHighlight.SetActive(PlayerProfile.booster2);
            preGame2_BoosterSwirlHighlight.SetActive(PlayerProfile.booster3);
        }
        else
        {
            preGame_BoosterStripesHighlight.SetActive(PlayerProfile.booster1);
            preGame_BoosterPoppingHighlight.SetActive(PlayerProfile.booster2);
            preGame_BoosterSwirlHighlight.SetActive(PlayerProfile.booster3);
        }
        if (delay <= 0f)
        {
            if (isPreGame2)
            {
                ((preGame2_BoosterStripes.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = PlayerProfile.booster1;
                ((preGame2_BoosterPopping.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = PlayerProfile.booster2;
                ((preGame2_BoosterSwirl.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = PlayerProfile.booster3;
            }
            else
            {
                ((preGame_BoosterStripes.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = PlayerProfile.booster1;
                ((preGame_BoosterPopping.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = PlayerProfile.booster2;
                ((preGame_BoosterSwirl.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = PlayerProfile.booster3;
            }
        }
        else
        {
            if (isPreGame2)
            {
                if (PlayerProfile.booster1)
                    ((preGame2_BoosterStripes.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = true;
                if (PlayerProfile.booster2)
                    ((preGame2_BoosterPopping.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = true;
                if (PlayerProfile.booster3)
                    ((preGame2_BoosterSwirl.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = true;
            }
            else
            {
                if (PlayerProfile.booster1)
                    ((preGame_BoosterStripes.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = true;
                if (PlayerProfile.booster2)
                    ((preGame_BoosterPopping.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = true;
                if (PlayerProfile.booster3)
                    ((preGame_BoosterSwirl.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = true;
            }
        }
        // Unselected boosters get their pulse disabled and their icon scale reset to one, so an
        // icon stopped partway through a pulse is not left at a changed size.
        if (isPreGame2)
        {
            if (!PlayerProfile.booster1)
            {
                ((preGame2_BoosterStripes.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = false;
                preGame2_BoosterStripes.transform.localScale = Vector3.one;
            }
            if (!PlayerProfile.booster2)
            {
                ((preGame2_BoosterPopping.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = false;
                preGame2_BoosterPopping.transform.localScale = Vector3.one;
            }
            if (!PlayerProfile.booster3)
            {
                ((preGame2_BoosterSwirl.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = false;
                preGame2_BoosterSwirl.transform.localScale = Vector3.one;
            }
        }
        else
        {
            if (!PlayerProfile.booster1)
            {
                ((preGame_BoosterStripes.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = false;
                preGame_BoosterStripes.transform.localScale = Vector3.one;
            }
            if (!PlayerProfile.booster2)
            {
                ((preGame_BoosterPopping.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = false;
                preGame_BoosterPopping.transform.localScale = Vector3.one;
            }
            if (!PlayerProfile.booster3)
            {
                ((preGame_BoosterSwirl.transform.parent).gameObject.GetComponent("SineScaleCandyLossy") as SineScaleCandyLossy).enabled = false;
                preGame_BoosterSwirl.transform.localScale = Vector3.one;
            }
        }
    }
    /// <summary>
    /// Moves the premium-currency icon and its text in z, in both portrait and landscape positions,
    /// then applies the change with UpdateUI. True sets -1.01 and -1.02; false sets -0.9 and
    /// -0.901. The text stays a little further toward negative z than its icon in both cases.
    /// </summary>
    void HighlightCurrency(bool result)
    {
        UIElement uiCurrencyIcon = default_PremiumCurrency.transform.parent.GetComponent<UIElement>();
        if (result)
        {
            uiCurrencyIcon.screenPos.z = -1.01f;
            uiCurrencyIcon.landscapeScreenPos.z = -1.01f;
            uiCurrencyIcon.UpdateUI();

            uiCurrencyIcon = default_PremiumCurrencyText.GetComponent<UIElement>();
            uiCurrencyIcon.screenPos.z = -1.02f;
            uiCurrencyIcon.landscapeScreenPos.z = -1.02f;
            uiCurrencyIcon.UpdateUI();
        }
        else
        {
            uiCurrencyIcon.screenPos.z = -0.9f;
            uiCurrencyIcon.landscapeScreenPos.z = -0.9f;
            uiCurrencyIcon.UpdateUI();

            uiCurrencyIcon = default_PremiumCurrencyText.GetComponent<UIElement>();
            uiCurrencyIcon.screenPos.z = -0.901f;
            uiCurrencyIcon.landscapeScreenPos.z = -0.901f;
            uiCurrencyIcon.UpdateUI();
        }
    }
    /// <summary>
    /// True fills and shows the booster-purchase popup for itemType 1 to 3, with a darkened
    /// background and the currency highlighted. False removes the highlight and hides the popup
    /// only if it is active.
    /// </summary>
    void EnableBuyBooster(bool result)
    {
        HighlightCurrency(result);
        if(result)
        {
            buyBooster_BuyPack.text = Localization.Get("buy_pack_of_3_for");

            darkenBackground.FadeIn(true);
            buyBooster_PremiumCurrencyText.text = "" + Localization.Get(PlayerProfile.premiumCurrency);
            switch (itemType)
            {
                case 1://STRIPES
                    // Title size and line spacing are set per language, separately for each
                    // booster. Languages not listed get 1 and 1.
                    switch (Localization.prefix)
                    {
                        case "de":
                        case "es":
                            buyBooster_Title.characterSize = 0.8f;
                            buyBooster_Title.lineSpacing = 1.4f;
                            break;
                        default:
                            buyBooster_Title.characterSize = 1f;
                            buyBooster_Title.lineSpacing = 1f;
                            break;
                    }
                    buyBooster_Description.text = Localization.Get("striped_desc");
                    buyBooster_Title.text = Localization.Get("striped");
                    // All three boosters show the same boosterPrice. Only the title, the
                    // description and which pack object is active differ.
                    buyBooster_Price.text = "" + boosterPrice;
                    buyBooster_Pack1.SetActive(true);
                    buyBooster_Pack2.SetActive(false);
                    buyBooster_Pack3.SetActive(false);
                    break;
                case 2://POPPING
                    switch (Localization.prefix)
                    {
                        case "fr":
                        case "it":
                            buyBooster_Title.characterSize = 0.8f;
                            buyBooster_Title.lineSpacing = 1.4f;
                            break;
                        case "es":
                            buyBooster_Title.characterSize = 0.75f;
                            buyBooster_Title.lineSpacing = 1.5f;
                            break;
                        default:
                            buyBooster_Title.characterSize = 1f;
                            buyBooster_Title.lineSpacing = 1f;
                            break;
                    }
                    buyBooster_Description.text = Localization.Get("popping_desc");
                    buyBooster_Title.text = Localization.Get("popping");
                    buyBooster_Price.text = "" + boosterPrice;
                    buyBooster_Pack1.SetActive(false);
                    buyBooster_Pack2.SetActive(true);
                    buyBooster_Pack3.SetActive(false);
                    break;
                case 3://RAINBOW SWIRL
                    switch (Localization.prefix)
                    {
                        case "fr":
                            buyBooster_Title.characterSize = 0.7f;
                            buyBooster_Title.lineSpacing = 1.7f;
                            break;
                        case "de":
                            buyBooster_Title.characterSize = 0.8f;
                            buyBooster_Title.lineSpacing = 1.4f;
                            break;
                        default:
                            buyBooster_Title.characterSize = 1f;
                            buyBooster_Title.lineSpacing = 1f;
                            break;
                    }
                    buyBooster_Description.text = Localization.Get("rainbow_swirl_desc");
                    buyBooster_Title.text = Localization.Get("rainbow_swirl");
                    buyBooster_Price.text = "" + boosterPrice;
                    buyBooster_Pack1.SetActive(false);
                    buyBooster_Pack2.SetActive(false);
                    buyBooster_Pack3.SetActive(true);
                    break;
            }
            UIElement uiBoosterTitle = buyBooster_Title.GetComponent<UIElement>();
            // A title containing a newline counts as two lines and gets marginY 348; a single line
            // gets 331. isInPosition is cleared before UpdateUI so the new margin is applied.
            if (buyBooster_Title.text.Split(new char[] { '\n' }).Length > 1)
            {
                uiBoosterTitle.marginY = 348;
                uiBoosterTitle.landscapeMarginY = 348;
            }
            else
            {
                uiBoosterTitle.marginY = 331;
                uiBoosterTitle.landscapeMarginY = 331;
            }
            uiBoosterTitle.isInPosition = false;
            uiBoosterTitle.UpdateUI();
            // Both texts are rebuilt after their size, spacing and content change.
            buyBooster_Title.RebuildText();
            buyBooster_Price.RebuildText();
        }

        if (result)
        {
            // The pop-in animation starts 0.25 s later through Invoke, after the background fade
            // has begun.
            buyBooster.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
        }
        else
        {
            // The hide animation runs only when the popup is active in the hierarchy.
            if (buyBooster.activeInHierarchy)
                buyBooster.GetComponent<BouncePopAnimationLossy>().AnimateHide();
        }
    }
}
