// The level's challenges (job 7): the cars and props MissionManager's challenge fields name, the tutorial's hints, and
// the start program's report of a challenge as it runs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	// The challenges' cars and props, all off until MissionManager.SetUpChallenge switches on the level's own: under
	// "CHALLENGES" the duel rival (a little ahead of the player), the car to tail (not one the traffic recycles), the
	// police car, three racers (on a grid with the player: one beside it, two a row ahead), the race start, finish
	// ("RaceEnd" with CheckRaceEnd, a trigger) and its five lights; and the log of the challenge.
	public static void ChallengeObjects(MissionManager mm, RoadGenerator rg, GameObject carPrefab, GameObject trafficPrefab)
	{
		var parent = Build.Object("CHALLENGES").transform;
		car Car(string name, GameObject prefab, CARS model)
		{
			var go = UnityEngine.Object.Instantiate(prefab, parent);
			go.name = name;
			go.SetActive(false);
			var c = go.GetComponent<car>();
			c.aiCar = prefab == carPrefab;
			c.selectedCar = model;
			c.rg = rg;
			return c;
		}
		mm.collisionsChallenge.maxCollisions = 3;
		mm.duelChallenge.rival = Car("Rival", carPrefab, CARS.LotusEsprit);
		mm.duelChallenge.rival.currentPathPercentRight = mm.duelChallenge.rival.currentPathPercentLeft = 0.01f;
		mm.tailCarChallenge.terrorist = Car("Terrorist", trafficPrefab, CARS.CitroenSM).trafficScript;
		mm.tailCarChallenge.terrorist.spawned = false;
		mm.tailCarChallenge.maxIndexDistance = 10;
		mm.tailCarChallenge.maxDistanceAbs = 15;
		mm.tailCarChallenge.carColor = Color.black;
		mm.policeChallenge.police = Car("Police", carPrefab, CARS.Police);
		mm.policeChallenge.sirenSound = Emitter("Siren", parent, "event:/Cars/Extra/siren");
		mm.raceChallenge.racers = new[] { Car("Racer0", carPrefab, CARS.LanciaStratos), Car("Racer1", carPrefab, CARS.Datsun240z), Car("Racer2", carPrefab, CARS.FordCapri) };
		for (int i = 0; i < 3; i++)
		{
			var racer = mm.raceChallenge.racers[i];
			racer.currentPathPercentRight = racer.currentPathPercentLeft = i == 0 ? 0f : 0.005f;
			racer.currentOffset = racer.targetValue = i == 1 ? 0f : 2f;
		}
		mm.raceChallenge.raceStart = Build.Object("RaceStart", parent, false);
		mm.raceChallenge.raceEnd = Build.Object("RaceEnd", parent, false);
		mm.raceChallenge.raceEnd.AddComponent<CheckRaceEnd>();
		var finish = mm.raceChallenge.raceEnd.AddComponent<BoxCollider>();
		finish.isTrigger = true;
		finish.size = new Vector3(2f, 1f, 0.2f);
		mm.raceChallenge.raceLights = Enumerable.Range(0, 5).Select(i => Build.Object("RaceLight" + i, parent, false)).ToArray();
		mm.raceChallenge.lightsSound = Emitter("LightsSound", parent, "event:/Race/lights");
		mm.raceChallenge.startSound = Emitter("StartSound", parent, "event:/Race/start");
		mm.ospitalChallenge.carColor = Color.white;
		Build.Add<ChallengeLog>("ChallengeLog", parent).mm = mm;
	}

	// The tutorial's hints: "TutorialCanvas" with Tutorial, its text, the touch, hover and halo sprites and its fade. Its
	// night road has one car a lane: the slow car to overtake (the first, which RoadGenerator slows) and the oncoming
	// second car to dodge back from.
	static void TutorialCanvas(MissionManager mm, car player, RoadGenerator rg)
	{
		var canvas = Build.Canvas("TutorialCanvas").transform;
		var tutorial = canvas.gameObject.AddComponent<Tutorial>();
		tutorial.ds = mm.ds;
		tutorial.playerCar = player;
		tutorial.StopPathPercent = 0.11f;
		rg.maxTrafficNumber = 1;
		tutorial.slowCar = rg.trafficParent.GetChild(0).GetComponent<Traffic>();
		tutorial.slowCar.tutorialStartPosition = 0.03f;
		tutorial.secondCar = rg.trafficParent.GetChild(rg.maxTrafficNumber).GetComponent<Traffic>();
		tutorial.secondCar.tutorialStartPosition = 0.075f;
		tutorial.accelerateButton = mm.ds.accelerateToggleRectTransform;
		tutorial.acceleratehaloSprite = (RectTransform)mm.ds.accelerateToggleRectTransform.Find("Halo");
		RectTransform Sprite(string name)
		{
			var image = Build.Rect(name, canvas).gameObject.AddComponent<RawImage>();
			image.enabled = false;
			return image.rectTransform;
		}
		tutorial.touchSprite = Sprite("Touch");
		tutorial.hoverSprite = Sprite("Hover");
		tutorial.haloSprite = Sprite("Halo");
		tutorial.tutorialText = Build.Tmp("TutorialText", canvas);
		tutorial.tutorialText.gameObject.AddComponent<ChangeFont>();
		var fade = Build.Image("TutorialFade", canvas);
		fade.color = Color.black;
		tutorial.fadeOut = fade.gameObject.AddComponent<UIFadeInOut>();
	}

	// The start program's report of the level's challenge: its number and stops at the start, then a line whenever a part
	// of its state changes (the challenge's standing and topic, the points of interest MissionManager holds, the car's
	// lane and collisions, the tutorial's step, collisions, rival, terrorist, police, race, hospital window).
	class ChallengeLog : MonoBehaviour
	{
		public MissionManager mm;
		readonly List<KeyValuePair<string, Func<string>>> m_Probes = new List<KeyValuePair<string, Func<string>>>();
		readonly Dictionary<string, string> m_Last = new Dictionary<string, string>();

		void Probe(string name, Func<string> value) { m_Probes.Add(new KeyValuePair<string, Func<string>>(name, value)); }

		void Start()
		{
			var rg = mm.rg;
			var player = rg.playerCar;
			int n = MissionManager.challenge;
			Debug.Log($"[challenge] {n} in scene {MissionManager.selectedScene}, stops {string.Join(" ", mm.stopBlocks.Select(s => s.stopTopic + "@" + s.blockIndex))}");
			Probe("won", () => mm.challengeWin.ToString());
			Probe("topic", () => mm.tm.GetTopicValue("challenge" + n + "Complete", false) ? "challenge" + n + "Complete" : "");
			Probe("in challenge", () => mm.inChallenge.ToString());
			Probe("stopped at", () => player.stoppedAtBlock ? player.stoppedAtBlock.stopTopic + "@" + player.stoppedAtBlock.blockIndex : "");
			Probe("points of interest", () => string.Join(" ", mm.poiList.Select(p => p.topic + "@" + p.roadBlockIndex + (p.isBranch ? "b" : ""))));
			Probe("ending", () => mm.endingDone.ToString());
			Probe("car", () => (player.isOnRightLane ? "right lane" : "left lane") + (player.collisionNow ? ", collision" : ""));
			if (n == 0)
			{
				var tutorial = FindObjectOfType<Tutorial>();
				Probe("tutorial", () => Tutorial.status.ToString());
				Probe("tutorial fade", () => tutorial.fadeOut.alpha > 0.5f ? "dark" : "clear");
			}
			if (n == 2) Probe("collisions", () => mm.collisionsCounter + "/" + mm.collisionsChallenge.maxCollisions);
			if (n == 3) Probe("rival block", () => (mm.duelChallenge.rival.currentRBIndex / 10 * 10).ToString());
			if (n == 4) Probe("time", () => $"{(int)mm.timeTrialChallenge.elapsedTime / 10 * 10}/{mm.timeTrialChallenge.maxTime:0}");
			if (n == 5) Probe("terrorist", () => $"{(int)Vector3.Distance(mm.tailCarChallenge.terrorist.transform.position, player.transform.position) / 5 * 5} units away, block {mm.tailCarChallenge.terrorist.carSystem.currentRBIndex / 5 * 5}, lost {mm.tailCarChallenge.terroristLost}");
			if (n == 7) Probe("police", () => $"{(mm.policeChallenge.police.gameObject.activeSelf ? "on" : "off")} arrested {mm.policeChallenge.arrested} done {mm.policeChallenge.arrestDone}");
			if (n == 8)
			{
				Probe("lights", () => string.Concat(mm.raceChallenge.raceLights.Select(l => l.activeSelf ? "o" : ".")));
				Probe("race", () => mm.raceChallenge.checkRaceEnd == null ? "" : $"finished {mm.raceChallenge.checkRaceEnd.raceFinished} player won {mm.raceChallenge.checkRaceEnd.playerWon}");
			}
			if (n == 9) Probe("hospital stop", () => mm.ospitalChallenge.hospitalStop == null ? "" : "open " + mm.ospitalChallenge.hospitalStop.isStop);
		}

		void Update()
		{
			foreach (var p in m_Probes)
			{
				var value = p.Value();
				if (m_Last.TryGetValue(p.Key, out var last) && last == value) continue;
				m_Last[p.Key] = value;
				Debug.Log($"[challenge] {p.Key} {value} (block {mm.currentRBIndex}{(mm.onBranch ? " branch" : "")}, path {mm.rg.playerCar.currentPathPercentRight:0.000}, t {Time.timeSinceLevelLoad:0.0})");
			}
		}
	}
}
