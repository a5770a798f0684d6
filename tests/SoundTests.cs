/*
 * Plays sounds through FakeSoundUI, UISoundManager, FXSoundManager, FXSound and UIButtonSound, and
 * checks what the host recorded: each sound's clip, start time and source. Played lists the clips
 * in the order they were played.
 */
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>The sound managers under GameManager, and the sound test screen.</summary>
public class SoundTests : GameTest
{
	string[] Played() { return Host.Sounds.Select(s => s.clip).ToArray(); }

	[Fact]
	public void FakeSoundUIButtonsPlayTheirEffectsAndItListsEverySound()
	{
		StartScene("FakeSoundUI");
		Run("gui Play Chili");
		Run("gui Play Choco Layour");
		Run("gui Play Egg Fall");
		Assert.Equal(new[] { "pu_chili", "pu_choco_layour", "pu_ingredient_drop" }, Played());

		FakeSoundUI ui = Host.Find("FakeSoundUI").GetComponent<FakeSoundUI>();
		Assert.Equal(Scenes.FxSounds, ui.m_existingFXSounds);
		Assert.Equal(Scenes.UiSounds, ui.m_existingUISounds);
	}

	[Fact]
	public void PlaySoundDelaysTakesChannelsByPriorityAndSkipsWhatItCannotPlay()
	{
		StartScene("FakeSoundUI");
		float now = Time.time;
		for (int i = 0; i < 3; i++) UISoundManager.Instance.PlaySound("pu_collection", 0.6f + 0.3f * i, -1);
		// Delays of 0.6, 0.9 and 1.2 seconds set each start time from now, and each sound gets its
		// own source.
		Assert.Equal(new[] { 0.6, 0.9, 1.2 }, Host.Sounds.Select(s => System.Math.Round(s.time - now, 3)));
		Assert.Equal(3, Host.Sounds.Select(s => s.source).Distinct().Count());

		FXSoundManager fx = FXSoundManager.Instance;
		for (int i = 0; i < 4; i++) fx.PlaySound("pu_cookie", 0f, 1);
		// With four sources busy at priority 1, a priority-0 sound is dropped while a priority-2
		// one takes a channel, leaving four playing.
		fx.PlaySound("pu_snowflake", 0f, 0);
		Assert.DoesNotContain("pu_snowflake", Played());
		fx.PlaySound("pu_choco_layour", 0f, 2);
		Assert.Equal("pu_choco_layour", Played().Last());
		Assert.Equal(4, fx.GetComponentsInChildren<AudioSource>().Count(a => a.isPlaying));

		fx.PlaySound("pu_unknown");
		Assert.Contains("warning: FXSoundManager: no sound named pu_unknown", Host.Log);

		Run("wait 1.5");
		PlayerProfile.SetSoundVolume(0);
		fx.PlaySound("pu_cookie");
		UISoundManager.Instance.PlaySound("ui_dialogue_open");
		// The eight recorded sounds are the 3 UI, 4 cookie and 1 chocolate ones above, so at
		// volume 0 neither of the last two plays is recorded.
		Assert.Equal(8, Host.Sounds.Count);
	}

	[Fact]
	public void FXSoundAndButtonSoundsPlayTheirOwnSoundsOrTheDefaults()
	{
		StartScene("FakeSoundUI");
		FXSound cookie = new GameObject("Cookie").AddComponent<FXSound>();
		cookie.m_sound = "pu_cookie";
		cookie.PlaySound();
		// An FXSound starts its sound 0.1 s after the call.
		Assert.Equal(Time.time + 0.1f, Host.Sounds.Last().time, 4);

		UIButtonSound button = new GameObject("Button").AddComponent<UIButtonSound>();
		button.m_downSound = "ui_dialogue_open";
		UISoundManager.Instance.PlayDownSound(button);
		// A null button, or one without its own sound, gets the default release and action sounds.
		UISoundManager.Instance.PlayReleaseSound(null);
		UISoundManager.Instance.PlayActionSound(button);
		Assert.Equal(new[] { "pu_cookie", "ui_dialogue_open", "ui_button_release", "ui_button_action" }, Played());
	}
}
