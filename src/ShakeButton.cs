/*
 * Play starts a decaying wobble about local y: 20 degrees × sin(4π·t) × e^-t, with t counted in
 * 0.25 s units. After t passes 3 (0.75 s), the rotation resets and the component disables itself.
 */
using UnityEngine;

public class ShakeButton : MonoBehaviour
{
		private float startTime;
		private float duration = 0.25f;
	
		void Start()
		{
				
		}

		public void Play()
		{
				startTime = Time.time;
				enabled = true;
		}
		
		void Update()
		{
				float currentTime = (Time.time - startTime)/duration;
				if(currentTime <= 3f)
				{
						transform.localRotation = Quaternion.Euler(0, 20f * Mathf.Sin(currentTime * Mathf.PI * 4f) * Mathf.Exp(-currentTime * 1f), 0);
				}
				else 
				{
						transform.localRotation = Quaternion.identity;
						enabled = false;
				}
		}
}
