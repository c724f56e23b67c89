using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanleLia.Save;
using UnityEngine;
using Xunit;

// Job 1: the start program with no options boots through the gate and splash to the main menu, loading (or creating) the save.
[Collection("engine")]
public class BootTests
{
	[Fact]
	public void FirstRunCreatesTheSaveAndOpensTheMenu()
	{
		var dir = TestData.Folder();
		using (var p = new Play(dir, "").Frames(500))
		{
			Assert.Equal(new[] { "[scene] OBBGATE", "[scene] SPLASH", "[scene] MAINMENU" }, p.Log.Where(l => l.StartsWith("[scene]")));
			Assert.Contains("Loading results: mode -> 1", p.Log);
			Assert.Equal("LanleLiaSave 1", File.ReadLines(Path.Combine(dir, "save.txt")).First());
			Assert.DoesNotContain(p.Log, l => l.Contains("Exception"));
		}
	}

	[Fact]
	public void CorruptSaveKeepsTheErrorPanelOnRetryAndDeleteStartsAfresh()
	{
		var dir = TestData.Folder();
		File.WriteAllText(Path.Combine(dir, "save.txt"), "garbage\n");
		using (var p = new Play(dir, "30 tap 540 960\n150 key Return\n195 tap 540 960\n250 key Escape\n").Frames(200))
		{
			Assert.Equal(StartStatus.load_error, UnityEngine.Object.FindObjectOfType<splash>().m_startStatus);
			Assert.Equal(2, p.Log.Count(l => l == "Loading results: mode -> 3"));
			p.Frames(100);
			Assert.Equal("MAINMENU", Engine.ActiveScene);
			Assert.Equal("LanleLiaSave 1", File.ReadLines(Path.Combine(dir, "save.txt")).First());
		}
	}

	// A device that reports no dpi has no known size: it boots as a phone, not as a blocked tablet.
	[Fact]
	public void ADeviceReportingNoDpiBootsAsAPhone()
	{
		Screen.dpi = 0;
		try
		{
			using (new Play(TestData.Folder(), "").Frames(500)) Assert.Equal("MAINMENU", Engine.ActiveScene);
		}
		finally
		{
			Screen.dpi = 400;
			Screen.orientation = ScreenOrientation.Portrait;
			splash.fixPortrait = true;
		}
	}
}

// A run of the start program from boot on a data folder, as a fresh process: the game's settings start empty.
public class Play : IDisposable
{
	public readonly List<string> Log = new List<string>();
	readonly Action<string> m_Output = Engine.Output;
	readonly Runner m_Runner;

	public Play(string data, string input)
	{
		SaveMap.DeleteAll();
		MainMenuManager.m_menuStatus = MenuStatus.mainmenu;
		Engine.Output = Log.Add;
		m_Runner = new Runner(new Runner.Options { Data = data, Input = input });
		m_Runner.Start();
	}

	public Play Frames(int count) { m_Runner.RunFrames(count); return this; }
	public void Dispose() { Engine.Output = m_Output; }
}
