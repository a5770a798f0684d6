using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A player's public data on the game server, what friends see of each other: the level reached and
/// the best score on each level. It travels as "level=12;scores=1500,2300,...", scores by zero-based
/// level; a part missing or unreadable counts as nothing reached.
/// </summary>
public class FriendPlayerData
{
	public string m_id;
	public int m_level;
	public int[] m_scores;
	
	public FriendPlayerData(string id, int level, int[] scores)
	{
		m_id = id;
		m_level = level;
		m_scores = scores;
	}
	
	/// <summary>Best score on a level (zero-based), 0 when not played.</summary>
	public int GetScore(int level)
	{
		return level >= 0 && level < m_scores.Length ? m_scores[level] : 0;
	}
	
	public static FriendPlayerData Parse(string id, string publicData)
	{
		int level = 0;
		List<int> scores = new List<int>();
		foreach (string part in (publicData ?? string.Empty).Split(';'))
		{
			string[] pair = part.Split('=');
			if (pair.Length != 2) continue;
			if (pair[0] == "level")
				int.TryParse(pair[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out level);
			else if (pair[0] == "scores")
				foreach (string s in pair[1].Split(','))
				{
					int score;
					scores.Add(int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out score) ? score : 0);
				}
		}
		return new FriendPlayerData(id, level, scores.ToArray());
	}
	
	/// <summary>The public data to save: "level=N;scores=...".</summary>
	public string ToPublicData()
	{
		string[] scores = new string[m_scores.Length];
		for (int i = 0; i < m_scores.Length; i++)
			scores[i] = m_scores[i].ToString(CultureInfo.InvariantCulture);
		return "level=" + m_level.ToString(CultureInfo.InvariantCulture) + ";scores=" + string.Join(",", scores);
	}
}
