/*
 * Covers two pop animations: the lossy one on an inactive parent quad, started after a 0.25 s
 * delay through Invoke, and the mesh one on a child quad, started at once. The test follows both
 * shows, then hiding the child alone, then hiding both.
 */
using UnityEngine;
using Xunit;

/// <summary>Popups that pop in and out.</summary>
public class PopupTests : GameTest
{
	[Fact]
	public void BouncePopShowsAHiddenPopupAndHidesIt()
	{
		GameObject popup = null, lid = null;
		StartScene(() =>
		{
			TestData.MainCamera();
			popup = TestData.Quad("Popup", 1);
			popup.AddComponent<BouncePopAnimationLossy>();
			lid = TestData.Quad("Lid", 1);
			lid.transform.parent = popup.transform;
			lid.AddComponent<BouncePopAnimation>();
			popup.SetActive(false);
		});
		popup.GetComponent<BouncePopAnimationLossy>().Invoke("StartAnimation", 0.25f);
		lid.GetComponent<BouncePopAnimation>().StartAnimation();
		Run("wait 0.2");
		Assert.False(popup.activeSelf);

		Run("wait 0.1");
		Assert.True(popup.activeInHierarchy);
		// The parent turns active at zero scale, then grows, with room for overshoot up to 1.3,
		// and rests at exactly one.
		Assert.Equal(0, popup.transform.localScale.x);
		Run("wait 0.1");
		Assert.InRange(popup.transform.localScale.x, 0.01f, 1.3f);
		Run("wait 0.5");
		Assert.Equal(Vector3.one, popup.transform.localScale);
		// The child's animation is read from its mesh vertices, not its transform: vertex 1 sits
		// at x = 1 when fully shown and shrinks below 1 while hiding.
		Assert.Equal(1, lid.GetComponent<MeshFilter>().sharedMesh.vertices[1].x, 4);

		lid.GetComponent<BouncePopAnimation>().AnimateHide();
		Run("wait 0.1");
		Assert.True(lid.GetComponent<MeshFilter>().sharedMesh.vertices[1].x < 1);
		Run("wait 0.2");
		Assert.False(lid.activeSelf);
		// Hiding the child deactivates only the child; the parent stays shown.
		Assert.True(popup.activeSelf);

		popup.GetComponent<BouncePopAnimationLossy>().AnimateHide();
		Run("wait 0.3");
		Assert.False(popup.activeSelf);
		lid.GetComponent<BouncePopAnimation>().AnimateHide();
		Run("wait 0.3");
		Assert.False(lid.activeSelf);
	}
}
