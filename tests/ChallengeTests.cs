using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanleLia.Save;
using UnityEngine;
using Xunit;

// Job 7 (challenges): each level's challenge set up, judged every frame and its result set as the topic
// challenge<n>Complete at the arrival (issue 10), through the start program's level builders and the player loop. A
// level is started as the menu or the last arrival leaves MissionManager; where a full drive is too slow the cars are
// put where the drive would have left them. The duel and the race are won by driving them from the main menu with the
// input scripts in tests/Scripts.
[Collection("engine")]
public class ChallengeTests
{
	static Runner StartLevel(string scene, int selectedScene)
	{
		TestData.StartAsANewProcess();
		MissionManager.nextLevel = true;
		MissionManager.startFromCutscene = false;
		MissionManager.startFromPiombino = MissionManager.startFromSienaAngelo = false;
		MissionManager.selectedScene = selectedScene;
		var runner = new Runner(new Runner.Options { Data = TestData.Folder(), Scene = scene });
		runner.Start();
		runner.RunFrames(2);
		return runner;
	}

	static MissionManager Mm { get { return Object.FindObjectOfType<MissionManager>(); } }

	// Puts a car (its lanes together) half way along a main-road block; its own frames find the block under it.
	static void Place(car c, int block)
	{
		c.currentPathPercentRight = c.currentPathPercentLeft = (block + 0.5f) / c.rg.primary_road_length;
	}

	static bool Topic(string topic) { return Mm.tm.GetTopicValue(topic, false); }

	// Runs the given game seconds in fewer frames (the waits the code times, not the driving, are what count there).
	static void Wait(Runner runner, float seconds, float speedUp)
	{
		Time.timeScale = speedUp;
		runner.RunFrames((int)System.Math.Ceiling(seconds * 60f / speedUp));
		Time.timeScale = 1f;
	}

	static void Quiet(System.Action run)
	{
		var output = Engine.Output;
		Engine.Output = s => { };
		try { run(); }
		finally { Engine.Output = output; }
	}

	// The arrival: the player driven to the road's end starts the ending, which sets the challenge's topic if it is won.
	static bool Arrive(Runner runner, car player)
	{
		Place(player, player.rg.primary_road_length - Mm.endingRoadBlocs - 2);
		runner.RunFrames(5);
		Place(player, player.rg.primary_road_length - 3);
		runner.RunFrames(10);
		Assert.True(Mm.endingDone);
		return Topic("challenge" + MissionManager.challenge + "Complete");
	}

	// A level played from the main menu as a player would: a save that reached the start point, an input script of
	// tests/Scripts (menu clicks, accelerate, swipes), run to the arrival. Returns what the run printed.
	static List<string> Drive(string script, string reached)
	{
		var dir = TestData.Folder();
		File.WriteAllLines(Path.Combine(dir, "save.txt"), new[] { "LanleLiaSave 1", "bool tutorialPlayed=true", "bool " + reached + "=true" });
		TestData.StartAsANewProcess();
		using (var play = new Play(dir, File.ReadAllText(Path.Combine(Runner.AssetsFolder(), "..", "tests", "Scripts", script))))
		{
			for (int i = 0; i < 250 && !(Mm != null && Mm.endingDone); i++) play.Frames(60);
			Assert.True(Mm.endingDone);
			return play.Log.Select(l => l.Split(" (")[0]).ToList();
		}
	}

	[Fact]
	public void TheTutorialResetsAMissedLaneChangeAndItsDiscoStopLoadsRome()
	{
		Quiet(() =>
		{
			var runner = StartLevel("LEVEL_TUTORIAL", 7);
			var player = Mm.rg.playerCar;
			Assert.Equal(0, MissionManager.challenge);
			Assert.Equal(new[] { "tobacco@13", "disco@80" }, Mm.stopBlocks.Select(s => s.stopTopic + "@" + s.blockIndex));
			Assert.Equal(TutorialStatus.ChangeLaneLeft, Tutorial.status);

			player.currentPathPercentRight = player.currentPathPercentLeft = 0.046f;
			Wait(runner, 3.2f, 4f);
			Assert.Equal(TutorialStatus.ChangeLaneLeft, Tutorial.status);
			Assert.True(player.currentPathPercentRight < 0.01f, "reset to " + player.currentPathPercentRight);

			player.stoppedAtBlock = Mm.stopBlocks[1];
			Wait(runner, 12.2f, 10f);
			runner.RunFrames(2);
			Assert.Equal("LEVEL_ROMA", Engine.ActiveScene);
			Assert.True(SaveMap.GetBool("tutorialPlayed", false));
			Assert.Equal(1, MissionManager.challenge);
		});
	}

