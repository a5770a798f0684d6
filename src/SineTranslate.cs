/*
 * Oscillates the position around a start point on each axis with a nonzero amplitude, as
 * amplitude·sin(frequency·t + phase). It disables itself once t reaches duration. Play restarts
 * from the current position; without Play, the start point is taken on the first Update and t runs
 * from Start.
 */
using UnityEngine;

public class SineTranslate : MonoBehaviour
{
		public Vector3 amplitude = Vector3.zero;
		public Vector3 frequency = Vector3.zero;
		public Vector3 phase = Vector3.zero;
		public float duration;
	
		private float startTime;
		private Vector3 startPos = Vector3.zero;
		private bool isSetup;

		void Start()
		{
				startTime = Time.time;
		}
		
		public void Play()
		{
				startTime = Time.time;
				startPos = transform.position;
				isSetup = true;
				enabled = true;
		}

		void Update()
		{
				if(!isSetup)
				{
						startPos = transform.position;
						isSetup = true;
				}

				float t = Time.time - startTime;

				Vector3 newPos = transform.position;

				// Axes with zero amplitude keep whatever value they currently have.
				if(amplitude.x != 0)
				{
						newPos.x = startPos.x + amplitude.x * Mathf.Sin(frequency.x * t + phase.x);
				}

				if(amplitude.y != 0)
				{
						newPos.y = startPos.y + amplitude.y * Mathf.Sin(frequency.y * t + phase.y);
				}

				if(amplitude.z != 0)
				{
						newPos.z = startPos.z + amplitude.z * Mathf.Sin(frequency.z * t + phase.z);
				}
				
				transform.position = newPos;

				// With the default duration of 0, the component disables itself after its first
				// Update. The position is not reset when it stops.
				if(t >= duration)
				{
						enabled = false;
				}
		}
}
