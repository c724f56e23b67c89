// Debug tools: the level's debug overlay and capture tools (DebugUI, called from Level), the debug level select and the
// Rome level's test variants it loads.
using UnityEngine;

public static partial class Scenes
{
	// The Rome level's test variants in DebugLevelSelectUI's list. Their labels say what each varies: GROUNDBAKED has the
	// ground's lighting baked, NOJOE leaves Joe out and keeps the old stencil, UNCOMBINED keeps its meshes uncombined and
	// leaves Lexie out. No script reads any of that (art and lighting), so each builds as LEVEL_ROMA.
	[Scene("LEVEL_ROMA_GROUNDBAKED")] static void LevelRomaGroundBaked() { LevelRoma(); }
	[Scene("LEVEL_ROMA_NOJOE")] static void LevelRomaNoJoe() { LevelRoma(); }
	[Scene("LEVEL_ROMA_UNCOMBINED")] static void LevelRomaUncombined() { LevelRoma(); }

	// The debug level select: no scene the code loads holds it, so it is a scene of its own, started with --scene.
	[Scene("DEBUGLEVELSELECT")] static void DebugLevelSelect() { Build.Add<DebugLevelSelectUI>("DebugLevelSelectUI"); }

	// The level's debug overlay "DebugUI" (it switches itself off outside debug builds) and the FPS counter's label that
	// it shows. An editor run (--platform LinuxEditor) also gets, once, the "Capture" tools: editor tools that write to
	// the desktop (CaptureScreenshots works only in the editor). They keep themselves across scenes; MovieCapture
	// renders the cameras of the level it came with.
	public static void DebugUI(MissionManager mm, Camera camera)
	{
		Build.Add<global::DebugUI>("DebugUI");
		mm.FPSCounter.AddComponent<FPScounter>().fpsText = mm.FPSCounter.AddComponent<UnityEngine.UI.Text>();
		if (!Application.isEditor || GameObject.Find("Capture") != null) return;
		var capture = Build.Add<CaptureScreenshots>("Capture").gameObject;
		capture.AddComponent<MovieCapture>().cameras = new[] { camera };
	}
}
