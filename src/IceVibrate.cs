// This script animates the ice block vibration.
using UnityEngine;

public class IceVibrate : MonoBehaviour 
{
	float startTime;
	float frequency = 20;
	float nIterations = 6;

	// Use this for initialization
	void Start () 
	{
	}

	public void Play()
	{
		Play(6,0);
	}
	
	/// <summary>
	/// Stores n as the cycle count and puts the start delay seconds ahead; enabling the component
	/// lets Update run, and phase stays negative, so nothing moves, until the delay has passed.
	/// </summary>
	public void Play(float n, float delay)
	{
		nIterations = n;		
		
		startTime = Time.time+delay;
				
		this.enabled = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		var dt = Time.time - startTime;
		var phase = dt * frequency;
		
		if( phase >= 0 )
		{
			if( phase < nIterations )
			{
				// One sine cycle per phase unit under a bell envelope peaking at phase 3; e.g.
				// phase 3.25 gives 0.005 × 1 × 0.988 ≈ 0.0049.
				var x = 0.005f * Mathf.Sin( 2.0f * phase * Mathf.PI ) * Mathf.Exp( -Mathf.Pow( phase - 3.0f, 2 ) / 5.0f );
				transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);		
			} 
			else
			{
				transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
				this.enabled = false;
			}
		}		
	}
}
