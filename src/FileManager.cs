using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Reads levels from the resource "level_table": one line a level, "name, id, objective, moves,
/// colours, target score, goal, gobstoppers" (objective is score, jelly or ingredients; goal is the
/// jelly cells or the ingredients; lines starting with # are comments).
/// A level may come with its board, the resource named after the level (level_1.txt): nine lines of
/// nine cell codes. A code is a piece, its colour, then the cell's flags after a '/':
///   pieces: nothing, a plain candy of the colour; . a plain candy of a colour that makes no run;
///           _ an empty cell; # off the board; = off the board, pieces fall through it; and Pieces:
///           C colour bomb, M M2 M3 meringue of one to three layers (its colour is the candy under
///           it; without one, or red, nothing is under it), S sugar cube, L liquorice, A marshmallow,
///           P paw print, X metal wall, K locked candy, B board bomb, I ice bomb, F fortune cookie,
///           U costume container, G gobstopper, N ingredient (red, orange or yellow)
///   colours: r o y g b p (red to purple)
///   flags:   j J jelly of one or two layers, e E ice jelly of one or two layers, i ice, s spawn point, x exit
/// e.g. "o" an orange candy, "Ky/j" a locked yellow candy on jelly, "./s" a candy on a spawn point.
/// </summary>
public static class FileManager
{
	public static readonly Dictionary<string, Match3.CandyModifier> Pieces = new Dictionary<string, Match3.CandyModifier> {
		{ "C", Match3.CandyModifier.ColourBomb }, { "M", Match3.CandyModifier.Meringe }, { "M2", Match3.CandyModifier.Meringe2 },
		{ "M3", Match3.CandyModifier.Meringe3 }, { "S", Match3.CandyModifier.SugarCube }, { "L", Match3.CandyModifier.Liquorice },
		{ "A", Match3.CandyModifier.Marshmallow }, { "P", Match3.CandyModifier.PawPrint }, { "X", Match3.CandyModifier.MetalWall },
		{ "K", Match3.CandyModifier.Locked }, { "B", Match3.CandyModifier.BoardBomb }, { "I", Match3.CandyModifier.IceBomb },
		{ "F", Match3.CandyModifier.FortuneCookie }, { "U", Match3.CandyModifier.CostumeContainer },
		{ "G", Match3.CandyModifier.Gobstopper }, { "N", Match3.CandyModifier.Ingredient } };
	/// <summary>The colour codes, Red first.</summary>
	public const string Colours = "roygbp";
	/// <summary>The mask codes in the order of Match3.MaskType ('-' a plain cell, which has none).</summary>
	public const string Masks = "-jJeE#=";
	
	/// <summary>Sets a new cell's candy and mask from its code.</summary>
	public static void ReadCell(string code, Match3.Candy candy, Match3.Mask mask)
	{
		string[] parts = code.Split('/');
		string piece = parts[0].TrimEnd(Colours.ToCharArray());
		if (piece.Length < parts[0].Length)
			candy.type = (Match3.CandyType)(Colours.IndexOf(parts[0][piece.Length]) + 1);
		if (piece == "#" || piece == "=")
			mask.type = (Match3.MaskType)Masks.IndexOf(piece);
		candy.modifier = piece == "" || piece == "." ? Match3.CandyModifier.Normal : piece == "_" || mask.type != Match3.MaskType.Normal ? Match3.CandyModifier.EmptyCell : Pieces[piece];
		if (piece.StartsWith("M") && candy.type == Match3.CandyType.None)
			candy.type = Match3.CandyType.Red;
		foreach (char flag in parts.Length > 1 ? parts[1] : "")
		{
			if (flag == 'i') mask.ice = true;
			else if (flag == 's') mask.isSpawnPoint = true;
			else if (flag == 'x') mask.isExit = true;
			else mask.type = (Match3.MaskType)Masks.IndexOf(flag);
		}
	}

	/// <summary>
	/// Fills data (and, when m3 is given, m3's board, from the level's layout when it has one) with the
	/// level called fileName, and levelID with its id. False, with an error logged, when the table has
	/// no such level.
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
				{
					TextAsset board = Resources.Load(fileName) as TextAsset;
					m3.SetupBoard(data, board != null ? board.text.Trim().Split('\n') : null);
				}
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
