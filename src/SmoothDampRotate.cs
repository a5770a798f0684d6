/*
 * Spins the object nTurns full turns about local y with SmoothDamp while enabled. While it runs,
 * uiMesh is hidden and this object's renderer is shown; disabling the component reverses that.
 */
using UnityEngine;

public class SmoothDampRotate : MonoBehaviour
{
		public UnityEngine.Renderer uiMesh;
		
		public float duration = 0.15f;
		private float s;	
		public float nTurns = 1f;
		float delta = 360f;
	
		float yRot;
		float target;
	
		void Start()
		{
				yRot = transform.localEulerAngles.y;
				target = yRot + delta * nTurns;
		}
	
		void OnEnable()
		{
				uiMesh.enabled = false;
				renderer.enabled = true;
		}
	
		void OnDisable()
		{
				uiMesh.enabled = true;
				renderer.enabled = false;
		}

		void Update()
		{
				yRot = Mathf.SmoothDamp(yRot, target, ref s, duration);
				transform.localEulerAngles = new Vector3(0, yRot, 0);
				if(Mathf.Abs(yRot - target) < 2f)
				{
						// Winds the angle back by the full spin, so the next enable rotates the
						// same amount again toward the unchanged target.
						yRot = target - delta * nTurns;
						enabled = false;
				}
		}
}
