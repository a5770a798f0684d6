/*
 * Builds scenes with a main camera and checks placement by projecting renderer bounds into screen
 * pixels, where 320, 568 is the centre of the 640 x 1136 portrait screen. The anchor test loops
 * over every UI.Anchor value, then turns the screen to landscape and waits a frame for the element
 * to take its landscape place. The map test writes its own binary table into a Resources folder
 * under the test's data folder and points Host.ResourcesPath there, so Dispose removes it with the
 * folder. The last two tests cover a ScreenScale that follows scale changes and PackedImage
 * lookups.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>UIElement placement and re-layout, ScreenScale'd map tables and PackedImage lookups.</summary>
public class LayoutTests : GameTest
{
	[Fact]
	public void EachAnchorPutsItsEdgeOnThePointAndARotationReplacesTheElement()
	{
		UIElement element = null;
		StartScene(() =>
		{
			TestData.MainCamera();
			element = TestData.Quad("Button", 0.1f).AddComponent<UIElement>();
			element.screenPos = new Vector3(0.5f, 0.5f, 0);
			element.landscapeScreenPos = new Vector3(1f, 0f, 0);
			element.landscapeAnchor = UI.Anchor.BOTTOM_RIGHT;
		});
		Camera cam = Camera.main;
		foreach (UI.Anchor anchor in Enum.GetValues(typeof(UI.Anchor)))
		{
			element.anchor = anchor;
			element.UpdateUI();
			Bounds b = element.renderer.bounds;
			Vector3 min = cam.WorldToScreenPoint(b.min), max = cam.WorldToScreenPoint(b.max);
			string name = anchor.ToString();
			// The anchor's name picks which edge to measure: a LEFT or RIGHT suffix uses that
			// side, a TOP or BOTTOM prefix uses that edge, and any other part uses the midpoint;
			// each choice must land on the centre point.
			float x = name.EndsWith("LEFT") ? min.x : name.EndsWith("RIGHT") ? max.x : (min.x + max.x) / 2;
			float y = name.StartsWith("TOP") ? max.y : name.StartsWith("BOTTOM") ? min.y : (min.y + max.y) / 2;
			Assert.True(Math.Abs(x - 320) < 1 && Math.Abs(y - 568) < 1, anchor + " put the point at " + x + ", " + y);
		}

		Host.SetScreen(1136, 640, 326);
		Run("wait 0.1");
		Vector3 corner = cam.WorldToScreenPoint(element.renderer.bounds.max);
		// BOTTOM_RIGHT at landscape position (1, 0) puts the bounds' right edge at x 1136 and
		// their bottom at y 0.
		Assert.Equal(1136, corner.x, 0);
		Assert.Equal(0, cam.WorldToScreenPoint(element.renderer.bounds.min).y, 0);
	}

	[Fact]
	public void FastQuadTableLoadsAMapScaledToTheScreenAndByItsScreenScale()
	{
		string resources = Path.Combine(DataPath, "Resources");
		Directory.CreateDirectory(resources);
		using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(resources, "Map_9.bytes"))))
		{
			w.Write(0); w.Write(4);
			foreach (float[] v in new[] { new[] { -1f, 2, 0 }, new[] { 1f, 2, 0 }, new[] { -1f, 0, 0 }, new[] { 1f, 0, 0 } })
			{ w.Write(v[0]); w.Write(v[1]); w.Write(v[2]); w.Write(0.5f); w.Write(0.25f); }
		}
		Host.ResourcesPath = resources;
		Host.SetScreen(750, 1334, 326);
		FastQuadTable table = null;
		StartScene(() =>
		{
			GameObject map = new GameObject("MapSection", typeof(MeshFilter), typeof(Renderer));
			ScreenScale scale = map.AddComponent<ScreenScale>();
			scale.version2 = true;
			scale.scale = 2;
			table = map.AddComponent<FastQuadTable>();
			table.loadOnAwake = true;
			table.filename = "Map_9";
		});
		Mesh mesh = table.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(800, mesh.vertexCount);
		// The expected x is the stored -1 times ScreenScale's 2 times 1136 / 1334, the screen
		// height here.
		Assert.Equal(-2f * 1136 / 1334, mesh.vertices[0].x, 4);
		Assert.Equal(4f * 1136 / 1334, mesh.vertices[1].y, 4);
		Assert.Equal(new Vector2(0.5f, 0.25f), mesh.uv[3]);
		Assert.Equal(Vector3.zero, mesh.vertices[4]);
		Assert.Equal(new[] { 4, 5, 6, 7, 6, 5 }, mesh.triangles[6..12]);
	}

	[Fact]
	public void ScreenScaleWithLiveUpdateScalesTheMeshOnceAndThenByEachChange()
	{
		ScreenScale marker = null;
		StartScene(() =>
		{
			TestData.MainCamera();
			marker = TestData.Quad("Marker", 1).AddComponent<ScreenScale>();
			marker.version2 = true;
			marker.liveUpdate = true;
			marker.scale = 2;
		});
		Run("wait 0.1");
		Assert.Equal(2, marker.GetComponent<MeshFilter>().sharedMesh.vertices[1].x, 4);
		marker.scale = 3;
		Run("wait 0.1");
		// After the change to 3 the vertex reads 3, not 2 x 3 = 6, so the new scale does not stack
		// on the earlier one.
		Assert.Equal(3, marker.GetComponent<MeshFilter>().sharedMesh.vertices[1].x, 4);
	}

	[Fact]
	public void PackedImageFindsItsSubImagesAndLoadsATableByName()
	{
		PackedImage atlas = null;
		StartScene(() =>
		{
			TestData.MainCamera();
			atlas = new GameObject("Atlas").AddComponent<PackedImage>();
			atlas.table = TestData.PackedImageTable(200, 100, ("star.png", 0, 0, 50, 20), ("moon.png", 50, 20, 100, 80));
		});
		Assert.Equal(1, atlas.GetIndexForImageName("moon.png"));
		Assert.Equal(-1, atlas.GetIndexForImageName("sun.png"));
		// moon spans x 50..150 of 200 and y 20..100 of 100, giving u 0.25 to 0.75 and v 1 - 0.2 =
		// 0.8 down to 0.
		Assert.Equal(new[] { new Vector2(0.25f, 0.8f), new Vector2(0.75f, 0.8f), new Vector2(0.25f, 0), new Vector2(0.75f, 0) }, atlas.GetUVs("moon.png"));
		Vector3[] quad = atlas.GetVertices(0, false);
		// star is 50 x 20, so its quad spans ±25 in x and ±10 in z about the origin.
		Assert.Equal(new Vector3(-25, 0, 10), quad[0]);
		Assert.Equal(new Vector3(25, 0, -10), quad[3]);
		quad[0] = Vector3.one;
		// Writing into the earlier returned array must not change later results, and the scaled
		// form divided by both UI scales gives back the unscaled corner.
		Assert.Equal(atlas.GetVertices(0, true)[0] * (1 / (UI.GetScale() * UI.GetUIScale())), new Vector3(-25, 0, 10));
		Assert.Equal("star.png", atlas.GetSubImage(0).name);

		atlas.OverrideTextureDim(400, 100);
		// Doubling the width to 400 halves moon's left u to 50 / 400 = 0.125.
		Assert.Equal(0.125f, atlas.GetUVs(1)[0].x);

		atlas.LoadBin("PackedImage_1");
		Assert.Equal(-1, atlas.GetIndexForImageName("star.png"));
		atlas.LoadBin("PackedImage_404");
		Assert.Contains("warning: PackedImage: no table named PackedImage_404", Host.Log);
	}
}
