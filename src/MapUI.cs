/*
 * Runs the map screen's overlay UI as a small state machine: gameState picks which Update_ handler
 * runs, and the Enable methods switch states while showing or hiding the pause menu, popup and
 * exit confirmation. Each button works on press then release: a mouse-down over a button stores
 * its instance ID, and the action fires on mouse-up only if the pointer is still over that same
 * button within margin. Every Enable call pushes nextClick 0.25 seconds ahead, and Update runs no
 * handler until then, so the click that opens a panel cannot also act on it. prevState holds one
 * earlier state, which closing a panel restores.
 */
using UnityEngine;

public class MapUI : MonoBehaviour {

    /// <summary>
    /// Disabled while the popup is open and re-enabled when it closes.
    /// </summary>
    public DummyMap dummyMap;

    public Transform pauseMenu;
    public Renderer pauseButton;
    public Renderer pause_soundButton;
    public Renderer pause_musicButton;
    public Renderer pause_exitButton;
    public Renderer pause_backButton;

    public Transform popupMenu;
    public Renderer popup_yesButton;
    public Renderer popup_noButton;
    public Renderer popup_backButton;
    public TextMesh popup_title;
    public TextMesh popup_description;

    public Transform exitGame;
    public Renderer exitGame_yesButton;
    public Renderer exitGame_noButton;
    public TextMesh exitGame_title;

    /// <summary>
    /// Faded in and out by EnablePopup.
    /// </summary>
    public VertexColorFade pause_darkenBackground;

    /// <summary>
    /// Only the handler for the current phase runs in a frame.
    /// </summary>
    public enum GamePhase { Default, PauseMenu, Popup, ExitGame };
    public GamePhase gameState = GamePhase.Default;
    /// <summary>
    /// A single saved state, not a stack: opening another panel overwrites it, except when the exit
    /// confirmation opens from Popup.
    /// </summary>
    private GamePhase prevState = GamePhase.Default;

    /// <summary>
    /// Time before which Update ignores all input.
    /// </summary>
    private float nextClick = 0;
    /// <summary>
    /// Transform scaled down by SelectButton and restored by ReleaseButton; it is not cleared on
    /// release.
    /// </summary>
    private Transform buttonDown = null;

    /// <summary>
    /// Instance ID of the pressed button, or -1 when there is none, so a release only counts on the
    /// button that received the press.
    /// </summary>
    private int buttonID = -1;
    /// <summary>
    /// Extra tolerance passed to UI.IsMouseOverButton on release, scaled once in Start.
    /// </summary>
    private int margin = 40;

    void Start()
    {
        // Example: if UI.GetUIScale() returns 1.5, margin becomes 60.
        margin = Mathf.RoundToInt(margin * UI.GetUIScale());
    }

    void Update () {
        // Editor-only shortcut that switches localization to "de" when L is pressed.
        if (Input.GetKeyDown("l") && Application.isEditor)
        {
            PlayerProfile.SetLocalization("de");
        }

        // Gate set by the Enable methods, so input is skipped for 0.25 seconds after any panel
        // change.
        if (Time.time > nextClick)
        {
            switch (gameState)
            {
                case GamePhase.Default:
                    Update_Default();
                    break;
                case GamePhase.PauseMenu:
                    Update_PauseMenu();
                    break;
                case GamePhase.Popup:
                    Update_Popup();
                    break;
                case GamePhase.ExitGame:
                    Update_ExitGame();
                    break;
            }
        }
    }

    /// <summary>
    /// Opens (true) or closes (false) the pause menu, saving gameState in prevState on open and
    /// restoring it on close. For the sound and music buttons it animates the button itself when
    /// the volume is zero or less and its first child otherwise. This matches the renderer that
    /// ToggleSound and ToggleMusic leave visible.
    /// </summary>
    public void EnablePauseMenu(bool result)
    {
        if (result)
        {
            prevState = gameState;
            gameState = GamePhase.PauseMenu;

            pauseMenu.gameObject.SetActive(true);
            pauseButton.gameObject.SetActive(false);

            pause_exitButton.GetComponent<BouncePopAnimation>().StartAnimation();

            if (PlayerProfile.musicVolume <= 0)
                pause_musicButton.GetComponent<BouncePopAnimation>().StartAnimation();
            else
                pause_musicButton.transform.GetChild(0).gameObject.GetComponent<BouncePopAnimation>().StartAnimation();

            if (PlayerProfile.soundVolume <= 0)
                pause_soundButton.GetComponent<BouncePopAnimation>().StartAnimation();
            else
                pause_soundButton.transform.GetChild(0).gameObject.GetComponent<BouncePopAnimation>().StartAnimation();

            pause_exitButton.gameObject.SetActive(true);
            pause_musicButton.gameObject.SetActive(true);
            pause_soundButton.gameObject.SetActive(true);
        }
        else
        {
            gameState = prevState;

            pauseMenu.gameObject.SetActive(false);
            pauseButton.gameObject.SetActive(true);
            
            pause_exitButton.GetComponent<BouncePopAnimation>().AnimateHide();

            if (PlayerProfile.musicVolume <= 0)
                pause_musicButton.GetComponent<BouncePopAnimation>().AnimateHide();
            else
                pause_musicButton.transform.GetChild(0).gameObject.GetComponent<BouncePopAnimation>().AnimateHide();

            if (PlayerProfile.soundVolume <= 0)
                pause_soundButton.GetComponent<BouncePopAnimation>().AnimateHide();
            else
                pause_soundButton.transform.GetChild(0).gameObject.GetComponent<BouncePopAnimation>().AnimateHide();
        }

        nextClick = Time.time + 0.25f;
    }

