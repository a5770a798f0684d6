/*
 * Moves the object along local x by speed units per second. Once its world x falls below -0.7, it
 * jumps to x = 1.54, so it wraps only when moving toward negative x.
 */
using UnityEngine;

public class SawtoothTranslate : MonoBehaviour
{
		public float speed = 1f;
		public float offset = 1f;
	
		void Start()
		{
				
		}
	
		void LateUpdate()
		{
				transform.localPosition += new Vector3(Time.deltaTime * speed,0,0);
				if(transform.position.x < -0.7f) transform.position = new Vector3(1.54f, transform.position.y, transform.position.z);
		}
}
