using System.Collections.Generic;
using System.Linq;
using LanleLia.Text;
using UnityEngine;
using Xunit;

// The encyclopedia (job 10) on its scene: dialogue topics unlock entries, the popup names them and opens them,
// the category filter, and the unlocked list saved and read back.
[Collection("engine")]
public class EncyclopediaTests
{
	static Runner Start(string data, string input)
	{
		var runner = new Runner(new Runner.Options { Input = input, Data = data, Scene = "ENCYCLOPEDIA" });
		runner.Start();
		TextManager.GetInstance().currLang = "en";
		return runner;
	}

	static List<string> Run(string data, string input, int frames)
	{
		var log = new List<string>();
		var output = Engine.Output;
		Engine.Output = log.Add;
		try { Start(data, input).RunFrames(frames); }
		finally { Engine.Output = output; }
		return log;
	}

	static Wheelspedia W { get { return Object.FindObjectOfType<Wheelspedia>(); } }

	[Fact]
	public void ATopicUnlocksItsEntryOnceWithItsSiblingsAndThePopupOpensIt()
	{
		var log = Run(TestData.Folder(), "2 call Wheelspedia Wheelspedia.AddTopic RADIO\n3 call Wheelspedia Wheelspedia.AddTopic MUSICOFF\n"
			+ "4 call Wheelspedia Wheelspedia.AddTopic S1RADIO\n130 click PopupText", 135);
		Assert.Equal(new[] { "True", "False", "False" }, log.Where(l => l.StartsWith("[call]")).Select(l => l.Split(' ').Last()));
		Assert.Equal(new[] { "RADIO", "MUSICSWITCH", "MUSICOFF" }, W.Unlocked);
		Assert.Equal("Car radio", GameObject.Find("PopupText").GetComponent<TMPro.TextMeshProUGUI>().text);
		Assert.True(W.content.gameObject.activeSelf);
		Assert.Equal("Car radio", W.topBar.text);
		Assert.StartsWith("In the Seventies", W.definition.text);
	}

	[Fact]
	public void TheCategoryButtonFiltersTheUnlockedTitles()
	{
		var log = new List<string>();
		var output = Engine.Output;
		Engine.Output = log.Add;
		try
		{
			var runner = Start(TestData.Folder(), "2 call Wheelspedia Wheelspedia.AddTopic AURELIA\n2 call Wheelspedia Wheelspedia.AddTopic ETRUSCANS\n"
				+ "3 call Wheelspedia Wheelspedia.Hide\n4 call Wheelspedia Wheelspedia.PauseAndShow\n"
				+ "6 click Category\n7 click Category\n8 click Category\n9 click Category\n10 click Category");
			var seen = new List<string>();
			for (int frame = 5; frame <= 10; frame++)
			{
				runner.RunFrames(frame == 5 ? 5 : 1);
				seen.Add(W.categoryButton.text + ":" + string.Join(",", W.titleScrollView.content.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
			}
			Assert.Equal(new[] { "All:0,6", "Places:0", "People:6", "Events:", "Other:", "All:0,6" }, seen);
		}
		finally { Engine.Output = output; }
	}

	[Fact]
	public void TheUnlockedListIsSavedAndReadBack()
	{
		var data = TestData.Folder();
		Run(data, "2 call Wheelspedia Wheelspedia.AddTopic SIENA", 5);
		var log = Run(data, "1 call LanleLiaManager SaveManager.Load\n3 call Wheelspedia Wheelspedia.LoadUnlockedEntries", 5);
		Assert.Contains("Loaded 2 wiki entries.", log);
		Assert.Equal(new[] { "SIENA", "HELPSIENA" }, W.Unlocked);
	}
}
