/*
 * Runs the map screen's pause, exit and title-screen panels and the press, release and bounce-back
 * feedback on its buttons. On press, CheckMouseDown hands the button to SelectButton, which
 * records it in buttonID and buttonDown and squashes it. On release, CheckMouseUp accepts the
 * click only if the pointer is still over that same object, and ReleaseButton hands the transform
 * to bounceBack. UpdateBounceBack then springs it back to full size over about 1.25 seconds.
 * UpdateExitGame joins these steps for the exit dialog and returns to the title screen or quits
 * after a short delay.
 */
using UnityEngine;

public partial class MapButtons : MonoBehaviour
{
	public enum GameState
	{
		None,
		Default,
		MapBlocker,
		MapBlocker2,
		NextClue,
		ClueDiscovered,
		ThoughtBubble,
		SpeechBubble,
		PreGame,
		PreGame2,
		BuyBooster,
		Pause,
		Exiting,
		AllFound,
		TitleScreen,
		Currency,
		Settings,
		Legal,
		Languages,
		Info,
		SupportCode,
		BuyLives,
		HelpFriends,
		ResetGame,
		FacebookPrompt,
		BuyLives2,
		BuySpecial,
		ExitGame,
		WatchVideos,
		Searching1,
		Searching2
	}

	void EnablePause(bool result)
	{
		if (result)
		{
			pause.SetActive(true);
			default_Pause.gameObject.SetActive(false);
			pause_Return.gameObject.SetActive(true);
			// The button component is disabled and its first child's renderer shown exactly when
			// the volume is above zero; at zero the two swap.
			if (PlayerProfile.musicVolume > 0) {
				pause_Music.enabled = false;
				pause_Music.transform.GetChild (0).gameObject.renderer.enabled = true;
			} else {
				pause_Music.enabled = true;
				pause_Music.transform.GetChild (0).gameObject.renderer.enabled = false;
			}
			if (PlayerProfile.soundVolume > 0) {
				pause_Sound.enabled = false;
				pause_Sound.transform.GetChild (0).gameObject.renderer.enabled = true;
			} else {
				pause_Sound.enabled = true;
				pause_Sound.transform.GetChild (0).gameObject.renderer.enabled = false;
			}
			pause_Exit.GetComponent<BouncePopAnimation> ().StartAnimation ();
			pause_Music.transform.parent.gameObject.GetComponent<BouncePopAnimationLossy> ().StartAnimation ();
			pause_Sound.transform.parent.gameObject.GetComponent<BouncePopAnimationLossy> ().StartAnimation ();
			darkenBackground.FadeIn (true);
		}
		else
		{
			// Hiding only animates the three buttons out; the pause object stays active and the
			// background is not faded here.
			pause_Exit.GetComponent<BouncePopAnimation>().AnimateHide();
			pause_Music.transform.parent.gameObject.GetComponent<BouncePopAnimationLossy>().AnimateHide();
			pause_Sound.transform.parent.gameObject.GetComponent<BouncePopAnimationLossy>().AnimateHide();

			pause_Return.gameObject.SetActive(false);
			default_Pause.gameObject.SetActive(true);
		}
	}

	void EnableExiting(bool result)
	{
		if (result) {
			darkenBackground.FadeIn (false);
		}

	}

	void EnableTitleScreen(bool result)
	{
		// The background fades out whether the title screen is being shown or hidden.
		darkenBackground.FadeIn (false);
		if (result) {
			// Within this branch result is true, so the map is deactivated, the title screen
			// activated and each sub-panel closed.
			map.SetActive(!result);
			titleScreen.SetActive(result);
			EnableSettings(false);
			EnableInfo(false);
			
			EnableLanguages(false);
			
			EnableLegal(false);
			EnableSupportCode(false);
		}
	}

	void CheckMouseDown(Renderer button, int margin = 0)
	{
		if (UI.IsMouseOverButton(button, margin))
		{
			SelectButton(button);
		}
	}
	
	bool CheckMouseUp(Renderer button, int margin = 0, bool playSound = true)
	{
		// A click counts only if the pointer is still over the button (class margin plus the extra
		// margin) and it is the same object SelectButton recorded, so pressing one button and
		// releasing over another returns false.
		bool result = (UI.IsMouseOverButton(button, this.margin+margin) && button.gameObject.GetInstanceID() == buttonID);
		
		if (result)
		{
			// nextClick only moves forward, to 0.125 seconds from now when that is later than its
			// stored value.
			if (Time.time+0.125f > nextClick)
			{
				nextClick = Time.time+0.125f;
			}
			
			if (button != null && playSound)
			{
				// The sound component is looked for on the parent first and then on the button
				// itself.
				UIButtonSound sound = button.transform.parent.GetComponent<UIButtonSound>();
				if (sound == null)
				{
					sound = button.transform.GetComponent<UIButtonSound>();
				}
				if (UISoundManager.Instance != null)
				{
					UISoundManager.Instance.PlayActionSound(sound);
				}
				
			}
		}
		
		return result;
	}

