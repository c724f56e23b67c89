// The start program's loop: boots the first scene, feeds the input script frame by frame, runs the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class Runner
{
	public class Options
	{
		public string Input = "";
		public int Frames = 3600;
		public string Scene;
		public string Data = "data";
		public bool Debug;
		public string Platform;
		public string Wiki;
	}

	readonly Options m_Options;
	public readonly InputScript Script;

	public Runner(Options options)
	{
		m_Options = options;
		Engine.Reset();
		Scenes.Register();
		Application.persistentDataPath = Path.GetFullPath(options.Data);
		Directory.CreateDirectory(Application.persistentDataPath);
		Application.streamingAssetsPath = Path.Combine(AssetsFolder(), "StreamingAssets");
		Resources.Folder = Path.Combine(AssetsFolder(), "Resources");
		UnityEngine.Debug.debugBuild = options.Debug;
		if (options.Platform != null) Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), options.Platform);
		Scenes.WikiUrl = options.Wiki;
		Script = new InputScript(options.Input);
	}

	// The game's Assets folder: the nearest one up from the working directory, else the one beside the program.
	public static string AssetsFolder()
	{
		foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "Assets", "StreamingAssets"))) return Path.Combine(d.FullName, "Assets");
		return Path.GetFullPath("Assets");
	}

	public void Run()
	{
		Start();
		RunFrames(m_Options.Frames);
	}

	public void Start()
	{
		Engine.LoadNow(m_Options.Scene ?? Engine.BuildOrder[0]);
	}

	// Runs frames until the game quits, the script says quit, or the count is reached. Returns frames run.
	public int RunFrames(int count)
	{
		int run = 0;
		for (; run < count && !Engine.QuitRequested; run++)
		{
			Script.Apply(Time.frameCount + 1);
			if (Engine.QuitRequested) break;
			try { Engine.Frame(); }
			catch (Exception e) { Engine.Report(e); }
		}
		return run;
	}
}
