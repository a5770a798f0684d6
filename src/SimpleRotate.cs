using UnityEngine;

public class SimpleRotate : MonoBehaviour
{
		public Vector3 rotationRate = new Vector3(0,10,0);
	
		// Use this for initialization
		void Start()
		{
	
		}
	
		// Update is called once per frame
		void Update()
		{
				// rotationRate is in degrees per second per axis; deltaTime keeps it framerate
				// independent.
				transform.Rotate(rotationRate * Time.deltaTime);
		}
}
