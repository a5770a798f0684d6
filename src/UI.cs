/*
 * Static helpers for a 2D-style UI drawn by an orthographic camera: they convert between world
 * positions, whole pixels and 0–1 screen fractions, test whether the mouse is over a button, place
 * renderers or transforms at screen points with an anchor, and edit mesh vertices, colours,
 * materials and text across a transform tree. The conversions and placements all divide or
 * multiply by camScale. camScale starts at 1 and is only recomputed in SetupCamera, so SetupCamera
 * must run after each screen-size change and before any of them are used. MainCamera looks up
 * Camera.main the first time it is needed and caches it.
 */
using UnityEngine;

public class UI
{	
	public enum Anchor { TOP_LEFT, TOP_CENTER, TOP_RIGHT, MIDDLE_LEFT, MIDDLE_CENTER, MIDDLE_RIGHT, BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT }
	
	public static Camera mainCamera;
	
	public static float bounceBack_amplitude = 0.2f;
	public static float bounceBack_frequency = 50f;
	public static float bounceBack_lambda = 0.2f;
	
	static float camScale = 1f;
	public static float uiScale = 1f;
	
	/// <summary>
	/// Fetches Camera.main lazily and reuses it, so a camera set in mainCamera beforehand takes
	/// precedence.
	/// </summary>
	public static Camera MainCamera{
		get{
			if(mainCamera == null){
				mainCamera = Camera.main;
			}
			return mainCamera;
		}
	}
	
	public static float GetScale(){
		return camScale;
	}
	
	public static void SetupCamera(){
		float w = Screen.width;
		float h = Screen.height;
		
		// Portrait keeps the visible height at 1.8 world units times the profile factor. Landscape
		// multiplies by h/w, so the visible width (2 * size * w/h) comes out at that same 1.8,
		// giving equal world units on the shorter axis either way.
		if(Screen.height > Screen.width){
			// portrait
			
			MainCamera.orthographicSize = 0.9f * PlayerProfile.cameraScale;
		}else{
			// landscape
			MainCamera.orthographicSize = 0.9f * h*1f/w * PlayerProfile.cameraScale;
		}
		
		// World units per screen pixel: the full visible height (2*orthographicSize) divided by
		// pixel height. Example: portrait with a factor of 1 on a 1280-pixel-high screen gives
		// 1.8/1280 = 0.0014.
		camScale = MainCamera.orthographicSize * 2 / (h);
	}

	public static bool IsMouseOverButton(Renderer button){
		return IsMouseOverButton(button, 0, 1f);
	}

	/// <summary>
	/// Projects the renderer's world bounds to screen pixels and checks the mouse against that box,
	/// grown on every side by margin pixels. Comparisons are strict, so a point exactly on an edge
	/// does not count. A null renderer gives false.
	/// </summary>
	public static bool IsMouseOverButton(Renderer button, int margin, float scale = 1f){
		bool result = false;
		if(button != null){

	        //rect offset for pixel snapped coordinates
	        Vector3 min = MainCamera.WorldToScreenPoint (button.bounds.min);
	        Vector3 max = MainCamera.WorldToScreenPoint (button.bounds.max);
		
			// Resizes the box about its projected centre. Example: a box 100 px wide centred at x
			// = 200 with scale 0.5 becomes 50 px wide, running from 175 to 225.
			if(scale != 1){
		        Vector3 center = MainCamera.WorldToScreenPoint(button.bounds.center);
		        float w = (max.x - min.x) * scale;
				float h = (max.y - min.y) * scale;
		
		        min.x = center.x - (w/2f);
		        max.x = min.x + w;
		
		        min.y = center.y - (h/2f);
		        max.y = min.y + h;
			}
	
	        if(Input.mousePosition.x > min.x - margin){
		        if(Input.mousePosition.y > min.y - margin){
			        if(Input.mousePosition.x < max.x + margin){
				        if(Input.mousePosition.y < max.y + margin){
					        result = true;
				        }
			        }
		        }
	        }
		}
        
        return result;
	}

	/// <summary>
	/// bounds holds half-widths in pixels, measured from the object's projected position shifted by
	/// offset pixels. Example: centre (300,400), bounds (40,20), margin 5 accepts x in (255,345)
	/// and y in (375,425).
	/// </summary>
	public static bool IsMouseOverButton(Transform button, int margin, Vector2 bounds, Vector3 offset){
		bool result = false;
		if(button != null){
	        Vector3 center = MainCamera.WorldToScreenPoint(button.position) + offset;

	        if(Input.mousePosition.x > center.x - bounds.x - margin){
		        if(Input.mousePosition.y > center.y - bounds.y - margin){
			        if(Input.mousePosition.x < center.x + bounds.x + margin){
				        if(Input.mousePosition.y < center.y + bounds.y + margin){
					        result = true;
				        }
			        }
		        }
	        }
		}
        
        return result;
	}

