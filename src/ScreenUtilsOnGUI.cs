/*
 * On each GUI pass it builds a 45-pixel-high rectangle across the top of the screen.
 */
using UnityEngine;

public class ScreenUtilsOnGUI : MonoBehaviour
{
	void OnGUI()
	{
        Rect labelRect = new Rect(5, 5, Screen.width - 10, 45);
        
	}
}
