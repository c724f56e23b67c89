/*
 * Runs the WIKIDEMO scene with scripted input against a given wiki address, captures every line
 * sent to Engine.Output, and asserts on the captured lines for page lookups, request errors and
 * link clicks.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Job 16: the example debug screen looks keys up through WikiLoader/GetURL on the wiki server stand-in; links open.
[Collection("engine")]
public class WikiTests
{
	/// <summary>
	/// Engine.Output is swapped for the list only during the run, and the previous sink is restored
	/// in finally even if the runner throws.
	/// </summary>
	static List<string> Run(string wiki, string input, int frames)
	{
		var log = new List<string>();
		var output = Engine.Output;
		Engine.Output = log.Add;
		try
		{
			var runner = new Runner(new Runner.Options { Data = TestData.Folder(), Scene = "WIKIDEMO", Wiki = wiki, Input = input });
			runner.Start();
			runner.RunFrames(frames);
		}
		finally { Engine.Output = output; }
		return log;
	}

	[Fact]
	public void LookUpShowsThePageInThePickedLanguageOrTheServersNotFoundAnswer()
	{
		var pages = TestData.Folder();
		Directory.CreateDirectory(Path.Combine(pages, "it"));
		File.WriteAllText(Path.Combine(pages, "it", "roma.txt"), "Roma\nLa capitale.\nSul Tevere.\n");
		using (var server = new WikiServer(pages))
		{
			var log = Run(server.Url, "2 type roma\n3 gui en\n4 gui load first paragraph\n7 gui load data\n10 type nowhere\n11 gui load data\n20 screen\n", 20);
			Assert.Contains("La capitale.", log);
			Assert.Contains("La capitale.\nSul Tevere.", log);
			Assert.Contains("Error: 404 Not Found", log);
			Assert.Contains("No page \"nowhere\" in it.", log);
		}
	}

	[Fact]
	public void UnreachableServerHandsBackTheRequestError()
	{
		string url;
		// The server is disposed before the run, so the lookup goes to an address that no longer
		// answers.
		using (var server = new WikiServer(TestData.Folder())) url = server.Url;
		var log = Run(url, "2 type roma\n3 gui load data\n", 10);
		// Single demands exactly one line starting with "Error: ", and Substring(7) drops that
		// seven-character prefix so the bare message can be sought as a line of its own.
		var error = log.Single(l => l.StartsWith("Error: ")).Substring(7);
		Assert.Contains(error, log);
	}

	[Fact]
	public void ClickOnTheLinkOpensItsAddressAndBesideItNothing()
	{
		var log = Run("http://wiki.test", "", 2);
		// Run has already restored the old sink, so capture is reinstalled for the clicks.
		var output = Engine.Output;
		Engine.Output = log.Add;
		try
		{
			var link = GameObject.Find("Link").GetComponent<TextMeshProUGUI>();
			// This is a world-space point two units right of the text rect's left edge, where a
			// click must log no [OpenURL].
			var left = link.rectTransform.TransformPoint(new Vector3(link.rectTransform.rect.x + 2f, 0f, 0f));
			EventSystem.Click(link.gameObject, new Vector2(left.x, left.y));
			Assert.DoesNotContain(log, l => l.StartsWith("[OpenURL]"));
			EventSystem.Click(link.gameObject);
			Assert.Contains("[OpenURL] http://wiki.test", log);
		}
		finally { Engine.Output = output; }
	}
}
