// The car prefab that the menu's car row and the level builders share: the 13 models (CARS order), each a body with its
// collider and renderer, six collision points, the shadow projector, the ten sound emitters, kinetic lines, lights, dust.
using FMODUnity;
using UnityEngine;

public static partial class Scenes
{
	// The project's layers the code asks for: ground and sea (terrain), road (the blocks' colliders), cars (11, car.GetTrack).
	public const int GroundLayer = 8, RoadLayer = 9, SeaLayer = 10, CarsLayer = 11;

	public static void Layers()
	{
		LayerMask.layerNames[GroundLayer] = "ground";
		LayerMask.layerNames[RoadLayer] = "road";
		LayerMask.layerNames[SeaLayer] = "sea";
		LayerMask.layerNames[CarsLayer] = "cars";
	}

	// Per model: top speed, min speed, acceleration time, sound type, body size (x, y, z). A body is short enough that its
	// front collision probe (car.SetCollisionPoints: 1.95 half-lengths ahead) stays off a car it brakes behind (centres some 0.5 apart).
	static readonly (float top, float min, float accel, CarSoundType sound, Vector3 size)[] s_Models =
	{
		(3.4f, 1.6f, 4.0f, CarSoundType.Sporty, new Vector3(0.15f, 0.08f, 0.29f)),	// LanciaStratos
		(3.0f, 1.5f, 5.0f, CarSoundType.Medium, new Vector3(0.15f, 0.10f, 0.34f)),	// LanciaAurelia
		(2.6f, 1.4f, 5.5f, CarSoundType.Small, new Vector3(0.14f, 0.10f, 0.27f)),	// Fiat127
		(3.2f, 1.6f, 4.5f, CarSoundType.Large, new Vector3(0.17f, 0.10f, 0.36f)),	// CitroenSM
		(3.2f, 1.6f, 4.2f, CarSoundType.Sporty, new Vector3(0.15f, 0.09f, 0.31f)),	// Datsun240z
		(3.5f, 1.6f, 4.0f, CarSoundType.Sporty, new Vector3(0.16f, 0.08f, 0.31f)),	// LotusEsprit
		(3.0f, 1.5f, 4.8f, CarSoundType.Medium, new Vector3(0.16f, 0.10f, 0.32f)),	// FordCapri
		(2.4f, 1.3f, 6.0f, CarSoundType.Small, new Vector3(0.15f, 0.12f, 0.28f)),	// Renault4GTL
		(2.2f, 1.2f, 6.5f, CarSoundType.Small, new Vector3(0.15f, 0.13f, 0.28f)),	// Citroen2cv
		(2.3f, 1.2f, 6.5f, CarSoundType.Large, new Vector3(0.17f, 0.17f, 0.35f)),	// VolkswagenTransporter
		(2.6f, 1.4f, 5.0f, CarSoundType.Small, new Vector3(0.13f, 0.10f, 0.22f)),	// InnocentiMini
		(2.0f, 1.1f, 7.0f, CarSoundType.Small, new Vector3(0.11f, 0.13f, 0.21f)),	// PiaggioApe
		(3.2f, 1.6f, 4.5f, CarSoundType.Medium, new Vector3(0.16f, 0.10f, 0.32f)),	// Police
	};

	static readonly Color[] s_CarColors = { new Color(0.8f, 0.1f, 0.1f), new Color(0.1f, 0.3f, 0.8f), new Color(0.9f, 0.9f, 0.85f), new Color(0.2f, 0.6f, 0.3f), new Color(0.95f, 0.75f, 0.1f) };

