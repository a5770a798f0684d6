/*
 * Moves the object in a straight line to a target over a given duration, starting from where it
 * was when SetTargetPosition was called. It does nothing until a target is set and then stays at
 * the target.
 */
using UnityEngine;

public class SimpleTranslate : MonoBehaviour
{
		private Vector3 target, startPos;
		private float startTime, duration;
		private bool isTargetSet;
	
		// Update is called once per frame
		void Update()
		{
				if(isTargetSet)
				{
						float currentTime = Mathf.Clamp01((Time.time -  startTime)/duration);
						transform.position = Vector3.Lerp(startPos, target, currentTime);
				}
		}
		
		public void SetTargetPosition(Vector3 newTarget, float newDuration)
		{
				// A zero or negative duration becomes 0.01 s, keeping the divisor in Update
				// positive and making the move almost instant.
				if(newDuration <= 0)
				{
						newDuration = 0.01f;
				}
				startPos = transform.position;
				startTime = Time.time;
				target = newTarget;
				duration = newDuration;
				isTargetSet = true;
		}
}