	/// <summary>
	/// Uses a circle whose radius is the horizontal pixel distance from the bounds centre to the
	/// screen x of bounds.max, times scale. Both points have z zeroed so the distance to the mouse
	/// is purely 2D.
	/// </summary>
	public static bool IsMouseOverRoundButton(Renderer button, float scale){
		bool result = false;
		
        Vector3 center = MainCamera.WorldToScreenPoint(button.bounds.center);
        center.z = 0;

        Vector3 max = MainCamera.WorldToScreenPoint(button.bounds.max);
        max.y = center.y;
        max.z = 0;

		float radius = ((max-center).magnitude) * scale;

		if((Input.mousePosition - center).magnitude < radius){
			result = true;
		}
        
        return result;
	}
	
	// UI Helper Functions

	// Get UI Scale
	public static float GetUIScale(){
		// On Android the scale is the shorter screen side over 640, for example 1080x1920 gives
		// 1.6875. On other platforms the stored uiScale (default 1) is returned unchanged.
		if(Application.platform == RuntimePlatform.Android){
			uiScale = Mathf.Min(Screen.width, Screen.height)*1f/640f;
		}
		return uiScale;
	}

	
	/// <summary>
	/// Rounds the offset from the camera to a whole number of pixels. Example: with scale 0.0014,
	/// an offset of 0.01 is 7.14 pixels, so it becomes 7 pixels, which is 0.0098 world units; z is
	/// kept.
	/// </summary>
	public static Vector3 SnapToPixel(Vector3 worldPos){
		float scale = GetScale();
		
		float x = Mathf.Round((worldPos.x - MainCamera.transform.position.x) / scale);
		float y = Mathf.Round((worldPos.y - MainCamera.transform.position.y) / scale);
		
		Vector3 result = new Vector3(scale * x + MainCamera.transform.position.x,
									 scale * y + MainCamera.transform.position.y,
									 worldPos.z);
		return result;
	}	
	
	// World <=> Screen/Pixel conversions
	
	public static Vector3 WorldToScreen(Vector3 worldPos){
		Vector3 pixelPos = WorldToPixel(worldPos);
		
		// Gives fractions of the screen, where 0 is the left or bottom edge and 1 is the right or
		// top edge; z passes through as-is.
		Vector3 result = new Vector3(pixelPos.x/Screen.width, pixelPos.y/Screen.height, worldPos.z);
		
		return result;
	}
	
	public static Vector3 WorldToPixel(Vector3 worldPos){
		float scale = GetScale();
		
		// Pixel coordinates are measured from the bottom-left, with the camera centre at half the
		// screen size. That half uses integer division, so a 1081-wide screen puts the centre at
		// 540.
		float x = (worldPos.x - MainCamera.transform.position.x) / scale + Screen.width / 2;
		float y = (worldPos.y - MainCamera.transform.position.y) / scale + Screen.height / 2;
		
		Vector3 result = new Vector3(x, y, worldPos.z);
		
		return result;
	}
	
	public static Vector3 PixelToWorld(Vector3 pixPos){
		float scale = GetScale();
		
		// Inverse of WorldToPixel, using the same integer-divided screen centre so a round trip
		// returns the same point.
		float x = (pixPos.x - Screen.width / 2) * scale + MainCamera.transform.position.x;
		float y = (pixPos.y - Screen.height / 2) * scale + MainCamera.transform.position.y;
		
		Vector3 result = new Vector3(x, y, pixPos.z);
		
		return result;
	}
	
	public static Vector3 ScreenToWorld(Vector3 screenPos){
		Vector3 pixelPos = new Vector3(screenPos.x * Screen.width, screenPos.y * Screen.height, screenPos.z);
		
		return PixelToWorld(pixelPos);
	}
	
	// Manage UI Elements
	
	public static void MoveToScreen(Renderer uiElement, Vector3 screenPos){
		// Rounds to whole pixels before placing so elements land on the pixel grid.
		Vector3 pixelPos = new Vector3(Mathf.Round(screenPos.x * Screen.width), 
									   Mathf.Round(screenPos.y * Screen.height), 
									   screenPos.z);
		MoveToPixel(uiElement, pixelPos, Anchor.MIDDLE_CENTER);
	}
	
