/*
 * Lays out a level's road at startup, either by collecting one already placed in the scene or by
 * chaining road prefabs block by block, then surrounds it with sea and ground meshes and fills its
 * lanes with traffic. Awake picks the level settings from startLocation and seeds
 * UnityEngine.Random from seed. It then builds the main road and the fork through
 * TryCreatingMainRoad and TryCreatingForkRoad, which call CreateRoad and retry until the road's
 * end lands where they require, and starts the decorations and the SetAllTraffic coroutine. The
 * fork has to follow the main road, because it starts at the branch of the fork block that
 * CreateRoad records in secondary_road_start. roadMPoints and forkRoadMPoints, the roads' middle
 * points ordered from the road's end back to its start, are shared by CreateMesh, CreateSpline and
 * the decorations. SetAllTraffic turns them into lane splines and spreads inactive cars taken from
 * under trafficParent over them across several frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;
[Serializable]
public partial class RoadGenerator : MonoBehaviour
{
	/// <summary>
	/// Set by Awake from startLocation to Tutorial, One, Two or Three.
	/// </summary>
	[HideInInspector]
	public LEVEL LevelSelect;
	/// <summary>
	/// When true, Awake builds nothing and reads the blocks under the scene objects named NEW_ROAD
	/// and NEW_ROAD_BRANCH, the names CreateRoad gives its roads.
	/// </summary>
	public bool bakedScene;
	/// <summary>
	/// Chooses which settings block in Awake runs; a location that none of them lists keeps the
	/// field values as set.
	/// </summary>
	public LOCATIONS startLocation;
	/// <summary>
	/// One list of stop blocks per challenge, indexed by MissionManager.challenge; the chosen
	/// list's stops are laid along the main road or, in a baked scene, switched on.
	/// </summary>
	public CHALLENGESTOPS[] challengeStops = new CHALLENGESTOPS[10];
	public GameObject straight_road;
	public GameObject fork_road;
	public GameObject[] deg30_road;
	public GameObject[] deg60_road;
	public GameObject[] deg90_road;
	/// <summary>
	/// Block count of the main road, and the length GetTrafficPosition and the fork traffic count
	/// scale other lengths against; the tutorial sets it to 120.
	/// </summary>
	public int primary_road_length = 200;
	public float[] roadStraightness = new float[] { 0.8f, 0.5f, 0.3f };
	/// <summary>
	/// Fraction of the main road at which the fork block goes; the branch gets the rest, so 200
	/// blocks at 0.8 put the fork at block 160 and give the branch 200 - 160 = 40 blocks.
	/// </summary>
	public float forkPosition = 0.8f;
	/// <summary>
	/// Middle points of every main road block, from the last block back to the first, each block's
	/// own points kept in their order; filled by CreateRoad or, in a baked scene, by Awake.
	/// </summary>
	public Transform[] roadMPoints;
	public RoadBlock[] mainRoadBlocks;
	public Transform[] forkRoadMPoints;
	public RoadBlock[] forkRoadBlocks;
	/// <summary>
	/// Vertices of the mesh part CreateMesh built last, overwritten for each part; meshVertices2D
	/// holds their x and z for the Triangulator.
	/// </summary>
	public Vector3[] meshVertices;
	public Vector2[] meshVertices2D;
	public Material seaMat;
	public Material groundMat;
	public Texture2D forkTexture;
	public Texture2D forkTextureR;
	public LayerMask roadLayerMask;
	public LayerMask groundLayerMask;
	public LayerMask seaLayerMask;
	/// <summary>
	/// Chooses sea plus ground over two ground meshes in TerrainCreator; CreateMesh clears it.
	/// </summary>
	private bool coastalRoad = true;
	/// <summary>
	/// Fractions of the road, counted from its start, between which CreateMesh lays the coast edge
	/// on the road itself; outside them the edge moves landProportion units toward the water side.
	/// Both at 1, as the tutorial and Siena_l4 set them, leave only the road's last point on the
	/// edge.
	/// </summary>
	[HideInInspector]
	public float waterStart;
	[HideInInspector]
	public float waterEnd = 1f;
	/// <summary>
	/// Number of sections CreateMesh cuts the road into along its length, each built as its own
	/// meshes.
	/// </summary>
	public int roadSplitNum = 8;
	public bool forkedRoad = true;
	private bool rightFork = true;
	/// <summary>
	/// Sign of the world x side the water lies on, -1 for -x; the sea mesh width and the coast
	/// shift are multiplied by it, and groundDirection holds the side for the ground.
	/// </summary>
	private int waterDirection = -1;
	private int groundDirection = 1;
	/// <summary>
	/// Width in world units of the background meshes before CreateMesh applies the side sign and,
	/// for most sections, a quarter.
	/// </summary>
	private int backgroundMeshesWidth = 120;
	private int backgroundMeshesHeight = 50;
	/// <summary>
	/// Fractions of the road at its start and end whose blocks use roadStraightness[0] and [2];
	/// Awake only logs values outside 0 to 1.
	/// </summary>
	public float coastStart = 0.2f;
	public float coastEnd = 0.2f;
	/// <summary>
	/// Set once CreateRoad has placed a fork block, so a road gets only one; a failed main road
	/// clears it so the next try places the fork again.
	/// </summary>
	private bool branchAdded;
	public int secondary_road_length = 20;
	/// <summary>
	/// The branch child of the main road's fork block; its m0 point is where the fork road starts,
	/// and its RoadBlock is passed to CreateRoad as the fork's start block.
	/// </summary>
	private GameObject secondary_road_start;
	/// <summary>
	/// Height of the sea mesh, also given to foamGen; set per location in Awake.
	/// </summary>
	private float waterHeight;
	private GameObject[] thisChallengeStops;
	public DecorationsGenerator decorationsGen;
	public FoamGenerator foamGen;
	/// <summary>
	/// Zero makes Awake pick one; the value then seeds UnityEngine.Random and decorationsGen, so
	/// the drawn turns, curve variants and random arrays follow from it.
	/// </summary>
	public int seed;
	public bool noDecorations;
	/// <summary>
	/// Cars per main road lane; Awake sets it to 0 for challenge 8, and each fork lane gets the
	/// share of it that the fork's length is of the main road's.
	/// </summary>
	public int maxTrafficNumber = 10;
	/// <summary>
	/// When true, SetAllTraffic places no cars on either left lane.
	/// </summary>
	private bool trafficOnlyOnRight;
	public Traffic aiCar;
	/// <summary>
	/// When false, CreateSpline returns a SplineAsset's stored spline whenever it has points,
	/// instead of building one from the road.
	/// </summary>
	public bool overwriteSpline;
	[HideInInspector]
	public LTSpline splineSystem1a;
	public SplineAsset splineAsstet1a;
	public Traffic[] aiCars1a;
	[HideInInspector]
	public LTSpline splineSystem1b;
	public SplineAsset splineAsstet1b;
	public Traffic[] aiCars1b;
	[HideInInspector]
	public LTSpline splineSystem2a;
	public SplineAsset splineAsstet2a;
	public Traffic[] aiCars2a;
	[HideInInspector]
	public LTSpline splineSystem2b;
	public SplineAsset splineAsstet2b;
	public Traffic[] aiCars2b;
	/// <summary>
	/// Set at the end of SetAllTraffic, after every car it places is out.
	/// </summary>
	private bool splinesCreated;
	public car playerCar;
	public MissionManager mm;
	public int shoreThickness = 5;
	public Material shoreMaterial;
	[HideInInspector]
	public bool tutorial;
	public Transform trafficParent;
	/// <summary>
	/// Twenty values drawn at the end of Awake, read in turn by GetTrafficPosition with
	/// currentRandomValue as a wrapping index.
	/// </summary>
	private float[] randomValues;
	private int currentRandomValue;
	/// <summary>
	/// When true, CreateRoad takes each block's turn from mainRoadSequence or forkRoadSequence
	/// instead of drawing it.
	/// </summary>
	public bool loadFromSequence;
	public string mainRoadSequence = string.Empty;
	public string forkRoadSequence = string.Empty;
	[NonSerialized]
	public static int carNumber;
	/// <summary>
	/// World units the coast edge moves off the road outside the water stretch in CreateMesh.
	/// </summary>
	private float landProportion = 12f;
	public virtual bool IsRightFork() => rightFork;
	public virtual void Awake()
	{
		// Random.Range over ints excludes its maximum, so a picked seed is 1 to 999999998; seeding
		// before any road is drawn makes every later draw in this class follow from it.
		if (seed == 0)
		{
			seed = UnityEngine.Random.Range(1, 999999999);
		}
		UnityEngine.Random.seed = seed;
		decorationsGen.seed = seed;
		// Editor-only check of every challenge's stop lists; a missing stop is only logged.
		if (Application.isEditor)
		{
			int i = 0;
			for (; i < challengeStops.Length; i++)
			{
				int j = 0;
				for (; j < challengeStops[i].stops.Length; j++)
				{
					if (challengeStops[i].stops[j] == null)
					{
						Debug.LogError("A CHALLENGE STOP IS MISSING");
					}
				}
			}
		}
		// The tutorial is Rome_l0 opened as selected scene 7: a 120 block road with no coast and
		// no fork, and decorations that all use Rome_l0 without unique pieces.
		if (startLocation == LOCATIONS.Rome_l0 && MissionManager.selectedScene == 7)
		{
			coastalRoad = false;
			forkedRoad = false;
			rightFork = false;
			waterHeight = -0.3f;
			waterDirection = -1;
			waterStart = 1f;
			waterEnd = 1f;
			groundDirection = 1;
			LevelSelect = LEVEL.Tutorial;
			decorationsGen.startLocation = LOCATIONS.Rome_l0;
			decorationsGen.endLocation = LOCATIONS.Rome_l0;
			decorationsGen.secondaryLocation = LOCATIONS.Rome_l0;
			decorationsGen.skipUnique = true;
			primary_road_length = 120;
			tutorial = true;
		}
		else
		{
			if (startLocation == LOCATIONS.Rome_l0)
			{
				coastalRoad = true;
				forkedRoad = true;
				rightFork = true;
				waterHeight = -0.305f;
				waterDirection = -1;
				waterStart = 0.3f;
				waterEnd = 1f;
				groundDirection = 1;
				LevelSelect = LEVEL.One;
				decorationsGen.startLocation = LOCATIONS.Rome_l0;
				decorationsGen.endLocation = LOCATIONS.Civitavecchia_l1;
				decorationsGen.secondaryLocation = LOCATIONS.Bracciano_l2;
			}
		}
		// Each location block below tests startLocation on its own and sets the same group of
		// fields, waterStart and waterEnd marking where along the road the coast meets it.
		if (startLocation == LOCATIONS.Civitavecchia_l1)
		{
			coastalRoad = true;
			forkedRoad = true;
			rightFork = true;
			waterHeight = -0.3f;
			waterDirection = -1;
			waterStart = 0f;
			waterEnd = 0.3f;
			groundDirection = 1;
			LevelSelect = LEVEL.Two;
			decorationsGen.startLocation = LOCATIONS.Civitavecchia_l1;
			decorationsGen.endLocation = LOCATIONS.Piombino_l3;
			decorationsGen.secondaryLocation = LOCATIONS.Siena_l4;
		}
		if (startLocation == LOCATIONS.Bracciano_l2)
		{
			coastalRoad = true;
			forkedRoad = true;
			// A left fork: the fork block is mirrored, and TryCreatingForkRoad wants the branch to
			// end to the left of the main road.
			rightFork = false;
			waterHeight = -0.01f;
			// Water on the +x side and ground on -x; CreateMesh also shifts this location's sea
			// edge past waterEnd.
			waterDirection = 1;
			waterStart = 0.1f;
			waterEnd = 0.7f;
			groundDirection = -1;
			LevelSelect = LEVEL.Two;
			decorationsGen.startLocation = LOCATIONS.Bracciano_l2;
			decorationsGen.endLocation = LOCATIONS.Siena_l4;
			decorationsGen.secondaryLocation = LOCATIONS.Piombino_l3;
		}
		if (startLocation == LOCATIONS.Piombino_l3)
		{
			coastalRoad = true;
			forkedRoad = false;
			rightFork = true;
			waterHeight = -1.5f;
			waterDirection = -1;
			waterStart = 0f;
			waterEnd = 0.81f;
			groundDirection = 1;
			LevelSelect = LEVEL.Three;
			decorationsGen.startLocation = LOCATIONS.Piombino_l3;
			decorationsGen.endLocation = LOCATIONS.Viareggio_l5;
			decorationsGen.secondaryLocation = LOCATIONS.Viareggio_l5;
		}
		if (startLocation == LOCATIONS.Siena_l4)
		{
			coastalRoad = false;
			forkedRoad = false;
			rightFork = false;
			waterHeight = 0f;
			waterDirection = -1;
			waterStart = 1f;
			waterEnd = 1f;
			groundDirection = 1;
			LevelSelect = LEVEL.Three;
			decorationsGen.startLocation = LOCATIONS.Siena_l4;
			decorationsGen.endLocation = LOCATIONS.Viareggio_l5;
			decorationsGen.secondaryLocation = LOCATIONS.Viareggio_l5;
		}
		// thisChallengeStops is the same array object as the challenge's entry, so the write below
		// changes challengeStops too.
		thisChallengeStops = challengeStops[MissionManager.challenge].stops;
		// With the helpSiena topic set on challenge 9, the second stop becomes the plain straight
		// prefab; CreateRoad still lays it in that stop's slot and registers it as a stop.
		if (MissionManager.challenge == 9 && mm.ds.linecodeManager.m_gTopicManager.GetTopicValue("helpSiena", false))
		{
			thisChallengeStops[1] = straight_road;
		}
		// Baked scene: only the current challenge's stops stay active, and those with a RoadBlock
		// are registered with the mission manager in list order.
		if (bakedScene)
		{
			for (int j = 0; j < challengeStops.Length; j++)
			{
				if (j != MissionManager.challenge && challengeStops[j].stops.Length > 0)
				{
					GameObject[] stops = challengeStops[j].stops;
					for (int k = 0; k < stops.Length; k++)
					{
						stops[k].SetActive(false);
					}
				}
			}
			for (int k = 0; k < thisChallengeStops.Length; k++)
			{
				thisChallengeStops[k].SetActive(true);
			}
			for (int k = 0; k < thisChallengeStops.Length; k++)
			{
				RoadBlock stopBlock = (RoadBlock)thisChallengeStops[k].GetComponent(typeof(RoadBlock));
				if (stopBlock)
				{
					mm.addStop(stopBlock);
				}
			}
			GameObject mainRoad = GameObject.Find("NEW_ROAD");
			// The array is sized by all children but only active ones fill it, so with inactive
			// children its last entries stay null.
			mainRoadBlocks = new RoadBlock[mainRoad.transform.childCount];
			List<Transform> points = new List<Transform>();
			int blockIndex = 0;
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(mainRoad.transform);
			while (enumerator.MoveNext())
			{
				object current = enumerator.Current;
				if (!(current is Transform))
				{
					current = RuntimeServices.Coerce(current, typeof(Transform));
				}
				Transform block = (Transform)current;
				if (block.gameObject.activeSelf)
				{
					mainRoadBlocks[blockIndex] = (RoadBlock)block.GetComponent(typeof(RoadBlock));
					UnityRuntimeServices.Update(enumerator, block);
					Transform[] middlePoints = mainRoadBlocks[blockIndex].middlePoints;
					// Each block's points go to the front, giving the same end-to-start order
					// CreateRoad builds.
					for (int m = middlePoints.Length - 1; m > -1; m--)
					{
						points.Insert(0, middlePoints[m]);
					}
					blockIndex++;
				}
			}
			roadMPoints = points.ToArray();
			if (forkedRoad)
			{
				// Same branch length the procedural path computes; the branch is then read like
				// the main road.
				secondary_road_length = (int)(primary_road_length - primary_road_length * forkPosition);
				GameObject forkRoad = GameObject.Find("NEW_ROAD_BRANCH");
				forkRoadBlocks = new RoadBlock[forkRoad.transform.childCount];
				points.Clear();
				blockIndex = 0;
				IEnumerator forkEnumerator = UnityRuntimeServices.GetEnumerator(forkRoad.transform);
				while (forkEnumerator.MoveNext())
				{
					object current = forkEnumerator.Current;
					if (!(current is Transform))
					{
						current = RuntimeServices.Coerce(current, typeof(Transform));
					}
					Transform block = (Transform)current;
					if (block.gameObject.activeSelf)
					{
						forkRoadBlocks[blockIndex] = (RoadBlock)block.GetComponent(typeof(RoadBlock));
						UnityRuntimeServices.Update(forkEnumerator, block);
						Transform[] middlePoints = forkRoadBlocks[blockIndex].middlePoints;
						for (int m = middlePoints.Length - 1; m > -1; m--)
						{
							points.Insert(0, middlePoints[m]);
						}
						blockIndex++;
					}
				}
				forkRoadMPoints = points.ToArray();
			}
			foamGen.waterHeight = waterHeight;
		}
		else
		{
			// Procedural path: decoration arrays first, then the main road, terrain and main road
			// decorations, then the fork, which needs the branch recorded while the main road was
			// built.
			foamGen.waterHeight = waterHeight;
			decorationsGen.GenerateDecArrays();
			// A failed try destroys its road and the loop calls again, with later random draws.
			while (!TryCreatingMainRoad())
			{
				Debug.Log("RoadGenerator MAIN Fail! Reloading level");
			}
			if (!noDecorations)
			{
				TerrainCreator();
				StartCoroutine(decorationsGen.AddDecorations(roadMPoints, true, roadMPoints.Length, waterStart, waterEnd, waterDirection, playerCar));
			}
			if (forkedRoad)
			{
				secondary_road_length = (int)(primary_road_length - primary_road_length * forkPosition);
				// The fork road starts at the branch's m0 point and takes its rotation.
				Transform branchStart = secondary_road_start.transform.Find("m0");
				Vector3 position = branchStart.position;
				Quaternion rotation = branchStart.rotation;
				while (!TryCreatingForkRoad(position, rotation))
				{
					Debug.Log("RoadGenerator BRANCH Fail! Reloading level");
				}
			}
			if (!noDecorations)
			{
				// Rounded to four decimals; 0.99996 rounds to 1, which becomes 0.999 so every
				// value stays below 1.
				decorationsGen.randomValues = new float[decorationsGen.randomNUMS];
				for (int i = 0; i < decorationsGen.randomNUMS; i++)
				{
					decorationsGen.randomValues[i] = Mathf.Round(UnityEngine.Random.value * 10000f) / 10000f;
					if (decorationsGen.randomValues[i] == 1f)
					{
						decorationsGen.randomValues[i] = 0.999f;
					}
				}
				decorationsGen.randomPercentages = new float[decorationsGen.randomNUMS];
				for (int j = 0; j < decorationsGen.randomNUMS; j++)
				{
					decorationsGen.randomPercentages[j] = Mathf.Round(UnityEngine.Random.value * 10000f) / 10000f;
					if (decorationsGen.randomPercentages[j] == 1f)
					{
						decorationsGen.randomPercentages[j] = 0.999f;
					}
				}
				if (forkedRoad)
				{
					// Fork decorations start only after both random arrays are filled, and are
					// given the main road's point count.
					StartCoroutine(decorationsGen.AddDecorations(forkRoadMPoints, false, roadMPoints.Length, waterStart, waterEnd, waterDirection, playerCar));
				}
			}
		}
		// Challenge 8 has no traffic; SetAllTraffic still builds the splines.
		if (MissionManager.challenge == 8)
		{
			maxTrafficNumber = 0;
		}
		// Started after both roads exist, since its first step builds splines from their points.
		StartCoroutine(SetAllTraffic());
		// These checks only log, after the values have already been used.
		if (forkPosition > 1f || forkPosition < 0f)
		{
			Debug.LogError("Fork position needs to be between 0 and 1");
		}
		if (coastStart > 1f || coastStart < 0f)
		{
			Debug.LogError("coastStart needs to be between 0 and 1");
		}
		if (coastEnd > 1f || coastEnd < 0f)
		{
			Debug.LogError("coastEnd needs to be between 0 and 1");
		}
		// Values for GetTrafficPosition; a draw of exactly 1 becomes 0.999.
		randomValues = new float[20];
		for (int j = 0; j < randomValues.Length; j++)
		{
			randomValues[j] = UnityEngine.Random.value;
			if (randomValues[j] == 1f)
			{
				randomValues[j] = 0.999f;
			}
		}
	}
	public virtual bool TryCreatingMainRoad()
	{
		// CreateRoad returns a new array of primary_road_length blocks, starting at the origin
		// facing +z.
		mainRoadBlocks = CreateRoad(Vector3.zero, Quaternion.identity, false, primary_road_length, mainRoadBlocks, null);
		// The road passes only if its last block ends within 250 units of x = 0; otherwise its
		// parent object is destroyed, branchAdded cleared so the next road gets a fork, and the
		// stops CreateRoad registered dropped.
		if (mainRoadBlocks[mainRoadBlocks.Length - 1].transform.position.x < -250 || mainRoadBlocks[mainRoadBlocks.Length - 1].transform.position.x > 250)
		{
			Debug.LogError("Error in creating main road");
			Destroy(mainRoadBlocks[0].transform.parent.gameObject);
			branchAdded = false;
			mm.stopBlocks = new List<RoadBlock>();
			return false;
		}
		return true;
	}
	public virtual bool TryCreatingForkRoad(Vector3 branchStartPosition, Quaternion branchStartRotation)
	{
		// Starting from the branch RoadBlock lets CreateRoad turn the road round when that branch
		// is mirrored.
		forkRoadBlocks = CreateRoad(branchStartPosition, branchStartRotation, true, secondary_road_length, forkRoadBlocks, secondary_road_start.GetComponent<RoadBlock>());
		// Fails when the branch ends on the wrong side of the main road's end: with rightFork
		// true, a branch ending at x = 30 against a main end at x = 50 gives true == true and is
		// rebuilt; a left fork needs the branch end strictly left.
		if (rightFork == forkRoadBlocks[forkRoadBlocks.Length - 1].transform.position.x < mainRoadBlocks[mainRoadBlocks.Length - 1].transform.position.x)
		{
			Debug.LogError("Error in creating fork road");
			Destroy(forkRoadBlocks[0].transform.parent.gameObject);
			return false;
		}
		return true;
	}
	/// <summary>
	/// Lays length blocks end to end under one new parent ("NEW_ROAD", or "NEW_ROAD_BRANCH" for the
	/// fork, the names a baked scene reads), each set on the "m0" exit point of the one before.
	/// Block 0 is straight. On the main road the fork block goes at forkPosition of the length
	/// (mirrored for a left fork) and this challenge's stops are spread evenly before it (over the
	/// whole road when there is no fork), but for the tutorial's first one, at a ninth of the road: inside the 0.1 to
	/// 0.13 of the path where Tutorial waits for it. Any other block is read from the sequence (signed turns in
	/// degrees, "0,30,-60"), or drawn: straight by the roadStraightness of its stretch ([0] up to
	/// coastStart of the road, [2] over the last coastEnd, [1] between), else a 30, 60 or 90 degree
	/// curve, turned left by a -1 x scale, on the side that keeps the road within 90 degrees of
	/// straight ahead (+z). A drawn road leaves its sequence behind for loadFromSequence.
	/// </summary>
	public virtual RoadBlock[] CreateRoad(Vector3 startPosition, Quaternion startRotation, bool isFork, int length, RoadBlock[] roadBlocks, RoadBlock startBlock)
	{
		GameObject road = new GameObject((!isFork) ? "NEW_ROAD" : "NEW_ROAD_BRANCH");
		// The passed array is not read; a new one of length entries is returned.
		roadBlocks = new RoadBlock[length];
		List<Transform> points = new List<Transform>();
		// Splitting an empty sequence gives one empty entry; the sequence is read only when
		// loadFromSequence is set, then needs an entry for every block, and entry 0 is skipped.
		string[] sequence = ((!isFork) ? mainRoadSequence : forkRoadSequence).Split(',');
		List<string> turns = new List<string>();
		Vector3 position = startPosition;
		Quaternion rotation = startRotation;
		// The points of a mirrored block face back along the road (see below), so a road leaving
		// one is turned round.
		if (startBlock && Mathf.Approximately(startBlock.transform.lossyScale.x, -1f))
		{
			rotation = rotation * Quaternion.Euler(0, 180, 0);
		}
		// Stops spread over the blocks before the fork: with 200 blocks, fork at 160 and three
		// stops they fall at 1 * 160 / 4 = 40, 80 and 120.
		int forkIndex = (int)(length * forkPosition);
		int stopsSpan = (!forkedRoad) ? length : forkIndex;
		int stopCount = 0;
		for (int i = 0; i < length; i++)
		{
			GameObject prefab = straight_road;
			bool mirrored = false;
			bool isStop = false;
			int turn = 0;
			// Only the main road gets a fork, and only while branchAdded is clear.
			if (!isFork && forkedRoad && !branchAdded && i == forkIndex)
			{
				prefab = fork_road;
				mirrored = !rightFork;
			}
			else if (!isFork && stopCount < thisChallengeStops.Length && i == ((tutorial && stopCount == 0) ? length / 9 : (stopCount + 1) * stopsSpan / (thisChallengeStops.Length + 1)))
			{
				prefab = thisChallengeStops[stopCount];
				stopCount++;
				isStop = true;
			}
			else if (i > 0)
			{
				if (loadFromSequence)
				{
					// int.Parse throws on an entry that is not a whole number; entries are signed
					// degrees.
					turn = int.Parse(sequence[i]);
				}
				else
				{
					float along = (float)i / length;
					// Block 30 of 200 lies at 0.15, so with coastStart 0.2 it uses
					// roadStraightness[0].
					int stretch = (along < coastStart) ? 0 : ((along > 1f - coastEnd) ? 2 : 1);
					if (UnityEngine.Random.value >= roadStraightness[stretch])
					{
						// Range(1, 4) over ints gives 1 to 3, so 30, 60 or 90 degrees, then a coin
						// flip for the sign.
						turn = 30 * UnityEngine.Random.Range(1, 4);
						if (UnityEngine.Random.value < 0.5f)
						{
							turn = -turn;
						}
						// heading is the current yaw mapped to -180..180 and rounded; heading 60
						// with +60 gives 120, so -60 is used instead, and if that side also passes
						// 90 the block stays straight.
						float heading = Mathf.Round(Mathf.DeltaAngle(0, rotation.eulerAngles.y));
						if (Mathf.Abs(heading + turn) > 90f)
						{
							turn = -turn;
						}
						if (Mathf.Abs(heading + turn) > 90f)
						{
							turn = 0;
						}
					}
				}
				if (turn != 0)
				{
					// The curve variant is drawn here even when the turn came from a sequence, so
					// a loaded road's variants still depend on the seed.
					GameObject[] curves = (Mathf.Abs(turn) == 30) ? deg30_road : ((Mathf.Abs(turn) == 60) ? deg60_road : deg90_road);
					prefab = curves[UnityEngine.Random.Range(0, curves.Length)];
					mirrored = turn < 0;
				}
			}
			// Stops, the fork and straight blocks record 0, so sequence entry i stays block i when
			// the road is reloaded.
			turns.Add(turn.ToString());
			GameObject block = Instantiate(prefab, position, rotation);
			if (mirrored)
			{
				block.transform.localScale = new Vector3(-1, 1, 1);
				// The scale mirrors the points' positions but not their rotations, so each point
				// (the fork's branch too) is turned to face back along the mirrored road. Its right
				// is then the road's left, which is how CreateSpline and the decorations read a
				// point with a -1 x scale: they flip their sideways offsets for it.
				foreach (RoadBlock part in block.GetComponentsInChildren<RoadBlock>())
				{
					foreach (Transform point in part.middlePoints)
					{
						// yaw is the point's yaw relative to the block; a point at 10 degrees ends
						// up at 180 - 10 = 170 degrees relative to it.
						float yaw = point.eulerAngles.y - block.transform.eulerAngles.y;
						point.rotation = block.transform.rotation * Quaternion.Euler(0, 180 - yaw, 0);
					}
				}
			}
			block.transform.parent = road.transform;
			RoadBlock roadBlock = block.GetComponent<RoadBlock>();
			roadBlock.blockIndex = i;
			roadBlock.isBranch = isFork;
			roadBlock.isFork = prefab == fork_road;
			// Follows turn only, so stop and fork blocks count as straight.
			roadBlock.isStraight = turn == 0;
			if (roadBlock.isFork)
			{
				// The branch of a main road thrown away stays until the frame ends; it is switched
				// off so that CreateSpline finds this one.
				if (secondary_road_start)
				{
					secondary_road_start.SetActive(false);
				}
				// The fork prefab needs a child named branch; Awake starts the fork road at its
				// m0.
				secondary_road_start = block.transform.Find("branch").gameObject;
				RoadBlock branch = secondary_road_start.GetComponent<RoadBlock>();
				branch.isBranch = true;
				branch.blockIndex = 0;
				branchAdded = true;
			}
			if (isStop)
			{
				// Stops are registered in the order they are laid, from the road's start.
				mm.addStop(roadBlock);
			}
			// Each block's points go in front, in their order, so the list runs from the road's
			// end back to its start, as a baked road's does.
			for (int m = roadBlock.middlePoints.Length - 1; m > -1; m--)
			{
				points.Insert(0, roadBlock.middlePoints[m]);
			}
			roadBlocks[i] = roadBlock;
			// Every block needs an m0 child; the next block is placed on it.
			Transform exit = block.transform.Find("m0");
			position = exit.position;
			rotation = (!mirrored) ? exit.rotation : (exit.rotation * Quaternion.Euler(0, 180, 0));
		}
		if (!isFork)
		{
			// Written on every try, so after the retry loops these hold the road that passed.
			roadMPoints = points.ToArray();
		}
		else
		{
			forkRoadMPoints = points.ToArray();
		}
		// Each drawn try overwrites the stored sequence, so the kept one matches the road that
		// passed.
		if (!loadFromSequence)
		{
			if (!isFork)
			{
				mainRoadSequence = String.Join(",", turns.ToArray());
			}
			else
			{
				forkRoadSequence = String.Join(",", turns.ToArray());
			}
		}
		return roadBlocks;
	}
	public virtual void OnDrawGizmosSelected()
	{
		// Drawn in the editor while selected, right lanes blue and left lanes magenta; lines join
		// points 0 through Length - 2 of each spline, and a sphere marks every point.
		if (splineSystem1a != null)
		{
			Gizmos.color = Color.blue;
			int i = splineSystem1a.pts.Length - 2;
			for (; i > 0; i--)
			{
				Gizmos.DrawLine(splineSystem1a.pts[i], splineSystem1a.pts[i - 1]);
			}
			int i2 = splineSystem1a.pts.Length - 1;
			for (; i2 >= 0; i2--)
			{
				Gizmos.DrawSphere(splineSystem1a.pts[i2], 0.01f);
			}
		}
		if (splineSystem1b != null)
		{
			Gizmos.color = Color.magenta;
			int i3 = splineSystem1b.pts.Length - 2;
			for (; i3 > 0; i3--)
			{
				Gizmos.DrawLine(splineSystem1b.pts[i3], splineSystem1b.pts[i3 - 1]);
			}
			int i4 = splineSystem1b.pts.Length - 1;
			for (; i4 >= 0; i4--)
			{
				Gizmos.DrawSphere(splineSystem1b.pts[i4], 0.01f);
			}
		}
		if (splineSystem2a != null)
		{
			Gizmos.color = Color.blue;
			int i5 = splineSystem2a.pts.Length - 2;
			for (; i5 > 0; i5--)
			{
				Gizmos.DrawLine(splineSystem2a.pts[i5], splineSystem2a.pts[i5 - 1]);
			}
			int i6 = splineSystem2a.pts.Length - 1;
			for (; i6 >= 0; i6--)
			{
				Gizmos.DrawSphere(splineSystem2a.pts[i6], 0.01f);
			}
		}
		if (splineSystem2b == null)
		{
			return;
		}
		Gizmos.color = Color.magenta;
		int i7 = splineSystem2b.pts.Length - 2;
		for (; i7 > 0; i7--)
		{
			Gizmos.DrawLine(splineSystem2b.pts[i7], splineSystem2b.pts[i7 - 1]);
		}
		int i8 = splineSystem2b.pts.Length - 1;
		for (; i8 >= 0; i8--)
		{
			Gizmos.DrawSphere(splineSystem2b.pts[i8], 0.01f);
		}
	}
	public virtual IEnumerator SetAllTraffic()
	{
		// Restarting the count makes the tutorial's first car number 0.
		carNumber = 0;
		// A value shared by every LTSpline, set before the lanes below are built.
		LTSpline.SUBLINE_COUNT = 40;
		splineSystem1a = CreateSpline(splineAsstet1a, "RightLane_MainRoad", true, false);
		splineSystem1b = CreateSpline(splineAsstet1b, "LeftLane_MainRoad", false, false);
		if (forkedRoad)
		{
			splineSystem2a = CreateSpline(splineAsstet2a, "RightLane_ForkRoad", true, true);
			splineSystem2b = CreateSpline(splineAsstet2b, "LeftLane_ForkRoad", false, true);
		}
		int rightTraffic = maxTrafficNumber;
		int leftTraffic = maxTrafficNumber;
		aiCars1a = new Traffic[rightTraffic];
		aiCars1b = new Traffic[leftTraffic];
		// The yield comes before each placement, so cars appear one per frame.
		for (int i = 0; i < rightTraffic; i++)
		{
			yield return null;
			aiCars1a[i] = DoTraffic(splineSystem1a, 1, primary_road_length, aiCars1a);
		}
		// In the tutorial, left lane cars wait while the player is being asked to change lane
		// left.
		while (tutorial && Tutorial.status == TutorialStatus.ChangeLaneLeft)
		{
			yield return null;
		}
		if (!trafficOnlyOnRight)
		{
			for (int j = 0; j < leftTraffic; j++)
			{
				yield return null;
				aiCars1b[j] = DoTraffic(splineSystem1b, -1, primary_road_length, aiCars1b);
			}
		}
		if (forkedRoad)
		{
			aiCars2a = new Traffic[maxTrafficNumber];
			aiCars2b = new Traffic[maxTrafficNumber];
			// Fork traffic waits until the player is on a block and then until that block belongs
			// to the branch; the second loop also ends if the player is on no block.
			while (!playerCar.currentRoadBlock)
			{
				yield return null;
			}
			while (playerCar.currentRoadBlock && !playerCar.currentRoadBlock.isBranch)
			{
				yield return null;
			}
			// Car count scales with the fork's share of the road: 10 * 40 / 200 = 2 gives cars 0
			// and 1 per lane, a share of 2.5 would give three, and both lanes get their car in the
			// same frame.
			for (int k = 0; k < 1f * maxTrafficNumber * secondary_road_length / primary_road_length; k++)
			{
				yield return null;
				aiCars2a[k] = DoTraffic(splineSystem2a, 1, secondary_road_length, aiCars2a);
				if (!trafficOnlyOnRight)
				{
					aiCars2b[k] = DoTraffic(splineSystem2b, -1, secondary_road_length, aiCars2b);
				}
			}
		}
		splinesCreated = true;
	}
	public virtual Traffic DoTraffic(LTSpline trafficArray, int direction, int road_length, Traffic[] localTraffic)
	{
		// The first inactive child under trafficParent, or null when every car is active.
		GameObject trafficObject = GetFirstUnusedTrafficCar();
		// The tutorial's first car is flagged for the tutorial and held at 0.5 speed.
		if (tutorial && carNumber == 0)
		{
			car carComponent = (car)trafficObject.GetComponent(typeof(car));
			carComponent.forceTutorialSlowCar = true;
		}
		trafficObject.SetActive(true);
		Traffic traffic = trafficObject.GetComponent<Traffic>();
		if (tutorial && carNumber == 0)
		{
			traffic.speed = 0.5f;
			traffic.maxSpeed = 0.5f;
		}
		// The running count is appended, so the fourth car handed out since SetAllTraffic began
		// gets 3.
		traffic.name = traffic.name + carNumber;
		carNumber++;
		traffic.spline = trafficArray;
		traffic.direction = direction;
		traffic.roadLength = road_length;
		traffic.rg = this;
		// The lane's array that SetAllTraffic is still filling, passed by reference.
		traffic.localTraffic = localTraffic;
		// Cars with direction -1 get their shadow projector's local yaw set to 180.
		if (direction == -1)
		{
			Transform shadowProjector = traffic.transform.Find("CarShadowProjector");
			if (shadowProjector)
			{
				Vector3 localEulerAngles = shadowProjector.localEulerAngles;
				localEulerAngles.y = 180;
				shadowProjector.localEulerAngles = localEulerAngles;
			}
		}
		return traffic;
	}
	public virtual float GetTrafficPosition(bool precise, int road_length)
	{
		// Starts from the player's current fraction along the path; when not precise, adds an
		// offset ahead of between 0.04 and 0.1 of the main road, rescaled to road_length.
		double position = playerCar.currentPathPercentRight;
		if (!precise)
		{
			// The rescale keeps the same block count: 0.04 of 200 blocks is 8, and on a 40 block
			// fork 0.04 * 200 / 40 = 0.2 of 40 is 8 too; a random value of 0.5 there gives 0.2 +
			// 0.5 * 0.3 = 0.35.
			float minOffset = 0.04f * primary_road_length / road_length;
			float maxOffset = 0.1f * primary_road_length / road_length;
			float offset = minOffset + randomValues[currentRandomValue] * (maxOffset - minOffset);
			// Cycles the 20 values, back to index 0 after index 19.
			currentRandomValue = (currentRandomValue + 1) % randomValues.Length;
			position += offset;
		}
		return (float)position;
	}
	public virtual GameObject GetFirstUnusedTrafficCar()
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(trafficParent.transform);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is Transform))
			{
				current = RuntimeServices.Coerce(current, typeof(Transform));
			}
			Transform child = (Transform)current;
			if (!child.gameObject.activeSelf)
			{
				return child.gameObject;
			}
		}
		Debug.LogError("No Traffic cars available!!!");
		return null;
	}
	/// <summary>
	/// Sideways clearance from a middle point along world x: 5 when the point faces along z, 10
	/// when it faces along x, about 8.5 at 45 degrees.
	/// </summary>
	private float GetRoadMinDistance(Transform mPoint) => 5 + 5 * Mathf.Abs(Vector3.Dot(mPoint.forward, Vector3.right));
	/// <summary>
	/// Builds one named background layer beside the road as roadSplitNum sections of flat polygons
	/// on the x-z plane, each triangulated and given UVs, a collider and a layer. Points run from
	/// the road's end to its start, so section 0 covers the road's end, and percent = (N - index) /
	/// N is the fraction along from the start. meshWidth carries the side sign.
	/// </summary>
	public virtual void CreateMesh(int meshHeigth, int meshWidth, float meshYPosition, string meshName, Material meshMat, int meshLayer, bool water)
	{
		coastalRoad = false;
		GameObject meshParent = new GameObject(meshName);
		UnityScript.Lang.Array points = new UnityScript.Lang.Array();
		// Fraction of the road over which the coast shift eases in: cubic before waterStart, fifth
		// power after waterEnd.
		float blendDistance = 0.02f;
		int sectionStart = 0;
		int partCount = 1;
		// Whole points per section, e.g. 600 points in 8 sections gives 75; the last section runs
		// to the final point and takes the remainder.
		float sectionLength = Mathf.Floor(roadMPoints.Length * 1f / roadSplitNum);
		for (int i = 0; i < roadSplitNum; i++)
		{
			int width = meshWidth;
			// Full width only for ground meshes of a forked road in sections up to 0.4 of the
			// list, at the road's end; all others get a quarter, so -120 becomes -30.
			if (water || !forkedRoad || i * 1f / roadSplitNum > 0.4f)
			{
				width = (int)(0.25f * meshWidth);
			}
			float sectionEnd = (i >= roadSplitNum - 1f) ? (roadMPoints.Length - 1) : sectionStart + sectionLength;
			float startPercent = (roadMPoints.Length - sectionStart) * 1f / roadMPoints.Length;
			float endPercent = (roadMPoints.Length - sectionEnd) * 1f / roadMPoints.Length;
			// Parts: 1 for water, the coast polygon; 10 for those forked-road end sections, the
			// polygon plus nine strips; 2 when the section's span from endPercent to startPercent
			// overlaps waterStart to waterEnd, the polygon plus a ground side quad; 3 otherwise,
			// three quads.
			partCount = water
				? 1
				: (forkedRoad && i * 1f / roadSplitNum < 0.4f)
					? 10
					: ((!(startPercent >= waterStart) || !(endPercent <= waterEnd))
						? 3
						: 2);
			float startOffset = 0;
			float endOffset = 0;
			for (int j = 0; j < partCount; j++)
			{
				points.Clear();
				// Three quads built from the section's two end points only, one on each side and
				// one across the road, so they do not follow its curve between them.
				if (partCount == 3)
				{
					if (j == 0)
					{
						points.Push(roadMPoints[sectionStart].position - groundDirection * new Vector3(GetRoadMinDistance(roadMPoints[sectionStart]), 0, 0));
						points.Push(roadMPoints[sectionStart].position - new Vector3(width, 0, 0));
						points.Push(roadMPoints[(int)sectionEnd].position - new Vector3(width, 0, 0));
						points.Push(roadMPoints[(int)sectionEnd].position - groundDirection * new Vector3(GetRoadMinDistance(roadMPoints[(int)sectionEnd]), 0, 0));
					}
					else if (j == 1)
					{
						float minDistance = GetRoadMinDistance(roadMPoints[sectionStart]);
						points.Push(roadMPoints[sectionStart].position + new Vector3(minDistance, 0, 0));
						points.Push(roadMPoints[sectionStart].position - new Vector3(minDistance, 0, 0));
						minDistance = GetRoadMinDistance(roadMPoints[(int)sectionEnd]);
						points.Push(roadMPoints[(int)sectionEnd].position - new Vector3(minDistance, 0, 0));
						points.Push(roadMPoints[(int)sectionEnd].position + new Vector3(minDistance, 0, 0));
					}
					else if (j == 2)
					{
						points.Push(roadMPoints[sectionStart].position + groundDirection * new Vector3(GetRoadMinDistance(roadMPoints[sectionStart]), 0, 0));
						points.Push(roadMPoints[sectionStart].position + new Vector3(width, 0, 0));
						points.Push(roadMPoints[(int)sectionEnd].position + new Vector3(width, 0, 0));
						points.Push(roadMPoints[(int)sectionEnd].position + groundDirection * new Vector3(GetRoadMinDistance(roadMPoints[(int)sectionEnd]), 0, 0));
					}
				}
				else if (j > 0 && partCount > 3)
				{
					// Strips step outward 10 units at a time from the clearance set by part 0, on
					// the side opposite waterDirection; nine strips reach 90 units past it.
					points.Push(roadMPoints[sectionStart].position - waterDirection * new Vector3(startOffset, 0, 0));
					points.Push(roadMPoints[sectionStart].position - waterDirection * new Vector3(startOffset + 10, 0, 0));
					points.Push(roadMPoints[(int)sectionEnd].position - waterDirection * new Vector3(endOffset + 10, 0, 0));
					points.Push(roadMPoints[(int)sectionEnd].position - waterDirection * new Vector3(endOffset, 0, 0));
					startOffset += 10;
					endOffset += 10;
				}
				else if (j == 1 && partCount == 2)
				{
					// Ground side quad from the clearance out to width.
					points.Push(roadMPoints[sectionStart].position + groundDirection * new Vector3(GetRoadMinDistance(roadMPoints[sectionStart]), 0, 0));
					points.Push(roadMPoints[sectionStart].position + new Vector3(width, 0, 0));
					points.Push(roadMPoints[(int)sectionEnd].position + new Vector3(width, 0, 0));
					points.Push(roadMPoints[(int)sectionEnd].position + groundDirection * new Vector3(GetRoadMinDistance(roadMPoints[(int)sectionEnd]), 0, 0));
				}
				else
				{
					if (partCount > 1)
					{
						startOffset = GetRoadMinDistance(roadMPoints[sectionStart]);
						points.Push(roadMPoints[sectionStart].position + groundDirection * new Vector3(startOffset, 0, 0));
					}
					else
					{
						points.Push(roadMPoints[sectionStart].position + new Vector3(width, 0, 0));
					}
					int pointIndex = sectionStart;
					while ((i >= roadSplitNum - 1f) ? (pointIndex < roadMPoints.Length) : !(pointIndex > sectionStart + sectionLength))
					{
						Vector3 pos = default(Vector3);
						float percent = (roadMPoints.Length - pointIndex) * 1f / roadMPoints.Length;
						if (percent < waterStart)
						{
							// Before waterStart the shift eases in cubically: 0.01 short gives 0.5
							// cubed times 12 = 1.5 units, and 0.02 or more the full 12.
							pos = roadMPoints[pointIndex].position + landProportion * waterDirection * ((!(waterStart - percent < blendDistance)) ? 1f : Mathf.Pow((waterStart - percent) / blendDistance, 3)) * Vector3.right;
						}
						else if (percent > waterEnd && (!water || startLocation == LOCATIONS.Bracciano_l2))
						{
							pos = roadMPoints[pointIndex].position + landProportion * waterDirection * ((!(percent - waterEnd >= blendDistance)) ? Mathf.Pow((percent - waterEnd) / blendDistance, 5) : 1f) * Vector3.right;
						}
						else
						{
							pos = roadMPoints[pointIndex].position;
						}
						// The list's last point, on the road's first block, is pulled 5 units back
						// in z.
						if (pointIndex == roadMPoints.Length - 1)
						{
							pos += new Vector3(0, 0, -5);
						}
						points.Push(pos);
						pointIndex++;
					}
					if (partCount > 1)
					{
						endOffset = GetRoadMinDistance(roadMPoints[pointIndex - 1]);
						points.Push(roadMPoints[pointIndex - 1].position + groundDirection * new Vector3(endOffset, 0, 0));
					}
					else
					{
						points.Push(roadMPoints[pointIndex - 1].position + new Vector3(width, 0, 0));
					}
				}
				// Each part replaces the shared vertex arrays; the Triangulator works on x and z
				// only.
				meshVertices = (Vector3[])points.ToBuiltin(typeof(Vector3));
				meshVertices2D = new Vector2[points.length];
				int k = 0;
				while (k < points.length)
				{
					meshVertices2D[k].x = meshVertices[k].x;
					meshVertices2D[k].y = meshVertices[k].z;
					k++;
				}
				Mesh mesh = new Mesh();
				GameObject meshObject = new GameObject(meshName + i + "_" + j);
				meshObject.transform.parent = meshParent.transform;
				MeshFilter meshFilter = meshObject.AddComponent<MeshFilter>();
				meshFilter.mesh = mesh;
				Triangulator triangulator = meshObject.AddComponent<Triangulator>();
				triangulator.initTriangulator(meshVertices2D);
				int[] tris = triangulator.Triangulate();
				mesh.vertices = meshVertices;
				mesh.triangles = tris;
				mesh.RecalculateNormals();
				mesh.RecalculateBounds();
				Vector2[] uvs = new Vector2[mesh.vertices.Length];
				Bounds bounds = mesh.bounds;
				// With aspect = size.x / size.z, u comes out as (x + |width|) / size.z, so both UV
				// axes are in units of the mesh depth and the texture keeps its proportions.
				float aspect = bounds.size.x / bounds.size.z;
				k = 0;
				while (k < uvs.Length)
				{
					float uvX = (mesh.vertices[k].x + Mathf.Abs(width)) / bounds.size.x;
					float uvZ = mesh.vertices[k].z;
					Vector2 uv = new Vector2(uvX, uvZ / bounds.size.z);
					uv.x *= aspect;
					uvs[k] = uv;
					k++;
				}
				mesh.uv = uvs;
				meshObject.AddComponent<MeshRenderer>();
				Renderer meshRenderer = meshObject.GetComponent<Renderer>();
				meshRenderer.material = meshMat;
				meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				meshObject.AddComponent<MeshCollider>();
				meshObject.layer = meshLayer;
				// The vertices keep the road's heights; moving the object adds meshYPosition on
				// top of them.
				Vector3 position = meshObject.transform.position;
				position.y = meshYPosition;
				meshObject.transform.position = position;
			}
			// The next section starts one point before (i + 1) * sectionLength: with 75, sections
			// run 0-75, 74-149, 149-224, so neighbours share an end point.
			sectionStart = (int)((i + 1) * sectionLength - 1f);
		}
	}
	public virtual LTSpline CreateSpline(SplineAsset splineAsset, string splineName, bool isRightLane, bool isFork)
	{
		// A stored spline is reused unless overwriteSpline is set or it has no points.
		if (!overwriteSpline && splineAsset && splineAsset.spline != null && splineAsset.spline.pts.Length > 0)
		{
			return splineAsset.spline;
		}
		GameObject splineObject = new GameObject(splineName);
		// Lane centre 0.25 units along each point's local x, negated for the left lane and negated
		// again for mirrored points.
		float laneOffset = 0.25f;
		if (!isRightLane)
		{
			laneOffset = -laneOffset;
		}
		Transform[] mPoints = (!isFork) ? roadMPoints : forkRoadMPoints;
		// One extra slot holds the main road's first block position; the fork's two extra slots
		// take the branch's points ahead of its own, sized for a branch with two middle points.
		int nodeCount = mPoints.Length + 1;
		if (isFork)
		{
			nodeCount = mPoints.Length + 2;
		}
		Vector3[] splinePoints = new Vector3[nodeCount];
		int nodeIndex = 0;
		int pointIndex = mPoints.Length - 1;
		if (!isFork)
		{
			// The main spline starts at the parent of the list's last point, on the road's first
			// block, then runs the list backwards, block by block from the first block to the
			// last.
			Transform roadEnd = mPoints[pointIndex].transform.parent;
			splinePoints[0] = roadEnd.position + roadEnd.TransformDirection(laneOffset, 0, 0);
			nodeIndex = 1;
		}
		if (isFork)
		{
			// GameObject.Find returns only an active object named branch.
			RoadBlock branchBlock = GameObject.Find("branch").GetComponent<RoadBlock>();
			for (int k = branchBlock.middlePoints.Length - 1; k >= 0; k--)
			{
				// Node objects under the spline object only mark the positions; the spline is
				// built from the copied positions.
				GameObject node = new GameObject(k + "_node");
				node.transform.position = (!Mathf.Approximately(branchBlock.middlePoints[k].lossyScale.x, -1f))
					? branchBlock.middlePoints[k].position + branchBlock.middlePoints[k].TransformDirection(laneOffset, 0, 0)
					: branchBlock.middlePoints[k].position + branchBlock.middlePoints[k].TransformDirection(-laneOffset, 0, 0);
				node.transform.parent = splineObject.transform;
				splinePoints[nodeIndex] = node.transform.position;
				nodeIndex++;
			}
		}
		for (; pointIndex >= 0; pointIndex--)
		{
			GameObject node = new GameObject(pointIndex + "_node");
			node.transform.position = (!Mathf.Approximately(mPoints[pointIndex].lossyScale.x, -1f))
				? mPoints[pointIndex].position + mPoints[pointIndex].TransformDirection(laneOffset, 0, 0)
				: mPoints[pointIndex].position + mPoints[pointIndex].TransformDirection(-laneOffset, 0, 0);
			node.transform.parent = splineObject.transform;
			splinePoints[nodeIndex] = node.transform.position;
			nodeIndex++;
		}
		return new LTSpline(splinePoints);
	}
	public virtual void TerrainCreator()
	{
		// Coastal levels get a sea on the water side at waterHeight on layer 10 and ground on the
		// other side at -0.02 on layer 8; other levels get ground on both sides.
		if (coastalRoad)
		{
			CreateMesh(backgroundMeshesHeight, waterDirection * backgroundMeshesWidth, waterHeight, "SEA", seaMat, 10, true);
			CreateMesh(backgroundMeshesHeight, groundDirection * backgroundMeshesWidth, -0.02f, "GROUND", groundMat, 8, false);
		}
		else
		{
			CreateMesh(backgroundMeshesHeight, waterDirection * backgroundMeshesWidth, -0.02f, "GROUND_LEFT", groundMat, 8, false);
			CreateMesh(backgroundMeshesHeight, groundDirection * backgroundMeshesWidth, -0.02f, "GROUND_RIGHT", groundMat, 8, false);
		}
	}
}
