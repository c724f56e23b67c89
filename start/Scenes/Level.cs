// The level scenes: one builder, Level(location, scene), behind a [Scene] wrapper per level scene. Its parts in builder
// order (the order is the Awake order): LevelManagers, Sun, MissionManagerObject, the player car, Road (blocks,
// decorations, traffic), ChallengeObjects, MainCamera, Palette, and the canvases other helpers extend: FadeCanvas,
// EpilogueCanvas, DialogueCanvas, PauseCanvas; the tutorial's TutorialCanvas (Challenges.cs).
using System.IO;
using System.Linq;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
	[Scene("LEVEL_TUTORIAL")] static void LevelTutorial() { Level(LOCATIONS.Rome_l0, SCENES.Tutorial_s7); }
	[Scene("LEVEL_ROMA")] static void LevelRoma() { Level(LOCATIONS.Rome_l0, SCENES.Olga1_s1); RoadCredits(); }
	[Scene("LEVEL_CIVITAVECCHIA")] static void LevelCivitavecchia() { Level(LOCATIONS.Civitavecchia_l1, SCENES.Olga2_s2); }
	[Scene("LEVEL_BRACCIANO")] static void LevelBracciano() { Level(LOCATIONS.Bracciano_l2, SCENES.Olga2_s2); }
	[Scene("LEVEL_PIOMBINO")] static void LevelPiombino() { Level(LOCATIONS.Piombino_l3, SCENES.Olga3_s3); }
	[Scene("LEVEL_SIENA")] static void LevelSiena() { Level(LOCATIONS.Siena_l4, SCENES.Olga3_s3); }
	// The generic level (arcade): it drives from wherever the last level or the menu left MissionManager.startLocation.
	[Scene("LEVEL")] static void LevelGeneric() { Level(MissionManager.startLocation, SCENES.Default); }

	// The road's own seeds, per location (MissionManager.levelsSeeds), and the tutorial's.
	static readonly int[] s_LevelSeeds = { 19550, 19551, 19552, 19553, 19554, 19555, 0 };
	const int TutorialSeed = 1970;
	// The road length given to RoadGenerator (its inspector value); a test may shorten it.
	public static int RoadLength = 143;

	// `scene` is the MissionManager's inspector scene (read in debug builds when not arriving from another level).
	public static void Level(LOCATIONS location, SCENES scene)
	{
		Layers();
		LevelManagers();
		var sun = Sun();
		var mm = MissionManagerObject(scene);
		var carPrefab = CarPrefab(false);
		var trafficPrefab = CarPrefab(true);
		var player = Object.Instantiate(carPrefab);
		player.name = "PlayerCar Test";
		var car = player.GetComponent<car>();
		var rg = Road(location, mm, car, trafficPrefab);
		ChallengeObjects(mm, rg, carPrefab, trafficPrefab);
		var camera = MainCamera(car);
		Palette(rg, sun, camera);
		FadeCanvas(mm);
		EpilogueCanvas(mm);
		DialogueCanvas(mm, car);
		PauseCanvas(mm.ds, camera);
		DebugUI(mm, camera);
		if (scene == SCENES.Tutorial_s7) TutorialCanvas(mm, car, rg);
		Build.Add<LevelLog>("LevelLog").rg = rg;
	}

	// The persistent objects: in a debug build MBMDebug makes the manager and the encyclopedia when a level is started
	// directly; a release run has them from SPLASH and the menu, so a direct start (tests) makes them here.
	static void LevelManagers()
	{
		var debug = Build.Add<MBMDebug>("MBMDebug");
		debug.MBM = Build.Prefab(LanleLiaManager);
		debug.whelspedia = Build.Prefab(Encyclopedia);
		debug.whelspediaPopup = Build.Prefab(EncyclopediaPopup);
		if (!Debug.isDebugBuild && GameObject.Find("LanleLiaManager") == null) LanleLiaManager();
		if (!Debug.isDebugBuild && GameObject.Find("Wheelspedia") == null) { EncyclopediaPopup(); Encyclopedia(); }
		var events = Build.Object("EventSystem");
		events.AddComponent<EventSystem>();
		events.AddComponent<StandaloneInputModule>();
	}

	static Light Sun()
	{
		var sun = Build.Add<Light>("SUN");
		sun.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
		return sun;
	}

	static StudioEventEmitter Emitter(string name, Transform parent, string path = "")
	{
		var e = Build.Add<StudioEventEmitter>(name, parent);
		e.Event = path;
		return e;
	}

	static Texture2D Texture(string name) { return new Texture2D(4, 4) { name = name }; }
	static Material Mat(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

	// "MISSION MANAGER": MissionManager, TopicManager and LinecodeManager (with the dialogue data as its text file).
	static MissionManager MissionManagerObject(SCENES scene)
	{
		var go = Build.Object("MISSION MANAGER");
		var mm = go.AddComponent<MissionManager>();
		mm.tm = go.AddComponent<TopicManager>();
		var lines = go.AddComponent<LinecodeManager>();
		lines.m_gTopicManager = mm.tm;
		lines.textFile = new TextAsset(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "dialogue.json"))) { name = "dialogue" };
		mm.scene = scene;
		mm.levelsSeeds = (int[])s_LevelSeeds.Clone();
		mm.tutorialSeed = TutorialSeed;
		mm.forkBlockIndex = (int)(RoadLength * 0.8f);
		mm.backgrounds = DecorationsGenerator.LOCATIONS_string.Select(n => Texture("Postcard" + n)).ToArray();
		mm.epilogues = Epilogues();
		mm.postcardCanvasPrefab = Build.Prefab(PostcardCanvas);
		mm.woaLogo = Build.Object("WoALogo", go.transform, false);
		mm.FPSCounter = Build.Object("FPSCounter", go.transform, false);
		mm.radioEmitter = Emitter("Radio", go.transform);
		// The radio events' lengths, made-up figures (the sound banks are not here): a station change of two seconds,
		// tracks of three minutes and news of two.
		StudioEventEmitter.Lengths["event:/Radio/radio_change_station"] = 2f;
		for (int i = 1; i <= 7; i++) StudioEventEmitter.Lengths["event:/Radio/radio_0" + i] = 180f;
		for (int i = 1; i <= 4; i++) StudioEventEmitter.Lengths["event:/Radio/radio_news_0" + i] = 120f;
		mm.ambienceCoast = Emitter("AmbienceCoast", go.transform, "event:/Ambience/coast");
		mm.ambienceVillage = Emitter("AmbienceVillage", go.transform, "event:/Ambience/village");
		mm.ambienceRomeDay = Emitter("AmbienceRomeDay", go.transform, "event:/Ambience/rome_day");
		mm.ambienceRomeNight = Emitter("AmbienceRomeNight", go.transform, "event:/Ambience/rome_night");
		mm.cutsceneBG = Emitter("CutsceneBG", go.transform, "event:/Music/cutscene");
		return mm;
	}

	// The postcard shown over the level while it starts and at arrivals: "PostcardImage" under a fading canvas.
	static GameObject PostcardCanvas()
	{
		var canvas = Build.Canvas("PostcardCanvas");
		var group = Build.Group("Postcard", canvas.transform, 1f);
		group.gameObject.AddComponent<CanvasFadeInOut>();
		Build.Rect("PostcardImage", group.transform).gameObject.AddComponent<RawImage>();
		return canvas;
	}

	// The road: "RoadGenerator" (with the foam generator), its block prefabs and challenge stops, "DecorationsGenerator"
	// and the traffic pool under "TRAFFIC".
	static RoadGenerator Road(LOCATIONS location, MissionManager mm, car player, GameObject traffic)
	{
		var go = Build.Object("RoadGenerator");
		var rg = go.AddComponent<RoadGenerator>();
		rg.foamGen = go.AddComponent<FoamGenerator>();
		mm.rg = rg;
		rg.mm = mm;
		rg.playerCar = player;
		player.rg = rg;
		rg.startLocation = location;
		rg.primary_road_length = RoadLength;
		rg.maxTrafficNumber = Mathf.Max(1, 10 * RoadLength / 143); // 10 a lane, as dense on a shortened road
		rg.roadLayerMask = 1 << RoadLayer;
		rg.groundLayerMask = 1 << GroundLayer;
		rg.seaLayerMask = 1 << SeaLayer;
		rg.seaMat = Mat("Sea");
		rg.groundMat = Mat("Ground");
		rg.forkTexture = Texture("Fork");
		rg.forkTextureR = Texture("ForkR");
		rg.splineAsstet1a = ScriptableObject.CreateInstance<SplineAsset>();
		rg.splineAsstet1b = ScriptableObject.CreateInstance<SplineAsset>();
		rg.splineAsstet2a = ScriptableObject.CreateInstance<SplineAsset>();
		rg.splineAsstet2b = ScriptableObject.CreateInstance<SplineAsset>();
		RoadBlocks(rg);

		var dg = Build.Add<DecorationsGenerator>("DecorationsGenerator");
		rg.decorationsGen = dg;
		dg.mm = mm;
		dg.foamGen = rg.foamGen;
		Decorations(dg);

		rg.trafficParent = Build.Object("TRAFFIC").transform;
		int pool = 2 * rg.maxTrafficNumber + 4;
		for (int i = 0; i < pool; i++)
		{
			var t = Object.Instantiate(traffic, rg.trafficParent);
			t.name = "TrafficCar";
			t.GetComponent<car>().selectedCar = (CARS)(i % 12);
			t.SetActive(false);
		}
		rg.aiCar = traffic.GetComponent<Traffic>();
		return rg;
	}

	// Road-block prefabs. A block is 2 units long, 1 wide; its middle points run from the exit "m0" back to the entry
	// ("m1" halfway), with left/right points beside them; its road colliders (layer road) sit on children of "road", so a
	// collider's grandparent is the block. Curves turn right (a -1 x scale turns them left).
	static void RoadBlocks(RoadGenerator rg)
	{
		var asphalt = Mat("Road");
		rg.straight_road = Build.Prefab(() => Block("straight", 0, asphalt));
		rg.fork_road = Build.Prefab(() => Fork(asphalt));
		rg.deg30_road = new[] { Build.Prefab(() => Block("curve30", 30, asphalt)) };
		rg.deg60_road = new[] { Build.Prefab(() => Block("curve60", 60, asphalt)) };
		rg.deg90_road = new[] { Build.Prefab(() => Block("curve90", 90, asphalt)) };
		var hitch = Enumerable.Range(1, 6).Select(n => Mat("Hitch" + n)).ToArray();
		GameObject Stop(string topic) { return Build.Prefab(() => StopBlock(topic, asphalt, hitch)); }
		string[][] stops =
		{
			new[] { "tobacco", "disco" }, new[] { "hitch1", "hitch2" }, new[] { "hitch3" }, new[] { "hitch3" }, new[] { "hitch4" },
			new[] { "hitch4" }, new[] { "hitch5", "gas", "bank" }, new[] { "hitch6" }, new string[0], new[] { "bar", "hospital" },
		};
		rg.challengeStops = stops.Select(s => new CHALLENGESTOPS { stops = s.Select(Stop).ToArray() }).ToArray();
	}

	// Positions and headings (degrees) along an arc turning right by `turn` degrees over 2 units (a line when 0).
	static Vector3 ArcPoint(float turn, float length, float at, out float yaw)
	{
		yaw = turn * at;
		if (turn == 0f) return new Vector3(0f, 0f, length * at);
		float r = length / (turn * Mathf.Deg2Rad), a = yaw * Mathf.Deg2Rad;
		return new Vector3(r * (1f - Mathf.Cos(a)), 0f, r * Mathf.Sin(a));
	}

	// Fills a RoadBlock on go: the two middle points (m0 exit, m1 half way) on an arc, side points, road colliders.
	static RoadBlock Points(GameObject go, float turn, float length, Material asphalt, float lower = 0f)
	{
		var block = go.AddComponent<RoadBlock>();
		var road = Build.Object("road", go.transform);
		var mids = new Transform[2];
		var lefts = new Transform[2];
		var rights = new Transform[2];
		var previous = Vector3.zero;
		for (int i = 1; i >= 0; i--)
		{
			var p = ArcPoint(turn, length, i == 1 ? 0.5f : 1f, out float yaw);
			var rot = Quaternion.Euler(0f, yaw, 0f);
			mids[i] = Build.Object("m" + i, go.transform).transform;
			mids[i].localPosition = p;
			mids[i].localRotation = rot;
			lefts[i] = Build.Object("l" + i, go.transform).transform;
			lefts[i].localPosition = p + rot * new Vector3(-0.5f, 0f, 0f);
			rights[i] = Build.Object("r" + i, go.transform).transform;
			rights[i].localPosition = p + rot * new Vector3(0.5f, 0f, 0f);
			var span = p - previous;
			if (turn == 0f && i == 1) continue;
			var part = Solid("segment" + (1 - i), road.transform, new Vector3(0f, -0.05f - lower, 0f), new Vector3(1.2f, 0.1f, span.magnitude + 0.1f), asphalt, true, RoadLayer);
			part.transform.localPosition = (p + previous) * 0.5f;
			part.transform.localRotation = Quaternion.LookRotation(span);
			previous = p;
		}
		block.middlePoints = mids;
		block.leftPoints = lefts;
		block.rightPoints = rights;
		if (turn != 0f)
		{
			float r = length / (turn * Mathf.Deg2Rad);
			block.rightSplineLenght = (r - 0.25f) * turn * Mathf.Deg2Rad;
			block.leftSplineLenght = (r + 0.25f) * turn * Mathf.Deg2Rad;
		}
		return block;
	}

	static GameObject Block(string name, float turn, Material asphalt)
	{
		var go = Build.Object(name);
		Points(go, turn, 2f, asphalt);
		return go;
	}

	// The fork: a straight block with the "branch" block, a 45 degree arc to the right whose "m0" starts the fork road.
	static GameObject Fork(Material asphalt)
	{
		var go = Block("fork", 0f, asphalt);
		var branch = Build.Object("branch", go.transform);
		Points(branch, 45f, 2f, asphalt, 0.01f).isBranch = true;
		return go;
	}

	// A straight stop block for a topic; hitch-hiker stops hold their hitch-hiker.
	static GameObject StopBlock(string topic, Material asphalt, Material[] hitch)
	{
		var go = Block("stop_" + topic, 0f, asphalt);
		var block = go.GetComponent<RoadBlock>();
		block.isStop = true;
		block.stopTopic = topic;
		if (topic.StartsWith("hitch"))
		{
			var person = Build.Object("HitchHiker", go.transform);
			person.transform.localPosition = new Vector3(0.8f, 0f, 1f);
			var h = person.AddComponent<HitchHiker>();
			h.hitchMesh = Solid("mesh", person.transform, new Vector3(0f, 0.1f, 0f), new Vector3(0.06f, 0.2f, 0.06f), hitch[0], false).GetComponent<Renderer>();
			h.hitchMaterials = hitch;
			h.hitchIndex = int.Parse(topic.Substring(5)) - 1;
		}
		return go;
	}

	// Decoration prefabs: per location two on the ground (one 3D, one 2D with textures) and one at sea; for all
	// locations (index 6) a bush; street lamps at night. Each keeps its collider on its first mesh.
	static void Decorations(DecorationsGenerator dg)
	{
		var paint = Mat("Decoration");
		Decoration Deco(string name, DECORATIONTYPES type, TERRAINTYPES terrain, Vector3 size, float rarity, bool light = false)
		{
			return Build.Prefab(() =>
			{
				var go = Build.Object(name);
				var d = go.AddComponent<Decoration>();
				d.decorationType = type;
				d.terrainType = terrain;
				d.rarity = rarity;
				d.randomSize = 0.1f;
				d.randomRotation = type == DECORATIONTYPES.is3D;
				d.decorationMeshes = new[] { Solid("mesh", go.transform, new Vector3(0f, terrain == TERRAINTYPES.isWater ? 0f : size.y * 0.5f, 0f), size, paint).GetComponent<Renderer>() };
				d.decorationTextures = type == DECORATIONTYPES.is2D ? new[] { Texture(name + "A"), Texture(name + "B") } : new Texture2D[0];
				d.alternateColorMaterials = new Material[0];
				if (light) Build.Add<Light>("Light", go.transform).enabled = false;
				return d;
			});
		}
		// The coast's towns (Piombino, Siena, Viareggio) have a landmark, once a road: a point of interest whose topic opens
		// as the car nears it.
		Decoration Landmark(string n)
		{
			var d = Deco(n + "Landmark", DECORATIONTYPES.is3D, TERRAINTYPES.isGround, new Vector3(0.5f, 1f, 0.5f), 0.1f);
			d.unique = true;
			d.distanceFromStart = new Vector2(0.2f, 0.4f);
			d.pointOfInterest = n.ToLower() + "Landmark";
			return d;
		}
		dg.locations = new LOCATIONSDECORATIONS[7];
		for (int i = 0; i < 7; i++)
		{
			var n = DecorationsGenerator.LOCATIONS_string[i];
			dg.locations[i] = i == 6
				? new LOCATIONSDECORATIONS
				{
					locationName = LOCATIONS.All_l6,
					groundDecorations = new[] { Deco("bush", DECORATIONTYPES.is3D, TERRAINTYPES.isGround, new Vector3(0.3f, 0.2f, 0.3f), 0.3f) },
					seaDecorations = new Decoration[0],
				}
				: new LOCATIONSDECORATIONS
				{
					locationName = (LOCATIONS)i,
					groundDecorations = new[]
					{
						Deco(n + "Tree", DECORATIONTYPES.is3D, TERRAINTYPES.isGround, new Vector3(0.3f, 0.8f, 0.3f), 0.1f),
						Deco(n + "House", DECORATIONTYPES.is2D, TERRAINTYPES.isGround, new Vector3(0.6f, 0.5f, 0.6f), 0.5f),
					}.Concat(i >= 3 ? new[] { Landmark(n) } : new Decoration[0]).ToArray(),
					seaDecorations = new[] { Deco(n + "Boat", DECORATIONTYPES.is3D, TERRAINTYPES.isWater, new Vector3(0.3f, 1f, 0.6f), 0.2f) },
				};
		}
		dg.nightDecorations = new[] { Deco("streetLamp", DECORATIONTYPES.is3D, TERRAINTYPES.isGround, new Vector3(0.05f, 0.6f, 0.05f), 0.2f, true) };
		dg.decorationDensity = new AnimationCurve(new Keyframe(0f, 0.4f), new Keyframe(1f, 0.4f));
		dg.activeLayers = (1 << GroundLayer) | (1 << SeaLayer);
		dg.animateDecoration = true;
		dg.dynamicDecorations = true;
		var pool = ScriptableObject.CreateInstance<MaterialPoolAsset>();
		Build.Set(pool, "materialCacheList", new System.Collections.Generic.List<NamedMaterialEntry>());
		Resources.Register("MaterialPool", pool);
	}

	// "CameraPivot" follows the car; under it the "Main Camera" (tag MainCamera) with NewCameraFollow and its image
	// effects, and "OverlayCamera" copying its field of view.
	static Camera MainCamera(car player)
	{
		var pivot = Build.Object("CameraPivot");
		pivot.transform.position = new Vector3(6f, 12f, -6f);
		var go = Build.Object("Main Camera", pivot.transform);
		go.tag = "MainCamera";
		go.transform.localRotation = Quaternion.Euler(50f, -30f, 0f);
		var camera = go.AddComponent<Camera>();
		camera.fieldOfView = 14f;
		var follow = go.AddComponent<NewCameraFollow>();
		follow.playerCar = player;
		follow.cameraPivot = pivot.transform;
		follow.animateFOV = true;
		follow.cameraPosYPortrait = 12f;
		follow.cameraPosYLandscape = 9f;
		go.AddComponent<Colorful.Kuwahara>();
		go.AddComponent<DOFBlur>();
		go.AddComponent<OptFX.SuperFilter>();
		go.AddComponent<OptFX.FastBloom>().enabled = false;
		var overlay = Build.Object("OverlayCamera", go.transform);
		overlay.AddComponent<Camera>();
		overlay.AddComponent<copyCamera>().mainCameraFollow = follow;
		return camera;
	}

	// "PaletteManager": per-location colours blended onto shared materials, the sun's turn, night settings.
	static void Palette(RoadGenerator rg, Light sun, Camera camera)
	{
		var pm = Build.Add<PaletteManager>("PaletteManager");
		rg.mm.pm = pm;
		pm.decGen = rg.decorationsGen;
		pm.roadGen = rg;
		pm.sun = sun;
		pm.bloom = camera.GetComponent<OptFX.FastBloom>();
		pm.distanceBased = true;
		Material[] Mats(string kind) { return Enumerable.Range(0, 4).Select(i => Mat(kind + i)).ToArray(); }
		pm.mainMaterials = Mats("Main");
		pm.secondaryMaterials = Mats("Secondary");
		pm.alternateMaterials = Mats("Alternate");
		pm.transparentMaterial = Mat("Transparent");
		pm.carLightsMaterial = Mat("CarLights");
		pm.carStopsMaterial = Mat("CarStops");
		pm.carWindowsMaterial = Mat("CarWindows");
		pm.nightWindowTexture = Texture("NightWindows");
		Color[] Shades(float hue) { return Enumerable.Range(0, 4).Select(i => new Color((hue + i * 0.1f) % 1f, 0.5f, 0.8f - i * 0.1f)).ToArray(); }
		pm.locationsColors = Enumerable.Range(0, 6).Select(i => new LOCATIONSCOLORS
		{
			locationName = (LOCATIONS)i,
			mainColors = Shades(i / 6f),
			secondaryColors = Shades(i / 6f + 0.05f),
			alternateColors = Shades(i / 6f + 0.5f),
			seaMaterial = rg.seaMat,
			seaMobileMaterial = rg.seaMat,
		}).ToArray();
		pm.sunAnglesPerLevel = Enumerable.Range(0, 3).Select(i => new SUNANGLES { startSunAngle = new Vector3(50f, -30f + 40f * i, 0f), endSunAngle = new Vector3(30f, 10f + 40f * i, 0f) }).ToArray();
		var asset = ScriptableObject.CreateInstance<PaletteAsset>();
		asset.mainMaterials = pm.mainMaterials;
		asset.secondaryMaterials = pm.secondaryMaterials;
		asset.alternateMaterials = pm.alternateMaterials;
		pm.paletteAsset = asset;
	}

	// "FadeCanvas": the black fades MissionManager drives (landscape/portrait black hole, UI black, total).
	static void FadeCanvas(MissionManager mm)
	{
		var canvas = Build.Canvas("FadeCanvas").transform;
		UIFadeInOut Fade(string name)
		{
			var image = Build.Image(name, canvas);
			image.color = Color.black;
			return image.gameObject.AddComponent<UIFadeInOut>();
		}
		mm.blackHoleFadeL = Fade("BlackHoleL");
		mm.blackHoleFadeP = Fade("BlackHoleP");
		mm.UIBlackFade = Fade("UIBlackFade");
		mm.fadeTotal = Fade("FadeTotal");
	}

	// "EpilogueCanvas" (off until an ending): the epilogue page's image, its shadow and text.
	public static void EpilogueCanvas(MissionManager mm)
	{
		var canvas = Build.Canvas("EpilogueCanvas");
		canvas.SetActive(false);
		mm.epilogueCanvas = canvas.GetComponent<Canvas>();
		mm.epilogueImage = Build.Rect("EpilogueImage", canvas.transform).gameObject.AddComponent<RawImage>();
		mm.epilogueImageShadow = Build.Rect("EpilogueShadow", canvas.transform).gameObject.AddComponent<RawImage>();
		mm.epilogueText = Build.Tmp("EpilogueText", canvas.transform);
	}

	// The dialogue, as far as the level's run needs it: "DIALOGUE SYSTEM" (dialogueSystem, ExpressionsManager) holding
	// "DialogueCanvas"/"Dialogue" with the balloons and "Options"; "ScreenSpaceCanvas" with the portraits (a blank sprite
	// per expression the dialogue data names), the accelerate toggle ("AccelerateToggle", a click switches it) and the
	// fast-forward toggle.
	public static dialogueSystem DialogueCanvas(MissionManager mm, car player)
	{
		var root = Build.Object("DIALOGUE SYSTEM");
		var ds = root.AddComponent<dialogueSystem>();
		mm.ds = ds;
		ds.missionManager = mm;
		ds.linecodeManager = mm.GetComponent<LinecodeManager>();
		ds.carReference = player;
		ds.driverName = "Lella";
		ds.passengerName = "Olga";
		ds.changeDialogueSound = Emitter("ChangeDialogueSound", root.transform);
		ds.typePlayerSound = Emitter("TypePlayerSound", root.transform);
		ds.typeNPCSound = Emitter("TypeNPCSound", root.transform);
		Sprite Blank(string name) { return Sprite.Create(Texture(name), new Rect(0f, 0f, 4f, 4f), Vector2.zero); }
		ds.balloonL = ds.balloonP = Blank("Balloon");
		ds.optionSpriteL = ds.optionSpriteP = Blank("Option");

		var canvas = Build.Canvas("DialogueCanvas", root.transform);
		var fov = canvas.AddComponent<FOVscale>();
		fov.mainCameraFollow = Camera.main.GetComponent<NewCameraFollow>();
		fov.startFov = 14f;
		var dialogue = Build.Rect("Dialogue", canvas.transform);
		ds.dialogueLRectTransform = Build.Rect("DialogueL", dialogue);
		ds.dialogueRRectTransform = Build.Rect("DialogueR", dialogue);
		void Balloons(RectTransform side, string name, out TextMeshProUGUI[] texts, out Image[] bgs, out RectTransform[] rts)
		{
			texts = new TextMeshProUGUI[2];
			bgs = new Image[2];
			rts = new RectTransform[2];
			for (int i = 0; i < 2; i++)
			{
				bgs[i] = Build.Image(name + i, side);
				rts[i] = bgs[i].rectTransform;
				texts[i] = Build.Tmp("Text", rts[i]);
				texts[i].gameObject.AddComponent<ChangeFont>();
			}
		}
		Balloons(ds.dialogueLRectTransform, "BalloonL", out ds.dialogueLeft, out ds.dialogueLeftBG, out ds.dialogueLeftRT);
		Balloons(ds.dialogueRRectTransform, "BalloonR", out ds.dialogueRight, out ds.dialogueRightBG, out ds.dialogueRightRT);
		var options = Build.Rect("Options", dialogue);
		DialogueOption Option(string name)
		{
			var o = Build.Image(name, options).gameObject.AddComponent<DialogueOption>();
			o.textObject = Build.Tmp("Text", o.transform);
			o.textObject.gameObject.AddComponent<ChangeFont>();
			return o;
		}
		ds.optionTOP = Option("OptionTOP");
		ds.optionDEF = Option("OptionDEF");
		ds.optionBOT = Option("OptionBOT");
		ds.optionTOPRT = (RectTransform)ds.optionTOP.transform;
		ds.optionDEFRT = (RectTransform)ds.optionDEF.transform;
		ds.optionBOTRT = (RectTransform)ds.optionBOT.transform;
		var all = new[] { ds.optionTOP, ds.optionDEF, ds.optionBOT };
		ds.dialogueOptions = all.Select(o => o.textObject).ToArray();
		ds.dialogueOptionsRT = all.Select(o => (RectTransform)o.transform).ToArray();
		ds.dialogueOptionsBG = all.Select(o => o.GetComponent<Image>()).ToArray();
		ds.selectionGFX = Build.Rect("SelectionGFX", options);

		var screen = Build.Canvas("ScreenSpaceCanvas");
		var em = root.AddComponent<ExpressionsManager>();
		ds.expressionsManager = em;
		em.ds = ds;
		em.driverPortrait = Build.Image("DriverPortrait", screen.transform);
		em.passengerPortrait = Build.Image("PassengerPortrait", screen.transform);
		var expressions = new[] { "idle", "happy", "sad", "angry", "surprised", "worried" }.Select(n => new EXPRESSIONS { expressionName = n, expressionTexture = Blank(n) }).ToArray();
		em.charactersExpressions = Enumerable.Range(0, 15).Select(i => new CHARACTERSEXPRESSIONS { character = (CHARACTERS)(i % 14), expressions = expressions }).ToArray();
		var accelerate = Build.Image("AccelerateToggle", screen.transform);
		var toggle = accelerate.gameObject.AddComponent<WoAToggle>();
		toggle.offSprite = Blank("AccelerateOff");
		toggle.onSprite = Blank("AccelerateOn");
		accelerate.gameObject.AddComponent<Button>().onClick.AddListener(toggle.OnClick);
		Build.Rect("Halo", accelerate.transform).gameObject.AddComponent<RawImage>().enabled = false;
		ds.accelerateToggleRectTransform = accelerate.rectTransform;
		var fastForward = Build.Image("FastForwardToggle", screen.transform);
		ds.fastForwardToggle = fastForward.gameObject.AddComponent<Toggle>();
		ds.fastForwardRectTransform = fastForward.rectTransform;
		return ds;
	}

	// The pause menu: "PauseCanvasUI" (canvas and scaler, off until paused; tagged as the menu manager its ButtonManagers
	// send to) with pauseMenu; under "Options" the rows Button_MusicVolume, Button_SfxVolume, Button_TextSpeed (label,
	// value, left/right arrows: a click steps on, a move left/right when selected steps clamped), the encyclopedia, resume
	// and quit buttons; "Confirm" (yes quits and saves, no goes back); and "PauseButtonCanvas"/"PauseButton" that pauses.
	public static pauseMenu PauseCanvas(dialogueSystem ds, Camera camera)
	{
		var go = Build.Canvas("PauseCanvasUI");
		go.tag = "MainMenuManager";
		var p = go.AddComponent<pauseMenu>();
		var t = go.transform;
		p.ds = ds;
		p.kuwahara = camera.GetComponent<Colorful.Kuwahara>();
		p.activateIfLandscape = new GameObject[0];
		p.deactivateIfLandscape = new GameObject[0];
		p.titleText = Build.Tmp("Title", t);
		p.optionCanvas = Build.Group("Options", t, 1f);
		var o = p.optionCanvas.transform;
		TextMeshProUGUI Row(string name, string arrows, string label, out TextMeshProUGUI value)
		{
			var row = Build.Rect("Button_" + name, o);
			row.gameObject.AddComponent<Selectable>();
			row.gameObject.AddComponent<ButtonManager>();
			value = Build.Tmp(label + "Value", row);
			foreach (var side in new[] { "LeftArrow", "RightArrow" })
				Build.Button("Button_" + arrows + side, row).gameObject.AddComponent<ButtonManager>();
			return Build.Tmp(label, row);
		}
		p.musicText = Row("MusicVolume", "Music", "Music", out p.musicValueText);
		p.sfxText = Row("SfxVolume", "Sfx", "SFX", out p.sfxValueText);
		p.textSpeedText = Row("TextSpeed", "Text", "TextSpeed", out p.textSpeedValueText);
		Button Press(string name, Transform parent, UnityEngine.Events.UnityAction action, string label = "")
		{
			var b = Build.Button(name, parent);
			Build.Tmp("Text", b.transform, label);
			b.gameObject.AddComponent<ButtonManager>();
			b.onClick.AddListener(action);
			return b;
		}
		Press("EncyclopediaButton", o, p.OpenWheelspedia, "Wheelspedia");
		p.resumeButton = Press("ResumeButton", o, p.Pause);
		p.quitButton = Press("QuitButton", o, p.ShowConfirmExit);
		p.confirmParent = Build.Rect("Confirm", t, false).gameObject;
		p.confirmExitText = Build.Tmp("ConfirmExit", p.confirmParent.transform);
		p.yesText = Press("Yes", p.confirmParent.transform, p.Quit).GetComponentInChildren<TextMeshProUGUI>(true);
		p.noText = Press("No", p.confirmParent.transform, p.ShowOptions).GetComponentInChildren<TextMeshProUGUI>(true);
		p.backgroundTopX = Build.Rect("BackgroundTopX", t, false);
		p.tripLine = Build.Rect("TripLine", t);
		p.tripLineWidths = new[] { 200, 400, 600 };
		p.tripStops = Enumerable.Range(0, 3).Select(i => Build.Rect("TripStop" + i, t, false).gameObject).ToArray();
		p.Sound_changeSelection = Emitter("ChangeSelectionSound", t);
		p.Sound_confirm = Emitter("ConfirmSound", t);
		var button = Build.Button("PauseButton", Build.Canvas("PauseButtonCanvas").transform);
		button.onClick.AddListener(p.ActivePause);
		return p;
	}

	// The start program's report of a level: the generated road, terrain and lane splines once the level has started;
	// decorations, traffic and the player's car after two seconds, then every five; a line when the car collides, stops, takes the fork or arrives.
	class LevelLog : MonoBehaviour
	{
		public RoadGenerator rg;
		float m_At = -1f;
		string m_State = "collisions 0";

		static string Blocks(RoadBlock[] blocks)
		{
			bool inOrder = blocks.Select((b, i) => b.blockIndex == i).All(x => x);
			var end = blocks[blocks.Length - 1].transform.position;
			return $"{blocks.Length} blocks {(inOrder ? "0.." + (blocks.Length - 1) : "out of order")}, "
				+ $"{blocks.Count(b => !b.isStraight)} curves, end ({end.x:0.00}, {end.z:0.00})";
		}

		static string Spline(LTSpline s) { return s == null ? "none" : $"{s.pts.Length} pts {s.distance:0.0}"; }

		void Start()
		{
			var main = rg.mainRoadBlocks;
			var fork = main.FirstOrDefault(b => b.isFork);
			var stops = string.Join(" ", rg.mm.stopBlocks.Select(s => s.stopTopic + "@" + s.blockIndex));
			var terrain = new[] { "SEA", "GROUND", "GROUND_LEFT", "GROUND_RIGHT" }.Select(GameObject.Find).Where(g => g).Select(g => g.name + " " + g.transform.childCount);
			Debug.Log($"[level] {rg.startLocation} seed {rg.seed}: main road {Blocks(main)}, sequence {rg.mainRoadSequence}");
			Debug.Log($"[level] stops {stops}, " + (fork ? $"fork at {fork.blockIndex} {(rg.IsRightFork() ? "right" : "left")}, branch road {Blocks(rg.forkRoadBlocks)}" : "no fork"));
			Debug.Log($"[level] terrain {string.Join(", ", terrain)}; lanes 1a {Spline(rg.splineSystem1a)}, 1b {Spline(rg.splineSystem1b)}, "
				+ $"2a {Spline(rg.splineSystem2a)}, 2b {Spline(rg.splineSystem2b)}");
			m_At = Time.time + 2f;
		}

		void Update()
		{
			var car = rg.playerCar;
			var state = $"collisions {rg.mm.collisionsCounter}{(car.stoppedAtBlock ? ", stopped at " + car.stoppedAtBlock.stopTopic : "")}{(car.onBranch ? ", on the branch" : "")}{(rg.mm.endingDone ? ", arriving" : "")}";
			if (m_At >= 0f && state != m_State) Debug.Log($"[level] frame {Time.frameCount}, block {car.currentRBIndex}: {m_State = state}");
			if (m_At < 0f || Time.time < m_At) return;
			m_At = Time.time + 5f;
			int decorations = Engine.LiveObjects().Where(g => g.name == "DECORATIONS").Sum(g => g.transform.childCount);
			int Active(Traffic[] cars) { return cars == null ? 0 : cars.Count(c => c && c.gameObject.activeSelf); }
			Debug.Log($"[level] decorations {decorations}, traffic {Active(rg.aiCars1a)} right {Active(rg.aiCars1b)} left, car {car.selectedCar} at "
				+ $"{(car.onBranch ? "branch" : "block")} {car.currentRBIndex} {(car.isOnRightLane ? "right" : "left")} lane, speed {car.currentSpeed:0.00}");
		}
	}
}
