/*
 * Draws a string as a row of quads, one foreground and one background per character, using glyph
 * images looked up by name in a PackedImage. Start (or SetString before it) adjusts scale once.
 * PopulateString keeps two arrays of child objects, cloned from meshSeed, whose length matches the
 * text. UpdateString builds a glyph name for each character and has UpdateMesh fill that quad's
 * vertices, UVs and colours, offset by character index for the chosen alignment. DestroyMeshes
 * removes the child objects and their meshes when the text length changes.
 */
using UnityEngine;

/*
 Supported Alignments
 
 Left
 Center
 Right
 
 */

public class UIText : MonoBehaviour {

	public string text = string.Empty;
	
	public int fontSize = 30; // 30
	
	public Color foreground = new Color(1, 1, 1, 1); // white
	public Color background = new Color(252f/255f, 95f/255f, 83f/255f, 255f); // red
	
	public int spacing = 25; //25
	public TextAlignment align = TextAlignment.Center;
	
	[Range(0.01f,4f)]
	public float scale = 1f; //0.01f <-> 4
	public float corr = 1f;
	
	public PackedImage packedImage;
	public Object meshSeed;

	GameObject[] meshes = null;
	GameObject[] meshes2 = null;
	
	float uiScale = 1f;

	public float zOffset = 0;
	
	// Use this for initialization
	void Start () {
		// On screens 1600 pixels or larger, glyphs are halved in scale and spaced twice as far
		// apart, once: of Unity's Start and SetString's, the second skips this.
		if(!isSetup && Mathf.Max(Screen.width, Screen.height) >= 1600f){
			spacing *= 2;
			scale *= 0.5f;
		}
		
		// corr is applied and reset to 1, so running Start a second time multiplies by 1 and
		// leaves scale alone.
		scale *= corr;
		corr = 1f;
		
		uiScale = UI.GetUIScale();
		
		if(!isSetup){
			PopulateString();
			UpdateString();
			isSetup = true;
		}
	}
	
	/// <summary>
	/// Both arrays get one slot per character; empty text gives zero-length arrays and nothing is
	/// drawn.
	/// </summary>
	void ResetString(){
		DestroyMeshes();
		
		meshes = new GameObject[text.Length];
		meshes2 = new GameObject[text.Length];
	}
	
	void PopulateString(){
		// The arrays are rebuilt only when missing or the wrong length; otherwise existing objects
		// are reused and only empty slots are filled.
		if(meshes == null || meshes2 == null){
			ResetString();
		}else if(text.Length != meshes.Length || text.Length != meshes2.Length){
			ResetString();
		}
			
		for(int i=0;i<meshes.Length;i++){
			
			if(meshes[i] == null){
				Mesh tempMesh = new Mesh();
				tempMesh.MarkDynamic();
				
				// Each slot gets a clone of meshSeed rotated (90,180,0), parented at the local
				// origin and given its own dynamic mesh; meshes2 holds the matching background
				// quads.
				meshes[i] = Instantiate(meshSeed, Vector3.zero, Quaternion.Euler(90f,180f,0f)) as GameObject;
				meshes[i].GetComponent<MeshFilter>().mesh = tempMesh;
				meshes[i].transform.parent = transform;
				meshes[i].transform.localPosition = Vector3.zero;
				
				Mesh tempMesh2 = new Mesh();
				tempMesh2.MarkDynamic();
				
				meshes2[i] = Instantiate(meshSeed, Vector3.zero, Quaternion.Euler(90f,180f,0f)) as GameObject;
				meshes2[i].GetComponent<MeshFilter>().mesh = tempMesh2;
				meshes2[i].transform.parent = transform;
				meshes2[i].transform.localPosition = Vector3.zero;
				
			}
		}
	}
	
	public void UpdateString(){
		
		if(meshes == null){
			PopulateString();
		}
		
		if(text.Length != meshes.Length){
			PopulateString();
		}
		
		for(int i=0;i<text.Length;i++){
			string glyph = string.Empty;
			
			string bckglyph = string.Empty;
			
			// Names follow character, underscore, font size. Example: 'A' at size 30 gives
			// "A_30.png" and background "A_30b.png"; '/' uses "bkslash" instead of the character.
			switch(text[i]){
			case '/':
				glyph += @"bkslash";
				break;
			default:
				glyph += text[i];
				break;	
			}
			
			glyph += "_" + fontSize;
			
			bckglyph += glyph;
			bckglyph += "b";
			
			glyph += ".png";
			bckglyph += ".png";
			
			// Spaces and hyphens get no quad, but still take up their slot's spacing.
			if(text[i] == ' ' || text[i] == '-'){
				meshes[i].GetComponent<MeshFilter>().mesh.Clear();
				meshes2[i].GetComponent<MeshFilter>().mesh.Clear();
			}else{
				
				UpdateMesh(ref meshes[i], glyph, i, 0);
				
				UpdateMesh(ref meshes2[i], bckglyph, i, -0.01f);
			}
		}
	}
	
