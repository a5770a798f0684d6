/*
 * Pulses the mesh by scaling its vertices about their mean by offset + amplitude·sin(frequency·t),
 * with t measured from time 0. The original vertices are cached at Start, so each frame scales
 * from them instead of compounding. With the defaults the scale ranges from 0.9 to 1.1.
 */
using UnityEngine;

public class SineScaleCandy : MonoBehaviour
{
		public float amplitude = -0.1f;
		public float frequency = 1.5f;
		public float offset = 1f;
	
		private float startTime;
	
		Vector3[] vertices, newVertices;
		
		private Vector3 meanPos = Vector3.zero;
		
		void Start()
		{
				startTime = 0f;
				vertices = gameObject.GetComponent<MeshFilter>().mesh.vertices;
				newVertices = gameObject.GetComponent<MeshFilter>().mesh.vertices;
				
				// Marks the mesh as dynamic because its vertices are rewritten every frame.
				gameObject.GetComponent<MeshFilter>().mesh.MarkDynamic();
				
				foreach(Vector3 v in vertices)
				{
						meanPos += v;
				}
				// An empty mesh keeps the mean at zero instead of dividing by zero.
				if(vertices.Length > 0)
				{
						meanPos /= vertices.Length * 1f;
				}

		}
	
		void Update()
		{
				float f = Time.time - startTime;
				
				// Pow with exponent 1 returns the sine unchanged.
				float newScale = amplitude * Mathf.Pow(Mathf.Sin(frequency * f), 1f) + offset;
				for(int i = 0; i < vertices.Length; i++)
				{
						newVertices[i] = (vertices[i] - meanPos) * newScale + meanPos;
				}
				gameObject.GetComponent<MeshFilter>().mesh.vertices = newVertices;
		}
}
