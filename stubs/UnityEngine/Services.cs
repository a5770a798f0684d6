// Stand-in for the Unity engine's services: the simulated clock (Time), the screen, input set by the host,
// Debug logging into Host.Log, Application (LoadLevel through the host's scene table, OpenURL and Quit
// recorded), PlayerPrefs kept in memory and saved to a file under Application.persistentDataPath, and
// iOS local notifications (NotificationServices), of which the game schedules none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>Each frame advances the clock by this fixed step, so runs repeat exactly.</summary>
		public const float Step = 1f / 30f;

		internal static double now;

		public static float time { get { return (float)now; } }
		public static float deltaTime { get { return Step; } }
		public static float realtimeSinceStartup { get { return (float)now; } }
		public static int frameCount { get; internal set; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
		public static float dpi { get; internal set; }
		public static ScreenOrientation orientation { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }

		internal static void Reset()
		{
			width = 640;
			height = 1136;
			dpi = 326;
			orientation = ScreenOrientation.Portrait;
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
		}
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319 }

	public static class Input
	{
		internal static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
		internal static readonly HashSet<string> keysDown = new HashSet<string>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Vector3 lastMouse;

		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount { get; internal set; }

		public static bool GetMouseButton(int button) { return held[button]; }
		public static bool GetMouseButtonDown(int button) { return down[button]; }
		public static bool GetMouseButtonUp(int button) { return up[button]; }

		public static bool GetKeyDown(string name) { return keysDown.Contains(name.ToLowerInvariant()); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key.ToString().ToLowerInvariant()); }

		/// <summary>"Mouse X" and "Mouse Y" follow the mouse's move since the last frame, as the engine's defaults.</summary>
		public static float GetAxis(string axisName)
		{
			float v;
			if (axes.TryGetValue(axisName, out v)) return v;
			if (axisName == "Mouse X") return (mousePosition.x - lastMouse.x) * 0.1f;
			if (axisName == "Mouse Y") return (mousePosition.y - lastMouse.y) * 0.1f;
			return 0f;
		}

		internal static void EndFrame()
		{
			Array.Clear(down, 0, 3);
			Array.Clear(up, 0, 3);
			keysDown.Clear();
			lastMouse = mousePosition;
		}

		internal static void Reset()
		{
			EndFrame();
			Array.Clear(held, 0, 3);
			axes.Clear();
			mousePosition = lastMouse = Vector3.zero;
			touchCount = 0;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Host.AddLog("log", message); }
		public static void Log(object message, Object context) { Host.AddLog("log", message); }
		public static void LogWarning(object message) { Host.AddLog("warning", message); }
		public static void LogWarning(object message, Object context) { Host.AddLog("warning", message); }
		public static void LogError(object message) { Host.AddLog("error", message); }
		public static void LogError(object message, Object context) { Host.AddLog("error", message); }
		public static void LogException(Exception e) { Host.AddLog("error", e); }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, WP8Player = 20 }

	public static class Application
	{
		public static RuntimePlatform platform
		{
#if UNITY_ANDROID
			get { return RuntimePlatform.Android; }
#else
			get { return RuntimePlatform.IPhonePlayer; }
#endif
		}

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string persistentDataPath { get { return Host.DataPath; } }
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }

		public static void LoadLevel(string name) { Host.RequestLevel(name); }
		public static void LoadLevel(int index) { Host.RequestLevel(Host.SceneNames[index]); }
		public static void OpenURL(string url) { Host.Urls.Add(url); }
		public static void Quit() { Host.QuitRequested = true; }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return Application.platform == RuntimePlatform.Android ? "Android device" : "iPhone"; } }
		public static string deviceUniqueIdentifier { get { return "player-device"; } }
	}

	/// <summary>Kept in memory and written to PlayerPrefs.txt in the data folder on each change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath { get { return Path.Combine(Host.DataPath, "PlayerPrefs.txt"); } }

		internal static void Reset() { values = null; }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (!File.Exists(FilePath)) return values;
				foreach (string line in File.ReadAllLines(FilePath))
				{
					string[] p = line.Split('\t');
					if (p.Length != 3) continue;
					string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
					if (p[0] == "i") values[key] = int.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
					else if (p[0] == "f") values[key] = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
					else values[key] = v;
				}
				return values;
			}
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Host.DataPath);
			File.WriteAllLines(FilePath, Values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p =>
				(p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(p.Key) + "\t" +
				Uri.EscapeDataString(Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));
		}

		/// <summary>The saved pairs, for the host's print.</summary>
		public static IEnumerable<KeyValuePair<string, object>> All() { return Values.OrderBy(p => p.Key, StringComparer.Ordinal); }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}

	/// <summary>iOS local notifications. The game schedules none, so cancelling and clearing find none.</summary>
	public static class NotificationServices
	{
		public static void CancelAllLocalNotifications() { }
		public static void ClearLocalNotifications() { }
	}
}
