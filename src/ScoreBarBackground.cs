/*
 * Moves the edge formed by vertices 0 and 1 left by fac times the original x distance from vertex
 * 0 to vertex 2. It also shifts their U coordinate by the same fraction of the UV width. Every
 * change is computed from the cached original vertices and UVs, never from the last result.
 */
using UnityEngine;

public class ScoreBarBackground : MonoBehaviour
{
		[Range(0,1)]
		public float fac;
		
		private Vector3[] vertices0, vertices;
		private Vector2[] uv0, uv;
		private Mesh mesh;
	
		private float fac0;
	
		private bool isSetup;
	
		void Start()
		{
				if(!isSetup)
				{
						mesh = gameObject.GetComponent<MeshFilter>().mesh;
					
						vertices0 = mesh.vertices;
						vertices = mesh.vertices;
						uv0 = mesh.uv;
						uv = mesh.uv;
			
						isSetup = true;
						
						UpdateBar();
				}
		}
		
		public void UpdateBar()
		{
				// If UpdateBar runs before Start, it initialises through Start, which then calls
				// back here.
				if(!isSetup) 
						Start();
				else{
						// The mesh is rebuilt only when fac differs from the last applied value.
						// fac0 starts at 0, so an initial fac of 0 leaves the mesh untouched.
						// Example: a width of 2 and fac 0.25 give deltaX = 0.5.
						if(	fac != fac0 )
						{
								fac = Mathf.Clamp01(fac);
								fac0 = fac;
								
								float deltaX = Mathf.Abs(vertices0[0].x - vertices0[2].x) * fac;
								float deltaU = Mathf.Abs(uv0[0].x - uv0[2].x) * fac;
								vertices[0] = new Vector3(vertices0[0].x - deltaX, vertices0[0].y, vertices0[0].z);
								vertices[1] = new Vector3(vertices0[1].x - deltaX, vertices0[1].y, vertices0[1].z);
								uv[0] = new Vector2(uv0[0].x + deltaU, uv0[0].y);
								uv[1] = new Vector2(uv0[1].x + deltaU, uv0[1].y);
								mesh.vertices = vertices;
								mesh.uv = uv;
						}
				}
		}
}
