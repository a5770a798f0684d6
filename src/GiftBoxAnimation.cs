/*
 * Play stamps the start time; Update then slides and spins the lid until t reaches 1, starts the
 * lid's hide pop once t passes 0.75, and the box's own hide pop once t passes 1.75.
 */
using UnityEngine;

public class GiftBoxAnimation : MonoBehaviour
{
	public Transform lid;
	float startTime;
	float duration = 0.4f;
	
	bool bouncePop;
	bool bouncePop2;
	
	void Update ()
	{
		float t = (Time.time - startTime)/duration;
		
		if (t > 0.75f && !bouncePop)
		{
			bouncePop = true;
			BouncePopAnimation p = lid.gameObject.GetComponent<BouncePopAnimation>();
			if (p) p.AnimateHide();
		}
		
		if (t < 1)
		{
			// At t=1 the lid sits at (0.1, 0.025, -0.1) after turning -405 degrees.
			lid.localPosition = new Vector3(0.1f * t, 0.025f, -0.1f * t);
			lid.localRotation = Quaternion.Euler(0, -405 * t, 0);
		}
		
		if (t > 1.75f && !bouncePop2)
		{
			bouncePop2 = true;
			BouncePopAnimationLossy p = gameObject.GetComponent<BouncePopAnimationLossy>();
			if (p) p.AnimateHide();
		}
	}
	
	public void Play ()
	{
		startTime = Time.time;
		enabled = true;
	}
}
