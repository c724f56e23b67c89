// The main menu scene (MAINMENU), the edit-controls scene (EDITCONTROLS) and the persistent postcard canvas.
using FMODUnity;
using LanleLia.Controller;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static partial class Scenes
{
	/// <summary>
	/// Each call allocates a separate 4x4 texture named after its argument, so every postcard, logo
	/// frame and loading frame below gets its own texture object that can be told apart by name.
	/// </summary>
	static Texture2D Blank(string name) { return new Texture2D(4, 4) { name = name }; }

	// A menu button (ButtonManager, ButtonSelector) with a text label; returns the label.
	static TextMeshProUGUI MenuButton(string name, Transform parent, string label, UnityAction onClick = null)
	{
		var b = Build.Button(name, parent);
		// Points the button's transitions at the Image on the same object, so highlight and press
		// states tint that Image.
		b.targetGraphic = b.GetComponent<Image>();
		b.gameObject.AddComponent<ButtonManager>();
		b.gameObject.AddComponent<ButtonSelector>();
		// The click handler is optional; the options rows and their arrow buttons are built
		// without one, so clicking them triggers no handler wired here.
		if (onClick != null) b.onClick.AddListener(onClick);
		return Build.Tmp("Text", b.transform, label);
	}

	/// <summary>
	/// Each menu page is a canvas carrying a CanvasGroup; callers keep the group and use its
	/// transform as the parent for the page's widgets.
	/// </summary>
	static CanvasGroup MenuCanvas(string name, Transform parent)
	{
		return Build.Canvas(name, parent).AddComponent<CanvasGroup>();
	}

	/// <summary>
	/// Both scenes build their own EventSystem with the multiplatform input module in place of a
	/// standard input module.
	/// </summary>
	static EventSystem MenuEventSystem()
	{
		var es = Build.Add<EventSystem>("EventSystem");
		es.gameObject.AddComponent<MultiplatformInputModule>();
		return es;
	}

	// The postcard shown while a level loads, kept across scenes, with its fade and the loading animation.
	public static GameObject PostcardBackground()
	{
		var bg = Build.Canvas("PostcardBackground");
		// Starts fully transparent, so the postcard stays invisible until something raises the
		// alpha.
		bg.AddComponent<CanvasGroup>().alpha = 0f;
		bg.AddComponent<CanvasFadeInOut>();
		bg.AddComponent<DontDestroy>();
		Build.Rect("PostcardImage", bg.transform).gameObject.AddComponent<RawImage>();
		var anim = Build.Add<LoadingAnim>("Loading", bg.transform);
		anim.image = anim.gameObject.AddComponent<RawImage>();
		// The loading image starts disabled, so nothing is drawn until the animation turns it on.
		anim.image.enabled = false;
		// Four frames, each cut from its own 4x4 texture with a rect covering the whole texture
		// and a pivot at the bottom-left corner.
		anim.loadingSprites = Enumerable.Range(0, 4).Select(i => Sprite.Create(Blank("Loading" + i), new Rect(0, 0, 4, 4), Vector2.zero)).ToArray();
		anim.normalColor = Color.white;
		anim.specialColor = Color.black;
		return bg;
	}

	[Scene("MAINMENU")]
	static void MainMenuScene()
	{
		// Each builder runs only when no object with that name exists yet, so loading MAINMENU
		// again does not duplicate objects that are still in the scene.
		if (GameObject.Find("LanleLiaManager") == null) LanleLiaManager();
		if (GameObject.Find("PostcardBackground") == null) PostcardBackground();
		// One name check guards two builders: the popup and the encyclopedia are built together or
		// not at all.
		if (GameObject.Find("Wheelspedia") == null) { EncyclopediaPopup(); Encyclopedia(); }
		var es = MenuEventSystem();
		var go = Build.Object("MainMenuManager");
		go.tag = "MainMenuManager";
		var m = go.AddComponent<MainMenuManager>();
		var t = go.transform;
		m.eventSys = es;
		m.version = "1.0";

		// Creates an emitter under the manager whose FMOD path is the fixed prefix plus its name,
		// e.g. "ChangeSelection" becomes "event:/Menu/ChangeSelection".
		StudioEventEmitter Sound(string name) { var e = Build.Add<StudioEventEmitter>(name, t); e.Event = "event:/Menu/" + name; return e; }
		m.Sound_changeSelection = Sound("ChangeSelection");
		m.Sound_confirm = Sound("Confirm");
		m.Sound_carColor = Sound("CarColor");
		m.Sound_carChange = Sound("CarChange");
		m.Sound_typePlayer = Sound("TypePlayer");
		m.Sound_backgroundMusic = Sound("Music");
		// The horn sound has two variants, kept as an array of two emitters.
		m.Sound_clacson = new[] { Sound("Clacson1"), Sound("Clacson2") };

		m.Postcard_Tutorial = Blank("Postcard_Tutorial");
		m.Postcard_Roma = Blank("Postcard_Roma");
		m.Postcard_Civitavecchia = Blank("Postcard_Civitavecchia");
		m.Postcard_Bracciano = Blank("Postcard_Bracciano");
		m.Postcard_Piombino = Blank("Postcard_Piombino");
		m.Postcard_Siena = Blank("Postcard_Siena");
		m.Postcard_Locked = Blank("Postcard_Locked");
		m.MainMenu_achievementTextureAndroid = Blank("Achievements_Android");

		// Main menu
		m.MainMenu_canvasGroup = MenuCanvas("MainMenu", t);
		var mm = m.MainMenu_canvasGroup.transform;
		var logo = Build.Image("Logo", mm);
		m.MainMenu_logo = (RectTransform)logo.transform;
		var anim = logo.gameObject.AddComponent<AnimText>();
		anim.logo = logo;
		anim.spritesSR = Enumerable.Range(0, 3).Select(i => Sprite.Create(Blank("Logo" + i), new Rect(0, 0, 4, 4), Vector2.zero)).ToArray();
		m.MainMenu_newGameButtonText = MenuButton("Button_NewGame", mm, "", m.MainMenu_NewGameButton);
		m.MainMenu_continueText = MenuButton("Button_Continue", mm, "", m.MainMenu_Continue);
		m.MainMenu_optionsButtonText = MenuButton("Button_Options", mm, "OPTIONS", m.MainMenu_OptionsButton);
		m.MainMenu_creditsButtonText = MenuButton("Button_Credits", mm, "CREDITS", m.MainMenu_CreditsButton);
		m.MainMenu_achievementsButtonText = MenuButton("Button_Achievements", mm, "", m.MainMenu_AchievementsButton);
		// The phone achievements image sits inside the achievements button, while the tablet image
		// hangs off the menu root and is created hidden.
		m.MainMenu_achieventImage = Build.Rect("AchievementsImage", m.MainMenu_achievementsButtonText.transform.parent).gameObject.AddComponent<RawImage>();
		m.MainMenu_achieventImageTablet = Build.Rect("AchievementsImageTablet", mm, false).gameObject.AddComponent<RawImage>();
		m.wheelspediaButton = MenuButton("Button_Wheelspedia", mm, "WHEELSPEDIA", m.OpenWheelspedia).transform.parent;
		var fade = Build.Image("Fade", mm);
		fade.color = Color.black;
		// A black full-page image that fades on start, covering the menu when it first appears.
		fade.gameObject.AddComponent<UIFadeInOut>().fadeInAtStart = true;

		// Start game: start points, car row, colour
		m.StartGame_canvasGroup = MenuCanvas("StartGame", t);
		var sg = m.StartGame_canvasGroup.transform;
		m.StartGame_title = Build.Tmp("Title", sg);
		m.StartGame_StartFromButtonText = Build.Tmp("Text", Build.Rect("StartFrom", sg));
		m.StartGame_postcardMask = Build.Rect("PostcardMask", sg);
		var snap = m.StartGame_horizontalScrollSnap = Build.Add<HorizontalScrollSnap>("Postcards", m.StartGame_postcardMask);
		// The postcards created in the loop are parented to this Content rect, which makes them
		// the pages the snap scrolls between.
		snap._screensContainer = Build.Rect("Content", snap.transform);
		snap.OnSelectionPageChangedEvent.AddListener(m.StartGame_StartFromPostcard);
		m.StartGame_pagination = Build.Rect("Pagination", sg).gameObject.AddComponent<ToggleGroup>();
		// Both arrays have seven slots, matching the seven iterations of the loop that fills them.
		m.StartGame_locationPostcard = new Transform[7];
		m.StartGame_startPointText = new TextMeshProUGUI[7];
		for (int i = 0; i < 7; i++)
		{
			var card = m.StartGame_locationPostcard[i] = Build.Rect("Postcard_" + i, snap._screensContainer);
			Build.Rect("SavePointImage", card).gameObject.AddComponent<RawImage>();
			Build.Image("Chars", card);
			m.StartGame_startPointText[i] = Build.Tmp("Text", Build.Rect("StartPoint", card));
			var page = Build.Rect("Page_" + i, m.StartGame_pagination.transform).gameObject.AddComponent<Toggle>();
			// The toggle's checkmark is nested inside a Background image, so only the checkmark
			// shows or hides with the toggle state.
			page.graphic = Build.Image("Checkmark", Build.Image("Background", page.transform).transform);
			// A second checkmark sits under a Lock rect that is created hidden; it is not the
			// toggle's graphic.
			Build.Image("Checkmark", Build.Rect("Lock", page.transform, false));
			page.group = m.StartGame_pagination;
			// The loop variable is copied because a C# for loop shares one variable across
			// iterations; without the copy, every listener would read its final value, 7, when the
			// toggle changed.
			int index = i;
			// In a ToggleGroup, switching pages also fires the old toggle with false; only the
			// toggle being turned on moves the snap.
			page.onValueChanged.AddListener(on => { if (on) snap.GoToScreen(index); });
		}
		var carRow = Build.Rect("CarScroll", sg).gameObject;
		m.StartGame_carScrollRect = carRow.AddComponent<ScrollRect>();
		m.StartGame_carScrollSnap = carRow.AddComponent<HorizontalScrollSnap>();
		// One chained assignment makes the ScrollRect's content and the snap's screen container
		// the same rect, so both components move the same car pages.
		m.StartGame_carScrollSnap._screensContainer = m.StartGame_carScrollRect.content = Build.Rect("Content", carRow.transform);
		m.StartGame_carScrollSnap.OnSelectionPageChangedEvent.AddListener(m.StartGame_CarChangedSelection);
		m.StartGame_carScrollGO = Engine.Prefab(() => new GameObject("CarPage", typeof(RectTransform)));
		m.StartGame_carPagination = Build.Rect("CarPagination", sg).gameObject.AddComponent<ToggleGroup>();
		m.StartGame_carPaginationGO = Engine.Prefab(() => new GameObject("CarPage", typeof(RectTransform), typeof(Toggle)));
		MenuButton("Button_CarLeft", sg, "<", m.StartGame_ChangeCarLeft);
		MenuButton("Button_CarRight", sg, ">", m.StartGame_ChangeCarRight);
		MenuButton("Button_CarColor", sg, "", m.ChangeColor);
		m.StartGame_dialogueTutorial = Build.Tmp("Text", Build.Rect("Dialogue", sg));
		m.StartGame_chooseCarButtonText = MenuButton("Button_ChooseCar", sg, "", m.StartGame_ChooseYourCar);
		m.StartGame_chooseCarConfirmText = MenuButton("Button_ChooseCarConfirm", sg, "", m.StartGame_ConfirmCar);
		m.StartGame_startGameButtonText = MenuButton("Button_StartGame", sg, "", m.StartGame_StartGameMove);
		// Fetched through the label's parent because MenuButton returns only the text.
		m.StartGame_startGameButton = m.StartGame_startGameButtonText.transform.parent.GetComponent<Button>();
		m.StartGame_mainMenuButtonText = MenuButton("Button_MainMenu", sg, "BACK", m.StartGame_MainMenuMove);
		var selection = Build.Object("CarSelection");
		// The light is not parented to CarSelection; it is rotated 50 degrees down and 30 degrees
		// left.
		Build.Add<Light>("SUN").transform.rotation = Quaternion.Euler(50f, -30f, 0f);
		m.StartGame_selectCar = Build.Add<SelectCar>("SelectCar", selection.transform);
		// The car component of the car prefab becomes the default car for selection.
		m.StartGame_selectCar.defaultCar = CarPrefab().GetComponent<car>();

		// Options: the phone's rows (language, music, sound, text speed, quality); the console rows are there, hidden
		m.Options_canvasGroup = MenuCanvas("Options", t);
		var op = m.Options_canvasGroup.transform;
		m.Options_titleText = Build.Tmp("Title", op);
		m.Options_languageButtonText = MenuButton("Button_Language", op, "");
		m.Options_languageValueButtonText = MenuButton("Button_LanguageValue", op, "");
		m.Options_musicVolumeButtonText = MenuButton("Button_MusicVolume", op, "");
		m.Options_musicVolumeValueButtonText = MenuButton("Button_MusicVolumeValue", op, "");
		MenuButton("Button_MusicLeftArrow", op, "<");
		MenuButton("Button_MusicRightArrow", op, ">");
		m.Options_sfxVolumeButtonText = MenuButton("Button_SfxVolume", op, "");
		m.Options_sfxVolumeValueButtonText = MenuButton("Button_SfxVolumeValue", op, "");
		MenuButton("Button_SfxLeftArrow", op, "<");
		MenuButton("Button_SfxRightArrow", op, ">");
		m.Options_textSpeedButtonText = MenuButton("Button_TextSpeed", op, "");
		m.Options_textSpeedValueButtonText = MenuButton("Button_TextSpeedValue", op, "");
		MenuButton("Button_TextLeftArrow", op, "<");
		MenuButton("Button_TextRightArrow", op, ">");
		// Quality is the only visible row wrapped in its own rect; the rows above are parented
		// straight to the options page.
		var quality = Build.Rect("Row_Quality", op);
		m.Options_qualityButtonText = MenuButton("Button_Quality", quality, "");
		m.Options_qualityValueButtonText = MenuButton("Button_QualityValue", quality, "");
		// Wraps each console button in its own hidden rect named after it, e.g. "Button_Vsync"
		// goes under "Row_Button_Vsync", so the fields are still assigned while the rows stay off
		// screen.
		TextMeshProUGUI Hidden(string name) { return MenuButton(name, Build.Rect("Row_" + name, op, false), ""); }
		m.Options_textSizeButtonText = Hidden("Button_TextSize");
		m.Options_textSizeValueButtonText = Hidden("Button_TextSizeValue");
		m.Options_vsyncButtonText = Hidden("Button_Vsync");
		m.Options_vsyncValueButtonText = Hidden("Button_VsyncValue");
		m.Options_resolutionButtonText = Hidden("Button_Resolution");
		m.Options_resolutionValueButtonText = Hidden("Button_ResolutionValue");
		m.Options_fullscreenButtonText = Hidden("Button_FullScreen");
		m.Options_fullscreenValueButtonText = Hidden("Button_FullScreenValue");
		m.Options_editControlsButtonText = MenuButton("Button_EditControls", op, "EDIT CONTROLS", m.Options_EditControlsButton);
		m.Options_deleteSavesButtonText = MenuButton("Button_Erase", op, "", m.Options_DeleteSavesButton);
		m.Options_applyButtonText = MenuButton("Button_Apply", op, "APPLY", m.Options_ApplyButton);
		MenuButton("Button_Back", op, "BACK", m.Options_MainMenuButton);
		// The erase popup is a hidden child of the options page; both of its buttons call one
		// handler with false for no and true for yes.
		m.ConfirmErase_parent = Build.Rect("ErasePopup", op, false).gameObject;
		var ep = m.ConfirmErase_parent.transform;
		m.ConfirmErase_explanationText = Build.Tmp("Explanation", ep);
		m.ConfirmErase_noButtonText = MenuButton("Button_EraseNo", ep, "", () => m.ConfirmErase_ConfirmButton(false));
		m.ConfirmErase_yesButtonText = MenuButton("Button_EraseYes", ep, "", () => m.ConfirmErase_ConfirmButton(true));
		m.ConfirmErase_canvasGroup = MenuCanvas("ConfirmErase", t);

		// Credits (the menu's own page; the credits button loads CREDITS), exit confirmation
		m.Credits_canvasGroup = MenuCanvas("Credits", t);
		var cr = m.Credits_canvasGroup.transform;
		m.Credits_titleText = Build.Tmp("Title", cr);
		m.Credits_scrollRect = Build.Rect("Scroll", cr).gameObject.AddComponent<ScrollRect>();
		m.Credits_creditsText = Build.Tmp("Text", m.Credits_scrollRect.transform);
		m.Credits_versionText = Build.Tmp("Version", cr);
		MenuButton("Button_Back", cr, "BACK", m.Credits_MainMenuButton);
		// The exit confirmation follows the same pattern as the erase popup, with false and true
		// passed to one handler, but it sits on its own canvas group.
		m.ConfirmExit_canvasGroup = MenuCanvas("ConfirmExit", t);
		var ce = m.ConfirmExit_canvasGroup.transform;
		m.ConfirmExit_explanationText = Build.Tmp("Explanation", ce);
		m.ConfirmExit_noButtonText = MenuButton("Button_ExitNo", ce, "", () => m.ConfirmExit_ConfirmButton(false));
		m.ConfirmExit_yesButtonText = MenuButton("Button_ExitYes", ce, "", () => m.ConfirmExit_ConfirmButton(true));
	}

	[Scene("EDITCONTROLS")]
	static void EditControls()
	{
		// This scene builds only an event system, a titled canvas and a Done button, which goes
		// through Build.Button directly and so has no ButtonManager or ButtonSelector.
		MenuEventSystem();
		var canvas = Build.Canvas("EditControls").transform;
		Build.Tmp("Title", canvas, "EDIT CONTROLS");
		var loader = Build.Add<MainMenuLoader>("MainMenuLoader");
		// Done is routed to the MainMenuLoader built just above, the only object in this scene
		// that holds a handler.
		Build.Button("Button_Done", canvas, "DONE").onClick.AddListener(loader.DoneButton);
	}
}