	// A closed box mesh (8 corners, 12 triangles) around center.
	public static Mesh BoxMesh(Vector3 center, Vector3 size)
	{
		var v = new Vector3[8];
		for (int i = 0; i < 8; i++)
			v[i] = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) != 0 ? 1 : -1, (i & 2) != 0 ? 1 : -1, (i & 4) != 0 ? 1 : -1));
		var mesh = new Mesh { name = "Box" };
		mesh.vertices = v;
		mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
		mesh.RecalculateNormals();
		return mesh;
	}

	// A box with its renderer (and a box collider when asked) on one object.
	public static GameObject Solid(string name, Transform parent, Vector3 center, Vector3 size, Material material, bool collider = true, int layer = 0)
	{
		var go = Build.Object(name, parent);
		go.layer = layer;
		go.AddComponent<MeshFilter>().sharedMesh = BoxMesh(center, size);
		go.AddComponent<MeshRenderer>().sharedMaterial = material;
		if (collider)
		{
			var box = go.AddComponent<BoxCollider>();
			box.center = center;
			box.size = size;
		}
		return go;
	}

	// The car prefab (an asset): a traffic car when traffic is set, else a player car. Instantiate it into a scene.
	public static GameObject CarPrefab(bool traffic = false)
	{
		return Build.Prefab(() => Car(traffic));
	}

	static GameObject Car(bool traffic)
	{
		Layers();
		var root = Build.Object(traffic ? "TrafficCar" : "Car");
		var c = root.AddComponent<car>();
		var t = root.AddComponent<Traffic>();
		c.trafficScript = t;
		t.carSystem = c;
		c.trafficCar = traffic;
		c.selectedCar = CARS.Fiat127;
		c.roadLayerMask = 1 << RoadLayer;
		c.collisionsLayerMask = 1 << CarsLayer;
		c.carsLayerMask = 1 << CarsLayer;

		var paint = new Material(Shader.Find("Standard")) { name = "CarPaint" };
		var shadowMaterial = new Material(Shader.Find("Projector/Multiply")) { name = "CarShadow" };
		var shadowParams = new ShadowParams[s_Models.Length];
		for (int i = 0; i < s_Models.Length; i++)
		{
			var m = s_Models[i];
			var model = (CARS)i;
			var body = Build.Object(model.ToString(), root.transform);
			var shell = Solid("body", body.transform, new Vector3(0f, m.size.y * 0.5f, 0f), m.size, paint, true, CarsLayer);
			var colors = new Color[3];
			for (int k = 0; k < colors.Length; k++) colors[k] = s_CarColors[(i + k) % s_CarColors.Length];
			c.carsProperties[i] = new CARPROPERTIES
			{
				elementName = model.ToString(),
				carName = model,
				carBody = body,
				topSpeed = m.top,
				minSpeed = m.min,
				accelTime = m.accel,
				carCollider = shell.GetComponent<BoxCollider>(),
				carColors = colors,
				alternateMaterialIndex = new[] { 0 },
				frontWheels = new Transform[0],
				carSoundType = m.sound,
			};
			shadowParams[i] = new ShadowParams { car = model, position = new Vector3(0f, 1f, 0f), shadowSize = m.size.z * 0.6f, material = shadowMaterial };
		}

		c.collisionPoints = new Transform[6];
		for (int i = 0; i < 6; i++) c.collisionPoints[i] = Build.Object("CollisionPoint" + i, root.transform).transform;

		var shadow = Build.Object("CarShadowProjector", root.transform);
		shadow.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
		shadow.AddComponent<Projector>();
		shadow.AddComponent<CarShadowProjector>().@params = shadowParams;

		var sounds = Build.Object("Sounds", root.transform);
		StudioEventEmitter Emitter(string path = "")
		{
			var e = sounds.AddComponent<StudioEventEmitter>();
			e.Event = path;
			return e;
		}
		c.engineSound = Emitter();
		c.engineTrafficSound = Emitter();
		c.startSound = Emitter();
		c.doorSound = Emitter();
		c.stopSound = Emitter();
		c.breaksSound = Emitter("event:/Cars/Extra/brakes");
		c.hornSound = Emitter();
		c.crashSound = Emitter("event:/Cars/Extra/crash");
		c.crashCarSound = Emitter("event:/Cars/Extra/crash_car");
		c.sirenSound = Emitter("event:/Cars/Extra/siren");

		var lines = Build.Object("KineticLines", root.transform, false);
		c.kineticLines = lines.AddComponent<ParticleSystem>();
		lines.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive")) { name = "KineticLines" };
		c.kineticLinesNightMaterial = new Material(Shader.Find("Particles/Additive")) { name = "KineticLinesNight" };
		c.dust = Build.Add<ParticleSystem>("Dust", root.transform);
		c.carLights = Build.Add<Light>("Lights", root.transform);
		c.carLights.enabled = false;
		return root;
	}
}