	public static void MoveToScreen(Renderer uiElement, Vector3 screenPos, Anchor type){
		Vector3 pixelPos = new Vector3(Mathf.Round(screenPos.x * Screen.width), 
									   Mathf.Round(screenPos.y * Screen.height), 
									   screenPos.z);
		MoveToPixel(uiElement, pixelPos, type, Vector2.zero);
	}
	
	public static void MoveToScreen(Renderer uiElement, Vector3 screenPos, Anchor type, Vector2 margin){
		Vector3 pixelPos = new Vector3(Mathf.Round(screenPos.x * Screen.width), 
									   Mathf.Round(screenPos.y * Screen.height), 
									   screenPos.z);
		MoveToPixel(uiElement, pixelPos, type, margin);
	}
	
	public static void MoveToScreen(Transform uiElement, Vector3 screenPos, Anchor type, Vector2 margin){
		Vector3 pixelPos = new Vector3(Mathf.Round(screenPos.x * Screen.width), 
									   Mathf.Round(screenPos.y * Screen.height), 
									   screenPos.z);
		MoveToPixel(uiElement, pixelPos, type, margin);
	}
	
	public static void MoveToPixel(Renderer uiElement, Vector3 pixelPos){
		MoveToPixel(uiElement, pixelPos, Anchor.MIDDLE_CENTER);
	}

	public static void MoveToPixel(Renderer uiElement, Vector3 pixelPos, Anchor type){
		MoveToPixel(uiElement, pixelPos, type, Vector2.zero);
	}
	
	/// <summary>
	/// Places the renderer so that the point of its bounds named by the anchor sits at pixelPos
	/// plus the margin. The margin is multiplied by GetUIScale so it grows with the screen on
	/// Android.
	/// </summary>
	public static void MoveToPixel(Renderer uiElement, Vector3 pixelPos, Anchor type, Vector2 margin){
		margin *= GetUIScale();
		Vector3 offsetPos = new Vector3(pixelPos.x + margin.x, pixelPos.y + margin.y, pixelPos.z);
		
		// The offset between the pivot and the bounds centre is added back so that the bounds
		// centre, not the pivot, lands on the pixel.
		Vector3 diff = uiElement.transform.position - uiElement.bounds.center;
		diff.z = 0; // this is renderer specific (perhaps not renderer 2d)
		
		Vector3 result = PixelToWorld(offsetPos) + diff;
		
		switch(type){
		case Anchor.MIDDLE_CENTER:
			//the pixel coords corresponds to the renderer center
			break;
		
		// Corner and edge anchors move the centre inward by half the bounds size. Example:
		// TOP_LEFT with extents (0.1, 0.05) moves right 0.1 and down 0.05, so the top-left corner
		// sits on the point.
		case Anchor.TOP_LEFT:
			result.x += uiElement.bounds.extents.x;
			result.y -= uiElement.bounds.extents.y;
			break;
		case Anchor.TOP_RIGHT:
			result.x -= uiElement.bounds.extents.x;
			result.y -= uiElement.bounds.extents.y;
			break;
		case Anchor.TOP_CENTER:
			result.y -= uiElement.bounds.extents.y;
			break;
		
		case Anchor.BOTTOM_LEFT:
			result.x += uiElement.bounds.extents.x;
			result.y += uiElement.bounds.extents.y;
			break;
		case Anchor.BOTTOM_RIGHT:
			result.x -= uiElement.bounds.extents.x;
			result.y += uiElement.bounds.extents.y;
			break;
		case Anchor.BOTTOM_CENTER:
			result.y += uiElement.bounds.extents.y;
			break;
		
		case Anchor.MIDDLE_LEFT:
			result.x += uiElement.bounds.extents.x;
			break;
		case Anchor.MIDDLE_RIGHT:
			result.x -= uiElement.bounds.extents.x;
			break;
		}


		
		uiElement.transform.position = result;
	}

	/// <summary>
	/// The transform overload places the pivot directly; the anchor is accepted but does not change
	/// the result.
	/// </summary>
	public static void MoveToPixel(Transform uiElement, Vector3 pixelPos, Anchor type, Vector2 margin){
		margin *= GetUIScale();
		Vector3 offsetPos = new Vector3(pixelPos.x + margin.x, pixelPos.y + margin.y, pixelPos.z);

		Vector3 result = PixelToWorld(offsetPos);
		
		uiElement.position = result;
	}

	
	public static void VertexScale(Transform uiElement, float sx, float sy, float sz){
		
		Vector3 scale = new Vector3(sx,sy,sz);
		
		VertexScale(uiElement, scale);
	}
	
