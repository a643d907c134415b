// The start: does the Unity player's part. It makes the scene objects, runs the player loop until "quit", and reads
// typed lines from standard input standing in for taps (Taps). At a terminal, frames run paced to real time and the
// lines are taken between frames; with piped input, frames run as fast as they compute, the game boots to the menu
// first, and a second of game time passes after each command so animations finish.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace DalvatiaPlayer
{
	public static class Program
	{
		public static void Main()
		{
			if (Console.IsInputRedirected)
			{
				if (!Scene.Boot())
					Console.WriteLine("error: the menu did not come up");
				EngineLoop.RunFor(1f);
				string line;
				while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
				{
					if (line.Trim() == "" || line.TrimStart().StartsWith("#"))
						continue;
					Console.WriteLine("> " + line.Trim());
					Print(Taps.Run(line));
					EngineLoop.RunFor(1f);
				}
			}
			else
			{
				EngineLoop.RealTime = true;
				Scene.Create();
				var lines = new BlockingCollection<string>();
				new Thread(() =>
				{
					string typed;
					while ((typed = Console.ReadLine()) != null && typed.Trim() != "quit")
						lines.Add(typed);
					lines.CompleteAdding();
				}) { IsBackground = true }.Start();
				while (!lines.IsCompleted)
				{
					EngineLoop.Frame();
					while (lines.TryTake(out string typed))
						Print(Taps.Run(typed));
				}
			}
			EngineLoop.Quit();
			// The player ends the process, with whatever threads the game still runs.
			Environment.Exit(0);
		}

		static void Print(string text)
		{
			if (text != "")
				Console.WriteLine(text);
		}
	}
}
