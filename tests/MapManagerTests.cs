/*
 * Checks the older map by loading the FakeMapUI scene, driving it with gui buttons, pointer
 * commands and direct calls, and reading the fields of MapManager.Instance. The map is a list of
 * nodes, and MapStreaming loads a sliding window of them, which Loaded detects through each node's
 * children. The window start is a static field shared across tests, so the constructor resets it.
 * One test builds its own scene in code to check AnimClips, and another writes a text file to
 * check how speech text is read.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The older map: MapManager's nodes, their streaming, their clickable characters, and its test screen.</summary>
public class MapManagerTests : GameTest
{
	/// <summary>
	/// Static fields outlive a test, so without this reset the window from an earlier test would
	/// carry over.
	/// </summary>
	public MapManagerTests()
	{
		// A fresh run of the game starts with the streaming window at its first streamed node.
		MapStreaming.bufferStart = MapStreaming.streamStart;
	}

	static MapManager Map { get { return MapManager.Instance; } }

	/// <summary>
	/// A streamed-in node has child objects, and an unloaded one has none.
	/// </summary>
	static bool Loaded(int node) { return Map.m_items[node].transform.childCount > 0; }

	[Fact]
	public void ForwardAndBackwardTurnTheMapOneNodeAndStreamNodesInAndOut()
	{
		PlayerProfile.progress = 290;
		StartScene("FakeMapUI");
		// Progress 290 opens the map at node 19 with the window covering nodes 13 to 20.
		Assert.Equal(19, Map.m_currentMap);
		Assert.True(Loaded(13) && Loaded(20));
		Assert.False(Loaded(21));
		Assert.Equal("Character 20", MapStreaming.characterName);

		Run("gui Forward");
		string screen = Run("wait 0.2");
		// Halfway through the turn the drag value is between 30 and 60. The slider prints it with
		// two decimals at most, in the invariant culture.
		Assert.InRange(Map.m_dragValue, 30, 60);
		Assert.Contains("gui slider \"" + Map.m_dragValue.ToString("0.##", CultureInfo.InvariantCulture) + "\"", screen);
		Assert.True(Map.m_items[20].gameObject.activeSelf);
		Run("wait 0.4");
		Assert.Equal(20, Map.m_currentMap);
		Assert.Equal(0, Map.m_dragValue);
		Assert.False(Map.m_items[19].gameObject.activeSelf);
		Assert.False(Loaded(13));
		// Reaching node 20 passes the window's top edge, so the window starts one below the map:
		// 19 to 26, and 13 is unloaded.
		Assert.True(Loaded(19) && Loaded(26));

		// Streaming holds the next turn back for a second.
		Run("gui Backward");
		// The streaming at the last turn set the next scroll one second ahead, so this turn is
		// refused at 0.6 s.
		Run("wait 0.6");
		Assert.Equal(20, Map.m_currentMap);
		Run("wait 0.5");
		Run("gui Backward");
		Run("wait 0.6");
		// More than a second has passed, so this turn goes through. At the low edge the window
		// starts six below the map: 19 − 6 = 13, covering 13 to 20.
		Assert.Equal(19, Map.m_currentMap);
		Assert.True(Loaded(13));
		Assert.False(Loaded(21));
	}

	[Fact]
	public void PlayStartsTheLevelAtProgressThroughTheMemoryCleaningScene()
	{
		PlayerProfile.progress = 37;
		StartScene("FakeMapUI");
		// Play sets the level index, ID, file name and target scene from progress 37, then goes
		// through the memory cleaning scene.
		Assert.Contains("scene loaded: MemoryCleaningScene", Run("gui Play"));
		Assert.Equal(37, LevelStateMachine.levelIndex);
		Assert.Equal("37", LevelStateMachine.levelID);
		Assert.Equal("level_37", LevelStateMachine.levelFileName);
		Assert.Equal("BasicScene", MemoryCleaner.targetScene);
		// The map lives on through the other scenes, hidden.
		Assert.False(Map.m_items[2].gameObject.activeSelf);
	}

	[Fact]
	public void IdleFirstAndSecondSwitchSnoopysAnimationOnHisNode()
	{
		PlayerProfile.progress = 20;
		// With this item set, the second character is placed as a child of m_snoopy, offset 0.1
		// along x.
		PlayerProfile.itemWoodstock = 1;
		StartScene("FakeMapUI");
		Assert.Equal(Map.m_items[1].transform, Map.m_snoopy.transform.parent);
		Assert.Equal(Map.m_snoopy.transform, Map.m_woodstock.transform.parent);
		Assert.Equal(new Vector3(0.1f, 0, 0), Map.m_woodstock.transform.localPosition);
		Assert.Equal(30, Map.m_snoopy.anim.GetFrames());

		Run("wait 0.5");
		Run("gui 2nd");
		// Each gui button swaps the animation: 60 frames for 2nd, 45 for 1st and 30 for Idle. The
		// frame starts again near 0 after a swap.
		Assert.Equal(60, Map.m_snoopy.anim.GetFrames());
		Assert.InRange(Map.m_snoopy.currentFrame, 0, 2);
		Run("gui 1st");
		Assert.Equal(45, Map.m_snoopy.anim.GetFrames());
		Run("gui Idle");
		Assert.Equal(30, Map.m_snoopy.anim.GetFrames());
	}

	[Fact]
	public void ClickingASectionCharacterPlaysItsTappedClipButDraggingOverItDoesNot()
	{
		StartScene("FakeMapUI");
		AnimClips clips = Host.Find("MapManager/Map_0/character").GetComponent<AnimClips>();
		Run("click MapManager/Map_0/character/hitArea");
		// A click plays the tapped clip 1, which returns to clip 0 within 0.1 s.
		Assert.Equal(1, clips.currentClip);
		Run("wait 0.1");
		Assert.Equal(0, clips.currentClip);

		// A drag from the same spot turns the map forward and plays no clip.
		Run("drag 320 568 320 368");
		Assert.Equal(0, clips.currentClip);
		Run("wait 0.5");
		Assert.Equal(1, Map.m_currentMap);
	}

	[Fact]
	public void ACharacterReportsNoTouchOnceTheButtonIsUpThoughThePointerStaysOverIt()
	{
		StartScene("FakeMapUI");
		ClickableAnimation character = Host.Find("MapManager/Map_0/character").GetComponent<ClickableAnimation>();
		Run("press MapManager/Map_0/character/hitArea");
		Assert.True(character.selected);
		Run("release");
		Run("wait 0.1");
		Assert.False(character.selected);
		// Releasing the button ends the touch even though the pointer has not left the hit area.
		Assert.False(character.IsGettingTouch());
	}

	[Fact]
	public void AnimClipsSwitchNowOrAfterADelayAndReturnToRestOnlyWhenTimed()
	{
		AnimClips clips = null;
		StartScene(() =>
		{
			TestData.MainCamera();
			GameObject prop = new GameObject("Prop");
			prop.transform.parent = new GameObject("Map", typeof(MapItem)).transform;
			AnimationManager a = TestData.Animated(prop, null);
			// The resource used at start has 30 frames, and the two text assets have 10 and 15.
			a.resourceFile = Resources.Load("Snoopy_Idle");
			clips = prop.AddComponent<AnimClips>();
			clips.textAssets = new[] { TestData.Animation(10, 1), TestData.Animation(15, 1) };
			clips.animClips = new Object[] { null, null, Resources.Load("Snoopy_Search2") };
		});
		AnimationManager anim = clips.GetComponent<AnimationManager>();
		Run("wait 0.1");

		// Clip 1 after 0.2 s, then clip 0 again after its own length (15 frames, 0.5 s).
		clips.Play(1, 0.2f, 0f);
		Run("wait 0.1");
		Assert.Equal(30, anim.anim.GetFrames());
		Run("wait 0.2");
		// At 0.3 s the 0.2 s delay has passed and the 15-frame clip plays. It lasts 0.5 s at this
		// rate, after which clip 0 with 10 frames returns.
		Assert.Equal(15, anim.anim.GetFrames());
		Assert.True(anim.isPlaying);
		Run("wait 0.5");
		Assert.Equal(10, anim.anim.GetFrames());

		// Past the text assets, the animation clip of the same index loads by name, and stays.
		clips.Play(2, 0.1f);
		Run("wait 1");
		Assert.Equal(60, anim.anim.GetFrames());

		// A delayed switch cancels the pending return of an earlier timed one.
		clips.Play(1, 0f, 0.2f);
		clips.Play(2, 0f);
		Run("wait 0.5");
		Assert.Equal(60, anim.anim.GetFrames());
	}

	[Fact]
	public void ATouchTurnsTheMapOnlyPastTheThresholdAndNeverPastTheEnds()
	{
		StartScene("FakeMapUI");
		// A 30-pixel drag stays below the threshold and starts no drag.
		Run("drag 100 600 100 570");
		Assert.False(Map.m_dragging);
		Run("drag 100 600 100 700");
		// Turning back from node 0 would go past the first end, so it does not start.
		Assert.False(Map.m_autoDragging);
		Assert.Equal(0, Map.m_currentMap);

		// A 100-pixel drag passes the threshold and turns the map one node forward.
		Run("drag 100 700 100 600");
		Assert.True(Map.m_dragging);
		Run("wait 0.5");
		Assert.Equal(1, Map.m_currentMap);
		Run("drag 100 600 100 700");
		Run("wait 0.5");
		Assert.Equal(0, Map.m_currentMap);

		// On the last node, turning forward is refused in the same way.
		Map.m_currentMap = Map.m_items.Count - 1;
		Map.DragForward();
		Assert.False(Map.m_autoDragging);
	}

	[Fact]
	public void TheStreamingWindowSlidesOnlyAtItsEdgesAndNeverUnloadsSnoopysNode()
	{
		StartScene("FakeMapUI");
		MapStreaming streaming = Map.m_streaming;
		// Below the window's start nothing streams.
		streaming.UpdateStreaming(11);
		Assert.False(Loaded(13));

		// The window holds bufferSize + 1 nodes.
		streaming.UpdateStreaming(12);
		// Eight nodes, 13 to 20, are loaded, so the window holds bufferSize + 1 nodes.
		Assert.True(Loaded(13) && Loaded(20));
		Assert.False(Loaded(21));

		// Past the top edge the window starts one below the map and streaming holds scrolling back.
		streaming.UpdateStreaming(21);
		// 21 is past the top edge, so the window starts at 20, covering 20 to 27, and 19 is
		// unloaded.
		Assert.Equal(20, MapStreaming.bufferStart);
		Assert.Equal(Time.time + 1, Map.nextScroll, 3);
		Assert.False(Loaded(19));
		Assert.True(Loaded(27));

		// A jump below the window does nothing; the low edge puts the map near the window's top.
		Map.m_snoopyMap = 27;
		streaming.UpdateStreaming(15);
		Assert.Equal(20, MapStreaming.bufferStart);
		streaming.UpdateStreaming(20);
		// The low edge at 20 moves the start to 14, so nodes 14 to 21 are loaded. Node 27 stays
		// loaded outside the window because it is m_snoopy's node.
		Assert.Equal(14, MapStreaming.bufferStart);
		Assert.True(Loaded(14) && Loaded(21));
		Assert.False(Loaded(22));
		Assert.True(Loaded(27));
	}

	[Fact]
	public void ANodeStreamedInWhileTheMapIsHiddenShowsAgainWithTheMap()
	{
		PlayerProfile.progress = 290;
		StartScene("FakeMapUI");
		Run("wait 0.1");
		// m_snoopy's node is moved to 27 so that node 19 can be unloaded.
		Map.m_snoopyMap = 27;
		Map.m_streaming.DestroyMap(19);
		Run("wait 0.1");
		Map.gameObject.SetActive(false);
		// The node is created while the map object is inactive and must still be active in the
		// hierarchy once the map is shown again.
		Map.m_streaming.CreateMap(19);
		Map.gameObject.SetActive(true);
		Assert.True(Loaded(19));
		Assert.True(Map.m_items[19].gameObject.activeInHierarchy);
	}

	[Fact]
	public void SpeechTextReadsKeyValueLinesWithLineBreaksAndEqualsSignsInValues()
	{
		string resources = Path.Combine(DataPath, "Resources");
		Directory.CreateDirectory(resources);
		// The file is written to a Resources folder under the test's data path, and the host reads
		// resources from there.
		File.WriteAllText(Path.Combine(resources, "text_40.txt"), "character_name = Lucy\nspeech_bubble_en = Hi=there/nSnoopy\nspeech_bubble_fr = Salut\nmood = happy\n");
		Host.ResourcesPath = resources;

		MapStreaming.LoadText(40);
		Assert.Equal("Lucy", MapStreaming.characterName);
		// In a value, "/n" becomes a line break and an equals sign is kept as text.
		Assert.Equal("Hi=there\nSnoopy", MapStreaming.speechBubbleEN);
		Assert.Equal("Salut", MapStreaming.speechBubbleFR);
		// The Italian text is not in the file, so the field keeps its earlier value.
		Assert.StartsWith("Belle non si", MapStreaming.speechBubbleIT);
		Assert.Contains("warning: Unexpected Key in text_40 Key = mood", Host.Log);

		MapStreaming.LoadText(41);
		// A missing file sets the name to a single space, still records the index and logs a
		// warning.
		Assert.Equal(" ", MapStreaming.characterName);
		Assert.Equal(41, MapStreaming.currentIndex);
		Assert.Contains("warning: Text file not found! text_41", Host.Log);
	}
}
