// The engine stand-in's frame loop and the host's handle on it (not a Unity API): the scene and prefab
// tables, the MonoBehaviour lifecycle sent by reflection (Awake, OnEnable, Start, Update, LateUpdate, OnGUI,
// OnDisable, OnDestroy, OnApplicationPause, OnLevelWasLoaded), Invoke by name, coroutines, destruction at
// the end of the frame, level loading, input set by the host, SDK callbacks run later (Later), and what
// the run records (log, URLs opened, scenes loaded, sounds played, native alerts). The player and the
// tests drive the game through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public sealed class Sound
		{
			public readonly string clip, source;
			public readonly float time;
			public Sound(string clip, float time, string source) { this.clip = clip; this.time = time; this.source = source; }
			public override string ToString() { return clip + " at " + time.ToString("0.00") + "s (" + source + ")"; }
		}

		/// <summary>A native alert opened by a platform stand-in; the host presses one of its buttons.</summary>
		public sealed class Alert
		{
			public readonly string title, message;
			public readonly string[] buttons;
			internal readonly Action<int> answer;
			public Alert(string title, string message, string[] buttons, Action<int> answer) { this.title = title; this.message = message; this.buttons = buttons; this.answer = answer; }
			public override string ToString() { return "\"" + title + "\" " + message + " [" + string.Join(" | ", buttons.Select((b, i) => i + ": " + b)) + "]"; }
		}

		sealed class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public double due;
			public float repeat;
		}

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		static readonly List<KeyValuePair<double, Action>> later = new List<KeyValuePair<double, Action>>();
		static List<MonoBehaviour> deferred;
		static string pendingLevel;
		static bool buildingPrefab;

		public static readonly List<string> Log = new List<string>();
		public static readonly List<string> Urls = new List<string>();
		public static readonly List<string> ScenesLoaded = new List<string>();
		public static readonly List<Sound> Sounds = new List<Sound>();
		public static readonly List<Alert> Alerts = new List<Alert>();
		/// <summary>Exceptions thrown by the game's scripts; the frame goes on, as on the device.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		public static bool QuitRequested;
		public static string DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "match3-player");
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static string[] SceneNames { get { return scenes.Select(s => s.Key).ToArray(); } }

		/// <summary>Raised by Reset: the SDK stand-ins drop their static state (subscribers, caches, test settings).</summary>
		public static event Action Resetting;

		/// <summary>Adds a scene the game can load by name; its builder creates the scene's objects. A scene registered again keeps its build index.</summary>
		public static void RegisterScene(string name, Action build)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			KeyValuePair<string, Action> scene = new KeyValuePair<string, Action>(name, build);
			if (index < 0) scenes.Add(scene);
			else scenes[index] = scene;
		}

		/// <summary>Adds a prefab Resources.Load returns by this name; its builder creates the prefab's objects, kept out of the scene.</summary>
		public static void RegisterPrefab(string name, Func<GameObject> build) { prefabs[name] = build; }

		/// <summary>The registered prefab of this name, built as an asset: not in the scene, nothing awoken. Null when none.</summary>
		internal static GameObject BuildPrefab(string name)
		{
			Func<GameObject> build;
			if (!prefabs.TryGetValue(name, out build)) return null;
			buildingPrefab = true;
			try { return build(); }
			finally { buildingPrefab = false; }
		}

		/// <summary>Drops every object and record and starts the clock again; the scene table stays.</summary>
		public static void Reset(string dataPath)
		{
			foreach (GameObject g in objects.ToList()) Forget(g);
			objects.Clear();
			invokes.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			later.Clear();
			deferred = null;
			pendingLevel = null;
			Log.Clear(); Urls.Clear(); ScenesLoaded.Clear(); Sounds.Clear(); Errors.Clear(); Alerts.Clear();
			QuitRequested = false;
			if (dataPath != null) DataPath = dataPath;
			Time.now = 0;
			Time.frameCount = 0;
			Screen.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			Resources.Reset();
			Random.generator = new System.Random(1);
			GUI.Controls = new List<GUI.Control>();
			GUI.pendingClick = GUI.pendingText = null;
			Application.loadedLevel = -1;
			Application.loadedLevelName = null;
			AndroidJavaClass.Reset();
			if (Resetting != null) Resetting();
		}

		public static void SetScreen(int width, int height, float dpi)
		{
			Screen.width = width;
			Screen.height = height;
			Screen.dpi = dpi;
			Screen.orientation = width > height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
		}

		// ---- objects ----

		internal static void Register(GameObject g) { if (!buildingPrefab) objects.Add(g); }

		/// <summary>Every live GameObject, in creation order.</summary>
		public static IEnumerable<GameObject> Objects() { return objects.Where(g => !g.destroyed).ToList(); }

		public static IEnumerable<GameObject> Roots() { return Objects().Where(g => g.transform.parent == null); }

		public static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

		/// <summary>Finds an object by its path from a root, e.g. "MapUI/pauseButton".</summary>
		public static GameObject Find(string path)
		{
			string[] parts = path.Split(new[] { '/' }, 2);
			foreach (GameObject root in Roots().Where(r => r.name == parts[0]))
			{
				Transform t = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
				if (t != null) return t.gameObject;
			}
			return null;
		}

		/// <summary>Builds objects as a scene does: every Awake and OnEnable runs after the build, fields set.</summary>
		public static void Build(Action build)
		{
			bool outer = deferred == null;
			if (outer) deferred = new List<MonoBehaviour>();
			try { build(); }
			finally
			{
				if (outer)
				{
					List<MonoBehaviour> pending = deferred;
					deferred = null;
					foreach (MonoBehaviour b in pending)
						if (!b.destroyed && b.gameObject.activeInHierarchy) Awaken(b);
				}
			}
		}

		internal static void Added(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || buildingPrefab) return;
			if (deferred != null) deferred.Add(b);
			else if (c.gameObject.activeInHierarchy) Awaken(b);
		}

		static void Awaken(MonoBehaviour b)
		{
			if (b.awoken) return;
			b.awoken = true;
			Call(b, "Awake");
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
		}

		internal static void ActiveChanged(GameObject g, bool nowActive)
		{
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
			{
				if (nowActive)
				{
					if (!b.awoken) { if (deferred == null) Awaken(b); }
					else if (b.enabled) Call(b, "OnEnable");
				}
				else
				{
					if (b.awoken && b.enabled) Call(b, "OnDisable");
					coroutines.RemoveAll(c => c.owner == b);
				}
			}
		}

		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (!b.awoken || !b.gameObject.activeInHierarchy) return;
			Call(b, b.enabled ? "OnEnable" : "OnDisable");
		}

		// ---- messages ----

		static MethodInfo Method(Type type, string name, int args)
		{
			string key = type.FullName + "." + name + "/" + args;
			MethodInfo m;
			if (methodCache.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethod);
			methodCache[key] = m;
			return m;
		}

		/// <summary>Sends a message by name, whatever its access; true when the behaviour has it.</summary>
		public static bool Call(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = Method(b.GetType(), name, args == null ? 0 : args.Length);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(b, args == null || args.Length == 0 ? null : args);
				if (name == "Start" && result is IEnumerator) StartCoroutine(b, (IEnumerator)result);
			}
			catch (TargetInvocationException e) { Fault(e.InnerException); }
			catch (ArgumentException e) { Fault(e); }
			return true;
		}

		static void Fault(Exception e)
		{
			Errors.Add(e);
			AddLog("exception", e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		static List<MonoBehaviour> Live()
		{
			return objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy; }

		/// <summary>Sends a message to every active behaviour, as the engine does for application events.</summary>
		public static void Broadcast(string name, params object[] args)
		{
			foreach (MonoBehaviour b in Live()) if (Runs(b)) Call(b, name, args);
		}

		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

		// ---- the frame ----

		/// <summary>Runs one frame: Start, Update, Invokes, coroutines, LateUpdate, OnGUI, then the end of the frame.</summary>
		public static void Frame()
		{
			Time.frameCount++;
			foreach (MonoBehaviour b in Live())
				if (Runs(b) && !b.started) { b.started = true; Call(b, "Start"); }
			foreach (MonoBehaviour b in Live())
				if (Runs(b) && b.started) Call(b, "Update");
			RunInvokes();
			RunLater();
			RunCoroutines();
			foreach (MonoBehaviour b in Live())
				if (Runs(b) && b.started) Call(b, "LateUpdate");
			GUI.BeginFrame();
			foreach (MonoBehaviour b in Live())
				if (Runs(b) && b.started) Call(b, "OnGUI");
			GUI.EndFrame();
			EndOfFrame();
			Input.EndFrame();
			Time.now += Time.Step;
		}

		/// <summary>Runs frames until the clock has moved on by the given seconds.</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / Time.Step));
			for (int i = 0; i < frames && !QuitRequested; i++) Frame();
		}

		static void EndOfFrame()
		{
			DestroyDue();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				Load(level, true);
			}
		}

		static void DestroyDue()
		{
			List<KeyValuePair<Object, double>> due = destroyQueue.Where(p => p.Value <= Time.now + 1e-6).ToList();
			destroyQueue.RemoveAll(p => p.Value <= Time.now + 1e-6);
			foreach (KeyValuePair<Object, double> p in due) if (p.Key) DestroyNow(p.Key);
		}

		// ---- invoke and coroutines ----

		internal static void AddInvoke(MonoBehaviour b, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { target = b, method = method, due = Time.now + time, repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour b, string method)
		{
			invokes.RemoveAll(i => i.target == b && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour b, string method) { return invokes.Any(i => i.target == b && i.method == method); }

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.Where(i => i.due <= Time.now + 1e-6).OrderBy(i => i.due).ToList())
			{
				if (!invokes.Contains(i)) continue;
				if (i.repeat > 0) i.due += i.repeat; else invokes.Remove(i);
				if (!i.target) continue;
				if (!Call(i.target, i.method)) AddLog("error", "Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
			}
			invokes.RemoveAll(i => !i.target);
		}

		/// <summary>Runs an action in the frame when the clock has moved on by the given seconds (at least the next frame), as an SDK calls back later.</summary>
		public static void Later(float seconds, Action action)
		{
			later.Add(new KeyValuePair<double, Action>(Time.now + Math.Max(seconds, 1e-4), action));
		}

		static void RunLater()
		{
			foreach (KeyValuePair<double, Action> p in later.Where(p => p.Key <= Time.now + 1e-6).ToList())
			{
				later.Remove(p);
				try { p.Value(); }
				catch (Exception e) { Fault(e); }
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
		{
			Coroutine c = new Coroutine(b, routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour b, IEnumerator routine)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == b && (routine == null || c.stack.Contains(routine))).ToList())
			{
				c.done = true;
				coroutines.Remove(c);
			}
		}

		static void Advance(Coroutine c)
		{
			while (c.stack.Count > 0)
			{
				bool more;
				try { more = c.stack.Peek().MoveNext(); }
				catch (Exception e) { Fault(e); more = false; c.stack.Clear(); }
				if (!more) { if (c.stack.Count > 0) c.stack.Pop(); continue; }
				object y = c.stack.Peek().Current;
				if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
				c.resumeAt = y is WaitForSeconds ? Time.now + ((WaitForSeconds)y).seconds : Time.now + 1e-4;
				c.waitingFor = y as Coroutine;
				return;
			}
			c.done = true;
			coroutines.Remove(c);
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.done) continue;
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
				if (c.resumeAt > Time.now + 1e-6 || (c.waitingFor != null && !c.waitingFor.done)) continue;
				Advance(c);
			}
		}

		// ---- destruction and scenes ----

		internal static void ScheduleDestroy(Object obj, double time) { destroyQueue.Add(new KeyValuePair<Object, double>(obj, time)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj is Transform) { AddLog("error", "Destroying the transform component is not permitted."); return; }
			GameObject g = obj as GameObject;
			if (g != null)
			{
				List<GameObject> subtree = g.transform.Subtree().Select(t => t.gameObject).ToList();
				foreach (GameObject s in subtree)
					if (s.activeInHierarchy)
						foreach (MonoBehaviour b in s.components.OfType<MonoBehaviour>()) if (b.awoken && b.enabled) Call(b, "OnDisable");
				foreach (GameObject s in subtree)
					foreach (MonoBehaviour b in s.components.OfType<MonoBehaviour>()) if (b.awoken) Call(b, "OnDestroy");
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				foreach (GameObject s in subtree) Forget(s);
				return;
			}
			MonoBehaviour mb = obj as MonoBehaviour;
			if (mb != null && mb.awoken)
			{
				if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
				Call(mb, "OnDestroy");
			}
			Component c = obj as Component;
			if (c != null) c.gameObject.components.Remove(c);
			obj.destroyed = true;
		}

		static void Forget(GameObject g)
		{
			foreach (Component c in g.components)
			{
				c.destroyed = true;
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null) { coroutines.RemoveAll(x => x.owner == b); invokes.RemoveAll(x => x.target == b); }
			}
			g.destroyed = true;
			objects.Remove(g);
		}

		internal static void RequestLevel(string name) { pendingLevel = name; }

		/// <summary>Starts the game with this scene, as the player launching it: no OnLevelWasLoaded.</summary>
		public static void LoadScene(string name) { Load(name, false); }

		/// <summary>Destroys what is not kept, builds the scene and, for a level loaded later, sends OnLevelWasLoaded.</summary>
		static void Load(string name, bool sendLoaded)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0)
			{
				AddLog("error", "Level '" + name + "' couldn't be loaded: it is not in the scene table (" + string.Join(", ", SceneNames) + ").");
				return;
			}
			foreach (GameObject root in Roots().Where(r => !r.persistent).ToList()) DestroyNow(root);
			GUI.Controls = new List<GUI.Control>();
			Application.loadedLevel = index;
			Application.loadedLevelName = name;
			ScenesLoaded.Add(name);
			Build(scenes[index].Value);
			// What the scene's Awake calls destroyed goes before the scene runs, as in the engine: it never starts.
			DestroyDue();
			if (sendLoaded)
				foreach (MonoBehaviour b in Live())
					if (Runs(b) && !Call(b, "OnLevelWasLoaded", index)) Call(b, "OnLevelWasLoaded");
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			Component comp = original as Component;
			GameObject source = original as GameObject ?? (comp != null ? comp.gameObject : null);
			if (source == null)
			{
				Object copy = original is Material ? new Material((Material)original) : original is Mesh ? new Mesh((Mesh)original) : (Object)original;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = null;
			Build(() =>
			{
				clone = CloneTree(source, map);
				foreach (KeyValuePair<object, object> p in map.ToList())
					if (p.Key is Component) CopyFields(p.Key, p.Value, map);
				clone.name = source.name + "(Clone)";
				if (position.HasValue) clone.transform.position = position.Value;
				if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			});
			return comp != null ? (Object)map[comp] : clone;
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(source.name);
			g.tag = source.tag;
			g.layer = source.layer;
			map[source] = g;
			map[source.transform] = g.transform;
			if (!source.activeSelf) g.SetActive(false);
			foreach (Component c in source.components.Skip(1)) map[c] = g.AddComponent(c.GetType());
			foreach (Transform child in source.transform.children)
			{
				GameObject cg = CloneTree(child.gameObject, map);
				cg.transform.parentTransform = g.transform;
				g.transform.children.Add(cg.transform);
			}
			return g;
		}

		static readonly Assembly engine = typeof(Object).Assembly;

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
			if (f.DeclaringType.Assembly == engine) return true;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f) && Copied(f.FieldType)) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		/// <summary>What the engine serializes: plain values, assets and objects, arrays and lists of them, [Serializable] classes of the game's own.</summary>
		static bool Copied(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Copied(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copied(t.GetGenericArguments()[0]);
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Array a = v as Array;
			if (a != null)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			IList list = v as IList;
			if (list != null)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			object instance = Activator.CreateInstance(v.GetType(), true);
			CopyFields(v, instance, map);
			return instance;
		}

		// ---- input and records ----

		public static void MoveMouse(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); }

		public static void MouseButton(bool pressed)
		{
			if (pressed == Input.held[0]) return;
			Input.held[0] = pressed;
			if (pressed) Input.down[0] = true; else Input.up[0] = true;
			Input.touchCount = pressed ? 1 : 0;
		}

		public static void PressKey(string name) { Input.keysDown.Add(name.ToLowerInvariant()); }
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }

		/// <summary>Clicks, on the next frame, the first OnGUI button or toggle whose text contains this.</summary>
		public static void ClickGui(string text) { GUI.pendingClick = text; }
		/// <summary>Whether the last ClickGui found its control.</summary>
		public static bool GuiClickPending { get { return GUI.pendingClick != null; } }
		public static void CancelGuiClick() { GUI.pendingClick = null; }
		/// <summary>The next text field drawn returns this text.</summary>
		public static void TypeText(string text) { GUI.pendingText = text; }

		public static void ShowAlert(Alert alert) { Alerts.Add(alert); }

		/// <summary>Presses button N of the oldest open alert; false when none is open or it has no such button.</summary>
		public static bool Answer(int button)
		{
			if (Alerts.Count == 0 || button < 0 || button >= Alerts[0].buttons.Length) return false;
			Alert alert = Alerts[0];
			Alerts.RemoveAt(0);
			alert.answer(button);
			return true;
		}

		internal static void AddLog(string level, object message)
		{
			Log.Add(level + ": " + (message == null ? "Null" : message.ToString()));
		}
	}
}
