// The editor tools' scene: the mesh combine tool on cars, on a block of houses and fences, and on road decorations
// coloured by a palette; the quad grid generator; a camera with the gradient fade effect.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	[Scene("EDITORTOOLS")]
	static void EditorTools()
	{
		var vertexColour = ToolMat("VertexColor", Color.white);

		// Thirteen cars, shown one at a time: a body (paint sides, window top and bottom) and four wheels each.
		var cars = Build.Add<MeshCombineToolDecorations>("Cars");
		cars.VertexColorMaterial = vertexColour;
		cars.excludeBody = true;
		Material paint = ToolMat("all10_CarBody", Color.red), window = ToolMat("all2_window", Color.cyan), tyre = ToolMat("all5_Tyre", Color.black);
		foreach (var name in new[] { "Alfa1800", "Citroen2cv", "CitroenSM", "Datsun240z", "Fiat127", "FordCapriMKIII", "InnocentiMini",
			"LanciaAurelia", "LanciaStratos", "LotusEsprit", "PiaggioApe", "Renault4Gtl", "VolkswagenTranspT1" })
		{
			var car = Build.Object(name, cars.transform, false);
			ToolPart("car_body", car.transform, Vector3.zero, ToolBox(new Vector3(1.6f, 1f, 3.6f), true), paint, window);
			var wheels = Build.Object("wheels", car.transform);
			for (int i = 0; i < 4; i++)
				ToolPart("wheel" + i, wheels.transform, new Vector3(i % 2 == 0 ? -0.4f : 0.4f, 0.3f, i < 2 ? 0.4f : -0.4f), ToolBox(new Vector3(0.3f, 0.6f, 0.6f), false), tyre);
		}

		// Houses in blocks 0 and 2 (textured walls, plain roof); two fences of 33000 vertices in block 6 overflow a group.
		var block = Build.Add<MeshCombineToolDecorations>("Block");
		block.VertexColorMaterial = vertexColour;
		Material walls = ToolMat("all1_atlas", Color.white, true), roof = ToolMat("all4_roof", Color.yellow);
		foreach (var x in new[] { 0f, 3f, 12f })
			ToolPart("House" + x, block.transform, new Vector3(x, 0f, 0f), ToolBox(new Vector3(2f, 3f, 2f), true), walls, roof);
		ToolPart("FenceRed", block.transform, new Vector3(30f, 0f, 0f), ToolStrip(33000), ToolMat("all6_fence", Color.red));
		ToolPart("FenceBlue", block.transform, new Vector3(31f, 0f, 0f), ToolStrip(33000), ToolMat("all7_fence", Color.blue));

		// Trees along a 282 m road, each in its own block, painted with the palette's main material; a street lamp; a gull.
		var palette = ScriptableObject.CreateInstance<PaletteAsset>();
		var main = ToolMat("palette_main", Color.white);
		palette.mainMaterials = new[] { main };
		palette.secondaryMaterials = new Material[0];
		palette.alternateMaterials = new Material[0];
		palette.locationsColors = new[]
		{
			new PaletteAsset.LocationColors { mainColors = new[] { Color.red }, secondaryColors = new Color[0], alternateColors = new Color[0] },
			new PaletteAsset.LocationColors { mainColors = new[] { Color.blue }, secondaryColors = new Color[0], alternateColors = new Color[0] },
		};
		var road = Build.Object("Road");
		var decorations = Build.Add<MeshCombineToolDecorations>("Decorations", road.transform);
		decorations.VertexColorMaterial = vertexColour;
		decorations.paletteAsset = palette;
		decorations.startLocation = MeshCombineToolDecorations.Locations.Rome_l0;
		decorations.endLocation = MeshCombineToolDecorations.Locations.Civitavecchia_l1;
		decorations.BlockSize = 50;
		foreach (var x in new[] { 0f, 94f, 188f, 282f })
			ToolPart("Tree" + x, decorations.transform, new Vector3(x, 0f, 0f), ToolBox(new Vector3(1f, 4f, 1f), false), main);
		Build.Object("StreetLamp", decorations.transform).AddComponent<Light>();
		var bird = Build.Object("Bird", Build.Object("Flock", Build.Object("Gulls", decorations.transform).transform).transform);
		ToolPart("Gabbiano", bird.transform, new Vector3(0f, 10f, 0f), ToolBox(Vector3.one, false), ToolMat("all8_gull", Color.white));

		// A sign cycling through a 6 by 6 atlas of quads.
		var sign = Build.Object("QuadSign");
		sign.AddComponent<MeshFilter>();
		sign.AddComponent<MeshRenderer>().sharedMaterial = ToolMat("adsAndSigns", Color.white, true);
		var quads = sign.AddComponent<SingleMaterialQuadsGenerator>();
		quads.width = 2f;
		quads.height = 1f;

		var camera = Build.Object("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<GradientFadeEffect>().material = ToolMat("GradientFade", Color.white);
	}

	static Material ToolMat(string name, Color colour, bool textured = false)
	{
		var m = new Material(Shader.Find("Standard")) { name = name, color = colour };
		if (textured) m.mainTexture = new Texture2D(256, 256) { name = name };
		return m;
	}

	static GameObject ToolPart(string name, Transform parent, Vector3 position, Mesh mesh, params Material[] materials)
	{
		var go = Build.Object(name, parent);
		go.transform.localPosition = position;
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>().sharedMaterials = materials;
		return go;
	}

	// A box of six four-vertex faces; split puts the top and bottom faces into a second sub-mesh.
	static Mesh ToolBox(Vector3 size, bool split)
	{
		var v = new List<Vector3>();
		var n = new List<Vector3>();
		var uv = new List<Vector2>();
		var subs = new[] { new List<int>(), new List<int>() };
		for (int f = 0; f < 6; f++)
		{
			Vector3 normal = Vector3.zero, a = Vector3.zero, b = Vector3.zero;
			normal[f / 2] = f % 2 == 0 ? 1f : -1f;
			a[(f / 2 + 1) % 3] = 1f;
			b[(f / 2 + 2) % 3] = 1f;
			int start = v.Count;
			for (int k = 0; k < 4; k++)
			{
				v.Add(Vector3.Scale(normal + a * (k % 2 == 0 ? -1f : 1f) + b * (k < 2 ? -1f : 1f), size * 0.5f));
				n.Add(normal);
				uv.Add(new Vector2(k % 2, k / 2));
			}
			subs[split && f / 2 == 1 ? 1 : 0].AddRange(new[] { start, start + 2, start + 1, start + 1, start + 2, start + 3 });
		}
		var mesh = new Mesh { name = "Box" };
		mesh.vertices = v.ToArray();
		mesh.normals = n.ToArray();
		mesh.uv = uv.ToArray();
		mesh.subMeshCount = split ? 2 : 1;
		for (int s = 0; s < mesh.subMeshCount; s++) mesh.SetTriangles(subs[s].ToArray(), s);
		return mesh;
	}

	// A zigzag ribbon of count vertices, every one used by a triangle.
	static Mesh ToolStrip(int count)
	{
		var v = new Vector3[count];
		var t = new int[count];
		for (int i = 0; i < count; i++)
		{
			v[i] = new Vector3(i * 0.01f, i % 2, 0f);
			t[i] = i;
		}
		var mesh = new Mesh { name = "Strip" };
		mesh.vertices = v;
		mesh.triangles = t;
		return mesh;
	}
}
