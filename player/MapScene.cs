using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// The game's first scene, map: the persistent managers, the camera, the map (StreamingMap with its
		/// four page slots, each a MapData) and the map screen's UI (MapButtons). Each of MapButtons'
		/// inspector references is a blank placeholder named after its field, under the popup its name
		/// starts with (`settings_Close` under `settings`); buttons are blank quads, laid out in a grid
		/// inside their popup so that no two of one popup overlap; labels carry their text component.
		/// </summary>
		static void Map()
		{
			Managers();
			GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(ScreenOrientation));
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0, 0, -10);

			// The image atlases, and the prefabs kept under an inactive holder so that they don't run in the scene.
			GameObject atlas = MapAtlas();
			GameObject glyphs = new GameObject("UIGlyphs", typeof(PackedImage));
			glyphs.GetComponent<PackedImage>().table = (TextAsset)Resources.Load("UIGlyphs");
			GameObject assets = new GameObject("prefabs");
			assets.SetActive(false);
			Material fontMaterial = new Material((Shader)null) { name = "MapFont", mainTexture = new Texture2D(256, 256) };
			MapAssets shared = new MapAssets { atlas = atlas, glyphs = glyphs.GetComponent<PackedImage>(), font = fontMaterial, holder = assets };

			// MapButtons updates before StreamingMap: its release clears the character-tap guard that
			// StreamingMap's press sets, before StreamingMap acts on that release.
			MapButtons buttons = new GameObject("MapButtons", typeof(AudioSource), typeof(MapButtons)).GetComponent<MapButtons>();
			StreamingMap map = StreamingMap(shared);
			map.mapButtons = buttons;
			buttons.streamingMap = map;
			FillInspector(buttons, shared);
		}

		sealed class MapAssets
		{
			public GameObject atlas, holder;
			public PackedImage glyphs;
			public Material font;
		}

		// ---- the map: StreamingMap and its four page slots ----

		/// <summary>Where the 15 level labels of a page lie: grid cells 0..14, the rows above MapButtons' own map buttons.</summary>
		static Vector3 LevelPosition(int i) { return Cell(i); }

		static StreamingMap StreamingMap(MapAssets shared)
		{
			// The page slots come first in the scene, so that their quad tables are set up before the map starts.
			Vector3[] places = { new Vector3(3, 0, -2), Vector3.zero, new Vector3(2, 0.25f, 1), new Vector3(2, 0.45f, 2) };
			MapData[] pages = Enumerable.Range(0, 4).Select(i => Page(new GameObject("map" + i), shared)).ToArray();
			GameObject root = new GameObject("StreamingMap");
			for (int i = 0; i < 4; i++)
			{
				pages[i].transform.parent = root.transform;
				pages[i].transform.localPosition = places[i];
			}
			StreamingMap map = root.AddComponent<StreamingMap>();
			map.mapData = pages;
			map.maps = pages.Select(p => { p.streamingMap = map; return p.transform; }).ToArray();
			map.mapGroupingFile = (TextAsset)Resources.Load("MapGrouping");
			map.mapGroups = new[] { 1, 2 };
			map.textures = map.mapGroups.Select(g => (Texture)Resources.Load("MapGroup_" + g)).ToArray();
			map.packedImages = map.mapGroups.Select(g =>
			{
				GameObject holder = Under(root, "packedImage" + g);
				// Tagged, as the characters find the map's packed images by tag and name.
				holder.tag = "PackedImage";
				PackedImage image = holder.AddComponent<PackedImage>();
				image.table = (TextAsset)Resources.Load("PackedImage_" + g);
				return image;
			}).ToArray();
			map.parallax = Under(root, "parallax").transform;
			// The current page (slot 1) fills the screen; the previous one waits in front, the next two behind, all three off to the side
			// (the game mirrors the side, x to 1 - x, on every other page).
			map.dummies = places.Select((p, i) => { Transform t = Under(root, "dummy" + i).transform; t.localPosition = p; return t; }).ToArray();
			map.snoopy = Animated("snoopy", root.transform, "Snoopy_Idle", shared.atlas);
			map.spike = Animated("spike", root.transform, "Spike_Idle", shared.atlas);
			map.woodstock = Animated("woodstock", map.snoopy.transform, "Woodstock_Idle", shared.atlas);
			// Normal idles, the alternative idles (Spike owned, few lives), then the search clips and their alternatives.
			map.snoopySpikeAnims = new[] { "Snoopy_Idle", "Spike_Idle", "Snoopy_Idle", "Spike_Idle", "Snoopy_Search1", "Spike_Search", "Snoopy_Search2", "Spike_Search" }
				.Select(n => (TextAsset)Resources.Load(n)).ToArray();
			return map;
		}

		/// <summary>One page slot: its section quad, character, and the 15 level labels, markers, star and face holders.</summary>
		static MapData Page(GameObject slot, MapAssets shared)
		{
			MapData page = slot.AddComponent<MapData>();
			GameObject section = Quad("mapSection", 0.5f);
			section.transform.parent = slot.transform;
			section.transform.localPosition = new Vector3(0, 0, 0.5f);
			section.renderer.sharedMaterial = new Material((Shader)null) { name = "mapSection" };
			page.mapSection = section.renderer;
			page.quadTable = section.AddComponent<FastQuadTable>();
			page.quadTable.loadOnAwake = true;
			page.character = Animated("character", slot.transform, "Character_1", shared.atlas);
			page.character.transform.localPosition = Vector3.zero;

			page.numberObj = Under(slot, "numberObj").transform;
			page.redObj = Under(slot, "redObj").transform;
			page.pathObj = Under(slot, "pathObj").transform;
			Under(page.pathObj.gameObject, "path");
			page.starsObj = Under(slot, "starsObj").transform;
			page.facesObj = Under(slot, "facesObj").transform;
			// The labels, markers and holders lie flat as the game's images do (x and z, y the depth), turned to
			// face the camera: a character placed half a unit along a marker's y stands in front of it.
			for (int i = 0; i < 15; i++)
			{
				GameObject number = Flat(Quad("number" + (i + 1), 0.04f));
				number.transform.parent = page.numberObj;
				number.transform.localPosition = LevelPosition(i);
				UIText text = number.AddComponent<UIText>();
				text.packedImage = shared.glyphs;
				text.meshSeed = Resources.Load("MapMeshSeed");
				number.AddComponent<ScreenScale>();
				GameObject red = Flat(Quad("red" + (i + 1), 0.045f));
				red.transform.parent = page.redObj;
				red.transform.localPosition = LevelPosition(i);
				red.AddComponent<ScreenScale>();
				// As the page stands before the map marks it up: every level numbered, no current-level marker.
				red.renderer.enabled = false;
				foreach (Transform holder in new[] { page.starsObj, page.facesObj })
				{
					GameObject h = Flat(Quad(holder.name.Replace("Obj", "") + (i + 1), 0.01f));
					h.transform.parent = holder;
					h.transform.localPosition = LevelPosition(i);
					h.AddComponent<ScreenScale>();
				}
			}
			GameObject star = Quad("star", 0.01f);
			GameObject frame = Quad("faceFrame", 0.02f);
			Quad("face", 0.018f).transform.parent = frame.transform;
			foreach (GameObject prefab in new[] { star, frame }) prefab.transform.parent = shared.holder.transform;
			page.starPrefabs = new UnityEngine.Object[] { star, star, star, frame };
			return page;
		}

		/// <summary>Lays a quad in its x-z plane and turns it a quarter about x, so that it still faces the camera.</summary>
		static GameObject Flat(GameObject quad)
		{
			Mesh mesh = quad.GetComponent<MeshFilter>().sharedMesh;
			mesh.vertices = mesh.vertices.Select(v => new Vector3(v.x, 0, -v.y)).ToArray();
			mesh.RecalculateBounds();
			quad.transform.localRotation = Quaternion.Euler(90, 0, 0);
			return quad;
		}

		// ---- MapButtons' inspector references ----

		/// <summary>Children the code reaches by index, per field: how many, and what each one holds.</summary>
		static readonly Dictionary<string, int> ChildCounts = new Dictionary<string, int>
		{
			// One clue image a blocker level (30, 45, ... 510), three a blocker for the discovered clue.
			{ "mapBlocker_ClueParent", 33 }, { "mapBlocker2_ClueParent", 33 }, { "allFound_ClueParent", 33 },
			{ "clueDiscovered_ClueParent", 99 }, { "helpFriends_Clue", 99 },
			{ "watchVideos_ClueParent", 1 }, { "allFound_animations", 1 },
		};

		/// <summary>Renderers whose child 0 is their "on" look (the toggles) or a marker (the languages).</summary>
		static readonly string[] WithChild = { "pause_Music", "pause_Sound", "settings_Music", "settings_Sound", "language_" };

		/// <summary>
		/// Objects whose parent holds what the code asks of it: a UIElement it moves (search spots, settings
		/// rows, the currency icon), a pop-in (the pause toggles) or a pulse (the boosters).
		/// </summary>
		static readonly Dictionary<string, Type> Holders = new Dictionary<string, Type>
		{
			{ "searching1_a", typeof(UIElement) }, { "searching1_b", typeof(UIElement) }, { "searching1_c", typeof(UIElement) },
			{ "settings_Languages", typeof(UIElement) }, { "settings_Info", typeof(UIElement) }, { "default_PremiumCurrency", typeof(UIElement) },
			{ "pause_Music", typeof(BouncePopAnimationLossy) }, { "pause_Sound", typeof(BouncePopAnimationLossy) },
			{ "preGame_BoosterStripes", typeof(SineScaleCandyLossy) }, { "preGame_BoosterPopping", typeof(SineScaleCandyLossy) }, { "preGame_BoosterSwirl", typeof(SineScaleCandyLossy) },
			{ "preGame2_BoosterStripes", typeof(SineScaleCandyLossy) }, { "preGame2_BoosterPopping", typeof(SineScaleCandyLossy) }, { "preGame2_BoosterSwirl", typeof(SineScaleCandyLossy) },
		};

		/// <summary>Labels the code wraps (AutoWrap) or places (UIElement).</summary>
		static readonly string[] Wrapped = { "default_NextLifeText", "watchVideos_Title", "mapBlocker_Title", "mapBlocker2_Title", "buySpecial_Title", "buySpecial_DescRed", "buyLives_Title", "buyLives2_Title" };
		static readonly string[] Placed = { "default_PremiumCurrencyText", "settings_Sound", "settings_Music", "buyBooster_Title" };

		/// <summary>The parts of a high-score row (its row shows and hides them as a whole); the faces are quads the face atlas maps.</summary>
		const string RowPart = @"^preGame2_(Face|PlayerFace|Rank|FriendText)(\d)$", RowFace = @"^preGame2_(Player)?Face\d$";

		static void FillInspector(MapButtons buttons, MapAssets shared)
		{
			GameObject root = buttons.gameObject;
			Dictionary<string, GameObject> popups = new Dictionary<string, GameObject>();
			Dictionary<GameObject, int> cells = new Dictionary<GameObject, int>();
			FieldInfo[] fields = typeof(MapButtons).GetFields(BindingFlags.Public | BindingFlags.Instance);
			// Every popup is a GameObject field that other fields' names start with.
			foreach (FieldInfo f in fields.Where(f => f.FieldType == typeof(GameObject) && fields.Any(o => o.Name.StartsWith(f.Name + "_"))))
			{
				GameObject popup = Under(root, f.Name);
				popup.AddComponent<BouncePopAnimationLossy>();
				// Popups wait hidden until the screen opens them; the title screen is up when the scene starts.
				popup.SetActive(f.Name == "titleScreen");
				popups[f.Name] = popup;
				f.SetValue(buttons, popup);
			}
			// The map screen's own buttons sit on the map, in the bottom rows under the level labels.
			popups["default"] = popups.ContainsKey("map") ? popups["map"] : Under(root, "map");
			cells[popups["default"]] = 16;
			buttons.map = popups["default"];

			foreach (FieldInfo f in fields)
			{
				if (f.GetValue(buttons) != null && !(f.FieldType.IsArray)) continue;
				if (f.Name == "streamingMap" || f.Name == "mapManager") continue;
				int cut = f.Name.IndexOf('_');
				string group = f.Name == "supportCodeClass" ? "supportCode" : cut > 0 ? f.Name.Substring(0, cut) : "";
				GameObject parent = popups.ContainsKey(group) ? popups[group] : root;
				Type type = f.FieldType;
				if (type.IsArray)
				{
					// The all-found screen checks for an entry for each blocker (the 33 blocker levels), and draws with the first.
					int count = f.Name == "settings_Flags" || f.Name == "currency_Bundles" ? 6 : f.Name.StartsWith("currency_abGroup") ? 2 : f.Name == "allFound_animations" ? 33 : ChildCount(f.Name, 0);
					Array array = Array.CreateInstance(type.GetElementType(), count);
					for (int i = 0; i < count; i++) array.SetValue(Placeholder(type.GetElementType(), f.Name + i, parent, cells, shared), i);
					f.SetValue(buttons, array);
				}
				else if (typeof(UnityEngine.Object).IsAssignableFrom(type))
				{
					f.SetValue(buttons, Placeholder(type, f.Name, parent, cells, shared));
				}
			}
			// A button's label ("titleScreen_PlayText") lies on its button ("titleScreen_Play").
			foreach (FieldInfo f in fields.Where(f => f.Name.Contains("Text") && f.GetValue(buttons) is Component))
			{
				FieldInfo button = fields.FirstOrDefault(b => b.FieldType == typeof(Renderer) && f.Name.StartsWith(b.Name + "Text"));
				if (button == null) continue;
				Transform label = ((Component)f.GetValue(buttons)).transform;
				label.position = ((Renderer)button.GetValue(buttons)).transform.position + new Vector3(0, 0, -0.01f);
				Place(label);
			}
			// A high-score row ("preGame2_Friend2") holds its parts ("preGame2_Rank2"), where they lie.
			foreach (FieldInfo f in fields.Where(f => Regex.IsMatch(f.Name, RowPart)))
			{
				object part = f.GetValue(buttons);
				Transform row = ((GameObject)typeof(MapButtons).GetField("preGame2_Friend" + Regex.Match(f.Name, RowPart).Groups[2].Value).GetValue(buttons)).transform;
				(part is GameObject ? ((GameObject)part).transform : ((Component)part).transform).parent = row;
			}
			// The About and legal panels draw their scrolling text; the About box draws its sixteen images (blank textures).
			AboutTextBox about = buttons.info.AddComponent<AboutTextBox>();
			for (int i = 1; i <= 16; i++) typeof(AboutTextBox).GetField("img" + i).SetValue(about, new Texture2D(32, 32) { name = "img" + i });
			buttons.legal.AddComponent<SimpleTextBox>();
			buttons.map.SetActive(false);
			// The bubbles wait hidden like the popups; the second speech bubble holds its own text.
			foreach (GameObject bubble in new[] { buttons.thoughtBubble, buttons.thoughtBubble2, buttons.speechBubble2 }) bubble.SetActive(false);
			buttons.speechBubble_Text2.transform.parent = buttons.speechBubble2.transform;
			buttons.levelList.levelList = (TextAsset)Resources.Load("levels");
			buttons.music.clip = new AudioClip { name = "music" };
			buttons.music.loop = true;
		}

		static int ChildCount(string name, int otherwise)
		{
			foreach (KeyValuePair<string, int> c in ChildCounts)
				if (name.StartsWith(c.Key)) return c.Value;
			return otherwise;
		}

		/// <summary>A blank placeholder of the field's type, named after the field, in the next grid cell of its popup.</summary>
		static UnityEngine.Object Placeholder(Type type, string name, GameObject popup, Dictionary<GameObject, int> cells, MapAssets shared)
		{
			if (type == typeof(Material)) return new Material((Shader)null) { name = name };
			GameObject parent = popup;
			Type holder;
			if (Holders.TryGetValue(name, out holder))
			{
				parent = Under(popup, name + "Holder");
				Behaviour held = (Behaviour)parent.AddComponent(holder);
				if (held is UIElement) ((UIElement)held).orientationUpdate = false;
				if (held is SineScaleCandyLossy) held.enabled = false;
			}
			int cell;
			cells.TryGetValue(popup, out cell);
			cells[popup] = cell + 1;

			GameObject g;
			bool button = type == typeof(Renderer) || type == typeof(MeshFilter) || type == typeof(ScoreBarBackground) || type == typeof(VertexColorFade) || Regex.IsMatch(name, RowFace);
			if (button) g = Quad(name, type == typeof(Renderer) ? 0.04f : 0.1f);
			else g = new GameObject(name);
			// A bar crops its texture with its fill, so its quad is mapped.
			if (type == typeof(ScoreBarBackground)) g.GetComponent<MeshFilter>().sharedMesh.uv = new[] { new Vector2(0, 1), new Vector2(1, 1), new Vector2(0, 0), new Vector2(1, 0) };
			g.transform.parent = parent.transform;
			g.transform.localPosition = Cell(cell);
			if (parent != popup)
			{
				// The holder takes the cell.
				parent.transform.localPosition = g.transform.localPosition;
				g.transform.localPosition = Vector3.zero;
				Place(parent.transform);
			}

			if (WithChild.Any(name.StartsWith))
			{
				GameObject on = Quad(name + "On", 0.04f);
				on.transform.parent = g.transform;
				on.transform.localPosition = Vector3.zero;
			}
			if (Wrapped.Contains(name)) g.AddComponent<AutoWrap>();
			if (Placed.Contains(name))
			{
				g.AddComponent<UIElement>().orientationUpdate = false;
				Place(g.transform);
			}
			if (name.EndsWith("TimerText") || name == "default_NextLifeText") Under(g, name + "Shadow").AddComponent<TextMesh>();

			if (name == "pause_Exit") g.AddComponent<BouncePopAnimation>();
			if (name == "searching2_win" || name == "searching2_lose")
			{
				AnimationManager anim = g.AddComponent<AnimationManager>();
				anim.textAsset = (TextAsset)Resources.Load("Snoopy_Search1");
				anim.packedImage = shared.atlas;
				anim.meshSeed = Resources.Load("MapMeshSeed");
			}
			int children = ChildCount(name, 0);
			for (int i = 0; i < children; i++)
			{
				// The all-found character loads the next page's clip by name: it keeps no clip data of its own.
				if (name.StartsWith("allFound_animations"))
				{
					AnimationManager character = Animated("character", g.transform, "Character_2", shared.atlas);
					character.textAsset = null;
					character.clearDataAfterLoading = true;
					// The entries wait hidden until the all-found screen shows one.
					g.SetActive(false);
					continue;
				}
				// A clue image: shown, hidden and popped in by the code; its child 0 holds the clue's mesh.
				GameObject clue = Quad(name + "_" + i, 0.04f);
				clue.transform.parent = g.transform;
				clue.transform.localPosition = Vector3.zero;
				clue.SetActive(false);
				if (name.StartsWith("watchVideos")) clue.AddComponent<BouncePopAnimation>();
				else clue.AddComponent<BouncePopAnimationLossy>();
				Quad("image", 0.04f).transform.parent = clue.transform;
			}

			if (type == typeof(GameObject))
			{
				// Popups, bubbles and panels pop in and out.
				g.AddComponent<BouncePopAnimationLossy>();
				return g;
			}
			if (type == typeof(Transform)) return g.transform;
			if (type == typeof(TextMesh)) return g.AddComponent<TextMesh>();
			if (type == typeof(BitmapText))
			{
				ImportFNT font = g.AddComponent<ImportFNT>();
				font.fontFile = (TextAsset)Resources.Load("MapFont");
				font.fontMaterial = shared.font;
				g.AddComponent<MeshFilter>();
				g.AddComponent<Renderer>();
				return g.AddComponent<BitmapText>();
			}
			if (type == typeof(UIText))
			{
				UIText text = g.AddComponent<UIText>();
				text.packedImage = shared.glyphs;
				text.meshSeed = Resources.Load("MapMeshSeed");
				return text;
			}
			if (type == typeof(VertexColorFade)) g.AddComponent<VertexColour>();
			if (type == typeof(AudioSource)) return g.AddComponent<AudioSource>();
			if (type == typeof(SupportCode)) return g.AddComponent<SupportCode>();
			if (type == typeof(UIElement)) return g.AddComponent<UIElement>();
			if (type == typeof(MeshFilter)) return g.GetComponent<MeshFilter>();
			if (type == typeof(Renderer)) return g.renderer;
			return g.AddComponent(type);
		}

		/// <summary>An element's UIElement keeps it where it is: its screen point, as fractions of the screen.</summary>
		static void Place(Transform t)
		{
			UIElement place = t.GetComponent<UIElement>();
			if (place == null) return;
			Vector3 screen = Camera.main.WorldToScreenPoint(t.position);
			place.screenPos = place.landscapeScreenPos = new Vector3(screen.x / Screen.width, screen.y / Screen.height, 0);
		}

		/// <summary>
		/// Grid cell k of a popup: four columns, seven rows over the portrait screen, far enough apart for the buttons' release margin;
		/// past those 28, the points between them (three columns, six rows), clear of the buttons' press margin.
		/// </summary>
		static Vector3 Cell(int k)
		{
			if (k >= 28) return new Vector3(-0.25f + 0.25f * ((k - 28) % 3), 0.625f - 0.25f * ((k - 28) / 3), 0);
			return new Vector3(-0.375f + 0.25f * (k % 4), 0.75f - 0.25f * (k / 4), 0);
		}
	}
}
