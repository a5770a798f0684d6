/*
 * Shows a scrolling credits panel drawn with Unity's immediate-mode GUI. Start builds the credit
 * text once from localized labels, and OnEnable resets the scroll position. Each frame, OnGUI
 * draws sixteen placed images and the text inside a scroll view that is scaled about the screen
 * centre. The view moves by its own scroll bar or wheel, or by dragging the mouse vertically after
 * a press inside the panel. Both routes change offsetY, which is clamped to 0..maxOffset.
 */
using UnityEngine;

public class AboutTextBox : MonoBehaviour {

	/// <summary>
	/// Each imgN is drawn at posN, in scroll-view content coordinates, at its native pixel size.
	/// OnGUI reads the width and height of every one of them, so all sixteen must be assigned.
	/// </summary>
	public Texture2D img1;
	public Vector2 pos1;
	public Texture2D img2;
	public Vector2 pos2;
	public Texture2D img3;
	public Vector2 pos3;
	public Texture2D img4;
	public Vector2 pos4;
	public Texture2D img5;
	public Vector2 pos5;
	public Texture2D img6;
	public Vector2 pos6;
	public Texture2D img7;
	public Vector2 pos7;
	public Texture2D img8;
	public Vector2 pos8;
	public Texture2D img9;
	public Vector2 pos9;
	public Texture2D img10;
	public Vector2 pos10;
	public Texture2D img11;
	public Vector2 pos11;
	public Texture2D img12;
	public Vector2 pos12;
	public Texture2D img13;
	public Vector2 pos13;
	public Texture2D img14;
	public Vector2 pos14;
	public Texture2D img15;
	public Vector2 pos15;
	public Texture2D img16;
	public Vector2 pos16;

	public GUIStyle sty;
	public GUIStyle sty2;
	public GUIStyle sty3;
	/// <summary>
	/// Built in Start and drawn as the main layout box. text2 stays empty here and is drawn as a
	/// second box beneath it.
	/// </summary>
	private string text = "";
	private string text2 = string.Empty;
	
	private float startTime;
	
	/// <summary>
	/// Upper clamp for offsetY, in content pixels. offsetY starts at 10 and is reset to 10 on every
	/// enable.
	/// </summary>
	private float maxOffset = 3500f;
	private float offsetY = 10f;
	
	/// <summary>
	/// Multiplies the "Mouse Y" axis while dragging; for example, an axis value of 0.4 adds 2 to
	/// offsetY in that frame.
	/// </summary>
	private float scrollSpeed = 5f;
	/// <summary>
	/// Time of the last left press; drag movement is ignored until 0.1 s after it.
	/// </summary>
	private float lastClick;
	private bool isScrolling = false;
	
	private float uiScale = 1f;

