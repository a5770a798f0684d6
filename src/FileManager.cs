using UnityEngine;
using System.Globalization;

/// <summary>
/// Reads levels from the resource "level_table": one line a level, "name, id, objective, moves,
/// colours, target score, goal, gobstoppers" (objective is score, jelly or ingredients; goal is the
/// jelly cells or the ingredients; lines starting with # are comments).
/// </summary>
public static class FileManager
{
	/// <summary>
	/// Fills data (and, when m3 is given, m3's board) with the level called fileName, and levelID with
	/// its id. False, with an error logged, when the table has no such level.
	/// </summary>
	public static bool Load(string fileName, ref Match3 m3, ref LevelData data, out string levelID)
	{
		levelID = string.Empty;
		TextAsset table = Resources.Load("level_table") as TextAsset;
		if (table != null)
		{
			foreach (string line in table.text.Split('\n'))
			{
				string[] f = line.Split(',');
				if (f.Length < 8 || line.StartsWith("#") || f[0].Trim() != fileName)
					continue;
				if (data == null)
					data = new LevelData();
				levelID = f[1].Trim();
				data.objective = (LevelData.Objective)System.Enum.Parse(typeof(LevelData.Objective), f[2].Trim(), true);
				data.nMoves = Number(f[3]);
				data.nColours = Number(f[4]);
				data.nScore3 = Number(f[5]);
				data.nGoal = Number(f[6]);
				data.nGobstoppers = Number(f[7]);
				if (m3 != null)
					m3.SetupBoard(data);
				return true;
			}
		}
		Debug.LogError("FileManager: no level named " + fileName);
		return false;
	}
	
	static int Number(string s)
	{
		return int.Parse(s.Trim(), CultureInfo.InvariantCulture);
	}
}
