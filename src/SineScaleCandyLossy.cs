/*
 * Pulses transform.localScale by offset + amplitude·sin(frequency·t) on all three axes. t is
 * measured from the last Play call, or from 0 if Play is never called.
 */
using UnityEngine;

public class SineScaleCandyLossy : MonoBehaviour
{
		public float amplitude = -0.1f;
		public float frequency = 1.5f;
		public float offset = 1f;
	
		private float startTime;
	
		void Start()
		{
				startTime = 0;
		}
	
		public void Play()
		{
				startTime = Time.time;
				enabled = true;
		}
	
		void Update()
		{
				float f = Time.time - startTime;
				float newScale = amplitude * Mathf.Pow(Mathf.Sin(frequency * f), 1f) + offset;
				transform.localScale = new Vector3(newScale, newScale, newScale);
		}
}
