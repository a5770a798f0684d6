/*
 * Keeps a fixed mesh of 200 quads whose positions and UVs are filled from a binary table loaded
 * through Resources, and can dump a child mesh into such a table. SetupMesh builds the buffers and
 * the index list once; Load then overwrites the vertex and UV arrays in place and pushes them back
 * to the same mesh, so SetupMesh must have run before Load. A table holds an int version, an int
 * vertex count and five floats per vertex: x, y, z, u, v. Pressing g writes the first child's mesh
 * in that layout.
 */
using UnityEngine;

public class FastQuadTable : MonoBehaviour {

    public bool loadOnAwake;

    public string filename = "Map_1";
    /// <summary>
    /// The folder is a Resources folder, and the .txt extension lets Resources.Load return the
    /// written table as a TextAsset by its bare name.
    /// </summary>
    private string path = "Assets/Streaming/Resources/";

    /// <summary>
    /// Sets the mesh size to 800 vertices and 1200 triangle indices.
    /// </summary>
    private int fixedQuads = 200;
    /// <summary>
    /// Bounds are recalculated on the first Load only; later loads keep them.
    /// </summary>
    private bool hasBounds;

    private MeshFilter meshFilter;

    private ScreenScale screenScale;

    private Vector3[] vertices;
    private Vector2[] uv;
    private int[] triangles;
    private Color[] colors;

	void Start () {
        screenScale = GetComponent<ScreenScale>();
        if(loadOnAwake) {
            SetupMesh();
            Load();
        }
	}
	
	void Update () {
        if(Input.GetKeyDown("g")) {
            // Replaces the meshFilter field with the first child's, and that mesh is the one
            // written.
            meshFilter = transform.GetChild(0).GetComponent<MeshFilter>();
            WriteQuadTable();
        }
	}

    private void WriteQuadTable() {
        int version = 0;
        int length = meshFilter.mesh.vertices.Length;

        System.IO.FileStream fs = new System.IO.FileStream(path + filename + ".txt", System.IO.FileMode.Create, System.IO.FileAccess.Write);
        System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs);

        // Closed whatever happens, so a failed write does not leave the file open.
        try {
            bw.Write(version);
            // This count tells Load how many five-float records follow.
            bw.Write(length);

            print("Writing " + length + " Vertices");

            for (int i = 0; i < length; i++) {
                print("Writing Vertex Data: " + i + " " + meshFilter.mesh.vertices[i] + " " + meshFilter.mesh.uv[i]);
                bw.Write(meshFilter.mesh.vertices[i].x);
                bw.Write(meshFilter.mesh.vertices[i].y);
                bw.Write(meshFilter.mesh.vertices[i].z);

                bw.Write(meshFilter.mesh.uv[i].x);
                bw.Write(meshFilter.mesh.uv[i].y);
            }
        } finally {
            bw.Close();
            fs.Close();
        }
    }

    private void SetupMesh() {
        if (meshFilter == null) {
            meshFilter = gameObject.GetComponent<MeshFilter>();
        }

        Mesh mesh = new Mesh();

        vertices = new Vector3[fixedQuads * 4];
        uv = new Vector2[fixedQuads * 4];
        triangles = new int[fixedQuads * 6];
        colors = new Color[fixedQuads * 4];

        int indexInQuad = 0;
        int quadStart = 0;

        // Writes 0,1,2,3,2,1 for each quad and then moves quadStart on by four, so indices 6 to 11
        // become 4,5,6,7,6,5.
        for(int i = 0; i < fixedQuads * 6; i ++) {
            switch (indexInQuad) {
                case 0:
                    triangles[i] = 0 + quadStart;
                break;
                case 1:
                    triangles[i] = 1 + quadStart;
                break;
                case 2:
                    triangles[i] = 2 + quadStart;
                break;
                case 3:
                    triangles[i] = 3 + quadStart;
                break;
                case 4:
                    triangles[i] = 2 + quadStart;
                break;
                case 5:
                    triangles[i] = 1 + quadStart;
                break;
            }
            indexInQuad ++;
            if(indexInQuad > 5) {
                indexInQuad = 0;
                quadStart += 4;
            }
        }

        for(int j = 0; j < fixedQuads * 4; j ++) {
            // Every quad starts at the origin with zero area, so nothing shows until Load fills
            // it.
            vertices[j] = Vector3.zero;
            uv[j] = Vector2.zero;
            colors[j] = Color.white;
        }

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.colors = colors;

        mesh.MarkDynamic();

        meshFilter.mesh = mesh;
    } 

    public void Load(string file = "") {
        Debug.LogWarning("FastquadTable::Load " + file);

        // Scales positions by 1136 over the longest screen side: on a 2272-pixel screen every
        // coordinate is halved.
        float screenFactor = 1136f / (Mathf.Max(Screen.width, Screen.height) * 1f);
        if(file == string.Empty) {
            file = filename;
        }

        // Kept so that a later Load with no argument reloads the same table.
        filename = file;

        TextAsset textAsset = Resources.Load(file) as TextAsset;

        if(textAsset == null) {
            Debug.LogWarning("File Not Found! " + file);
            return;
        }

        System.IO.MemoryStream stream = new System.IO.MemoryStream(textAsset.bytes);
        System.IO.BinaryReader br = new System.IO.BinaryReader(stream);

        int version = br.ReadInt32();
        switch (version) {
            case 0:
                int length = br.ReadInt32();
                int count = meshFilter.mesh.vertices.Length;
                // Walks the mesh's own vertex count: records beyond it stay unread, and vertices
                // past the table's length are zeroed.
                for(int i = 0; i < count; i ++) {
                    if(i < length) {
                        vertices[i].x = br.ReadSingle() * screenFactor;
                        vertices[i].y = br.ReadSingle() * screenFactor;
                        vertices[i].z = br.ReadSingle() * screenFactor;
                        uv[i].x = br.ReadSingle();
                        uv[i].y = br.ReadSingle();

                    }
                    else {
                        vertices[i].x = 0;
                        vertices[i].y = 0;
                        vertices[i].z = 0;
                        uv[i].x = 0;
                        uv[i].y = 0;
                    }
                }
            break;

            // An unknown version reads nothing further, so the arrays keep their previous contents
            // and are pushed to the mesh unchanged.
            default:

            break;
        }

        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.uv = uv;

        if(hasBounds == false) {
            hasBounds = true;
            meshFilter.mesh.RecalculateBounds();
        }

        br.Close();
        stream.Close();

        // The asset is needed only for its bytes, so it is unloaded once they have been read.
        Resources.UnloadAsset(textAsset);

        if(screenScale != null) {
            screenScale.Setup();
        }
    }
}
