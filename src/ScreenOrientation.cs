/*
 * Treats any change in screen width as an orientation change. It then reruns UI.SetupCamera and
 * calls UpdateUI on every registered UIElement. The element list is static and shared by every
 * instance, and Awake clears it.
 */
using UnityEngine;
using System.Collections;

public class ScreenOrientation : MonoBehaviour {
	private UnityEngine.ScreenOrientation oldOrientation;
	private static ArrayList uiElements = new ArrayList();
	
	private static int width = 0;

	private static bool isPortrait = true;
	private static UnityEngine.ScreenOrientation orientation = UnityEngine.ScreenOrientation.Portrait;
	
	// Use this for initialization
	void Awake () {
		width = Screen.width;
		UI.SetupCamera();
		if(Screen.orientation == UnityEngine.ScreenOrientation.Portrait || Screen.orientation == UnityEngine.ScreenOrientation.PortraitUpsideDown)
		{
			isPortrait = true;
		}
		else
		{
			isPortrait = false;
		}
		
		// Clearing here drops any element registered before this Awake runs.
		uiElements.Clear();
	}
	
	public static void RegisterUI(UIElement uiElement)
	{
		uiElements.Add(uiElement);
	}

	void LateUpdate()
	{
		if(Screen.width != width)
		{
			{
				ChangeOrientation();
			}
		}
	}
	
	void FixOrientation()
	{
		
	}
	
	void ChangeOrientation()
	{
		width = Screen.width;
		
		UI.SetupCamera();
		
		UIElement uiElement;
		for(int i = 0; i < uiElements.Count; i++)
		{
			uiElement = (UIElement)uiElements[i];
			// Entries that compare equal to null, including destroyed Unity objects, are skipped.
			if(uiElement != null)
			{
				uiElement.UpdateUI();
			}
			
		}
	}
}
