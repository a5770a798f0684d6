using UnityEngine;

/// <summary>
/// The same pop as BouncePopAnimation, but through localScale, so the children pop with it.
/// </summary>
public class BouncePopAnimationLossy : BouncePopAnimation
{
	Vector3 fullScale = Vector3.zero;
	
	protected override void ApplyScale(float s)
	{
		if(fullScale == Vector3.zero)
		{
			fullScale = transform.localScale;
		}
		transform.localScale = fullScale * s;
	}
}