	public static void VertexScale(Transform uiElement, Vector3 scale){
		MeshFilter filter = uiElement.gameObject.GetComponent<MeshFilter>();
		
		if(filter){			
			// The vertex array is edited locally and only takes effect when assigned back to the
			// mesh at the end.
			Vector3[] meshVerts = filter.mesh.vertices;
		
			for(int i=0;i<meshVerts.Length;i++){
				Vector3 v = meshVerts[i];
				meshVerts[i] = new Vector3(v.x*scale.x, v.y*scale.y, v.z*scale.z);
			}
			
			filter.mesh.vertices = meshVerts;
		}
	}
	
	/// <summary>
	/// Depth-first over the whole subtree; objects without a MeshFilter are skipped by VertexScale,
	/// but their children are still visited.
	/// </summary>
	public static void RecursiveVertexScale(Transform uiElement, float sx, float sy, float sz){
		VertexScale(uiElement, sx, sy, sz);
		
		if(uiElement.childCount > 0){
			for(int i=0;i<uiElement.childCount;i++){
				RecursiveVertexScale(uiElement.GetChild(i), sx, sy, sz);
			}
		}
	}
	
	public static void RecursiveMarkDynamic(Transform uiElement){
		MeshFilter filter = uiElement.gameObject.GetComponent<MeshFilter>();
		
		if(filter){
			filter.mesh.MarkDynamic();
		}
		
		if(uiElement.childCount > 0){
			for(int i=0;i<uiElement.childCount;i++){
				RecursiveMarkDynamic(uiElement.GetChild(i));
			}
		}
		
	}

	public static void RecursiveSetVertexAlpha(Transform uiElement, float alpha){
		SetVertexAlpha(uiElement, alpha);
		
		if(uiElement.childCount > 0){
			for(int i=0;i<uiElement.childCount;i++){
				RecursiveSetVertexAlpha(uiElement.GetChild(i), alpha);
			}
		}
	}
	
	/// <summary>
	/// Unlike RecursiveSetVertexAlpha, this covers the element and its direct children only, not
	/// grandchildren.
	/// </summary>
	public static void ChildrenSetVertexAlpha(Transform uiElement, float alpha){
		SetVertexAlpha(uiElement, alpha);
		
		if(uiElement.childCount > 0){
			for(int i=0;i<uiElement.childCount;i++){
				SetVertexAlpha(uiElement.GetChild(i), alpha);
			}
		}
	}
	
	/// <summary>
	/// Like ChildrenSetVertexAlpha, only the element and its direct children get the material; any
	/// with no renderer are skipped.
	/// </summary>
	public static void ChildrenSetMaterial(Transform uiElement, ref Material newMaterial){
		
		if(uiElement != null){
			if(uiElement.renderer != null){
				uiElement.renderer.material = newMaterial;
			}
				
			if(uiElement.childCount > 0){
				Renderer rend;
				for(int i=0;i<uiElement.childCount;i++){
					rend = uiElement.GetChild(i).renderer;
					
					if(rend != null){
						rend.material = newMaterial;
					}
				}
			}
		}
		
	}
	
	public static void SetVertexAlpha(Transform uiElement, float alpha){
		MeshFilter filter = uiElement.gameObject.GetComponent<MeshFilter>();
		
		if(filter){
			Color[] meshColours = filter.mesh.colors;
			
			for(int i=0;i<meshColours.Length;i++){
				// Keeps each vertex's RGB and replaces only alpha. A mesh with no vertex colours
				// yields an empty array, so nothing changes.
				meshColours[i] = new Color(meshColours[i].r, meshColours[i].g, meshColours[i].b, alpha);
			}
			
			filter.mesh.colors = meshColours;
		}
	}
	
	/// <summary>
	/// Also copies the string into any TextMesh on direct children, so layered text meshes stay in
	/// step.
	/// </summary>
	public static void SetText(TextMesh textMesh, string str){
		textMesh.text = str;
		
		for(int i=0;i<textMesh.transform.childCount;i++){
			TextMesh tm = textMesh.transform.GetChild(i).GetComponent<TextMesh>();
			if(tm){
				tm.text = str;
			}
		}
	}


	public static void SetText(BitmapText text, string str){
		text.text = str;
		text.RebuildText(true);
	}
}
