/*
 * Checks the meshes that three text drawers build. Each test starts a scene with a main camera,
 * adds its components in the StartScene callback, then calls the drawer directly. Glyphs come from
 * a small atlas in which the i-th name fills a 20 by 30 slot at x = 20·i, so each expected UV
 * follows from a name's place in the list.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Text drawn by UIText, BitmapText with AutoWrap, and FastNumbers.</summary>
public class TextTests : GameTest
{
	/// <summary>
	/// Names and slots are paired by position, so for example the third name starts at u = 40/256.
	/// </summary>
	static PackedImage Atlas(params string[] names)
	{
		GameObject g = new GameObject("Atlas", typeof(PackedImage));
		g.tag = "PackedImage";
		g.GetComponent<PackedImage>().table = TestData.PackedImageTable(256, 256, names.Select((n, i) => (n, 20 * i, 0, 20, 30)).ToArray());
		return g.GetComponent<PackedImage>();
	}

	[Fact]
	public void UITextDrawsAForegroundAndABackingQuadPerGlyphAndWarnsOfAMissingOne()
	{
		UIText lives = null;
		StartScene(() =>
		{
			TestData.MainCamera();
			PackedImage atlas = Atlas("A_30.png", "A_30b.png", "B_30.png", "B_30b.png");
			lives = new GameObject("Lives").AddComponent<UIText>();
			lives.packedImage = atlas;
			lives.meshSeed = TestData.Quad("seed", 0);
		});
		// The atlas has A and B with their b backings but no ?, so the third glyph should be
		// logged as missing.
		lives.SetString("AB?");
		Run("wait 0.1");

		string[] names = Enumerable.Range(0, lives.transform.childCount).Select(i => lives.transform.GetChild(i).name).ToArray();
		Assert.Equal(new[] { "A_30.png", "A_30b.png", "B_30.png", "B_30b.png" }, names.Take(4));
		Assert.Contains("warning: Glyph not found in packed image: ?_30.png", Host.Log);
		// Each glyph adds a foreground child and then a backing child, so child 0 is A's face and
		// child 2 is B's face.
		Mesh a = lives.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh, b = lives.transform.GetChild(2).GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(new Vector2(0, 1), a.uv[0]);
		Assert.Equal(new Vector2(40 / 256f, 1), b.uv[0]);
		// Centred: A, the first of three, is one spacing step from the middle, on the other side from the third.
		Assert.True(a.bounds.center.x > 0 && b.bounds.center.x == 0);
		// Child 4 is the missing glyph's quad, which gets an empty mesh.
		Assert.Equal(0, lives.transform.GetChild(4).GetComponent<MeshFilter>().sharedMesh.vertexCount);
	}

	[Fact]
	public void UITextOnALargeScreenHalvesItsScaleAndDoublesItsSpacingOnce()
	{
		Host.SetScreen(1080, 1920, 480);
		UIText level = null;
		StartScene(() =>
		{
			TestData.MainCamera();
			level = new GameObject("Level").AddComponent<UIText>();
			level.packedImage = Atlas("1_30.png", "1_30b.png");
			level.meshSeed = TestData.Quad("seed", 0);
		});
		level.SetString("11");
		// On this 1080 by 1920, 480 dpi screen, SetString has already applied the large-screen
		// change, so spacing is 50 and scale is 0.5.
		Assert.Equal(50, level.spacing);
		Assert.Equal(0.5f, level.scale);
		Mesh one = level.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh;
		// The expected width is the 20 pixel atlas slot, times scale 0.5, times both UI scale
		// factors.
		Assert.Equal(20 * 0.5f * UI.GetScale() * UI.GetUIScale(), one.bounds.size.x, 5);
	}

	[Fact]
	public void BitmapTextDrawsWrappedLinesFromItsFontAndResetUndoesTheWrap()
	{
		BitmapText title = null;
		StartScene(() =>
		{
			TestData.MainCamera();
			GameObject g = TestData.Quad("Title", 0);
			TestData.Font(g);
			title = g.AddComponent<BitmapText>();
			g.AddComponent<AutoWrap>().maxLineLength = 5;
		});
		title.text = "AV AB B";
		title.GetComponent<AutoWrap>().Apply();

		// With at most 5 characters per line, the break falls at the last space before B.
		Assert.Equal("AV AB\nB", title.text);
		Mesh mesh = title.GetComponent<MeshFilter>().sharedMesh;
		// The newline gets no quad, so six characters (the space included) give four vertices
		// each; after Reset, the seven unwrapped characters give 28.
		Assert.Equal(6 * 4, mesh.vertexCount);
		Vector3[] v = mesh.vertices;
		// v[20] is the first vertex of the sixth quad, the B on the second line.
		Assert.True(v[20].y < v[0].y, "the second line is drawn below the first");
		Assert.Equal(new Vector2(0.25f, 1), mesh.uv[0]);

		title.GetComponent<AutoWrap>().Reset();
		Assert.Equal("AV AB B", title.text);
		Assert.Equal(7 * 4, title.GetComponent<MeshFilter>().sharedMesh.vertexCount);
	}

	[Fact]
	public void BitmapTextRebuildsOnlyWhatChangedUnlessForced()
	{
		BitmapText label = null;
		StartScene(() =>
		{
			TestData.MainCamera();
			GameObject g = TestData.Quad("Label", 0);
			TestData.Font(g);
			label = g.AddComponent<BitmapText>();
		});
		label.text = "AB";
		label.RebuildText(false);
		Mesh first = label.GetComponent<MeshFilter>().sharedMesh;
		float width = first.bounds.size.x;

		label.characterSize = 2;
		label.RebuildText();
		Assert.Equal(2 * width, label.GetComponent<MeshFilter>().sharedMesh.bounds.size.x, 4);

		label.GetComponent<MeshFilter>().sharedMesh.Clear();
		// Nothing has changed since the last build, so RebuildText() leaves the cleared mesh
		// empty; passing true forces both glyphs back, at eight vertices.
		label.RebuildText();
		Assert.Equal(0, label.GetComponent<MeshFilter>().sharedMesh.vertexCount);
		label.RebuildText(true);
		Assert.Equal(8, label.GetComponent<MeshFilter>().sharedMesh.vertexCount);
	}

	[Fact]
	public void FastNumbersDrawsEachDigitOnItsOwnQuad()
	{
		FastNumbers numbers = null;
		MeshFilter face = null, back = null;
		StartScene(() =>
		{
			TestData.MainCamera();
			// Digit d's face sits at index 2d and its backing at 2d + 1.
			string[] digits = Enumerable.Range(0, 10).SelectMany(d => new[] { d + "_24.png", d + "_24b.png" }).ToArray();
			numbers = new GameObject("Score").AddComponent<FastNumbers>();
			numbers.packedImage = Atlas(digits);
			face = TestData.Quad("face", 0).GetComponent<MeshFilter>();
			back = TestData.Quad("back", 0).GetComponent<MeshFilter>();
		});
		numbers.SetNum(307, ref face, ref back);

		// Each quad k uses vertices 4k to 4k + 3 as two triangles.
		Assert.Equal(new[] { 0, 1, 2, 3, 2, 1, 4, 5, 6, 7, 6, 5, 8, 9, 10, 11, 10, 9 }, face.mesh.triangles.Take(18));
		Vector2[] uv = face.mesh.uv;
		// The quads follow the digits in order: 3 at index 6, 0 at index 0, 7 at index 14.
		Assert.Equal(6 * 20 / 256f, uv[0].x, 4);
		Assert.Equal(0f, uv[4].x, 4);
		Assert.Equal(14 * 20 / 256f, uv[8].x, 4);
		// A fourth quad, beyond the three digits, is collapsed to the origin.
		Assert.Equal(Vector3.zero, face.mesh.vertices[12]);
		// One digit width (the font size, 24) from one digit to the next.
		Assert.Equal(24 * UI.GetScale() * UI.GetUIScale(), face.mesh.vertices[4].x - face.mesh.vertices[0].x, 5);
		// The backing mesh starts with the first digit's b image, 3_24b.png at index 7.
		Assert.Equal(7 * 20 / 256f, back.mesh.uv[0].x, 4);
	}
}
