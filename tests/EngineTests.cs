/*
 * Declares the engine collection, which stops the test classes that join it from running in
 * parallel, since they all swap the static Engine.Output. It also tests the engine's player loop:
 * the splash scene's lifecycle up to the main menu, and Instantiate, Start, coroutines and Destroy
 * on a prefab tree. TestData gives each run a fresh temporary data folder, and it resets the
 * mission statics that a directly started level reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }

// First-commit components driven through the stand-in's player loop: splash (Awake, Start, Update, coroutines,
// a scene load), and Instantiate/Destroy of a prefab tree.
[Collection("engine")]
public class EngineTests
{
	[Fact]
	public void SplashRunsItsLifecycleCoroutinesAndLoadsTheMenu()
	{
		var log = new List<string>();
		var output = Engine.Output;
		Engine.Output = log.Add;
		try
		{
			var runner = new Runner(new Runner.Options { Data = TestData.Folder() });
			// MAINMENU is replaced by a bare object, so the splash's scene load completes without
			// building the real menu.
			Engine.Builders["MAINMENU"] = () => new GameObject("menu");
			runner.Start();
			runner.RunFrames(1);
			Assert.Equal("SPLASH", SceneManager.GetActiveScene().name);
			var s = Object.FindObjectOfType<splash>();
			runner.RunFrames(30);
			// After 30 more frames the disclaimer has faded in past 0.4 alpha.
			Assert.True(s.disclaimerCanvasGroup.alpha > 0.4f);
			runner.RunFrames(600);
			Assert.Equal("MAINMENU", SceneManager.GetActiveScene().name);
			// Uses the Unity object bool check: the splash component is gone once its scene is
			// unloaded.
			Assert.False(s);
			Assert.NotNull(GameObject.Find("LanleLiaManager"));
		}
		finally { Engine.Output = output; }
	}

	/// <summary>
	/// Records its Awake, Start and coroutine steps in calls, and holds a child Probe so the test
	/// can check how the reference is copied.
	/// </summary>
	class Probe : MonoBehaviour
	{
		public List<string> calls = new List<string>();
		public Probe child;
		void Awake() { calls.Add("Awake"); }
		void Start() { calls.Add("Start"); }
		IEnumerator Run() { calls.Add("co0"); yield return new WaitForSeconds(0.5f); calls.Add("co1"); }
	}

	[Fact]
	public void InstantiateCopiesTheTreeAndRepointsInnerReferences()
	{
		Engine.Reset();
		var prefab = Engine.Prefab(() =>
		{
			var root = new GameObject("root");
			var p = root.AddComponent<Probe>();
			var c = new GameObject("child");
			c.transform.SetParent(root.transform);
			p.child = c.AddComponent<Probe>();
			return root;
		});
		// Building the prefab runs no Awake on its components.
		Assert.Empty(prefab.GetComponent<Probe>().calls);
		var copy = Object.Instantiate(prefab);
		var probe = copy.GetComponent<Probe>();
		Assert.Equal(new[] { "Awake" }, probe.calls);
		// The copy's field points at the copy's own child, not at the prefab's.
		Assert.Same(copy.transform.Find("child").GetComponent<Probe>(), probe.child);
		// Start runs on the first frame after instantiation.
		Engine.Frame();
		probe.StartCoroutine("Run");
		// The half-second wait is still pending after 29 frames and ends on the 30th.
		for (int i = 0; i < 29; i++) Engine.Frame();
		Assert.Equal(new[] { "Awake", "Start", "co0" }, probe.calls);
		Engine.Frame();
		Assert.Equal("co1", probe.calls[3]);
		Object.Destroy(copy);
		Engine.Frame();
		// After the next frame, destroying the root has also destroyed the child, which now
		// compares false.
		Assert.False(probe.child);
	}
}

public static class TestData
{
	public static string Folder()
	{
		// A GUID in the name gives each call its own empty folder, so runs never see each other's
		// save files.
		var dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(dir);
		return dir;
	}

	// A level started directly, as a fresh process would: no level before it, none loading, no car chosen in the menu.
	public static void StartAsANewProcess()
	{
		MissionManager.nextLevel = false;
		MissionManager.firstScene = true;
		MissionManager.loadingScene = false;
		SelectCar.selectedCar = -1;
	}
}