	[Fact]
	public void MoreCollisionsThanTheLimitLoseTheAvoidCollisionsChallenge()
	{
		Quiet(() =>
		{
			var runner = StartLevel("LEVEL_CIVITAVECCHIA", 2);
			Assert.Equal(2, MissionManager.challenge);
			Mm.collisionsCounter = Mm.collisionsChallenge.maxCollisions;
			runner.RunFrames(1);
			Assert.True(Mm.challengeWin);
			Mm.collisionsCounter++;
			runner.RunFrames(1);
			Assert.False(Mm.challengeWin);
			Assert.False(Arrive(runner, Mm.rg.playerCar));
		});
	}

	// The duel as a player drives it (tests/Scripts/duel.txt): the menu's Bracciano postcard, the Datsun 240Z, in and out
	// of the oncoming lane past the traffic and the rival.
	[Fact]
	public void TheDuelIsWonByDrivingAheadOfTheRivalFromTheMenu()
	{
		var log = Drive("duel.txt", "reachedBracciano");
		Assert.Contains("[challenge] 3 in scene 2, stops hitch3@57", log);
		Assert.True(Topic("challenge3Complete"));
	}

	[Fact]
	public void TheDuelIsLostArrivingBehindTheRival()
	{
		Quiet(() =>
		{
			var runner = StartLevel("LEVEL_BRACCIANO", 2);
			var player = Mm.rg.playerCar;
			var rival = Mm.duelChallenge.rival;
			Assert.Equal(3, MissionManager.challenge);
			Assert.True(rival.gameObject.activeSelf);
			Place(rival, 60);
			Place(player, 50);
			runner.RunFrames(5);
			Assert.False(Mm.challengeWin);
			Place(rival, player.rg.primary_road_length - 2);
			Assert.False(Arrive(runner, player));
		});
	}

	[Fact]
	public void TheTimeTrialLimitComesFromTheCarsTopSpeedAndPassingItLoses()
	{
		Quiet(() =>
		{
			var runner = StartLevel("LEVEL_PIOMBINO", 3);
			var player = Mm.rg.playerCar;
			Assert.Equal(4, MissionManager.challenge);
			Assert.Equal(360 - 74 * player.topSpeed, Mm.timeTrialChallenge.maxTime, 3);
			Mm.timeTrialChallenge.elapsedTime = Mm.timeTrialChallenge.maxTime - 0.5f;
			runner.RunFrames(1);
			Assert.True(Mm.challengeWin);
			runner.RunFrames(40);
			Assert.False(Mm.challengeWin);
		});
	}

	[Fact]
	public void BumpingTheTerroristStartsTheTailAndLettingItGetAwayLosesIt()
	{
		Quiet(() =>
		{
			var runner = StartLevel("LEVEL_SIENA", 3);
			var player = Mm.rg.playerCar;
			var terrorist = Mm.tailCarChallenge.terrorist;
			Assert.Equal(5, MissionManager.challenge);
			Assert.True(terrorist.gameObject.activeSelf);
			runner.RunFrames(30);
			player.currentPathPercentRight = player.currentPathPercentLeft = terrorist.currentPathPercent - 0.001f;
			for (int i = 0; i < 120 && !Mm.inChallenge; i++) runner.RunFrames(1);
			Assert.True(Mm.inChallenge);
			runner.RunFrames(5);
			Assert.True(Mm.challengeWin);
			Place(terrorist.carSystem, player.currentRBIndex + Mm.tailCarChallenge.maxIndexDistance + 3);
			runner.RunFrames(5);
			Assert.True(Mm.tailCarChallenge.terroristLost);
			Assert.False(terrorist.gameObject.activeSelf);
			Assert.False(Mm.challengeWin);
		});
	}

	[Fact]
	public void TheRobberyStopSendsThePassengerOutAndOpensTheRoadAgainWhenHeIsBack()
	{
		Quiet(() =>
		{
			var runner = StartLevel("LEVEL_CIVITAVECCHIA", 4);
			var player = Mm.rg.playerCar;
			Assert.Equal(6, MissionManager.challenge);
			Assert.Equal(new[] { "hitch5", "gas", "bank" }, Mm.stopBlocks.Select(s => s.stopTopic));
			var bank = Mm.stopBlocks[2];
			Place(player, bank.blockIndex - 1);
			player.forceStopCar = true;
			for (int i = 0; i < 300 && !player.stoppedAtBlock; i++) runner.RunFrames(1);
			Assert.Same(bank, player.stoppedAtBlock);
			runner.RunFrames(2);
			Assert.True(Topic("bankStop") && Topic("portraitExit"));
			Mm.tm.SetTopicTo("bankGo", true);
			runner.RunFrames(2);
			Assert.False(bank.isStop);
			Assert.Null(player.stoppedAtBlock);
			Assert.False(Mm.challengeWin);
		});
	}

