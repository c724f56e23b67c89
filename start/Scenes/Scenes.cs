// The scene builders: what each scene of the game holds (names the code finds, components, inspector values).
// Build order: 0 the expansion-file gate, 1 SPLASH, 2 MAINMENU, then the others.
using LanleLia.Controller;
using LanleLia.Online.Trophy;
using LanleLia.Save;
using LanleLia.Utility;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// AllowMultiple lets one builder method carry several scene names. Register stores the same method
/// under each name.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public class SceneAttribute : Attribute
{
	/// <summary>
	/// This is the key in Engine.Builders, so it has to match the entry in the build order exactly,
	/// e.g. "SPLASH".
	/// </summary>
	public readonly string Name;
	public SceneAttribute(string name) { Name = name; }
}

public static partial class Scenes
{
	// Every builder is a static method of this class marked [Scene("NAME")]; the build order lists the indexed ones.
	public static void Register()
	{
		// Both collections are cleared first, so calling Register again replaces the order and the
		// builders instead of appending duplicates.
		Engine.BuildOrder.Clear();
		// A scene's position in this list is its build index: OBBGATE is 0, SPLASH 1, MAINMENU 2.
		// Builders not listed here, such as CHANGEUSER and WIKIDEMO, are still registered below.
		Engine.BuildOrder.AddRange(new[] { "OBBGATE", "SPLASH", "MAINMENU", "LEVEL_TUTORIAL", "LEVEL_ROMA", "LEVEL_CIVITAVECCHIA", "LEVEL_BRACCIANO", "LEVEL_PIOMBINO", "LEVEL_SIENA", "LEVEL" });
		Engine.Builders.Clear();
		// Non-public methods are scanned too, because the builders are private. If a name appears
		// twice, the last method found wins, since the indexer overwrites. CreateDelegate to
		// Action throws if a marked method takes parameters or returns a value.
		foreach (var m in typeof(Scenes).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			foreach (SceneAttribute a in m.GetCustomAttributes(typeof(SceneAttribute), false))
				Engine.Builders[a.Name] = (Action)Delegate.CreateDelegate(typeof(Action), m);
	}

	// The persistent platform object: saves, controller, touch input, icons, trophies.
	public static GameObject LanleLiaManager()
	{
		// Of the builders shown, SPLASH, CHANGEUSER and WIKIDEMO call this first. OBBGATE does
		// not, so the gate scene has no save, controller or trophy components.
		var go = Build.Object("LanleLiaManager");
		go.AddComponent<SaveManager>();
		go.AddComponent<ControllerManager>();
		go.AddComponent<WoAInput>();
		go.AddComponent<IconManager>();
		go.AddComponent<TrophyManager>();
		go.AddComponent<DontDestroyUnique>();
		return go;
	}

	[Scene("OBBGATE")]
	static void ObbGate()
	{
		var canvas = Build.Canvas("Canvas");
		// The gate's inspector fields are wired from objects built under the one canvas. The two
		// button listeners below point at the gate's own methods.
		var gate = Build.Add<DownloadObbExample>("DownloadObb");
		gate.msg = Build.Text("Message", canvas.transform);
		gate.permissionMsg = Build.Tmp("PermissionMessage", canvas.transform);
		gate.missingFileButton = Build.Button("MissingFileButton", canvas.transform, "Download");
		gate.missingFileButton.onClick.AddListener(gate.FetchOBB);
		gate.permissionButton = Build.Button("PermissionButton", canvas.transform);
		gate.permissionButtonText = Build.Text("Text", gate.permissionButton.transform);
		gate.permissionButton.onClick.AddListener(gate.OnGrantButtonPress);
		gate.logo = Build.Image("Logo", canvas.transform).gameObject;
		gate.background = Build.Image("Background", canvas.transform).gameObject;
		// The font asset is created in code with only its name set.
		gate.fontArial = new TMPro.TMP_FontAsset { name = "Arial SDF" };
	}

	[Scene("SPLASH")]
	static void Splash()
	{
		// SPLASH, at build index 1, builds the manager after the gate.
		LanleLiaManager();
		var canvas = Build.Canvas("SplashCanvas").transform;
		var s = Build.Add<splash>("Splash");
		// Several child names repeat under different groups ("Text", "Explanation", "Cross"), so a
		// look-up by bare name can match more than one object.
		s.backgroundCanvasGroup = Build.Group("Background", canvas, 1f);
		s.disclaimerCanvasGroup = Build.Group("Disclaimer", canvas);
		s.disclaimerText = Build.Tmp("Text", s.disclaimerCanvasGroup.transform);
		s.santaLogoCanvasGroup = Build.Group("SantaLogo", canvas);
		s.lanleliaLogoCanvasGroup = Build.Group("LanleLiaLogo", canvas);
		s.unityLogoCanvasGroup = Build.Group("EngineLogo", canvas);
		s.loadingCanvasGroup = Build.Group("Loading", canvas);
		s.loadingText = Build.Tmp("Text", s.loadingCanvasGroup.transform);
		s.pressACanvasGroup = Build.Group("PressA", canvas);
		s.pressText = Build.Tmp("Press", s.pressACanvasGroup.transform);
		s.toStartText = Build.Tmp("ToStart", s.pressACanvasGroup.transform);
		s.loadErrorCanvasGroup = Build.Group("LoadError", canvas);
		// The load-error and load-stop labels are made with Build.Text, the rest with Build.Tmp,
		// so the splash fields hold both label kinds.
		s.explanationLoadErrorText = Build.Text("Explanation", s.loadErrorCanvasGroup.transform);
		s.crossLoadErrorImage = Build.Image("Cross", s.loadErrorCanvasGroup.transform);
		// Each label is parented under the button image it stands for: Retry under Cross, Delete
		// under Circle, and Save under the load-stop Cross.
		s.retryLoadErrorText = Build.Text("Retry", s.crossLoadErrorImage.transform);
		s.circleLoadErrorImage = Build.Image("Circle", s.loadErrorCanvasGroup.transform);
		s.deleteLoadErrorText = Build.Text("Delete", s.circleLoadErrorImage.transform);
		s.loadStopCanvasGroup = Build.Group("LoadStop", canvas);
		s.explanationLoadStopText = Build.Text("Explanation", s.loadStopCanvasGroup.transform);
		s.crossLoadStopImage = Build.Image("Cross", s.loadStopCanvasGroup.transform);
		s.saveLoadStopText = Build.Text("Save", s.crossLoadStopImage.transform);
		s.loadOkCanvasGroup = Build.Group("LoadOk", canvas);
	}
}
