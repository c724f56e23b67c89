using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanleLia.Save;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Job 13 (debug tools, issue 14): the level's debug menu and starting a scene directly, in debug runs of the start program.
[Collection("engine")]
public class DebugToolsTests
{
	static Runner DebugRun(string data, string input)
	{
		TestData.StartAsANewProcess();
		var runner = new Runner(new Runner.Options { Data = data, Scene = "LEVEL_ROMA", Debug = true, Input = input });
		runner.Start();
		return runner;
	}

	// Opened by a click in the bottom-left corner while paused, "GOTO MAIN DESTINATION" starts the arrival at the road's
	// end: its cutscene offers the replies for Civitavecchia; a tap picks one, and once the passenger answers the next
	// level loads.
	[Fact]
	public void TheDebugMenusDestinationJumpArrivesAndLoadsTheDestinationsLevel()
	{
		var log = new List<string>();
		var output = Engine.Output;
		Engine.Output = log.Add;
		int startFrom = GameClass.startFrom;
		try
		{
			var runner = DebugRun(TestData.Folder(), "60 key P\n63 tap 50 50\n65 gui GOTO MAIN DESTINATION\n67 key P\n220 tap 900 1000\n");
			runner.RunFrames(200);
			var mm = Object.FindObjectOfType<MissionManager>();
			Assert.Equal(LOCATIONS.Civitavecchia_l1, mm.rg.decorationsGen.endLocation);
			Assert.True(mm.ds.cutscene);
			Assert.True(SaveMap.GetBool("reachedCivitavecchia", false));
			Assert.Equal(2, GameClass.startFrom);
			Assert.StartsWith("a1c_", mm.ds.optionDEF.GetLinecode());
			Assert.NotEqual("", mm.ds.optionDEF.textObject.text);

			for (int i = 0; i < 40 && Engine.ActiveScene == "LEVEL_ROMA"; i++) runner.RunFrames(60);
			Assert.Equal("LEVEL_CIVITAVECCHIA", Engine.ActiveScene);
			Assert.DoesNotContain(log, l => l.Contains("Exception"));
		}
		finally
		{
			Engine.Output = output;
			GameClass.startFrom = startFrom;
			MissionManager.startLocation = LOCATIONS.Rome_l0;
			pauseMenu.paused = false;
		}
	}

	// A level started directly in a debug build: MBMDebug makes the manager and the encyclopedia from their prefabs and
	// loads the save into them a frame later; a scene change keeps the one copy of each and loads nothing again.
	[Fact]
	public void ALevelStartedDirectlyMakesTheManagerAndEncyclopediaOnceAndLoadsTheSave()
	{
		var output = Engine.Output;
		Engine.Output = s => { };
		var data = TestData.Folder();
		File.WriteAllText(Path.Combine(data, "save.txt"), "LanleLiaSave 1\nint MusicVolume=3\n");
		try
		{
			var runner = DebugRun(data, "");
			runner.RunFrames(2);
			int Count(string name) { return Engine.LiveObjects().Count(g => g.name == name && g.transform.parent == null); }
			var manager = GameObject.Find("LanleLiaManager");
			Assert.Equal(2, manager.GetComponent<SaveManager>().saveMode);
			Assert.Equal(3, GameClass.musicVolume);
			Assert.Equal((1, 1, 1), (Count("LanleLiaManager"), Count("Wheelspedia"), Count("WheelspediaPopup")));

			SaveMap.SetInt("MusicVolume", 1);
			SceneManager.LoadScene("LEVEL_ROMA_NOJOE");
			runner.RunFrames(3);
			Assert.Equal("LEVEL_ROMA_NOJOE", Engine.ActiveScene);
			Assert.Same(manager, GameObject.Find("LanleLiaManager"));
			Assert.Equal((1, 1, 1), (Count("LanleLiaManager"), Count("Wheelspedia"), Count("WheelspediaPopup")));
			Assert.Equal(1, SaveMap.GetInt("MusicVolume", 5));
		}
		finally { Engine.Output = output; }
	}
}
