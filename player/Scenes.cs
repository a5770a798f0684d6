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
	public static partial class Scenes
	{
		/// <summary>Every sound the game's files play through the FX sound manager.</summary>
		public static readonly string[] FxSounds = { "pu_chili", "pu_choco_layour", "pu_cookie", "pu_ingredient_drop", "pu_snowflake" };
		/// <summary>Every sound the game's files play through the UI sound manager, button defaults included.</summary>
		public static readonly string[] UiSounds = { "pu_collection", "ui_button_action", "ui_button_down", "ui_button_release", "ui_dialogue_open" };
		/// <summary>Every bundle the game buys or prices by name: the currency packs, then the two items (not consumable).</summary>
		public static readonly string[] Bundles = { "Bite", "Bunch", "Bundle", "Bowl", "Bag", "Basket", "Box", "Barrel", "Sidekick Spike", "Dr. Woodstock" };

		/// <summary>Registers the builders in the game's build order: the game treats level index 0 as its first scene, map.</summary>
		public static void Register()
		{
			Host.RegisterScene("map", Map);
			// These two scenes hold none of the project's scripts.
			Host.RegisterScene("IntroAnimation", () => { });
			Host.RegisterScene("LandingScene", () => { });
			// The older map overlay (MapUI) exits to this scene; no project script is known to live in it.
			Host.RegisterScene("MainMenu", () => { });
			Host.RegisterScene("MemoryCleaningScene", () => new GameObject("MemoryCleaner", typeof(MemoryCleaner)));
			Host.RegisterScene("BasicScene", BasicScene);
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
			Host.RegisterScene("FakeMapUI", FakeMapUI);
			Host.RegisterScene("MapUI", MapUIScene);
			Host.RegisterPrefab("MapMeshSeed", () => Quad("MapMeshSeed", 0.5f));
			for (int i = MapStreaming.streamStart; i < MapNodes; i++)
			{
				int index = i;
				Host.RegisterPrefab("Streamed_" + index, () => StreamedMap(index));
			}
		}

		/// <summary>The older map's nodes: one a map section of 15 levels, as many as the game's sections.</summary>
		public const int MapNodes = 35;

		/// <summary>
		/// The older map's test screen: MapManager with its nodes (the first MapStreaming.streamStart
		/// with their art, the rest empty until streamed in), snoopy and woodstock, and FakeMapUI.
		/// </summary>
		static void FakeMapUI()
		{
			GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(ScreenOrientation));
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0, 0, -10);
			GameObject atlas = MapAtlas();
			atlas.tag = "PackedImage";

			GameObject root = new GameObject("MapManager", typeof(MapManager), typeof(MapStreaming));
			MapManager map = root.GetComponent<MapManager>();
			map.m_streaming = root.GetComponent<MapStreaming>();
			for (int i = 0; i < MapNodes; i++)
			{
				MapItem node = i < MapStreaming.streamStart ? MapSection("Map_" + i, i, atlas) : new GameObject("Map_" + i, typeof(MapItem)).GetComponent<MapItem>();
				node.transform.parent = root.transform;
				// One screen height (1.8 units in portrait) apart; the next node lies above.
				node.transform.localPosition = new Vector3(0, 1.8f * i, 0);
			}
			map.m_snoopy = Animated("snoopy", root.transform, "Snoopy_Idle", atlas);
			map.m_snoopy.transform.localPosition = new Vector3(0, -0.4f, -0.1f);
			// FakeMapUI switches snoopy's clips by name, which AnimationManager reads only without a text asset.
			map.m_snoopy.textAsset = null;
			map.m_snoopy.resourceFile = Resources.Load("Snoopy_Idle");
			map.m_woodstock = Animated("woodstock", root.transform, "Woodstock_Idle", atlas);

			FakeMapUI ui = new GameObject("FakeMapUI", typeof(FakeMapUI)).GetComponent<FakeMapUI>();
			ui.m_idleAnim = Resources.Load("Snoopy_Idle");
			ui.m_firstAnim = Resources.Load("Snoopy_Search1");
			ui.m_secondAnim = Resources.Load("Snoopy_Search2");
		}

		/// <summary>
		/// The older map overlay: MapUI over its DummyMap, the pause button, and hidden until opened the pause menu (sound
		/// and music toggles, exit, back), the popup and the exit popup; the darkening quad behind them.
		/// </summary>
		static void MapUIScene()
		{
			GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(ScreenOrientation));
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0, 0, -10);
			MapUI ui = new GameObject("MapUI", typeof(MapUI)).GetComponent<MapUI>();
			ui.dummyMap = new GameObject("dummyMap", typeof(DummyMap)).GetComponent<DummyMap>();
			ui.pauseButton = Button(ui.transform, "pauseButton", 0.3f, 0.7f);
			ui.pauseMenu = Panel(ui, "pauseMenu");
			ui.pause_soundButton = Toggle(ui.pauseMenu, "pause_soundButton", -0.2f);
			ui.pause_musicButton = Toggle(ui.pauseMenu, "pause_musicButton", 0.2f);
			ui.pause_exitButton = Button(ui.pauseMenu, "pause_exitButton", 0, -0.2f);
			ui.pause_exitButton.gameObject.AddComponent<BouncePopAnimation>();
			ui.pause_backButton = Button(ui.pauseMenu, "pause_backButton", 0, -0.5f);
			GameObject darken = Quad("pause_darkenBackground", 1);
			darken.AddComponent<VertexColour>();
			ui.pause_darkenBackground = darken.AddComponent<VertexColorFade>();

			ui.popupMenu = Panel(ui, "popupMenu", typeof(BouncePopAnimationLossy));
			ui.popup_yesButton = Button(ui.popupMenu, "popup_yesButton", -0.2f, 0);
			ui.popup_noButton = Button(ui.popupMenu, "popup_noButton", 0.2f, 0);
			ui.popup_backButton = Button(ui.popupMenu, "popup_backButton", 0, -0.5f);
			ui.popup_title = Under(ui.popupMenu.gameObject, "popup_title", typeof(TextMesh)).GetComponent<TextMesh>();
			ui.popup_description = Under(ui.popupMenu.gameObject, "popup_description", typeof(TextMesh)).GetComponent<TextMesh>();

			ui.exitGame = Panel(ui, "exitGame", typeof(BouncePopAnimationLossy));
			ui.exitGame_yesButton = Button(ui.exitGame, "exitGame_yesButton", -0.2f, 0);
			ui.exitGame_noButton = Button(ui.exitGame, "exitGame_noButton", 0.2f, 0);
			ui.exitGame_title = Under(ui.exitGame.gameObject, "exitGame_title", typeof(TextMesh)).GetComponent<TextMesh>();
		}

		static Transform Panel(MapUI ui, string name, params Type[] components)
		{
			GameObject g = Under(ui.gameObject, name, components);
			g.SetActive(false);
			return g.transform;
		}

		static Renderer Button(Transform parent, string name, float x, float y)
		{
			GameObject g = Quad(name, 0.08f);
			g.transform.parent = parent;
			g.transform.localPosition = new Vector3(x, y, 0);
			return g.renderer;
		}

		/// <summary>A sound or music toggle: its own renderer shows "off", its child's "on"; both start on.</summary>
		static Renderer Toggle(Transform parent, string name, float x)
		{
			Renderer off = Button(parent, name, x, 0.2f);
			off.gameObject.AddComponent<BouncePopAnimation>();
			off.enabled = false;
			Button(off.transform, name + "On", 0, 0).gameObject.AddComponent<BouncePopAnimation>();
			return off;
		}

		/// <summary>The prefab MapStreaming loads for node i: a MapItem root whose children are the section's art.</summary>
		static GameObject StreamedMap(int index)
		{
			return MapSection("Streamed_" + index, index, MapAtlas()).gameObject;
		}

		/// <summary>
		/// A map section: its background and its character, which plays its tapped clip
		/// ("Character_&lt;n&gt;b") when its hit area is clicked.
		/// </summary>
		static MapItem MapSection(string name, int index, GameObject atlas)
		{
			MapItem item = new GameObject(name, typeof(MapItem)).GetComponent<MapItem>();
			string clip = "Character_" + (index + 1);
			item.m_background = Animated("background", item.transform, "MapBackground", atlas);
			item.m_character = Animated("character", item.transform, clip, atlas);
			item.m_sidekickPos = new Vector3(0.1f, 0, 0);
			item.m_sidekickScale = 0.5f;

			// Child 0, before the animation's layer quads, which are drawn with bounds far too big to hit-test.
			Quad("hitArea", 0.2f).transform.parent = item.m_character.transform;
			ClickableAnimation clickable = item.m_character.gameObject.AddComponent<ClickableAnimation>();
			clickable.m_clickableLayer = 0;
			AnimClips clips = item.m_character.gameObject.AddComponent<AnimClips>();
			clips.textAssets = new[] { (TextAsset)Resources.Load(clip), (TextAsset)Resources.Load(clip + "b") };
			clips.animClips = new UnityEngine.Object[0];
			return item;
		}

		static AnimationManager Animated(string name, Transform parent, string clip, GameObject atlas)
		{
			GameObject g = new GameObject(name);
			g.transform.parent = parent;
			AnimationManager anim = g.AddComponent<AnimationManager>();
			anim.textAsset = (TextAsset)Resources.Load(clip);
			anim.packedImage = atlas;
			anim.meshSeed = Resources.Load("MapMeshSeed");
			return anim;
		}

		/// <summary>The map's image atlas: a placeholder table of one blank image.</summary>
		static GameObject MapAtlas()
		{
			GameObject atlas = new GameObject("MapAtlas", typeof(PackedImage));
			atlas.GetComponent<PackedImage>().table = (TextAsset)Resources.Load("MapAtlas");
			return atlas;
		}

		/// <summary>A blank rectangle mesh object (mesh and renderer) of this half-size (half-width, and half-height when it differs).</summary>
		public static GameObject Quad(string name, float half, float halfHeight = 0)
		{
			float w = half, h = halfHeight > 0 ? halfHeight : half;
			GameObject g = new GameObject(name, typeof(MeshFilter), typeof(Renderer));
			g.GetComponent<MeshFilter>().sharedMesh = new Mesh
			{
				vertices = new[] { new Vector3(-w, h, 0), new Vector3(w, h, 0), new Vector3(-w, -h, 0), new Vector3(w, -h, 0) },
				uv = new Vector2[4],
				triangles = new[] { 0, 1, 2, 3, 2, 1 }
			};
			return g;
		}

		/// <summary>The persistent managers the game's first scene holds: GameManager and the managers under it.</summary>
		public static GameObject Managers()
		{
			GameObject root = new GameObject("GameManager", typeof(GameManager));
			SoundManager(root, typeof(FXSoundManager), FxSounds);
			SoundManager(root, typeof(UISoundManager), UiSounds);
			Social(root);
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
			// The interface sounds overlap more: a button's down and action sounds (the action twice on
			// the map's buttons) with the sounds it starts, three at once when all the clues are found.
			for (int i = 0; i < (type == typeof(UISoundManager) ? 8 : 4); i++)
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

		/// <summary>
		/// The level scene: the managers, the camera, the board (Match3, built at Start from the level the
		/// map chose) with its prefabs under an inactive holder, the level's state machine with its
		/// ingredient goals, and the row and column guides.
		/// </summary>
		public static void BasicScene()
		{
			Managers();
			GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(ScreenOrientation));
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0, 0, -10);

			LevelStateMachine level = new GameObject("LevelStateMachine").AddComponent<LevelStateMachine>();
			for (int i = 0; i < 3; i++)
			{
				level.ingredientGoals[i] = Under(level.gameObject, "ingredientGoals " + i).transform;
				level.ingredientGoals[i].position = new Vector3(-0.2f + 0.2f * i, 0.75f, 0);
			}

			Match3 m3 = new GameObject("Match3").AddComponent<Match3>();
			m3.level = level;
			GameObject prefabs = Under(m3.gameObject, "prefabs");
			prefabs.SetActive(false);
			m3.trailFX = Under(prefabs, "trailFX", typeof(PolyTrailMoveTo));
			m3.cookieFX = Under(prefabs, "cookieFX", typeof(ParticleSystem));
			m3.cookieFX2 = Under(prefabs, "cookieFX2", typeof(ParticleSystem));
			m3.cookieFX3 = Under(prefabs, "cookieFX3", typeof(ParticleSystem));
			m3.eggFX = Under(prefabs, "eggFX", typeof(ParticleSystem));
			m3.iceFX = Under(prefabs, "iceFX", typeof(ParticleSystem));
			Under(m3.iceFX, "shards", typeof(AutoDestruct)).GetComponent<AutoDestruct>().enabled = false;
			m3.candyDestroyer = Under(prefabs, "candyDestroyer", typeof(ShrinkAndDestroy), typeof(TranslateCandy));
			m3.candyDestroyer.GetComponent<ShrinkAndDestroy>().candyBlast = Under(prefabs, "candyBlast", typeof(ParticleSystem), typeof(AutoDestruct));
			m3.floatingScore = Under(prefabs, "floatingScore", typeof(TextMesh), typeof(Renderer), typeof(FloatingScore));

			string[] colours = Enum.GetNames(typeof(Match3.CandyType));
			m3.candyModels = new GameObject[colours.Length - 1];
			for (int i = 0; i < m3.candyModels.Length; i++) m3.candyModels[i] = BlankModel(prefabs, "candyModels " + colours[i + 1], 0.05f);
			m3.modifierModels = new GameObject[Enum.GetValues(typeof(Match3.CandyModifier)).Length];
			foreach (Match3.CandyModifier m in Enum.GetValues(typeof(Match3.CandyModifier)))
				if (m != Match3.CandyModifier.None && m != Match3.CandyModifier.EmptyCell && m != Match3.CandyModifier.Normal)
					m3.modifierModels[(int)m] = BlankModel(prefabs, "modifierModels " + m, 0.05f);
			Under(m3.modifierModels[(int)Match3.CandyModifier.Locked], "ice", typeof(IceVibrate)).GetComponent<IceVibrate>().enabled = false;
			GameObject bomb = m3.modifierModels[(int)Match3.CandyModifier.BoardBombTriggered];
			bomb.AddComponent<ParticleSystem>();
			bomb.AddComponent<BurstFX>();
			GameObject gobstopper = m3.modifierModels[(int)Match3.CandyModifier.Gobstopper];
			gobstopper.AddComponent<VertexColour>().vertices = new[] { 0, 1, 2, 3 };
			gobstopper.AddComponent<GobstopperAnimation>();
			GameObject cookie = m3.modifierModels[(int)Match3.CandyModifier.FortuneCookie];
			cookie.AddComponent<FortuneCookieGlowAnimation>();
			cookie.AddComponent<RotateCandy>().enabled = false;
			GameObject box = m3.modifierModels[(int)Match3.CandyModifier.CostumeContainer];
			box.AddComponent<GiftBoxAnimation>().enabled = false;
			box.GetComponent<GiftBoxAnimation>().lid = Under(box, "lid").transform;
			m3.modifierModels[(int)Match3.CandyModifier.Ingredient].AddComponent<PolyTrailMoveTo>();

			m3.maskModels = new GameObject[Enum.GetValues(typeof(Match3.MaskType)).Length];
			for (Match3.MaskType t = Match3.MaskType.Normal; t <= Match3.MaskType.IceJelly2; t++)
				m3.maskModels[(int)t] = BlankModel(prefabs, "maskModels " + t, 0.055f);
			m3.iceModel = BlankModel(prefabs, "iceModel", 0.055f);
			m3.iceModel.AddComponent<IceStaggerAppear>();
			m3.iceModel.AddComponent<IceVibrate>().enabled = false;

			RowColumnAssistant guides = new GameObject("RowColumnAssistant").AddComponent<RowColumnAssistant>();
			guides.mainState = m3;
			float cell = m3.cellSize;
			GameObject columns = Under(guides.gameObject, "columns"), rows = Under(guides.gameObject, "rows");
			guides.col1 = GuideStrip(columns, "col1", 0, 0, cell / 2, 4.5f * cell);
			guides.col2 = GuideStrip(columns, "col2", cell, 0, cell / 2, 4.5f * cell);
			guides.col3 = GuideStrip(columns, "col3", -cell, 0, cell / 2, 4.5f * cell);
			guides.row1 = GuideStrip(rows, "row1", 0, 0, 4.5f * cell, cell / 2);
			guides.row2 = GuideStrip(rows, "row2", 0, -cell, 4.5f * cell, cell / 2);
			guides.row3 = GuideStrip(rows, "row3", 0, cell, 4.5f * cell, cell / 2);
		}

		static GameObject Under(GameObject parent, string name, params Type[] components)
		{
			GameObject g = new GameObject(name, components);
			g.transform.parent = parent.transform;
			g.transform.localPosition = Vector3.zero;
			return g;
		}

		/// <summary>A blank rectangle model (see Quad) under its parent.</summary>
		static GameObject BlankModel(GameObject parent, string name, float half, float halfHeight = 0)
		{
			GameObject g = Quad(name, half, halfHeight);
			g.transform.parent = parent.transform;
			return g;
		}

		/// <summary>A guide strip: a rectangle tinted white, see-through, over all its corners.</summary>
		static VertexColour GuideStrip(GameObject parent, string name, float x, float y, float halfWidth, float halfHeight)
		{
			GameObject g = BlankModel(parent, name, halfWidth, halfHeight);
			g.transform.localPosition = new Vector3(x, y, 0);
			VertexColour strip = g.AddComponent<VertexColour>();
			strip.vertices = new[] { 0, 1, 2, 3 };
			strip.tint = new Color(1, 1, 1, 0.35f);
			return strip;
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
