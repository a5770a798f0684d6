using System;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The scene table: for each scene the game loads by name, and each test screen its files hold, a
	/// builder that creates the objects the scene holds, the way the scene would.
	/// </summary>
	public static class Scenes
	{
		/// <summary>Every sound the game's files play through the FX sound manager.</summary>
		public static readonly string[] FxSounds = { "pu_chili", "pu_choco_layour", "pu_cookie", "pu_ingredient_drop", "pu_snowflake" };
		/// <summary>Every sound the game's files play through the UI sound manager, button defaults included.</summary>
		public static readonly string[] UiSounds = { "pu_collection", "ui_button_action", "ui_button_down", "ui_button_release", "ui_dialogue_open" };

		/// <summary>Registers the builders in the game's build order: the game treats level index 0 as its first scene, map, which goes first once it can be built.</summary>
		public static void Register()
		{
			// These two scenes hold none of the project's scripts.
			Host.RegisterScene("IntroAnimation", () => { });
			Host.RegisterScene("LandingScene", () => { });
			Host.RegisterScene("MemoryCleaningScene", () => new GameObject("MemoryCleaner", typeof(MemoryCleaner)));
			Host.RegisterScene("FakeSoundUI", () =>
			{
				Managers();
				new GameObject("FakeSoundUI", typeof(FakeSoundUI));
			});
			Host.RegisterScene("TestServer", () => new GameObject("TestServer", typeof(TestServer)));
			Host.RegisterScene("SocialTestUI", () =>
			{
				Managers();
				new GameObject("SocialTestUI", typeof(SocialTestUI));
			});
			Host.RegisterScene("FakeLevelFriendsUI", () =>
			{
				Managers();
				new GameObject("FakeLevelFriendsUI", typeof(FakeLevelFriendsUI));
			});
		}

		/// <summary>The persistent managers the game's first scene holds: GameManager and the managers under it.</summary>
		public static GameObject Managers()
		{
			GameObject root = new GameObject("GameManager", typeof(GameManager));
			SoundManager(root, typeof(FXSoundManager), FxSounds);
			SoundManager(root, typeof(UISoundManager), UiSounds);
			Social(root);
			return root;
		}

		static void SoundManager(GameObject root, Type type, string[] sounds)
		{
			GameObject g = new GameObject(type.Name);
			g.transform.parent = root.transform;
			SoundManager manager = (SoundManager)g.AddComponent(type);
			foreach (string sound in sounds)
				manager.m_audioClips.Add(new SoundItem { soundName = sound, soundFile = new AudioClip { name = sound } });
			for (int i = 0; i < 4; i++)
			{
				GameObject channel = new GameObject("channel" + i, typeof(AudioSource), typeof(SoundChannel));
				channel.transform.parent = g.transform;
			}
		}

		/// <summary>The social layer under GameManager: SocialManager with the FaceAtlas and the faces' material.</summary>
		static void Social(GameObject root)
		{
			GameObject g = new GameObject("SocialManager", typeof(SocialManager), typeof(FaceAtlas));
			g.transform.parent = root.transform;
			g.GetComponent<FaceAtlas>().m_material = new Material((Shader)null) { name = "m_material" };
		}

		/// <summary>The text an object shows, or null.</summary>
		public static string TextOf(GameObject g)
		{
			TextMesh mesh = g.GetComponent<TextMesh>();
			if (mesh != null && (g.renderer == null || g.renderer.enabled)) return mesh.text;
			BitmapText bitmap = g.GetComponent<BitmapText>();
			if (bitmap != null && bitmap.enabled) return bitmap.text;
			UIText ui = g.GetComponent<UIText>();
			if (ui != null && ui.enabled) return ui.text;
			GUIText gui = g.GetComponent<GUIText>();
			if (gui != null && gui.enabled) return gui.text;
			return null;
		}
	}
}
