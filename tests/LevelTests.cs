using System.Linq;
using UnityEngine;
using Xunit;
using static Match3;

/// <summary>
/// The level scene (BasicScene) and the level data: moves on the board (a match, a refused swap, a
/// colour bomb, the refill's cascade) and the rules a match sets off on the layout levels (1, 2, 5 and
/// 8), the row and column guides, the gobstoppers, the go-between scene and the level table.
/// </summary>
public class LevelTests : GameTest
{
	Match3 m3;

	static Int2 P(int x, int y) { return new Int2(x, y); }

	/// <summary>Starts the level scene on a level, as the map hands it over, and takes its board.</summary>
	void StartLevel(string level)
	{
		LevelStateMachine.levelFileName = level;
		StartScene("BasicScene");
		m3 = Host.Find("Match3").GetComponent<Match3>();
	}

	/// <summary>The player's drag from one cell to another; returns the screen after it.</summary>
	string Move(int x1, int y1, int x2, int y2)
	{
		Vector3 a = Camera.main.WorldToScreenPoint(m3.IndexToWorld(P(x1, y1))), b = Camera.main.WorldToScreenPoint(m3.IndexToWorld(P(x2, y2)));
		return Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", a.x, a.y, b.x, b.y));
	}

	/// <summary>The code of a cell in the board the screen print shows.</summary>
	string Code(int x, int y)
	{
		string[] lines = Session.Screen().Split('\n');
		int board = System.Array.FindIndex(lines, l => l.StartsWith("board:"));
		return lines[board + 1 + y].Split(' ', System.StringSplitOptions.RemoveEmptyEntries)[x];
	}

	string Row(int y) { return string.Join(" ", Enumerable.Range(0, 9).Select(x => Code(x, y))); }

	GameObject Clone(string name) { return Host.Objects().LastOrDefault(g => g.name == name + "(Clone)"); }

	[Fact]
	public void AMatchingMoveClearsTheRunScoresAndRefills()
	{
		StartLevel("level_1");
		string screen = Move(0, 6, 1, 6);
		Assert.Contains("board: score 60,", screen);
		Assert.Equal(3, screen.Split('\n').Count(l => l.StartsWith("text floatingScore(Clone) \"20\"")));
		Assert.Equal("_ o _ _", Code(0, 6) + " " + Code(1, 6) + " " + Code(0, 7) + " " + Code(0, 8));
		Assert.True(LevelStateMachine.firstMoveMade);
		Run("wait 0.2");
		Assert.Equal("g", Code(0, 8));   // the candies above fell three cells
		Assert.DoesNotContain("_", Session.Screen().Substring(Session.Screen().IndexOf("board:")));
	}

	[Fact]
	public void AMoveThatMakesNoRunIsSwappedBack()
	{
		StartLevel("level_1");
		GameObject candy = Host.Find("Match3/candy 4,4");
		Assert.Contains("board: score 0,", Move(4, 4, 5, 4));
		Assert.Equal("r o", Code(4, 4) + " " + Code(5, 4));
		Assert.False(LevelStateMachine.firstMoveMade);
		Run("wait 0.3");
		Assert.Equal(m3.IndexToWorld(P(4, 4)), candy.transform.position);   // it went over and came back
		Assert.Same(candy, Host.Find("Match3/candy 4,4"));
		Move(4, 4, 6, 4);   // not a neighbour
		Assert.Equal("r y", Code(4, 4) + " " + Code(6, 4));
	}

	[Fact]
	public void AColourBombSwappedWithACandyClearsItsColourWithTrails()
	{
		StartLevel("level_1");
		int greens = Enumerable.Range(0, 81).Count(i => Code(i % 9, i / 9).StartsWith("g"));
		Assert.Contains("board: score " + (greens + 1) * 20 + ",", Move(4, 1, 5, 1));   // the bomb scores too
		Assert.DoesNotContain(Enumerable.Range(0, 81), i => Code(i % 9, i / 9).StartsWith("g") || Code(i % 9, i / 9) == "C");
		Assert.Equal(greens + 1, Host.Objects().Count(g => g.name == "trailFX(Clone)"));   // one to each cell, the bomb's own included
		Vector3 bomb = m3.IndexToWorld(P(5, 1));
		Assert.Equal(new Vector3(bomb.x, bomb.y, -0.1f), Clone("trailFX").transform.position);
		Run("wait 2.2");
		Vector3 last = m3.IndexToWorld(P(7, 8));
		Assert.Contains(Host.Objects(), g => g.name == "trailFX(Clone)" && g.transform.position == new Vector3(last.x, last.y, -0.1f));
		Run("wait 1.5");
		Assert.Null(Clone("trailFX"));
	}

	[Fact]
	public void TheRefillsRunsClearWithoutAMove()
	{
		StartLevel("level_1");
		Move(0, 6, 1, 6);
		Assert.Equal(0, m3.level.candiesRemoved[3]);
		Run("wait 0.5");   // the column fell onto two greens: the three clear by themselves
		Assert.Equal(3, m3.level.candiesRemoved[3]);
		Assert.True(m3.level.score >= 120);
	}

