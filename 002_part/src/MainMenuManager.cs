/*
 * Runs the game's title screen by switching six CanvasGroup panels: main menu, start game,
 * options, credits, exit confirmation and erase confirmation. The static m_menuStatus records
 * which panel is open, and button, cancel and left/right navigation events are routed to a handler
 * for each panel. Awake adapts the layout and works out which start points the save has unlocked.
 * Start links the shared managers, loads parameters and builds the car carousel. Option changes
 * live in private index fields and reach GameClass only when ConfirmOptions_ConfirmButton saves
 * them; starting or continuing fades in a postcard and then loads a level scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Extensions;
using UnityEngine.EventSystems;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using TMPro;

/// <summary>
/// Holds Inspector references plus private menu state. Awake starts CheckStartFrom, which runs up
/// to its first yield immediately, so startFromAvailable is filled before Start calls updateTexts,
/// which reads it.
/// </summary>
[System.Serializable]
public class MainMenuManager : MonoBehaviour
{
	/// <summary>
	/// Chosen start point, cast from GameClass.startFrom; StartGame_StartGameMove and LoadGame
	/// switch on it to pick mission flags and the scene to load.
	/// </summary>
	private StartFrom startFrom;
	/// <summary>
	/// Unlock flags indexed by (int)StartFrom, so the enum values, the postcard order in
	/// StartGame_locationPostcard and the pagination children must all line up with these seven
	/// entries.
	/// </summary>
	private bool[] startFromAvailable;
	public bool debugTablet;
	public string version;
	
	/// <summary>
	/// Static, so it keeps its value across scene loads; Start reopens the start-game panel when it
	/// is still startgame, and Update reads it for credits scrolling and the Escape key.
	/// </summary>
	[System.NonSerialized] static public MenuStatus m_menuStatus;
	public GameMode m_gameMode;

	public EventSystem eventSys;
	public LanleLia.Controller.MultiplatformInputModule multiplatformInputModule;
	public TestConsole testConsoleLayout;
	/// <summary>
	/// Picks the button glyph in UpdateHint; it stays KEYBOARD unless the editor-only branch in
	/// Awake replaces it.
	/// </summary>
	private string platformName;
	/// <summary>
	/// Number of volume steps; with 6 the index runs 0..5 and FMOD receives index/5, so index 3
	/// gives a volume of 0.6.
	/// </summary>
	private readonly int SFX_VOLUMES;
	private readonly int MUSIC_VOLUMES;
	/// <summary>
	/// Number of text-speed steps; indices 0..5 map to the labels 50%..100% built in
	/// UpdateOptionsText.
	/// </summary>
	private readonly int TEXT_SPEEDS;
    
	//Constructor
	public MainMenuManager()
	{
		// Only the first flag starts true; CheckStartFrom recomputes every entry from the save
		// before the flags are read.
		startFromAvailable = new bool[]{true,false,false,false,false,false,false};
		version = "1.0";
		platformName = "KEYBOARD";
		SFX_VOLUMES = 6;
		MUSIC_VOLUMES = 6;
		TEXT_SPEEDS = 6;
	}
	
	private int howToPlayNumberPage = 1;
	private int howToPlayTotalPages = 3;
	
	//Only one-time need values
	public Transform[] disableIfLandscape;
	/// <summary>
	/// These landscape and iPhoneX lists are applied once: in Awake when splash.fixPortrait is
	/// false, and in Start when splash.iPhoneX is true.
	/// </summary>
	public Transform[] enableIfLandscape;
	public Transform[] enableIfiPhoneX;
	public RectTransform tabletMenuBG;
	public Color tabletMenuColor;
	/// <summary>
	/// In landscape each panel here copies tabletMenuBG's anchors, position and size, and needs a
	/// child named Background with an Image that gets tabletMenuColor.
	/// </summary>
	public RectTransform[] rectTransformsToAdapt;
		
	//Background setting
	[Header("Background")]
	public CanvasGroup Background_canvasGroup;
	public Image Background_image;
	public TextMeshProUGUI Background_hintLabel;
	/// <summary>
	/// Found by name in Start; its texture is swapped to the destination postcard before LoadGame
	/// fades its parent CanvasGroup from 0 to 1.
	/// </summary>
	private RawImage Postcard_image;
	private CanvasGroup Postcard_image_cavasGroup;
	private Wheelspedia wheelspedia;
	public Transform wheelspediaButton;
	public Texture Postcard_Tutorial;
	public Texture Postcard_Roma;
	public Texture Postcard_Civitavecchia;
	public Texture Postcard_Bracciano;
	public Texture Postcard_Piombino;
	public Texture Postcard_Siena;
	public Texture Postcard_Locked;
	/// <summary>
	/// Easing curve sampled by MapLerpTo over t from 0 to 1; curve values above 1 or below 0
	/// overshoot, because the lerps there are unclamped.
	/// </summary>
	public AnimationCurve Background_mapCurve;
	
	//MainMenu setting
	[Header("MainMenu")]
	public CanvasGroup MainMenu_canvasGroup;
	public RectTransform MainMenu_logo;
	public Vector3 MainMenu_logo_landscape_scale;
	public TextMeshProUGUI MainMenu_newGameButtonText;
	public TextMeshProUGUI MainMenu_continueText;
	public TextMeshProUGUI MainMenu_achievementsButtonText;
	public RawImage MainMenu_achieventImage;
	public RawImage MainMenu_achieventImageTablet;
	public Texture MainMenu_achievementTextureAndroid;
	public TextMeshProUGUI MainMenu_creditsButtonText;
	public TextMeshProUGUI MainMenu_optionsButtonText;
		
	//StartGame setting
	[Header("StartGame")]
	public CanvasGroup StartGame_canvasGroup;
	public TextMeshProUGUI StartGame_chooseCarButtonText;
	public TextMeshProUGUI StartGame_chooseCarConfirmText;
	public TextMeshProUGUI StartGame_startGameButtonText;
	public Button StartGame_startGameButton;
	public TextMeshProUGUI StartGame_StartFromButtonText;
	public TextMeshProUGUI StartGame_StartFromWhereText;
	public TextMeshProUGUI StartGame_mainMenuButtonText;
	
	public TextMeshProUGUI StartGame_title;
	public SelectCar StartGame_selectCar;
	public TextMeshProUGUI StartGame_dialogueTutorial;
    
	public Transform[] StartGame_locationPostcard;
	public TextMeshProUGUI[] StartGame_startPointText;
	public ToggleGroup StartGame_pagination;
	/// <summary>
	/// Pages are the start-point postcards, so a page index equals the (int)StartFrom value it
	/// stands for.
	/// </summary>
	public HorizontalScrollSnap StartGame_horizontalScrollSnap;
	public ScrollRect StartGame_carScrollRect;
	public HorizontalScrollSnap StartGame_carScrollSnap;
	public GameObject StartGame_carScrollGO;
	public ToggleGroup StartGame_carPagination;
	public GameObject StartGame_carPaginationGO;
	public RectTransform StartGame_postcardMask;
	public bool debug_postcard_enable;
	public bool debug_postcard_roma;
	public bool debug_postcard_bracciano;
	public bool debug_postcard_civitavecchia;
	
	//Options setting
	[Header("Options")]
	public CanvasGroup Options_canvasGroup;
	public TextMeshProUGUI Options_languageButtonText;
	public TextMeshProUGUI Options_languageValueButtonText;
	public TextMeshProUGUI Options_musicVolumeButtonText;
	public TextMeshProUGUI Options_musicVolumeValueButtonText;
	public TextMeshProUGUI Options_sfxVolumeButtonText;
	public TextMeshProUGUI Options_sfxVolumeValueButtonText;
	public TextMeshProUGUI Options_textSizeButtonText;
	public TextMeshProUGUI Options_textSizeValueButtonText;
	public TextMeshProUGUI Options_textSpeedButtonText;
	public TextMeshProUGUI Options_textSpeedValueButtonText;
	public TextMeshProUGUI Options_vsyncButtonText;
	public TextMeshProUGUI Options_vsyncValueButtonText;
	public TextMeshProUGUI Options_qualityButtonText;
	public TextMeshProUGUI Options_qualityValueButtonText;
	public TextMeshProUGUI Options_resolutionButtonText;
	public TextMeshProUGUI Options_resolutionValueButtonText;
	public TextMeshProUGUI Options_fullscreenButtonText;
	public TextMeshProUGUI Options_fullscreenValueButtonText;
	public TextMeshProUGUI Options_editControlsButtonText;
	public TextMeshProUGUI Options_deleteSavesButtonText;
	public TextMeshProUGUI Options_applyButtonText;
	public TextMeshProUGUI Options_titleText;
	
	public GameObject[] Options_dotsToDisable;
	
	//Credits setting
	[Header("Credits")]
	public CanvasGroup Credits_canvasGroup;
	public TextMeshProUGUI Credits_titleText;
	public TextMeshProUGUI Credits_creditsText;
	public ScrollRect Credits_scrollRect;
	public TextMeshProUGUI Credits_versionText;
		
	//ConfirmExit setting
	[Header("ConfirmExit")]
	public CanvasGroup ConfirmExit_canvasGroup;
	public TextMeshProUGUI ConfirmExit_explanationText;
	public TextMeshProUGUI ConfirmExit_noButtonText;
	public TextMeshProUGUI ConfirmExit_yesButtonText;
	
	//ConfirmErase setting
	[Header("ConfirmErase")]
	public CanvasGroup ConfirmErase_canvasGroup;
	public GameObject ConfirmErase_parent;
	public TextMeshProUGUI ConfirmErase_explanationText;
	public TextMeshProUGUI ConfirmErase_noButtonText;
	public TextMeshProUGUI ConfirmErase_yesButtonText;
	
	//Sounds settings
	[Header("Sounds")]
	public FMODUnity.StudioEventEmitter Sound_changeSelection;
	public FMODUnity.StudioEventEmitter Sound_confirm;
	public FMODUnity.StudioEventEmitter Sound_carColor;
	public FMODUnity.StudioEventEmitter Sound_carChange;
	public FMODUnity.StudioEventEmitter Sound_typePlayer;
	public FMODUnity.StudioEventEmitter Sound_backgroundMusic;
	public FMODUnity.StudioEventEmitter[] Sound_clacson;
	public int Sound_musicStartsAt;
	
	private LanleLia.Text.TextManager textManager;
	    
	//MainMenu variables
	private string[] resolutions;
	/// <summary>
	/// Each options row keeps an array of display strings and an index into it. The Move methods
	/// change only the index and label; ConfirmOptions_ConfirmButton copies the indices into
	/// GameClass and saves them.
	/// </summary>
	private int resIndex;
	private string[] supportedLanguages;
	private int langIndex;
	private string[] musicVolumes;
	private int musicIndex;
	private string[] sfxVolumes;
	private int sfxIndex;
	private string[] textSizes;
	private int textSizeIndex;
	private string[] textSpeeds;
	private int textSpeedIndex;
	private string[] vsyncs;
	private int vsyncIndex;
	private string[] qualitys;
	private int qualityIndex;
	private string[] fullscreens;
	private int fullscreenIndex;
    
	/// <summary>
	/// Collected with inactive children included, so font swaps also reach panels that are hidden
	/// at the time.
	/// </summary>
	private ChangeFont[] changeFontComponents;
	    
	/// <summary>
	/// Set when a new game begins loading; it stops StartGame_StartGameMove from starting a second
	/// load and makes OnCancelButton ignore cancel input.
	/// </summary>
	private bool gameStarted;

	private LanleLia.Controller.ControllerManager linkToControllerManager;
	private WoAInput linkToWoAInput;
	private LanleLia.Save.SaveManager linkToSaveManager;
	
	public bool changingColor;
	
	public virtual void Awake()
	{
		// Time.timeScale persists across scene loads, so resetting it to 1 keeps the
		// WaitForSeconds in CheckStartFrom and the deltaTime-driven fades moving even if a
		// previous scene left it at 0.
		Time.timeScale = 1;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Landscape layout: swap the two object sets, give each adaptable panel the tablet
		// background's rect and colour, and shrink the main buttons and postcard mask to 80%.
		if(!splash.fixPortrait)
		{
			for(var i=0; i<disableIfLandscape.Length; i++)
			{
				disableIfLandscape[i].gameObject.SetActive(false);
			}
			for(var i=0; i<enableIfLandscape.Length; i++)
			{
				enableIfLandscape[i].gameObject.SetActive(true);
			}
			for(var i=0; i<rectTransformsToAdapt.Length; i++)
			{
				rectTransformsToAdapt[i].anchorMin = tabletMenuBG.anchorMin;
				rectTransformsToAdapt[i].anchorMax = tabletMenuBG.anchorMax;
				rectTransformsToAdapt[i].anchoredPosition = tabletMenuBG.anchoredPosition;
				rectTransformsToAdapt[i].sizeDelta = tabletMenuBG.sizeDelta;
				(rectTransformsToAdapt[i].Find("Background").GetComponent("Image") as Image).color = tabletMenuColor;
			}
			MainMenu_logo.localScale = MainMenu_logo_landscape_scale;
			// Scales the label's parent, so the 0.8 applies to the whole button and not just its
			// text.
			var rt = MainMenu_newGameButtonText.transform.parent.GetComponent("RectTransform") as RectTransform;
			rt.localScale *= 0.8f;
			rt = MainMenu_continueText.transform.parent.GetComponent("RectTransform") as RectTransform;
			rt.localScale *= 0.8f;
			rt = StartGame_startGameButtonText.transform.parent.GetComponent("RectTransform") as RectTransform;
			rt.localScale *= 0.8f;
			StartGame_postcardMask.localScale *= 0.8f;
		}
		// Both the phone and tablet achievement icons get the Android texture on every platform.
		MainMenu_achieventImage.texture = MainMenu_achievementTextureAndroid;
		MainMenu_achieventImageTablet.texture = MainMenu_achievementTextureAndroid;
		multiplatformInputModule = eventSys.GetComponent("MultiplatformInputModule") as LanleLia.Controller.MultiplatformInputModule;
		textManager = LanleLia.Text.TextManager.GetInstance();
		// Must run before InitializeStaticVars and Start only because StartCoroutine executes
		// synchronously until the first yield; the unlock flags and locked postcards are ready
		// right after this call.
		StartCoroutine(CheckStartFrom());
		InitializeStaticVars();
		
		// In the editor, testConsoleLayout chooses the glyph set; a value without a branch here
		// keeps KEYBOARD.
		if(Application.isEditor){
		   if(testConsoleLayout == TestConsole.PS4){
		      platformName = "PS4";
		   }else if(testConsoleLayout == TestConsole.WiiU){
		       platformName = "WIIU";
		   }else if(testConsoleLayout == TestConsole.XboxOne){
	          platformName = "XBONE";
	       }else if(testConsoleLayout == TestConsole.Vita){
	           platformName = "VITA";
	       }
		}
		// Defaults to false when the key is absent. With no saved game the new-game button is
		// hidden, and updateTexts labels the continue button StartGame instead, which
		// MainMenu_Continue then turns into a new game.
		if(!LanleLia.Save.SaveMap.GetBool("SAVE_isPresent", false))
		{
			MainMenu_newGameButtonText.transform.parent.gameObject.SetActive(false);
		}
		// At load only the main menu is visible and accepts input; the other five panels are
		// hidden and stop blocking raycasts.
		showCanvas(MainMenu_canvasGroup);
		hideCanvas(StartGame_canvasGroup);
		hideCanvas(Options_canvasGroup);
		hideCanvas(Credits_canvasGroup);
		hideCanvas(ConfirmExit_canvasGroup);
		hideCanvas(ConfirmErase_canvasGroup);
	}

	/// <summary>
	/// Resets the static mission parameters to a fresh Roma start: scene 1, Rome_l0, challenge 1
	/// and every start-from flag false. StartGame_StartGameMove overrides only what its chosen
	/// start point needs, which is why the Roma case there sets nothing.
	/// </summary>
	public virtual void InitializeStaticVars()
	{
		MissionManager.completionTime = 0;
		
		// -1 means no car has been chosen yet.
		SelectCar.selectedCar = -1;
		
		MissionManager.sceneIndex = 1;
		MissionManager.selectedScene = 1;
		MissionManager.nextLevel = true;
		MissionManager.startLocation = LOCATIONS.Rome_l0;
		MissionManager.challenge = 1;
		MissionManager.selectedEnding = 0;
		PaletteManager.isNightTime = false;
		MissionManager.firstScene = true;
		MissionManager.startFromCutscene = false;
		MissionManager.selectedScene = 1;
		MissionManager.startFromCivitavecchia = false;
		MissionManager.startFromBracciano = false;
		MissionManager.startFromPiombino = false;
		MissionManager.startFromSienaAngelo = false;
		MissionManager.startFromSienaOlga = false;
	}

    /// <summary>
    /// Links the shared managers, loads saved parameters, builds the options and car carousel, then
    /// starts the music; Awake has already computed the unlocked start points by this time.
    /// </summary>
    public virtual void Start()
    {
    	Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;
		
		//Link the managers
		var go = GameObject.Find("LanleLiaManager");
		// A GameObject named LanleLiaManager must exist in the scene, carrying these three
		// components, which are looked up by type name.
		linkToControllerManager = go.GetComponent("ControllerManager") as LanleLia.Controller.ControllerManager;
		linkToWoAInput = go.GetComponent("WoAInput") as WoAInput;
		linkToSaveManager = go.GetComponent("SaveManager") as LanleLia.Save.SaveManager;
		
		//Disable the postcard image in the background
		Postcard_image = GameObject.Find("PostcardImage").GetComponent("RawImage") as RawImage;
		Postcard_image.texture = Postcard_Roma;
		Postcard_image.enabled = true;
		(Postcard_image.transform.parent.GetComponent("CanvasFadeInOut") as CanvasFadeInOut).enabled = false;
		Postcard_image_cavasGroup = Postcard_image.transform.parent.GetComponent("CanvasGroup") as CanvasGroup;
		Postcard_image_cavasGroup.alpha = 0;
		
		wheelspedia = GameObject.Find("Wheelspedia").GetComponent("Wheelspedia") as Wheelspedia;
		wheelspedia.OnEnable(); 	//Since it was disabled previously, call it manually if it makes sense
		
		// Fills GameClass with saved parameters before ApplyOptions and updateTexts read language,
		// volumes and text settings from it.
		GameClass.LoadParameters();
		
		//Load the Wheelspedia settings
		wheelspedia.LoadUnlockedEntries();
		// The Wheelspedia button stays hidden until at least one entry is unlocked.
		if (wheelspedia.Unlocked.Count == 0)
		{
			wheelspediaButton.gameObject.SetActive(false);
		}

		// langIndex points into supportedLanguages; updateTexts sets the active language from it,
		// so both must be read first.
		supportedLanguages = textManager.GetSupportedLanguages();
		langIndex = textManager.GetCurrentLanguageIndex();
		ApplyOptions();
		updateTexts();
		
		changeFontComponents = GetComponentsInChildren<ChangeFont>(true);
		if(textManager.needSpecialFont())
		{
			foreach(var cfcArial in changeFontComponents)
			{
				cfcArial.ChangeFontToArial();
			}
		}
		
		// Adds one carousel page and one pagination toggle per unlocked car, so page i matches car
		// i, as Update assumes when it maps the scroll position to a car.
		for(var i=0;i < StartGame_selectCar.unlockedCars.Count; i++)
		{
			StartGame_carScrollSnap.AddChild(GameObject.Instantiate(StartGame_carScrollGO));
			var pagId = GameObject.Instantiate(StartGame_carPaginationGO);
			pagId.transform.SetParent(StartGame_carPagination.transform, false);
		}
		// Runs as a coroutine because it needs a one-frame wait before moving the carousel.
		StartCoroutine(SetCarIndex());
		
		Sound_backgroundMusic.Play();
		// Music starts from the Sound_musicStartsAt timeline position instead of the beginning.
		Sound_backgroundMusic.SetTimelinePosition(Sound_musicStartsAt);
		
		// Because m_menuStatus is static, coming back to this scene with startgame still set
		// reopens the start-game panel directly.
		if(m_menuStatus == MenuStatus.startgame)
		{
			MainMenu_NewGameButton();
		}
		
		StartGame_selectCar.transform.parent.localScale = new Vector3(10,10,10);

		// For iPhoneX the main menu matches closer to height (0.9), the start-game and options
		// canvases use a 1550-tall reference resolution, and the Wheelspedia button moves to y =
		// -46.
		if(splash.iPhoneX)
		{
			var menuCanvAndroid = MainMenu_canvasGroup.GetComponent("CanvasScaler") as CanvasScaler;
			menuCanvAndroid.matchWidthOrHeight = 0.9f;
			// referenceResolution is a struct, so a copy is edited and then assigned back.
			var startGameResolution = (StartGame_canvasGroup.GetComponent("CanvasScaler") as CanvasScaler).referenceResolution;
			startGameResolution.y = 1550;
			(StartGame_canvasGroup.GetComponent("CanvasScaler") as CanvasScaler).referenceResolution = startGameResolution;
			var optionsResolution = (Options_canvasGroup.GetComponent("CanvasScaler") as CanvasScaler).referenceResolution;
			optionsResolution.y = 1550;
			(Options_canvasGroup.GetComponent("CanvasScaler") as CanvasScaler).referenceResolution = optionsResolution;
			for(var i=0; i<enableIfiPhoneX.Length; i++)
			{
			    enableIfiPhoneX[i].gameObject.SetActive(true);
			}
			var wheelspediaButtonRect = wheelspediaButton.GetComponent("RectTransform") as RectTransform;
			var buttonPosition = wheelspediaButtonRect.anchoredPosition;
			buttonPosition.y = -46;
			wheelspediaButtonRect.anchoredPosition = buttonPosition;
		}
	}
    
	/// <summary>
	/// Restores the last used car in SelectCar, waits one frame, then scrolls the carousel to
	/// SelectCar's current selection so the visible page matches the restored car.
	/// </summary>
	public virtual IEnumerator SetCarIndex()
	{
		StartGame_selectCar.SetSelecterCar(GameClass.lastUsedCar);
		yield return null;
		StartGame_carScrollSnap.GoToScreen(StartGame_selectCar.currentSelection);
	}

  	public virtual void OpenWheelspedia()
	{
		wheelspedia.Show(null);
	}

  	/// <summary>
  	/// Works out which start points the save unlocks, locks the postcards of the rest, and scrolls
  	/// the postcard carousel to its first entry. Any saved choice that is now locked falls back to
  	/// Roma.
  	/// </summary>
  	public virtual IEnumerator CheckStartFrom()
    {
    	//Initialize for preliminary start-from checks
		startFromAvailable[0] = true;
		startFromAvailable[1] = true;
		startFromAvailable[2] = true;
		startFromAvailable[3] = true;
		startFromAvailable[4] = true;
		startFromAvailable[5] = true;
		startFromAvailable[6] = true;
		// A saved choice of Intro is treated as Roma here; Intro comes back only through the
		// tutorialPlayed check below.
		startFrom = (StartFrom)GameClass.startFrom;
		StartFrom goToPostcard = StartFrom.Roma;
       	if(startFrom == StartFrom.Intro)
       	{
       		startFrom = StartFrom.Roma;
       	}
       	
       	
       	// Each reached flag unlocks one start point. For example, a saved choice of Piombino with
       	// reachedPiombinoAngelo false locks the Piombino postcard and resets the choice to Roma.
       	if(!LanleLia.Save.SaveMap.GetBool("reachedSienaAngelo")) 
       	{
       		startFromAvailable[(int)StartFrom.SienaAngelo] = false;
       		if(startFrom == StartFrom.SienaAngelo)
       		{
       			startFrom = StartFrom.Roma;
       		}
       	}
       	if(!LanleLia.Save.SaveMap.GetBool("reachedSienaOlga")) 
       	{
       		startFromAvailable[(int)StartFrom.SienaOlga] = false;
       		if(startFrom == StartFrom.SienaOlga)
       		{
       			startFrom = StartFrom.Roma;
       		}
       	}
       	if(!LanleLia.Save.SaveMap.GetBool("reachedPiombinoAngelo")) 
       	{
       		startFromAvailable[(int)StartFrom.Piombino] = false;
       		if(startFrom == StartFrom.Piombino)
       		{
       			startFrom = StartFrom.Roma;
       		}
       	}
       	if(!LanleLia.Save.SaveMap.GetBool("reachedBracciano")) 
       	{
       		startFromAvailable[(int)StartFrom.Bracciano] = false;
       		if(startFrom == StartFrom.Bracciano)
       		{
       			startFrom = StartFrom.Roma;
       		}
       	}
        if(!LanleLia.Save.SaveMap.GetBool("reachedCivitavecchia")) 
        {
			startFromAvailable[(int)StartFrom.Civitavecchia] = false;
        	if(startFrom == StartFrom.Civitavecchia)
        	{
				startFrom = StartFrom.Roma;
        	}
        }
        //If the game hasn't been yet played, then set startFrom to Intro
        if(!LanleLia.Save.SaveMap.GetBool("tutorialPlayed"))
        {
        	startFrom = StartFrom.Intro;
			goToPostcard = StartFrom.Intro;
        	// Until the tutorial has been played, the Roma start point is locked as well.
        	startFromAvailable[(int)StartFrom.Roma] = false;
        }
       	
       	// The unlock-everything switch reopens every flag but keeps startFrom as computed above,
       	// so the default choice does not change.
       	if(splash.unlockEverything)
       	{
			startFromAvailable[0] = true;
			startFromAvailable[1] = true;
			startFromAvailable[2] = true;
			startFromAvailable[3] = true;
			startFromAvailable[4] = true;
			startFromAvailable[5] = true;
			startFromAvailable[6] = true;
       	}
        
        // The postcard array and the pagination group need at least seven entries, one for each
        // flag.
        for(var idx=0; idx< startFromAvailable.Length; idx++)
        {
        	if(!startFromAvailable[idx])
        	{
        		SetPostcardLocked(StartGame_locationPostcard[idx], idx);
        	}
        }
        
        
       	//find the index of the current postcard
    	StartGame_horizontalScrollSnap.StartingScreen = (int)startFrom;
    	// StartingScreen is set to the chosen start point. After a quarter second the carousel
    	// moves to goToPostcard, which is Roma, or Intro when the tutorial hasn't been played.
    	yield return new WaitForSeconds(0.25f);
		StartGame_horizontalScrollSnap.GoToScreen((int)goToPostcard);
    }
    
    /// <summary>
    /// t grows by twice deltaTime, so the move takes about half a second; at 0.02 s per frame that
    /// is 25 frames. Position and scale follow the curve value each frame, and the end values are
    /// assigned after the loop so the final pose is exact.
    /// </summary>
    public virtual IEnumerator MapLerpTo(Vector3 startPos, Vector3 startScale, Vector3 endPos, Vector3 endScale)
    {
		float t = 0;
		float curveValue = Background_mapCurve.Evaluate(t);
		Background_image.transform.localPosition = startPos;
		Background_image.transform.localScale = startScale;
		while(t<1)
		{
			Background_image.transform.localPosition = Vector3.LerpUnclamped(startPos, endPos, curveValue);
			Background_image.transform.localScale = Vector3.LerpUnclamped(startScale, endScale, curveValue);
			t += Time.deltaTime*2;
			curveValue = Background_mapCurve.Evaluate(t);
			yield return null;
		}
		Background_image.transform.localPosition = endPos;
		Background_image.transform.localScale = endScale;
    }
    
    /// <summary>
    /// The postcard needs children named SavePointImage and Chars plus a TMP label inside a
    /// container; the pagination toggle at the same index gets its Lock child shown, and its
    /// checkmark graphic is moved to Lock/Checkmark so selection still shows on the lock icon.
    /// </summary>
    public virtual void SetPostcardLocked(Transform postcard, int index)
    {
    	//Set to the lock texture
    	(postcard.Find("SavePointImage").GetComponent("RawImage") as RawImage).texture = Postcard_Locked;
    	//Hide location name
		postcard.Find("Chars").gameObject.SetActive(false);
		//Hide start point text
		postcard.GetComponentInChildren<TextMeshProUGUI>().transform.parent.gameObject.SetActive(false);
		//Switch background toggle with lock, and disable input
		var paginationToggle = StartGame_pagination.transform.GetChild(index);
		paginationToggle.Find("Background").gameObject.SetActive(false);
		paginationToggle.Find("Lock").gameObject.SetActive(true);
		(paginationToggle.GetComponent("Toggle") as Toggle).graphic = paginationToggle.Find("Lock/Checkmark").GetComponent("Image") as Image;
    }

    public virtual void Update()
    {
     	// Restarts the background music whenever it has stopped, so it loops for as long as the
     	// menu is open.
     	if(!Sound_backgroundMusic.IsPlaying())
        {
            Sound_backgroundMusic.Play();
        }
    	
        // Maps the scroll position 0..1 onto car positions 0..count-1; with 4 cars a position of
        // 0.5 gives 1.5, which lies between the second and third cars.
        StartGame_selectCar.MoveSelection(StartGame_carScrollRect.horizontalNormalizedPosition*(StartGame_selectCar.unlockedCars.Count - 1));

		if(m_menuStatus == MenuStatus.credits)
        {
			if(!Input.GetMouseButton(0))
			{
            	// While the left mouse button is up, credits scroll down by 1% of their range per
            	// second, so a full pass takes about 100 seconds.
            	Credits_scrollRect.verticalNormalizedPosition -= Time.deltaTime* 0.01f;
            }
        }
        
        // Holding Left Shift, C and E together opens the control-editing scene from any panel.
        if(Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.C) && Input.GetKey(KeyCode.E))
        {
            Options_EditControlsButton();
        }
        
        //ANDROID
        if(m_menuStatus == MenuStatus.mainmenu && Input.GetKeyDown(KeyCode.Escape))
        {
			Application.Quit();
        }
    }

	/// <summary>
	/// Puts the confirm key into the ACCELERATE_X_CONFIRM text at [xxx]. The keyboard shows Enter,
	/// WiiU shows its Circle sprite, and any other platform shows Cross; for example PS4 becomes
	/// &lt;sprite name="PS4_Cross"&gt;.
	/// </summary>
	public virtual void UpdateHint()
    {
        var key = String.Empty;
		if(platformName == "KEYBOARD")
		//Platform with keyboard
		{
			key = "Enter";
		}
		else if(platformName == "WIIU")
		//WiiU
		{
			key = "<sprite name=\"" + platformName + "_Circle\">";

		}
		else
		{
			key = "<sprite name=\"" + platformName + "_Cross\">";
		}
		
		Background_hintLabel.text = textManager.GetText("ACCELERATE_X_CONFIRM").Replace("[xxx]",key);
    }

	/// <summary>
	/// Sets the language chosen by langIndex, records it in GameClass, rewrites every panel label
	/// in that language, and finishes with UpdateOptionsText, so it runs after any index change
	/// that affects text.
	/// </summary>
	public virtual void updateTexts()
    {
        textManager.setLanguageByDisplayWord(supportedLanguages[langIndex]);
        GameClass.language = textManager.currLang;

        //Update the texts with the new language
        MainMenu_newGameButtonText.text = textManager.GetText("New game").ToUpper();
        if(!LanleLia.Save.SaveMap.GetBool("SAVE_isPresent", false))
        {
	        MainMenu_continueText.text = textManager.GetText("StartGame").ToUpper();
	    }
	    else
	    {
	        MainMenu_continueText.text = textManager.GetText("Continue").ToUpper();
	    }
	        
	    StartGame_chooseCarButtonText.text = textManager.GetText("ChooseYourCar");
        StartGame_startGameButtonText.text = textManager.GetText("StartGame");
        StartGame_StartFromButtonText.text = textManager.GetText("ChooseYourStartAndCar");
        
        // Locked start points show the Locked text instead of their name; this array must not be
        // longer than startFromAvailable.
        for(var idx=0; idx< StartGame_startPointText.Length; idx++)
        {
        	if(startFromAvailable[idx])
        	{
       	 		StartGame_startPointText[idx].text = textManager.GetText("START_POINT_" + idx);
        	}
        	else
        	{
        		StartGame_startPointText[idx].text = textManager.GetText("Locked");
        	}
        }
        
        StartGame_title.text = textManager.GetText("New game");
        StartGame_chooseCarConfirmText.text = textManager.GetText("CONFIRM");
        
        Credits_titleText.text = textManager.GetText("Credits");
        // The leading blank lines push the credits below the top of the scroll view, so the
        // automatic scroll begins on empty space.
        Credits_creditsText.text = "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n" + textManager.GetCredits();
		Credits_versionText.text = version;
		
		Options_deleteSavesButtonText.text = textManager.GetText("Erase");
		Options_titleText.text = textManager.GetText("Options");
		
		ConfirmErase_noButtonText.text = textManager.GetText("No");
		ConfirmErase_yesButtonText.text = textManager.GetText("Yes");
		ConfirmErase_explanationText.text = textManager.GetText("QuestionErase");
		ConfirmExit_noButtonText.text = textManager.GetText("No");
		ConfirmExit_yesButtonText.text = textManager.GetText("Yes");
		ConfirmExit_explanationText.text = textManager.GetText("ConfirmExit");
       
        UpdateOptionsText();
    }

  	/// <summary>
  	/// Rebuilds every option's display strings in the current language and reloads the indices from
  	/// GameClass. An index outside its range is reset to the maximum and written back; for example
  	/// an sfxVolume of 9 becomes 5.
  	/// </summary>
  	public virtual void UpdateOptionsText()
    {
        langIndex = textManager.GetCurrentLanguageIndex();
        textSizeIndex = GameClass.textSize;
        Options_languageButtonText.text = textManager.GetText("Language");
        Options_languageValueButtonText.text = supportedLanguages[langIndex];
        
        //SFX VOLUME
        Options_sfxVolumeButtonText.text = textManager.GetText("SFX Volume");
        sfxVolumes = new string[SFX_VOLUMES];
        sfxVolumes[0] = "0";
        sfxVolumes[1] = "1";
        sfxVolumes[2] = "2";
        sfxVolumes[3] = "3";
        sfxVolumes[4] = "4";
        sfxVolumes[5] = "5";

        if (GameClass.sfxVolume >= 0 && GameClass.sfxVolume <= SFX_VOLUMES-1) 
        {
            sfxIndex = GameClass.sfxVolume;
		}
        else 
        {
            sfxIndex = SFX_VOLUMES-1; //pos of 100%
            GameClass.sfxVolume = SFX_VOLUMES-1;
        }
		Options_sfxVolumeValueButtonText.text = sfxVolumes[sfxIndex];
           
        //MUSIC VOLUME
        Options_musicVolumeButtonText.text = textManager.GetText("Music Volume");
        musicVolumes = new string[MUSIC_VOLUMES];
        musicVolumes[0] = "0";
        musicVolumes[1] = "1";
        musicVolumes[2] = "2";
        musicVolumes[3] = "3";
        musicVolumes[4] = "4";
        musicVolumes[5] = "5";

        if (GameClass.musicVolume >= 0 && GameClass.musicVolume <= MUSIC_VOLUMES-1) 
        {
            musicIndex = GameClass.musicVolume;
		}
        else 
        {
            musicIndex = MUSIC_VOLUMES-1; //pos of 100%
            GameClass.musicVolume = MUSIC_VOLUMES-1;
        }
		Options_musicVolumeValueButtonText.text = musicVolumes[musicIndex];

		//TEXT SPEED
		Options_textSpeedButtonText.text = textManager.GetText("TXT_SPEED");
        textSpeeds = new string[TEXT_SPEEDS];
        textSpeeds[0] = "50%";
        textSpeeds[1] = "60%";
        textSpeeds[2] = "70%";
        textSpeeds[3] = "80%";
        textSpeeds[4] = "90%";
        textSpeeds[5] = "100%";

        if (GameClass.textSpeed >= 0 && GameClass.textSpeed <= TEXT_SPEEDS - 1) 
        {
            textSpeedIndex = GameClass.textSpeed;
		}
        else 
        {
            textSpeedIndex = TEXT_SPEEDS - 1;
            GameClass.textSpeed = TEXT_SPEEDS - 1;
        }        
		Options_textSpeedValueButtonText.text = textSpeeds[textSpeedIndex];

		//TEXT SIZE, VSYNC, FULLSCREEN, RESOLUTION
		textSizes = new string[2];
		textSizes[0] = textManager.GetText("TXT_SMALL");
		textSizes[1] = textManager.GetText("TXT_BIG");
		vsyncs = new string[2];
		vsyncs[0] = textManager.GetText("No");
		vsyncs[1] = textManager.GetText("Yes");
		vsyncIndex = GameClass.vsync ? 1 : 0;
		// Fullscreen shares the No/Yes array built for vsync.
		fullscreens = vsyncs;
		fullscreenIndex = GameClass.fullscreen ? 1 : 0;
		// Resolution labels take the form width x height, such as 1920x1080; resIndex itself is
		// not changed here.
		Resolution[] screenResolutions = Screen.resolutions;
		resolutions = new string[screenResolutions.Length];
		for (int i = 0; i < resolutions.Length; i++)
			resolutions[i] = screenResolutions[i].width + "x" + screenResolutions[i].height;
		
		//QUALITY
		Options_qualityButtonText.text = textManager.GetText("Quality");
		qualitys = new string[2];
        qualitys[0] = textManager.GetText("QualityHigh");
        qualitys[1] = textManager.GetText("QualityLow");
        // Quality index 0 is High and 1 is Low; any other stored value falls back to High.
        if (GameClass.quality >= 0 && GameClass.quality <= 1) {
            qualityIndex = GameClass.quality;
        }
        else {
            qualityIndex = 0;
            GameClass.quality = 0;
        }
        Options_qualityValueButtonText.text = qualitys[qualityIndex];
        // The label's grandparent is hidden, which removes the whole quality row when that option
        // is turned off.
        if(!GameClass.showQualityOption)
        {
        	(Options_qualityButtonText.transform.parent.parent).gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Clears the focused object, then shows the new panel before hiding the old one; Unity's
    /// implicit bool check skips either argument when it is null or destroyed.
    /// </summary>
    public virtual void switchCanvas(CanvasGroup oldOne, CanvasGroup newOne)
    {
    	ResetSelection();
        if(newOne)
        {
        	showCanvas(newOne);
        }
        if(oldOne)
        {
            hideCanvas(oldOne);
        }
    }
    
	public virtual void showCanvas(CanvasGroup newOne)
    {
    	newOne.alpha = 1;
        newOne.interactable = true;
        newOne.blocksRaycasts = true;
    }
    
	public virtual void hideCanvas(CanvasGroup oldOne)
    {
    	oldOne.alpha = 0;
        oldOne.interactable = false;
        oldOne.blocksRaycasts = false;
    }
    
    
	/// <summary>
	/// t is a speed, not a duration: i grows by deltaTime*t, so t = 2 fades in about half a second.
	/// Mathf.Lerp clamps i, so the last step sets exactly alphaEnd and then ends without yielding.
	/// </summary>
	public virtual IEnumerator fadeCanvas(CanvasGroup canv, float alphaStart, float alphaEnd, float t)
    {
        var i = 0.0f;
        var rate = t;
        while (i < 1.0f)
        {
            i = i + Time.deltaTime * rate;
            canv.alpha = Mathf.Lerp(alphaStart, alphaEnd, i);
            if (i < 1.0f)
            {
                yield return null;
            }
        }
    }
    
    /// <summary>
    /// Same stepping as fadeCanvas, but it fades an AudioSource from its current volume to
    /// volumeEnd at the rate t.
    /// </summary>
    public virtual IEnumerator fadeMusic(AudioSource src, float volumeEnd, float t)
    {
        var volumeStart = src.volume;
        var i = 0.0f;
        var rate = t;
        while (i < 1.0f)
        {
           i = i + Time.deltaTime * rate;
           src.volume = Mathf.Lerp(volumeStart, volumeEnd, i);
           if (i < 1.0f)
            {
               yield return null;
            }
        }
        
    }

	//Functions and Methods
	public virtual void OnCancelButton(string name_Canvas)
	{
		//If the player presses cancel button on keyboard 
		//and the game already started, before we were getting an exception, so I disabled it
		if(gameStarted)
		{
			return;
		}
		
		// Finds the open panel by matching its CanvasGroup object name to name_Canvas. Each panel
		// goes back to its parent, the main menu asks for exit confirmation, and Options saves its
		// settings before closing.
		if(MainMenu_canvasGroup.name.Equals(name_Canvas))
		{
			MainMenu_ExitButton();
		}
		else if(StartGame_canvasGroup.name.Equals(name_Canvas))
		{
			m_menuStatus = MenuStatus.mainmenu;
			switchCanvas(StartGame_canvasGroup, MainMenu_canvasGroup);
		}
		else if(ConfirmErase_canvasGroup.name.Equals(name_Canvas))
		{
			m_menuStatus = MenuStatus.options;
			switchCanvas(ConfirmErase_canvasGroup, Options_canvasGroup);
		}
		else if(ConfirmExit_canvasGroup.name.Equals(name_Canvas))
		{
			m_menuStatus = MenuStatus.mainmenu;
			switchCanvas(ConfirmExit_canvasGroup, MainMenu_canvasGroup);
		}
		else if(Options_canvasGroup.name.Equals(name_Canvas))
		{
			ConfirmOptions_ConfirmButton(true);
			m_menuStatus = MenuStatus.mainmenu;
			switchCanvas(Options_canvasGroup, MainMenu_canvasGroup);
		}
		else if(Credits_canvasGroup.name.Equals(name_Canvas))
		{
			m_menuStatus = MenuStatus.mainmenu;
			switchCanvas(Credits_canvasGroup, MainMenu_canvasGroup);
		}
	}
	
	public virtual void Sound_ConfirmButton()
	{
		Sound_confirm.Play();
	}
	
	/// <summary>
	/// Left gives -1, Right gives +1, and any other direction gives 0, which is still dispatched.
	/// The row is found by the selected object's name, so row object names must be unique. Volume,
	/// text speed and resolution clamp at their ends; language, text size, vsync, quality and
	/// fullscreen wrap around.
	/// </summary>
	public virtual void MoveMenu(AxisEventData eventData)
    {
    	string goName = eventData.selectedObject.name;
        int moveID = 0;
        if (eventData.moveDir == MoveDirection.Left)
        {
            moveID = -1;
        }
        else if (eventData.moveDir == MoveDirection.Right)
        {
            moveID = +1;
        }
        Sound_changeSelection.Play();

		if (goName.Equals(Options_languageButtonText.transform.parent.gameObject.name))
		{
			Options_LanguageMove(moveID);
		}
		else if(goName.Equals(Options_musicVolumeButtonText.transform.parent.gameObject.name))
		{
			Options_MusicMoveClamped(moveID);
		}
		else if(goName.Equals(Options_sfxVolumeButtonText.transform.parent.gameObject.name))
		{
            Options_SFXMoveClamped(moveID);
		}
		else if(goName.Equals(Options_textSizeButtonText.transform.parent.gameObject.name))
		{
			Options_TextSizeMove(moveID);
		}
		else if(goName.Equals(Options_textSpeedButtonText.transform.parent.gameObject.name))
		{
            Options_TextSpeedMoveClamped(moveID);
		}
		else if(goName.Equals(Options_vsyncButtonText.transform.parent.gameObject.name))
		{
			Options_VSyncMove(moveID);
		}
		else if(goName.Equals(Options_qualityButtonText.transform.parent.gameObject.name))
		{
			Options_QualityMove(moveID);
		}
		else if(goName.Equals(Options_resolutionButtonText.transform.parent.gameObject.name))
		{
            Options_ResolutionMoveClamped(moveID);
		}
		else if(goName.Equals(Options_fullscreenButtonText.transform.parent.gameObject.name))
		{
			Options_FullscreenMove(moveID);
		}
		else if(goName.Equals(StartGame_chooseCarConfirmText.transform.parent.gameObject.name))
		{
			StartGame_ChooseYourCarMove(eventData);
		}
    }

	/// <summary>
	/// Before the panel switch, ConfirmCar puts the start-game panel back to its button view and
	/// records the current car.
	/// </summary>
	public virtual void MainMenu_NewGameButton()
    {
    	m_gameMode = GameMode.normal;

    	m_menuStatus = MenuStatus.startgame;

    	StartGame_ConfirmCar();

        switchCanvas(MainMenu_canvasGroup, StartGame_canvasGroup);
    }
    
	/// <summary>
	/// Without a save this behaves like New Game. Otherwise the saved start location picks the
	/// postcard, or the ending location when the save is in a cutscene or epilogue (an epilogue
	/// value other than the default -1). Indices 0..4 map to Roma, Civitavecchia, Bracciano,
	/// Piombino and Siena; any other value keeps the current texture.
	/// </summary>
	public virtual void MainMenu_Continue()
    {
    	if(!LanleLia.Save.SaveMap.GetBool("SAVE_isPresent", false))
    	{
    		MainMenu_NewGameButton();
    	}
    	else
    	{
    		Sound_clacson[UnityEngine.Random.Range(0, Sound_clacson.Length)].Play();
    	
	     	int startLocationCont = LanleLia.Save.SaveMap.GetInt("SAVE_startLocation");
	     	if(LanleLia.Save.SaveMap.GetBool("SAVE_isCutscene") || LanleLia.Save.SaveMap.GetInt("SAVE_isEpilogue", -1) != -1)
	     	{
				startLocationCont = LanleLia.Save.SaveMap.GetInt("SAVE_endingLocation");
	     	}

	     	//Switch thumbnail
	     	if(startLocationCont == 0)
	     	{
	     		Postcard_image.texture = Postcard_Roma;
	     	}
	     	else if(startLocationCont == 1)
	     	{
				Postcard_image.texture = Postcard_Civitavecchia;
	     	}
	     	else if(startLocationCont == 2)
	     	{
				Postcard_image.texture = Postcard_Bracciano;
	     	}
	     	else if(startLocationCont == 3)
	     	{
				Postcard_image.texture = Postcard_Piombino;
	     	}
	     	else if(startLocationCont == 4)
	     	{
				Postcard_image.texture = Postcard_Siena;
	     	}
	     	StartCoroutine(LoadGame(true));
     	}
    }
    
	/// <summary>
	/// When the user is already signed in, the achievements UI opens directly; otherwise the call
	/// signs in first and ProcessAuth opens it once sign-in succeeds.
	/// </summary>
	public virtual void MainMenu_AchievementsButton()
    {
    	if(Social.localUser.authenticated)
        {
            var googleService = Social.Active as PlayGamesPlatform;
            if(googleService != null)
        	{
        		googleService.ShowAchievementsUI();
        	}
        	else{
        		Debug.LogError("googleService null");
        	}
        }
        else
        {
        	Social.localUser.Authenticate(success => ProcessAuth(success));
        }
    }
    
    /// <summary>
    /// Logs the result; on success it shows the Google Play achievements UI when that is the active
    /// social platform, and otherwise logs an error.
    /// </summary>
    public virtual void ProcessAuth(bool success)
    {
		if(success)
		{
			Debug.Log("Authentication successful");
			var userInfo = "Username: " + Social.localUser.userName +
				"\nUser ID: " + Social.localUser.id +
				"\nIsUnderage: " + Social.localUser.underage;
			Debug.Log(userInfo);

           var googleService = Social.Active as PlayGamesPlatform;
            if(googleService != null)
        	{
        		googleService.ShowAchievementsUI();
        	}
        	else{
        		Debug.LogError("googleService null");
        	}
		}
		else
		{
			Debug.Log("Authentication failed");
		}
    }
    
	/// <summary>
	/// Sets the static flags the credits scene reads on load, then replaces this scene
	/// synchronously.
	/// </summary>
	public virtual void MainMenu_CreditsButton()
    {	
    	Credits.showCredits = true;
		TitleSequenceManager.showTitles = false;
		EndingScreen.showEnding = false;
    	SceneManager.LoadScene("CREDITS");
    }
    
	public virtual void MainMenu_OptionsButton()
    {
    	m_menuStatus = MenuStatus.options;
     	updateTexts();
        switchCanvas(MainMenu_canvasGroup, Options_canvasGroup);
    }
    
	public virtual void MainMenu_ExitButton()
    {
    	m_menuStatus = MenuStatus.confirmexit;
        switchCanvas(MainMenu_canvasGroup, ConfirmExit_canvasGroup);
    }
    
    //StartGame
    public virtual void StartGame_ChooseYourCar()
    {
    	// Hides the three start-game buttons, shows the confirm button and lets SelectCar take
    	// input until StartGame_ConfirmCar reverses this.
    	StartGame_startGameButtonText.transform.parent.gameObject.SetActive(false);
    	StartGame_StartFromButtonText.transform.parent.gameObject.SetActive(false);
    	StartGame_mainMenuButtonText.transform.parent.gameObject.SetActive(false);
    	StartGame_chooseCarConfirmText.transform.parent.gameObject.SetActive(true);
    	StartGame_selectCar.active = true;
    }
    
	/// <summary>
	/// Also records the current selection as the last used car, so SetCarIndex restores it the next
	/// time the menu opens.
	/// </summary>
	public virtual void StartGame_ConfirmCar()
    {
    	m_menuStatus = MenuStatus.startgame;
    	StartGame_selectCar.active = false;
    	GameClass.lastUsedCar = SelectCar.selectedCar;
    	StartGame_chooseCarConfirmText.transform.parent.gameObject.SetActive(false);
    	StartGame_startGameButtonText.transform.parent.gameObject.SetActive(true);
    	StartGame_StartFromButtonText.transform.parent.gameObject.SetActive(true);
    }
    
	/// <summary>
	/// Only Left and Right change the car, and only when SelectCar allows that step; the tutorial
	/// dialogue object is passed along for SelectCar's animation.
	/// </summary>
	public virtual void StartGame_ChooseYourCarMove(AxisEventData eventData)
    {
    	int moveID = 0;
        if (eventData.moveDir == MoveDirection.Left)
        {
            moveID = -1;
        }
        else if (eventData.moveDir == MoveDirection.Right)
        {
            moveID = +1;
        }
    	if(moveID != 0)
    	{
    		if (StartGame_selectCar.CanChangeSelection(moveID))
			{
				StartCoroutine(StartGame_selectCar.ChangeSelection(moveID, StartGame_dialogueTutorial.transform.parent.gameObject));
				Sound_carChange.Play();
			}
    	}
    }
    
    /// <summary>
    /// A locked postcard can still be selected, but it disables the start button;
    /// GameClass.startFrom is updated either way. The confirm sound plays only while the start-game
    /// panel is open.
    /// </summary>
    public virtual void StartGame_StartFromPostcard(int postcardIndex)
    {
    	StartGame_startGameButton.interactable = startFromAvailable[postcardIndex];
    	GameClass.startFrom = postcardIndex;
    	startFrom = (StartFrom)postcardIndex;
    	if(m_menuStatus == MenuStatus.startgame)
    	{
    		Sound_confirm.Play();
    	}
    }
    
    public virtual void StartGame_CarChangedSelection(int carIndex)
    {
    	StartGame_selectCar.SetSelectedCarIndex(carIndex);
		Sound_carChange.Play();
    }
    
	/// <summary>
	/// Builds a synthetic Left move so on-screen arrow buttons share the keyboard path, including
	/// the CanChangeSelection check.
	/// </summary>
	public virtual void StartGame_ChangeCarLeft()
    {
    	var negativeEvent = new AxisEventData(eventSys);
    	negativeEvent.moveDir = MoveDirection.Left;
    	StartGame_ChooseYourCarMove(negativeEvent);
    }
        
	public virtual void StartGame_ChangeCarRight()
    {
    	var positiveEvent = new AxisEventData(eventSys);
    	positiveEvent.moveDir = MoveDirection.Right;
    	StartGame_ChooseYourCarMove(positiveEvent);
    }
        
	public virtual void ChangeColor()
    {
    	Sound_carColor.Play();
    	StartGame_selectCar.ChangeColor();
    }
    
	/// <summary>
	/// Sets the static mission parameters and postcard for the chosen start point on top of the
	/// defaults from InitializeStaticVars, then starts one load. Bracciano, Piombino and
	/// SienaAngelo also set startLocation, because they skip ahead to another scene.
	/// </summary>
	public virtual void StartGame_StartGameMove()
    {
    	GameClass.lastUsedCar = SelectCar.selectedCar;
    	
    	//Find in "choose from" what to play
     	switch (startFrom)
    	{
    	    case StartFrom.Intro:
    			// The tutorial start uses mission scene 7.
    			MissionManager.selectedScene = 7;
    			Postcard_image.texture = Postcard_Tutorial;
    			break;
	    	case StartFrom.Roma:
	    		break;
	    	case StartFrom.Civitavecchia:
    			MissionManager.startFromCivitavecchia = true;
    			Postcard_image.texture = Postcard_Civitavecchia;
	         	MissionManager.startFromCutscene = true;
	         	break;
    	    case StartFrom.Bracciano:
    			MissionManager.startFromBracciano = true;
    			MissionManager.selectedScene = 2;
    			//This MUST be set manually if we skip to another scene
	         	MissionManager.startLocation = LOCATIONS.Bracciano_l2;
	         	Postcard_image.texture = Postcard_Bracciano;
	         	break;
    	    case StartFrom.Piombino:
    			MissionManager.startFromPiombino = true;
    			MissionManager.selectedScene = 5;
    			//This MUST be set manually if we skip to another scene
	         	MissionManager.startLocation = LOCATIONS.Piombino_l3;
				Postcard_image.texture = Postcard_Piombino;
				break;
    	    case StartFrom.SienaAngelo:
    			MissionManager.startFromSienaAngelo = true;
    			MissionManager.selectedScene = 5;
    			//This MUST be set manually if we skip to another scene
	         	MissionManager.startLocation = LOCATIONS.Siena_l4;
				Postcard_image.texture = Postcard_Siena;
				break;
    	    case StartFrom.SienaOlga:
    			MissionManager.startFromSienaOlga = true;
    			MissionManager.selectedScene = 2;
				Postcard_image.texture = Postcard_Siena;
	         	MissionManager.startFromCutscene = true;
	         	break;
    	}

		// gameStarted makes repeated presses start only one load.
		if(!gameStarted)
		{
			gameStarted = true;
			Sound_clacson[UnityEngine.Random.Range(0, Sound_clacson.Length)].Play();
			StartCoroutine(LoadGame(false));
		}
    }
    
    /// <summary>
    /// Turns off input on all six panels, marks the postcard to be shown, starts the loading
    /// animation and fades the postcard in, then loads the level.
    /// </summary>
    public virtual IEnumerator LoadGame(bool isContinue)
    {
		ConfirmErase_canvasGroup.interactable = false;
		ConfirmExit_canvasGroup.interactable = false;
		Credits_canvasGroup.interactable = false;
		MainMenu_canvasGroup.interactable = false;
		Options_canvasGroup.interactable = false;
		StartGame_canvasGroup.interactable = false;
		MissionManager.showPostcard = true;

		//Start the loading animation (moved from load_intro script, which we won't use)
		(FindObjectOfType(typeof(LoadingAnim)) as LoadingAnim).StartLoadingAnim(false);

		// Alpha rises by deltaTime each frame, so the postcard fade takes about one second.
		var alpha = 0.0f;
		while(alpha < 1.0f)
		{
			Postcard_image_cavasGroup.alpha = alpha;
			alpha += 1 * Time.deltaTime;
			alpha = Mathf.Clamp01(alpha);
			yield return null;
		}

		//Activate achievements
		dialogueSystem.silentSageAchievement = true;
		car.notGameAchievement = true;
		
		// Continue hands over to MissionManager.LoadScene, which works from the statics already
		// set; a new game chooses the scene from startFrom. Every start point past Roma sets
		// completionTime to 1000, and Bracciano and SienaOlga share the Bracciano scene.
		if(isContinue)
		{
			MissionManager.LoadScene();
		}
		else
		{
			switch(startFrom)
		   	{
		   		case StartFrom.Roma:
		   			SceneManager.LoadSceneAsync("LEVEL_ROMA");
		   			break;
		   		case StartFrom.Intro:
		   			SceneManager.LoadSceneAsync("LEVEL_TUTORIAL");
		   			break;
		   		case StartFrom.Civitavecchia:
	         		MissionManager.completionTime = 1000;
		   			SceneManager.LoadSceneAsync("LEVEL_ROMA");
		   			break;
		   		case StartFrom.Bracciano:
		   		case StartFrom.SienaOlga:
	         		MissionManager.completionTime = 1000;
		   			SceneManager.LoadSceneAsync("LEVEL_BRACCIANO");
		   			break;
		   		case StartFrom.Piombino:
	         		MissionManager.completionTime = 1000;
		   			SceneManager.LoadSceneAsync("LEVEL_PIOMBINO");
		   			break;
		   		case StartFrom.SienaAngelo:
	         		MissionManager.completionTime = 1000;
		   			SceneManager.LoadSceneAsync("LEVEL_SIENA");
		   			break;
		   	}
		}
    }
    
	public virtual void StartGame_MainMenuMove()
    {
    	m_menuStatus = MenuStatus.mainmenu;
        switchCanvas(StartGame_canvasGroup, MainMenu_canvasGroup);
    }
    
    //Create Options Functions
	public virtual void Options_LanguageButton()
    {
    	// Each OptionsXButton moves focus from a row's label to its value button; the matching
    	// ValueButton methods below move it back.
    	eventSys.SetSelectedGameObject(Options_languageValueButtonText.transform.parent.gameObject);
    }
    
	public virtual void Options_MusicButton()
    {
    	eventSys.SetSelectedGameObject(Options_musicVolumeValueButtonText.transform.parent.gameObject);
    }
    
	public virtual void Options_SFXButton()
    {
        eventSys.SetSelectedGameObject(Options_sfxVolumeValueButtonText.transform.parent.gameObject);
    }
    
	public virtual void Options_VSyncButton()
    {
        eventSys.SetSelectedGameObject(Options_vsyncValueButtonText.transform.parent.gameObject);
    }
    
	public virtual void Options_QualityButton()
    {
        eventSys.SetSelectedGameObject(Options_qualityValueButtonText.transform.parent.gameObject);
    }
    
	public virtual void Options_ResolutionButton()
    {
        eventSys.SetSelectedGameObject(Options_resolutionValueButtonText.transform.parent.gameObject);
    }
    
	public virtual void Options_FullscreenButton()
    {
        eventSys.SetSelectedGameObject(Options_fullscreenValueButtonText.transform.parent.gameObject);
    }
    
    //CREATE OPTIONS FUNCTIONS -- Functions to get back to the Option > Language, Music Volume,...
	public virtual void Options_LanguageValueButton()
    {
    	eventSys.SetSelectedGameObject(Options_languageButtonText.transform.parent.gameObject);
    }
    
    public virtual void Options_MusicValueButton()
    {
    	eventSys.SetSelectedGameObject(Options_musicVolumeButtonText.transform.parent.gameObject);
    }
    
    public virtual void Options_SFXValueButton()
    {
    	eventSys.SetSelectedGameObject(Options_sfxVolumeButtonText.transform.parent.gameObject);
    }
    
    public virtual void Options_VSyncValueButton()
    {
        eventSys.SetSelectedGameObject(Options_vsyncButtonText.transform.parent.gameObject);
    }
    
    public virtual void Options_QualityValueButton()
    {
        eventSys.SetSelectedGameObject(Options_qualityButtonText.transform.parent.gameObject);
    }
    
    public virtual void Options_ResolutionValueButton()
    {
        eventSys.SetSelectedGameObject(Options_resolutionButtonText.transform.parent.gameObject);
    }
    
    public virtual void Options_FullscreenValueButton()
    {
        eventSys.SetSelectedGameObject(Options_fullscreenButtonText.transform.parent.gameObject);
    }
    
    //CREATE OPTION FUNCTIONS -- Functions to change the Texts after the user has chosen the kind of parameter he wants to change
	public virtual void Options_LanguageMove(int increment)
    {
        // In C# the % of a negative number is negative, so stepping left from 0 gives -1, which is
        // wrapped to the last language. With 3 languages, 2 + 1 gives 0 and 0 - 1 gives 2.
        langIndex = (langIndex + increment) % supportedLanguages.Length;
        if (langIndex == -1)
            langIndex = supportedLanguages.Length - 1;
        Options_languageValueButtonText.text = supportedLanguages[langIndex];
                
        // Languages that need a special font switch every ChangeFont component to Arial; the rest
        // switch back to the normal font.
        if(textManager.needSpecialFont(supportedLanguages[langIndex]))
		{
			foreach(var cfcArial in changeFontComponents)
			{
				cfcArial.ChangeFontToArial();
			}
		}
		else
		{
			foreach(var cfcNormal in changeFontComponents)
			{
				cfcNormal.ChangeFontToNormal();
			}
		}
		
		// Copies the pending music, SFX, text speed and quality indices into GameClass, because
		// UpdateOptionsText, reached through updateTexts, reloads those indices from GameClass and
		// would otherwise undo unsaved edits.
		GameClass.musicVolume = musicIndex;
		GameClass.sfxVolume = sfxIndex;
		GameClass.textSpeed = textSpeedIndex;
		GameClass.quality = qualityIndex;
       	updateTexts();
    }
    /// <summary>
    /// Stays within 0..5, so 5 + 1 remains 5. The new volume goes to FMOD right away as a preview
    /// but is saved only by ConfirmOptions_ConfirmButton.
    /// </summary>
    public virtual void Options_MusicMoveClamped(int increment)
    {
    	musicIndex += increment;
    	musicIndex = Mathf.Clamp(musicIndex, 0, MUSIC_VOLUMES - 1);
    	Options_musicVolumeValueButtonText.text = musicVolumes[musicIndex];
    	FMODIntegration.SetMusicVolume((1.0f*musicIndex)/(MUSIC_VOLUMES-1));
    }
    
	/// <summary>
	/// Wrapping variant: 5 + 1 becomes 0, and 0 - 1 becomes 5.
	/// </summary>
	public virtual void Options_MusicMove(int increment)
    {
    	musicIndex = (musicIndex + increment) % MUSIC_VOLUMES;
        if (musicIndex == -1)
            musicIndex = MUSIC_VOLUMES - 1;
        Options_musicVolumeValueButtonText.text = musicVolumes[musicIndex];
        FMODIntegration.SetMusicVolume((1.0f*musicIndex)/(MUSIC_VOLUMES-1));
    }
    
    public virtual void Options_SFXMoveClamped(int increment)
    {
   		sfxIndex += increment;
    	sfxIndex = Mathf.Clamp(sfxIndex, 0, SFX_VOLUMES - 1);
   		Options_sfxVolumeValueButtonText.text = sfxVolumes[sfxIndex];
		FMODIntegration.SetSFXVolume((1.0f*sfxIndex)/(SFX_VOLUMES-1));
    }
    
    public virtual void Options_SFXMove(int increment)
    {
        sfxIndex = (sfxIndex + increment) % SFX_VOLUMES;
        if (sfxIndex == -1)
            sfxIndex = SFX_VOLUMES - 1;
        Options_sfxVolumeValueButtonText.text = sfxVolumes[sfxIndex];
        FMODIntegration.SetSFXVolume((1.0f*sfxIndex)/(SFX_VOLUMES-1));
    }
    
    
    /// <summary>
    /// Text size has two entries, so any step of ±1 toggles between small and big.
    /// </summary>
    public virtual void Options_TextSizeMove(int increment)
    {
        textSizeIndex = (textSizeIndex + increment) % textSizes.Length;
        if (textSizeIndex == -1)
        {
            textSizeIndex = textSizes.Length - 1;
        }
        Options_textSizeValueButtonText.text = textSizes[textSizeIndex];
    }
    
    /// <summary>
    /// Clamped to 0..5; only the label changes until the settings are saved.
    /// </summary>
    public virtual void Options_TextSpeedMoveClamped(int increment)
    {
    	textSpeedIndex += increment;
        textSpeedIndex = Mathf.Clamp(textSpeedIndex, 0, TEXT_SPEEDS - 1);
        Options_textSpeedValueButtonText.text = textSpeeds[textSpeedIndex];
    }
    
    public virtual void Options_TextSpeedMove(int increment)
    {
        textSpeedIndex = (textSpeedIndex + increment) % TEXT_SPEEDS;
        if (textSpeedIndex == -1)
            textSpeedIndex = TEXT_SPEEDS - 1;
        Options_textSpeedValueButtonText.text = textSpeeds[textSpeedIndex];
    }
    
    public virtual void Options_VSyncMove(int increment)
    {
        vsyncIndex = (vsyncIndex + increment) % vsyncs.Length;
        if (vsyncIndex == -1)
        {
            vsyncIndex = vsyncs.Length - 1;
        }
        Options_vsyncValueButtonText.text = vsyncs[vsyncIndex];
    }
    
    public virtual void Options_QualityMove(int increment)
    {
        qualityIndex = (qualityIndex + increment) % qualitys.Length;
        if (qualityIndex == -1)
        {
            qualityIndex = qualitys.Length - 1;
        }
        Options_qualityValueButtonText.text = qualitys[qualityIndex];
    }
    
    public virtual void Options_ResolutionMove(int increment)
    {
        resIndex = (resIndex + increment) % resolutions.Length;
        if (resIndex == -1)
            resIndex = resolutions.Length - 1;
        Options_resolutionValueButtonText.text = resolutions[resIndex];
    }
    
    /// <summary>
    /// Clamped to the list reported by Screen.resolutions; this changes only the shown label.
    /// </summary>
    public virtual void Options_ResolutionMoveClamped(int increment)
    {
		resIndex += increment;
       	resIndex = Mathf.Clamp(resIndex, 0, resolutions.Length - 1);
        Options_resolutionValueButtonText.text = resolutions[resIndex];
    }

    public virtual void Options_FullscreenMove(int increment)
    {
        fullscreenIndex = (fullscreenIndex + increment) % fullscreens.Length;
        if (fullscreenIndex == -1)
            fullscreenIndex = fullscreens.Length - 1;
        Options_fullscreenValueButtonText.text = fullscreens[fullscreenIndex];
    }


  	public virtual void Options_EditControlsButton()
    {
        SceneManager.LoadSceneAsync("EDITCONTROLS");
    }
    
  	/// <summary>
  	/// Opens the erase confirmation dialog; ConfirmErase_ConfirmButton closes it.
  	/// </summary>
  	public virtual void Options_DeleteSavesButton()
    {
    	ConfirmErase_parent.SetActive(true);
    }
    
  	public virtual void Options_ApplyButton()
    {
    	ConfirmOptions_ConfirmButton(true);
    }
    
  	/// <summary>
  	/// Saves the settings before returning, just like cancelling out of Options.
  	/// </summary>
  	public virtual void Options_MainMenuButton()
    {    
    	ConfirmOptions_ConfirmButton(true);
    	m_menuStatus = MenuStatus.mainmenu;
     	switchCanvas(Options_canvasGroup, MainMenu_canvasGroup);
    }
    
    //Credits
    public virtual void Credits_MainMenuButton()
    {
    	m_menuStatus = MenuStatus.mainmenu;
     	switchCanvas(Credits_canvasGroup, MainMenu_canvasGroup);
    }
    
    //ConfirmExit
    public virtual void ConfirmExit_ConfirmButton(bool choice)
    {
    	// true quits the application; false returns to the main menu.
    	if(choice)
    	{
			Application.Quit();
		}
		else
		{
			m_menuStatus = MenuStatus.mainmenu;
			switchCanvas(ConfirmExit_canvasGroup, MainMenu_canvasGroup);
		}
    }
    
    //ConfirmErase
    public virtual void ConfirmErase_ConfirmButton(bool choice)
    {
    	// After all saves are deleted, defaults are reloaded and the Wheelspedia button visibility
    	// is refreshed. The order matters: UpdateOptionsText reloads the indices from the new
    	// default GameClass, so the ConfirmOptions call below saves defaults rather than the
    	// pending menu values, keeping only the current language.
    	if(choice)
    	{
    		LanleLia.Save.SaveMap.DeleteAll();
    		GameClass.LoadParameters();	//Load with default values
    		
    		//Load the Wheelspedia settings
    		wheelspedia.LoadUnlockedEntries();
    		if (wheelspedia.Unlocked.Count == 0)
    		{
    			wheelspediaButton.gameObject.SetActive(false);
    		}
    				
			UpdateOptionsText();
			//Reload car setup
			StartGame_selectCar.GenerateCars(); //Regenerate these in case the user made changes
			// After the cars are regenerated, car 2 becomes the selection.
			StartGame_selectCar.SetSelecterCar(2);
    	
			ConfirmOptions_ConfirmButton(true);

			// Reloads from the splash scene so every system starts again from the erased state.
			SceneManager.LoadSceneAsync("SPLASH");
		}	
		// Runs for both choices, so the dialog closes whether or not the saves were erased.
		ConfirmErase_parent.SetActive(false);
    }
    
    //ConfirmOptions
  	public virtual void ConfirmOptions_ConfirmButton(bool choice)
    {
    	// false does nothing. For true, the pending indices are copied into GameClass; quality
    	// index 1 (Low) also turns halfRes on. The parameters are then saved and reapplied.
    	if(choice)
    	{
      		GameClass.quality = qualityIndex;
      		if(qualityIndex == 0)
      		{
	      		GameClass.halfRes = false;
      		}
      		else
      		{
	      		GameClass.halfRes = true;
	      	}
	       	
       		textManager.setLanguageByDisplayWord(supportedLanguages[langIndex]);
       		GameClass.language = textManager.currLang;

       		GameClass.sfxVolume = sfxIndex;
       		GameClass.musicVolume = musicIndex;
       		GameClass.textSize = textSizeIndex;
    		GameClass.textSpeed = textSpeedIndex;
    
			//Save on file
			GameClass.SaveParameters();
			// Pushes the saved language and volumes to the text manager and FMOD, so the running
			// game matches what was saved.
			ApplyOptions();
        }
    }
    
  	/// <summary>
  	/// Volumes are sent as fractions of the top step: index / (steps - 1), for example 5 / 5 = 1.0.
  	/// </summary>
  	public virtual void ApplyOptions()
    {
    	textManager.currLang = GameClass.language;

		FMODIntegration.SetSFXVolume((1.0f*GameClass.sfxVolume)/(SFX_VOLUMES-1));
		FMODIntegration.SetMusicVolume((1.0f*GameClass.musicVolume)/(MUSIC_VOLUMES-1));
    }

	public virtual void ResetSelection()
	{
		// Clearing the selection keeps keyboard or gamepad focus from staying on an object in a
		// panel that is being hidden.
		eventSys.SetSelectedGameObject(null);
	}

	public virtual void TypeTutorial(int line)
	{
		StartGame_dialogueTutorial.text = String.Empty;
		var tutorial = textManager.GetText("CAR_COLOR_" + (line+1));
		if(line == 0)
		{
			tutorial = textManager.GetText("CAR_COLOR_" + (line+1) + "_MOBILE");
		}
		if(GameClass.textSize == 1)
		{
			// With large text, a line break goes after the first space found in the last 19
			// characters. For a 40-character string with spaces at 25 and 33, the search starts at
			// 21, finds 25, and the break goes in at 26.
			tutorial = tutorial.Insert(tutorial.IndexOf(" ", tutorial.Length-19)+1, "\n");
		}
		StartGame_dialogueTutorial.text = tutorial;
	}
}
