// Stand-in for the Unity engine's assets and built-in components: Mesh, MeshFilter, Renderer, Material,
// textures, TextAsset, TextMesh, GUIText, ParticleSystem, AudioClip, AudioSource, Camera and Resources.
// They hold their data as set; nothing is drawn and no sound is made. AudioSource plays are recorded in
// Host.Sounds; Resources reads the game's src/Resources folder copied beside the build and builds the
// prefabs the host registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] vertexArray = new Vector3[0];
		Vector2[] uvArray = new Vector2[0];
		Color[] colorArray = new Color[0];
		int[] triangleArray = new int[0];

		public Bounds bounds;

		public Mesh() { }

		internal Mesh(Mesh source)
		{
			name = source.name;
			vertexArray = source.vertexArray;
			uvArray = source.uvArray;
			colorArray = source.colorArray;
			triangleArray = source.triangleArray;
			bounds = source.bounds;
		}

		// Arrays are copied in and out, as the engine does.
		public Vector3[] vertices { get { return (Vector3[])vertexArray.Clone(); } set { vertexArray = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvArray.Clone(); } set { uvArray = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])colorArray.Clone(); } set { colorArray = (Color[])value.Clone(); } }
		public int[] triangles { get { return (int[])triangleArray.Clone(); } set { triangleArray = (int[])value.Clone(); RecalculateBounds(); } }
		public int vertexCount { get { return vertexArray.Length; } }

		public void RecalculateBounds()
		{
			if (vertexArray.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(vertexArray[0], Vector3.zero);
			foreach (Vector3 v in vertexArray) b.Encapsulate(v);
			bounds = b;
		}

		public void Clear()
		{
			vertexArray = new Vector3[0];
			uvArray = new Vector2[0];
			colorArray = new Color[0];
			triangleArray = new int[0];
			bounds = new Bounds();
		}

		/// <summary>
		/// Does nothing in this stub, which keeps no normals. Unity computes the mesh's normals
		/// from its vertices and triangles.
		/// </summary>
		public void MarkDynamic() { }
		public void Optimize() { }
		public void RecalculateNormals() { }
	}

	public sealed class MeshFilter : Component
	{
		Mesh shared;
		[NonSerialized] bool ownsMesh;

		public Mesh sharedMesh { get { return shared; } set { shared = value; ownsMesh = false; } }

		/// <summary>The first read gives this filter its own copy of the shared mesh.</summary>
		public Mesh mesh
		{
			get
			{
				if (!ownsMesh || shared == null)
				{
					shared = shared == null ? new Mesh() : new Mesh(shared);
					ownsMesh = true;
				}
				return shared;
			}
			set { shared = value; ownsMesh = true; }
		}
	}

	public class Renderer : Component
	{
		bool isEnabled = true;
		Material shared;
		[NonSerialized] bool ownsMaterial;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public bool isVisible { get { return isEnabled && gameObject.activeInHierarchy; } }
		public int sortingOrder;

		public Material sharedMaterial { get { return shared; } set { shared = value; ownsMaterial = false; } }

		public Material material
		{
			get
			{
				if (!ownsMaterial || shared == null)
				{
					shared = shared == null ? new Material((Shader)null) : new Material(shared);
					ownsMaterial = true;
				}
				return shared;
			}
			set { shared = value; ownsMaterial = true; }
		}

		/// <summary>The world-space box of the mesh beside it, or a zero-size box at the transform.</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds local = filter.sharedMesh.bounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Bounds world = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 e = local.extents;
					world.Encapsulate(m.MultiplyPoint3x4(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				}
				return world;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class Shader : Object
	{
		/// <summary>
		/// This stub gives a new shader for any name. Unity gives null when no shader of that name
		/// exists.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public Texture mainTexture;
		public Color color = Color.white;
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			color = source.color;
			shader = source.shader;
			floats = new Dictionary<string, float>(source.floats);
		}

		public void SetFloat(string property, float value) { floats[property] = value; }
		public float GetFloat(string property) { float v; return floats.TryGetValue(property, out v) ? v : 0f; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset(byte[] data) { this.data = data; }
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }

		public byte[] bytes { get { return (byte[])data.Clone(); } }

		/// <summary>The file as UTF-8, without its byte-order mark.</summary>
		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}

		public override string ToString() { return text; }
	}

	public enum TextAlignment { Left, Center, Right }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public sealed class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public float characterSize = 1f;
		public int fontSize;
		public TextAlignment alignment;
		public TextAnchor anchor;
	}

	public sealed class GUIText : Behaviour
	{
		public string text = "";
		public Vector2 pixelOffset;
		public Color color = Color.white;
	}

	public sealed class ParticleSystem : Component
	{
		[NonSerialized] float playedAt = float.NegativeInfinity;

		public float duration = 1f;
		public float startDelay;
		public bool loop;

		public bool isPlaying { get { return loop ? playedAt > float.NegativeInfinity : Time.time < playedAt + startDelay + duration; } }
		public void Play() { playedAt = Time.time; }
		public void Stop() { playedAt = float.NegativeInfinity; }
	}

	public sealed class AudioClip : Object
	{
		public float length = 1f;
	}

	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] float startedAt = float.NegativeInfinity;
		[NonSerialized] bool paused;

		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool mute;

		public bool isPlaying
		{
			// A play scheduled with PlayDelayed counts from the call.
			get { return !paused && clip != null && (loop ? startedAt > float.NegativeInfinity : Time.time < startedAt + clip.length); }
		}

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			paused = false;
			startedAt = Time.time + delay;
			Host.Sounds.Add(new Host.Sound(clip == null ? "(no clip)" : clip.name, startedAt, Host.PathOf(transform)));
		}

		public void PlayOneShot(AudioClip oneShot) { Host.Sounds.Add(new Host.Sound(oneShot == null ? "(no clip)" : oneShot.name, Time.time, Host.PathOf(transform))); }
		public void Stop() { startedAt = float.NegativeInfinity; }
		public void Pause() { paused = true; }
	}

	/// <summary>An orthographic camera looking down its local z axis, projecting onto the host's screen.</summary>
	public sealed class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public Color backgroundColor = Color.black;

		public static Camera main
		{
			get
			{
				return Host.Objects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
					.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}

		public float aspect { get { return Screen.width / (float)Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		/// <summary>
		/// Always projects orthographically, even when orthographic is false, unlike Unity, which
		/// uses a perspective projection then. The viewport is always the whole screen.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((local.x / (orthographicSize * aspect) + 1f) * 0.5f * Screen.width,
				(local.y / orthographicSize + 1f) * 0.5f * Screen.height, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector3 local = new Vector3((s.x / Screen.width * 2f - 1f) * orthographicSize * aspect,
				(s.y / Screen.height * 2f - 1f) * orthographicSize, s.z);
			return transform.position + transform.rotation * local;
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal static void Reset() { loaded.Clear(); }

		/// <summary>Builds the prefab registered under the name (Host.RegisterPrefab), else reads the file whose path below the resources folder, without its extension, is the name.</summary>
		public static Object Load(string path)
		{
			Object asset;
			if (loaded.TryGetValue(path, out asset) && asset) return asset;
			asset = Host.BuildPrefab(path);
			if (asset != null) return loaded[path] = asset;
			string full = Path.Combine(Host.ResourcesPath, path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			string file = Directory.Exists(dir)
				? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full))
				: null;
			if (file == null) return null;
			byte[] data = File.ReadAllBytes(file);
			string ext = Path.GetExtension(file).ToLowerInvariant();
			// Only the PNG's width and height are read, as big-endian ints at bytes 16 and 20 of
			// its header chunk. The texture holds no pixels, unlike a texture Unity imports. Any
			// other file becomes a TextAsset of its raw bytes.
			if (ext == ".png" && data.Length >= 24)
				asset = new Texture2D(ReadBigEndian(data, 16), ReadBigEndian(data, 20));
			else
				asset = new TextAsset(data);
			asset.name = Path.GetFileName(full);
			loaded[path] = asset;
			return asset;
		}

		public static Object Load(string path, Type type)
		{
			Object asset = Load(path);
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static void UnloadAsset(Object asset)
		{
			foreach (string key in loaded.Where(p => ReferenceEquals(p.Value, asset)).Select(p => p.Key).ToList()) loaded.Remove(key);
		}

		/// <summary>
		/// Does nothing in this stub and returns nothing. Unity frees assets nothing references and
		/// returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }

		static int ReadBigEndian(byte[] d, int at) { return d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3]; }
	}
}
