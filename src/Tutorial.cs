/// <summary>The tutorial the next level shows (set by the map before the level loads).</summary>
public static class Tutorial
{
	public static int tutorialIndex = -1;
}
