/*
 * Builds two number meshes from per-digit quads taken out of a packed sprite sheet, one from the
 * plain digit sprites and one from the matching b sprites. Setup runs once, from Start or from the
 * first SetNum call, and fills the shared triangle list and the per-digit corner and UV tables.
 * SetNum then lays the digits of a number side by side around x = 0 and writes them into the two
 * given mesh filters, which share one index buffer of four quads.
 */
using UnityEngine;

public class FastNumbers : MonoBehaviour {

    /// <summary>
    /// Must be assigned before Setup runs, because Setup asks it for the corners and UVs of sprites
    /// named like 7_24.png and 7_24b.png.
    /// </summary>
    public PackedImage packedImage;

    /// <summary>
    /// Indexed [digit, corner], with four corner positions for each digit 0 to 9; the tables ending
    /// in 2 hold the same for the b sprites.
    /// </summary>
    private Vector3[,] vertices = new Vector3[10, 4];
    private Vector2[,] uvs = new Vector2[10, 4];

    private Vector3[,] vertices2 = new Vector3[10, 4];
    private Vector2[,] uvs2 = new Vector2[10, 4];

    /// <summary>
    /// Sixteen entries are four quads of four corners, so only the first four characters of a
    /// number are placed.
    /// </summary>
    private Vector3[] newVertex = new Vector3[16];
    private Vector2[] newUVs = new Vector2[16];

    private Vector3[] newVertex2 = new Vector3[16];
    private Vector2[] newUVs2 = new Vector2[16];

    private int[] newTris = new int[24];

    private float uiScale = 1f;
    public int fontSize = 24;

    private bool isSetup;

    void Start() {
        if(!isSetup) {
            Setup();
        }
    }

    public void SetNum(int number, ref MeshFilter meshFilter, ref MeshFilter meshFilter2, float scale = 1f ) {
        if(!isSetup) {
            Setup();
        }
        string numString = string.Empty + number;

        // Starts half the digit count to the left so the row is centred: for 42 with fontSize 24
        // and both scales 1, posX is -24 and the digits sit at -24 and 0.
        float posX = (-numString.Length * 1f / 2) * fontSize * scale * uiScale;

        for(int i = 0; i < newVertex.Length; i ++) {
            // Each digit has four vertices, so i = 5 gives index 1 and corner 5 - 4 = 1.
            int index = Mathf.FloorToInt(i * 1f / 4);
            // Each digit is offset by one digit width (fontSize) on top of posX.
            Vector3 posOffset = new Vector3(posX + index * fontSize * scale * uiScale, 0, 0);
            if(index < numString.Length) {
                Debug.Log("i: " + i + " index: " + index);
                int currNum = int.Parse(string.Empty + numString[index]);
                newVertex[i] = vertices[currNum, i - index * 4] + posOffset;
                newUVs[i] = uvs[currNum, i - index * 4];

                newVertex2[i] = vertices2[currNum, i - index * 4] + posOffset;
                newUVs2[i] = uvs2[currNum, i - index * 4];
            } else {
                // Unused quads collapse to the origin, so their triangles have zero area and draw
                // nothing.
                newVertex[i] = Vector3.zero;
                newUVs[i] = Vector2.zero;

                newVertex2[i] = Vector3.zero;
                newUVs2[i] = Vector2.zero;
            }
        }

        for (int i = 0; i < newVertex.Length; i++) {
            Debug.Log("i: " + i + "   " + newVertex[i].magnitude + " " + newUVs[i]);
        }

        meshFilter.mesh.vertices = newVertex;
        meshFilter.mesh.uv = newUVs;
        meshFilter.mesh.triangles = newTris;

        meshFilter2.mesh.vertices = newVertex2;
        meshFilter2.mesh.uv = newUVs2;
        meshFilter2.mesh.triangles = newTris;

    }

	void Setup () {

        uiScale = UI.GetScale() * UI.GetUIScale();

        // Each quad gets indices 0,1,2 and 3,2,1, shifted by four per quad, so quad 1 becomes
        // 4,5,6,7,6,5.
        for (int i = 0; i < 4; i ++) {
            for (int n = 0; n < 6; n++) {
                int val = 0;
                switch (n) {
                    case 0:
                        val = 0;
                    break;
                    case 1:
                        val = 1;
                    break;
                    case 2:
                        val = 2;
                    break;
                    case 3:
                        val = 3;
                    break;
                    case 4:
                        val = 2;
                    break;
                    case 5:
                        val = 1;
                    break;
                }
                // Each quad's indices are offset by its 4 vertices.
                newTris[i*6 + n] = val + 4*i;
            }
        }

        for (int i = 0; i < newTris.Length; i++) {
            Debug.Log("i: " + i + "   " + newTris[i]);
        }

        string file = string.Empty;
        string b_file = string.Empty;

        for (int n = 0; n < 10; n++) {
            file = string.Empty + n + "_" + fontSize + ".png";
            b_file = string.Empty + n + "_" + fontSize + "b.png";
            Vector3[] tmpVertices = packedImage.GetVertices(file);
            Vector2[] tmpUVs = packedImage.GetUVs(file);

            // Only the first four entries returned for each sprite are copied, one per corner.
            for (int i = 0; i < 4; i++) {
                vertices[n, i] = tmpVertices[i];
                uvs[n, i] = tmpUVs[i];
            }

            tmpVertices = packedImage.GetVertices(b_file);
            tmpUVs = packedImage.GetUVs(b_file);

            for (int i = 0; i < 4; i++) {
                vertices2[n, i] = tmpVertices[i];
                uvs2[n, i] = tmpUVs[i];
            }
        }


        isSetup = true;
    }
}
