// The encyclopedia (Wheelspedia) and its unlock popup, which the main menu and the level scenes hold; both keep
// themselves across scene loads and destroy a later copy (Wheelspedia in its Awake, the popup by DontDestroyUnique2).
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	// The popup Wheelspedia finds by name: WheelspediaPopup/Popup (a button: Wheelspedia looks it up hidden) and PopupText.
	public static GameObject EncyclopediaPopup()
	{
		var root = Build.Canvas("WheelspediaPopup");
		root.AddComponent<DontDestroyUnique2>();
		var popup = Build.Button("Popup", root.transform);
		Fonts(Build.Tmp("PopupText", popup.transform));
		return root;
	}

	// The encyclopedia window (also the debug prefab); in a scene it brings the popup along unless one is there already.
	public static GameObject Encyclopedia()
	{
		if (!Engine.MakingPrefab && GameObject.Find("WheelspediaPopup") == null) EncyclopediaPopup();
		var root = Build.Canvas("Wheelspedia");
		root.AddComponent<CanvasGroup>();
		var content = Build.Rect("Content", root.transform);
		var back = Build.Rect("BackgroundL", content, false).gameObject;
		var iPhoneX = Build.Rect("iPhoneXBackground", content, false);
		var topBar = Fonts(Build.Tmp("TopBar", content, "Wheelspedia"));
		var categories = Build.Rect("Categories", content);
		var category = Build.Button("Category", categories);
		var previous = Build.Button("Previous", categories);
		var dots = Build.Rect("Dots", content);
		var titles = Build.Rect("Titles", content);
		var titleView = Build.Rect("TitleScrollView", titles).gameObject.AddComponent<ScrollRect>();
		titleView.content = Build.Rect("TitleContent", titleView.transform);
		var definitionView = Build.Rect("DefinitionScrollView", content).gameObject.AddComponent<ScrollRect>();
		definitionView.content = Build.Rect("DefinitionContent", definitionView.transform);
		var w = root.AddComponent<Wheelspedia>();
		w.topBar = topBar;
		w.titleScrollView = titleView;
		w.definitionScrollView = definitionView;
		w.titleContentRectTransform = titleView.content;
		w.content = content;
		w.categoriesParent = categories;
		w.dots = dots;
		w.categoryButton = Fonts(Build.Tmp("Label", category.transform));
		w.definition = Build.Tmp("Definition", definitionView.content);
		w.backButton = Build.Button("BackButton", content);
		w.backgroudFadeL = back;
		w.iPhoneXBackgound = iPhoneX;
		category.onClick.AddListener(w.NextCategory);
		previous.onClick.AddListener(w.PreviousCategory);
		w.buttonPrefab = Build.Prefab(() =>
		{
			var b = Build.Button("TitleButton", null);
			Fonts(Build.Tmp("Label", b.transform));
			return b.gameObject;
		});
		w.linePrefab = Build.Prefab(() => Build.Image("Line", null).gameObject);
		return root;
	}

	static TextMeshProUGUI Fonts(TextMeshProUGUI text)
	{
		text.gameObject.AddComponent<ChangeFont>().fontArial = new TMP_FontAsset { name = "Arial SDF" };
		return text;
	}
}
