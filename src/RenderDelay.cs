/*
 * Keeps the renderer hidden until Time.time passes renderAt, then shows it and disables itself.
 */
using UnityEngine;

public class RenderDelay : MonoBehaviour
{
		public float renderAt = 100000000f;
	
		void Update()
		{
				if(Time.time > renderAt)
				{
						renderer.enabled = true;
						enabled = false;
				}
		}
}
