using System.Collections.Generic;
using System.IO;
using GooglePlayGames;
using LanleLia.Online.Trophy;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Platform services (job 15): the Android expansion-file gate, the achievements screen, the console user change;
// and the arcade menu (job 14).
[Collection("engine")]
public class PlatformTests
{
	static List<string> Run(Runner.Options options, int frames, System.Action<Runner> before = null)
	{
		var log = new List<string>();
		var output = Engine.Output;
		Engine.Output = log.Add;
		try
		{
			var runner = new Runner(options);
			Engine.Builders["MAINMENU"] = () => new GameObject("menu");
			before?.Invoke(runner);
			runner.Start();
			runner.RunFrames(frames);
		}
		finally { Engine.Output = output; }
		return log;
	}

	[Theory]
	[InlineData("granted", true, "SPLASH")]
	[InlineData("denied", true, "quit")]
	[InlineData("granted", false, "OBBGATE")]
	public void GateAsksPermissionThenChecksTheExpansionFile(string permission, bool file, string outcome)
	{
		var data = TestData.Folder();
		if (file) { Directory.CreateDirectory(Path.Combine(data, "obb")); File.WriteAllText(Path.Combine(data, "obb", "main.1.game.obb"), ""); }
		var log = Run(new Runner.Options { Data = data, Platform = "Android", Permission = permission, Input = "5 click PermissionButton\n90 click MissingFileButton" }, 120);
		Assert.Contains("[permission] android.permission.READ_EXTERNAL_STORAGE " + permission, log);
		Assert.Equal(outcome == "quit", Engine.QuitRequested);
		if (outcome != "quit") Assert.Equal(outcome, SceneManager.GetActiveScene().name);
		Assert.Equal(!file, log.Contains("[GooglePlayDownloader] expansion file download requested"));
	}

	[Fact]
	public void AchievementsButtonSignsInAndListsWhatTheTrophyManagerReported()
	{
		var log = Run(new Runner.Options { Data = TestData.Folder(), Scene = "CHANGEUSER" }, 1);
		var menu = new GameObject("menu");
		menu.SetActive(false);
		var button = menu.AddComponent<MainMenuManager>();
		var output = Engine.Output;
		Engine.Output = log.Add;
		try
		{
			Social.SignInSucceeds = false;
			button.MainMenu_AchievementsButton();
			Social.SignInSucceeds = true;
			Object.FindObjectOfType<TrophyManager>().UnlockTrophy(7);
			button.MainMenu_AchievementsButton();
		}
		finally { Engine.Output = output; }
		Assert.Contains("Authentication failed", log);
		Assert.Contains("Authentication successful", log);
		Assert.Matches(@"^\[achievements\] .*achievement7", log[log.Count - 1]);
	}

	[Theory]
	[InlineData(true, "MAINMENU")]
	[InlineData(false, "CHANGEUSER")]
	public void ChangeUserGoesToTheMainMenuAfterAGoodLoad(bool saved, string scene)
	{
		var data = TestData.Folder();
		if (saved) File.WriteAllText(Path.Combine(data, "save.txt"), "LanleLiaSave 1\n");
		var log = Run(new Runner.Options { Data = data, Scene = "CHANGEUSER", Input = "3 screen\n5 call LanleLiaManager SaveManager.Load" }, 10);
		Assert.Contains("  ChangeUserCanvas/PressA/ToStart: to start", log);
		Assert.Equal(scene, SceneManager.GetActiveScene().name);
	}
}
