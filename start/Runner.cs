// The start program's loop: boots the first scene, feeds the input script frame by frame, runs the player loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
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
		public string Platform = "IPhonePlayer";
		public string Permission = "granted";
		// `Type.field=value`: a static field of the game's code, as an earlier scene would have left it.
		public List<string> Set = new List<string>();
		public string Wiki;
		// The arcade build: its MAINMENU is the arcade menu.
		public bool Arcade;
		// Whether the platform's sign-in succeeds when the game asks for it.
		public bool SignedIn;
	}

	readonly Options m_Options;
	public readonly InputScript Script;

	public Runner(Options options)
	{
		m_Options = options;
		Engine.Reset();
		Scenes.Register();
		if (options.Arcade) Engine.Builders["MAINMENU"] = Engine.Builders["ARCADEMENU"];
		Application.persistentDataPath = Path.GetFullPath(options.Data);
		Directory.CreateDirectory(Application.persistentDataPath);
		Application.streamingAssetsPath = Path.Combine(AssetsFolder(), "StreamingAssets");
		Resources.Folder = Path.Combine(AssetsFolder(), "Resources");
		UnityEngine.Debug.debugBuild = options.Debug;
		Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), options.Platform);
		AndroidPermissionsManager.UserGrants = options.Permission == "granted";
		AndroidPermissionsManager.Granted.Clear();
		Social.SignInSucceeds = options.SignedIn;
		GooglePlayGames.PlayGamesPlatform.Reported.Clear();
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
		foreach (var s in m_Options.Set)
		{
			int eq = s.IndexOf('='), dot = s.LastIndexOf('.', eq);
			var f = typeof(MissionManager).Assembly.GetType(s.Substring(0, dot), true).GetField(s.Substring(dot + 1, eq - dot - 1), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			f.SetValue(null, Convert.ChangeType(s.Substring(eq + 1), f.FieldType, CultureInfo.InvariantCulture));
		}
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