	bool isSetup = false;
	private void UpdateMesh(ref GameObject glyphObject, string imageName, int n, float zoffset){
		// An index of -1 means the name is not in the packed image.
		int index = packedImage.GetIndexForImageName(imageName);
		
		//be careful about floating point, text.Length could be 10, but 7/4 != ~2
		
		float xNudge = 0.0007f;
		
		// Odd lengths get no nudge: length 7 gives 3.5 − 4 ≠ 0, so 0. Even lengths keep 0.0007:
		// length 4 gives 2 − 2 = 0.
		if(text.Length * 1f/2f - Mathf.Round(text.Length * 1f/2f) != 0){
			xNudge = 0f;
		}
		
		if(index > -1){
			
			Vector3[] vertices = packedImage.GetVertices(index, true);
			for(int v=0;v<vertices.Length;v++){
				switch(align){
				case TextAlignment.Center: // works
					// X is flipped and scaled, then shifted by the character's pixel offset times
					// camScale and uiScale. Centred: offset (n − (len−1)/2)·spacing·scale, so with
					// length 3, spacing 25 and scale 1, characters sit +25, 0 and −25 px. Left
					// puts character 0 at 0; Right puts the last one there.
					vertices[v] = new Vector3(vertices[v].x * -scale - ((spacing*scale*n) - (spacing * scale) * 1f * (text.Length-1)/2) * UI.GetScale() * uiScale,                vertices[v].y + (zoffset*UI.uiScale), vertices[v].z*scale);
					break;
				case TextAlignment.Left: // works
					vertices[v] = new Vector3(vertices[v].x * -scale - (spacing * scale) * n * UI.GetScale() * uiScale,           vertices[v].y + (zoffset*uiScale), vertices[v].z*scale);
					break;
				case TextAlignment.Right: // works
					vertices[v] = new Vector3(vertices[v].x * -scale - ((spacing * scale) * n - (spacing * scale) * 1f * (text.Length-1)) * UI.GetScale() * uiScale,		vertices[v].y + (zoffset*uiScale), vertices[v].z*scale);
					break;
				}
			}
			Vector2[] uvs = packedImage.GetUVs(index);

			// Two triangles over four vertices make the quad.
			int[] tris = new int[]{0,1,2,3,2,1};
			
			Color[] vertexColors = new Color[vertices.Length];
			
			// The colour is chosen by zoffset: 0 is the foreground pass, any other value the
			// background pass.
			if(zoffset == 0){
				for(int i=0;i<vertices.Length;i++){
					vertexColors[i] = foreground;
				}
			}else{
				for(int i=0;i<vertices.Length;i++){
					vertexColors[i] = background;
				}
			}
						
			glyphObject.GetComponent<MeshFilter>().mesh.vertices = vertices;
			glyphObject.GetComponent<MeshFilter>().mesh.uv = uvs;
			glyphObject.GetComponent<MeshFilter>().mesh.triangles = tris;
			glyphObject.GetComponent<MeshFilter>().mesh.colors = vertexColors;
			glyphObject.GetComponent<MeshFilter>().mesh.RecalculateBounds();
			glyphObject.GetComponent<MeshFilter>().mesh.Optimize();
			
			glyphObject.name = imageName;
			
			// Each quad's local Y is set from the zOffset field, which is separate from the
			// zoffset parameter.
			glyphObject.transform.localPosition = new Vector3(xNudge, zOffset, 0);
			
			glyphObject.transform.localScale = Vector3.one;
			
		}else{
			// A missing glyph leaves an empty quad; only the foreground pass logs, so a missing
			// background image is silent.
			glyphObject.GetComponent<MeshFilter>().mesh.Clear();
			
			if(zoffset == 0){
				Debug.LogWarning("Glyph not found in packed image: " + imageName);
			}
		}
	}

	public void SetString(string newString){
		// Start runs here so SetString can be used before Unity calls Start; isSetup stops the
		// other Start from scaling or populating a second time.
		if(!isSetup){
			Start();
			isSetup = true;
		}
		text = newString;
		
		if(meshes != null){
			UpdateString();
		}
	}
	
	public void SetScale(float newScale){
		// Replaces scale outright, including any large-screen halving or corr from Start.
		scale = newScale;
		
		if(meshes != null){
			UpdateString();
		}
	}
	
	void DestroyMeshes(){
		if(meshes != null){
			foreach(GameObject gameObj in meshes){
				if(gameObj){
					GameObject.Destroy(gameObj);
					// The mesh was made for this glyph at run time, so it goes with it.
					GameObject.Destroy(gameObj.GetComponent<MeshFilter>().sharedMesh);
				}
			}
		}
		
		meshes = null;
		
		if(meshes2 != null){
			foreach(GameObject gameObj in meshes2){
				if(gameObj){
					GameObject.Destroy(gameObj);
					GameObject.Destroy(gameObj.GetComponent<MeshFilter>().sharedMesh);
				}
			}
		}
		meshes2 = null;
	}
}
