/*
 * Runs the platform paths through Runner options. It covers the Android gate that asks for storage
 * permission and checks for an expansion file, achievements shown after an ending with and without
 * sign-in, and the change-user screen on a good or corrupt save. It also boots the arcade build
 * into attract mode, then through its leaderboards and options into a level. Run captures every
 * output line of one run and returns it for the assertions.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Platform services (job 15): the Android expansion-file gate, the achievements screen, the console user change;
// and the arcade menu (job 14).
[Collection("engine")]
public class PlatformTests
{
	static List<string> Run(Runner.Options options, int frames)
	{
		var log = new List<string>();
		var output = Engine.Output;
		Engine.Output = log.Add;
		try
		{
			var runner = new Runner(options);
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
		// An empty obb file is enough for the gate to find it; without one, a download is
		// requested.
		if (file) { Directory.CreateDirectory(Path.Combine(data, "obb")); File.WriteAllText(Path.Combine(data, "obb", "main.1.game.obb"), ""); }
		// The permission answer comes from the options; the script presses the permission button,
		// then the missing-file button.
		var log = Run(new Runner.Options { Data = data, Platform = "Android", Permission = permission, Input = "5 click PermissionButton\n90 click MissingFileButton" }, 120);
		Assert.Contains("[permission] android.permission.READ_EXTERNAL_STORAGE " + permission, log);
		// Denied permission ends in a quit request; the scene is checked only when the run goes
		// on.
		Assert.Equal(outcome == "quit", Engine.QuitRequested);
		if (outcome != "quit") Assert.Equal(outcome, SceneManager.GetActiveScene().name);
		Assert.Equal(!file, log.Contains("[GooglePlayDownloader] expansion file download requested"));
	}

	[Fact]
	public void AchievementsShowWhatTheEndingReportedOnlyWhenSignedIn()
	{
		// Set presets statics before CREDITS starts, so the ending screen opens with ending 1 and
		// car 2.
		var set = new List<string> { "EndingScreen.showEnding=true", "MissionManager.selectedEnding=1", "SelectCar.selectedCar=2" };
		var input = "300 click PlayAgain\n400 click Button_MainMenu\n430 click Button_Achievements";
		var failed = Run(new Runner.Options { Data = TestData.Folder(), Scene = "CREDITS", Set = set, Input = input }, 440);
		// The save map is cleared between the two runs, so the signed-in run does not start from
		// the first run's state.
		LanleLia.Save.SaveMap.DeleteAll();
		var shown = Run(new Runner.Options { Data = TestData.Folder(), Scene = "CREDITS", Set = set, Input = input, SignedIn = true }, 440);
		// The Set line left this static on, so it is switched off again.
		EndingScreen.showEnding = false;
		// The last printed line decides the outcome: an authentication failure when not signed in,
		// the achievement list when signed in.
		Assert.Equal("Authentication failed", failed[failed.Count - 1]);
		// achievement1 and achievement2 must lead the list, alone or followed by more.
		Assert.Matches(@"^\[achievements\] achievement1, achievement2(,|$)", shown[shown.Count - 1]);
	}

	[Theory]
	[InlineData("LanleLiaSave 1\n", "MAINMENU")]
	[InlineData("corrupt\n", "CHANGEUSER")]
	public void ChangeUserLoadsTheSignedInUsersSaveOnCross(string save, string scene)
	{
		var data = TestData.Folder();
		File.WriteAllText(Path.Combine(data, "save.txt"), save);
		// The screen is dumped at frame 3 and Submit is pressed at 5; ten frames cover the scene
		// change.
		var log = Run(new Runner.Options { Data = data, Scene = "CHANGEUSER", Input = "3 screen\n5 button Submit" }, 10);
		Assert.Contains("  ChangeUserCanvas/PressA/ToStart: to start", log);
		Assert.Equal(scene, SceneManager.GetActiveScene().name);
		// The corrupt save stays on CHANGEUSER and prints the save error.
		Assert.Equal(scene == "CHANGEUSER", log.Contains("Errore di salvataggio"));
	}

	[Fact]
	public void ArcadeBootsOnTheSaveAndStartsTheLevelWithTheCarSteppedTo()
	{
		TestData.StartAsANewProcess();
		var data = TestData.Folder();
		// The save holds BOB's score of 61, an unlocked CitroenSM and a mouse sensitivity of 0.3.
		File.WriteAllText(Path.Combine(data, "save.txt"), "LanleLiaSave 1\nint Ending1HS1=61\nstring Ending1HS1Name=BOB\nstring CitroenSM=unlocked\nfloat MouseSensitivity=0.3\n");
		// No input in the 30 s of attract mode: the first board comes up by itself; the stick then steps to the next.
		var input = "30 tap 540 960\n2100 screen\n2101 axis Vertical 1\n2102 axis Vertical 0\n2108 screen\n2110 button Accelerate\n2115 button Accelerate\n"
			+ "2130 select Sensitivity\n2131 move left\n2132 key M\n2150 axis Horizontal 1\n2151 axis Horizontal 0\n2200 button Accelerate\n2500 pause-app";
		var log = Run(new Runner.Options { Data = data, Arcade = true, Input = input }, 2501);
		// 61 shows as 01:01, followed by eight AAA 99:59 rows.
		Assert.Contains("  ArcadeCanvas/Leaderboard/Scores: ENDING A / BOB 01:01 / " + string.Concat(Enumerable.Repeat("AAA 99:59 / ", 8)), log);
		Assert.Contains("  ArcadeCanvas/Leaderboard/Scores: ENDING B / ", log);
		Assert.Equal("LEVEL", SceneManager.GetActiveScene().name);
		// Stepping right reached the CitroenSM, which the save below records as selectedCar 3.
		Assert.Equal((int)CARS.CitroenSM, SelectCar.selectedCar);
		Assert.Subset(File.ReadAllLines(Path.Combine(data, "save.txt")).ToHashSet(), new[] { "int Ending1HS1=61", "string Ending1HS1Name=BOB", "string CitroenSM=unlocked", "int SAVE_playerCar_selectedCar=3" }.ToHashSet());
		// The left move on Sensitivity lowered 0.3 to 0.2.
		Assert.Equal(0.2f, LanleLia.Save.SaveMap.GetFloat("MouseSensitivity"), 4);
		// Key M turned the audio off; the static is reset afterwards for later tests.
		Assert.True(Options.audioIsOff && AudioListener.pause);
		Options.audioIsOff = false;
	}
}
