/*
 * Plays the pause menu and the save system through whole runs. Pausing freezes time and the car,
 * and resuming restarts both and stores the music option. Quitting from a level saves it, and
 * Continue restores the same state. A save-point start brings its topics, and a save during its
 * arrival stores the level time. Trip writes a save, clears SaveMap and the menu status, sends
 * output to its log and drives from boot to the chosen page's level. LevelState snapshots the
 * fields that are compared before quitting and after continuing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanleLia.Save;
using UnityEngine;
using Xunit;

// Jobs 8 and 9: the pause menu stops and restarts time; quitting from it saves the level and the menu's continue
// restores it; a start-point save point from the menu starts with its topics.
[Collection("engine")]
public class PauseSaveTests
{
	// A run from boot on a save with these lines, to the level of start page `page` (1 Roma, 2 Civitavecchia, 3 Bracciano, ...).
	class Trip : IDisposable
	{
		public readonly List<string> Log = new List<string>();
		/// <summary>
		/// Taken when the Trip is built, so Dispose can restore the previous output.
		/// </summary>
		readonly Action<string> m_Output = Engine.Output;
		public readonly Runner Runner;

		public Trip(int page, params string[] save)
		{
			var dir = TestData.Folder();
			File.WriteAllLines(Path.Combine(dir, "save.txt"), new[] { "LanleLiaSave 1", "bool tutorialPlayed=true" }.Concat(save));
			// The save map is emptied so that nothing from an earlier test reaches this run.
			SaveMap.DeleteAll();
			MainMenuManager.m_menuStatus = MenuStatus.mainmenu;
			Engine.Output = Log.Add;
			Runner = new Runner(new Runner.Options { Data = dir, Input = "30 tap 540 960\n150 click Button_Continue\n160 click Page_" + page + "\n165 click Button_StartGame\n" });
			Runner.Start();
			Until("LEVEL_");
		}

		/// <summary>
		/// Stops at frame 3000 even if the scene never appears, then runs one more frame in the new
		/// scene.
		/// </summary>
		public Trip Until(string scene) { while (!Engine.ActiveScene.StartsWith(scene) && Time.frameCount < 3000) Runner.RunFrames(1); return Frames(1); }
		public Trip Frames(int n) { Runner.RunFrames(n); return this; }
		/// <summary>
		/// An action is placed on the next frame, so the following Frames or Until call performs
		/// it.
		/// </summary>
		public Trip Do(string action, string args = "") { Runner.Script.Add(Time.frameCount + 1, action, args); return this; }
		public void Dispose()
		{
			Engine.Output = m_Output;
			MissionManager.startFromCivitavecchia = MissionManager.startFromBracciano = MissionManager.startFromCutscene = false;
		}
	}

	static car Player() { return GameObject.Find("PlayerCar Test").GetComponent<car>(); }

	[Fact]
	public void PauseStopsTimeAndTheCarAndResumeRestartsThemAndSavesTheOptions()
	{
		MissionManager.nextLevel = false;
		MissionManager.loadingScene = false;
		// Music starts at 0, so one press of the volume button reads 1 below.
		GameClass.musicVolume = 0;
		var log = new List<string>();
		var output = Engine.Output;
		Engine.Output = log.Add;
		try
		{
			var runner = new Runner(new Runner.Options { Data = TestData.Folder(), Scene = "LEVEL_ROMA", Input = "5 click AccelerateToggle\n40 key Escape\n43 click Button_MusicVolume\n70 key P\n" });
			runner.Start();
			// 41 frames pass the Escape key at 40, so the game is paused here.
			runner.RunFrames(41);
			var pause = UnityEngine.Object.FindObjectOfType<pauseMenu>();
			double at = Player().currentPathPercentRight;
			float time = Time.time;
			Assert.True(pauseMenu.paused && pause.GetComponent<Canvas>().enabled);
			runner.RunFrames(25);
			// 25 paused frames leave the time scale at 0 and leave game time and the car's
			// progress unchanged.
			Assert.Equal((0f, time, at), (Time.timeScale, Time.time, Player().currentPathPercentRight));
			Assert.Equal("1", pause.musicValueText.text);
			// Twenty more frames pass the P key at 70, which resumes the game.
			runner.RunFrames(20);
			Assert.False(pauseMenu.paused || pause.GetComponent<Canvas>().enabled);
			Assert.True(Time.timeScale == 1f && Time.time > time && Player().currentPathPercentRight > at);
			// Resuming has stored the changed music volume in the save map.
			Assert.Equal(1, SaveMap.GetInt("MusicVolume"));
			Assert.DoesNotContain(log, l => l.Contains("Exception"));
		}
		finally { Engine.Output = output; }
	}

	static Dictionary<string, object> LevelState()
	{
		var mm = UnityEngine.Object.FindObjectOfType<MissionManager>();
		var c = Player();
		var rival = mm.duelChallenge.rival;
		// The snapshot mixes statics, the player car, the dialogue state and the duel rival; lane
		// and progress are rounded so tiny float differences after the reload do not count.
		return new Dictionary<string, object>
		{
			["level"] = Engine.ActiveScene, ["scene"] = MissionManager.selectedScene, ["location"] = MissionManager.startLocation,
			["challenge"] = MissionManager.challenge, ["passenger"] = mm.ds.expressionsManager.GetCurrentPassenger(),
			["car"] = c.selectedCar, ["branch"] = c.onBranch, ["lane"] = Math.Round(c.currentOffset, 2), ["right lane"] = c.isOnRightLane,
			["along"] = Math.Round(c.currentPathPercentRight, 3), ["speed"] = c.currentSpeed,
			["topics"] = string.Join(",", TopicManager.m_aTopicSettings.OrderBy(t => t.Key)),
			["played"] = mm.ds.linecodeManager.GetPlayedLinecodes(),
			["rival"] = rival.selectedCar, ["rival along"] = Math.Round(rival.currentPathPercentRight, 3), ["rival lane"] = rival.currentOffset,
		};
	}

	[Fact]
	public void QuitSavesTheLevelAndContinueRestoresItFieldByField()
	{
		using (var p = new Trip(3, "bool reachedBracciano=true"))
		{
			// The car accelerates, swipes left and drives, then the game is paused before the
			// state is taken.
			p.Do("click", "AccelerateToggle").Frames(10).Do("swipe", "left").Frames(80).Do("click", "PauseButton").Frames(1);
			var lines = UnityEngine.Object.FindObjectOfType<MissionManager>().ds.linecodeManager;
			// Played linecodes and the last line are set by hand, so the save carries dialogue
			// history.
			lines.SetPlayedLinecodes("s2Etr#s2Etr_o#");
			lines.lastLineCode = "s2Etr";
			var saved = LevelState();
			p.Do("click", "QuitButton").Frames(1).Do("click", "Yes").Until("MAINMENU").Frames(1);
			Assert.Contains("Game saved", p.Log);
			p.Do("click", "Button_Continue").Until("LEVEL_BRACCIANO");
			Assert.Contains("Game loaded", p.Log);
			var loaded = LevelState();
			// Every field must compare equal; the message names the field with its saved and
			// loaded values.
			foreach (var field in saved.Keys) Assert.True(saved[field].Equals(loaded[field]), field + ": " + saved[field] + " -> " + loaded[field]);
			// The last line before the stop comes back from the lastLineCode set before quitting.
			Assert.Equal("s2Etr", UnityEngine.Object.FindObjectOfType<MissionManager>().ds.sLastLineBeforeStop);
		}
	}

	[Fact]
	public void ASavePointStartsWithItsTopicsAndASaveInItsArrivalCountsTheLevelTimeOnce()
	{
		using (var p = new Trip(2, "bool reachedCivitavecchia=true"))
		{
			var mm = UnityEngine.Object.FindObjectOfType<MissionManager>();
			// Page 2, with Civitavecchia reached, still runs LEVEL_ROMA, starting in its cutscene
			// with the ending done.
			Assert.Equal("LEVEL_ROMA", Engine.ActiveScene);
			Assert.Subset(TopicManager.m_aTopicSettings.Keys.ToHashSet(), new[] { "S1", "CIVITAVECCHIA", "ANGELO", "CIVITASEPARATE", "SAVE_CIVITAVECCHIA" }.ToHashSet());
			Assert.True(mm.ds.cutscene && mm.endingDone);
			// pause-app after 60 frames saves while that arrival is still playing.
			p.Frames(60).Do("pause-app").Frames(1);
			Assert.True(SaveMap.GetBool("SAVE_isCutscene"));
			// The stored time equals the running completionTime, so the level time is counted
			// once.
			Assert.Equal(MissionManager.completionTime, SaveMap.GetFloat("SAVE_completionTime"));
		}
	}
}
