/*
 * Drives the dialogue system of LEVEL_ROMA, and a LinecodeManager built by hand, through replies,
 * silences and topics. Each test saves Engine.Output, sends it to a list or discards it, and
 * restores it in a finally block, so the shared output is left as found for the other tests of the
 * engine collection. The level tests start as a new process and advance frame by frame, either
 * through RunUntil or through input queued in runner.Script at absolute frame numbers. The rule
 * test feeds a small JSON line table to the manager and calls its lookups in order, because each
 * pick and answer changes the topics the next lookup sees.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Job 6 (dialogue): a conversation steered through the level scene, and the rules it rests on: which lines are
// offered (priority, prerequisites, antirequisites), silences, and the topic that ends a conversation.
[Collection("engine")]
public class DialogueTests
{
	static Runner StartLevel()
	{
		TestData.StartAsANewProcess();
		var runner = new Runner(new Runner.Options { Data = TestData.Folder(), Scene = "LEVEL_ROMA" });
		runner.Start();
		runner.RunFrames(1);
		return runner;
	}

	/// <summary>
	/// Steps single frames until done holds or max is spent, then checks done once more so an
	/// unreached state fails with the frame budget in its message.
	/// </summary>
	static void RunUntil(Runner runner, System.Func<bool> done, int max)
	{
		for (int i = 0; i < max && !done(); i++) runner.RunFrames(1);
		Assert.True(done(), "not reached in " + max + " frames");
	}

	[Fact]
	public void ThePlayerSwipesToAReplyTapsItAndThePassengerAnswersOnThatTopic()
	{
		var log = new List<string>();
		var output = Engine.Output;
		Engine.Output = log.Add;
		try
		{
			var runner = StartLevel();
			var ds = Object.FindObjectOfType<dialogueSystem>();
			var tm = Object.FindObjectOfType<TopicManager>();
			RunUntil(runner, () => ds.showingOptions, 600);
			Assert.Equal(new[] { "Mind if I put the radio on?", "...", "Nice day for a drive." }, new[] { ds.optionTOP, ds.optionDEF, ds.optionBOT }.Select(o => o.GetLine()));
			// Script entries are keyed by absolute frame, so offsets from now schedule the swipe
			// down, the swipe up 19 frames later and the tap 20 frames after that.
			int f = Time.frameCount;
			runner.Script.Add(f + 1, "swipe", "down");
			runner.Script.Add(f + 20, "swipe", "up");
			runner.Script.Add(f + 40, "tap", "900 1000");
			// The selected option is drawn in front: the last of the options' children.
			runner.RunFrames(15);
			Assert.Equal(3, ds.optionDEF.transform.GetSiblingIndex());
			runner.RunFrames(20);
			Assert.Equal(3, ds.optionTOP.transform.GetSiblingIndex());
			runner.RunFrames(10);
			Assert.True(tm.GetTopicValue("s1Radio", false));
			RunUntil(runner, () => ds.showingOptions, 400);
			// The screen action prints each visible text with its object path to the log, which
			// the two balloon lines are matched against.
			runner.Script.Add(Time.frameCount + 1, "screen", "");
			runner.RunFrames(1);
			Assert.Contains("  DIALOGUE SYSTEM/DialogueCanvas/Dialogue/DialogueL/BalloonL0/Text: Mind if I put the radio on?", log);
			Assert.Contains("  DIALOGUE SYSTEM/DialogueCanvas/Dialogue/DialogueR/BalloonR0/Text: Go ahead. Anything but the news.", log);
			Assert.True(tm.GetTopicValue("s1RadioAsk", false));
			Assert.Equal(new[] { "Let's find some music.", "On second thought, let's have some quiet." }, new[] { ds.optionTOP, ds.optionBOT }.Select(o => o.GetLine()).OrderBy(s => s));
			Assert.DoesNotContain(log, l => l.Contains("Exception"));
		}
		finally { Engine.Output = output; }
	}

	/// <summary>
	/// Priorities are sil 1, hi 5, ask and more 10, late 20. With no topics set, more lacks its
	/// prerequisite and nobody has no character, so the three lowest for Lella are sil, hi and ask.
	/// </summary>
	const string Lines = @"{ ""S0"": [], ""S1"": [
		{ ""linecode"": ""sil"", ""character"": ""Lella"", ""priority"": 1, ""lineenglish"": ""..."", ""topics"": ""silence"" },
		{ ""linecode"": ""hi"", ""character"": ""Lella"", ""priority"": 5, ""lineenglish"": ""Hi."" },
		{ ""linecode"": ""ask"", ""character"": ""Lella"", ""priority"": 10, ""lineenglish"": ""Radio?"", ""antirequisites"": ""radioEnd"", ""topics"": ""radio"" },
		{ ""linecode"": ""more"", ""character"": ""Lella"", ""priority"": 10, ""lineenglish"": ""Louder?"", ""prerequisites"": ""radio"", ""antirequisites"": ""radioEnd"" },
		{ ""linecode"": ""late"", ""character"": ""Lella"", ""priority"": 20, ""lineenglish"": ""Late."" },
		{ ""linecode"": ""yes"", ""character"": ""Olga"", ""priority"": 10, ""lineenglish"": ""Sure."", ""prerequisites"": ""radio"", ""antirequisites"": ""radioEnd"", ""topics"": ""radioEnd"" },
		{ ""linecode"": ""nobody"", ""priority"": 1, ""lineenglish"": ""Who said that?"" }
	] }";

	[Fact]
	public void TheLowestPrioritiesAllowedByTheTopicsAreOfferedAndTheEndingTopicClosesTheConversation()
	{
		var output = Engine.Output;
		Engine.Output = s => { };
		try
		{
			// The runner is constructed but not started, and the manager components are made and
			// wired by hand inside Engine.Loading().
			new Runner(new Runner.Options { Data = TestData.Folder() });
			var go = new GameObject("MISSION MANAGER");
			LinecodeManager lm;
			using (Engine.Loading())
			{
				var tm = go.AddComponent<TopicManager>();
				tm.InitializeTopicManager();
				lm = go.AddComponent<LinecodeManager>();
				lm.m_gTopicManager = tm;
				lm.textFile = new TextAsset(Lines);
				new GameObject("Wheelspedia");
			}
			// Silence to the middle; "more" waits for its prerequisite, "late" is outranked; a line with no character is nobody's.
			Assert.Equal(new[] { "hi", "sil", "ask" }, lm.GetResponseLinecodes("Lella", string.Empty));
			Assert.Equal(string.Empty, lm.GetCommentLinecode("Lella", "radioEnd"));
			// Picking ask opens its radio topic, so ask drops out and more, whose prerequisite is
			// now met, takes its place.
			lm.ResponsePicked("ask");
			Assert.Equal(new[] { "hi", "sil", "more" }, lm.GetResponseLinecodes("Lella", string.Empty));
			Assert.Equal("radioEnd", lm.GetConversationEnderFor("more"));
			Assert.False(lm.IsConversationDoneFor("more"));
			// The passenger's answer sets the ending topic: the conversation is done and its lines are no longer offered.
			Assert.Equal("yes", lm.GetCommentLinecode("Lella", "radioEnd"));
			Assert.True(lm.IsTopicEnder("yes"));
			Assert.True(lm.IsConversationDoneFor("more"));
			Assert.Equal(new[] { "hi", "sil", "late" }, lm.GetResponseLinecodes("Lella", string.Empty));
			Assert.True(lm.IsLinecodeSilence("sil"));
			Assert.False(lm.IsLinecodeSilence("hi"));
		}
		finally { Engine.Output = output; }
	}

	[Fact]
	public void TwoSilencesOnlyCountTheThirdEndsThePassengersTopicAndSheTurnsToAnother()
	{
		var output = Engine.Output;
		int speed = GameClass.textSpeed;
		Engine.Output = s => { };
		try
		{
			var runner = StartLevel();
			var ds = Object.FindObjectOfType<dialogueSystem>();
			var tm = Object.FindObjectOfType<TopicManager>();
			// Zero delays let the passenger turn to a new topic without a random wait. The fixed
			// text speed, restored in finally, keeps printing within RunUntil's 400 frames.
			ds.changedTopicMinDelay = ds.changedTopicMaxDelay = 0f;
			GameClass.textSpeed = 10;
			ds.ProcessSelection("s1Radio");
			RunUntil(runner, () => !ds.IsStillPrinting(), 400);
			Assert.Equal("Go ahead. Anything but the news.", ds.dialogueRight[0].text);
			// Two silences leave s1RadioEnd unset and the radio reply still offered. Only the
			// third sets it and starts the passenger's next line printing.
			ds.ProcessSelection("s1_sil");
			ds.ProcessSelection("s1_sil");
			Assert.False(ds.IsStillPrinting());
			Assert.False(tm.GetTopicValue("s1RadioEnd", false));
			Assert.Contains("Let's find some music.", new[] { ds.optionTOP, ds.optionBOT }.Select(o => o.GetLine()));
			ds.ProcessSelection("s1_sil");
			Assert.True(tm.GetTopicValue("s1RadioEnd", false));
			Assert.True(ds.IsStillPrinting());
			RunUntil(runner, () => !ds.IsStillPrinting(), 400);
			Assert.Equal("...", ds.dialogueLeft[0].text);
			Assert.Equal("You're quiet. Something on your mind?", ds.dialogueRight[0].text);
			Assert.Equal("worried", ds.expressionsManager.passengerPortrait.sprite.texture.name);
			Assert.Equal("Just the road. And Rome behind us.", ds.optionTOP.GetLine());
		}
		finally
		{
			Engine.Output = output;
			GameClass.textSpeed = speed;
		}
	}

	// The topic musicSwitch: the radio plays the station change, then, once it has ended, a track or the news.
	[Fact]
	public void AMusicSwitchReplyTurnsTheRadioToAnotherStation()
	{
		var output = Engine.Output;
		Engine.Output = s => { };
		try
		{
			var runner = StartLevel();
			var ds = Object.FindObjectOfType<dialogueSystem>();
			var mm = Object.FindObjectOfType<MissionManager>();
			ds.ProcessSelection("s1Radio");
			RunUntil(runner, () => ds.showingOptions, 600);
			// The reply starts the station-change event with playRadio off. After 150 frames that
			// event has ended and a track or news event numbered 01 to 06 plays.
			ds.ProcessSelection("s1Radio_a");
			runner.RunFrames(2);
			Assert.Equal("event:/Radio/radio_change_station", mm.radioEmitter.Event);
			Assert.False(mm.playRadio);
			runner.RunFrames(150);
			Assert.Matches("^event:/Radio/radio_(news_)?0[1-6]$", mm.radioEmitter.Event);
			Assert.True(mm.playRadio && mm.radioEmitter.IsPlaying());
		}
		finally { Engine.Output = output; }
	}
}
