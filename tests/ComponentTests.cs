/*
 * Each test builds a small scene with StartScene, captures the component under test in a local,
 * then advances simulated time with Run and checks positions, scales, mesh vertices and active
 * flags against values worked out from the component's timings. Objects made during the run are
 * found by name through Host.Find or Host.Objects; copies carry the "(Clone)" suffix that
 * Host.Clone appends. The builder sets fields such as enabled = false, candyBlast or lid before
 * the later checks depend on them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Small scene components: pixel snapping, starting an animation, linking an object to its parent,
/// the candy's shrinking death, the fortune cookie's glow and the gift box opening, over the frames
/// of simulated time (the first frame at t = 0, then 1/30 s a frame).
/// </summary>
public class ComponentTests : GameTest
{
	/// <summary>
	/// Compares by distance with a 1e-3 tolerance, so float rounding in the traced numbers does not
	/// fail a test.
	/// </summary>
	static void AssertNear(Vector3 expected, Vector3 actual)
	{
		Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", got " + actual);
	}

	/// <summary>A 2 x 2 quad about (1, 1), off its object's pivot.</summary>
	static MeshFilter AddOffCentreQuad(GameObject go)
	{
		MeshFilter filter = go.AddComponent<MeshFilter>();
		// The vertices span 0 to 2 on x and y, so the mesh centre (1, 1) is away from the pivot;
		// shrinking about the centre therefore moves vertex 0, which shrinking about the pivot
		// would not.
		filter.sharedMesh = new Mesh { vertices = new[] { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 2, 0), new Vector3(0, 2, 0) } };
		go.AddComponent<Renderer>();
		return filter;
	}

	static void AssertOnPixel(Transform t)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(t.position);
		// Each screen coordinate must be within 0.01 of a whole number; z is not checked here.
		Assert.True(Mathf.Abs(screen.x - Mathf.Round(screen.x)) < 0.01f && Mathf.Abs(screen.y - Mathf.Round(screen.y)) < 0.01f,
			t.name + " is at screen point " + screen.x + ", " + screen.y);
	}

	[Fact]
	public void SnapToPixelPutsTheObjectOnAWholeScreenPixelWhenEnabled()
	{
		SnapToPixel snap = null;
		StartScene(() =>
		{
			TestData.MainCamera().transform.position = new Vector3(0.3f, -0.2f, -10);   // the grid follows the camera
			snap = new GameObject("tile").AddComponent<SnapToPixel>();
			snap.transform.position = new Vector3(0.1234f, -0.0567f, 2);
		});
		AssertOnPixel(snap.transform);
		Assert.True(Vector3.Distance(new Vector3(0.1234f, -0.0567f, 2), snap.transform.position) < UI.GetScale());   // under a pixel, z kept

		snap.transform.position = new Vector3(-0.2501f, 0.4003f, 1);
		// Host.EnabledChanged sends OnDisable and then OnEnable to an awoken behaviour on an
		// active object, so this toggle runs the snapping again at the new position.
		snap.enabled = false;
		snap.enabled = true;
		AssertOnPixel(snap.transform);
		Assert.True(Vector3.Distance(new Vector3(-0.2501f, 0.4003f, 1), snap.transform.position) < UI.GetScale());
	}

	[Fact]
	public void SnoopyAnimFixStartsTheAnimationDisabledInTheScene()
	{
		AnimationManager anim = null;
		StartScene(() =>
		{
			TestData.MainCamera();
			GameObject snoopy = new GameObject("Snoopy");
			anim = TestData.Animated(snoopy, TestData.Animation(10, 1));
			// The animation is disabled before SnoopyAnimFix is added; the assertion below shows
			// SnoopyAnimFix turns it back on.
			anim.enabled = false;
			snoopy.AddComponent<SnoopyAnimFix>();
		});
		// The second check is made without running any frame after the scene starts.
		Assert.True(anim.enabled);
		Run("wait 0.2");
		Assert.True(anim.isPlaying);
		Assert.True(anim.currentFrame > 3);
		// The animated object is expected to have exactly one child, and that child must be
		// active.
		Assert.Equal(1, anim.transform.childCount);
		Assert.True(anim.transform.GetChild(0).gameObject.activeSelf);
	}

	[Fact]
	public void LinkedObjectSitsOnItsParentsRendererCentreInFrontAndScaled()
	{
		Transform glow = null;
		StartScene(() =>
		{
			TestData.MainCamera();
			GameObject candy = TestData.Quad("candy", 0.1f);
			Mesh mesh = candy.GetComponent<MeshFilter>().sharedMesh;
			// Shifting every vertex by (0.05, 0.02) under a scale of 2 puts the renderer centre at
			// (0.4 + 0.1, -0.3 + 0.04) = (0.5, -0.26); the expected z of 0.8 is 0.2 in front of
			// the candy's z of 1.
			mesh.vertices = mesh.vertices.Select(v => v + new Vector3(0.05f, 0.02f, 0)).ToArray();   // the picture off the pivot
			mesh.RecalculateBounds();
			candy.transform.position = new Vector3(0.4f, -0.3f, 1);
			candy.transform.localScale = new Vector3(2, 2, 2);
			glow = new GameObject("glow").transform;
			glow.parent = candy.transform;
			glow.localPosition = new Vector3(0.3f, 0.3f, 0);
			TestData.Animated(glow.gameObject, TestData.Animation(1, 1));
			glow.gameObject.AddComponent<LinkedObject>().m_scale = 0.5f;
		});
		AssertNear(new Vector3(0.5f, -0.26f, 0.8f), glow.position);
		// The local scale 0.5 comes from m_scale, not from the parent's scale of 2.
		AssertNear(new Vector3(0.5f, 0.5f, 0.5f), glow.localScale);
		// The animation is set to the same scale (half-size 10 at 0.05 a unit, halved), on top of the
		// object's own scale, when its Start has run first.
		Run("wait 0.1");
		Assert.Equal(0.5f * 0.05f * 10 * UI.GetScale(), glow.GetChild(0).GetComponent<MeshFilter>().sharedMesh.vertices[3].x, 6);
	}

	[Fact]
	public void LinkedObjectWithoutAParentRendererSitsOnTheParentsPivotAndMayKeepItsScale()
	{
		Transform glow = null;
		StartScene(() =>
		{
			GameObject candy = new GameObject("candy");
			candy.transform.position = new Vector3(0.4f, -0.3f, 1);
			glow = new GameObject("glow").transform;
			glow.parent = candy.transform;
			glow.localPosition = new Vector3(0.3f, 0.3f, 0);
			glow.localScale = new Vector3(2, 2, 2);
			LinkedObject link = glow.gameObject.AddComponent<LinkedObject>();
			link.m_scale = 0.5f;
			link.m_forceScale = false;
		});
		// With no renderer on the parent, the glow sits on the pivot (0.4, -0.3), again at z 0.8.
		// Because m_forceScale is false, the authored scale of 2 is kept.
		AssertNear(new Vector3(0.4f, -0.3f, 0.8f), glow.position);
		AssertNear(new Vector3(2, 2, 2), glow.localScale);
	}

	[Fact]
	public void ShrinkAndDestroyPopsAndShrinksTheCandySpawnsTheBlastAndIsDestroyed()
	{
		ShrinkAndDestroy shrink = null;
		MeshFilter candy = null;
		Transform stripe = null;
		StartScene(() =>
		{
			GameObject blast = new GameObject("candyBlast");
			GameObject destroyer = new GameObject("candyDestroyer");
			destroyer.transform.position = new Vector3(1, 2, 3);
			GameObject candyObject = new GameObject("candy");
			candyObject.transform.parent = destroyer.transform;
			candyObject.transform.localPosition = Vector3.zero;
			candy = AddOffCentreQuad(candyObject);
			stripe = new GameObject("stripe").transform;
			stripe.parent = candyObject.transform;
			shrink = destroyer.AddComponent<ShrinkAndDestroy>();
			shrink.candyBlast = blast;
			// Setup is called inside the builder, so the 0.25 s delay is counted from the first
			// frame.
			shrink.Setup();   // as the board does, in the frame it moves the candy under the destroyer
		});
		Run("wait 0.2");   // still in the 0.25 s delay
		// The mesh is still untouched during the delay, and no blast has been cloned yet.
		Assert.Equal(new Vector3(0, 0, 0), candy.mesh.vertices[0]);
		Assert.Null(Host.Find("candyBlast(Clone)"));

		Run("wait 0.1");   // 0.05 s into the 0.5 s shrink: 0.9 plus the pop 0.6 sin(0.15 pi), about 1.172
		float popped = 0.9f + 0.6f * 0.4539905f;
		AssertNear(new Vector3(1 - popped, 1 - popped, 0), candy.mesh.vertices[0]);   // about the mesh's centre (1, 1)
		AssertNear(new Vector3(1 + popped, 1 + popped, 0), candy.mesh.vertices[2]);
		AssertNear(new Vector3(popped, popped, popped), stripe.localScale);
		// Single also checks that exactly one blast has been cloned.
		GameObject blast = Host.Objects().Single(g => g.name == "candyBlast(Clone)");
		// The blast is placed at the destroyer's position (1, 2), at z 3 - 0.25.
		AssertNear(new Vector3(1, 2, 2.75f), blast.transform.position);

		Run("wait 0.3");   // 0.35 s in: 0.3, no pop below half size
		// A scale of 0.3 about the centre (1, 1) moves vertex 0 to 1 - 0.3 = 0.7.
		AssertNear(new Vector3(0.7f, 0.7f, 0), candy.mesh.vertices[0]);
		AssertNear(new Vector3(0.3f, 0.3f, 0.3f), stripe.localScale);
		Run("wait 0.2");
		// Once the component and the destroyer are destroyed, the component compares equal to
		// null.
		Assert.True(shrink == null);
		Assert.Null(Host.Find("candyDestroyer"));
		// The blast clone is not under the destroyer, so it outlives the destroyer's destruction.
		Assert.Single(Host.Objects(), g => g.name == "candyBlast(Clone)");
	}

	[Fact]
	public void ShrinkAndDestroyScalesAChildWithoutAMeshThroughItsTransform()
	{
		Transform shard = null;
		StartScene(() =>
		{
			GameObject destroyer = new GameObject("candyDestroyer");
			shard = new GameObject("iceShard").transform;
			shard.parent = destroyer.transform;
			ShrinkAndDestroy shrink = destroyer.AddComponent<ShrinkAndDestroy>();
			shrink.candyBlast = new GameObject("candyBlast");
			shrink.Setup();
		});
		// 0.6 s is 0.35 s after the 0.25 s delay, the same point at which the earlier test sees
		// 0.3; here the scale reaches the shard through its transform.
		Run("wait 0.6");
		AssertNear(new Vector3(0.3f, 0.3f, 0.3f), shard.localScale);
	}

	[Fact]
	public void FortuneCookieGlowSwingsAndPulsesWithoutDrift()
	{
		Transform glow = null;
		StartScene(() =>
		{
			glow = TestData.Quad("glow", 0.1f).transform;
			glow.gameObject.AddComponent<FortuneCookieGlowAnimation>();
		});
		Run("wait 0.5");   // 15 sin(5) = -14.38 degrees about y; 1 + 0.3 sin(10) = 0.837 times the size
		// The expected -14.38 degrees reads back as 360 - 14.384 = 345.616, because Euler angles
		// come back in 0 to 360.
		Assert.Equal(345.616f, glow.localEulerAngles.y, 2);
		AssertNear(new Vector3(0.0836794f, 0.0836794f, 0), glow.GetComponent<MeshFilter>().mesh.vertices[1]);
		Run("wait 0.5");   // -8.16 degrees; 1 + 0.3 sin(20) = 1.274, from the authored size, not compounded
		Assert.Equal(351.840f, glow.localEulerAngles.y, 2);
		AssertNear(new Vector3(0.1273884f, 0.1273884f, 0), glow.GetComponent<MeshFilter>().mesh.vertices[1]);
	}

	[Fact]
	public void GiftBoxPlayLiftsAndTurnsTheLidThenPopsAwayTheLidAndTheBox()
	{
		GiftBoxAnimation gift = null;
		Transform lid = null;
		StartScene(() =>
		{
			GameObject box = TestData.Quad("giftBox", 0.1f);
			box.AddComponent<BouncePopAnimationLossy>();
			gift = box.AddComponent<GiftBoxAnimation>();
			// The box is disabled so that nothing runs before Play is called.
			gift.enabled = false;
			lid = TestData.Quad("lid", 0.1f).transform;
			lid.parent = box.transform;
			lid.gameObject.AddComponent<BouncePopAnimation>();
			gift.lid = lid;
		});
		Run("wait 0.2");
		// The lid has not moved after two tenths of a second without Play.
		Assert.Equal(Vector3.zero, lid.localPosition);
		gift.Play();
		Run("wait 0.2");   // 5 frames of the 0.4 s: t = 5/12
		AssertNear(new Vector3(0.1f * 5 / 12, 0.025f, -0.1f * 5 / 12), lid.localPosition);
		// At t = 5/12 the turn is -405 x 5/12 = -168.75 degrees, which reads back as 191.25.
		Assert.Equal(360 - 405f * 5 / 12, lid.localEulerAngles.y, 2);

		Run("wait 0.3");   // t = 14/12: the lid has been popping away since t = 10/12
		Assert.True(lid.gameObject.activeSelf);
		float half = lid.GetComponent<MeshFilter>().mesh.vertices[1].x;
		// The lid is still shown but partly shrunk, between its authored half-size and nearly
		// zero.
		Assert.InRange(half, 0.001f, 0.05f);
		Run("wait 0.1");
		Assert.False(lid.gameObject.activeSelf);
		Assert.True(gift.gameObject.activeSelf);
		// The box keeps its full scale while the lid pops away.
		Assert.Equal(Vector3.one, gift.transform.localScale);

		Run("wait 0.2");   // t = 23/12: the box is popping away since t = 1.75
		Assert.True(gift.gameObject.activeSelf);
		// The box is partway through its pop, neither at full size nor gone.
		Assert.InRange(gift.transform.localScale.x, 0.1f, 0.99f);
		Run("wait 0.2");
		Assert.False(gift.gameObject.activeSelf);
	}

	[Fact]
	public void GiftBoxWithoutPopsOpensTheLidAndLeavesBothShown()
	{
		GiftBoxAnimation gift = null;
		Transform lid = null;
		StartScene(() =>
		{
			gift = TestData.Quad("giftBox", 0.1f).AddComponent<GiftBoxAnimation>();
			gift.enabled = false;
			lid = TestData.Quad("lid", 0.1f).transform;
			lid.parent = gift.transform;
			gift.lid = lid;
		});
		gift.Play();
		Run("wait 1");
		Assert.True(lid.gameObject.activeSelf);
		Assert.True(gift.gameObject.activeSelf);
		// With no pop components on the box or the lid, both stay active; the lid ends near its
		// full lift of 0.1 on x.
		Assert.InRange(lid.localPosition.x, 0.09f, 0.1f);
	}
}
