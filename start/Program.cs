// The start program: plays the engine's part for the game's scripts, headless. See README.md for the options.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		var options = new Runner.Options();
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--input": options.Input = File.ReadAllText(args[++i]); break;
				case "--frames": options.Frames = int.Parse(args[++i]); break;
				case "--scene": options.Scene = args[++i]; break;
				case "--data": options.Data = args[++i]; break;
				case "--debug": options.Debug = true; break;
				case "--platform": options.Platform = args[++i]; break;
				case "--set": options.Set.Add(args[++i]); break;
				case "--permission": options.Permission = args[++i]; break;
				case "--wiki": options.Wiki = args[++i]; break;
				case "--arcade": options.Arcade = true; break;
				case "--signed-in": options.SignedIn = true; break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		var runner = new Runner(options);
		runner.Run();
		return 0;
	}
}
