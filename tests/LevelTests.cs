/*
 * Starts level scenes as a new process would and checks the generated road and the cars. The road
 * theory checks that the blocks chain end to end, that the single fork sits at forkPosition and
 * faces its side, and that the branch runs off that side. It also checks that stop blocks lie
 * before the fork and that a second start rebuilds the same sequences and end point. The drive
 * test accelerates through a click and checks progress along the spline and the live traffic. The
 * setup test instantiates car prefabs and checks that each takes its model's carsProperties entry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Job 5 (drive a level): the level scenes' road generation and the car set up per model (issue 5), through the start
// program's level builders and the player loop.
[Collection("engine")]
public class LevelTests
{
	static Runner StartLevel(string scene)
	{
		TestData.StartAsANewProcess();
		var runner = new Runner(new Runner.Options { Data = TestData.Folder(), Scene = scene });
		runner.Start();
		// One frame lets the level's start code build the road before the tests read it.
		runner.RunFrames(1);
		return runner;
	}

	[Theory]
	[InlineData("LEVEL_ROMA", true)]
	[InlineData("LEVEL_BRACCIANO", false)]
	public void TheLevelBuildsItsRoadEndToEndWithTheForkOnItsSideAndTheSameRoadForTheSameSeed(string scene, bool rightFork)
	{
		var output = Engine.Output;
		Engine.Output = s => { };
		try
		{
			StartLevel(scene);
			var rg = Object.FindObjectOfType<RoadGenerator>();
			var main = rg.mainRoadBlocks;
			Assert.Equal(rg.primary_road_length, main.Length);
			Assert.Equal(Enumerable.Range(0, main.Length), main.Select(b => b.blockIndex));
			for (int i = 1; i < main.Length; i++)
				Assert.True(Vector3.Distance(main[i - 1].transform.Find("m0").position, main[i].transform.position) < 1e-3f);
			// The road points run in reverse block order: the list ends with block 0's last point
			// and starts with the last block's first point.
			Assert.Same(main[0].middlePoints.Last(), rg.roadMPoints.Last());
			Assert.Same(main.Last().middlePoints[0], rg.roadMPoints[0]);

			var fork = main.Single(b => b.isFork);
			// The index is truncated, so for example a 100-block road with forkPosition 0.5 puts
			// the fork at block 50.
			Assert.Equal((int)(main.Length * rg.forkPosition), fork.blockIndex);
			Assert.Equal(rightFork, rg.IsRightFork());
			// A left fork is mirrored through a negative x scale.
			Assert.Equal(rightFork ? 1f : -1f, fork.transform.localScale.x);
			var branch = rg.forkRoadBlocks;
			Assert.Equal(rg.secondary_road_length, branch.Length);
			Assert.All(branch, b => Assert.True(b.isBranch));
			Assert.Equal(Enumerable.Range(0, branch.Length), branch.Select(b => b.blockIndex));
			Assert.Equal(rightFork, branch.Last().transform.position.x > main.Last().transform.position.x);
			Assert.All(rg.mm.stopBlocks, s => Assert.True(s.isStop && s.isStraight && s.blockIndex < fork.blockIndex));

			// The sequences and end position are kept to compare with a second start of the same
			// scene, which must rebuild the same road.
			var sequence = rg.mainRoadSequence + "|" + rg.forkRoadSequence;
			var end = main.Last().transform.position;
			StartLevel(scene);
			rg = Object.FindObjectOfType<RoadGenerator>();
			Assert.Equal(sequence, rg.mainRoadSequence + "|" + rg.forkRoadSequence);
			Assert.Equal(end, rg.mainRoadBlocks.Last().transform.position);
		}
		finally { Engine.Output = output; }
	}

	[Fact]
	public void WithAccelerateOnThePlayerCarDrivesAlongTheRoadAmongTheTraffic()
	{
		var log = new List<string>();
		var output = Engine.Output;
		Engine.Output = log.Add;
		try
		{
			var runner = StartLevel("LEVEL_ROMA");
			runner.RunFrames(5);
			// The click is sent straight to the event system rather than scripted, and it must
			// report that it was handled.
			Assert.True(EventSystem.Click(GameObject.Find("AccelerateToggle")));
			runner.RunFrames(420);
			var car = GameObject.Find("PlayerCar Test").GetComponent<car>();
			// After 420 frames the car must be at block 3 or later; the message reports the block
			// it reached.
			Assert.True(car.currentRBIndex >= 3, "block " + car.currentRBIndex);
			Assert.Equal(car.currentRBIndex, car.currentRoadBlock.blockIndex);
			Assert.True(car.currentSpeed > car.minSpeed);
			var rg = car.rg;
			// The car sits within 0.3 of the right-lane spline point at its recorded progress.
			Assert.True(Vector3.Distance(car.transform.position, rg.splineSystem1a.point((float)car.currentPathPercentRight)) < 0.3f);
			// Exactly maxTrafficNumber traffic cars must be active and moving; destroyed entries
			// count as false and are skipped.
			Assert.Equal(rg.maxTrafficNumber, rg.aiCars1a.Count(t => t && t.gameObject.activeSelf && t.speed > 0));
			Assert.DoesNotContain(log, l => l.Contains("Exception"));
		}
		finally { Engine.Output = output; }
	}

	[Fact]
	public void ACarSetUpAsAModelCarriesThatModelsPropertiesBodyAndSounds()
	{
		// No scene is loaded; only a SUN object exists before the car is instantiated from its
		// prefab.
		Engine.Reset();
		new GameObject("SUN");
		// These statics select the model and colour for the player car; finally puts them back for
		// later tests.
		SelectCar.selectedCar = (int)CARS.PiaggioApe;
		SelectCar.colorIndex = 1;
		try
		{
			var player = Object.Instantiate(Scenes.CarPrefab()).GetComponent<car>();
			var ape = player.carsProperties[(int)CARS.PiaggioApe];
			Assert.Equal(CARS.PiaggioApe, player.selectedCar);
			Assert.Equal((ape.topSpeed, ape.minSpeed, ape.accelTime), (player.topSpeed, player.minSpeed, player.accelTime));
			Assert.Same(ape.carBody, player.currentCar);
			Assert.Same(ape.carCollider, player.carCollider);
			// Only the chosen model's body is left active.
			Assert.Equal(new[] { ape.carBody }, player.carsProperties.Select(p => p.carBody).Where(b => b.activeSelf));
			Assert.Equal("event:/Cars/Small/small_engine", player.engineSound.Event);
			Assert.Equal(ape.carColors[1], player.carCollider.GetComponent<Renderer>().materials[0].color);
			// The first collision point lies further forward than half the collider's length.
			Assert.True(player.collisionPoints[0].localPosition.z > ape.carCollider.size.z * 0.5f);

			var traffic = Object.Instantiate(Scenes.CarPrefab(true)).GetComponent<car>();
			// The traffic car gets its model after instantiation, so CarSetup is called to apply
			// it.
			traffic.selectedCar = CARS.VolkswagenTransporter;
			traffic.CarSetup();
			var van = traffic.carsProperties[(int)CARS.VolkswagenTransporter];
			Assert.Equal(van.topSpeed, traffic.topSpeed);
			Assert.Same(van.carBody, traffic.currentCar);
			Assert.False(traffic.carsProperties[(int)CARS.Fiat127].carBody.activeSelf);
			Assert.Equal("event:/Cars/Large/large_horn", traffic.hornSound.Event);
		}
		finally
		{
			SelectCar.selectedCar = -1;
			SelectCar.colorIndex = 0;
		}
	}
}
