/*
 * Play runs a 1.25 s motion measured in 0.25 s units. It slides in from x = -0.22 with a hop in z,
 * then shakes in z for three units with decaying amplitude. It then slides back out to x = -0.22
 * with another hop and disables itself.
 */
using UnityEngine;

public class SnoopySOS : MonoBehaviour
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
				if(currentTime <= 1f)
				{
						transform.localPosition = new Vector3(-0.22f + 0.22f * currentTime, 0, -0.1f * Mathf.Sin(currentTime * Mathf.PI));
				}else 
				{
						
						if(currentTime > 1f && currentTime < 4f)
						{
						// The shake amplitude of 0.02 decays as e^(-2(t−1)), so it falls to about
						// 0.0025 by t = 4.
						transform.localPosition = new Vector3(0, 0, -0.02f * Mathf.Sin(currentTime * Mathf.PI * 5) * Mathf.Exp(-(currentTime-1f) * 2));
						}else 
						if (currentTime <= 5f)
						{
						transform.localPosition = new Vector3(0 - 0.22f * (currentTime - 4f), 0, -0.1f * Mathf.Sin((currentTime - 4f) * Mathf.PI));
			
						}else 
						
						if (currentTime > 5f)
						{
								enabled = false;
						}
				}
		}
}