	// Use this for initialization
	void Start () {
		// Read once, so a change in scale after Start is not picked up; OnGUI applies it through
		// the GUI matrix.
		uiScale = UI.GetUIScale();
		
		text = "v" + PlayerProfile.CURRENT_VERSION + "\n";
		text += "<size=18>© 2014 " + Localization.Get("peanuts_worldwide")+ " " + Localization.Get("llc") + "\n" +
				Localization.Get("all_game_code") + " © 2014 " + Localization.Get("beeline_interactive") + "</size>\n";
		text += "\n\n\n\n\n" +
				"<size=24><b>" + Localization.Get("development_team") + "</b></size>" + "\n\n\n" +
				Localization.Get("producer") + "\n" 					+ "Dana Holt\n\n" +
				Localization.Get("lead_developer") + "\n" 				+ "Mark Ellison\n\n" +
				Localization.Get("director_of_art") + "\n" 				+ "Luca Bruni\n\n" +
				Localization.Get("assistant_producer") + "\n" 			+ "Owen Pratt\n\n" +
				Localization.Get("senior_developer") + "\n" 			+ "Pierre Vautrin\nNikos Varela\n\n" +
				Localization.Get("graphic_designer") + "\n" 			+ "Sam Corder\nEric Lindqvist\nToby Marsh\nGlen Hobbs\n\n" +
				Localization.Get("quality_assurance") + "\n" 			+ "Marco Ferri\nPaul Keane\nRuben Ortiz\n\n\n" +
				
				"<size=24><b>" + Localization.Get("peanuts_worldwide").ToUpper()
					+ "</b></size>\n\n\n" +
				Localization.Get("svp_media") + "\n" 					+ "Lee Garland\n\n" +
				Localization.Get("vp_public_relations") + "\n" 			+ "Rachel Ames\n\n" +
				Localization.Get("manager") + "\n" 						+ "Kevin Doyle\n\n" +
				Localization.Get("art_director") + "\n" 				+ "Alex Moreau\n\n" +
				Localization.Get("designer") + "\n" 					+ "Emma Royce\n\n\n\n" +
				
				"<size=24><b>" + Localization.Get("creator_associates") + "</b></size>\n\n\n" +
				Localization.Get("evp_creative_director") + "\n"		+ "Nora Whitfield\n\n" +
				Localization.Get("content_director") + "\n"				+ "Ben Carver\n\n" +
				Localization.Get("project_manager") + "\n"				+ "Victor Salas\n\n\n" +

				"<size=24><b>" + Localization.Get("special_thanks")
					+ "</b></size>\n\n\n" +
				Localization.Get("producer") +  "\n" 					+ "Kenji Mori\n\n" +
				Localization.Get("head_of_american") + "\n" 			+ "Taro Ueda\n\n" +
				Localization.Get("business_development") + "\n" 		+ "Jamie Lowe\n\n" +
				Localization.Get("marketing") + "\n" 					+ "Peter Quinn\n\n" +
				Localization.Get("accounting") + "\n" 					+ "Ingrid Falk\n\n";

		text +=
				"\n\n\n\n";
		
	}

	void OnEnable () {
		startTime = Time.time;		
		
		// Each reopening of the panel starts near the top instead of where it was left.
		offsetY = 10f;
	}
	
