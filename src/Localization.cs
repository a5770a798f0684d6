using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The game's texts in the six languages of the Languages screen (en, fr, it, de, es, pt). They are
/// read once from the resource "Localization", a tab-separated table: a header line "key" followed by
/// the language prefixes, then one line a key with its text in each language. "\n" in a text stands
/// for a line break. An empty cell falls back to English, and a key the table lacks comes back as the
/// key itself (with one warning), so a missing text shows on screen instead of breaking the popup.
/// The language is switched and saved through PlayerProfile.SetLocalization.
/// </summary>
public static class Localization
{
	/// <summary>The languages offered, English first: it is the fallback for any other.</summary>
	static readonly string[] languages = { "en", "fr", "it", "de", "es", "pt" };
	
	static string currentPrefix = "en";
	static int currentIndex = 0;
	
	// key -> texts in the order of languages; null until the table is first read.
	static Dictionary<string, string[]> table;
	static HashSet<string> reportedKeys = new HashSet<string>();
	
	/// <summary>
	/// The current language ("en", "fr", "it", "de", "es" or "pt"). Setting a language the game does
	/// not offer logs a warning and selects English.
	/// </summary>
	public static string prefix{
		get{
			return currentPrefix;
		}
		set{
			int index = System.Array.IndexOf(languages, value);
			if(index < 0){
				Debug.LogWarning("Localization: unknown language '" + value + "', using en");
				index = 0;
			}
			currentIndex = index;
			currentPrefix = languages[index];
		}
	}
	
	/// <summary>
	/// The text of key in the current language, or in English when that cell is empty. A key the
	/// table does not hold is returned as it is; a null key gives an empty string.
	/// </summary>
	public static string Get(string key){
		if(key == null)
			return string.Empty;
		
		if(table == null)
			ReadTable();
		
		string[] texts;
		if(!table.TryGetValue(key, out texts)){
			if(reportedKeys.Add(key))
				Debug.LogWarning("Localization: no text for key '" + key + "'");
			return key;
		}
		
		string text = texts[currentIndex];
		if(string.IsNullOrEmpty(text))
			text = texts[0];
		return text;
	}
	
	/// <summary>
	/// A countdown as two-digit fields separated by colons: parts 2 gives "MM:SS" (the lives timer),
	/// parts 3 gives "HH:MM:SS" (the clue timer), parts 1 only seconds. The first field holds the whole
	/// rest, so 90 minutes with two parts reads "90:00". Seconds are cut, not rounded, and a span that
	/// has already run out (negative) reads as all zeros.
	/// </summary>
	public static string Get(System.TimeSpan remaining, int parts){
		long seconds = (long)remaining.TotalSeconds;
		if(seconds < 0)
			seconds = 0;
		
		switch(parts){
		case 1:
			return Pad(seconds);
		case 2:
			return Pad(seconds / 60) + ":" + Pad(seconds % 60);
		default:
			if(parts > 3)
				Debug.LogWarning("Localization: a countdown has at most 3 parts, not " + parts);
			return Pad(seconds / 3600) + ":" + Pad(seconds / 60 % 60) + ":" + Pad(seconds % 60);
		}
	}
	
	/// <summary>
	/// A whole number with its thousands grouped the way the current language writes them: "1,250" in
	/// English, "1 250" in French, "1.250" in Italian, German, Spanish and Portuguese.
	/// </summary>
	public static string Get(int number){
		string separator;
		switch(currentPrefix){
		case "en": separator = ","; break;
		case "fr": separator = " "; break;
		default: separator = "."; break;
		}
		
		// long, so that the sign can be dropped from int.MinValue too.
		long value = number;
		string digits = (value < 0 ? -value : value).ToString(CultureInfo.InvariantCulture);
		
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		if(value < 0)
			result.Append('-');
		for(int i = 0; i < digits.Length; i++){
			if(i > 0 && (digits.Length - i) % 3 == 0)
				result.Append(separator);
			result.Append(digits[i]);
		}
		return result.ToString();
	}
	
	static string Pad(long n){
		return n.ToString("00", CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// Reads the table. Lines that are empty or start with '#' are skipped; a language missing from the
	/// header, or a line shorter than the header, leaves those cells empty (so English is shown).
	/// Without the resource every key comes back as itself.
	/// </summary>
	static void ReadTable(){
		table = new Dictionary<string, string[]>();
		
		TextAsset asset = Resources.Load("Localization") as TextAsset;
		if(asset == null){
			Debug.LogError("Localization: the resource Localization is missing");
			return;
		}
		
		string[] lines = asset.text.Split('\n');
		int[] columnOf = null;
		
		for(int i = 0; i < lines.Length; i++){
			string line = lines[i].TrimEnd('\r');
			if(line.Length == 0 || line[0] == '#')
				continue;
			
			string[] cells = line.Split('\t');
			
			// The header names the column of each language.
			if(columnOf == null){
				columnOf = new int[languages.Length];
				for(int l = 0; l < languages.Length; l++){
					columnOf[l] = System.Array.IndexOf(cells, languages[l]);
					if(columnOf[l] < 1)
						Debug.LogWarning("Localization: the table has no column for " + languages[l]);
				}
				continue;
			}
			
			string[] texts = new string[languages.Length];
			for(int l = 0; l < languages.Length; l++){
				int c = columnOf[l];
				texts[l] = c > 0 && c < cells.Length ? cells[c].Replace("\\n", "\n") : string.Empty;
			}
			
			if(table.ContainsKey(cells[0]))
				Debug.LogWarning("Localization: key '" + cells[0] + "' is in the table twice; the last one is used");
			table[cells[0]] = texts;
		}
	}
}
