/*
 * Destroys its GameObject after duration seconds, or the longer particle system duration.
 */
using UnityEngine;

public class AutoDestruct : MonoBehaviour 
{
	public float duration;
	
	// Use this for initialization
	public void Start () 
	{
		if (particleSystem && particleSystem.duration > duration)
		{
			duration = particleSystem.duration;
		}
	 	
		Destroy(gameObject, duration);
	}
}
