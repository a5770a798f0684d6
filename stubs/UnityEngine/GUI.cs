// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout and their styles): each OnGUI pass
// records the controls it draws (kind, screen rectangle, text) in GUI.Controls. Button and Toggle return
// true on the frame the host clicks that control (Host.ClickGui); text fields return what the host typed.
// GUILayout places its controls with a plain top-to-bottom, left-to-right layout; rectangles
// drawn inside an area or a scroll view are relative to it, and a scroll view moves its content.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class GUIStyle
	{
		public bool wordWrap;
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { wordWrap = other.wordWrap; fontSize = other.fontSize; alignment = other.alignment; }
	}

	public class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle(), button = new GUIStyle(), label = new GUIStyle(), textArea = new GUIStyle(), textField = new GUIStyle();
	}

	public sealed class GUILayoutOption
	{
		internal readonly bool isWidth;
		internal readonly float value;
		internal GUILayoutOption(bool isWidth, float value) { this.isWidth = isWidth; this.value = value; }
	}

	public static class GUI
	{
		public sealed class Control
		{
			public string kind, text;
			public Rect rect;
			public bool enabled;
			public override string ToString() { return kind + " \"" + text + "\" at " + rect + (enabled ? "" : " (disabled)"); }
		}

		internal static List<Control> drawing = new List<Control>();
		internal static string pendingClick, pendingText;

		/// <summary>The controls drawn by the last frame's OnGUI calls.</summary>
		public static List<Control> Controls = new List<Control>();

		public static bool enabled = true;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin = new GUISkin();
		/// <summary>
		/// The color is stored but never tints what is recorded, unlike Unity, which tints the
		/// controls drawn after it is set.
		/// </summary>
		public static Color color = Color.white;

		internal static void BeginFrame()
		{
			drawing = new List<Control>();
			enabled = true;
			matrix = Matrix4x4.identity;
			GUILayout.Reset();
		}

		internal static void EndFrame()
		{
			Controls = drawing;
		}

		internal static Control Record(string kind, Rect r, string text)
		{
			Vector2 o = GUILayout.Origin;
			r = new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x, r.y, 0)), b = matrix.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0));
			Control c = new Control { kind = kind, text = text ?? "", rect = new Rect(a.x, a.y, b.x - a.x, b.y - a.y), enabled = enabled };
			drawing.Add(c);
			return c;
		}

		internal static bool Clicked(Control c)
		{
			if (pendingClick == null || !c.enabled || c.text.IndexOf(pendingClick, StringComparison.OrdinalIgnoreCase) < 0) return false;
			pendingClick = null;
			return true;
		}

		internal static string Typed(string current)
		{
			if (pendingText == null || !enabled) return current;
			string t = pendingText;
			pendingText = null;
			return t;
		}

		public static bool Button(Rect position, string text) { return Clicked(Record("button", position, text)); }
		/// <summary>
		/// The style is ignored here, as in the other style overloads below, while Unity draws and
		/// sizes the control with it.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text); }
		public static bool Toggle(Rect position, bool value, string text) { return Clicked(Record("toggle", position, text + (value ? " [x]" : " [ ]"))) ? !value : value; }
		public static void Label(Rect position, string text) { Record("label", position, text); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("label", position, text); }
		public static void Box(Rect position, string text) { Record("box", position, text); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("box", position, text); }
		public static void Box(Rect position, Texture image) { Record("box", position, image == null ? "" : "[" + image.name + "]"); }
		public static void Box(Rect position, Texture image, GUIStyle style) { Box(position, image); }
		/// <summary>
		/// The texture is recorded as a box here, while Unity draws it with no box around it.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image) { Box(position, image); }
		public static string TextArea(Rect position, string text) { Record("textarea", position, text); return Typed(text); }
		public static string TextField(Rect position, string text) { Record("textfield", position, text); return Typed(text); }

		/// <summary>
		/// No dragging moves this slider: only text typed by the host, parsed and clamped, changes
		/// the value, unlike Unity, where the mouse moves it.
		/// </summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Record("slider", position, value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
			string typed = Typed(null);
			float v;
			return typed != null && float.TryParse(typed, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v)
				? Mathf.Clamp(v, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue)) : value;
		}
	}

	public static class GUILayout
	{
		// A layout group: its origin on the screen, its size, and where the next control goes.
		sealed class Group
		{
			public Vector2 origin;
			public float width, height, x, y, lineHeight;
			public bool horizontal;
			public Vector2 extent = new Vector2(-1, -1);
		}

		static readonly Stack<Group> groups = new Stack<Group>();

		internal static void Reset()
		{
			groups.Clear();
			groups.Push(new Group { width = Screen.width, height = Screen.height });
		}

		static Group Current { get { if (groups.Count == 0) Reset(); return groups.Peek(); } }

		/// <summary>Where GUI rectangles start: the top left of the innermost area or scroll view.</summary>
		internal static Vector2 Origin { get { return Current.origin; } }

		static Vector2 Size(string text, GUILayoutOption[] options, bool horizontal, float rest)
		{
			// Sizes here are fixed (22 high, and in a row 10 plus 8 per character wide), unlike
			// Unity, which measures the text with the style.
			Vector2 size = new Vector2(horizontal ? 10 + 8 * (text ?? "").Length : rest, 22);
			foreach (GUILayoutOption o in options ?? new GUILayoutOption[0])
				if (o.isWidth) size.x = o.value; else size.y = o.value;
			return size;
		}

		static void Advance(Group g, Vector2 size)
		{
			if (g.horizontal) { g.x += size.x + 4; g.lineHeight = Math.Max(g.lineHeight, size.y); }
			else g.y += size.y + 4;
		}

		static Rect Next(string text, GUILayoutOption[] options)
		{
			Group g = Current;
			Vector2 size = Size(text, options, g.horizontal, g.width - g.x);
			Rect r = new Rect(g.x, g.y, size.x, size.y);
			Advance(g, size);
			return r;
		}

		static void Begin(bool horizontal, Vector2 scroll, GUILayoutOption[] options)
		{
			Group g = Current;
			Vector2 size = Size("", options, false, g.width - g.x);
			bool sized = options != null && options.Length > 0;
			groups.Push(new Group
			{
				origin = g.origin + new Vector2(g.x, g.y) - scroll,
				width = size.x,
				height = sized ? size.y : g.height - g.y,
				horizontal = horizontal,
				extent = sized ? size : new Vector2(-1, -1)
			});
		}

		static void End()
		{
			if (groups.Count <= 1) return;
			Group done = groups.Pop();
			Vector2 size = done.extent.x >= 0 ? done.extent : done.horizontal ? new Vector2(done.x, done.lineHeight) : new Vector2(done.width, done.y);
			Advance(Current, size);
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(true, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(false, height); }

		public static void BeginArea(Rect screenRect)
		{
			groups.Push(new Group { origin = Current.origin + new Vector2(screenRect.x, screenRect.y), width = screenRect.width, height = screenRect.height });
		}

		public static void EndArea() { if (groups.Count > 1) groups.Pop(); }
		public static void BeginVertical(params GUILayoutOption[] options) { Begin(false, Vector2.zero, options); }
		public static void EndVertical() { End(); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { Begin(true, Vector2.zero, options); }
		public static void EndHorizontal() { End(); }

		/// <summary>The content moves up by the scroll position's y; the view keeps its place.</summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			// The scroll position comes back unchanged and no scrollbar is drawn, unlike Unity,
			// where the user can scroll the view.
			Begin(false, new Vector2(0, scrollPosition.y), options);
			return scrollPosition;
		}

		public static void EndScrollView() { End(); }
		public static void Space(float pixels) { Group g = Current; if (g.horizontal) g.x += pixels; else g.y += pixels; }

		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(Next(text, options), text); }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(Next(text, options), text); }
		public static void Box(string text, params GUILayoutOption[] options) { GUI.Box(Next(text, options), text); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Box(Next(text, options), text); }
		public static void Box(Texture image, params GUILayoutOption[] options) { GUI.Box(Next("", options), image); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.TextArea(Next(text, options), text); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.TextField(Next(text, options), text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Toggle(Next(text, options), value, text); }
	}
}
