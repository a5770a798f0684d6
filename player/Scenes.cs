using UnityEngine;

namespace Player
{
	/// <summary>
	/// The scene table: for each scene the game loads by name, and each test screen its files hold, a
	/// builder that creates the objects the scene holds, the way the scene would.
	/// </summary>
	public static class Scenes
	{
		public static void Register()
		{
			// These two scenes hold none of the project's scripts.
			Host.RegisterScene("IntroAnimation", () => { });
			Host.RegisterScene("LandingScene", () => { });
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
