using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Job 5 (drive a level): LEVEL_ROMA's real builder and generator on a 40-block road (the level's 143 blocks take some
// 11,000 frames to drive; traffic keeps the level's density), played as a player would: the input is added as the
// player reacts to the road (tap the dialogue's choice, steer at a stop or the fork, swipe into a gap).
[Collection("engine")]
public class DriveTests
{
	readonly List<string> m_Log = new List<string>();
	Runner m_Runner;

	static car Player { get { return GameObject.Find("PlayerCar Test").GetComponent<car>(); } }

	void Drive(Func<car, bool> step, int limit)
	{
		TestData.StartAsANewProcess();
		var output = Engine.Output;
		Engine.Output = m_Log.Add;
		Scenes.RoadLength = 40;
		try
		{
			m_Runner = new Runner(new Runner.Options { Data = TestData.Folder(), Scene = "LEVEL_ROMA", Input = "5 click AccelerateToggle" });
			m_Runner.Start();
			for (int i = 0; i < limit && m_Runner.RunFrames(1) == 1 && step(Player); i++) { }
		}
		finally { Engine.Output = output; Scenes.RoadLength = 143; }
	}

	void Add(int inFrames, string action, string args = "") { m_Runner.Script.Add(Time.frameCount + inFrames, action, args); }
	void SteerRight(int frames) { Add(1, "hold", "540 960"); Add(3, "move-touch", "700 960"); Add(6, "move-touch", "840 960"); Add(frames, "release"); }
	void TapNow(int every) { if (Time.frameCount % every == 0) Add(1, "tap", "540 1300"); }

	[Theory]
	[InlineData(false, "LEVEL_CIVITAVECCHIA", LOCATIONS.Civitavecchia_l1)]
	[InlineData(true, "LEVEL_BRACCIANO", LOCATIONS.Bracciano_l2)]
	public void DrivenToTheRoadsEndTheCarArrivesAndTheLevelOfTheForkTakenLoads(bool steerAtFork, string next, LOCATIONS location)
	{
		int fork = -1;
		Drive(car =>
		{
			if (steerAtFork && fork < 0 && car.currentRBIndex == car.rg.mainRoadBlocks.First(b => b.isFork).blockIndex - 1) { fork = Time.frameCount; SteerRight(240); }
			else if (Time.frameCount > fork + 250) TapNow(100);
			return Engine.ActiveScene == "LEVEL_ROMA";
		}, 5000);
		Assert.Equal(next, Engine.ActiveScene);
		Assert.Equal(location, MissionManager.startLocation);
		Assert.Equal(steerAtFork, m_Log.Any(l => l.Contains("on the branch")));
		Assert.Contains(m_Log, l => l.Contains("arriving"));
		Assert.DoesNotContain(m_Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void SteeringRightAtAStopPullsTheCarOverUntilTheStopsDialogueReleasesIt()
	{
		bool stopped = false, released = false;
		RoadBlock stop = null;
		Drive(car =>
		{
			var mm = car.rg.mm;
			if (stop == null && car.currentRBIndex == mm.stopBlocks[0].blockIndex - 1) { stop = mm.stopBlocks[0]; SteerRight(120); }
			stopped |= stop != null && car.stoppedAtBlock == stop;
			if (stopped && !released) TapNow(60);
			released = stopped && !car.stoppingCar;
			return !released;
		}, 3000);
		Assert.True(released);
		Assert.True(Player.rg.mm.tm.GetTopicValue("hitch1Go", false));
		Assert.False(stop.isStop);
		Assert.Contains(m_Log, l => l.Contains("stopped at hitch1"));
	}

	[Fact]
	public void ASwipeMovesTheCarToTheOtherLane()
	{
		var offsets = new List<float>();
		Drive(car =>
		{
			int f = Time.frameCount;
			if (f == 200 || f == 250) { offsets.Add(car.currentOffset); Add(1, "swipe", f == 200 ? "left" : "right"); }
			return f < 320;
		}, 500);
		offsets.Add(Player.currentOffset);
		Assert.Equal(new[] { 0f, 2f, 0f }, offsets);
	}

	// A tap confirms on the frame of its release only, also when the next touch begins at once.
	[Fact]
	public void ATapConfirmsOnlyOnTheFrameOfItsRelease()
	{
		var taps = new List<bool>();
		Drive(car =>
		{
			int f = Time.frameCount;
			if (f == 200) { Add(1, "tap", "540 1300"); Add(3, "hold", "540 1300"); }
			if (f > 200) taps.Add(GameObject.Find("LanleLiaManager").GetComponent<WoAInput>().IsTap());
			return f < 206;
		}, 300);
		Assert.Equal(new[] { false, true, false, false, false, false }, taps);
	}

	// A long van put a little ahead in the player's lane: the player brakes to its speed and follows it without a hit.
	[Fact]
	public void FollowingACarAheadInTheLaneCountsNoCollision()
	{
		Traffic ahead = null;
		bool followed = false;
		Drive(car =>
		{
			if (Time.frameCount == 200)
			{
				ahead = car.rg.aiCars1a[0];
				ahead.carSystem.selectedCar = CARS.VolkswagenTransporter;
				ahead.carSystem.CarSetup();
				ahead.currentPathPercent = car.currentPathPercentRight + 2.5 / car.rg.splineSystem1a.distance;
			}
			followed |= ahead != null && car.trafficCarAhead == ahead;
			return Time.frameCount < 1400;
		}, 1500);
		Assert.True(followed);
		Assert.Equal(0, Player.rg.mm.collisionsCounter);
	}

	// A traffic car kept just ahead is hit again and again; the hits within two seconds count as one collision.
	[Fact]
	public void ACarHitIsCountedOnceInTwoSeconds()
	{
		var counted = new List<int>();
		int hits = 0;
		bool hit = false;
		Drive(car =>
		{
			var mm = car.rg.mm;
			var ahead = car.rg.aiCars1a[0];
			if (Time.frameCount >= 200 && Time.frameCount % 20 == 0) { ahead.currentPathPercent = car.currentPathPercentRight + 0.002; ahead.maxSpeed = 0; }
			if (car.collisionNow && !hit) hits++;
			hit = car.collisionNow;
			if (mm.collisionsCounter > counted.Count) counted.Add(Time.frameCount);
			return Time.frameCount < 400;
		}, 500);
		Assert.Equal(2, counted.Count);
		Assert.True(hits > 2);
		Assert.True(counted[1] - counted[0] >= 120);
	}
}