    /// <summary>
    /// Opens or closes the popup, saving and restoring gameState as EnablePauseMenu does, turning
    /// off dummyMap and darkening the background while open.
    /// </summary>
    public void EnablePopup(bool result)
    {
        if (result)
        {
            prevState = gameState;
            gameState = GamePhase.Popup;

            popupMenu.gameObject.SetActive(true);
            dummyMap.enabled = false;

            popupMenu.gameObject.GetComponent<BouncePopAnimationLossy>().StartAnimation();
            popup_title.gameObject.SetActive(true);
            popup_description.gameObject.SetActive(true);
            pause_darkenBackground.FadeIn(true);
        }
        else
        {
            gameState = prevState;
            
            popupMenu.gameObject.SetActive(false);
            dummyMap.enabled = true;

            popupMenu.gameObject.GetComponent<BouncePopAnimationLossy>().AnimateHide();
            pause_darkenBackground.FadeIn(false);
        }

        nextClick = Time.time + 0.25f;
    }

    public void EnableExitGame(bool result)
    {
        if (result)
        {
            // When opened from Popup, prevState keeps the state saved before the popup, so closing
            // returns there rather than to Popup.
            if (gameState != GamePhase.Popup) 
                prevState = gameState;

            gameState = GamePhase.ExitGame;

            exitGame.gameObject.SetActive(true);
            exitGame.gameObject.GetComponent<BouncePopAnimationLossy>().StartAnimation();
            // The title is fetched through Localization each time the panel opens, so it follows
            // the current language.
            UI.SetText(exitGame_title, Localization.Get("exit_game"));
        }
        else
        {
            gameState = prevState;
            exitGame.gameObject.GetComponent<BouncePopAnimationLossy>().AnimateHide();
        }

        nextClick = Time.time + 0.25f;
    }

    void Update_Default()
    {
        // Escape opens the pause menu here, while Update_PauseMenu treats Escape as quitting to
        // the main menu.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            EnablePauseMenu(true);
        }

