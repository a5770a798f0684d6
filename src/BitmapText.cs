using UnityEngine;

/// <summary>
/// Text drawn from the bitmap font (ImportFNT) on the same object into its MeshFilter, one quad a
/// glyph. Lines break at '\n' and are centred on the origin; one font pixel is characterSize pixels
/// on a 640-wide screen. Setting text draws nothing until RebuildText.
/// </summary>
public class BitmapText : MonoBehaviour
{
	public string text = string.Empty;
	public float characterSize = 1f;
	public float lineSpacing = 1f;
	
	string builtText;
	float builtSize;
	float builtSpacing;
	
	void OnEnable()
	{
		RebuildText(true);
	}
	
	public void RebuildText()
	{
		RebuildText(false);
	}
	
	/// <summary>
	/// Without force, nothing is done when the text, size and spacing are as last drawn.
	/// </summary>
	public void RebuildText(bool force)
	{
		// Nothing is drawn while the object is inactive; it is drawn when it is enabled again.
		if(!gameObject.activeInHierarchy || (!force && text == builtText && characterSize == builtSize && lineSpacing == builtSpacing))
		{
			return;
		}
		
		ImportFNT font = GetComponent<ImportFNT>();
		MeshFilter filter = GetComponent<MeshFilter>();
		if(font == null || filter == null)
		{
			Debug.LogWarning("BitmapText on " + name + " needs an ImportFNT and a MeshFilter");
			return;
		}
		
		builtText = text;
		builtSize = characterSize;
		builtSpacing = lineSpacing;
		
		float unit = characterSize * UI.GetScale() * UI.GetUIScale();
		float lineHeight = font.size * lineSpacing;
		string[] lines = (text ?? string.Empty).Split('\n');
		
		int glyphCount = 0;
		foreach(string line in lines)
		{
			glyphCount += line.Length;
		}
		Vector3[] vertices = new Vector3[glyphCount * 4];
		Vector2[] uvs = new Vector2[glyphCount * 4];
		int[] triangles = new int[glyphCount * 6];
		Color[] colors = new Color[glyphCount * 4];
		
		int q = 0;
		for(int l = 0; l < lines.Length; l++)
		{
			string line = lines[l];
			float penY = (lines.Length * 0.5f - l) * lineHeight;
			float penX = -LineWidth(font, line) * 0.5f;
			for(int c = 0; c < line.Length; c++)
			{
				ImportFNT.FNTChar glyph = font.Get(line[c]);
				if(c > 0)
				{
					penX += font.GetKerning(line[c - 1], line[c]);
				}
				for(int v = 0; v < 4; v++)
				{
					Vector3 p = glyph.vertices == null ? Vector3.zero : glyph.vertices[v];
					vertices[q * 4 + v] = new Vector3(penX + p.x, penY + p.y, 0) * unit;
					uvs[q * 4 + v] = glyph.uvs == null ? Vector2.zero : glyph.uvs[v];
					colors[q * 4 + v] = Color.white;
				}
				// Font quads go round the corners (TL, TR, BR, BL).
				int[] quad = new int[] { 0, 1, 2, 0, 2, 3 };
				for(int t = 0; t < 6; t++)
				{
					triangles[q * 6 + t] = q * 4 + quad[t];
				}
				penX += glyph.xadvance;
				q++;
			}
		}
		
		Mesh mesh = filter.mesh;
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.colors = colors;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
	}
	
	/// <summary>
	/// In font pixels, kerning included.
	/// </summary>
	static float LineWidth(ImportFNT font, string line)
	{
		float width = 0;
		for(int c = 0; c < line.Length; c++)
		{
			if(c > 0)
			{
				width += font.GetKerning(line[c - 1], line[c]);
			}
			width += font.Get(line[c]).xadvance;
		}
		return width;
	}
}