	void OnGUI () {
	
		float halfBoxWidth = 200f;
		float scrollBarWidth = 30f;
		float boxMargin = 11f;
		float yOffset = 10f;
				
		Vector3 scaleVector = new Vector3(uiScale,uiScale,1f);		
		
		Matrix4x4 oldMatrix = GUI.matrix;
		
		// The translation is centre*(1-s), which keeps the screen centre fixed: width 800 and
		// s=1.5 give x shift 400-600=-200, and x=400 maps to -200+600=400. Screen.width/2 is
		// integer division before the cast.
		GUI.matrix = Matrix4x4.TRS(new Vector3((float)(Screen.width/2) - ((float)(Screen.width/2) * uiScale ),(float)(Screen.height/2) - ((float)(Screen.height/2) * uiScale),0f), Quaternion.identity, scaleVector);																		

		// Centred box 441 wide (2*200+30+11) and 476 tall (200*2.38), with its top-left at
		// (cx-211, cy-210) before scaling.
		Rect boxRect = new Rect(Screen.width/2 - halfBoxWidth - boxMargin, Screen.height/2-halfBoxWidth - yOffset, halfBoxWidth*2f + scrollBarWidth + boxMargin ,halfBoxWidth*2.38f);
		GUILayout.BeginArea(boxRect);
		
		// The vertical position is rebuilt from offsetY every frame and kept back in it, so offsetY
		// decides where the view sits and the scroll bar and wheel move it too.
		Vector2 scrollOffset = new Vector2(Screen.width/2 - halfBoxWidth, offsetY);
		scrollOffset = GUILayout.BeginScrollView(scrollOffset,  GUILayout.Width(halfBoxWidth*2f + scrollBarWidth + boxMargin - 3f),GUILayout.Height(halfBoxWidth*2.38f));
		offsetY = scrollOffset.y;
		
		GUI.skin.box.wordWrap = true;
		
		// Absolute rects inside the scroll view take no part in layout; they scroll with the
		// content but do not extend its height.
		Rect imgRect = new Rect(pos1.x, pos1.y, img1.width, img1.height);
		GUI.Box(imgRect,img1,sty);		
		imgRect = new Rect(pos2.x, pos2.y, img2.width, img2.height);
		GUI.Box(imgRect,img2,sty);
		imgRect = new Rect(pos3.x, pos3.y, img3.width, img3.height);
		GUI.Box(imgRect,img3,sty);
		imgRect = new Rect(pos4.x, pos4.y, img4.width, img4.height);
		GUI.Box(imgRect,img4,sty);
		imgRect = new Rect(pos5.x, pos5.y, img5.width, img5.height);
		GUI.Box(imgRect,img5,sty);
		imgRect = new Rect(pos6.x, pos6.y, img6.width, img6.height);
		GUI.Box(imgRect,img6,sty);
		imgRect = new Rect(pos7.x, pos7.y, img7.width, img7.height);
		GUI.Box(imgRect,img7,sty);
		imgRect = new Rect(pos8.x, pos8.y, img8.width, img8.height);
		GUI.Box(imgRect,img8,sty);
		
		imgRect = new Rect(pos9.x, pos9.y, img9.width, img9.height);
		GUI.Box(imgRect,img9,sty);		
		imgRect = new Rect(pos10.x, pos10.y, img10.width, img10.height);
		GUI.Box(imgRect,img10,sty);
		imgRect = new Rect(pos11.x, pos11.y, img11.width, img11.height);
		GUI.Box(imgRect,img11,sty);
		imgRect = new Rect(pos12.x, pos12.y, img12.width, img12.height);
		GUI.Box(imgRect,img12,sty);
		imgRect = new Rect(pos13.x, pos13.y, img13.width, img13.height);
		GUI.Box(imgRect,img13,sty);
		imgRect = new Rect(pos14.x, pos14.y, img14.width, img14.height);
		GUI.Box(imgRect,img14,sty);
		imgRect = new Rect(pos15.x, pos15.y, img15.width, img15.height);
		GUI.Box(imgRect,img15,sty);
		imgRect = new Rect(pos16.x, pos16.y, img16.width, img16.height);
		GUI.Box(imgRect,img16,sty);
		
		GUILayout.Box("\n" + Localization.Get("app_name") + string.Empty, sty2) ;
		// The stacked layout boxes set the content height, and so the range of the built-in scroll
		// bar; the drag path is bounded only by maxOffset.
		GUILayout.Box(text, sty);
		
		GUILayout.Box(text2, sty);
		
		
		GUILayout.EndScrollView ();
		GUILayout.EndArea();				
		
		// The hit test takes the box as drawn, scaled about the screen centre by the GUI matrix.
		Vector3 boxTopLeft = GUI.matrix.MultiplyPoint3x4(new Vector3(boxRect.x, boxRect.y, 0f));
		// Converts the box into screen pixels so it matches where it was drawn under the scaling
		// matrix.
		boxRect = new Rect(boxTopLeft.x, boxTopLeft.y, boxRect.width * uiScale, boxRect.height * uiScale);
		
		if (Input.GetMouseButtonDown(0)) {			
			
			lastClick = Time.time;
			if (Input.mousePosition.x > boxRect.x) {
				if (Input.mousePosition.x < (boxRect.x + boxRect.width + 15f)) {
					// Input.mousePosition has its origin at the bottom-left while GUI rects use
					// the top-left, so both y tests flip through Screen.height. The x test also
					// allows 15 px beyond the right edge.
					if (Input.mousePosition.y < Screen.height - boxRect.y) {
						if (Input.mousePosition.y > Screen.height - (boxRect.y + boxRect.height)) {
							isScrolling = true;
						}
					}
				}
			}
		}
		
		if (Input.GetMouseButtonUp(0)) {
			if (isScrolling) {
				startTime = Time.time - 0.25f;
				isScrolling = false;
			}
		}
		
		if (isScrolling) {
			if (Time.time > lastClick + 0.1f) {
				offsetY += Input.GetAxis("Mouse Y") * scrollSpeed;
			}
		}
				
		// Applied after both the scroll view and the drag, so every input source stays within
		// 0..maxOffset.
		offsetY = Mathf.Clamp(offsetY, 0, maxOffset);						
		
		// Restores the matrix so that later OnGUI drawing is not scaled.
		GUI.matrix = oldMatrix;
	}
}
