/*
 * Places its object on screen from a 0–1 screen position, with separate anchor, pixel margin,
 * rotation and mirror settings for portrait and landscape. Renderers are placed through UI's
 * anchor-aware MoveToScreen, GUIText through its position and pixelOffset, and anything else by
 * moving its transform's pivot. Each placement also re-places the UIElements below it and can add
 * a parent transform's position. Elements with orientationUpdate set register with
 * ScreenOrientation in Start.
 */
using UnityEngine;

public class UIElement : MonoBehaviour {
	public UI.Anchor anchor = UI.Anchor.MIDDLE_CENTER;
	public int marginX = 0;
	public int marginY = 0;
	public float rotation = 0f;
	public bool mirror = false;

	public UI.Anchor landscapeAnchor = UI.Anchor.MIDDLE_CENTER;
	public int landscapeMarginX = 0;
	public int landscapeMarginY = 0;
	public float landscapeRotation = 0f;
	public bool landscapeMirror = false;
	
	public Vector3 screenPos = Vector3.zero;
	public Vector3 landscapeScreenPos = Vector3.zero;
	
	public bool liveUpdate = false;
	
	/// <summary>
	/// Rotation is about local Y; mirroring is an extra 180° about local Z.
	/// </summary>
	private Vector3 rotAxis = new Vector3(0,1,0);
	private Vector3 mirrorAxis = new Vector3(0,0,1);
	
	private Quaternion rotation0;

	bool isGUIText = false;
	bool isRenderer = false;
	
	public bool orientationUpdate = true;
	bool isManagedByParent = false;
	
	void Awake(){
		// Saved in Awake so each layout can restart from the original rotation instead of adding
		// turns on every call.
		rotation0 = transform.rotation;
	}
	
	void Start () {
		isGUIText = guiText != null;
		isRenderer = renderer != null;
		
		if(orientationUpdate){
			ScreenOrientation.RegisterUI(this);
		}
		
		//walk tree to update child UIElements
		children = gameObject.GetComponentsInChildren<UIElement>();
		
		UpdateUI();
	}
	
	bool isSetup = false;
	UIElement[] children;
	
	public void UpdateNextFrame() {
		UpdateUI();
	}

	public bool isInPosition = false;

	public Transform parent = null;
	
	public void UpdateUI(){

		// Elements that do not follow orientation are placed once and then left alone.
		if(!orientationUpdate && isInPosition){
			return;
		}
		
		if(isRenderer){
			if(Screen.height > Screen.width){
				// portrait mode
				transform.rotation = rotation0;
				transform.Rotate(rotAxis, rotation);
				if(mirror){
					transform.Rotate(mirrorAxis, 180f);
				}
				
				Vector2 margin = new Vector2(marginX*1f, marginY*1f);
				UI.MoveToScreen(renderer, screenPos, anchor, margin);
			}else{
				// landscape mode
				transform.rotation = rotation0;
				transform.Rotate(rotAxis, landscapeRotation);
				if(landscapeMirror){
					transform.Rotate(mirrorAxis, 180f);
				}
				
				Vector2 margin = new Vector2(landscapeMarginX*1f, landscapeMarginY*1f);
				UI.MoveToScreen(renderer, landscapeScreenPos, landscapeAnchor, margin);
			}
			
		}else if(isGUIText){
			// For GUIText the position is used directly as the 0–1 screen point and the margin
			// becomes the pixel offset, with no anchor handling.
			if(Screen.height > Screen.width){
				// portrait mode
				transform.position = screenPos;
				guiText.pixelOffset = new Vector2((float)marginX, (float)marginY);
			}else{
				// landscape mode
				transform.position = landscapeScreenPos;
				guiText.pixelOffset = new Vector2((float)landscapeMarginX, (float)landscapeMarginY);
			}
		}else{
			if(Screen.height > Screen.width){
				// portrait mode
				transform.rotation = rotation0;
				transform.Rotate(rotAxis, rotation);
				if(mirror){
					transform.Rotate(mirrorAxis, 180f);
				}
				
				Vector2 margin = new Vector2(marginX*1f, marginY*1f);
				UI.MoveToScreen(transform, screenPos, anchor, margin);
			}else{
				// landscape mode
				transform.rotation = rotation0;
				transform.Rotate(rotAxis, landscapeRotation);
				if(landscapeMirror){
					transform.Rotate(mirrorAxis, 180f);
				}
				
				Vector2 margin = new Vector2(landscapeMarginX*1f, landscapeMarginY*1f);
				UI.MoveToScreen(transform, landscapeScreenPos, landscapeAnchor, margin);
			}
		}
		
		//walk tree to update child UIElements
		
		if(children != null){
			// The array from GetComponentsInChildren includes this component and all deeper
			// descendants; skipping this one prevents endless recursion.
			foreach(UIElement e in children){
				if(e != null){
					if(e != this){
						// While this element is unplaced, descendants are marked unplaced too, so
						// even those with orientationUpdate off are moved along with it.
						if(!isInPosition){
							//children of parent
							e.isInPosition = false;
						}
						e.UpdateUI();
					}
				}
			}
		}

		// Added after placement, and the placement above sets a fresh position each call, so the
		// parent's position does not pile up.
		if(parent != null){
			// offset this ui element by the parent's position
			transform.position += parent.position;
		}

		isInPosition = true;
	}
}
