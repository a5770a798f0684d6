using System.IO;
using System.Text;
using UnityEngine;

/// <summary>Small files in the game's binary and text formats, and the objects a UI scene holds.</summary>
public static class TestData
{
	/// <summary>A big-endian PackedImage table: texture size, then (name, x, y, width, height) per image.</summary>
	public static TextAsset PackedImageTable(int width, int height, params (string name, int x, int y, int w, int h)[] images)
	{
		MemoryStream m = new MemoryStream();
		Int(m, width); Int(m, height); Int(m, images.Length);
		foreach (var i in images)
		{
			byte[] name = Encoding.UTF8.GetBytes(i.name);
			Short(m, name.Length); m.Write(name, 0, name.Length);
			Short(m, i.x); Short(m, i.y); Short(m, i.w); Short(m, i.h);
		}
		return new TextAsset(m.ToArray());
	}

	/// <summary>An animation file: each frame's layer quads are squares of half-size 10 + frame.</summary>
	public static TextAsset Animation(int frames, int layers)
	{
		MemoryStream m = new MemoryStream();
		Short(m, frames); Short(m, layers);
		m.Write(new byte[8], 0, 8);
		Int(m, 0xFFFFFF);
		m.WriteByte(0);
		for (int l = 0; l < layers; l++) Short(m, 0);
		for (int f = 0; f < frames; f++)
			for (int l = 0; l < layers; l++)
				foreach (int v in new[] { -1, -1, 1, -1, -1, 1, 1, 1 }) Short(m, v * (10 + f));
		return new TextAsset(m.ToArray());
	}

	/// <summary>An AnimationManager on the object playing the clip, its one layer image from an atlas of its own.</summary>
	public static AnimationManager Animated(GameObject g, TextAsset clip)
	{
		GameObject atlas = new GameObject("Atlas", typeof(PackedImage));
		atlas.tag = "PackedImage";
		atlas.GetComponent<PackedImage>().table = PackedImageTable(64, 64, ("body", 0, 0, 32, 32));
		AnimationManager anim = g.AddComponent<AnimationManager>();
		anim.packedImage = atlas;
		anim.meshSeed = Quad("seed", 0);
		anim.textAsset = clip;
		return anim;
	}

	/// <summary>The main camera of a UI scene, orthographic and looking along +z, with the scene's ScreenOrientation.</summary>
	public static Camera MainCamera()
	{
		GameObject g = new GameObject("Main Camera", typeof(Camera), typeof(ScreenOrientation));
		g.tag = "MainCamera";
		g.transform.position = new Vector3(0, 0, -10);
		return g.GetComponent<Camera>();
	}

	/// <summary>A blank object with a mesh and a renderer, as a mesh prefab or a placeholder.</summary>
	public static GameObject Quad(string name, float halfSize) { return Player.Scenes.Quad(name, halfSize); }

	/// <summary>A bitmap font in the BMFont XML form ImportFNT reads: space, A, B, V and a kerning pair.</summary>
	public static ImportFNT Font(GameObject g)
	{
		ImportFNT font = g.AddComponent<ImportFNT>();
		font.fontMaterial = new Material((Shader)null) { mainTexture = new Texture2D(256, 256) };
		font.fontFile = new TextAsset("\uFEFF<?xml version=\"1.0\"?><font><info face=\"Plain\" size=\"32\" padding=\"0,0,0,0\" spacing=\"1,1\"/>" +
			"<common lineHeight=\"32\" base=\"26\" scaleW=\"256\" scaleH=\"256\" pages=\"1\" packed=\"0\"/><pages><page id=\"0\" file=\"font.png\"/></pages>" +
			"<chars count=\"4\"><char id=\"32\" x=\"0\" y=\"0\" width=\"0\" height=\"0\" xoffset=\"0\" yoffset=\"0\" xadvance=\"8\" letter=\"space\"/>" +
			"<char id=\"65\" x=\"64\" y=\"0\" width=\"32\" height=\"32\" xoffset=\"0\" yoffset=\"2\" xadvance=\"20\" letter=\"A\"/>" +
			"<char id=\"66\" x=\"128\" y=\"0\" width=\"32\" height=\"32\" xoffset=\"0\" yoffset=\"2\" xadvance=\"20\" letter=\"B\"/>" +
			"<char id=\"86\" x=\"96\" y=\"0\" width=\"30\" height=\"32\" xoffset=\"-1\" yoffset=\"2\" xadvance=\"19\" letter=\"V\"/></chars>" +
			"<kernings count=\"1\"><kerning first=\"65\" second=\"86\" amount=\"-2\"/></kernings></font>");
		return font;
	}

	/// <summary>The build's store: the test's own call makes the next purchase of a bundle paid.</summary>
	public static void Pay(string bundle, string price)
	{
#if UNITY_ANDROID
		OnePF.OpenIAB.TestPay(Player.Scenes.BundleID(bundle), 1.99f, "USD", price);
#else
		U3DXT.iOS.IAP.IAPXT.TestPay(Player.Scenes.BundleID(bundle), 1.99, "en_US@currency=USD", price);
#endif
	}

	/// <summary>The build's store: the test's own call makes the next purchase cancelled.</summary>
	public static void CancelNext()
	{
#if UNITY_ANDROID
		OnePF.OpenIAB.TestCancelNext();
#else
		U3DXT.iOS.IAP.IAPXT.TestCancelNext();
#endif
	}

	static void Int(Stream s, int v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
	static void Short(Stream s, int v) { s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
}
