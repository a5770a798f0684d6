/*
 * Runs the game as a text-driven session: the constructor resets Host with the data path and
 * registers the scenes, Start loads a named scene and runs one frame, and Execute turns each
 * command line into Host input and frames before returning Screen's text. Screen prints the
 * visible texts, a Match3 board if one exists, the GUI controls and the alerts, then only those
 * URLs, scene loads, sounds, log lines and errors added since the previous print. Quit turns true
 * on the quit command or when Host reports a quit request after a command.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// One run of the game: starts a scene through the scene table and carries out the player's commands,
	/// one a line, returning what is on the screen after each. The tests drive the game through it too.
	/// </summary>
	public sealed class Session
	{
		/// <summary>
		/// Counts of Host list entries already printed; Screen skips that many and then sets them
		/// to the current counts, so each entry is printed once.
		/// </summary>
		int urlsShown, scenesShown, soundsShown, logShown, errorsShown;

		/// <summary>
		/// The log counter advances even while this is false, so lines logged while it is off are
		/// never printed later.
		/// </summary>
		public bool ShowLog;
		public bool Quit { get; private set; }

		public Session(string dataPath)
		{
			Host.Reset(dataPath);
			Scenes.Register();
		}

		/// <summary>Loads the first scene and runs its first frame; false when the table has no such scene.</summary>
		public bool Start(string scene)
		{
			if (!Host.SceneNames.Contains(scene)) return false;
			Host.LoadScene(scene);
			Host.Frame();
			return true;
		}

		public string Execute(string line)
		{
			// The line splits into at most two parts, so "drag 10 20 300 20" gives "drag" and "10
			// 20 300 20".
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return "";
			string arg = words.Length > 1 ? words[1].Trim() : "";
			string note = null;
			switch (words[0])
			{
				// Number uses float.Parse, so a non-numeric argument throws FormatException here
				// and in the other numeric commands.
				case "wait": Host.Run(Number(arg)); break;
				case "click":
					note = PointAt(arg);
					// The press and the release each get their own frame, so the game sees the
					// button down in one frame and up in the next; when PointAt returns a note,
					// nothing is pressed.
					if (note == null) { Host.MouseButton(true); Host.Frame(); Host.MouseButton(false); Host.Frame(); }
					break;
				case "press":
					note = PointAt(arg);
					if (note == null) { Host.MouseButton(true); Host.Frame(); }
					break;
				case "release": Host.MouseButton(false); Host.Frame(); break;
				// Drag reads the four numbers as start x, start y, end x, end y.
				case "drag": Drag(arg.Split(' ').Select(Number).ToArray()); break;
				case "key": Host.PressKey(arg); Host.Frame(); break;
				case "gui":
					Host.ClickGui(arg);
					Host.Frame();
					// A click still pending after the frame was taken by no control, so it is
					// cancelled and reported.
					if (Host.GuiClickPending) { Host.CancelGuiClick(); note = "no GUI button with the text \"" + arg + "\""; }
					break;
				case "type": Host.TypeText(arg); Host.Frame(); break;
				case "answer":
					if (!Host.Answer((int)Number(arg))) note = "no open alert has a button " + arg;
					Host.Frame();
					break;
				case "pause": Host.Pause(true); Host.Frame(); break;
				case "resume": Host.Pause(false); Host.Frame(); break;
				case "load": Application.LoadLevel(arg); Host.Frame(); break;
				case "screen":
					// "screen W H" turns or resizes the screen (the game sees it from its next frame).
					float[] size = arg.Length > 0 ? arg.Split(' ').Select(Number).ToArray() : null;
					// Only exactly two numbers resize the screen; the current dpi is kept.
					if (size != null && size.Length == 2) { Host.SetScreen((int)size[0], (int)size[1], UnityEngine.Screen.dpi); Host.Frame(); }
					break;
				// Returns before Screen, so the printed-entry counters do not advance.
				case "prefs": return string.Join("\n", PlayerPrefs.All().Select(p => p.Key + " = " + Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "\n";
				case "quit": Quit = true; return "";
				default: return "unknown command: " + words[0] + " (wait, click, press, release, drag, key, gui, type, answer, pause, resume, load, screen [W H], prefs, quit)\n";
			}
			if (Host.QuitRequested) Quit = true;
			return (note == null ? "" : note + "\n") + Screen();
		}

		static float Number(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }

		/// <summary>Moves the mouse over the screen point of the object's renderer; a note when it can't.</summary>
		static string PointAt(string path)
		{
			GameObject target = Host.Find(path);
			if (target == null) return "no object at " + path;
			Camera cam = UnityEngine.Camera.main;
			if (cam == null) return "no main camera to click through";
			Renderer r = target.GetComponent<Renderer>();
			// The renderer's bounds centre is aimed at when there is one, otherwise the object's
			// position.
			Vector3 p = cam.WorldToScreenPoint(r != null ? r.bounds.center : target.transform.position);
			Host.MoveMouse(p.x, p.y);
			return null;
		}

		static void Drag(float[] v)
		{
			const int steps = 10;
			Host.MoveMouse(v[0], v[1]);
			Host.MouseButton(true);
			Host.Frame();
			for (int i = 1; i <= steps; i++)
			{
				// With 10 steps from (0, 0) to (100, 50), step 3 moves to (30, 15), and step 10
				// lands exactly on the end point.
				Host.MoveMouse(v[0] + (v[2] - v[0]) * i / steps, v[1] + (v[3] - v[1]) * i / steps);
				Host.Frame();
			}
			Host.MouseButton(false);
			Host.Frame();
		}

		/// <summary>The board in the cell codes of a level's layout (see FileManager), a row a line, and the level's score.</summary>
		static void Board(StringBuilder sb, Match3 m3)
		{
			// The board is always read as 9 by 9 cells.
			sb.AppendFormat("board: score {0}, jelly cleared {1}\n", m3.level.score, m3.level.jellyCleared);
			for (int y = 0; y < 9; y++)
			{
				for (int x = 0; x < 9; x++)
				{
					Match3.Candy candy = m3.GetCandy(new Match3.Int2(x, y));
					Match3.Mask mask = m3.GetMask(new Match3.Int2(x, y));
					// Modifiers above Normal get their layout code by reverse lookup in
					// FileManager.Pieces, or the enum name if none matches; a colour letter
					// follows from Colours at type minus 1.
					string code = candy.modifier <= Match3.CandyModifier.Normal ? ""
						: FileManager.Pieces.FirstOrDefault(p => p.Value == candy.modifier).Key ?? candy.modifier.ToString();
					if (candy.type != Match3.CandyType.None) code += FileManager.Colours[(int)candy.type - 1];
					// Masks at Boundary or above replace the whole code; a cell with no code
					// prints "_".
					if (mask.type >= Match3.MaskType.Boundary) code = FileManager.Masks[(int)mask.type].ToString();
					else if (code == "") code = "_";
					// Masks between Normal and Boundary, ice, spawn point and exit show after a
					// slash, and each cell is padded to 7 columns.
					string flags = (mask.type > Match3.MaskType.Normal && mask.type < Match3.MaskType.Boundary ? FileManager.Masks[(int)mask.type].ToString() : "")
						+ (mask.ice ? "i" : "") + (mask.isSpawnPoint ? "s" : "") + (mask.isExit ? "x" : "");
					sb.Append((flags == "" ? code : code + "/" + flags).PadRight(7));
				}
				sb.Append('\n');
			}
		}

		/// <summary>What a user would see: texts, OnGUI controls, alerts, and what happened since the last print.</summary>
		public string Screen()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat(CultureInfo.InvariantCulture, "== {0}  t={1:0.00}s  frame {2}\n", Application.loadedLevelName, Time.time, Time.frameCount);
			Camera cam = UnityEngine.Camera.main;
			foreach (GameObject g in Host.Objects().Where(o => o.activeInHierarchy))
			{
				string text = Scenes.TextOf(g);
				if (string.IsNullOrWhiteSpace(text)) continue;
				// Without a main camera the world position is printed and nothing is culled as off
				// screen.
				Vector3 p = cam != null ? cam.WorldToScreenPoint(g.transform.position) : g.transform.position;
				// Text placed off the screen is not seen.
				if (cam != null && (p.x < 0 || p.y < 0 || p.x > UnityEngine.Screen.width || p.y > UnityEngine.Screen.height)) continue;
				sb.AppendFormat(CultureInfo.InvariantCulture, "text {0} \"{1}\" at ({2:0}, {3:0})\n", Host.PathOf(g.transform), text.Replace("\n", "\\n"), p.x, p.y);
			}
			// Only the first Match3 that has a board is printed.
			Match3 board = Host.Objects().Select(o => o.GetComponent<Match3>()).FirstOrDefault(m => m != null && m.HasBoard);
			if (board != null) Board(sb, board);
			foreach (GUI.Control c in GUI.Controls) sb.Append("gui ").Append(c).Append('\n');
			foreach (Host.Alert a in Host.Alerts) sb.Append("alert ").Append(a).Append('\n');
			foreach (string u in Host.Urls.Skip(urlsShown)) sb.Append("url opened: ").Append(u).Append('\n');
			foreach (string s in Host.ScenesLoaded.Skip(scenesShown)) sb.Append("scene loaded: ").Append(s).Append('\n');
			foreach (Host.Sound s in Host.Sounds.Skip(soundsShown)) sb.Append("sound: ").Append(s).Append('\n');
			if (ShowLog) foreach (string l in Host.Log.Skip(logShown)) sb.Append(l).Append('\n');
			foreach (Exception e in Host.Errors.Skip(errorsShown)) sb.Append("error: ").Append(e.GetType().Name).Append(": ").Append(e.Message).Append('\n');
			if (Host.QuitRequested) sb.Append("the game quit\n");
			urlsShown = Host.Urls.Count;
			scenesShown = Host.ScenesLoaded.Count;
			soundsShown = Host.Sounds.Count;
			logShown = Host.Log.Count;
			errorsShown = Host.Errors.Count;
			return sb.ToString();
		}
	}
}
