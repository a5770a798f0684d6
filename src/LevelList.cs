using UnityEngine;

public class LevelList : MonoBehaviour
{
	public TextAsset levelList;
	
	private string[] levelNames;
	
	private bool isSetup = false;
	
	private void Start ()
	{
		if (!isSetup)
			Setup ();
	}// end Start
	
	private void Setup ()
	{
		levelNames = levelList.text.Split ('\n');
		
		for (int i = 0; i < levelNames.Length; i++)
		{
			string[] split = levelNames[i].TrimEnd ('\r').Split (',');
			
			if (split.Length > 1)
			{
				// Takes the second field minus its first character, which is assumed to be a
				// separator space: "3, forest" gives "forest". A line's "\r" (Windows line
				// endings) is dropped first.
				levelNames[i] = split [1].Substring (1, split [1].Length - 1);
			}// end if
			
			else
			{
				Debug.LogWarning ("LevelList: Unable to read level name at " + i);
				levelNames[i] = string.Empty;
			}// end else
		}// end for
		
		isSetup = true;
	}// end Setup
	
	public string GetLevelName (int index)
	{
		if (index < 1)
		{
			Debug.LogWarning ("LevelList: Requesting name of level 1 instead of " + index +
						". Level numbers less than 1 are not valid!");
			index = 1;
		}// end if
		
		// Setup runs lazily, so this works even when called before Start.
		if (!isSetup)
			Setup ();
		
		// Level numbers are 1-based, so level N reads entry N-1. Past the end of the list, or on
		// an empty entry, the "level_N" name is returned.
		if (index - 1 < levelNames.Length)
		{
			if (levelNames [index - 1] != string.Empty)
			{
				return levelNames [index - 1];
			}// end if

			else
			{
				return StrictLevelName (index);
			}// end else
		}// end if

		else
		{
			return StrictLevelName (index);
		}// end else
	}// end GetLevelName
	
	string StrictLevelName (int index)
	{
		return "level_" + index;
	}// end StrictLevelName
}// end Class
