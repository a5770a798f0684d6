/// <summary>
/// A level as its file gives it (see FileManager): the goal, the moves allowed, the candy colours,
/// the target score, the goal's amount (jelly cells to clear or ingredients to bring down) and the
/// gobstoppers on the board.
/// </summary>
public class LevelData
{
	public enum Objective { Score, Jelly, Ingredients }
	
	public Objective objective;
	public int nMoves;
	public int nColours = 6;
	public int nScore3;
	public int nGoal;
	public int nGobstoppers;
}
