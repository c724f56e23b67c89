// The arcade menu (the arcade build's MAINMENU, or started directly): attract mode, leaderboards per ending, car row and colour, start → LEVEL; options.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
	[Scene("ARCADEMENU")]
	static void ArcadeMenu()
	{
		if (GameObject.Find("LanleLiaManager") == null) LanleLiaManager();
		Build.Add<EventSystem>("EventSystem");
		var canvas = Build.Canvas("ArcadeCanvas").transform;
		var menu = Build.Add<MainMenu>("ArcadeMenu");

		var attract = Build.Rect("AttractMode", canvas).gameObject;
		var board = Build.Rect("Leaderboard", canvas).gameObject;
		menu.leaderboard = Build.Text("Scores", board.transform);
		// As the menu's scene would: the boards come up one after another by themselves. 5 s a board is a made-up
		// period, long enough to read its nine lines.
		menu.InvokeRepeating("AutoUpdateScores", 5f, 5f);

		Build.Add<Light>("SUN");
		var cars = Build.Object("CarSelection");
		menu.selectCar = Build.Add<SelectCar>("CarRow", cars.transform);
		menu.selectCar.defaultCar = CarPrefab().GetComponent<car>();
		var tutorial = Build.Rect("DialogueTutorial", canvas);
		menu.dialogueTutorial = Build.Text("Text", tutorial);
		menu.loadingText = Build.Text("Loading", canvas);

		menu.attarctModeItems = new[] { attract };
		menu.leaderBoardsItems = new[] { board };
		menu.carSelectionItems = new[] { cars, tutorial.gameObject };
		menu.arcadeItems = new GameObject[0];
		menu.PCItems = new GameObject[0];

		menu.fadeCard = Build.Add<FadeInOut>("FadeCard");
		menu.fadeCard.fadePlane = menu.fadeCard.gameObject.AddComponent<MeshRenderer>();
		menu.fadeCard.fadePlane.sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { name = "Fade" };

		menu.options = Build.Add<Options>("Options");
		menu.options.sensitivitySlider = Build.Rect("Sensitivity", canvas).gameObject.AddComponent<Slider>();
		menu.options.deleteButton = Build.Button("DeleteSaves", canvas);
		menu.options.deleteButton.onClick.AddListener(menu.options.OnClick);
	}
}
