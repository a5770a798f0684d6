/*
 * Drives AnimationManager through scenes built from TestData clips, advancing the simulated clock
 * with "wait" commands at 30 frames a second and reading frame numbers, layer children and playing
 * state. Character builds the shared scene and hands the manager back for the test to steer. Later
 * steps load a clip by name, rebuild cleared data on Jolt, and add a layer only once its packed
 * image table arrives.
 */
using UnityEngine;
using Xunit;

/// <summary>AnimationManager playing layered animations from the packed image atlas.</summary>
public class AnimationTests : GameTest
{
	AnimationManager Character(TextAsset clip, bool looping)
	{
		AnimationManager anim = null;
		StartScene(() =>
		{
			TestData.MainCamera();
			anim = TestData.Animated(new GameObject("Character"), clip);
			anim.isLooping = looping;
		});
		return anim;
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void FramesAdvanceAtThirtyASecondThenLoopOrStop(bool looping)
	{
		AnimationManager anim = Character(TestData.Animation(10, 2), looping);
		// Six frames at 1/30 s each put a ten-frame clip on frame 6 to 8; the range allows for
		// where the first frame falls.
		Run("wait 0.2");
		Assert.InRange(anim.currentFrame, 6, 8);
		Assert.Equal(2, anim.transform.childCount);
		Assert.Equal("Layer 1: body", anim.transform.GetChild(1).name);
		Assert.Equal(new Vector2(0, 1), anim.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh.uv[0]);

		// Twelve frames in all run past frame 9: a looping clip wraps back to 0 to 5, while a
		// one-shot clip stops on its last frame and hides its layer.
		Run("wait 0.2");
		Assert.Equal(looping, anim.isPlaying);
		Assert.Equal(looping, anim.transform.GetChild(0).gameObject.activeSelf);
		Assert.True(anim.hasLooped);
		if (looping) Assert.InRange(anim.currentFrame, 0, 5);
		else Assert.Equal(9, anim.currentFrame);
	}

	[Fact]
	public void SwitchAnimationLoadsACharacterFileAndJoltRestartsIt()
	{
		AnimationManager anim = Character(TestData.Animation(10, 1), true);
		Run("wait 0.2");
		Assert.True(anim.currentFrame > 3);
		anim.Jolt();
		Assert.InRange(anim.currentFrame, 0, 2);

		// With no clip in hand, SwitchAnimation has to fetch the named character file, which here
		// has one frame and one layer.
		anim.textAsset = null;
		anim.SwitchAnimation("Character_1b");
		Run("wait 0.1");
		Assert.Equal(1, anim.anim.GetFrames());
		Assert.Equal(1, anim.transform.childCount);
		Assert.True(anim.isPlaying);
	}

	[Fact]
	public void JoltRebuildsAnAnimationWhoseDataWasClearedAfterLoading()
	{
		AnimationManager anim = Character(TestData.Animation(10, 2), true);
		anim.clearDataAfterLoading = true;
		anim.LoadAnimation("Character_1");   // the clip in hand is loaded, then let go
		Run("wait 0.2");
		Assert.Null(anim.textAsset);
		anim.Jolt();
		Assert.InRange(anim.currentFrame, 0, 2);
		Run("wait 0.1");
		Assert.Equal(10, anim.anim.GetFrames());
		Assert.Equal(2, anim.transform.childCount);
		Assert.True(anim.isPlaying);
	}

	[Fact]
	public void ALayerWhoseImageIsNotLoadedYetAppearsOnceItIs()
	{
		AnimationManager anim = null;
		StartScene(() =>
		{
			TestData.MainCamera();
			anim = TestData.Animated(new GameObject("Character"), TestData.Animation(10, 1));
			((GameObject)anim.packedImage).GetComponent<PackedImage>().table = null;   // its table comes later
		});
		Run("wait 0.1");
		Assert.Equal(0, anim.transform.childCount);
		anim.GetPackedImageInstance().LoadBin("PackedImage_1");   // as the map loads a group's table
		Run("wait 0.1");
		Assert.Equal(1, anim.transform.childCount);
		Assert.Equal("Layer 0: blank", anim.transform.GetChild(0).name);
	}
}
