/*
 * Swings the object about local y from range.x to range.y and back with SmoothDamp. It then
 * settles at range.x and disables itself until Play enables it again.
 */
using UnityEngine;

public class ShufflePopupTwist : MonoBehaviour
{
		public Vector2 range = new Vector2(-45,225);
		private float target = 180;
		private float yRot;
	
		public float duration = 0.15f;
		private float s;	
	
		void Start()
		{
				transform.localEulerAngles = new Vector3(0, range.x, 0);
				yRot = range.x;
				target = range.y;
		}
	
		void Update()
		{
				yRot = Mathf.SmoothDamp(yRot, target, ref s, duration);
				transform.localEulerAngles = new Vector3(0, yRot, 0);
				// Coming within 2 degrees of the target counts as arrival.
				if(Mathf.Abs(yRot - target) < 2f)
				{
						// This is the first one. Special.
						if(target == range.y)
						{
								target = range.x;
						}
						else if(yRot < range.y + 2f)
						{
								enabled = false;
								transform.localEulerAngles = new Vector3(0, range.x, 0);
								// Sets range.y as the target again so the next Play repeats the
								// outward swing.
								target = range.y;
						}
				}
		}

		public void Play()
		{
				enabled = true;
		}
}
