using UnityEngine;

/// <summary>
/// Wraps the text of the TextMesh or BitmapText beside it at word breaks so no line is longer than
/// maxLineLength characters. Reset puts back the text as it was before the last Apply, unless it
/// has been changed since.
/// </summary>
public class AutoWrap : MonoBehaviour
{
	public int maxLineLength = 18;
	
	string unwrapped;
	string wrapped;
	
	public void Apply()
	{
		Apply(true);
	}
	
	/// <summary>
	/// With rebuild, a BitmapText is drawn again at once; otherwise its next RebuildText draws it.
	/// </summary>
	public void Apply(bool rebuild)
	{
		unwrapped = GetText();
		wrapped = Wrap(unwrapped, maxLineLength);
		SetText(wrapped, rebuild);
	}
	
	public void Reset()
	{
		if(wrapped != null && GetText() == wrapped)
		{
			SetText(unwrapped, true);
		}
		wrapped = null;
		unwrapped = null;
	}
	
	string GetText()
	{
		BitmapText bitmapText = GetComponent<BitmapText>();
		if(bitmapText != null)
		{
			return bitmapText.text;
		}
		TextMesh textMesh = GetComponent<TextMesh>();
		return textMesh != null ? textMesh.text : string.Empty;
	}
	
	void SetText(string str, bool rebuild)
	{
		BitmapText bitmapText = GetComponent<BitmapText>();
		if(bitmapText != null)
		{
			bitmapText.text = str;
			if(rebuild)
			{
				bitmapText.RebuildText(true);
			}
			return;
		}
		TextMesh textMesh = GetComponent<TextMesh>();
		if(textMesh != null)
		{
			textMesh.text = str;
		}
	}
	
	/// <summary>
	/// Line breaks already in the text stay; a word longer than a line keeps a line of its own.
	/// </summary>
	static string Wrap(string str, int maxLength)
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();
		string[] lines = str.Split('\n');
		for(int l = 0; l < lines.Length; l++)
		{
			if(l > 0)
			{
				result.Append('\n');
			}
			int lineLength = 0;
			foreach(string word in lines[l].Split(' '))
			{
				if(lineLength > 0 && lineLength + 1 + word.Length > maxLength)
				{
					result.Append('\n');
					lineLength = 0;
				}
				else if(lineLength > 0)
				{
					result.Append(' ');
					lineLength++;
				}
				result.Append(word);
				lineLength += word.Length;
			}
		}
		return result.ToString();
	}
}
