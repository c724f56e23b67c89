using System;
using System.Collections.Generic;
using LanleLia.Save;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The CREDITS scene: the ending screen's unlocks and trophies after an ending; the credits roll back to the menu.
[Collection("engine")]
public class CreditsTests
{
	// Starts CREDITS with the statics an earlier scene leaves (Runner's --set), runs `body`, restores the output and flags.
	static List<string> Run(string input, string[] set, Action<Runner> body)
	{
		var log = new List<string>();
		var output = Engine.Output;
		Engine.Output = log.Add;
		try
		{
			var runner = new Runner(new Runner.Options { Data = TestData.Folder(), Scene = "CREDITS", Input = input, Set = new List<string>(set) });
			Engine.Builders["MAINMENU"] = () => new GameObject("menu");
			runner.Start();
			body(runner);
		}
		finally
		{
			Engine.Output = output;
			Credits.showCredits = EndingScreen.showEnding = false;
		}
		return log;
	}

	[Theory]
	[InlineData(1, 0)]
	[InlineData(10, 9)]
	public void EndingScreenUnlocksTheCarAndTrophiesThenPlaysAgain(int ending, int earlier)
	{
		SaveMap.DeleteAll();
		for (int i = 1; i <= earlier; i++) SaveMap.SetInt("ending" + i, 1);
		var set = new[] { "EndingScreen.showEnding=true", "MissionManager.selectedEnding=" + ending, "SelectCar.selectedCar=2", "MissionManager.completionTime=754" };
		var log = Run("300 click PlayAgain", set, runner =>
		{
			runner.RunFrames(299);
			var screen = UnityEngine.Object.FindObjectOfType<EndingScreen>();
			Assert.Equal(ending == 1 ? "Ending A" : "Ending J", screen.endingText.text);
			Assert.True(screen.hintText.gameObject.activeSelf);
			Assert.Equal(ending, SaveMap.GetInt("completedEndings"));
			Assert.Equal("unlocked", SaveMap.GetString("Fiat127"));
			Assert.Equal(ending == 10, SaveMap.GetString("Police") == "unlocked");
			Assert.Equal(ending == 10 ? 12 : 2, SaveMap.GetInt("LastUsedCar"));
			// Finishing, this ending, ten endings (police car), under ten minutes (not: 12:34).
			foreach (var (trophy, won) in new[] { (1, true), (ending + 1, true), (18, ending == 10), (24, false) })
			{
				Assert.Equal(won, SaveMap.GetBool("achievement" + trophy));
				Assert.Equal(won, screen.achievementsObj[trophy].activeSelf);
			}
			runner.RunFrames(2);
		});
		Assert.Contains("COMPLETION TIME 12:34", log);
		Assert.Equal("MAINMENU", SceneManager.GetActiveScene().name);
		Assert.Equal(MenuStatus.startgame, MainMenuManager.m_menuStatus);
	}

	[Fact]
	public void CreditsScrollFasterWithSkipThenReturnToTheMenu()
	{
		MainMenuManager.m_menuStatus = MenuStatus.credits;
		// Unskipped, the nine lines take 15 s and the wait 3 s more (1080 frames).
		Run("60 tap 540 960\n63 click SkipToggle", new[] { "Credits.showCredits=true" }, runner => runner.RunFrames(400));
		Assert.Equal("MAINMENU", SceneManager.GetActiveScene().name);
		Assert.Equal(MenuStatus.mainmenu, MainMenuManager.m_menuStatus);
	}
}