	[Fact]
	public void ThePolicePassingThePlayerArrestItAndTheRideEndsAsTheirPassenger()
	{
		Quiet(() =>
		{
			var runner = StartLevel("LEVEL_PIOMBINO", 5);
			var player = Mm.rg.playerCar;
			var police = Mm.policeChallenge.police;
			Assert.Equal(7, MissionManager.challenge);
			Assert.False(police.gameObject.activeSelf);
			Wait(runner, 6.1f, 6f);
			Assert.True(police.gameObject.activeSelf);
			Assert.True(Mm.challengeWin);
			Place(player, 8);
			Place(police, 10);
			Wait(runner, 2.2f, 2f);
			Assert.True(Mm.policeChallenge.arrestDone);
			Assert.True(Topic("challenge7arrested"));
			Assert.False(police.gameObject.activeSelf);
			Assert.Equal(CARS.Police, player.selectedCar);
			Assert.True(player.trafficCar && !player.enabled && player.trafficScript.enabled);
			Assert.True(player.trafficScript.currentPathPercent >= 0.8f);
			player.trafficScript.currentPathPercent = 0.949f;
			runner.RunFrames(30);
			Assert.True(Mm.endingDone);
			Assert.False(Topic("challenge7Complete"));
		});
	}

	// The race as a player drives it (tests/Scripts/race.txt): the menu's Siena postcard, the first car offered,
	// accelerate at the lights, out from behind the racer ahead and back.
	[Fact]
	public void TheRaceIsWonByDrivingPastTheRacersFromTheMenu()
	{
		var log = Drive("race.txt", "reachedSienaAngelo");
		Assert.Contains("[challenge] 8 in scene 5, stops ", log);
		Assert.Contains("[challenge] race finished True player won True", log);
		Assert.True(Topic("challenge8Complete"));
	}

	[Fact]
	public void TheRaceStartsOnTheLightsAndIsLostWhenARacerCrossesFirst()
	{
		Quiet(() =>
		{
			var runner = StartLevel("LEVEL_SIENA", 5);
			var player = Mm.rg.playerCar;
			var race = Mm.raceChallenge;
			Assert.Equal(8, MissionManager.challenge);
			Assert.Equal("o....", string.Concat(race.raceLights.Select(l => l.activeSelf ? "o" : ".")));
			Assert.True(player.disabledCarInput && race.racers.All(r => r.gameObject.activeSelf && r.disabledCarInput));
			Wait(runner, 6.6f, 6f);
			Assert.Equal("....o", string.Concat(race.raceLights.Select(l => l.activeSelf ? "o" : ".")));
			Assert.False(player.disabledCarInput || race.racers.Any(r => r.disabledCarInput));
			var finish = Mm.rg.primary_road_length - Mm.endingRoadBlocs;
			Place(player, finish - 3);
			Place(race.racers[0], finish - 1);
			for (int i = 0; i < 200 && !race.checkRaceEnd.raceFinished; i++) runner.RunFrames(1);
			Assert.True(race.checkRaceEnd.raceFinished);
			Assert.False(race.checkRaceEnd.playerWon);
			Assert.False(Arrive(runner, player));
		});
	}

	[Fact]
	public void TheHospitalStopIsOpenFortySecondsAndOpensAgainWhenEdoardoSaysWhere()
	{
		Quiet(() =>
		{
			var runner = StartLevel("LEVEL_PIOMBINO", 6);
			Assert.Equal(9, MissionManager.challenge);
			var hospital = Mm.ospitalChallenge.hospitalStop;
			Assert.Equal("hospital", hospital.stopTopic);
			Wait(runner, 39f, 20f);
			Assert.True(hospital.isStop);
			Wait(runner, 2f, 20f);
			Assert.False(hospital.isStop);
			Mm.tm.SetTopicTo("edoLocationReveal", true);
			runner.RunFrames(1);
			Assert.True(hospital.isStop);
		});
	}

	[Fact]
	public void PointsOfInterestAndStopsOpenTheirTopicsAsTheCarNearsThem()
	{
		Quiet(() =>
		{
			var runner = StartLevel("LEVEL_CIVITAVECCHIA", 2);
			var player = Mm.rg.playerCar;
			for (int i = 0; i < 300 && !Mm.poiList.Any(p => p.topic == "piombinoLandmark"); i++) runner.RunFrames(1);
			var poi = Mm.poiList.Single(p => p.topic == "piombinoLandmark");
			var stop = Mm.stopBlocks[0];
			Assert.Equal("hitch3", stop.stopTopic);
			Place(player, poi.roadBlockIndex - 8);
			runner.RunFrames(15);
			Assert.True(Topic("piombinoLandmark"));
			Place(player, poi.roadBlockIndex - 3);
			runner.RunFrames(20);
			Assert.False(Topic("piombinoLandmark"));
			Place(player, poi.roadBlockIndex + 1);
			runner.RunFrames(20);
			Assert.True(Topic("piombinoLandmarkPassed"));
			Assert.DoesNotContain(poi, Mm.poiList);
			Place(player, stop.blockIndex - 8);
			runner.RunFrames(20);
			Assert.True(Topic("hitch3"));
		});
	}
}
