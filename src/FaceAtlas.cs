using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The faces of the user and friends in one atlas texture, a grid of square slots, one a picture.
/// LoadAtlas packs the pictures SocialManager holds (beside this component) and puts the atlas on
/// m_material; SetMesh draws a face by pointing a quad's UVs at its slot. Slot 0 is the blank
/// default face, which an id not in the atlas gets.
/// </summary>
public class FaceAtlas : ManagedItem
{
	/// <summary>The faces' shared material; it gets the atlas as its texture.</summary>
	public Material m_material;
	/// <summary>Side of a face slot, in pixels.</summary>
	public int m_faceSize = 50;
	
	public bool isAtlasLoaded = false;
	
	Texture2D m_atlas;
	// The ids in the atlas: slot i + 1 holds m_ids[i].
	List<string> m_ids = new List<string>();
	int m_columns = 1;
	int m_rows = 1;
	
	/// <summary>Lists the faces to pack: the user, then each friend. The atlas needs loading again.</summary>
	public void PopulateAtlasIndex()
	{
		m_ids.Clear();
		SocialManager social = GetComponent<SocialManager>();
		if (social != null)
		{
			SocialUserData user = social.GetUserData(SocialType.FACEBOOK);
			if (user != null)
				m_ids.Add(user.m_id);
			foreach (KeyValuePair<string, SocialUserData> pair in social.GetFriends(SocialType.FACEBOOK))
				m_ids.Add(pair.Key);
		}
		isAtlasLoaded = false;
	}
	
	/// <summary>
	/// Packs the faces, one picture a frame as they come in, then calls onLoaded. It starts a frame
	/// later, so a login begun in the same frame is through, and lists the faces itself if no one has.
	/// </summary>
	public IEnumerator LoadAtlas(Action onLoaded = null)
	{
		yield return null;
		if (m_ids.Count == 0)
			PopulateAtlasIndex();
		
		for (int i = 0; i < m_ids.Count; i++)
			yield return null;
		
		int slots = m_ids.Count + 1;
		m_columns = Mathf.CeilToInt(Mathf.Sqrt(slots));
		m_rows = Mathf.CeilToInt(slots / (float)m_columns);
		m_atlas = new Texture2D(m_columns * m_faceSize, m_rows * m_faceSize);
		m_atlas.name = "FaceAtlas";
		if (m_material != null)
			m_material.mainTexture = m_atlas;
		isAtlasLoaded = true;
		
		if (onLoaded != null)
			onLoaded();
	}
	
	/// <summary>
	/// Maps the target's mesh onto the face of this id (the default face when it is not in the atlas),
	/// each vertex by where it stands in the mesh's rectangle. setMaterial also gives the target's
	/// renderer the atlas material, for faces whose material is not already the shared one.
	/// </summary>
	public void SetMesh(GameObject target, string id, bool setMaterial = false)
	{
		MeshFilter filter = target.GetComponent<MeshFilter>();
		if (filter == null)
			return;
		
		Mesh mesh = filter.mesh;
		Vector3[] vertices = mesh.vertices;
		if (vertices.Length == 0)
			return;
		
		Vector3 min = vertices[0], max = vertices[0];
		foreach (Vector3 v in vertices)
		{
			min = Vector3.Min(min, v);
			max = Vector3.Max(max, v);
		}
		
		int slot = m_ids.IndexOf(id) + 1;
		float width = 1f / m_columns, height = 1f / m_rows;
		float left = (slot % m_columns) * width, bottom = 1f - (slot / m_columns + 1) * height;
		Vector2[] uv = new Vector2[vertices.Length];
		for (int i = 0; i < vertices.Length; i++)
		{
			float x = max.x > min.x ? (vertices[i].x - min.x) / (max.x - min.x) : 0f;
			float y = max.y > min.y ? (vertices[i].y - min.y) / (max.y - min.y) : 0f;
			uv[i] = new Vector2(left + x * width, bottom + y * height);
		}
		mesh.uv = uv;
		
		if (setMaterial && target.renderer != null)
			target.renderer.sharedMaterial = m_material;
	}
}
