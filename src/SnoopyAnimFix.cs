/*
 * Enables the AnimationManager on the same object at Start; if none is present, the null result
 * makes the call throw.
 */
using UnityEngine;

public class SnoopyAnimFix : MonoBehaviour
{
		void Start()
		{
				PlayAnim();
		}
	
		private void PlayAnim()
		{
				(gameObject.GetComponent(typeof(AnimationManager)) as AnimationManager).enabled = true;
		}
}
