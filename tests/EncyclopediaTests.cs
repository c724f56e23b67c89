/*
 * Runs LEVEL_ROMA with scripted input and checks the Wheelspedia encyclopedia. The tests cover
 * which topics a picked reply and AddTopic unlock, the popup and the paused reading view, the
 * category filter, and the unlocked list as the main menu reads it in a later run. Level resets
 * the mission statics as a fresh process would, starts the runner and forces English text. Run
 * wraps Level with a captured output log. The first two tests call Level themselves so they can
 * inspect state between batches of frames.
 */
using System.Collections.Generic;
using System.Linq;
using LanleLia.Text;
using UnityEngine;
using Xunit;

// The encyclopedia (job 10) in a level: a picked reply unlocks its entry, the popup names it and opens it over a
// paused game; the category filter; the unlocked list saved and read back by the main menu.
[Collection("engine")]
public class EncyclopediaTests
{
	static Runner Level(string data, string input)
	{
		TestData.StartAsANewProcess();
		var runner = new Runner(new Runner.Options { Input = input, Data = data, Scene = "LEVEL_ROMA" });
		runner.Start();
		// The language is set after Start and before any frame, so the English texts asserted
		// below are the ones shown.
		TextManager.GetInstance().currLang = "en";
		return runner;
	}

	static List<string> Run(string data, string input, int frames)
	{
		var log = new List<string>();
		var output = Engine.Output;
		Engine.Output = log.Add;
		try { Level(data, input).RunFrames(frames); }
		finally { Engine.Output = output; }
		return log;
	}

	/// <summary>
	/// Looked up on every use, so it finds whichever Wheelspedia instance the current scene holds.
	/// </summary>
	static Wheelspedia W { get { return Object.FindObjectOfType<Wheelspedia>(); } }

	[Fact]
	public void APickedReplyUnlocksItsEntryOnceAndThePopupOpensItOverAPausedGame()
	{
		var output = Engine.Output;
		var log = new List<string>();
		Engine.Output = log.Add;
		try
		{
			var runner = Level(TestData.Folder(), "5 click AccelerateToggle\n600 tap 540 1700\n700 call Wheelspedia Wheelspedia.AddTopic MUSICOFF\n"
				+ "770 click PopupText\n800 click BackButton\n801 click BackButton");
			// 765 frames run past the tap at 600 and the AddTopic at 700, and stop before the
			// popup click at 770.
			runner.RunFrames(765);
			Assert.Equal(new[] { "RADIO", "MUSICSWITCH", "MUSICOFF" }, W.Unlocked);
			// Asking for MUSICOFF again reports False, and the list above holds it only once.
			Assert.Contains("[call] Wheelspedia Wheelspedia.AddTopic -> False", log);
			Assert.Equal("Car radio", GameObject.Find("PopupText").GetComponent<TMPro.TextMeshProUGUI>().text);
			// Ten more frames pass the popup click at 770, which opens the entry with time
			// stopped.
			runner.RunFrames(10);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal("Car radio", W.topBar.text);
			Assert.StartsWith("In the Seventies", W.definition.text);
			// Thirty more frames cover both Back clicks at 800 and 801, after which time runs
			// again and the content is hidden.
			runner.RunFrames(30);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(W.content.gameObject.activeSelf);
		}
		finally { Engine.Output = output; }
	}

	[Fact]
	public void TheCategoryButtonFiltersTheUnlockedTitles()
	{
		var output = Engine.Output;
		Engine.Output = s => { };
		try
		{
			var runner = Level(TestData.Folder(), "2 call Wheelspedia Wheelspedia.AddTopic AURELIA\n2 call Wheelspedia Wheelspedia.AddTopic ETRUSCANS\n"
				+ "3 call Wheelspedia Wheelspedia.Hide\n4 call Wheelspedia Wheelspedia.PauseAndShow\n"
				+ "6 click Category\n7 click Category\n8 click Category\n9 click Category\n10 click Category\n11 click BackButton");
			var seen = new List<string>();
			// The first pass runs five frames to reach frame 5, just before the first Category
			// click at 6. Each later pass runs one frame, so it samples the state right after one
			// click.
			for (int frame = 5; frame <= 10; frame++)
			{
				runner.RunFrames(frame == 5 ? 5 : 1);
				seen.Add(W.categoryButton.text + ":" + string.Join(",", W.titleScrollView.content.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
			}
			// The button cycles All, Places, People, Events, Other and back to All; the two
			// unlocked titles, named 0 and 6, show only under their own category.
			Assert.Equal(new[] { "All:0,6", "Places:0", "People:6", "Events:", "Other:", "All:0,6" }, seen);
			// Frame 11 carries the Back click, which must leave the pause.
			runner.RunFrames(1);
			Assert.False(pauseMenu.paused);
		}
		finally { Engine.Output = output; }
	}

	[Fact]
	public void TheUnlockedListIsSavedAndTheMainMenuReadsItBackAfterARestart()
	{
		var data = TestData.Folder();
		// The first run only unlocks SIENA, and the folder keeps its save for the menu run that
		// follows.
		Run(data, "2 call Wheelspedia Wheelspedia.AddTopic SIENA", 5);
		using (var p = new Play(data, "30 tap 540 960\n140 screen\n").Frames(145))
		{
			// The menu counts two entries, SIENA plus the HELPSIENA entry asserted below.
			Assert.Contains("Loaded 2 wiki entries.", p.Log);
			Assert.Contains("  MainMenuManager/MainMenu/Button_Wheelspedia/Text: WHEELSPEDIA", p.Log);
			Assert.Equal(new[] { "SIENA", "HELPSIENA" }, W.Unlocked);
		}
	}
}
