/*
 * Runs a two-sided dialogue on a Unity canvas: the driver's lines are typed into the left
 * balloons, the passenger's lines into the right ones, and the player picks the next driver line
 * from three stacked options that can be swiped or tapped. Start launches Initialize, which waits
 * and then either resumes a saved exchange through UpdateBothConversations or calls UpdateOptions.
 * UpdateOptions fills the options and clears the selecting flag. On the next frame Update sees
 * that flag and restarts AutoSelect, which waits for a confirm and passes the chosen line code to
 * ProcessSelection. ProcessSelection either starts a new UpdateBothConversations run, which ends
 * by calling UpdateOptions again, or refreshes the options at once. The
 * bConversationUpdateSemaphore flag is shared between these steps, and every frame Update
 * recomputes the text timing and runs the swipe animation in SelectionChange.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using TMPro;
using UnityEngine.UI;
/// <summary>
/// The option arrays and currentSelectedOption share one index: 0 is TOP, 1 is DEF and 2 is BOT, as
/// SelectionChange maps them back to the three DialogueOption objects.
/// </summary>
public class dialogueSystem : MonoBehaviour {
	public bool dialogueDebug;
	public LinecodeManager linecodeManager;
	public ExpressionsManager expressionsManager;
	public MissionManager missionManager;
	public DialogueOption optionTOP;
	public DialogueOption optionDEF;
	public DialogueOption optionBOT;
	public RectTransform optionTOPRT;
	public RectTransform optionDEFRT;
	public RectTransform optionBOTRT;
	public RectTransform selectionGFX;
	/// <summary>
	/// Index 0 of each side's arrays is the lower balloon that TypeLine writes into. Index 1 is the
	/// upper balloon that receives the previous line when an exchange starts.
	/// </summary>
	public TMPro.TextMeshProUGUI[] dialogueLeft;
	public Image [] dialogueLeftBG;
	public RectTransform [] dialogueLeftRT;
	public TMPro.TextMeshProUGUI[] dialogueRight;
	public Image [] dialogueRightBG;
	public RectTransform [] dialogueRightRT;
	/// <summary>
	/// Indexed like currentSelectedOption; SelectionChange tweens these by index and forces the
	/// text alpha of one of them to zero every frame.
	/// </summary>
	public TMPro.TextMeshProUGUI[] dialogueOptions;
	public RectTransform[] dialogueOptionsRT;
	public Image [] dialogueOptionsBG;
	
	/// <summary>
	/// One builder per side, reused by TypeLine for every line. Its length is reset to zero before
	/// typing, so the capacity of 50 only avoids early regrowth.
	/// </summary>
	public StringBuilder leftStringBuilder = new StringBuilder (50);
	public StringBuilder rightStringBuilder = new StringBuilder (50);
	public string driverName = string.Empty;
	public string passengerName = string.Empty;
	public float maxTimeToSelect = 10.0f;
	public float minTimeToSelect = 5.0f;
	/// <summary>
	/// Static, so it is shared by every instance. 0 selects font size 11 for all balloons and
	/// options; any other value selects largeTextSize. Start sets it to 1.
	/// </summary>
	public static int bigText;
	public int largeTextSize = 17;
	/// <summary>
	/// Recomputed every frame in Update from the car's speed, so this starting value only lasts
	/// until the first frame.
	/// </summary>
	public float timeToSelect = 2.0f;
	/// <summary>
	/// Starts true so that AutoSelect is not launched before any options exist. UpdateOptions sets
	/// it to false after filling all three options, and Update turns it back to true when it
	/// restarts AutoSelect.
	/// </summary>
	bool selecting = true;
	GameObject selectedObjet;
	float	typeDelay = 0.01f;
	public float minTypeDelay = 0.01f;
	bool canSkipCutscene = true;
	public car					carReference;
	/// <summary>
	/// Static and cleared the first time the player moves the highlight in SelectionChange; nothing
	/// in this class sets it back to true.
	/// </summary>
	public static bool			silentSageAchievement = true;

	int textSpeed;
	/// <summary>
	/// ProcessSelection counts consecutive silence picks. When the count reaches this value, it
	/// turns off the topic of the last passenger comment and starts a fresh exchange.
	/// </summary>
	public int maxSilencesBeforeTopicChange = 3;
	/// <summary>
	/// The last passenger line code printed, including throwaway lines. ProcessSelection uses it to
	/// turn off the topic after too many silences.
	/// </summary>
	string sLastCommentLineCode = string.Empty;
	/// <summary>
	/// The last non-throwaway line code from either side; SetLastLineBeforeStop copies it.
	/// </summary>
	string sLastLineCodePrinted = string.Empty;
	string sPreferredTopic = string.Empty;
	int currentSilencesNum;
	int currentSelectedOption;
	/// <summary>
	/// Topic filter passed to GetResponseLinecodes and GetCommentLinecode. TrySetCurrentScene sets
	/// it to "silence" and Reset empties it again.
	/// </summary>
	string sLimitConversationToTopic = string.Empty;
	bool bConversationUpdateSemaphore;
	/// <summary>
	/// The driver and passenger line codes that the next UpdateBothConversations run prints. A null
	/// or empty right code makes that run choose a passenger comment itself.
	/// </summary>
	string sLeftSideLineCode = string.Empty;
	string sRightSideLineCode = string.Empty;
	/// <summary>
	/// When true, UpdateBothConversations does not call UpdateOptions at its end.
	/// TrySetCurrentScene sets it for the silence transition and ProcessSelection clears it.
	/// </summary>
	bool bSkipOptions;
	/// <summary>
	/// Makes TrySetCurrentScene a two-call step: the first idle call queues silence lines and sets
	/// this flag; the next idle call clears it and changes the scene.
	/// </summary>
	bool bPrintedSilenceTransition;
	LanleLia.Controller.ControllerManager linkToControllerManager;
	WoAInput linkToWoaInput;
	/// <summary>
	/// Right-side balloons are mirrored by a negative x scale. UpdateBothConversations applies this
	/// instead of Vector3.one when it shows them.
	/// </summary>
	Vector3 rightBGScale = new Vector3 (-1, 1, 1);
	/// <summary>
	/// Resting Y of the options, read from optionDEFRT in Initialize before anything moves. Every
	/// option tween and per-frame lerp in SelectionChange is measured from it.
	/// </summary>
	float optionStartY;
	/// <summary>
	/// Range in seconds of the random pause before the passenger comments on a new topic.
	/// TrySetCurrentScene sets both to zero and nothing here restores them.
	/// </summary>
	public float changedTopicMinDelay = 2.0f;
	public float changedTopicMaxDelay = 4.0f;
	public Toggle fastForwardToggle;
	public RectTransform fastForwardRectTransform;
	public RectTransform accelerateToggleRectTransform;
	public RectTransform pauseButtonRectTransform;
	public RectTransform dialogueLRectTransform;
	public RectTransform dialogueRRectTransform;
	public Sprite balloonL;
	public Sprite balloonP;
	public Sprite optionSpriteL;
	public Sprite optionSpriteP;
	/// <summary>
	/// The L values are applied on the first Update when splash.fixPortrait is false; the P values
	/// are applied when it is true.
	/// </summary>
	public float dialogueScaleL = 1.698532f;
	public float dialogueScaleP = 1.698532f;
	public Vector2 accelerateToggleL;
	public Vector2 dialogueLeftL;
	public Vector2 dialogueRightL;
	public float dialogueTopL;
	public Vector2 accelerateToggleP;
	public Vector2 dialogueLeftP;
	public Vector2 dialogueRightP;
	public float dialogueTopP;
	public float dialogueTopCutsceneP;
	/// <summary>
	/// Used in place of the P positions when splash.iPhoneX is set.
	/// </summary>
	public Vector2 dialogueLeftX;
	public Vector2 dialogueRightX;
	CanvasScaler canvasScaler;
	/// <summary>
	/// Copied from MissionManager's statics in Awake. UpdateBothConversations clears loadingScene
	/// after its first run, so the saved line codes are only read once.
	/// </summary>
	bool loadingScene;
	bool startFromCutscene;

	/// <summary>
	/// Finds the WoAInput component on the LanleLiaManager object and hands it the accelerate
	/// toggle. It also snapshots the two loading flags before Start and Initialize run.
	/// </summary>
	public void Awake()
	{
		linkToWoaInput = (WoAInput)GameObject.Find ("LanleLiaManager").GetComponent (typeof(WoAInput));
		linkToWoaInput.accelerateToggle = (WoAToggle)accelerateToggleRectTransform.gameObject.GetComponent (typeof(WoAToggle));

		loadingScene = MissionManager.loadingScene;
		startFromCutscene = MissionManager.startFromCutscene;
	}

	public void Start()
	{
		linkToControllerManager = (LanleLia.Controller.ControllerManager)GameObject.Find ("LanleLiaManager").GetComponent (typeof(LanleLia.Controller.ControllerManager));
		StartCoroutine (Initialize ());
		bigText = 1;
		// The Inspector value of dialogueDelay becomes the base that Update scales every frame.
		// This must happen before the first Update, because Update overwrites dialogueDelay from
		// minDialogueDelay.
		minDialogueDelay = dialogueDelay;
		if (splash.fixPortrait)
		{
			// The CanvasScaler three parents above optionTOP gets a reference width of 1200 and
			// keeps its height.
			canvasScaler = (CanvasScaler)optionTOP.transform.parent.parent.parent.gameObject.GetComponent(typeof(CanvasScaler));
			canvasScaler.referenceResolution = new Vector2 (1200, canvasScaler.referenceResolution.y); 
		}

		// Every ChangeFont component under the options' grandparent is switched to Arial when the
		// text manager asks for a special font.
		if (LanleLia.Text.TextManager.GetInstance().needSpecialFont())
		{
			ChangeFont[] changeFontList = optionTOP.transform.parent.parent.gameObject.GetComponentsInChildren<ChangeFont>();

			foreach (ChangeFont item in changeFontList) 
				item.ChangeFontToArial();
		}
	}

	public bool usePreferredTopic = true;

	public IEnumerator Initialize()
	{
		// Captured first, while the options still sit at their layout position, because every
		// later option movement is relative to this value.
		optionStartY = optionDEFRT.anchoredPosition.y;

		ClearOptions();
		HideAll();

		ForceClearConversation (dialogueLeft);
		ForceClearConversation (dialogueRight);
		pauseButtonRectTransform = GameObject.Find ("PauseButton").GetComponent<RectTransform> ();
		// The balloons start collapsed to zero scale. UpdateBothConversations expands them when it
		// writes text, and Update collapses them again whenever their text is empty.
		dialogueLeftRT [0].localScale = Vector2.zero;
		dialogueLeftRT [1].localScale = Vector2.zero;
		dialogueRightRT [0].localScale = Vector2.zero;
		dialogueRightRT [1].localScale = Vector2.zero;

		GFXstartWidth = 200;
		GFXendWidth = 10;

		currentSelectedOption = 0;
		selectedObjet = optionTOP.gameObject;
		if (PaletteManager.isNightTime) 
		{
			optionTOP.GetComponent<Image>().color = optionGFXNightColor;
			optionDEF.GetComponent<Image>().color = optionGFXNightColor;
			optionBOT.GetComponent<Image>().color = optionGFXNightColor;
		}
		fastForwardToggle.gameObject.SetActive (false);

		// The integer overload of Random.Range excludes its maximum, so the opening pause is 5 to
		// 9 seconds. Challenge 8 raises it to 15, and a loaded scene lowers it to 2; the loading
		// check comes last, so it wins.
		int startDialogueDelay = UnityEngine.Random.Range (5, 10);
		// The tutorial starts with DEF highlighted and the passenger portrait hidden.
		if (tutorial)
		{
			selectedObjet = optionDEF.gameObject;
			currentSelectedOption = 1;
			HidePassenger ();
		}
		if (MissionManager.challenge == 8)
			startDialogueDelay = 15;
		if (loadingScene)
			startDialogueDelay = 2;
		yield return new WaitForSeconds (startDialogueDelay);
		if (tutorial)
		{
			// Waits, one frame at a time, until something else sets tutorialStartDialogue.
			while (!tutorialStartDialogue)
				yield return null;
		}
		
		if (loadingScene) 
		{
			// When a save is resumed with a pending passenger line or a stored driver line, and
			// not from a cutscene, the saved exchange is replayed instead of showing options. The
			// run is started by name so that StopCoroutine("UpdateBothConversations") elsewhere
			// can stop it.
			if (startFromPassenger || missionManager.lastLineCode != string.Empty) 
			{
				if (!startFromCutscene) 
				{				
					StartCoroutine ("UpdateBothConversations");
					yield break;
				}
			}
		}
		// In a cutscene no options are shown here, so nothing starts AutoSelect from this path.
		if (!cutscene)
			UpdateOptions ();
	}

	/// <summary>
	/// Clears the topic filter. It only refreshes the options when no exchange is printing, because
	/// a running UpdateBothConversations calls UpdateOptions itself when it finishes.
	/// </summary>
	public void Reset()
	{
		sLimitConversationToTopic = string.Empty;
		if( !IsStillPrinting() ) UpdateOptions();
	}

	/// <summary>
	/// True from the start of an UpdateBothConversations run until its passenger line and pause are
	/// done.
	/// </summary>
	public bool IsStillPrinting()
	{
		return bConversationUpdateSemaphore;
	}

	public void ForceClearConversation (TMPro.TextMeshProUGUI[] dialogue)
	{
			for (int i = 0; i < dialogue.Length; i++)
					dialogue [i].text = string.Empty;
	}

	public void SetBaloonSize (TMPro.TextMeshProUGUI[] balloonTexts, int fSize)
	{
		for (int i = 0; i < balloonTexts.Length; i++)
			balloonTexts[i].fontSize = fSize;
	}

	[HideInInspector]
	public bool cutscene = false;
	/// <summary>
	/// The pause after each typed line. Update overwrites it every frame from minDialogueDelay and
	/// the text speed.
	/// </summary>
	public float dialogueDelay = 0.6f;
	float minDialogueDelay = 0.6f;
	float GFXstartWidth;
	float GFXendWidth;
	[HideInInspector]
	public bool	endGame = false;
	[HideInInspector]
	public bool tutorial = false;
	/// <summary>
	/// Flags that other code sets to drive the tutorial. Initialize waits on tutorialStartDialogue,
	/// SelectionChange and AutoSelect honour the two Only flags, and UpdateBothConversations waits
	/// while tutorialFreezeDialogue is set.
	/// </summary>
	public bool tutorialStartDialogue = false;
	public bool tutorialHasChangedDialogue = false;
	public int tutorialDialogueDelay = 10;
	public bool tutorialOnlyChangeDialog = false;
	public bool tutorialOnlySelectConfirm = false;
	public bool tutorialFreezeDialogue = false;
	public Color selectionGFXNightColor;
	public Color optionGFXNightColor;
	bool firstTime = true;
	public FMODUnity.StudioEventEmitter changeDialogueSound;
	public FMODUnity.StudioEventEmitter typePlayerSound;
	public FMODUnity.StudioEventEmitter typeNPCSound;
	/// <summary>
	/// Runs every frame. It applies the font size, collapses empty balloons, derives the timings
	/// from the text speed and the car speed, runs the option swipe animation, and applies the
	/// layout once on the first frame.
	/// </summary>
	public void Update ()
	{
		if (bigText == 0)
		{
			SetBaloonSize(dialogueLeft, 11);
			SetBaloonSize(dialogueRight, 11);
			SetBaloonSize(dialogueOptions, 11);
		}
		else
		{
			SetBaloonSize(dialogueLeft, largeTextSize);
			SetBaloonSize(dialogueRight, largeTextSize);
			SetBaloonSize(dialogueOptions, largeTextSize);
		}

		if (dialogueLeft[0].text == string.Empty)
			dialogueLeftRT [0].localScale = Vector2.zero;
		if (dialogueLeft[1].text == string.Empty)
			dialogueLeftRT [1].localScale = Vector2.zero;
		if (dialogueRight[0].text == string.Empty)
			dialogueRightRT [0].localScale = Vector2.zero;
		if (dialogueRight[1].text == string.Empty)
			dialogueRightRT [1].localScale = Vector2.zero;
		
		textSpeed = GameClass.textSpeed;
		// textSpeed is an int, but dividing by 5.0f keeps the result fractional. With minTypeDelay
		// 0.01, speed 0 gives 0.03 s per character, 5 gives 0.02 and 10 gives 0.01. With a base
		// pause of 0.6, speed 5 gives 0.6 s and 10 gives no pause.
		typeDelay = minTypeDelay * (3.0f - textSpeed / 5.0f);
		dialogueDelay = minDialogueDelay * (2.0f - textSpeed / 5.0f);

		SelectionChange ();

		// UpdateOptions signals new options by clearing selecting. The options are snapped back to
		// rest, and AutoSelect is stopped before it is started so only one copy waits for input.
		// Both calls use the string name because StopCoroutine by name only stops coroutines
		// started by name.
		if( selecting==false )
		{
			selecting = true;
			dialogueOptionsRT[0].anchoredPosition = new Vector2(dialogueOptionsRT[0].anchoredPosition.x, optionStartY);
			dialogueOptionsRT[1].anchoredPosition = new Vector2(dialogueOptionsRT[1].anchoredPosition.x, optionStartY);
			dialogueOptionsRT[2].anchoredPosition = new Vector2(dialogueOptionsRT[2].anchoredPosition.x, optionStartY);
			StopCoroutine("AutoSelect");
			StartCoroutine ("AutoSelect");
		}
		// Interpolates linearly between the two limits by the car's speed ratio. With limits of 5
		// and 10 and the car at half its top speed, the result is 7.5, which a highlighted silence
		// option triples to 22.5.
		timeToSelect = minTimeToSelect + (maxTimeToSelect - minTimeToSelect) * carReference.currentSpeed / carReference.topSpeed;
		// silenceIndex is filled in UpdateOptions in the order of the options, TOP at index 0 and
		// BOT at index 2, and read here by currentSelectedOption.
		if( ((0 <= currentSelectedOption) && silenceIndex[currentSelectedOption]) )
			timeToSelect *= 3;
		if (tutorial)
			timeToSelect *= 1.5f;
		if (dialogueDebug)
			timeToSelect = 2;
		// A cutscene permanently raises the base pause to 1.4 and fixes the selection time at 3.
		// With fast-forward on and the game not paused, there is no pause between lines and typing
		// runs at half of minTypeDelay.
		if (cutscene)
		{
			minDialogueDelay = 1.4f;
			dialogueDelay = minDialogueDelay * (2.0f - textSpeed / 5.0f);
			timeToSelect = 3;
			if (canSkipCutscene)
			{
				if( fastForwardToggle.isOn )
				{
					if( Time.timeScale > 0 )
					{
						dialogueDelay = 0;
						typeDelay = minTypeDelay / 2;
					}
				}
			}
		}

		// The layout is applied once, on the first Update. The portrait branch also picks the
		// upper balloon's height from the value cutscene has at that moment.
		if (firstTime && !splash.fixPortrait) {
			dialogueLeftBG [0].sprite = balloonL;
			dialogueLeftBG [1].sprite = balloonL;
			dialogueRightBG [0].sprite = balloonL;
			dialogueRightBG [1].sprite = balloonL;
			dialogueOptionsBG [0].sprite = optionSpriteL;
			dialogueOptionsBG [1].sprite = optionSpriteL;
			dialogueOptionsBG [2].sprite = optionSpriteL;

			dialogueLRectTransform.localScale = new Vector2 (dialogueScaleL, dialogueScaleL);
			dialogueRRectTransform.localScale = new Vector2 (dialogueScaleL, dialogueScaleL);

			// Anchors the accelerate and fast-forward toggles to the top-left corner; the portrait
			// branch below anchors them to the bottom centre instead.
			accelerateToggleRectTransform.anchorMax = new Vector2 (0f, 1f);
			accelerateToggleRectTransform.anchorMin = new Vector2 (0f, 1f);
			fastForwardRectTransform.anchorMax = new Vector2 (0, 1);
			fastForwardRectTransform.anchorMin = new Vector2 (0, 1);
			accelerateToggleRectTransform.anchoredPosition = accelerateToggleL;
			fastForwardRectTransform.anchoredPosition = accelerateToggleL;
			dialogueLRectTransform.anchoredPosition = dialogueLeftL;
			dialogueRRectTransform.anchoredPosition = dialogueRightL;
			dialogueLeftRT[1].anchoredPosition = new Vector2 (dialogueLeftRT[1].anchoredPosition.x, dialogueTopL);
			dialogueRightRT[1].anchoredPosition = new Vector2 (dialogueRightRT[1].anchoredPosition.x, dialogueTopL);

		} else if (firstTime && splash.fixPortrait) {
			dialogueLeftBG [0].sprite = balloonP;
			dialogueLeftBG [1].sprite = balloonP;
			dialogueRightBG [0].sprite = balloonP;
			dialogueRightBG [1].sprite = balloonP;
			dialogueOptionsBG [0].sprite = optionSpriteP;
			dialogueOptionsBG [1].sprite = optionSpriteP;
			dialogueOptionsBG [2].sprite = optionSpriteP;

			dialogueLRectTransform.localScale = new Vector2 (dialogueScaleP, dialogueScaleP);
			dialogueRRectTransform.localScale = new Vector2 (dialogueScaleP, dialogueScaleP);

			accelerateToggleRectTransform.anchorMax = new Vector2 (0.5f, 0f);
			accelerateToggleRectTransform.anchorMin = new Vector2 (0.5f, 0f);
			fastForwardRectTransform.anchorMax = new Vector2 (0.5f, 0f);
			fastForwardRectTransform.anchorMin = new Vector2 (0.5f, 0f);
			accelerateToggleRectTransform.anchoredPosition = accelerateToggleP;
			fastForwardRectTransform.anchoredPosition = accelerateToggleP;
			dialogueLRectTransform.anchoredPosition = !splash.iPhoneX ? dialogueLeftP : dialogueLeftX;
			dialogueRRectTransform.anchoredPosition = !splash.iPhoneX ? dialogueRightP : dialogueRightX;
			dialogueLeftRT[1].anchoredPosition = new Vector2 (dialogueLeftRT[1].anchoredPosition.x, !cutscene ? dialogueTopP : dialogueTopCutsceneP);
			dialogueRightRT[1].anchoredPosition = new Vector2 (dialogueRightRT[1].anchoredPosition.x, !cutscene ? dialogueTopP : dialogueTopCutsceneP);
		}
		firstTime = false;
	}

	/// <summary>
	/// When true, a tap confirms in AutoSelect and a swipe changes the option. When false, a tap
	/// changes the option here and a confirm with a positive selection value confirms.
	/// </summary>
	public bool confirmWithTap = true;
	/// <summary>
	/// Latch that lets one held gesture change the option only once. It reopens when the input
	/// reports that no selection is in progress.
	/// </summary>
	bool changinOption = false;
	/// <summary>
	/// Vertical drag offset in canvas units derived from the swipe. It shifts the options here, and
	/// AutoSelect uses it as the start height of the confirm animation.
	/// </summary>
	float currentOffset = 0;
	/// <summary>
	/// LeanTween ids of the last selection tween and push-back tween; -1 means none has run yet.
	/// </summary>
	int		currentTween = -1;
	int		gotoBackTween = -1;
	RectTransform frontOption;
	int direction = 1;
	/// <summary>
	/// Cleared when a swipe starts a change and set again once the current option is within 4 units
	/// of its resting Y. Colour easing of the options waits on it.
	/// </summary>
	bool animationEnded = true;
	float selectionT;
	public bool hasSelected;
	/// <summary>
	/// Does nothing unless at least one option's text is enabled, which happens only while options
	/// are shown.
	/// </summary>
	public void SelectionChange ()
	{
		if (optionDEF.textObject.enabled || optionTOP.textObject.enabled || optionBOT.textObject.enabled) {
			GameObject prevObj = selectedObjet;

			// direction is 1 for a zero or positive selection value and -1 for a negative one.
			if (linkToWoaInput.GetSelection () >= 0)
				direction = 1;
			else if (linkToWoaInput.GetSelection () <= 0)
				direction = -1;

			int	 	prevOption = -1;

			// Pick option by tap
			if (!tutorialOnlySelectConfirm)
			{
				if ((!confirmWithTap && linkToWoaInput.IsTap ()) || (linkToWoaInput.GetConfirmSelection () && linkToWoaInput.GetSelection () >= 0)) {
					// A tap or confirm steps the highlight backwards with wrap-around: from 1 it
					// goes to 0, and from 0 it goes to 2.
					prevOption = currentSelectedOption - 1;
					if (prevOption < 0)
						prevOption = 2;
					tutorialHasChangedDialogue = true;
				}
			}
			// Pick Option by Swipe
			if (!tutorialOnlySelectConfirm && confirmWithTap && linkToWoaInput.GetConfirmSelection() && linkToWoaInput.GetSelection () <= 0 ) {
				// A swipe steps forward with wrap-around, so from 2 it goes to 0. When the
				// selection value is exactly 0, both this branch and the tap branch match and this
				// later assignment wins.
				prevOption = (currentSelectedOption + 1) % 3;
				tutorialHasChangedDialogue = true;
				animationEnded = false;
			}
			if (!linkToWoaInput.IsSelecting ())
				changinOption = false;

			// 1.5 inches of swipe maps to the full 60-unit offset. At 160 dpi that is 240 pixels,
			// so a 120-pixel swipe gives 0.5 inch-fractions and an offset of 30. Min only caps the
			// upward side.
			float maxSelectionSwipeDist = 1.5f * Screen.dpi;

			float swipeDist = linkToWoaInput.GetSelection ();

			if (tutorialOnlySelectConfirm)
				swipeDist = 0;
			
			float swipeDistInches = swipeDist / maxSelectionSwipeDist;

			float max = 60.0f;
			float swipeOffsetY = swipeDistInches * max;


			float minSwipeDist = linkToWoaInput.GetMinSelectionSwipeDist () * Screen.dpi;
			currentOffset = Mathf.Min (swipeOffsetY, max);


			// The highlight changes only on the first qualifying frame of a gesture, and only to a
			// different option.
			if (!changinOption && prevOption != -1 && prevOption != currentSelectedOption) {
				currentSelectedOption = prevOption;
				changinOption = true;
				selectionT = 0;

				silentSageAchievement = false;			

				float animationSpeed;
				// Forward change: the new option slides back to rest in 0.1 s and the following
				// option is pushed 52 units down and faded to 0.3. The duration is 0.15 ×
				// clamp01((200 − |offset|)/200), so an offset of 38 gives about 0.12 s and 200 or
				// more gives an instant move.
				if (direction == 1) {
					currentTween = LeanTween.moveY ( dialogueOptionsRT [currentSelectedOption], optionStartY, 0.1f).id;
					frontOption = dialogueOptionsRT [(currentSelectedOption + 1) % 3];
					animationSpeed = 0.15f * Mathf.Clamp01 ((200.0f - Mathf.Abs (currentOffset)) / 200.0f);
					gotoBackTween = LeanTween.moveY (dialogueOptionsRT [(currentSelectedOption + 1) % 3], optionStartY - 52.0f, animationSpeed).setEase (LeanTweenType.easeOutQuad).id;
					LeanTween.alpha (dialogueOptionsRT [(currentSelectedOption + 1) % 3], 0.3f, animationSpeed);
					LeanTween.value (gameObject, dialogueOptions [(currentSelectedOption + 1) % 3].color.a, 0.3f, animationSpeed).setOnUpdate ( (float val) => {
						Color c = dialogueOptions [(currentSelectedOption + 1) % 3].color;
						c.a = val;
						dialogueOptions [(currentSelectedOption + 1) % 3].color = c;
					});
					LeanTween.alpha (dialogueOptionsRT [(currentSelectedOption + 2) % 3], 0.7f, animationSpeed);
				} else {
					// Backward change: the newly selected option itself is pushed 52 units down,
					// while the text of the option after next fades to 0.7 in 0.1 s.
					animationSpeed = 0.15f * Mathf.Clamp01 ((200.0f - Mathf.Abs (currentOffset)) / 200.0f);
					gotoBackTween = LeanTween.moveY (dialogueOptionsRT [currentSelectedOption], optionStartY - 52.0f, animationSpeed).setEase (LeanTweenType.easeOutQuad).id;
					currentTween = LeanTween.value (gameObject, dialogueOptions [(currentSelectedOption + 2) % 3].color.a, 0.7f, 0.1f).setOnUpdate ( (float val) => {
						Color c = dialogueOptions [(currentSelectedOption + 2) % 3].color;
						c.a = val;
						dialogueOptions [(currentSelectedOption + 2) % 3].color = c;
					}).id;
					frontOption = dialogueOptionsRT [(currentSelectedOption + 2) % 3];
				}
				// In both directions the selected option's background and text are brought to full
				// alpha.
				LeanTween.alpha (dialogueOptionsRT [currentSelectedOption], 1.0f, animationSpeed);
				LeanTween.value (gameObject, dialogueOptions [currentSelectedOption].color.a, 1.0f, animationSpeed).setOnUpdate ( (float val) => {
					Color c = dialogueOptions [currentSelectedOption].color;
					c.a = val;
					dialogueOptions [currentSelectedOption].color = c;
				});			

			}
			// dist is the fraction of the 60-unit maximum, and only for downward-positive offsets.
			// It is taken before the logarithmic rescale below and drives the black and white
			// blend used when confirmWithTap is false.
			float dist = 0;
			if (currentOffset > 0) {
				dist = currentOffset / max;
			}
			// Beyond one pixel the offset follows 8 × ln(|swipe|) with the swipe's sign. A
			// 120-pixel swipe therefore gives about 38 instead of the linear 30.
			if (Mathf.Abs (swipeDist) > 1)
				currentOffset = Mathf.Sign (swipeDist) * 8.0f * Mathf.Log (Mathf.Abs (swipeDist));
			float distButton = 0;
			// When the selection tween has finished, distButton is how far the current option sits
			// from rest, as a fraction of 60. An option 15 units below rest gives 0.25.
			float distMove = dialogueOptionsRT [currentSelectedOption].anchoredPosition.y - optionStartY;
			if (!LeanTween.isTweening (currentTween)) {
				if (confirmWithTap || distMove < 0) {
					distButton = Mathf.Abs (distMove * 1.0f / max);
				}
			}

		
			// Relative to the highlight: f is the next option, b the one after it, and c the
			// current one.
			RectTransform  fOption = dialogueOptionsRT [(currentSelectedOption + 1) % 3];
			RectTransform bOption = dialogueOptionsRT [(currentSelectedOption + 2) % 3];
			RectTransform cOption = dialogueOptionsRT [currentSelectedOption];


			// Each frame, once no push-back tween is running, the back option moves 10% of the way
			// toward 10 units above rest. The easing speed therefore depends on the frame rate.
			if(!LeanTween.isTweening(gotoBackTween) )
			{
				float backDistY = Mathf.Lerp (bOption.anchoredPosition.y, optionStartY + 10.0f, 0.1f);
				bOption.anchoredPosition = new Vector2 (bOption.anchoredPosition.x, backDistY);
			}
			
			if (!LeanTween.isTweening (currentTween)) {
				// At a zero or negative offset, the front option drifts toward rest + 20 and the
				// current option follows the drag. At a positive offset, the front option is
				// dragged down by the offset and the current option settles at rest + 20.
				if (currentOffset <= 0) {
					float fDistY = Mathf.Lerp (fOption.anchoredPosition.y, optionStartY + 20, 0.1f);
					fOption.anchoredPosition = new Vector2 (fOption.anchoredPosition.x, fDistY);
					float currentDistY = Mathf.Lerp (cOption.anchoredPosition.y, optionStartY + currentOffset, 0.2f);
					cOption.anchoredPosition = new Vector2 (cOption.anchoredPosition.x, currentDistY);
				} else {
					float fDistY = Mathf.Lerp (fOption.anchoredPosition.y, optionStartY - currentOffset, 0.2f);
					fOption.anchoredPosition = new Vector2 (fOption.anchoredPosition.x, fDistY);
					float cDistY = Mathf.Lerp (cOption.anchoredPosition.y, optionStartY + 20.0f, 0.2f);
					cOption.anchoredPosition = new Vector2 (cOption.anchoredPosition.x, cDistY);
				}
			}
			if (Mathf.Abs(cOption.anchoredPosition.y - optionStartY) < 4)
				animationEnded = true;
			if (!confirmWithTap) {
				dialogueOptionsBG [currentSelectedOption].color = Color.Lerp (Color.black, Color.white, dist);
				dialogueOptions [currentSelectedOption].color = Color.Lerp (Color.black, Color.white, 1.0f - dist);

			}
			// Alphas move 20% toward their targets each frame. The current option aims for lerp(1,
			// 0.3, distButton), so 0.825 at distButton 0.25. The back option's background is
			// recoloured to black, or the night colour, while keeping its alpha.
			if(!LeanTween.isTweening(gotoBackTween) )
			{
				float newAlpha = 0.2f;
				float lastAlpha = 0;

				if (animationEnded) {
					dialogueOptionsBG [currentSelectedOption].color = new Color (dialogueOptionsBG [currentSelectedOption].color.r, dialogueOptionsBG [currentSelectedOption].color.g, dialogueOptionsBG [currentSelectedOption].color.b, Mathf.Lerp ( dialogueOptionsBG [currentSelectedOption].color.a, Mathf.Lerp (1.0f, 0.3f, distButton), newAlpha));
					dialogueOptions [currentSelectedOption].color = new Color (dialogueOptions [currentSelectedOption].color.r, dialogueOptions [currentSelectedOption].color.g, dialogueOptions [currentSelectedOption].color.b, Mathf.Lerp (dialogueOptions [currentSelectedOption].color.a, Mathf.Lerp (1.0f, 0.3f, distButton), newAlpha));
				}
				int back = currentOffset <= 0 ? (currentSelectedOption + 2) % 3 : (currentSelectedOption + 1) % 3;
				if (animationEnded) {
					lastAlpha = dialogueOptionsBG [back].color.a;
					dialogueOptionsBG [back].color = PaletteManager.isNightTime == true ? optionGFXNightColor : Color.black;
					dialogueOptionsBG [back].color = new Color (dialogueOptionsBG [back].color.r, dialogueOptionsBG [back].color.g, dialogueOptionsBG [back].color.b, lastAlpha);
					dialogueOptionsBG [back].color = new Color (dialogueOptionsBG [back].color.r, dialogueOptionsBG [back].color.g, dialogueOptionsBG [back].color.b, Mathf.Lerp (dialogueOptionsBG [back].color.a, Mathf.Lerp (0.7f, 0.9f, distButton), newAlpha));
				}
				dialogueOptions [back].color = new Color (dialogueOptions [back].color.r, dialogueOptions [back].color.g, dialogueOptions [back].color.b, Mathf.Lerp (dialogueOptions [back].color.a, Mathf.Lerp (0, 0.9f, distButton), newAlpha));
				// The remaining option's text alpha is forced to 0 every frame, so at most two
				// option texts are readable at once.
				int softBack = currentOffset <= 0 ? (currentSelectedOption + 1) % 3 : (currentSelectedOption + 2) % 3;
				if (animationEnded) {
					lastAlpha = dialogueOptionsBG [softBack].color.a;
					dialogueOptionsBG [softBack].color = !PaletteManager.isNightTime ? Color.black : optionGFXNightColor;
					dialogueOptionsBG [softBack].color = new Color (dialogueOptionsBG [softBack].color.r, dialogueOptionsBG [softBack].color.g, dialogueOptionsBG [softBack].color.b, lastAlpha);
					dialogueOptionsBG [softBack].color = new Color (dialogueOptionsBG [softBack].color.r, dialogueOptionsBG [softBack].color.g, dialogueOptionsBG [softBack].color.b, Mathf.Lerp (dialogueOptionsBG [softBack].color.a, Mathf.Lerp (0.3f, 0.5f, distButton), newAlpha));
				} 
				lastAlpha = 0;
				dialogueOptions [softBack].color = new Color (dialogueOptions [softBack].color.r, dialogueOptions [softBack].color.g, dialogueOptions [softBack].color.b, lastAlpha);
			}

			// SetAsLastSibling draws a RectTransform above its siblings, so the selected option is
			// moved last and ends up on top of the stack.
			if (currentSelectedOption == 1) {
				selectedObjet = optionDEF.gameObject;

				optionBOTRT.SetAsLastSibling ();
				optionTOPRT.SetAsLastSibling ();
				optionDEFRT.SetAsLastSibling ();
			} else if (currentSelectedOption == 2) {
				selectedObjet = optionBOT.gameObject;

				optionTOPRT.SetAsLastSibling ();
				optionDEFRT.SetAsLastSibling ();
				optionBOTRT.SetAsLastSibling ();
			} else if (currentSelectedOption == 0) {
				selectedObjet = optionTOP.gameObject;

				optionDEFRT.SetAsLastSibling ();
				optionBOTRT.SetAsLastSibling ();
				optionTOPRT.SetAsLastSibling ();
			}

			if (prevObj != selectedObjet)
				changeDialogueSound.Play ();
			
		}
	}

	/// <summary>
	/// Shows a balloon's background only while its text is non-empty. It does nothing while the
	/// dialogue is hidden, so it cannot turn backgrounds back on behind SetDialogSystemVisible.
	/// </summary>
	public void gfxResize (TMPro.TextMeshProUGUI[] textObj, Image [] bgObj)
	{
		if (!bDialogSystemVisible)
			return;
		for (int i = 0; i < textObj.Length; i++) {
			if (textObj [i].text.Length == 0)
				bgObj [i].enabled = false;
			else
				bgObj [i].enabled = true;
		}			
	}

	public void hideAccelerateToggle ()
	{
		accelerateToggleRectTransform.gameObject.SetActive (false);
	}

	public void hideFastForwardToggle ()
	{
		fastForwardRectTransform.gameObject.SetActive (false);
	}

	/// <summary>
	/// Fades the accelerate toggle out over 1 s and deactivates it when done. It shows the
	/// fast-forward toggle at full alpha at once and moves the portrait upper balloons to the
	/// cutscene height.
	/// </summary>
	public void doGFXCutscene ()
	{
		LeanTween.alpha (accelerateToggleRectTransform, 0, 1).setOnComplete (hideAccelerateToggle);
		fastForwardToggle.gameObject.SetActive (true);
		LeanTween.alpha (fastForwardRectTransform, 1, 0);
		if (splash.fixPortrait)
		{
			dialogueLeftRT[1].anchoredPosition = new Vector2 (dialogueLeftRT[1].anchoredPosition.x, dialogueTopCutsceneP);
			dialogueRightRT[1].anchoredPosition = new Vector2 (dialogueRightRT[1].anchoredPosition.x, dialogueTopCutsceneP);
		}
		
		expressionsManager.ScaleSprite (true);
	}

	/// <summary>
	/// Negates the x scale of every text and background, so a second call restores them. It also
	/// moves each background's anchorMin x to -1 for the left side or 6 for the right.
	/// </summary>
	public void gfxCutscene (TMPro.TextMeshProUGUI[] textObj, Image [] bgObj, bool isLeft)
	{		

		for (int i = 0; i < textObj.Length; i++) {
			textObj [i].rectTransform.localScale = new Vector3 (-textObj [i].rectTransform.localScale.x, textObj [i].rectTransform.localScale.y, textObj [i].rectTransform.localScale.z);
			bgObj [i].rectTransform.localScale = new Vector3 (-bgObj [i].rectTransform.localScale.x, bgObj [i].rectTransform.localScale.y, bgObj [i].rectTransform.localScale.z);
			if (isLeft) {
				bgObj [i].rectTransform.anchorMin = new Vector2 (-1, bgObj [i].rectTransform.anchorMin.y);
			} else {
				bgObj [i].rectTransform.anchorMin = new Vector2 (6, bgObj [i].rectTransform.anchorMin.y);
			}
		}
	}

	/// <summary>
	/// Stops AutoSelect and zeroes the delays on every call; dialogueDelay is restored by the next
	/// Update, but the topic-change delays stay at zero. While an exchange is printing, it returns
	/// false. The first idle call queues each character's silence line and returns false; the next
	/// idle call changes the scene and returns true.
	/// </summary>
	public bool TrySetCurrentScene(string sScene)
	{
		StopCoroutine("AutoSelect");
		changedTopicMinDelay = 0;
		changedTopicMaxDelay = 0;
		dialogueDelay = 0;

		if( !IsStillPrinting() )
		{
			if( !bPrintedSilenceTransition )
			{
				sLimitConversationToTopic = "silence";
				string silenceCode0 = linecodeManager.GetLinecodeThatSetsTopicByCharacter(driverName, "silence");
				string silenceCode1 = linecodeManager.GetLinecodeThatSetsTopicByCharacter(passengerName, "silence");
				StopCoroutine("UpdateBothConversations");
				sLeftSideLineCode = silenceCode0;
				sRightSideLineCode = silenceCode1;
				bSkipOptions = true;
				bPrintedSilenceTransition = true;
				return false;
			}
			else
			{
				bPrintedSilenceTransition = false;
				linecodeManager.SetCurrentScene(sScene);
				return true;
			}
		}
		return false;

	}

	/// <summary>
	/// Reallocated by UpdateOptions for each set of options, so no flag carries over from the
	/// previous set.
	/// </summary>
	bool[]	silenceIndex = new bool[3];
	/// <summary>
	/// While set, UpdateBothConversations holds before moving the previous lines up.
	/// </summary>
	public bool	forcePauseDialogue = false;

	public float elapsedTime = 0;
	/// <summary>
	/// Waits until the dialogue is visible and no exchange is printing, then re-shows the options
	/// every frame until the player confirms. The chosen option's line code then goes to
	/// ProcessSelection.
	/// </summary>
	public IEnumerator AutoSelect ()
	{
		while (bDialogSystemVisible == false)
			yield return null;
		Image defOptionImage = optionDEF.GetComponent<Image>();
		Color optionColor = defOptionImage.color;
		optionColor.a = 1f;
		while( IsStillPrinting() )
			yield return null;
		
		showingOptions = true;


		while (true)
		{
			optionDEF.Show ();
			optionBOT.Show ();
			optionTOP.Show ();

			if (bDialogSystemVisible) {
				// A tap confirms only outside the pause button's rectangle, and never in the
				// tutorial while only changing the option is allowed. In non-tap mode, the confirm
				// needs a positive selection value.
				if ((confirmWithTap && linkToWoaInput.IsTap () && (!tutorial || !tutorialOnlyChangeDialog) && !RectTransformUtility.RectangleContainsScreenPoint (pauseButtonRectTransform, linkToWoaInput.tapPosition, null)) ||
					(!confirmWithTap && linkToWoaInput.GetConfirmSelection () && linkToWoaInput.GetSelection () > 0)) {
					// The lower left balloon is placed at the options' current height and tweened
					// back over 0.5 s to the world position it had before.
					Vector3 newPos = dialogueLeftRT [0].position;
					const float moveTime = 0.5f;
					dialogueLeftRT [0].anchoredPosition = new Vector2 (dialogueLeftRT [0].anchoredPosition.x, optionStartY + currentOffset);
					LeanTween.move (dialogueLeftRT [0].gameObject, newPos, moveTime).setEase (LeanTweenType.easeOutQuart);

					currentOffset = 0;
					hasSelected = true;
					break;
				}
			}
			yield return null;
		}
		showingOptions = false;

		// Falls back to DEF if no option object is recorded; only a recorded option gets stopType
		// set.
		DialogueOption selectedOption = optionDEF;
		if (selectedObjet)
		{
			selectedOption = selectedObjet.GetComponent (typeof(DialogueOption)) as DialogueOption;
			selectedOption.stopType = true;
		}

		string selectedLine = selectedOption.GetLine();
		if(MissionManager.debugDialogue) Debug.Log("Picked Response: " + selectedLine);
		string sLineCode = selectedOption.GetLinecode();

		ProcessSelection(sLineCode);
	}

	/// <summary>
	/// With the limit at 3, the first two consecutive silences just refresh the options. The third
	/// resets the count, turns off the last comment's topic, and starts an exchange with the
	/// silence line. Any non-silence pick resets the count.
	/// </summary>
	public void ProcessSelection(string sLineCode)
	{
		bool isSilence = linecodeManager.IsLinecodeSilence(sLineCode);
		bool setNewTopic = false;

		if( isSilence )
		{
			currentSilencesNum++;
			
			setNewTopic = false;

			if( maxSilencesBeforeTopicChange <= currentSilencesNum )
			{
				currentSilencesNum = 0;
				linecodeManager.TurnOffTopicFor(sLastCommentLineCode);
				sLastCommentLineCode = string.Empty;
				setNewTopic = true;
			}
		}
		else
		{
			currentSilencesNum = 0;
		}

		// The next set of options opens with TOP highlighted.
		selectedObjet = optionTOP.gameObject;
		currentSelectedOption = 0;

		linecodeManager.ResponsePicked(sLineCode);
		HideAll();

		if(!isSilence || setNewTopic )
		{	
			// Forcefully kill this cotoutine without checking if it's done printing so we can show a new 
			// dialog.  This makes slow-speakers jump to the next sentence.
			StopCoroutine("UpdateBothConversations");

			sLeftSideLineCode = sLineCode;
			// A null passenger code makes the new exchange choose the passenger's comment itself.
			sRightSideLineCode = null;

			bSkipOptions = false;
			StartCoroutine("UpdateBothConversations");
		}
		else
		{
			UpdateOptions();
		}

		// Reads the topics that the pick just raised and clears them so each acts once. MUSICOFF
		// takes precedence over MUSICSWITCH, while portrait exit and enter can both run.
		if (TopicManager.m_recentTopics.Contains ("MUSICOFF")) {
			missionManager.StopMusic ();
		} else if (TopicManager.m_recentTopics.Contains ("MUSICSWITCH")) {
			missionManager.StartCoroutine ("ChangeMusic", false);
		}

		if (TopicManager.m_recentTopics.Contains ("PORTRAITEXIT")) 
		{
			StartCoroutine (expressionsManager.SpriteExit ());
		}

		if (TopicManager.m_recentTopics.Contains ("PORTRAITENTER")) 
		{
			StartCoroutine (expressionsManager.SpriteEnter ());
		}
		TopicManager.m_recentTopics.Clear ();
	}

	/// <summary>
	/// Prints one exchange. The last one moves up to the top balloons; the driver's line
	/// (sLeftSideLineCode) is typed into the lower left balloon, then the passenger's answer
	/// (sRightSideLineCode, else a comment) into the lower right one. The semaphore is held until
	/// then, and new options follow unless bSkipOptions is set.
	/// </summary>
	public IEnumerator UpdateBothConversations()
	{
		// Set before the pause loop below, so Reset, TrySetCurrentScene and AutoSelect treat the
		// system as busy even while the dialogue is frozen.
		bConversationUpdateSemaphore = true;

		// Resuming a save: the saved driver line is printed again, and the saved passenger line
		// too when the save was taken before the options came back.
		if (loadingScene && sLeftSideLineCode == string.Empty)
		{
			sLeftSideLineCode = missionManager.lastLineCode;
			if (startFromPassenger)
				sRightSideLineCode = missionManager.lastPassengerLineCode;
		}
		// Cleared after the first run, so later exchanges never reuse the saved line codes.
		loadingScene = false;
		startFromPassenger = false;

		while (forcePauseDialogue || tutorialFreezeDialogue)
			yield return null;

		// The previous lower texts move up and the lower balloons are emptied before either new
		// line is typed.
		dialogueLeft [1].text = dialogueLeft [0].text;
		dialogueRight [1].text = dialogueRight [0].text;
		dialogueLeft [0].text = string.Empty;
		dialogueRight [0].text = string.Empty;
		dialogueLeftRT [1].localScale = Vector3.one;
		dialogueRightRT [1].localScale = rightBGScale;
		gfxResize (dialogueLeft, dialogueLeftBG);
		gfxResize (dialogueRight, dialogueRightBG);

		if (!string.IsNullOrEmpty (sLeftSideLineCode))
		{
			expressionsManager.ChangeExpression (linecodeManager.GetExpressionByLinecode (sLeftSideLineCode), false);
			expressionsManager.ChangeExpression (true);
			string sLine = linecodeManager.GetLineByLinecode (sLeftSideLineCode);
			dialogueLeftRT [0].localScale = Vector3.one;
			yield return StartCoroutine (TypeLine (sLine, dialogueLeft, dialogueLeftBG, leftStringBuilder, typePlayerSound));
			// Buffer and idle lines belong to no conversation, so they are not recorded.
			if (!linecodeManager.IsLinecodeThrowaway (sLeftSideLineCode))
				sLastLineCodePrinted = sLeftSideLineCode;
			yield return new WaitForSeconds (dialogueDelay);
		}

		// Without a queued answer the passenger comments: on the driver's conversation while it is
		// still open, otherwise on another topic after a pause.
		if (string.IsNullOrEmpty (sRightSideLineCode))
		{
			sPreferredTopic = string.Empty;
			if (usePreferredTopic && !linecodeManager.IsConversationDoneFor (sLeftSideLineCode))
				sPreferredTopic = linecodeManager.GetConversationEnderFor (sLeftSideLineCode);
			if (sPreferredTopic != string.Empty)
				sRightSideLineCode = linecodeManager.GetCommentLinecode (driverName, sPreferredTopic);
			if (string.IsNullOrEmpty (sRightSideLineCode))
			{
				// The float overload of Random.Range can return either limit, so with 2 and 4 the
				// pause is anywhere from 2 to 4 s; it is zero after TrySetCurrentScene.
				yield return new WaitForSeconds (UnityEngine.Random.Range (changedTopicMinDelay, changedTopicMaxDelay));
				sRightSideLineCode = linecodeManager.GetCommentLinecode (driverName, sLimitConversationToTopic);
			}
		}

		if (!string.IsNullOrEmpty (sRightSideLineCode))
		{
			string sCharacter = linecodeManager.GetCharacterByLinecode (sRightSideLineCode);
			string sExpression = linecodeManager.GetExpressionByLinecode (sRightSideLineCode);
			expressionsManager.ChangeExpression (false);
			// A line by someone other than the current passenger brings that character in.
			if (sCharacter != expressionsManager.GetCurrentPassenger ())
				yield return expressionsManager.StartCoroutine (expressionsManager.ChangeCharacter (sCharacter, sExpression));
			else
				expressionsManager.ChangeExpression (sExpression, true);
			string sLine = linecodeManager.GetLineByLinecode (sRightSideLineCode);
			dialogueRightRT [0].localScale = rightBGScale;
			yield return StartCoroutine (TypeLine (sLine, dialogueRight, dialogueRightBG, rightStringBuilder, typeNPCSound));
			// Stored even for throwaway lines, unlike sLastLineCodePrinted, because
			// ProcessSelection turns off that comment's topic.
			sLastCommentLineCode = sRightSideLineCode;
			if (!linecodeManager.IsLinecodeThrowaway (sRightSideLineCode))
				sLastLineCodePrinted = sRightSideLineCode;
			yield return new WaitForSeconds (dialogueDelay);
		}

		// Released before the options, since an auto-selected option starts the next exchange at
		// once.
		bConversationUpdateSemaphore = false;
		if (!bSkipOptions)
			UpdateOptions ();
	}

	// Types a line into one side's lower balloon, a character every typeDelay, with that side's typing sound.
	IEnumerator TypeLine (string sLine, TextMeshProUGUI[] balloons, Image[] balloonsBG, StringBuilder builder, FMODUnity.StudioEventEmitter sound)
	{
		// Rebuilds the whole string for every character. A 40-character line at 0.02 s per
		// character therefore takes at least 0.8 s, in game time, since WaitForSeconds follows
		// Time.timeScale.
		builder.Length = 0;
		sound.Play ();
		for (int i = 0; i < sLine.Length; i++)
		{
			builder.Append (sLine [i]);
			balloons [0].text = builder.ToString ();
			gfxResize (balloons, balloonsBG);
			yield return new WaitForSeconds (typeDelay);
		}
		sound.Stop ();
	}

	/// <summary>
	/// Snapshot that TurnOffLastTopic later uses to switch off the topic of the line printed at
	/// that moment.
	/// </summary>
	public void SetLastLineBeforeStop()
	{
		sLastLineBeforeStop = sLastLineCodePrinted;
	}

	public void TurnOffLastTopic()
	{
		linecodeManager.TurnOffTopicFor(sLastLineBeforeStop);
	}

	/// <summary>
	/// True while AutoSelect is waiting for a confirm.
	/// </summary>
	public bool showingOptions = false;

	public string sLastLineBeforeStop;

	public bool startFromPassenger = false;

	/// <summary>
	/// TOP gets response 0 and DEF response 1, while BOT gets the last entry, or the one before it
	/// if the last is null or empty. With three entries and an empty third, BOT repeats DEF. A
	/// single response is picked automatically through ProcessSelection, and none leaves the
	/// options cleared.
	/// </summary>
	public void UpdateOptions()
	{
		ClearOptions();

		string[] responses = linecodeManager.GetResponseLinecodes(this.driverName, this.sLimitConversationToTopic);

		int totalResponses = 0;

		// From a cutscene start, an empty first response is replaced by the stored line code,
		// which is then cleared so the next call does not reuse it.
		if (startFromCutscene)
			if (responses[0] == null || responses[0] == string.Empty || responses[0].Length == 0)
				responses[0] = missionManager.lastLineCode;
		
		missionManager.lastLineCode = string.Empty;
		
		// Debug
		if (responses[0] == null || responses[0] == string.Empty || responses[0].Length == 0)
		{
			// Debug
			if (!endGame && !tutorial)
				Debug.LogError("No valid responses returned!");
			else
				return;
		}
		else if (responses[1] == null || responses[1] == string.Empty || responses[1].Length == 0)
		{
			if(MissionManager.debugDialogue) Debug.Log("Auto-selected Response: " + linecodeManager.GetLineByLinecode(responses[0]));
			ProcessSelection(responses[totalResponses]);	
		}
		else
		{
			// Each option's silence flag feeds the tripled selection time in Update. Only DEF's
			// alignment changes: it is centred for silence and left-aligned otherwise.
			silenceIndex = new bool[3];

			optionTOP.UpdateLine (responses [0], linecodeManager.GetLineByLinecode (responses [0]), linecodeManager.GetPriorityByLinecode (responses [0]));
			if( linecodeManager.IsLinecodeSilence(responses[0]) ) silenceIndex[0] = true;

			optionDEF.UpdateLine(responses[1], linecodeManager.GetLineByLinecode(responses[1]), linecodeManager.GetPriorityByLinecode(responses[1]));
			if( linecodeManager.IsLinecodeSilence(responses[1]) ) { 
				dialogueOptions[1].alignment = TMPro.TextAlignmentOptions.Center;
				silenceIndex[1] = true; }
			else dialogueOptions[1].alignment = TMPro.TextAlignmentOptions.Left;

			totalResponses = responses.Length - 1;
			if (responses[totalResponses] == null || responses[totalResponses] == string.Empty)
				totalResponses--;

			optionBOT.UpdateLine (responses [totalResponses], linecodeManager.GetLineByLinecode (responses [totalResponses]), linecodeManager.GetPriorityByLinecode (responses [totalResponses]));
			if( linecodeManager.IsLinecodeSilence(responses[totalResponses]) ) silenceIndex[2] = true;
		
			selecting = false;
		}
	}

	public void ClearOptions()
	{
		optionTOP.Clear();
		optionDEF.Clear();
		optionBOT.Clear();
	} // ClearOptions

	public void HideAll()
	{
		optionTOP.Hide();
		optionDEF.Hide();
		optionBOT.Hide();
	} // HideAll

	public void HidePassenger()
	{
		expressionsManager.passengerPortrait.gameObject.SetActive (false);
	}

	bool bDialogSystemVisible = true;
	/// <summary>
	/// Returns at once when the state is unchanged, so resetOptions is ignored then. Showing
	/// re-enables the portraits, with the passenger kept hidden in the tutorial, and calls
	/// UpdateOptions before the balloon texts are re-enabled. Hiding with resetOptions also stops
	/// AutoSelect, and the stored flag gates both AutoSelect and gfxResize.
	/// </summary>
	public void SetDialogSystemVisible(bool bVisible, bool resetOptions, bool hidePortrait)
	{
		if(bDialogSystemVisible==bVisible)
			return;

		if( resetOptions )
		    ClearOptions();

		int i = 0;

		if( bVisible ) 
		{
			expressionsManager.driverPortrait.gameObject.SetActive(true);
			if(!tutorial)
				expressionsManager.passengerPortrait.gameObject.SetActive(true);
			optionTOP.transform.parent.gameObject.SetActive(true);
			optionDEF.transform.parent.gameObject.SetActive(true);
			optionBOT.transform.parent.gameObject.SetActive(true);
			if(resetOptions) UpdateOptions();
			for (i=0; i < dialogueRight.Length; ++i)
			{
				dialogueRight[i].enabled = true;
				if( resetOptions ) dialogueRight[i].text = string.Empty;
			}
			for (i=0; i < dialogueLeft.Length; ++i)
			{
				dialogueLeft[i].enabled = true;
				if( resetOptions ) dialogueLeft[i].text = string.Empty;
			}
			
			for (i = 0; i < dialogueRightBG.Length; ++i)
				this.dialogueRightBG[i].gameObject.SetActive(true);

			for (i = 0; i < dialogueLeftBG.Length; ++i)
				this.dialogueLeftBG[i].gameObject.SetActive(true);
		}
		else
		{
			if (hidePortrait) 
			{
				expressionsManager.driverPortrait.gameObject.SetActive (false);
				expressionsManager.passengerPortrait.gameObject.SetActive (false);
			}
			optionTOP.transform.parent.gameObject.SetActive (false);
			optionDEF.transform.parent.gameObject.SetActive (false);
			optionBOT.transform.parent.gameObject.SetActive (false);
			if(resetOptions)
				StopCoroutine("AutoSelect");
			
			for (i=0; i < dialogueRight.Length; i++)
			{
				dialogueRight[i].enabled = false;
				if( resetOptions ) dialogueRight[i].text = string.Empty;
			}
			for (i=0; i < dialogueLeft.Length; i++)
			{
				dialogueLeft[i].enabled = false;
				if( resetOptions ) dialogueLeft[i].text = string.Empty;
			}
			
			for (i = 0; i < dialogueRightBG.Length; ++i)
			    this.dialogueRightBG[i].gameObject.SetActive(false);
			
			for (i = 0; i < dialogueLeftBG.Length; ++i)
			    this.dialogueLeftBG[i].gameObject.SetActive(false);
		}
		
		bDialogSystemVisible=bVisible;
	}
	
	/// <summary>
	/// Only toggles the option containers and balloon backgrounds and can clear the text. It leaves
	/// bDialogSystemVisible and the text components' enabled state untouched.
	/// </summary>
	public void SetDialogBalloonsVisible(bool bVisible, bool clearText)
	{
		int i =0;

		// Hide the binary dropdowns
		optionTOP.transform.parent.gameObject.SetActive(bVisible);
		optionDEF.transform.parent.gameObject.SetActive(bVisible);
		optionBOT.transform.parent.gameObject.SetActive(bVisible);

		// Hide the speach balloons
		for (i=0; i < dialogueRightBG.Length; ++i)
			this.dialogueRightBG[i].gameObject.SetActive(bVisible);
		
		for (i=0; i < dialogueLeftBG.Length; ++i)
			this.dialogueLeftBG[i].gameObject.SetActive(bVisible);

		// Optionally clear the speach boxes
		if( clearText )
		{
			for (i=0; i < dialogueRight.Length; i++)
				dialogueRight[i].text = string.Empty;
			
			for (i=0; i < dialogueLeft.Length; i++)
				dialogueLeft[i].text = string.Empty;
		}
	}

	/// <summary>
	/// Waits one frame, then gives up to three hints 1.3 s apart, stopping as soon as accelerate is
	/// pressed. Each hint pulses the button to 80% for 0.1 s and shows the halo, the first child,
	/// at full alpha, growing it to 1.3× and fading it out over 1 s.
	/// </summary>
	public IEnumerator ShowAccelerateTutorial()
	{
		yield return null;
		if (linkToWoaInput.PressedAccelerate ()) yield break;
		RectTransform acceleratehaloSprite = (RectTransform)accelerateToggleRectTransform.GetChild (0).GetComponent (typeof(RectTransform));
		Vector3 oldScale = accelerateToggleRectTransform.localScale;
		Vector3 haloOldScale = acceleratehaloSprite.localScale;

		int hintNum = 0;
		while (hintNum < 3)
		{
			yield return new WaitForSeconds (1.3f);
			if (linkToWoaInput.PressedAccelerate())
				yield break;
			LeanTween.scale (accelerateToggleRectTransform, oldScale * 0.8f, .1f).setEase (LeanTweenType.easeOutQuart);
			yield return new WaitForSeconds(0.1f);
			accelerateToggleRectTransform.localScale = oldScale;
			acceleratehaloSprite.localScale = haloOldScale;
			((RawImage)acceleratehaloSprite.GetComponent (typeof(RawImage))).enabled = true;
			SetAlpha (acceleratehaloSprite, 1);
			LeanTween.scale (acceleratehaloSprite, haloOldScale * 1.3f, 1).setEase (LeanTweenType.easeOutQuart);
			LeanTween.alpha (acceleratehaloSprite, 0, 1).setEase (LeanTweenType.easeOutQuart);
			hintNum ++;
		}
		yield return new WaitForSeconds(1.5f);
		((RawImage)acceleratehaloSprite.GetComponent (typeof(RawImage))).enabled = false;
	}

	/// <summary>
	/// Sets the alpha of the Graphic on the given RectTransform and returns the alpha it had
	/// before.
	/// </summary>
	private float SetAlpha (RectTransform rectTransform, float alpha)
	{
		Graphic graphic = (Graphic)rectTransform.GetComponent(typeof(Graphic));
		Color color = graphic.color;

		float originalAlpha = color.a;
		color.a = alpha;
		graphic.color = color;

		return originalAlpha;
	}
	
	public void Main()
	{
		
	}
}
