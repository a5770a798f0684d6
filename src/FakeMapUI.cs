/*
 * Debug GUI for the map. It mirrors MapManager's drag value on a slider and offers buttons to drag
 * forward or backward and to play the last level. Three more buttons restart m_snoopy at frame 0
 * and load the animation named by an assigned object.
 */
using UnityEngine;

public class FakeMapUI : MonoBehaviour
{
   public float m_sliderValue = 0;
   
   public Object m_idleAnim;
   public Object m_firstAnim;
   public Object m_secondAnim;
	
   void OnGUI()
   {
      //slider
      Rect sliderRect = new Rect(5, 5, Screen.width - 10, 20);
      
      // The slider displays MapManager.Instance.m_dragValue in the range -100 to 100. A value the
      // user moves it to is kept only in m_sliderValue, not written back.
      m_sliderValue = GUI.HorizontalSlider(sliderRect, MapManager.Instance.m_dragValue, -100, 100);
      //Forward
      if (GUI.Button(new Rect(Screen.width - 80, 40, 70, 50), "Forward"))
      {
         MapManager.Instance.DragForward();
      }
      //Backward
      if (GUI.Button(new Rect(Screen.width - 80, 100, 70, 50), "Backward"))
      {
         MapManager.Instance.DragBackward();
      }
      //Play
      if (GUI.Button(new Rect(Screen.width - 80, 160, 70, 50), "Play"))
      {
         MapManager.Instance.PlayLastLevel();
      }
      //Idle
      if (GUI.Button(new Rect(Screen.width - 80, 240, 70, 50), "Idle"))
      {
          // Each animation button zeroes currentFrame before LoadAnimation.
          MapManager.Instance.m_snoopy.currentFrame = 0;
          MapManager.Instance.m_snoopy.LoadAnimation(m_idleAnim.name);
      }

      if (GUI.Button(new Rect(Screen.width - 80, 300, 70, 50), "1st"))
      {
          MapManager.Instance.m_snoopy.currentFrame = 0;
          MapManager.Instance.m_snoopy.LoadAnimation(m_firstAnim.name);
      }

      if (GUI.Button(new Rect(Screen.width - 80, 360, 70, 50), "2nd"))
      {
         MapManager.Instance.m_snoopy.currentFrame = 0;
         MapManager.Instance.m_snoopy.LoadAnimation(m_secondAnim.name);
      }
		
   }
}
