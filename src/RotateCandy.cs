/*
 * Rocks the object about Z by up to 12.5 degrees as a sine of the time since Play. Stop resets the
 * rotation to zero and disables the component.
 */
using UnityEngine;

public class RotateCandy : MonoBehaviour
{
		private float startTime;
		private float frequency = 55f;
		private float amplitude = 12.5f;
		
		void Start(){
				
		}
	
		void Update()
		{
				transform.rotation = Quaternion.Euler(0,0,amplitude * Mathf.Sin((Time.time - startTime) * frequency));
		}

		public void Play()
		{
				startTime = Time.time;
				enabled = true;
		}

		public void Stop()
		{
				transform.rotation = Quaternion.Euler(0,0,0);
				enabled = false;
		}
}
