using System;
using System.Collections.Generic;
using System.Linq;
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
		/// <summary>Every bundle the game buys or prices by name: the currency packs, then the two items (not consumable).</summary>
		public static readonly string[] Bundles = { "Bite", "Bunch", "Bundle", "Bowl", "Bag", "Basket", "Box", "Barrel", "Sidekick Spike", "Dr. Woodstock" };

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
			Host.RegisterScene("FakeAdvertUI", () =>
			{
				Managers();
				new GameObject("FakeAdvertUI", typeof(FakeAdvertUI));
			});
		}

		/// <summary>The persistent managers the game's first scene holds: GameManager and the managers under it.</summary>
		public static GameObject Managers()
		{
			GameObject root = new GameObject("GameManager", typeof(GameManager));
			SoundManager(root, typeof(FXSoundManager), FxSounds);
			SoundManager(root, typeof(UISoundManager), UiSounds);
			Store(root);
			return root;
		}

		/// <summary>The store (IAPManager with a backend per store, on one object) and the ad networks (AdManager over Chartboost and Tapjoy), with placeholder ids and credentials.</summary>
		static void Store(GameObject root)
		{
			GameObject iap = new GameObject("IAPManager");
			iap.transform.parent = root.transform;
			IAPManager manager = iap.AddComponent<IAPManager>();
			// The engine loads a serialized list empty, never null; Awake fills it with the items.
			manager.m_items = new List<IAPItem>();
			IAPStore[] stores = { IAPStore.IOS, IAPStore.GOOGLE_PLAY, IAPStore.AMAZON, IAPStore.WINDOWS_STORE };
			manager.m_purchaseItems = Bundles.Select((name, i) => new PurchaseItem
			{
				m_name = name,
				m_tier = i + 1,
				m_hooverID = i + 1,
				m_isConsumable = i < 8,
				m_storeItems = stores.Select(store => new StorePurchaseItem { m_store = store, m_bundleID = BundleID(name) }).ToArray(),
			}).ToArray();
			iap.AddComponent<IAPiOS>().m_store = IAPStore.IOS;
#if UNITY_ANDROID
			iap.AddComponent<IAPAndroid>().m_store = IAPStore.GOOGLE_PLAY;
			iap.AddComponent<IAPAmazon>().m_store = IAPStore.AMAZON;
#endif
			iap.AddComponent<IAPWP8>().m_store = IAPStore.WINDOWS_STORE;

			GameObject ads = new GameObject("AdManager");
			ads.transform.parent = root.transform;
			ads.AddComponent<AdManager>().m_items = new List<AdItem>();
			GameObject chartboost = new GameObject("Chartboost");
			chartboost.transform.parent = ads.transform;
			chartboost.AddComponent<ChartboostAdManager>().m_cbInfos = AdCredentials("CHARTBOOST");
			GameObject tapjoy = new GameObject("Tapjoy");
			tapjoy.transform.parent = ads.transform;
			tapjoy.AddComponent<TapJoyAdManager>().m_cbInfos = AdCredentials("TAPJOY");
		}

		/// <summary>A placeholder store id for a bundle: "Sidekick Spike" is "com.example.game.sidekickspike".</summary>
		public static string BundleID(string bundleName)
		{
			return "com.example.game." + new string(bundleName.ToLowerInvariant().Where(char.IsLetterOrDigit).ToArray());
		}

		static ChartboostInfo[] AdCredentials(string network)
		{
			return new[] { IAPStore.IOS, IAPStore.GOOGLE_PLAY, IAPStore.AMAZON }.Select(store => new ChartboostInfo
			{
				stores = new List<IAPStore> { store },
				appID = network + "_" + store + "_APP_ID",
				appSignature = network + "_" + store + "_APP_SIGNATURE",
			}).ToArray();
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