	[Fact]
	public void AMatchWearsTheBlockersBesideItALayerAndTheChainEndsThere()
	{
		StartLevel("level_2");
		Assert.Equal("M3r M2r Mo o", Row(1).Substring(0, 12));
		Move(2, 2, 2, 3);
		Assert.Equal("M2r Mr o o", Row(1).Substring(0, 10));   // meringue of three and two layers; the orange candy under one
		Assert.Equal("_ _ _ _", Code(0, 3) + " " + Code(1, 3) + " " + Code(3, 2) + " " + Code(2, 2));   // sugar cube, liquorice, marshmallow
		Assert.Equal("Mr/s", Code(1, 0));   // worn blockers blast nothing
		Assert.Equal(0.05f, Clone("cookieFX3").particleSystem.startDelay, 3);   // a ring 0.05 s after the pop
		Assert.Single(Host.Sounds, s => s.clip == "pu_choco_layour");   // one dough sound for the ring
		Assert.Equal(60, m3.level.score);   // blockers score nothing
	}

	[Fact]
	public void IceAndALockHoldTheirCandyThroughAMatch()
	{
		StartLevel("level_2");
		Move(8, 2, 8, 3);
		Assert.Equal("r r _", Code(6, 2) + " " + Code(7, 2) + " " + Code(8, 2));   // unlocked and unfrozen, they stay
		Assert.Equal("_ X", Code(6, 1) + " " + Code(7, 1));   // beside the iced candy the match wears the paw print, not the wall
		Assert.Equal(0.5f, Clone("iceFX").particleSystem.startDelay, 3);   // the lock breaks 0.15 s after its shard's shake (0.35 s)
		Assert.Equal(40, m3.level.score);
		Run("wait 0.5");
		Move(6, 5, 6, 4);   // unlocked, it clears with the next run
		Assert.Equal("_ _ _", Code(6, 2) + " " + Code(6, 3) + " " + Code(6, 4));
	}

	[Fact]
	public void ContainersOpenBesideAMatchAndAnIceBombFreezesItsRing()
	{
		StartLevel("level_2");
		Move(5, 6, 5, 7);
		Assert.Equal("_ _ _", Code(3, 5) + " " + Code(4, 5) + " " + Code(3, 7));
		Assert.Equal("y/i _/i _/i r/i y/i y/i g/i r/i", string.Join(" ", new[] { Code(2, 6), Code(3, 6), Code(4, 6), Code(2, 7), Code(4, 7), Code(2, 8), Code(3, 8), Code(4, 8) }));
		Assert.Contains(Host.Objects(), g => g.GetComponent<RotateCandy>() && g.GetComponent<RotateCandy>().enabled);   // the cookie cracks open
		Assert.Contains(Host.Objects(), g => g.GetComponent<GiftBoxAnimation>() && g.GetComponent<GiftBoxAnimation>().enabled);   // the box lifts its lid
		Assert.Equal(Time.time + 0.5f, Host.Sounds.Single(s => s.clip == "pu_snowflake").time, 1);
		Renderer Ice(int x, int y) { return m3.GetMask(P(x, y)).obj.GetComponentInChildren<IceStaggerAppear>().renderer; }
		Assert.False(Ice(2, 8).enabled);
		Run("wait 0.6");   // bottom left first (0.555 s), top right (0.61 s) not yet
		Assert.True(Ice(2, 8).enabled);
		Assert.False(Ice(4, 6).enabled);
		Run("wait 0.4");
		Assert.True(Ice(4, 6).enabled);
		Run("wait 2.5");   // the box's pop (3 s) has played: pieces fall into the frozen cells
		Assert.Equal("_", Code(3, 7));   // under ice nothing moves on
		Assert.NotEqual("_/i", Code(3, 6));
	}

	[Fact]
	public void JellyLosesALayerUnderAMatchAndABoardBombHandsItsSpawnPointUp()
	{
		StartLevel("level_5");
		Move(2, 7, 2, 8);
		Assert.Equal("_ _/j _ o g/E", Code(0, 7) + " " + Code(1, 7) + " " + Code(2, 7) + " " + Code(2, 8) + " " + Code(3, 8));
		Assert.Equal(2, m3.level.jellyCleared);   // one layer and ice jelly cleared; two layers leave one
		Run("wait 0.5");
		Move(8, 2, 8, 3);
		Assert.Equal("r/s # _", Code(8, 0) + " " + Code(8, 1) + " " + Code(8, 2));
		Assert.Contains(m3.spawnPoints, p => p.x == 8 && p.y == 0);
		Assert.NotNull(Host.Find("Match3/modifierModels BoardBombTriggered(Clone)"));   // its burst plays on the board
		Run("wait 1.1");
		Assert.Null(Host.Find("Match3/modifierModels BoardBombTriggered(Clone)"));
		Assert.Equal("r/s # _", Code(8, 0) + " " + Code(8, 1) + " " + Code(8, 2));   // nothing falls past a boundary
	}

	[Fact]
	public void AnIngredientLeavesAtAnExitAndABoardBombPassesItsExitDown()
	{
		StartLevel("level_8");
		Move(2, 8, 3, 8);
		Assert.Equal("Nr _/x", Code(1, 7) + " " + Code(1, 8));
		Run("wait 0.5");   // it fell onto the exit and left as a hit, flying to its goal
		Assert.Equal(80, m3.level.score);
		Assert.DoesNotContain("Nr", Session.Screen());
		Assert.Single(Host.Sounds, s => s.clip == "pu_ingredient_drop");
		Run("wait 1");
		Move(8, 5, 8, 6);
		Assert.Equal("= r/x", Code(8, 7) + " " + Code(8, 8));
		Assert.Contains(m3.exitPoints, p => p.x == 8 && p.y == 8);
		Assert.False(m3.GetMask(P(8, 7)).isExit);
		Run("wait 1.5");
		Assert.NotEqual("_", Code(8, 6));   // pieces fall through the bomb's cell
	}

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
}
