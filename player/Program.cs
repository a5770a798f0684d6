using System;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// dotnet run --project player -- [--data DIR] [--log] [SCENE]
	/// Starts SCENE (default: map, the game's first scene) and reads commands from standard input.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = null, scene = "map";
			bool log = false;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
				else if (args[i] == "--log") log = true;
				else scene = args[i];
			}
			Session session = new Session(data);
			session.ShowLog = log;
			if (!session.Start(scene))
			{
				Console.Error.WriteLine("no scene named " + scene + "; the scenes it can load: " + string.Join(", ", Host.SceneNames));
				return 2;
			}
			Console.Write(session.Screen());
			string line;
			while (!session.Quit && (line = Console.ReadLine()) != null)
			{
				Console.WriteLine("> " + line);
				Console.Write(session.Execute(line));
			}
			return 0;
		}
	}
}
