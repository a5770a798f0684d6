using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The level's 9x9 board: a candy and a mask (the cell under it: jelly, ice, boundary, spawn and exit
/// flags) per cell, index (0,0) at the top left with y growing downwards, and the models built for
/// them from the inspector prefabs. FileManager fills the board when the level loads. The player
/// swaps two neighbouring pieces; runs of three clear, the board refills from its spawn points and
/// clears the runs that makes. The rules that hit cells (DestroyCandy and its blasts) are in Match3.Destruction.cs.
/// </summary>
public partial class Match3 : MonoBehaviour {
	
	public class Int2 {
		public int x;
		public int y;
		public Int2(int x, int y) { this.x = x; this.y = y; }
	}
	
	public enum CandyModifier { None, EmptyCell, Normal, VStriped, HStriped, Wrapped, ColourBomb, Marshmallow, MarshmallowTriggered, PawPrint, Meringe, Meringe2, Meringe3, SugarCube, MetalWall, Liquorice, BoardBomb, BoardBombTriggered, Locked, IceBomb, IceBombTriggered, FortuneCookie, CostumeContainer, Gobstopper, Ingredient, Egg, Collectable, Collectable2 }
	
	public enum CandyType { None, Red, Orange, Yellow, Green, Blue, Purple }
	
	/// <summary>Normal is a plain cell; the two boundaries are off the board (BoundaryFallThrough lets pieces fall through).</summary>
	public enum MaskType { Normal, Jelly1, Jelly2, IceJelly1, IceJelly2, Boundary, BoundaryFallThrough }
	
	// Lower-case names, as Match3.Destruction.cs calls them.
#pragma warning disable CS8981
	public delegate bool redel(Int2 pos);
	public delegate void del(Int2 pos);
#pragma warning restore CS8981
	
	/// <summary>What sits in a cell. deathDelay is how long after the hit its pop plays.</summary>
	public class Candy {
		public CandyModifier modifier;
		public CandyType type;
		public bool matchNearby, blastNearby, destroyThis, destroySpecial;
		public float deathDelay;
		public float score;
		public GameObject obj;
	}
	
	/// <summary>The cell itself: its type, its ice, and how pieces enter, leave and travel through it.</summary>
	public class Mask {
		public MaskType type;
		public bool ice;
		public GameObject obj;
		public bool isSpawnPoint, canSpawnIngredients, canSpawnGobstoppers, canSpawnGobstoppers100, canSpawnCookies, canSpawnEggs, canSpawnBombs;
		public bool isExit;
		public bool isPortalAbove, isPortalBelow;
		public Int2 portalAbove, portalBelow;
	}
	
	const int SIZE = 9;
	
	public LevelStateMachine level;
	/// <summary>Width of a cell in world units; the board is centred on this object.</summary>
	public float cellSize = 0.11f;
	/// <summary>Score of each candy the board is filled with.</summary>
	public float candyScore = 20f;
	
	// Models: one per colour for plain candies, one per modifier for the rest, one per mask type,
	// the ice laid over a frozen cell, and the score that floats up from a cleared candy.
	public GameObject[] candyModels;
	public GameObject[] modifierModels;
	public GameObject[] maskModels;
	public GameObject iceModel;
	public GameObject floatingScore;
	
	// Effects.
	public GameObject trailFX;
	public GameObject cookieFX;
	public GameObject cookieFX2;
	public GameObject cookieFX3;
	public GameObject iceFX;
	public GameObject eggFX;
	public GameObject candyDestroyer;
	
	/// <summary>Set for a board played without models or effects (a simulated move).</summary>
	public bool isBot;
	public bool dontDestroyThings;
	
	public List<Int2> spawnPoints = new List<Int2>();
	public List<Int2> exitPoints = new List<Int2>();
	
	Candy[,] candies;
	Mask[,] masks;
	int nColours;
	// The cell the player pressed on, until the release; and whether the board is still clearing and refilling.
	Int2 pressedCell;
	bool settling;
	