        // touch logic
        if (Input.GetMouseButtonDown(0) && UI.IsMouseOverButton(pauseButton))
        {
            SelectButton(pauseButton);
        }
        // The action fires only if the pointer is within margin of the pause button and that
        // button was the one pressed. ReleaseButton runs on every release, so a press that drifts
        // away is cancelled.
        if (Input.GetMouseButtonUp(0))
        {
            if (UI.IsMouseOverButton(pauseButton, margin) && pauseButton.gameObject.GetInstanceID() == buttonID)
               EnablePauseMenu(true);

            ReleaseButton();
        }
    }

    void Update_ExitGame()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape here quits at once, without the 0.55 second delay the yes button uses.
            QuitGame();
        }

        // touch logic
        if (Input.GetMouseButtonDown(0))
        {
            if (UI.IsMouseOverButton(exitGame_yesButton))
                SelectButton(exitGame_yesButton);
            else if (UI.IsMouseOverButton(exitGame_noButton))
                SelectButton(exitGame_noButton);
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (UI.IsMouseOverButton(exitGame_yesButton, margin) && exitGame_yesButton.gameObject.GetInstanceID() == buttonID)
            {
                EnableExitGame(false);
                // QuitGame is invoked by name, so renaming it would break this call without a
                // compile error. The delay lets the hide animation started just above run before
                // the scene changes.
                Invoke("QuitGame",0.55f);
            }
            else if (UI.IsMouseOverButton(exitGame_noButton, margin) && exitGame_noButton.gameObject.GetInstanceID() == buttonID)
            {
               EnableExitGame(false);
            }

            ReleaseButton();
        }
    }

    /// <summary>
    /// Marks a button as pressed by storing its instance ID and squashing its X and Z scale to 0.8.
    /// </summary>
    void SelectButton(Renderer button)
    {
        buttonID = button.gameObject.GetInstanceID();
        buttonDown = button.transform;
        buttonDown.localScale = new Vector3(0.8f, 1, 0.8f);
    }

    /// <summary>
    /// Restores the last pressed transform to unit scale and sets buttonID to -1 so no later
    /// release matches.
    /// </summary>
    void ReleaseButton()
    {
        if (buttonDown != null)
            buttonDown.localScale = new Vector3(1, 1, 1);
        buttonID = -1;
    }

    void Update_PauseMenu()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            QuitGame();
        }

        // touch logic
        if (Input.GetMouseButtonDown(0))
        {
            // If buttons overlap, the first match in the order back, sound, music, exit wins.
            if (UI.IsMouseOverButton(pause_backButton))
                SelectButton(pause_backButton);
            else if (UI.IsMouseOverButton(pause_soundButton))
                SelectButton(pause_soundButton);
            else if (UI.IsMouseOverButton(pause_musicButton))
                SelectButton(pause_musicButton);
            else if (UI.IsMouseOverButton(pause_exitButton))
                SelectButton(pause_exitButton);
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (UI.IsMouseOverButton(pause_backButton, margin) && pause_backButton.gameObject.GetInstanceID() == buttonID)
            {
                EnablePauseMenu(false);
            }
            else if (UI.IsMouseOverButton(pause_soundButton, margin) && pause_soundButton.gameObject.GetInstanceID() == buttonID)
            {
                ToggleSound();
            }
            else if (UI.IsMouseOverButton(pause_musicButton, margin) && pause_musicButton.gameObject.GetInstanceID() == buttonID)
            {
                ToggleMusic();
            }
            else if (UI.IsMouseOverButton(pause_exitButton, margin) && pause_exitButton.gameObject.GetInstanceID() == buttonID)
            {
                QuitGame();
            }

            ReleaseButton();
        }
    }

    void Update_Popup()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            EnablePopup(false);
        }

        // touch logic
        if (Input.GetMouseButtonDown(0))
        {
           // Sets buttonID directly instead of calling SelectButton, so popup buttons get no
           // pressed scale. ReleaseButton still resets whichever transform SelectButton last
           // stored.
           if (UI.IsMouseOverButton(popup_backButton))
                buttonID = popup_backButton.gameObject.GetInstanceID();
            else if (UI.IsMouseOverButton(popup_yesButton))
                buttonID = popup_yesButton.gameObject.GetInstanceID();
            else if (UI.IsMouseOverButton(popup_noButton))
                buttonID = popup_noButton.gameObject.GetInstanceID();
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (UI.IsMouseOverButton(popup_backButton, margin) && popup_backButton.gameObject.GetInstanceID() == buttonID)
            {
                EnablePopup(false);
            }
            else if (UI.IsMouseOverButton(popup_yesButton, margin) && popup_yesButton.gameObject.GetInstanceID() == buttonID)            
            {
                EnablePopup(false);
                // Yes closes the popup and leaves for the main menu after 0.55 seconds.
                Invoke("QuitGame", 0.55f);
            }
            else if (UI.IsMouseOverButton(popup_noButton, margin) && popup_noButton.gameObject.GetInstanceID() == buttonID)
            {
                EnablePopup(false);
            }

            ReleaseButton();
        }
    }

    void QuitGame()
    {
        // Loads the scene named MainMenu; it is also reached through Invoke by name.
        Application.LoadLevel("MainMenu");
    }

    /// <summary>
    /// Uses the enabled flag of the button's own renderer as the current state. When that renderer
    /// is enabled, this hides it, shows the first child's renderer and sets volume 1; otherwise it
    /// does the reverse and sets volume 0. State is read from the renderers, not from
    /// PlayerProfile, so the two must agree when the menu opens.
    /// </summary>
    void ToggleSound()
    {
        // sound on
        if (pause_soundButton.enabled)
        {
            pause_soundButton.enabled = false;
            pause_soundButton.transform.GetChild(0).gameObject.renderer.enabled = true;
            PlayerProfile.SetSoundVolume(1);
        }

        // sound off
        else
        {
            pause_soundButton.enabled = true;
            pause_soundButton.transform.GetChild(0).gameObject.renderer.enabled = false;
            PlayerProfile.SetSoundVolume(0);
        }

    }
     
     /// <summary>
     /// Same scheme as ToggleSound, applied to the music button and PlayerProfile.SetMusicVolume.
     /// </summary>
     void ToggleMusic()
    {
        // sound on
        if (pause_musicButton.enabled)
        {
            pause_musicButton.enabled = false;
             pause_musicButton.transform.GetChild(0).gameObject.renderer.enabled = true;
             PlayerProfile.SetMusicVolume(1);
        }

        // sound off
        else
        {
            pause_musicButton.enabled = true;
            pause_musicButton.transform.GetChild(0).gameObject.renderer.enabled = false;
            PlayerProfile.SetMusicVolume(0);
        }
    }

    /// <summary>
    /// Closes the pause menu before opening the exit confirmation, so gameState has already been
    /// restored from prevState when EnableExitGame saves it.
    /// </summary>
    void ExitLevel()
    {
        EnablePauseMenu(false);
        EnableExitGame(true);
    }
}
