using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// An image atlas: named sub-images, each a quad of 4 vertices and 4 UVs. The vertices lie in the
/// local X-Z plane in Z order (0 = top left, 1 = top right, 2 = bottom left, 3 = bottom right), so
/// the triangles {0,1,2, 3,2,1} cover a quad. The table is binary, read through BinaryHelper:
/// int32 texture width, int32 texture height, int32 count, then per sub-image an int16 name length,
/// the UTF-8 name, and int16 x, y, width, height in atlas pixels (y counted from the top).
/// </summary>
public class PackedImage : MonoBehaviour
{
	public class SubImage
	{
		public string name;
		public int x, y, width, height;
	}
	
	/// <summary>
	/// The table read at Awake; LoadBin replaces it with one from Resources.
	/// </summary>
	public TextAsset table;
	public Material packedImageMaterial;
	
	List<SubImage> subImages = new List<SubImage>();
	Dictionary<string, int> indexByName = new Dictionary<string, int>();
	int textureWidth = 1;
	int textureHeight = 1;
	
	void Awake()
	{
		if(table != null)
		{
			Read(table.bytes);
		}
	}
	
	public void LoadBin(string resourceName)
	{
		TextAsset asset = Resources.Load(resourceName) as TextAsset;
		if(asset == null)
		{
			Debug.LogWarning("PackedImage: no table named " + resourceName);
			return;
		}
		Read(asset.bytes);
	}
	
	void Read(byte[] data)
	{
		BinaryReader reader = new BinaryReader(new MemoryStream(data));
		textureWidth = BinaryHelper.ReadInt32(ref reader);
		textureHeight = BinaryHelper.ReadInt32(ref reader);
		int count = BinaryHelper.ReadInt32(ref reader);
		
		subImages.Clear();
		indexByName.Clear();
		for(int i = 0; i < count; i++)
		{
			SubImage image = new SubImage();
			int length = BinaryHelper.ReadShort(ref reader);
			image.name = Encoding.UTF8.GetString(reader.ReadBytes(length));
			image.x = BinaryHelper.ReadShort(ref reader);
			image.y = BinaryHelper.ReadShort(ref reader);
			image.width = BinaryHelper.ReadShort(ref reader);
			image.height = BinaryHelper.ReadShort(ref reader);
			indexByName[image.name] = subImages.Count;
			subImages.Add(image);
		}
		reader.Close();
	}
	
	public static Vector3 SnapToPixel(Vector3 worldPos)
	{
		return UI.SnapToPixel(worldPos);
	}
	
	/// <summary>
	/// -1 when the atlas has no image of that name.
	/// </summary>
	public int GetIndexForImageName(string imageName)
	{
		int index;
		return indexByName.TryGetValue(imageName, out index) ? index : -1;
	}
	
	public SubImage GetSubImage(int index)
	{
		return subImages[index];
	}
	
	/// <summary>
	/// A fresh array each call, centred on the origin. With screenScale the quad is in world units
	/// for this screen (pixels times UI.GetScale() and UI.GetUIScale()), otherwise in atlas pixels.
	/// </summary>
	public Vector3[] GetVertices(int index, bool screenScale)
	{
		SubImage image = subImages[index];
		float s = screenScale ? UI.GetScale() * UI.GetUIScale() : 1f;
		float w = image.width * 0.5f * s;
		float h = image.height * 0.5f * s;
		return new Vector3[] { new Vector3(-w, 0, h), new Vector3(w, 0, h), new Vector3(-w, 0, -h), new Vector3(w, 0, -h) };
	}
	
	public Vector3[] GetVertices(string imageName)
	{
		return GetVertices(GetIndexForImageName(imageName), true);
	}
	
	public Vector2[] GetUVs(int index)
	{
		SubImage image = subImages[index];
		float left = image.x * 1f / textureWidth;
		float right = (image.x + image.width) * 1f / textureWidth;
		float top = 1f - image.y * 1f / textureHeight;
		float bottom = 1f - (image.y + image.height) * 1f / textureHeight;
		return new Vector2[] { new Vector2(left, top), new Vector2(right, top), new Vector2(left, bottom), new Vector2(right, bottom) };
	}
	
	public Vector2[] GetUVs(string imageName)
	{
		return GetUVs(GetIndexForImageName(imageName));
	}
	
	/// <summary>
	/// UVs are computed against this texture size from now on, for a material whose texture is not
	/// the atlas's own size.
	/// </summary>
	public void OverrideTextureDim(int width, int height)
	{
		textureWidth = width;
		textureHeight = height;
	}
}