	// The highlight on the candy the player holds; the pop of a candy takes it away.
	GameObject selectedCandyModel;
	bool isMoveHuman;
	bool wasChocolateCleared;
	Int2 colourBombPos = new Int2(4, 4);
	float targetScore;
	float nextMoveAt;
	float nextArrayCheck;
	float lastBoardRedraw = -1f;
	
	float SFXnextDough;
	float SFXdurationDough = 0.15f;
	float SFXnextSnowflake;
	float SFXnextIngredientDrop;
	float SFXdurationIngredientDrop = 0.5f;
	
	void Start() {
		LevelStateMachine.firstMoveMade = false;
		LevelData levelData = new LevelData();
		Match3 m3 = this;
		string levelID;
		FileManager.Load(LevelStateMachine.levelFileName, ref m3, ref levelData, out levelID);
	}
	
	/// <summary>
	/// Fills the board for a level: from its layout (nine rows of cell codes, see FileManager) when it
	/// has one; else candies of the level's colours, the top row as spawn points, and the level's goal
	/// laid out: jelly from the bottom row up, ingredients on the top row with the bottom row as exits,
	/// gobstoppers in the middle row. Plain candies without a colour are dealt one that makes no run of
	/// three. Then every model is built.
	/// </summary>
	public void SetupBoard(LevelData data, string[] layout = null) {
		candies = new Candy[SIZE, SIZE];
		masks = new Mask[SIZE, SIZE];
		nColours = data.nColours;
		spawnPoints.Clear();
		exitPoints.Clear();
		targetScore = 0f;
		for (int y = 0; y < SIZE; y++) {
			string[] row = layout != null ? layout[y].Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries) : null;
			for (int x = 0; x < SIZE; x++) {
				Mask mask = new Mask();
				Candy candy = new Candy();
				candy.score = candyScore;
				if (row != null) {
					FileManager.ReadCell(row[x], candy, mask);
				} else {
					mask.type = (8 - y) * SIZE + x < data.nGoal && data.objective == LevelData.Objective.Jelly ? MaskType.Jelly1 : MaskType.Normal;
					mask.isSpawnPoint = y == 0;
					mask.canSpawnIngredients = y == 0 && data.objective == LevelData.Objective.Ingredients;
					mask.isExit = y == SIZE - 1 && data.objective == LevelData.Objective.Ingredients;
					candy.modifier = CandyModifier.Normal;
				}
				if (mask.isSpawnPoint) spawnPoints.Add(new Int2(x, y));
				if (mask.isExit) exitPoints.Add(new Int2(x, y));
				masks[x, y] = mask;
				candies[x, y] = candy;
			}
		}
		if (layout == null && data.objective == LevelData.Objective.Ingredients) {
			for (int i = 0; i < data.nGoal && i < 3; i++) {
				candies[2 + 2 * i, 0].modifier = CandyModifier.Ingredient;
				candies[2 + 2 * i, 0].type = (CandyType)(i + 1);
			}
		}
		for (int i = 0; layout == null && i < data.nGobstoppers && i < 4; i++) {
			candies[1 + 2 * i, 4].modifier = CandyModifier.Gobstopper;
		}
		for (int y = 0; y < SIZE; y++) {
			for (int x = 0; x < SIZE; x++) {
				Candy candy = candies[x, y];
				if (candy.type == CandyType.None && (candy.modifier == CandyModifier.Normal || candy.modifier == CandyModifier.Gobstopper)) {
					do candy.type = (CandyType)Random.Range(1, nColours + 1);
					while (InRun(new Int2(x, y)));
				}
				CreateMaskModel(new Int2(x, y));
				CreateCandyModel(new Int2(x, y), 0f);
			}
		}
	}
	
	void Update() {
		if (candies == null) return;
		if (Input.GetMouseButtonDown(0)) pressedCell = WorldToIndex(Camera.main.ScreenToWorldPoint(Input.mousePosition));
		if (Input.GetMouseButtonUp(0) && pressedCell != null) {
			Int2 to = WorldToIndex(Camera.main.ScreenToWorldPoint(Input.mousePosition));
			if (Time.time >= nextMoveAt && !settling && Mathf.Abs(to.x - pressedCell.x) + Mathf.Abs(to.y - pressedCell.y) == 1 && IsValidIndex(pressedCell) && IsValidIndex(to)) {
				Move(pressedCell, to);
			}
			pressedCell = null;
		}
		if (settling && Time.time >= nextArrayCheck) Settle();
	}
	
	/// <summary>
	/// The player's move of the piece at a onto b: the two swap. A colour bomb swapped with a candy
	/// clears every cell of that candy's colour; otherwise the swap must make a run, or it is swapped back.
	/// </summary>
	void Move(Int2 a, Int2 b) {
		if (!CanMove(a) || !CanMove(b)) return;
		Swap(a, b);
		Int2 bomb = GetCandy(a).modifier == CandyModifier.ColourBomb ? a : GetCandy(b).modifier == CandyModifier.ColourBomb ? b : null;
		CandyType colour = bomb != null && CanMatch(bomb == a ? b : a) ? GetCandy(bomb == a ? b : a).type : CandyType.None;
		if (colour != CandyType.None) {
			colourBombPos = bomb;
			ArrayFcn(delegate(Int2 pos) {
				if (GetCandy(pos).type == colour || pos.x == bomb.x && pos.y == bomb.y) GetCandy(pos).destroySpecial = DestroyAll(pos);
			});
		} else if (!MarkRuns()) {
			Swap(a, b);
			return;
		}
		LevelStateMachine.firstMoveMade = true;
		ApplyHits();
	}
	
	/// <summary>Marks every candy in a run of three or more for removal, and its neighbours as next to a match; false when there is no run.</summary>
	bool MarkRuns() {
		List<Int2> run = new List<Int2>();
		ArrayFcn(delegate(Int2 pos) { if (InRun(pos)) run.Add(pos); });
		foreach (Int2 pos in run) {
			GetCandy(pos).destroyThis = true;
			MarkNearbyCells(pos);
		}
		return run.Count > 0;
	}
	
	/// <summary>
	/// Applies the marked hits and their blasts, then wears down what stands next to a match and no
	/// blast has hit (the containers, and blockers beside an iced candy, which blasts nothing), so each
	/// piece takes one hit. Flags and death delays are reset, and the board settles after the last pop.
	/// </summary>
	void ApplyHits() {
		SearchAndTrigger();
		ArrayFcn(delegate(Int2 pos) {
			Candy candy = GetCandy(pos);
			if (candy.matchNearby && IsDestroyedByNearbyMatch(pos) && !(candy.blastNearby && IsDestroyedByNearbyBlast(pos))) candy.destroyThis = true;
		});
		SearchAndTrigger();
		float lastPop = 0f;
		ArrayFcn(delegate(Int2 pos) {
			Candy candy = GetCandy(pos);
			lastPop = Mathf.Max(lastPop, candy.deathDelay);
			candy.matchNearby = candy.blastNearby = false;
			candy.deathDelay = 0f;
		});
		SetNextArrayCheck(Time.time + 0.1f + lastPop);
		settling = true;
	}
	
	/// <summary>
	/// Once the pops and falls are over: the board refills; when it is full, an ingredient on an exit
	/// leaves the board and new runs clear, without a move; when nothing is left to do the board is still.
	/// </summary>
	void Settle() {
		int steps = Refill();
		if (steps > 0) {
			SetNextArrayCheck(Time.time + 0.1f * steps);
			return;
		}
		bool exit = false;
		foreach (Int2 pos in exitPoints) {
			if (GetMask(pos).isExit && GetCandy(pos).modifier == CandyModifier.Ingredient) GetCandy(pos).destroyThis = exit = true;
		}
		if (MarkRuns() || exit) ApplyHits();
		else settling = false;
	}
	
	/// <summary>
	/// Lets the pieces fall a cell a step into the empty cells below them (through fall-through cells,
	/// never past a boundary) and brings new plain candies of the level's colours in at the spawn
	/// points, until nothing moves. Returns the steps taken (a cell takes 0.1 s).
	/// </summary>
	int Refill() {
		int steps = 0;
		for (bool moved = true; moved; ) {
			moved = false;
			for (int y = SIZE - 1; y > 0; y--) {
				for (int x = 0; x < SIZE; x++) {
					Int2 to = new Int2(x, y), from = new Int2(x, y - 1);
					if (IsBoundary(to) || GetCandy(to).modifier != CandyModifier.EmptyCell) continue;
					while (IsValidIndex(from) && GetMask(from).type == MaskType.BoundaryFallThrough) from.y--;
					if (IsValidIndex(from) && CanMove(from)) {
						Swap(from, to);
						moved = true;
					}
				}
			}
			foreach (Int2 pos in spawnPoints) {
				Candy candy = GetCandy(pos);
				if (!GetMask(pos).isSpawnPoint || IsBoundary(pos) || candy.modifier != CandyModifier.EmptyCell) continue;
				candy.modifier = CandyModifier.Normal;
				candy.type = (CandyType)Random.Range(1, nColours + 1);
				candy.score = candyScore;
				CreateCandyModel(pos, 0f);
				if (candy.obj) candy.obj.transform.position = IndexToWorld(new Int2(pos.x, pos.y - 1));
				Place(pos);
				moved = true;
			}
			if (moved) steps++;
		}
		return steps;
	}
	
	/// <summary>Exchanges what stands in two cells; each model travels to its new cell.</summary>
	void Swap(Int2 a, Int2 b) {
		Candy candy = candies[a.x, a.y];
		candies[a.x, a.y] = candies[b.x, b.y];
		candies[b.x, b.y] = candy;
		Place(a);
		Place(b);
	}
	
	/// <summary>Sends the model of what stands at pos on to that cell, and names it after it.</summary>
	void Place(Int2 pos) {
		GameObject obj = GetCandy(pos).obj;
		if (!obj) return;
		obj.name = "candy " + pos.x + "," + pos.y;
		obj.GetComponent<TranslateCandy>().waypoints.Add(IndexToWorld(pos));
	}
	
	/// <summary>Whether pos is in a row or column of three or more candies of its colour that can match.</summary>
	bool InRun(Int2 pos) {
		return CanMatch(pos) && (RunLength(pos, 1, 0) >= 3 || RunLength(pos, 0, 1) >= 3);
	}
	
	int RunLength(Int2 pos, int dx, int dy) {
		int length = 1;
		for (int side = -1; side <= 1; side += 2) {
			Int2 cell = new Int2(pos.x + side * dx, pos.y + side * dy);
			for (; IsValidIndex(cell) && CanMatch(cell) && GetCandy(cell).type == GetCandy(pos).type; cell = new Int2(cell.x + side * dx, cell.y + side * dy)) length++;
		}
		return length;
	}
	
	/// <summary>Plain, striped and wrapped candies match, and a locked candy (the match unlocks it).</summary>
	bool CanMatch(Int2 pos) {
		switch (GetCandy(pos).modifier) {
			case CandyModifier.None:
			case CandyModifier.Normal:
			case CandyModifier.VStriped:
			case CandyModifier.HStriped:
			case CandyModifier.Wrapped:
			case CandyModifier.Locked:
				return GetCandy(pos).type != CandyType.None && !IsBoundary(pos);
		}
		return false;
	}
	
	/// <summary>What the player can swap and what falls: candies and the pieces that travel (bombs, ingredients, gobstoppers, eggs, collectables), unless iced or locked.</summary>
	bool CanMove(Int2 pos) {
		switch (GetCandy(pos).modifier) {
			case CandyModifier.ColourBomb:
			case CandyModifier.Gobstopper:
			case CandyModifier.Ingredient:
			case CandyModifier.Egg:
			case CandyModifier.Collectable:
			case CandyModifier.Collectable2:
				return !IsIce(pos) && !IsBoundary(pos);
		}
		return CanMatch(pos) && GetCandy(pos).modifier != CandyModifier.Locked && !IsIce(pos);
	}
	
	/// <summary>Whether the board has been filled (a level that failed to load has none).</summary>
	public bool HasBoard {
		get { return candies != null; }
	}
	
	public Vector3 IndexToWorld(Int2 pos) {
		Vector3 centre = transform.position;
		return new Vector3(centre.x + (pos.x - SIZE / 2) * cellSize, centre.y - (pos.y - SIZE / 2) * cellSize, centre.z);
	}
	
	/// <summary>The cell nearest to a world point; points off the board give indexes outside 0..8.</summary>
	public Int2 WorldToIndex(Vector3 world) {
		Vector3 centre = transform.position;
		return new Int2(Mathf.RoundToInt((world.x - centre.x) / cellSize) + SIZE / 2, SIZE / 2 - Mathf.RoundToInt((world.y - centre.y) / cellSize));
	}
	
	public bool IsValidIndex(Int2 pos) {
		return pos.x >= 0 && pos.x < SIZE && pos.y >= 0 && pos.y < SIZE;
	}
	
	public Candy GetCandy(Int2 pos) {
		return candies[pos.x, pos.y];
	}
	
	public Mask GetMask(Int2 pos) {
		return masks[pos.x, pos.y];
	}
	
	public bool IsIce(Int2 pos) {
		return IsValidIndex(pos) && GetMask(pos).ice;
	}
	
	bool IsBoundary(Int2 pos) {
		return GetMask(pos).type == MaskType.Boundary || GetMask(pos).type == MaskType.BoundaryFallThrough;
	}
	
	/// <summary>Cells no hit removes: off the board, empty, metal walls, and bombs already set off (they wait for their blast).</summary>
	bool IsInvincible(Int2 pos) {
		switch (GetCandy(pos).modifier) {
			case CandyModifier.EmptyCell:
			case CandyModifier.MetalWall:
			case CandyModifier.BoardBombTriggered:
			case CandyModifier.IceBombTriggered:
				return true;
		}
		return IsBoundary(pos);
	}
	
	/// <summary>
	/// Blockers worn down by a candy popping next to them. None of them sets off its own neighbours
	/// (DestructionTriggersNearbyCandies is false for each), so a blast reaches one ring only.
	/// </summary>
	bool IsDestroyedByNearbyBlast(Int2 pos) {
		switch (GetCandy(pos).modifier) {
			case CandyModifier.PawPrint:
			case CandyModifier.Meringe:
			case CandyModifier.Meringe2:
			case CandyModifier.Meringe3:
			case CandyModifier.SugarCube:
			case CandyModifier.Liquorice:
			case CandyModifier.Marshmallow:
			case CandyModifier.BoardBomb:
			case CandyModifier.IceBomb:
				return true;
		}
		return false;
	}
	
	/// <summary>What a match next to it wears down: the blockers above, and the containers, which open.</summary>
	bool IsDestroyedByNearbyMatch(Int2 pos) {
		CandyModifier modifier = GetCandy(pos).modifier;
		return IsDestroyedByNearbyBlast(pos) || modifier == CandyModifier.FortuneCookie || modifier == CandyModifier.CostumeContainer;
	}
	
	/// <summary>Whether a special candy's hit reaches what is at pos: anything on the board but empty cells and metal walls.</summary>
	bool DestroyedBySpecialCandy(Int2 pos) {
		CandyModifier modifier = GetCandy(pos).modifier;
		return !IsBoundary(pos) && modifier != CandyModifier.EmptyCell && modifier != CandyModifier.MetalWall;
	}
	
	void Freeze(Int2 pos) {
		GetMask(pos).ice = true;
		CreateMaskModel(pos);
	}
	
	void UnFreeze(Int2 pos) {
		GetMask(pos).ice = false;
		CreateMaskModel(pos);
	}
	
	/// <summary>Takes one jelly layer off pos. A cell cleared of jelly is reported to the level, and the next move waits for the pop of origin, the cell the hit came from.</summary>
	void RemoveJellyAt(Int2 pos, Int2 origin) {
		Mask mask = GetMask(pos);
		switch (mask.type) {
			case MaskType.Jelly2: mask.type = MaskType.Jelly1; break;
			case MaskType.IceJelly2: mask.type = MaskType.IceJelly1; break;
			case MaskType.Jelly1:
			case MaskType.IceJelly1: mask.type = MaskType.Normal; break;
			default: return;
		}
		CreateMaskModel(pos);
		if (mask.type == MaskType.Normal) {
			SetNextMoveToAt(Time.time + GetCandy(origin).deathDelay);
			level.JellyCleared(pos);
		}
	}
	
	/// <summary>The fortune cookie wobbles while it cracks open.</summary>
	void FortuneCookieOpened(Int2 pos) {
		RotateCandy wobble = GetCandy(pos).obj ? GetCandy(pos).obj.GetComponentInChildren<RotateCandy>() : null;
		if (wobble) wobble.Play();
	}
	
	/// <summary>The costume box lifts its lid.</summary>
	void CostumeContainerOpened(Int2 pos) {
		GiftBoxAnimation box = GetCandy(pos).obj ? GetCandy(pos).obj.GetComponentInChildren<GiftBoxAnimation>() : null;
		if (box) box.Play();
	}
	
	/// <summary>One pass of the trigger search on a cell: a bomb that was set off blasts, a candy marked for removal is hit. True when something happened.</summary>
	bool TriggerCandies(Int2 pos) {
		Candy candy = GetCandy(pos);
		switch (candy.modifier) {
			case CandyModifier.BoardBombTriggered:
				BoardBombBlast(pos);
				CreateMaskModel(pos);
				CreateCandyModel(pos, 0f);
				return true;
			case CandyModifier.IceBombTriggered:
				IceBombBlast(pos);
				candy.type = CandyType.None;
				candy.modifier = CandyModifier.EmptyCell;
				CreateCandyModel(pos, 0f);
				return true;
		}
		if (candy.destroyThis) {
			DestroyCandy(pos);
			return true;
		}
		return false;
	}
	
	/// <summary>Runs fcn on every cell; true when any call returned true.</summary>
	bool ReArrayFcn(redel fcn) {
		bool result = false;
		for (int y = 0; y < SIZE; y++) {
			for (int x = 0; x < SIZE; x++) {
				if (fcn(new Int2(x, y))) result = true;
			}
		}
		return result;
	}
	
	void ArrayFcn(del fcn) {
		for (int y = 0; y < SIZE; y++) {
			for (int x = 0; x < SIZE; x++) {
				fcn(new Int2(x, y));
			}
		}
	}
	
	/// <summary>Rebuilds the cell's model: the mask's own model, with the ice laid over it when frozen.</summary>
	void CreateMaskModel(Int2 pos) {
		if (isBot) return;
		Mask mask = GetMask(pos);
		if (mask.obj) Object.Destroy(mask.obj);
		mask.obj = new GameObject("mask " + pos.x + "," + pos.y);
		mask.obj.transform.parent = transform;
		Vector3 p = IndexToWorld(pos);
		mask.obj.transform.position = new Vector3(p.x, p.y, p.z + 0.1f);
		int index = (int)mask.type;
		if (maskModels != null && index < maskModels.Length && maskModels[index]) {
			Child(mask.obj, maskModels[index], 0f);
		}
		if (mask.ice && iceModel) {
			Child(mask.obj, iceModel, -0.3f);
		}
	}
	
	/// <summary>
	/// Rebuilds the candy's model: a holder that moves it (TranslateCandy) with the model for its
	/// colour or modifier as child 0. The old model stays for delay seconds. Cells off the board and
	/// empty cells get a holder with no model.
	/// </summary>
	void CreateCandyModel(Int2 pos, float delay) {
		if (isBot) return;
		Candy candy = GetCandy(pos);
		if (candy.obj) Object.Destroy(candy.obj, delay);
		candy.obj = new GameObject("candy " + pos.x + "," + pos.y, typeof(TranslateCandy));
		candy.obj.transform.parent = transform;
		candy.obj.transform.position = IndexToWorld(pos);
		GameObject prefab = null;
		if (IsBoundary(pos)) {
			prefab = null;
		} else if (candy.modifier == CandyModifier.None || candy.modifier == CandyModifier.Normal) {
			int colour = TypeToIndex(candy.type);
			if (candyModels != null && colour >= 0 && colour < candyModels.Length) prefab = candyModels[colour];
		} else if (modifierModels != null && (int)candy.modifier < modifierModels.Length) {
			prefab = modifierModels[(int)candy.modifier];
		}
		if (prefab) {
			GameObject model = Child(candy.obj, prefab, 0f);
			GobstopperAnimation gobstopper = model.GetComponent<GobstopperAnimation>();
			if (gobstopper) gobstopper.targetColour = CandyColour(candy.type);
		}
	}
	
	GameObject Child(GameObject parent, GameObject prefab, float z) {
		Vector3 p = parent.transform.position;
		GameObject child = Object.Instantiate(prefab, new Vector3(p.x, p.y, p.z + z), Quaternion.identity) as GameObject;
		child.transform.parent = parent.transform;
		return child;
	}
	
	/// <summary>The score of a cleared candy, in its colour, floats up from the cell once its pop plays (after delay).</summary>
	void CreateFloatingScore(Int2 pos, int score, CandyType type, float delay) {
		if (isBot || !floatingScore) return;
		Vector3 p = IndexToWorld(pos);
		GameObject label = Object.Instantiate(floatingScore, new Vector3(p.x, p.y, p.z - 0.5f), Quaternion.identity) as GameObject;
		TextMesh text = label.GetComponent<TextMesh>();
		if (text) {
			text.text = "" + score;
			text.color = CandyColour(type);
		}
		label.SetActive(false);
		StartCoroutine(ShowFloatingScore(label.GetComponent<FloatingScore>(), delay));
	}
	
	IEnumerator ShowFloatingScore(FloatingScore score, float delay) {
		yield return new WaitForSeconds(delay);
		if (score) score.Play();
	}
	
	/// <summary>Red is 0 through Purple 5; None is -1.</summary>
	int TypeToIndex(CandyType type) {
		return (int)type - 1;
	}
	
	/// <summary>The colour a candy type is drawn in; red for any other.</summary>
	static Color CandyColour(CandyType type) {
		switch (type) {
			case CandyType.Orange: return new Color(0.9411765f, 0.60784316f, 0.0627451f, 1);
			case CandyType.Yellow: return new Color(0.96862745f, 0.9372549f, 0.19215687f, 1);
			case CandyType.Green: return new Color(0.07058824f, 0.7294118f, 0.043137256f, 1);
			case CandyType.Blue: return new Color(0.18431373f, 0.4745098f, 1, 1);
			case CandyType.Purple: return new Color(0.85490197f, 0.46666667f, 1, 1);
		}
		return new Color(1, 0.12156863f, 0.15294118f, 1);
	}
	
	/// <summary>No move is taken before time t; a later call can only push it back, never bring it forward.</summary>
	void SetNextMoveToAt(float t) {
		nextMoveAt = Mathf.Max(nextMoveAt, t);
	}
	
	/// <summary>The board is not checked for matches before time t (pushed back only, as the next move).</summary>
	void SetNextArrayCheck(float t) {
		nextArrayCheck = Mathf.Max(nextArrayCheck, t);
	}
}
