// A minimal encyclopedia (Wheelspedia) and its popup, as far as Wheelspedia.Awake/OnEnable/Update and the dialogue's
// AddTopic calls read them; the encyclopedia's own builder (issue 12) replaces this.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	// The popup that names a newly unlocked entry: "WheelspediaPopup" with "Popup" (and its button) and "PopupText".
	public static GameObject EncyclopediaPopup()
	{
		var canvas = Build.Canvas("WheelspediaPopup");
		canvas.AddComponent<DontDestroyUnique2>();
		var popup = Build.Rect("Popup", canvas.transform);
		Build.Button("Button", popup);
		Build.Tmp("PopupText", popup).gameObject.AddComponent<ChangeFont>();
		return canvas;
	}

	// The encyclopedia canvas "Wheelspedia" with its "Content" (title list, definition, categories, back button).
	public static GameObject Encyclopedia()
	{
		var canvas = Build.Canvas("Wheelspedia");
		canvas.AddComponent<CanvasGroup>();
		var w = canvas.AddComponent<Wheelspedia>();
		var content = Build.Rect("Content", canvas.transform);
		w.content = content;
		w.topBar = Build.Tmp("TopBar", content, "Wheelspedia");
		var titles = Build.Rect("Titles", content);
		w.titleScrollView = Build.Rect("TitleScrollView", titles).gameObject.AddComponent<ScrollRect>();
		w.titleScrollView.content = Build.Rect("TitleContent", w.titleScrollView.transform);
		w.titleContentRectTransform = w.titleScrollView.content;
		w.definitionScrollView = Build.Rect("DefinitionScrollView", content).gameObject.AddComponent<ScrollRect>();
		w.definition = Build.Tmp("Definition", w.definitionScrollView.transform);
		w.categoriesParent = Build.Rect("Categories", content);
		w.categoryButton = Build.Tmp("Text", Build.Button("Category", w.categoriesParent).transform);
		w.dots = Build.Rect("Dots", content);
		w.backButton = Build.Button("BackButton", content, "Back");
		w.backgroudFadeL = Build.Image("BackgroundFadeL", canvas.transform).gameObject;
		w.iPhoneXBackgound = Build.Rect("iPhoneXBackground", canvas.transform, false);
		w.buttonPrefab = Build.Prefab(() =>
		{
			var b = Build.Button("Title", null);
			Build.Tmp("Text", b.transform);
			return b.gameObject;
		});
		return canvas;
	}
}