	public void BoughtSpike()
	{
		// The display is refreshed before the state changes.
		RefreshDefault();
		SetState (GameState.Default);
	}

	public void RefreshDefault()
	{
		default_SpikeIcon.SetActive (PlayerProfile.itemSpike > 0);
		default_nLives.SetString (string.Empty + PlayerProfile.nLives);

		CheckTimers ();

		default_PremiumCurrencyText.text = string.Empty + Localization.Get(PlayerProfile.premiumCurrency);
	}


	void SelectButton(Renderer button)
	{
		// Inactive buttons are ignored, so hidden buttons cannot be pressed.
		if (button.gameObject.activeInHierarchy)
		{
			// A button that was already held gets its scale restored before the new one is
			// recorded.
			if (buttonDown != null)
			{
				buttonDown.localScale = Vector3.one;
			}

			isButtonDown = true;

			buttonID = button.gameObject.GetInstanceID();
			
			buttonDown = button.transform;

			// If the new button is still bouncing, it is dropped from the bounce so
			// UpdateBounceBack does not overwrite its pressed scale.
			if (this.buttonDown == bounceBack)
			{
				bounceBack = null;
			}

			// The pressed look shrinks x and z to 80% and leaves y at 1.
			buttonDown.localScale = new Vector3(0.8f, 1f, 0.8f);

			UIButtonSound sound = button.transform.parent.GetComponent<UIButtonSound>();
			if (UISoundManager.Instance != null)
			{
				UISoundManager.Instance.PlayDownSound(sound);
			}
		}
	}
	
	void ReleaseButton(bool playActionSound = false, bool stopSound = false)
	{
		if (buttonDown != null)
		{
			// Any earlier bounce is cut short and reset to full scale, since only one transform
			// bounces at a time.
			if (this.bounceBack != null)
			{
				bounceBack.localScale = Vector3.one;
			}

			UIButtonSound sound = buttonDown.parent.GetComponent<UIButtonSound>();

			if (UISoundManager.Instance != null && !stopSound)
			{
				if (playActionSound)
				{
					UISoundManager.Instance.PlayActionSound(sound);
				}
				else
				{
					UISoundManager.Instance.PlayReleaseSound(sound);
				}
			}

			// The released button becomes the bouncing one, timed from this moment.
			startBounceBack = Time.time;
			bounceBack = buttonDown;

			buttonDown = null;
		}

		isButtonDown = false;
	}

	
	void UpdateBounceBack()
	{
		if (bounceBack != null)
		{
			float frequency = UI.bounceBack_frequency;
			float amplitude = UI.bounceBack_amplitude;
			float lambda = UI.bounceBack_lambda;
			
			float time = Time.time-startBounceBack;
			
			// Damped cosine: 1 − A·cos(f·t)·exp(−t²/λ²). At t = 0 with amplitude 0.2 this gives
			// 0.8, the pressed size, and the Gaussian factor pulls the swing toward 1 as t grows.
			float scaleX = 1f - amplitude * Mathf.Cos(frequency*time) * Mathf.Exp (-Mathf.Pow(time,2f)/Mathf.Pow(lambda, 2));
			
			bounceBack.localScale = new Vector3(scaleX, scaleX, scaleX);
			
			// After 1.25 seconds the scale snaps to exactly one and the bounce ends.
			if (time > 1.25f)
			{
				this.bounceBack.localScale = Vector3.one;
				this.bounceBack = null;
			}
		}
	}

	public void EnableExitGame(bool result)
	{
		if (result) {
			exitGame.gameObject.SetActive (true);
			exitGame.gameObject.GetComponent<BouncePopAnimationLossy> (). StartAnimation();
			exitGame_title.text = Localization.Get("exit_game");
			// The text is rebuilt after its string is replaced.
			exitGame_title.RebuildText(false);
			darkenBackground.FadeIn (true);
		} else if (exitGame.gameObject.activeInHierarchy) {
			exitGame.gameObject.GetComponent<BouncePopAnimationLossy> (). AnimateHide();
		}
	}

	public void UpdateExitGame()
	{
		// Escape does not return early, so mouse handling still runs in the same frame.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			SetState (GameState.TitleScreen);
		}
		
		if (Input.GetMouseButtonDown(0))
		{
			CheckMouseDown(exitGame_yes);
			CheckMouseDown(exitGame_no);
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			bool playActionSound = false;

			if (CheckMouseUp(exitGame_yes)) {
				// The state is cleared first, then QuitGame runs 0.35 seconds later through Invoke
				// by name, so renaming QuitGame would silently stop the quit.
				SetState(GameState.None);
				Invoke("QuitGame", 0.35f);
			} else if (CheckMouseUp(exitGame_no)) {
				SetState (GameState.TitleScreen);
			}

			// playActionSound is always false here, so a release sound plays.
			ReleaseButton(playActionSound);
		}
	}

	void QuitGame()
	{
		Application.Quit();
	}
}
