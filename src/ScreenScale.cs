/*
 * Scales the object's mesh to fit the screen in one of two ways. With version2 it calls
 * UI.VertexScale with scale × corr; otherwise it scales the mesh vertices about their mean by
 * UI.GetScale() × UI.GetUIScale() × nPixels. androidSpecial first derives scale from the screen
 * size. liveUpdate applies later changes to scale as ratios.
 */
using UnityEngine;

public class ScreenScale : MonoBehaviour
{
		public bool version2;
		public int nPixels = 500;
		public float scale = 1f;
		public float corr = 1f;

		public bool liveUpdate;
		public bool androidSpecial;
		private float lastVertexScale;
	
		void Start()
		{
				// Android special.
				if(androidSpecial)
				{
						Debug.LogWarning("ScreenScale::Start on " + gameObject.name);
						// Example: on a 1080 × 1920 screen, 1080/640 gives 1.6875, and the longer
						// side of 1920 halves it to about 0.844.
						scale = Mathf.Min(Screen.width, Screen.height)/640f;
						if(Mathf.Max(Screen.width, Screen.height) >= 1600) scale *= 0.5f;
				}
				// liveUpdate rescales the vertices by the ratio of a new scale to this one.
				lastVertexScale = scale * corr;

				if(version2) Setup();
				else
				{
						// This local variable hides the scale field; the field is not used in this
						// branch.
						float scale= UI.GetScale() * UI.GetUIScale() ;
						Vector3[] vertices = gameObject.GetComponent<MeshFilter>().mesh.vertices;
						Vector3 meanPos = Vector3.zero;
						for(int i = 0; i < vertices.Length; i++)
						{
								meanPos += vertices[i];
						}
						meanPos /= (float)vertices.Length;
						for(int i = 0; i < vertices.Length; i++)
						{
								vertices[i] = (vertices[i] - meanPos) * scale * nPixels + meanPos;
						}
						gameObject.GetComponent<MeshFilter>().mesh.vertices = vertices;
				}
		}

		void Update()
		{
				if(liveUpdate)
				{
						if(scale != lastVertexScale && scale > 0)
						{
								// Example with corr 1: if scale goes from 1 to 1.5, a factor of
								// 1.5 is applied and 1.5 is stored.
								UI.VertexScale( this.transform, Vector3.one * scale/lastVertexScale * corr );
								lastVertexScale = scale * corr;
						}
				}
		}

		public void Setup()
		{
				UI.VertexScale( this.transform, Vector3.one * this.scale * this.corr );
		}
}
