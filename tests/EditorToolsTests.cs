/*
 * Drives the mesh combine tool on the EDITORTOOLS scene through scripted calls, then checks the
 * meshes, renderers and colours it produces. Run points Engine.Output at a list that is thrown
 * away, so the run prints nothing. It then builds and starts a Runner, switches on any named cars
 * under Cars, runs the frames, and puts the previous output back in finally. Meshes collects the
 * shared meshes under a transform so the tests can assert on them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The mesh combine tool as the editor calls it (input-script `call`) on the EDITORTOOLS scene.
[Collection("engine")]
public class EditorToolsTests
{
	static void Run(string input, int frames, params string[] activeCars)
	{
		var output = Engine.Output;
		Engine.Output = new List<string>().Add;
		try
		{
			var runner = new Runner(new Runner.Options { Input = input, Data = TestData.Folder(), Scene = "EDITORTOOLS" });
			runner.Start();
			// Cars are enabled after Start but before any frame runs, so the call scheduled for
			// frame 1 already sees them active.
			foreach (var car in activeCars) GameObject.Find("Cars").transform.Find(car).gameObject.SetActive(true);
			runner.RunFrames(frames);
		}
		finally { Engine.Output = output; }
	}

	static Mesh[] Meshes(Transform t) { return t.GetComponentsInChildren<MeshFilter>().Select(f => f.sharedMesh).ToArray(); }

	[Fact]
	public void CombineChildrenGroupsByBlockAndMaterialHidesTheSourcesAndUncombineRestoresThem()
	{
		Run("1 call Block MeshCombineToolDecorations.CombineChildren", 1);
		var block = GameObject.Find("Block").transform;
		// Only direct children of Block count as sources, so renderers nested deeper, such as
		// those under the combined output, are left out.
		var sources = block.GetComponentsInChildren<MeshRenderer>().Where(r => r.transform.parent == block).ToArray();
		var combined = Meshes(block.Find("CombinedMeshs"));
		Assert.All(sources, r => Assert.False(r.enabled));
		// Six combined meshes, each with a single submesh; the first and last are the two
		// 33000-vertex batches of the group that overflowed.
		Assert.Equal(new[] { 33000, 32, 16, 16, 8, 33000 }, combined.Select(m => m.vertexCount));
		Assert.All(combined, m => Assert.Equal(1, m.subMeshCount));
		// The fences overflow one group: the second batch keeps its own (blue) vertex colours.
		Assert.Equal(Color.red, combined[0].colors[32999]);
		Assert.Equal(Color.blue, combined[5].colors[0]);

		// Uncombine is called straight on the component rather than through the input script.
		block.GetComponent<MeshCombineToolDecorations>().UncombineChildren();
		Assert.Null(block.Find("CombinedMeshs"));
		// The five renderers captured before uncombining are read again, so this checks that they
		// were re-enabled, not replaced.
		Assert.Equal(5, sources.Count(r => r.enabled));
	}

	// Two cars shown at once: each body is baked from its own car's parts only and stays shown.
	[Fact]
	public void CombineCarChildrenBakesEachCarFromItsOwnParts()
	{
		// Only Alfa1800 and Fiat127 are switched on, yet the loop also expects LotusEsprit to end
		// with the same 16- and 104-vertex body meshes.
		Run("1 call Cars MeshCombineToolDecorations.CombineCarChildren", 1, "Alfa1800", "Fiat127");
		foreach (var name in new[] { "Alfa1800", "Fiat127", "LotusEsprit" })
		{
			var body = GameObject.Find("Cars").transform.Find(name + "/car_body");
			Assert.Equal(new[] { 16, 104 }, Meshes(body).Select(m => m.vertexCount));
			Assert.All(body.GetComponentsInChildren<MeshRenderer>(), r => Assert.True(r.enabled));
		}
	}

	[Fact]
	public void DecorationsTakeThePaletteColourOfTheirDistanceAndCopyLightsAndGulls()
	{
		Run("1 call Decorations MeshCombineToolDecorations.CombineDecorationChildren", 1);
		var combined = GameObject.Find("Road").transform.Find("Decorations_combined");
		// Only meshes that carry vertex colours are compared, each by its first colour.
		var colours = Meshes(combined).Where(m => m.colors.Length > 0).Select(m => m.colors[0]).ToArray();
		// The four expected colours step from red to blue at the fractions 0, 94/282, 188/282 and
		// 1.
		Assert.Equal(new[] { Color.red, Color.Lerp(Color.red, Color.blue, 94f / 282f), Color.Lerp(Color.red, Color.blue, 188f / 282f), Color.blue }, colours);
		Assert.NotNull(combined.Find("StreetLamp(Clone)"));
		Assert.NotNull(combined.Find("Gulls(Clone)"));
	}
}
