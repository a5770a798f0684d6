/*
 * Builds per-vertex colours for the object's mesh from two index lists: vertices in the first list
 * get tint, the rest white, and vertices in the second list are then multiplied by tint2. The
 * default index -1 matches no vertex. In play mode it writes to the object's mesh; in the editor
 * it writes to the shared mesh only when sharedMesh is set, including on each inspector change.
 */
using UnityEngine;

public class VertexColour : MonoBehaviour {
	
	public Color tint = new Color(1, 1, 1, 0);
	public int[] vertices = new int[2] {-1, -1};
	
	public Color tint2 = new Color(1, 1, 1, 0);
	public int[] vertices2 = new int[2] {-1, -1};
	
	private Color white = new Color(1, 1, 1, 1);
	
	public bool sharedMesh = false;
	
	// Use this for initialization
	void Start () {
		UpdateVertexColours();
	}
	
	void OnValidate(){
		if(sharedMesh){
			UpdateVertexColours();
		}
	}
	
	public void UpdateVertexColours () {

		MeshFilter filter = gameObject.GetComponent<MeshFilter>();
		// The vertex count comes from the shared mesh.
		int verticeCount = filter.sharedMesh.vertices.Length;
		
		Color[] vertexColours = new Color[verticeCount];
		
		for(int i=0;i<verticeCount;i++){
			
			bool vertIsSet = false;
			foreach(int j in vertices){
				if(i == j){
					vertIsSet = true;
				}
			}

			if(vertIsSet){
				vertexColours[i] = tint;
			}else{
				vertexColours[i] = white;
			}

			vertIsSet = false;
			foreach(int j in vertices2){
				if(i == j){
					vertIsSet = true;
				}
			}
			
			if(vertIsSet){
				// A vertex in both lists ends up as tint × tint2; one only in vertices2 becomes
				// white × tint2, which is just tint2.
				vertexColours[i] *= tint2;
			}
		}

		if(Application.isPlaying){
			filter.mesh.colors = vertexColours;
		}else{
			if(sharedMesh){
				filter.sharedMesh.colors = vertexColours;
			}
		}
	}
}
