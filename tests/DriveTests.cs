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
		MissionManager.nextLevel = false;
		MissionManager.firstScene = true;
		MissionManager.loadingScene = false;
		SelectCar.selectedCar = -1;
		var output = Engine.Output;
		Engine.Output = m_Log.Add;
		Scenes.RoadLength = 40;
		try
		{
			m_Runner = new Runner(new Runner.Options { Data = TestData.Folder(), Scene = "LEVEL_ROMA", Input = "5 click AccelerateToggle" });
			m_Runner.Start();
			for (int i = 0; i < limit && m_Runner.RunFrames(1) == 1 && step(Player); i++) { }
		}
		finally { Engine.Output = output; Scenes.RoadLength = 143; System.IO.File.WriteAllLines("/tmp/drive/x/" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".log", m_Log); }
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
	public void TheCarChangesLaneOnASwipeCountsAHitOnceAndPullsOverAtAStopUntilItsDialogueReleasesIt()
	{
		bool left = false, back = false, stopped = false, released = false;
		int hits = -1, hitAt = 0, swiped = 0;
		RoadBlock stop = null;
		Drive(car =>
		{
			var mm = car.rg.mm;
			bool clear = !car.rg.aiCars1b.Any(t => t && t.gameObject.activeSelf && Vector3.Distance(t.transform.position, car.transform.position) < 8f);
			if (swiped == 0 && Time.frameCount > 200 && car.isOnRightLane && !car.stoppingCar && clear) { swiped = Time.frameCount; Add(1, "swipe", "left"); }
			if (swiped > 0 && Time.frameCount == swiped + 40) { left = !car.isOnRightLane; Add(1, "swipe", "right"); }
			if (swiped > 0 && Time.frameCount == swiped + 80) back = car.isOnRightLane;
			if (stop == null && car.currentRBIndex == mm.stopBlocks[0].blockIndex - 1) { stop = mm.stopBlocks[0]; SteerRight(60); }
			stopped |= car.stoppedAtBlock == stop && stop != null;
			if (stopped && !released) TapNow(60);
			released = stopped && !car.stoppingCar;
			if (released && hits < 0)
			{
				var oncoming = car.rg.aiCars1b.FirstOrDefault(t => t && t.gameObject.activeSelf && Vector3.Dot(car.transform.forward, t.transform.position - car.transform.position) is float d && d > 0.8f && d < 1.5f);
				if (oncoming && car.isOnRightLane) { hits = mm.collisionsCounter; Add(1, "swipe", "left"); }
			}
			if (hits >= 0 && hitAt == 0 && mm.collisionsCounter > hits) hitAt = Time.frameCount;
			return hitAt == 0 || Time.frameCount < hitAt + 60;
		}, 4000);
		var player = Player;
		Assert.True(left && back, "lane change");
		Assert.True(released, "released from the stop");
		Assert.True(player.rg.mm.tm.GetTopicValue(stop.stopTopic == "" ? "hitch1Go" : stop.stopTopic + "Go", false));
		Assert.False(stop.isStop);
		Assert.NotEqual(0, hitAt);
		Assert.Equal(hits + 1, player.rg.mm.collisionsCounter);
		Assert.True(player.currentSpeed > 0f);
	}
}
