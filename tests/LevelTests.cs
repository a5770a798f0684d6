using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Match3;

/// <summary>
/// The level scene (BasicScene) and the level data: the row and column guides, the gobstoppers, the
/// go-between scene, the level table, and the rules Match3 applies when a cell is hit.
/// </summary>
public class LevelTests : GameTest
{
	Match3 m3;

	static Int2 P(int x, int y) { return new Int2(x, y); }

	/// <summary>Starts the level scene on a level and takes its board.</summary>
	void StartLevel(string level)
	{
		LevelStateMachine.levelFileName = level;
		StartScene("BasicScene");
		m3 = Host.Find("Match3").GetComponent<Match3>();
	}

	/// <summary>Calls one of the board's own (private) steps, as the rest of Match3 does.</summary>
	object Call(string method, params object[] args)
	{
		return typeof(Match3).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(m3, args);
	}

	T Field<T>(string name) { return (T)typeof(Match3).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m3); }

	/// <summary>Puts a piece in a cell and builds its model, as a level file's board would have it.</summary>
	Candy Put(int x, int y, CandyModifier modifier, CandyType type = CandyType.Red, float delay = 0f)
	{
		Candy c = m3.GetCandy(P(x, y));
		c.modifier = modifier;
		c.type = type;
		c.deathDelay = delay;
		Call("CreateCandyModel", P(x, y), 0f);
		return c;
	}

	GameObject Clone(string name) { return Host.Objects().LastOrDefault(g => g.name == name + "(Clone)"); }

	[Fact]
	public void TheColumnGuideFollowsThePointerAndFadesInWhileItIsHeld()
	{
		StartLevel("level_1");
		RowColumnAssistant guides = Host.Find("RowColumnAssistant").GetComponent<RowColumnAssistant>();
		Run("press Match3/candy 6,2");
		Run("wait 0.5");
		Vector3 column = m3.IndexToWorld(P(6, 4));
		Assert.Equal(new Vector3(column.x, column.y, -0.35f), guides.col1.transform.parent.position);
		Assert.Equal(0.35f, guides.col1.tint.a, 3);
		Assert.Equal(0.35f, guides.col1.GetComponent<MeshFilter>().mesh.colors[0].a, 3);
		Assert.Equal(0f, guides.col2.tint.a, 3);   // the pointer is on the column's centre line
		Assert.Equal(0f, guides.row1.tint.a);      // rows are not shown
		Run("release");
		Run("wait 0.5");
		Assert.Equal(0f, guides.col1.tint.a, 3);
	}

	[Fact]
	public void GobstoppersShowTheirColourAtOnceAndChangeItSlowlyAfterwards()
	{
		StartLevel("level_22");
		Run("wait 0.1");
		Candy candy = m3.GetCandy(P(1, 4));
		Assert.Equal(CandyModifier.Gobstopper, candy.modifier);
		Transform model = candy.obj.transform.GetChild(0);
		GobstopperAnimation gobstopper = model.GetComponent<GobstopperAnimation>();
		Color start = model.GetComponent<VertexColour>().tint;
		Assert.Equal(gobstopper.targetColour, start);
		Assert.Equal(start, model.GetComponent<MeshFilter>().mesh.colors[0]);
		Assert.NotEqual(Color.white, start);

		gobstopper.SetColour(CandyType.Purple);   // level 22 has five colours, purple is not one
		Run("wait 0.2");
		Assert.NotEqual(gobstopper.targetColour, model.GetComponent<VertexColour>().tint);
		Assert.True(model.localScale.x < 1f);
		Run("wait 1.5");
		Assert.Equal(new Color(0.85490197f, 0.46666667f, 1, 1), model.GetComponent<VertexColour>().tint);
		Assert.False(gobstopper.enabled);
	}

	[Fact]
	public void TheGoBetweenSceneLoadsTheLevelScene()
	{
		LevelStateMachine.levelFileName = "level_1";
		MemoryCleaner.targetScene = "BasicScene";
		try
		{
			StartScene("MemoryCleaningScene");
			Assert.Contains("scene loaded: BasicScene", Run("wait 0.1"));
			Assert.NotNull(Host.Find("Match3/candy 8,8"));
		}
		finally { MemoryCleaner.targetScene = "map"; }
	}

	[Fact]
	public void TheLevelListAndTableGiveEachLevelsTargetAndGoal()
	{
		LevelList list = new GameObject("LevelList").AddComponent<LevelList>();
		list.levelList = Resources.Load("levels") as TextAsset;
		Assert.Equal("level_510", list.GetLevelName(510));
		string[] expected = {
			"level_7", "7", "2700", "Reach 2,700 points in 25 moves.",
			"level_25", "25", "4500", "Clear 27 tiles in 25 moves.",
			"level_8", "8", "2800", "Bring down 3 ingredients in 30 moves." };
		for (int i = 0; i < expected.Length; i += 4)
		{
			LevelData data = new LevelData();
			Match3 none = null;
			string id;
			Assert.True(FileManager.Load(list.GetLevelName(int.Parse(expected[i + 1])), ref none, ref data, out id));
			Assert.Equal(expected[i + 1], id);
			Assert.Equal(expected[i + 2], "" + data.nScore3);
			Assert.Equal(expected[i + 3], LevelStateMachine.GetLevelDescription(ref data));
		}
		Localization.prefix = "fr";
		try
		{
			LevelData data = new LevelData { nScore3 = 2700, nMoves = 25 };
			Assert.Equal("Atteins 2 700 points en 25 coups.", LevelStateMachine.GetLevelDescription(ref data));
		}
		finally { Localization.prefix = "en"; }

		LevelData missing = new LevelData();
		Match3 m = null;
		string missingID;
		Assert.False(FileManager.Load(list.GetLevelName(600), ref m, ref missing, out missingID));
		Assert.Contains("error: FileManager: no level named level_600", Host.Log);
	}

	[Fact]
	public void AHitWearsBlockersDownALayerBreaksIceAndScoresPlainCandies()
	{
		StartLevel("level_1");
		Candy meringe = Put(1, 1, CandyModifier.Meringe3, CandyType.Orange);
		foreach (CandyModifier next in new[] { CandyModifier.Meringe2, CandyModifier.Meringe, CandyModifier.None })
		{
			Call("DestroyCandy", P(1, 1));
			Assert.Equal(next, meringe.modifier);
		}
		Assert.Equal(CandyType.Orange, meringe.type);   // the candy under the cookie stays
		Assert.Equal(CandyModifier.EmptyCell, Hit(1, 6, CandyModifier.Meringe).modifier);   // a red cookie has nothing under it
		Assert.Equal(CandyModifier.EmptyCell, Hit(6, 1, CandyModifier.SugarCube).modifier);
		Assert.Equal("pu_choco_layour", Host.Sounds.First().clip);

		Candy locked = Hit(3, 8, CandyModifier.Locked, 0.4f);
		Assert.Equal(CandyModifier.None, locked.modifier);
		AutoDestruct shards = Clone("iceFX").transform.GetChild(0).GetComponent<AutoDestruct>();
		Assert.True(shards.enabled);
		Assert.Equal(0.55f, shards.duration, 3);

		Call("Freeze", P(5, 8));
		Candy iced = Hit(5, 8, CandyModifier.Normal);
		Assert.False(m3.IsIce(P(5, 8)));
		Assert.Equal(CandyModifier.Normal, iced.modifier);

		Call("Freeze", P(8, 2));
		Candy cookie = Hit(8, 2, CandyModifier.FortuneCookie);
		Assert.Equal(CandyModifier.FortuneCookie, cookie.modifier);   // the first hit only breaks its ice
		Call("DestroyCandy", P(8, 2));
		Assert.Equal(CandyModifier.EmptyCell, cookie.modifier);
		Assert.Equal(1f, cookie.deathDelay, 3);

		LevelStateMachine level = m3.level;
		Assert.Equal(0, level.score);
		Hit(7, 7, CandyModifier.Normal, 0.2f, CandyType.Blue);
		Assert.Equal(20, level.score);
		Assert.Equal(1, level.candiesRemoved[4]);
		Assert.DoesNotContain("floatingScore", Run("screen"));
		Assert.Contains("text floatingScore(Clone) \"20\"", Run("wait 0.25"));
	}

	Candy Hit(int x, int y, CandyModifier modifier, float delay = 0f, CandyType type = CandyType.Red)
	{
		Candy c = Put(x, y, modifier, type, delay);
		Call("DestroyCandy", P(x, y));
		return c;
	}

	[Fact]
	public void APopWearsDownTheBlockersAroundItOneRingLaterAndNoFurther()
	{
		StartLevel("level_1");
		Put(4, 4, CandyModifier.Normal, CandyType.Red, 0.3f);
		Candy left = Put(3, 4, CandyModifier.Meringe2);
		Candy right = Put(5, 4, CandyModifier.PawPrint);
		Candy above = Put(4, 3, CandyModifier.Meringe);
		Call("Freeze", P(4, 3));
		Candy below = Put(4, 5, CandyModifier.Meringe, CandyType.Red, 0.5f);
		Candy farther = Put(2, 4, CandyModifier.Meringe);
		Call("DestroyCandy", P(4, 4));

		Assert.Equal(CandyModifier.Meringe, left.modifier);
		Assert.Equal(0.35f, left.deathDelay, 3);
		Assert.Equal(0.35f, Clone("cookieFX2").particleSystem.startDelay, 3);
		Assert.Equal(CandyModifier.EmptyCell, right.modifier);
		Assert.True(Field<bool>("wasChocolateCleared"));
		Assert.False(m3.IsIce(P(4, 3)));
		Assert.Equal(CandyModifier.Meringe, above.modifier);    // the blast only broke its ice
		Assert.Equal(CandyModifier.Meringe, below.modifier);    // already due later than the blast
		Assert.True(below.blastNearby);
		Assert.Equal(CandyModifier.Meringe, farther.modifier);  // a worn blocker blasts nothing
		Assert.Equal(0.3f, Host.Objects().First(g => g.name == "candyDestroyer(Clone)").GetComponent<ShrinkAndDestroy>().delay, 3);

		// Two containers hit by a special candy side by side: the chain ends.
		Put(6, 7, CandyModifier.FortuneCookie).destroySpecial = true;
		Candy second = Put(7, 7, CandyModifier.FortuneCookie);
		second.destroySpecial = true;
		Call("DestroyCandy", P(6, 7));
		Assert.Equal(CandyModifier.EmptyCell, m3.GetCandy(P(6, 7)).modifier);
		Assert.Equal(CandyModifier.FortuneCookie, second.modifier);
	}

	[Fact]
	public void AnIceBombFreezesTheCellsAroundItInAStagger()
	{
		StartLevel("level_1");
		Put(4, 4, CandyModifier.IceBomb);
		Call("Freeze", P(3, 3));
		Call("DestroyCandy", P(4, 4));
		Assert.Equal(CandyModifier.IceBombTriggered, m3.GetCandy(P(4, 4)).modifier);
		float now = Time.time;
		Call("SearchAndTrigger");

		Assert.Equal(CandyModifier.EmptyCell, m3.GetCandy(P(4, 4)).modifier);
		Assert.False(m3.IsIce(P(4, 4)));
		Renderer Ice(int x, int y) { return m3.GetMask(P(x, y)).obj.GetComponentInChildren<IceStaggerAppear>().renderer; }
		for (int y = 3; y <= 5; y++)
			for (int x = 3; x <= 5; x++)
				if (x != 4 || y != 4) Assert.True(m3.IsIce(P(x, y)));
		Assert.True(m3.GetMask(P(3, 3)).obj.GetComponentInChildren<IceVibrate>().enabled);   // already iced: it shakes
		Assert.True(Ice(3, 3).enabled);
		Assert.False(Ice(3, 5).enabled);
		Host.Sound snow = Host.Sounds.Single(s => s.clip == "pu_snowflake");
		Assert.Equal(now + 0.5f, snow.time, 3);

		Run("wait 0.6");   // the first in the order (bottom left, at 0.555 s) is in, the next (top right, 0.61 s) is not
		Assert.True(Ice(3, 5).enabled);
		Assert.False(Ice(5, 3).enabled);
		Assert.False(Ice(4, 3).enabled);
		Run("wait 0.4");
		Assert.True(Ice(4, 3).enabled);
	}

	[Fact]
	public void ABoardBombTakesItsCellOffTheBoardAndPassesItsFlagsOn()
	{
		StartLevel("level_1");
		Run("wait 0.5");
		Put(4, 4, CandyModifier.BoardBomb);
		Mask mask = m3.GetMask(P(4, 4));
		mask.type = MaskType.Jelly2;
		mask.canSpawnEggs = mask.isExit = mask.isPortalBelow = true;
		mask.portalBelow = P(4, 7);
		m3.GetMask(P(4, 7)).isPortalAbove = true;
		m3.GetMask(P(4, 5)).type = MaskType.Boundary;
		mask.isSpawnPoint = true;
		Call("DestroyCandy", P(4, 4));
		Assert.Equal(MaskType.Jelly1, mask.type);
		Run("wait 0.1");
		Assert.Equal(Vector3.zero, Clone("candyDestroyer").transform.GetChild(0).localScale);   // the old bomb is gone from view

		float now = Time.time;
		Call("SearchAndTrigger");
		Assert.Equal(MaskType.Boundary, mask.type);
		Assert.False(mask.isSpawnPoint || mask.isExit || mask.canSpawnEggs || mask.isPortalBelow);
		Assert.False(m3.GetMask(P(4, 7)).isPortalAbove);
		Assert.True(m3.GetMask(P(4, 3)).isSpawnPoint && m3.GetMask(P(4, 3)).canSpawnEggs);
		Assert.Contains(m3.spawnPoints, p => p.x == 4 && p.y == 3);
		Assert.False(m3.GetMask(P(4, 5)).isExit);
		Assert.True(m3.GetMask(P(4, 6)).isExit);
		Assert.Contains(m3.exitPoints, p => p.x == 4 && p.y == 6);
		Assert.Equal(1, m3.level.jellyCleared);
		Assert.Equal(now + 1.15f, Field<float>("nextMoveAt"), 3);
		Assert.Equal(0, m3.GetCandy(P(4, 4)).obj.transform.childCount);
		Assert.NotNull(Host.Find("Match3/modifierModels BoardBombTriggered(Clone)"));   // its burst plays on the board
		Run("wait 1.1");
		Assert.Null(Host.Find("Match3/modifierModels BoardBombTriggered(Clone)"));
	}

	[Fact]
	public void AColourBombMarksEveryCellItHitsAndSendsATrailToEach()
	{
		StartLevel("level_1");
		typeof(Match3).GetField("colourBombPos", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m3, P(0, 0));
		Put(0, 0, CandyModifier.ColourBomb, CandyType.Red, 0.25f);
		Candy target = Put(8, 8, CandyModifier.Normal);
		Put(7, 8, CandyModifier.MetalWall, CandyType.None);

		Assert.True((bool)Call("DestroyAll", P(0, 0)));
		Assert.Equal(0.25f, m3.GetCandy(P(0, 0)).deathDelay);
		Assert.True((bool)Call("DestroyAll", P(8, 8)));
		Assert.True(target.destroyThis);
		Assert.InRange(target.deathDelay, 0f, 2f);
		GameObject trail = Clone("trailFX");
		Vector3 from = m3.IndexToWorld(P(0, 0));
		Assert.Equal(new Vector3(from.x, from.y, -0.1f), trail.transform.position);
		Assert.False((bool)Call("DestroyAll", P(7, 8)));
		Assert.False((bool)Call("DestroyAll", P(9, 0)));
		Assert.Equal(2, Host.Objects().Count(g => g.name == "trailFX(Clone)"));   // none to the wall

		Run("wait " + (target.deathDelay + 0.1f));
		Vector3 to = m3.IndexToWorld(P(8, 8));
		Assert.Equal(new Vector3(to.x, to.y, -0.1f), trail.transform.position);
		Run("wait 1.5");
		Assert.False(trail);

		Call("SearchAndTrigger");
		Assert.Equal(CandyModifier.EmptyCell, target.modifier);
		Assert.Equal(CandyModifier.MetalWall, m3.GetCandy(P(7, 8)).modifier);
		Assert.Equal(40, m3.level.score);
	}
}
