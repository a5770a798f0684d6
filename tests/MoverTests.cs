/*
 * Each mover is built on a bare GameObject, either inside StartScene's setup callback, so it runs
 * from the frame at t = 0, or started later by Play, so it runs from the next frame. The tests
 * then step simulated time with waits and compare transforms against the curve the mover is
 * expected to follow, evaluated at the elapsed frame time. A change to a rate, curve or end
 * condition therefore shows up as a numeric mismatch. Most tests also check that the component
 * disables itself once its motion ends.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The movers: each moves or turns its object as its fields say, over the frames of simulated time.
/// StartScene runs the first frame at t = 0; each frame then moves the clock on by 1/30 s, so a call
/// made after StartScene takes effect from the next frame, and "wait 0.5" after it runs 15 frames,
/// the last 14/30 s after the call.
/// </summary>
public class MoverTests : GameTest
{
	/// <summary>An euler angle in (-180, 180].</summary>
	static float Signed(float angle) { return angle > 180f ? angle - 360f : angle; }

	[Fact]
	public void SimpleRotateTurnsByItsRateEachSecond()
	{
		SimpleRotate rotate = null;
		StartScene(() => rotate = new GameObject("spinner").AddComponent<SimpleRotate>());
		Run("wait 1");
		// No field is set, so this checks the default rate. A precision of 0 rounds to whole
		// degrees, so any total between 9.5 and 10.5 passes.
		Assert.Equal(10f, rotate.transform.localEulerAngles.y, 0);
	}

	[Fact]
	public void SimpleTranslateMovesInAStraightLineToItsTargetAndStaysThere()
	{
		SimpleTranslate mover = null;
		StartScene(() =>
		{
			mover = new GameObject("piece").AddComponent<SimpleTranslate>();
			mover.transform.position = new Vector3(1, 0, 0);
		});
		mover.SetTargetPosition(new Vector3(1, 3, 0), 1f);
		Run("wait 0.5");
		Assert.Equal(1f, mover.transform.position.x, 4);
		// The target is set after StartScene, so the move has run 14/30 of its 1 s duration: y = 3
		// × 14/30 = 1.4, with x unchanged on this straight path. After 44/30 s the exact equality
		// shows the mover rests on the target rather than overshooting.
		Assert.Equal(3f * 14f / 30f, mover.transform.position.y, 3);
		Run("wait 1");
		Assert.Equal(new Vector3(1, 3, 0), mover.transform.position);
	}

	[Fact]
	public void SineTranslateWithoutPlaySwingsAboutWhereItStarted()
	{
		SineTranslate sine = null;
		StartScene(() =>
		{
			sine = new GameObject("cloud").AddComponent<SineTranslate>();
			sine.transform.position = new Vector3(1, 2, 0);
			sine.amplitude = new Vector3(0.5f, 0, 0);
			sine.frequency = new Vector3(Mathf.PI, 0, 0);   // one swing every 2 s
			sine.duration = 10f;
		});
		Run("wait 0.5");
		// Set up inside the callback, the sine runs from t = 0: x = 1 + 0.5·sin(πt), giving 1.5 at
		// t = 0.5, 0.5 at t = 1.5 and 1.5 again at t = 2.5.
		Assert.Equal(1.5f, sine.transform.position.x, 3);
		Run("wait 1");
		Assert.Equal(0.5f, sine.transform.position.x, 3);
		Run("wait 1");
		Assert.Equal(1.5f, sine.transform.position.x, 3);
		Assert.Equal(2f, sine.transform.position.y, 4);   // an axis without amplitude is left alone
	}

	[Fact]
	public void SineTranslatePlaySwingsAboutWhereTheObjectIsThenStopsAfterItsDuration()
	{
		SineTranslate sine = null;
		StartScene(() =>
		{
			sine = new GameObject("arrow").AddComponent<SineTranslate>();
			sine.amplitude = new Vector3(0, 1, 0);
			sine.frequency = new Vector3(0, Mathf.PI, 0);
			sine.duration = 1f;
			sine.enabled = false;
		});
		Run("wait 0.5");
		// Disabled in setup, the sine leaves the object at the origin until Play.
		Assert.Equal(Vector3.zero, sine.transform.position);
		sine.transform.position = new Vector3(0, 3, 0);
		sine.Play();
		Run("wait 0.5");
		// Play takes the current y of 3 as its centre, then 14/30 s elapse: 3 + sin(π·14/30). By
		// 44/30 s, past the 1 s duration, it has disabled itself and the position stays fixed.
		Assert.Equal(3f + Mathf.Sin(Mathf.PI * 14f / 30f), sine.transform.position.y, 3);
		Run("wait 1");
		Assert.False(sine.enabled);
		float stoppedAt = sine.transform.position.y;
		Run("wait 0.5");
		Assert.Equal(stoppedAt, sine.transform.position.y);
	}

	[Fact]
	public void SawtoothTranslateWrapsBackToTheRightAfterPassingTheLeftEdge()
	{
		SawtoothTranslate saw = null;
		StartScene(() =>
		{
			saw = new GameObject("clouds").AddComponent<SawtoothTranslate>();
			saw.speed = -0.9f;   // 0.03 a frame
			saw.transform.position = new Vector3(0, 0.2f, 1f);
		});
		Run("wait 0.5");   // 16 frames in all
		Assert.Equal(-0.48f, saw.transform.position.x, 4);
		Run("wait 0.5");   // the 24th frame passes -0.7 and wraps to 1.54; 7 frames more
		Assert.Equal(new Vector3(1.54f - 0.21f, 0.2f, 1f), saw.transform.position);
	}

	[Fact]
	public void SmoothDampRotateSpinsOneTurnShowingItsMeshInsteadOfTheUiMeshEachTimeItIsEnabled()
	{
		SmoothDampRotate spin = null;
		Renderer ui = null;
		StartScene(() =>
		{
			ui = new GameObject("coinIcon").AddComponent<Renderer>();
			GameObject coin = new GameObject("coin3D");
			coin.AddComponent<Renderer>();
			spin = coin.AddComponent<SmoothDampRotate>();
			spin.uiMesh = ui;
		});
		// The first 0.1 s lands mid-turn, with the 3D renderer shown and uiMesh hidden. By 1.1 s
		// the turn has ended, the component is disabled and the two renderers are swapped back.
		Run("wait 0.1");
		Assert.InRange(spin.transform.localEulerAngles.y, 90f, 270f);
		Assert.False(ui.enabled);
		Assert.True(spin.renderer.enabled);
		Run("wait 1");
		Assert.False(spin.enabled);
		Assert.InRange(spin.transform.localEulerAngles.y, 358f, 360f);
		Assert.True(ui.enabled);
		Assert.False(spin.renderer.enabled);

		// Re-enabling the component replays the whole turn and the renderer swap from the start.
		spin.enabled = true;
		Run("wait 0.1");
		Assert.InRange(spin.transform.localEulerAngles.y, 90f, 270f);
		Assert.False(ui.enabled);
		Run("wait 1");
		Assert.InRange(spin.transform.localEulerAngles.y, 358f, 360f);
		Assert.True(ui.enabled);
	}

	[Fact]
	public void ShakeButtonPlayWobblesTheButtonThenSettlesUpright()
	{
		ShakeButton shake = null;
		StartScene(() => shake = new GameObject("button").AddComponent<ShakeButton>());
		Run("wait 1");
		// Before Play the shake is not running after a full second.
		Assert.False(shake.enabled);
		shake.Play();
		Run("wait 0.0667");   // 2 frames: 1/30 s into the shake, near the first swing's peak
		// The expected angle is 20 · sin(4/30 · 4π) · e^(−4/30). Signed turns the 0–360 euler
		// reading into the sign of that swing.
		Assert.Equal(20f * Mathf.Sin(4f / 30f * Mathf.PI * 4f) * Mathf.Exp(-4f / 30f), Signed(shake.transform.localEulerAngles.y), 2);
		Run("wait 0.8");
		Assert.False(shake.enabled);
		Assert.Equal(Quaternion.identity, shake.transform.localRotation);
	}

	[Fact]
	public void RotateCandyPlayWobblesTheCandyAndStopSetsItUpright()
	{
		RotateCandy candy = null;
		StartScene(() => candy = new GameObject("candy").AddComponent<RotateCandy>());
		candy.Play();
		Run("wait 0.1");   // 2/30 s after Play
		// Play came after StartScene, so 2/30 s have elapsed: z = 12.5 · sin(2/30 · 55).
		Assert.Equal(12.5f * Mathf.Sin(2f / 30f * 55f), Signed(candy.transform.eulerAngles.z), 2);
		candy.Stop();
		Run("wait 0.5");
		Assert.False(candy.enabled);
		Assert.Equal(Vector3.zero, candy.transform.eulerAngles);
		candy.Play();
		Run("wait 0.0667");
		// A second Play restarts the timing from zero, so only 1/30 s has elapsed here, not the
		// time since the first Play.
		Assert.Equal(12.5f * Mathf.Sin(1f / 30f * 55f), Signed(candy.transform.eulerAngles.z), 2);
	}

	[Fact]
	public void ShufflePopupTwistPlayTurnsToTheFarAngleAndBack()
	{
		ShufflePopupTwist twist = null;
		StartScene(() =>
		{
			twist = new GameObject("shufflePopup").AddComponent<ShufflePopupTwist>();
			twist.enabled = false;
		});
		Run("wait 0.5");
		Assert.Equal(0f, twist.transform.localEulerAngles.y);
		twist.Play();
		Run("wait 0.5");
		Assert.InRange(twist.transform.localEulerAngles.y, 215f, 225f);   // near range.y, 225
		Run("wait 1");
		Assert.False(twist.enabled);
		Assert.Equal(315f, twist.transform.localEulerAngles.y, 3);       // back at range.x, -45
	}

	[Fact]
	public void SnoopySOSPlaySlidesInJittersAndSlidesBackOut()
	{
		SnoopySOS snoopy = null;
		StartScene(() =>
		{
			GameObject mapButton = new GameObject("sosButton");
			snoopy = new GameObject("snoopy").AddComponent<SnoopySOS>();
			snoopy.transform.parent = mapButton.transform;
			snoopy.transform.localPosition = new Vector3(-0.22f, 0, 0);
			snoopy.enabled = false;
		});
		snoopy.Play();
		Run("wait 0.1");   // 2/30 s in: sliding in, hopping toward -z
		float x = snoopy.transform.localPosition.x;
		// The slide-in covers 0.22 in 0.25 s, so after 2/30 s x = −0.22 + 0.22 × 0.267 ≈ −0.161.
		Assert.Equal(-0.22f + 0.22f * (2f / 30f / 0.25f), x, 4);
		Assert.True(snoopy.transform.localPosition.z < 0);
		Run("wait 0.2");   // 8/30 s in: in place, jittering along z
		// An exact 0 shows that the slide ends clamped on its resting x.
		Assert.Equal(0f, snoopy.transform.localPosition.x);
		Assert.InRange(snoopy.transform.localPosition.z, -0.02f, 0.02f);
		Run("wait 1");
		Assert.False(snoopy.enabled);
		Assert.InRange(snoopy.transform.localPosition.x, -0.22f, -0.2f);   // back out, by the last frame before 1.25 s
	}

	[Fact]
	public void IceVibratePlayShakesTheBlockSidewaysThenCentresIt()
	{
		IceVibrate ice = null;
		StartScene(() =>
		{
			GameObject cell = new GameObject("cell");
			cell.transform.position = new Vector3(3, 1, 0);
			ice = new GameObject("ice").AddComponent<IceVibrate>();
			ice.transform.parent = cell.transform;
			ice.transform.localPosition = new Vector3(0, 0.2f, 0.1f);
			ice.enabled = false;
		});
		ice.Play();
		Run("wait 0.1");   // 2/30 s in: phase 4/3
		float phase = 2f / 30f * 20f;
		float expected = 0.005f * Mathf.Sin(2f * phase * Mathf.PI) * Mathf.Exp(-Mathf.Pow(phase - 3f, 2) / 5f);
		Assert.Equal(new Vector3(expected, 0.2f, 0.1f), ice.transform.localPosition);
		Assert.NotEqual(0f, ice.transform.localPosition.x);
		Run("wait 0.5");
		Assert.False(ice.enabled);
		// The world position is the parent (3, 1, 0) plus local (0, 0.2, 0.1), so local x is back
		// at exactly 0 after the shake.
		Assert.Equal(new Vector3(3, 1.2f, 0.1f), ice.transform.position);
	}
}
