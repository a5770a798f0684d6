/*
 * Pops and then shrinks the first child and destroys the object after delay + duration seconds.
 * Setup must be called first: it schedules the destruction, sets the start time after the delay,
 * and caches the child's mesh vertices and their mean. Update scales the child about that mean, or
 * uses localScale when the child has no MeshFilter. On the first active frame it also spawns
 * candyBlast slightly in front of the object.
 */
using UnityEngine;

public class ShrinkAndDestroy : MonoBehaviour
{
		public float duration = 0.5f;
		public float delay = 0.25f;
		public float popAmplitude = 0.6f;

		public Object candyBlast;
	
		private float startTime;
		private bool hasLaunchedFX;
	
		Vector3[] vertices, newVertices;
		private bool hasGrandchild;
		
		private Vector3 meanPos = Vector3.zero;
	
		public void Setup()
		{
				Object.Destroy(gameObject, duration + delay);
				
				startTime = Time.time + delay;
				// A non-positive duration becomes one 60 Hz frame so the division in Update has a
				// nonzero divisor. The destroy call above has already used the old value.
				if(duration <= 0) duration = 1f/60f;
		
				if(transform.childCount > 0)
				{
						if(transform.GetChild(0).gameObject.GetComponent<MeshFilter>())
						{
								vertices = transform.GetChild(0).gameObject.GetComponent<MeshFilter>().mesh.vertices;
								newVertices = transform.GetChild(0).gameObject.GetComponent<MeshFilter>().mesh.vertices;
								foreach(Vector3 v in vertices)
								{
										meanPos += v;
								}
								meanPos /= vertices.Length * 1f;
						}
						
						UI.RecursiveMarkDynamic(this.transform);
						
						if(transform.GetChild(0).childCount > 0)
						{
								hasGrandchild = true;	
						}
				}
		}
		
		void Update()
		{
				if(Time.time >= startTime)
				{
						float currentTime = (Time.time - startTime)/duration;
						// Lerp clamps t, so once currentTime reaches 1 the base scale stays at 0.
						float newScale = Mathf.Lerp(1f, 0f, currentTime);
						
						// The pop is added only while the base scale is above 0.5. Example: at t
						// 0.25 the scale is 0.75 + 0.6·sin(0.375π), about 1.30. Just before t 0.5
						// it is about 0.92, and at 0.5 it drops to 0.5.
						if(newScale > 0.5f)
						{
								newScale += popAmplitude * Mathf.Sin(1.5f * currentTime * Mathf.PI);
						}
				
						if(transform.childCount > 0)
						{
								if(vertices != null)
								{
										for(int i = 0; i < vertices.Length; i++)
										{
												newVertices[i] = (vertices[i] - meanPos) * newScale + meanPos;
										}
										transform.GetChild(0).gameObject.GetComponent<MeshFilter>().mesh.vertices = newVertices;
										// A grandchild is scaled through localScale; any exception
										// is logged as a warning and the update continues.
										if(hasGrandchild && transform.GetChild(0).childCount > 0)
										{
												try{
														transform.GetChild(0).GetChild(0).localScale = new Vector3(newScale, newScale, newScale);
												}catch(System.Exception e)
												{
														if(e != null) 
														{
																Debug.LogWarning(e.Message);
														}
												}
										}
								}else 
								{
										// This path is taken when Setup cached no vertices because
										// the child had no MeshFilter.
										transform.GetChild(0).localScale = new Vector3(newScale, newScale, newScale);
								}
						}
						
						// The flag ensures candyBlast is spawned only once per object.
						if(!hasLaunchedFX)
						{
								hasLaunchedFX = true;
								Quaternion rot = Quaternion.identity;
								Vector3 pos = new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.25f);
								Object.Instantiate(candyBlast, pos, rot);
						}
				}
		}
}
