/*
 * Shows a localized text block in a scrollable IMGUI box centred on the screen and scaled by
 * UI.GetUIScale() about that centre. OnEnable rebuilds the text. OnGUI draws it with offsetY as
 * the scroll position. While a press that began over the drawn box is held for more than 0.1 s,
 * the text scrolls with the vertical mouse axis, clamped to 0..maxOffset.
 */
using UnityEngine;

public class SimpleTextBox : MonoBehaviour
{
		public GUIStyle sty;
		public string text;
		public float offsetY;
		private float lastClick;
		private bool isScrolling;
		public float maxOffset = 100f;
		private float scrollSpeed = 20;
	
		private float uiScale = 1f;
	
		void Start()
		{
				uiScale = UI.GetUIScale();
		}
	
		// Localize on enable.
		void OnEnable()
		{
				Localize();
		}

		public void Localize()
		{
				// Rebuilt on every enable, so headings fetched through Localization.Get reflect
				// the language at that moment.
				text = "\n<b>" + Localization.Get("responsible_for_this_game") + ":</b>\n\n" + Localization.Get("beeline_interactive") + "\n100 Example Street, Suite 1\nSpringfield, Example State 00000\nUSA\n\n<b>" + Localization.Get("california_operation") + "</b>\nCEO: Jane Doe\nlegal@company.example\nTel:\t+1 (555) 010-0000 (" + Localization.Get("not_for_game_support") + ")\nFax:\t+1 (555) 010-0001\n\n<b>" + Localization.Get("youth_protection_officer") + "</b>\nJohn Roe\nExample Law, Springfield, Example State USA\nyouthprotection@company.example\n\n";
		}
		
		void OnGUI()
		{
				// Compensate scale.
				float halfBoxWidth = 200f;
				// Extra box width added beyond the 400-pixel text area.
				float scrollCorr = 30f;
				float yCorr = 10;
				float x0 = Screen.width/2;
				float y0 = Screen.height/2;
				Vector3 screenScale = new Vector3(uiScale, uiScale, 1);
				Matrix4x4 m = GUI.matrix;
				// Scales by uiScale about the screen centre. The translation x0 − x0·s keeps the
				// centre fixed; for example, with width 1024 and s 2, x 512 maps to 512 × 2 − 512
				// = 512.
				GUI.matrix = Matrix4x4.TRS( new Vector3( x0 - x0 * uiScale, y0 - y0 * uiScale, 0 ), Quaternion.identity, screenScale );			
		
				// Then do the ordinary!
			
				Rect r = new Rect(Screen.width/2 - halfBoxWidth, Screen.height/2 - halfBoxWidth - yCorr, halfBoxWidth * 2f + scrollCorr, halfBoxWidth * 1.5f);
				GUILayout.BeginArea(r);
				// The y value returned by BeginScrollView is written back, so dragging the
				// built-in scrollbar also updates offsetY.
				Vector2 scrollPosition = new Vector2(Screen.width/2 - halfBoxWidth, offsetY);
				scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(halfBoxWidth * 2f + scrollCorr), GUILayout.Height(halfBoxWidth * 1.5f));
				offsetY = scrollPosition.y;
				GUI.skin.box.wordWrap = true;
				GUILayout.Box(text, sty);
				GUILayout.EndScrollView();
				GUILayout.EndArea();
				// Converts the rect to the drawn, scaled screen coordinates for the hit test
				// below.
				Vector3 topLeft = GUI.matrix.MultiplyPoint3x4(new Vector3(r.x, r.y, 0));
				r = new Rect(topLeft.x, topLeft.y, r.width * uiScale, r.height * uiScale);
		
				if(Input.GetMouseButtonDown(0))
				{
						lastClick = Time.time;
						// The hit test uses the rect as drawn (scaled) with y flipped, because Input
						// measures from the bottom; it allows 15 px extra on the right.
						if(Input.mousePosition.x > r.x)
						{
								if(Input.mousePosition.x < r.x + (r.width + 15f))
								{
										if(Input.mousePosition.y < Screen.height - r.y)
										{
												if(Input.mousePosition.y > Screen.height - (r.y + r.height))
												{
														isScrolling = true;
												}
										}
								}
						}
				}
		
				if(Input.GetMouseButtonUp(0))
				{
						isScrolling = false;
				}
		
				// Drag scrolling starts only after 0.1 s of holding, and it runs only while the
				// press started inside the box.
				if(isScrolling && Time.time > lastClick + 0.1f)
				{
						offsetY += Input.GetAxis("Mouse Y") * scrollSpeed;
						offsetY = Mathf.Clamp(offsetY, 0, maxOffset);
				}
		
				// Restores the matrix so other OnGUI drawing is not scaled.
				GUI.matrix = m;
		}
}
