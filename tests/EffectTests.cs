/*
 * Checks each visual effect component by building a small scene, stepping the clock with "wait"
 * and reading back mesh vertices, colours, transforms, renderer flags and whether the object still
 * exists. Quad and AddQuad give the mesh effects a known 2 x 2 square with known UVs, so expected
 * positions follow by hand arithmetic. VertexColour and the first ScoreBarBackground crop are read
 * straight after StartScene, so they must apply while the scene starts; FloatingScore,
 * VertexColorFade and ScoreBarBackground are then driven by calling their methods between waits.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The effects: each scales, fades, tints, shows or destroys its object as its fields say, over the
/// frames of simulated time (the first frame at t = 0, then 1/30 s a frame).
/// </summary>
public class EffectTests : GameTest
{
	/// <summary>A 2 x 2 quad about (1, 1), corners in the order bottom-left, bottom-right, top-right, top-left.</summary>
	static Mesh Quad()
	{
		return new Mesh
		{
			vertices = new[] { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 2, 0), new Vector3(0, 2, 0) },
			uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) },
		};
	}

	static void AssertNear(Vector3 expected, Vector3 actual)
	{
		// A distance under 0.001 absorbs float error from scaling about a centre; exact equality
		// is kept for values that come out exact.
		Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", got " + actual);
	}

	static MeshFilter AddQuad(GameObject go)
	{
		MeshFilter filter = go.AddComponent<MeshFilter>();
		filter.sharedMesh = Quad();
		go.AddComponent<Renderer>();
		return filter;
	}

	[Fact]
	public void SineScaleCandyPulsesItsMeshAboutTheMeshCentre()
	{
		MeshFilter filter = null;
		Mesh authored = null;
		StartScene(() =>
		{
			GameObject candy = new GameObject("candy");
			filter = AddQuad(candy);
			authored = filter.sharedMesh;
			candy.AddComponent<SineScaleCandy>();
		});
		Run("wait 1.0333");   // t = 31/30 s, sin(1.5 t) near 1: scale 0.9
		// Corner (0, 0) lies 1 from the centre (1, 1) on each axis, so at scale 0.9 it moves to 1
		// - 0.9 = 0.1, and at 1.1 it moves to -0.1.
		AssertNear(new Vector3(0.1f, 0.1f, 0), filter.mesh.vertices[0]);
		AssertNear(new Vector3(1.9f, 1.9f, 0), filter.mesh.vertices[2]);
		Run("wait 2.1");      // t = 94/30 s, sin(1.5 t) near -1: scale 1.1
		AssertNear(new Vector3(-0.1f, -0.1f, 0), filter.mesh.vertices[0]);
		Assert.Equal(new Vector3(0, 0, 0), authored.vertices[0]);   // the candy's own copy is rewritten, not the asset
	}

	[Fact]
	public void SineScaleCandyLossyPulsesTheObjectWithItsChildren()
	{
		SineScaleCandyLossy pulse = null;
		Transform child = null;
		StartScene(() =>
		{
			pulse = new GameObject("candy").AddComponent<SineScaleCandyLossy>();
			child = new GameObject("stripe").transform;
			child.parent = pulse.transform;
			child.localPosition = new Vector3(1, 0, 0);
		});
		Run("wait 1.0333");
		Assert.Equal(0.9f, pulse.transform.localScale.x, 3);
		AssertNear(new Vector3(0.9f, 0.9f, 0.9f), child.lossyScale);
		// The child sits 1 unit along x inside the pulsing parent, so its world x shrinks to 1 x
		// 0.9.
		Assert.Equal(0.9f, child.position.x, 3);
		Run("wait 2.1");
		AssertNear(new Vector3(1.1f, 1.1f, 1.1f), pulse.transform.localScale);
	}

	[Fact]
	public void FloatingScorePlayRisesFadesOutAndIsDestroyed()
	{
		FloatingScore score = null;
		MeshFilter digits = null;
		StartScene(() =>
		{
			score = new GameObject("score").AddComponent<FloatingScore>();
			score.transform.position = new Vector3(0, 1, 0);
			GameObject digit = new GameObject("digit");
			digit.transform.parent = score.transform;
			digits = AddQuad(digit);
			digits.sharedMesh.colors = Enumerable.Repeat(Color.white, 4).ToArray();
		});
		Run("wait 0.5");   // idle until Play
		Assert.Equal(new Vector3(0, 1, 0), score.transform.position);
		score.Play();
		Run("wait 0.2");   // 5/30 s in: a third of the way up, still opaque
		// Six frames after Play give 5/30 s because Play's first frame counts as 0 s; a rise of
		// 0.075 / 3 here and 0.075 x 14/15 later means the full 0.075 rise is spread evenly over
		// 15/30 s.
		Assert.Equal(1f + 0.075f / 3f, score.transform.position.y, 4);
		Assert.Equal(1f, digits.mesh.colors[0].a);
		Run("wait 0.3");   // 14/30 s in: nearly up, fading
		Assert.Equal(1f + 0.075f * 14f / 15f, score.transform.position.y, 4);
		Assert.All(digits.mesh.colors, c => Assert.Equal(0.2f, c.a, 3));
		Run("wait 0.1");
		// The object is expected gone once the rise is past: the destroyed component compares
		// equal to null and Host.Find no longer finds it.
		Assert.True(score == null);
		Assert.Null(Host.Find("score"));
	}

	[Fact]
	public void AutoDestructDestroysAfterItsDurationOrItsParticleSystemsIfLonger()
	{
		GameObject spark = null, burst = null;
		StartScene(() =>
		{
			spark = new GameObject("spark");
			spark.AddComponent<AutoDestruct>().duration = 0.5f;
			burst = new GameObject("burst");
			burst.AddComponent<ParticleSystem>().duration = 1f;
			burst.AddComponent<AutoDestruct>().duration = 0.5f;
		});
		// Both objects ask for 0.5 s, but burst's particle system runs 1 s, so spark goes between
		// 0.4 and 0.6 s while burst lasts until between 0.6 and 1.1 s.
		Run("wait 0.4");
		Assert.True(spark != null);
		Run("wait 0.2");
		Assert.True(spark == null);
		Assert.True(burst != null);
		Run("wait 0.5");
		Assert.True(burst == null);
	}

	[Fact]
	public void RenderDelayShowsTheRendererOnceItsTimeHasPassed()
	{
		RenderDelay delay = null;
		StartScene(() =>
		{
			GameObject star = new GameObject("star");
			star.AddComponent<Renderer>().enabled = false;
			delay = star.AddComponent<RenderDelay>();
			delay.renderAt = 0.5f;
		});
		Run("wait 0.4");
		Assert.False(delay.renderer.enabled);
		Run("wait 0.2");
		Assert.True(delay.renderer.enabled);
		// Once the renderer is shown the component has no more work and is expected to disable
		// itself.
		Assert.False(delay.enabled);
	}

	[Fact]
	public void VertexColourTintsTheListedVerticesAndLeavesTheRestWhite()
	{
		MeshFilter filter = null;
		StartScene(() =>
		{
			GameObject tile = new GameObject("tile");
			filter = AddQuad(tile);
			VertexColour colour = tile.AddComponent<VertexColour>();
			colour.tint = new Color(1, 0, 0, 1);
			colour.vertices = new[] { 0, 1 };
			colour.tint2 = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			colour.vertices2 = new[] { 1, 2 };
		});
		// No wait comes before this read, so VertexColour must write the colours during scene
		// start; vertex 3, in neither list, keeps white.
		Assert.Equal(new[]
		{
			new Color(1, 0, 0, 1),                 // tint
			new Color(0.5f, 0, 0, 0.5f),           // tint x tint2
			new Color(0.5f, 0.5f, 0.5f, 0.5f),     // white x tint2
			Color.white,
		}, filter.mesh.colors);
	}

	[Fact]
	public void VertexColorFadeFadesTheTintInAndOutAndHidesTheRendererAfterFadingOut()
	{
		VertexColorFade fade = null;
		VertexColour colour = null;
		MeshFilter filter = null;
		StartScene(() =>
		{
			GameObject glow = new GameObject("glow");
			filter = AddQuad(glow);
			glow.GetComponent<Renderer>().enabled = false;
			colour = glow.AddComponent<VertexColour>();
			colour.tint = new Color(1, 0.5f, 0, 1);
			colour.vertices = new[] { 0, 1, 2, 3 };
			fade = glow.AddComponent<VertexColorFade>();
		});
		// The fade starts disabled and runs only after FadeIn or FadeOut.
		Assert.False(fade.enabled);
		fade.FadeIn();
		Run("wait 0.3");   // 8/30 s of 0.5 s
		Assert.True(fade.renderer.enabled);
		// Nine frames from FadeIn give 8/30 s elapsed, and (8/30) / 0.5 = 8/15 of the tint's alpha
		// of 1.
		Assert.All(filter.mesh.colors, c => Assert.Equal(8f / 15f, c.a, 3));
		Run("wait 0.5");
		Assert.False(fade.enabled);
		// When the fade completes the component disables itself and the full tint stands on the
		// vertices.
		Assert.Equal(new Color(1, 0.5f, 0, 1), filter.mesh.colors[0]);

		fade.FadeOut();
		Run("wait 0.3");
		Assert.True(fade.renderer.enabled);
		Assert.Equal(1f - 8f / 15f, filter.mesh.colors[0].a, 3);
		Run("wait 0.5");
		// A finished fade-out hides the renderer rather than leaving it shown.
		Assert.False(fade.renderer.enabled);
		Assert.Equal(new Color(1, 0.5f, 0, 1), colour.tint);   // stored back for the next fade-in
	}

	[Fact]
	public void ScoreBarBackgroundCropsTheBarByItsFraction()
	{
		ScoreBarBackground bar = null;
		MeshFilter filter = null;
		StartScene(() =>
		{
			GameObject background = new GameObject("scoreBarBackground");
			filter = background.AddComponent<MeshFilter>();
			// Vertices 0 and 1 on the right edge, the texture's u running from right to left.
			filter.sharedMesh = new Mesh
			{
				vertices = new[] { new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(-1, 0, 0), new Vector3(-1, 1, 0) },
				uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 0), new Vector2(1, 1) },
			};
			background.AddComponent<Renderer>();
			bar = background.AddComponent<ScoreBarBackground>();
			bar.fac = 0.25f;
		});
		// With fac 0.25 the right edge moves a quarter of the 2-unit width inward, x = 1 - 0.5 =
		// 0.5, and u moves a quarter of the way, 0 to 0.25; the left vertices stay put.
		Assert.Equal(new Vector3(0.5f, 0, 0), filter.mesh.vertices[0]);
		Assert.Equal(new Vector3(0.5f, 1, 0), filter.mesh.vertices[1]);
		Assert.Equal(new Vector2(0.25f, 0), filter.mesh.uv[0]);
		Assert.Equal(new Vector3(-1, 0, 0), filter.mesh.vertices[2]);

		// At fac 0.5 the right edge should land at 1 - 2 x 0.5 = 0 and u at 0.5.
		bar.fac = 0.5f;
		bar.UpdateBar();
		Run("wait 0.1");
		Assert.Equal(new Vector3(0, 1, 0), filter.mesh.vertices[1]);   // from the authored mesh, not the last crop
		Assert.Equal(new Vector2(0.5f, 1), filter.mesh.uv[1]);
	}
}
