/*
 * Runs the in-game pause screen and its options panel. Awake adapts the layout for landscape,
 * portrait and iPhoneX flags and hides the canvas. Start finds scene objects, builds the option
 * labels and loads saved settings from GameClass, checking their ranges. Pause uses Time.timeScale
 * as its toggle state and keeps the static paused flag in step with it. Pausing shows the canvas,
 * hides dialogue, pauses FMOD audio and redraws the trip line; resuming reverses this and saves.
 * Option moves change volume at once but reach GameClass only through SaveValues, which runs on
 * resume, quit and reset.
 */
using UnityEngine;

[System.Serializable]
public class pauseMenu : MonoBehaviour {

	/// <summary>
	/// Cached from this object in Awake and disabled there, so the pause screen starts hidden until
	/// Pause enables it.
	/// </summary>
	private Canvas pauseCanvas;
	private string gfxVendor = string.Empty;
	public Colorful.Kuwahara kuwahara;
	/// <summary>
	/// Static, so other scripts can read it; Pause, PauseInvisible, Quit and ResetGame keep it
	/// matching Time.timeScale, and ActivePause relies on it.
	/// </summary>
	public static bool paused = false;
	private LanleLia.Controller.ControllerManager linkToControllerManager;
	public dialogueSystem ds;

	public GameObject[] activateIfLandscape;
	public GameObject[] deactivateIfLandscape;

	public TMPro.TextMeshProUGUI titleText;
	public TMPro.TextMeshProUGUI musicText;
	public TMPro.TextMeshProUGUI musicValueText;
	public TMPro.TextMeshProUGUI sfxText;
	public TMPro.TextMeshProUGUI sfxValueText;
	public TMPro.TextMeshProUGUI textSpeedText;
	public TMPro.TextMeshProUGUI textSpeedValueText;
	public TMPro.TextMeshProUGUI confirmExitText;
	public TMPro.TextMeshProUGUI yesText;
	public TMPro.TextMeshProUGUI noText;
	public GameObject confirmParent;
	public CanvasGroup optionCanvas;
	public Transform backgroundTopX;
	private Wheelspedia wheelspedia;

	public FMODUnity.StudioEventEmitter Sound_changeSelection;
	public FMODUnity.StudioEventEmitter Sound_confirm;

	/// <summary>
	/// Each index below points into its label array; SaveValues writes the indices to GameClass.
	/// </summary>
	private string[] musicVolumes;
	private int musicIndex;
	private string[] sfxVolumes;
	private int sfxIndex;
	private string[] textSizes;
	private int textSizeIndex;
	private string[] textSpeeds;
	private int textSpeedIndex;

    /// <summary>
    /// Bounds used in Start to accept GameClass.overscan; a value outside -5..5 is reset to 0.
    /// </summary>
    private int overscanMin = -5;
    private int overscanMax = 5;
    private int overscanValue;
	/// <summary>
	/// Six steps from 50% to 100% in 10% steps; index TEXT_SPEEDS - 1 (5) means 100%.
	/// </summary>
	private readonly int TEXT_SPEEDS = 6;

	public UnityEngine.UI.Button resumeButton;
	public UnityEngine.UI.Button quitButton;
	private car playerCar;
	public RectTransform tripLine;
	/// <summary>
	/// UpdateTripLine reads indices 0 to 2 of both arrays, so each needs at least three entries.
	/// </summary>
	public int[] tripLineWidths;
	public GameObject[] tripStops;

	public void  Awake (){
		pauseCanvas = GetComponent(typeof (Canvas)) as Canvas;
		pauseCanvas.enabled = false;
		// Sets the listener from the persisted mute flag, so the M toggle in Update starts with
		// both values in step.
		if (Options.audioIsOff) AudioListener.pause = true;
		else AudioListener.pause = false;
		gfxVendor = SystemInfo.graphicsDeviceVendor.ToLower();
		// In landscape, the options panel copies every anchor and size value of Wheelspedia's
		// Content rect, so it fills the same area; this needs an object named "Wheelspedia" with a
		// child "Content".
		if (!splash.fixPortrait) {
			for (int i = 0; i < activateIfLandscape.Length; i++) activateIfLandscape[i].SetActive(true);
			for (int j = 0; j < deactivateIfLandscape.Length; j++) deactivateIfLandscape[j].SetActive(false);

			RectTransform opt = optionCanvas.GetComponent<RectTransform>();
			RectTransform wheel = GameObject.Find("Wheelspedia").transform.Find("Content").GetComponent<RectTransform>();
			opt.anchorMin = wheel.anchorMin;
			opt.anchorMax = wheel.anchorMax;
			opt.pivot = wheel.pivot;
			opt.anchoredPosition = wheel.anchoredPosition;
			opt.sizeDelta = wheel.sizeDelta;
		}
		// Awake throws here if no object has exactly this name.
		playerCar = GameObject.Find("PlayerCar Test").GetComponent<car>();

		//Fix elementi in pausa per schermi portrait
		if (splash.fixPortrait) ((RectTransform)GameObject.Find("PauseButton").GetComponent(typeof(RectTransform))).sizeDelta = new Vector2(25, 25);	
        
		// On iPhoneX the reference height becomes 1600, the top background is shown, and the pause
		// button moves down to y = -20.
		if (splash.iPhoneX) {
			Vector2 oldParam = ((UnityEngine.UI.CanvasScaler)GetComponent(typeof(UnityEngine.UI.CanvasScaler))).referenceResolution;
			oldParam.y = 1600;
			((UnityEngine.UI.CanvasScaler)GetComponent(typeof(UnityEngine.UI.CanvasScaler))).referenceResolution = oldParam;

			backgroundTopX.gameObject.SetActive (true);
			Vector2 oldTopParam = ((RectTransform)GameObject.Find("PauseButton").GetComponent (typeof(RectTransform))).anchoredPosition;
			oldTopParam.y = -20;
			((RectTransform)GameObject.Find("PauseButton").GetComponent (typeof(RectTransform))).anchoredPosition = oldTopParam;			
		}
	}

	/// <summary>
	/// Runs after every Awake, so the Wheelspedia and LanleLiaManager objects can be found by name
	/// here.
	/// </summary>
	public void  Start (){	
		wheelspedia = (Wheelspedia) GameObject.Find("Wheelspedia").GetComponent(typeof(Wheelspedia));
		linkToControllerManager = GameObject.Find("LanleLiaManager").GetComponent(typeof(LanleLia.Controller.ControllerManager)) as LanleLia.Controller.ControllerManager;
		if (LanleLia.Text.TextManager.GetInstance().needSpecialFont() )
		{		
			// Passing true also collects ChangeFont components on inactive children, so hidden
			// panels switch font too.
			ChangeFont[] arrayOfText = GetComponentsInChildren<ChangeFont>(true);

			foreach (ChangeFont changeFont in arrayOfText)
				changeFont.ChangeFontToArial();
						
		}
		
		// The label index is also the volume step: the Options_ methods divide it by 5, so step 3
		// gives 0.6.
		sfxVolumes = new string[6];
		sfxVolumes[0] = "0";
		sfxVolumes[1] = "1";
		sfxVolumes[2] = "2";
		sfxVolumes[3] = "3";
		sfxVolumes[4] = "4";
		sfxVolumes[5] = "5";

		//Se in GameClass è stato settato un valore valido lo recupero da lì
		if (GameClass.sfxVolume >= 0 && GameClass.sfxVolume <= 5) sfxIndex = GameClass.sfxVolume;
		else {
			// The default is written back to GameClass as well, so both sides hold the same value.
			sfxIndex = 5; // default value
			GameClass.sfxVolume = 5;
		}
		
		musicVolumes = new string[6];
		musicVolumes[0] = "0";
		musicVolumes[1] = "1";
		musicVolumes[2] = "2";
		musicVolumes[3] = "3";
		musicVolumes[4] = "4";
		musicVolumes[5] = "5";

		//Se in GameClass è stato settato un valore valido lo recupero da lì
		if (GameClass.musicVolume >= 0 && GameClass.musicVolume <= 5) musicIndex = GameClass.musicVolume;
		else {
			musicIndex = 5; // default value
			GameClass.musicVolume = 5;
		}

		textSizes = new string[2];
		textSizes[0] = LanleLia.Text.TextManager.GetInstance().GetText("TXT_SMALL");
		textSizes[1] = LanleLia.Text.TextManager.GetInstance().GetText("TXT_BIG");
		// Taken without a range check; ChangeTextSize expects it to be 0 or 1.
		textSizeIndex = GameClass.textSize;
		
		textSpeeds = new string[TEXT_SPEEDS];
		textSpeeds[0] = "50%";
		textSpeeds[1] = "60%";
		textSpeeds[2] = "70%";
		textSpeeds[3] = "80%";
		textSpeeds[4] = "90%";
		textSpeeds[5] = "100%";
		
		// Valid range is 0..5; anything else falls back to full speed.
		if (GameClass.textSpeed >= 0 && GameClass.textSpeed <= TEXT_SPEEDS - 1) textSpeedIndex = GameClass.textSpeed;
		else {
			textSpeedIndex = TEXT_SPEEDS - 1; // default value
			GameClass.textSpeed = TEXT_SPEEDS - 1;
		}

		if (GameClass.overscan >= overscanMin && GameClass.overscan <= overscanMax) overscanValue = GameClass.overscan;
        else {
			overscanValue = 0; // default value
			GameClass.overscan = 0;
		}
		
		// Must run after the arrays above are filled, because UpdateLabels indexes into them.
		UpdateLabels();		
	}
	
	////////////////////////////////////////////////////////////////////////////////
	//
	// UpdateLabels
	//
	////////////////////////////////////////////////////////////////////////////////
	public void  UpdateLabels (){

		// Every text comes from the TextManager by key, so calling this again refreshes the labels
		// after a language change.
		titleText.text = LanleLia.Text.TextManager.GetInstance().GetText("PAUSE");
		sfxText.text = LanleLia.Text.TextManager.GetInstance().GetText("SFX Volume");
		musicText.text = LanleLia.Text.TextManager.GetInstance().GetText("Music Volume");

		// Throws if called before Start has built the arrays.
		sfxValueText.text = sfxVolumes[sfxIndex];
		musicValueText.text = musicVolumes[musicIndex];
		
		confirmExitText.text = LanleLia.Text.TextManager.GetInstance().GetText("SURE_QUIT_SAVE");
		yesText.text = LanleLia.Text.TextManager.GetInstance().GetText("Yes");
		noText.text = LanleLia.Text.TextManager.GetInstance().GetText("No");

		((TMPro.TMP_Text)resumeButton.GetComponentInChildren (typeof(TMPro.TextMeshProUGUI))).text = LanleLia.Text.TextManager.GetInstance ().GetText ("RESUME_GAME"); 
		((TMPro.TMP_Text)quitButton.GetComponentInChildren(typeof(TMPro.TextMeshProUGUI))).text = LanleLia.Text.TextManager.GetInstance().GetText("BACK_TO_MENU");
		
		textSpeedText.text = LanleLia.Text.TextManager.GetInstance().GetText("TXT_SPEED");
		textSpeedValueText.text = textSpeeds[textSpeedIndex];
	}

	////////////////////////////////////////////////////////////////////////////////
	//
	// Update
	//
	////////////////////////////////////////////////////////////////////////////////
	public void  Update (){

		// Escape and P both call the toggle, so either one also resumes.
		if(Input.GetKeyDown(KeyCode.Escape)) Pause();
		if(Input.GetKeyDown(KeyCode.P)) Pause();
		// Flips the listener and the saved flag together, keeping them equal because Awake aligned
		// them.
		if (Input.GetKeyDown(KeyCode.M))
        {
            AudioListener.pause = !AudioListener.pause;
            Options.audioIsOff = !Options.audioIsOff;
        }		

		// These shortcuts work only in development builds.
		if (Debug.isDebugBuild) {
			if(Input.GetKeyDown(KeyCode.K)) kuwahara.enabled = !kuwahara.enabled;
			if(Input.GetKeyDown(KeyCode.Y)) ChangeTextSize();
		}
	}
	
	////////////////////////////////////////////////////////////////////////////////
	//
	// ActivePause
	//
	////////////////////////////////////////////////////////////////////////////////
	public void  ActivePause (){
		// The guard makes this only ever pause, never resume.
		if (paused == false) Pause();
	}

	public void UpdateTripLine() {
		// Width is the start of the current leg plus the part of that leg given by
		// currentPathPercentRight. With widths 100, 250, 400 and 0.5 in LEVEL_CIVITAVECCHIA: 100 +
		// 150 * 0.5 = 175. During a cutscene the whole leg shows and the next stop marker turns
		// on; other scenes show width 0.
		Vector2 oldParam = tripLine.sizeDelta;

		string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		if (sceneName == "LEVEL_ROMA") {
			oldParam.x = tripLineWidths[0] * (float)playerCar.currentPathPercentRight;
			if (ds.cutscene) {
				oldParam.x = tripLineWidths[0];
				tripStops[0].SetActive(true);
			}
		}
		else if (sceneName == "LEVEL_CIVITAVECCHIA" || sceneName == "LEVEL_BRACCIANO") {
			oldParam.x = tripLineWidths[0] + (tripLineWidths[1] - tripLineWidths[0]) * (float)playerCar.currentPathPercentRight;
			tripStops[0].SetActive(true);
			if (ds.cutscene) {
				oldParam.x = tripLineWidths[1];
				tripStops[1].SetActive(true);
			}
		}
		else if (sceneName == "LEVEL_PIOMBINO" || sceneName == "LEVEL_SIENA") {
			oldParam.x = tripLineWidths[1] + (tripLineWidths[2] - tripLineWidths[1]) * (float)playerCar.currentPathPercentRight;
			tripStops[0].SetActive(true);
			tripStops[1].SetActive(true);
			if (ds.cutscene)
            {
				oldParam.x = tripLineWidths[2];
				tripStops[2].SetActive(true);
			}
		} else oldParam.x = 0;
        
		tripLine.sizeDelta = oldParam;
	}

	public void  Pause (){
		// A timeScale above 0 means the game is running, so this call pauses; otherwise it
		// resumes.
		if(Time.timeScale > 0){
			paused = true;
			// Hides the quit confirmation, so a new pause always opens on the options view.
			ShowOptions();
			pauseCanvas.enabled = true;
			ds.SetDialogSystemVisible(false, false, false);
			Time.timeScale = 0;
			FMODIntegration.PauseAudio(true);
			UpdateTripLine();
		}else{
			paused = false;
			ds.SetDialogSystemVisible(true, false, false);
			pauseCanvas.enabled = false;
			// Resume always sets timeScale to 1, whatever it was before pausing.
			Time.timeScale = 1;
			FMODIntegration.PauseAudio(false);
			// Saves the option indices only on resume, not on each change.
			SaveValues();
			wheelspedia.Hide();
		}
	}

	/// <summary>
	/// Same time and audio toggle as Pause, without the canvas, dialogue, trip line or saving.
	/// </summary>
	public void  PauseInvisible (){
		if(Time.timeScale > 0){
			paused = true;
			Time.timeScale = 0;
			FMODIntegration.PauseAudio(true);
		}else{
			paused = false;
      	    Time.timeScale = 1;
			FMODIntegration.PauseAudio(false);
		}
	}
	
	////////////////////////////////////////////////////////////////////////////////
	//
	// OpenWheelspedia
	//
	////////////////////////////////////////////////////////////////////////////////
	public void  OpenWheelspedia (){
		// CloseWheelpedia is passed as the callback, so the options panel comes back when
		// Wheelspedia closes.
		wheelspedia.Show (new Wheelspedia.CallableAction(CloseWheelpedia));
		hideCanvas(optionCanvas);
	}

	public void CloseWheelpedia (){
		showCanvas(optionCanvas);
	}

	public void showCanvas(CanvasGroup newOne){ 
		
		// Alpha, interactable and blocksRaycasts change together, so a hidden group neither draws
		// nor takes clicks.
		newOne.alpha = 1.0f;newOne.interactable = true;newOne.blocksRaycasts = true;
	}

	public void hideCanvas(CanvasGroup oldOne){
	
		oldOne.alpha = 0.0f;
		oldOne.interactable = false;
		oldOne.blocksRaycasts = false;
		
	}

	public void  SaveValues (){
		GameClass.sfxVolume = sfxIndex;
		GameClass.musicVolume = musicIndex;
		GameClass.textSize = textSizeIndex;
		GameClass.textSpeed = textSpeedIndex;
		
		// SaveParameters persists whatever GameClass holds after the four assignments above.
		GameClass.SaveParameters();
	}
	
	//////////////avanti/////////////
	
	public void  ShowConfirmExit (){
		confirmParent.SetActive(true);
	}
	
	public void ShowOptions(){
		confirmParent.SetActive(false);
	}

	public void Quit() {
		// Sound and time are restored before the scene load, so the main menu does not start
		// frozen or muted; mission state is saved before settings.
		playerCar.StopAllSounds();
		playerCar.enabled = false;
		MissionManager manager = GameObject.Find("MISSION MANAGER").GetComponent<MissionManager>();
		manager.StopAllMusic();
		FMODIntegration.PauseAudio(false);
		paused = false;
		Time.timeScale = 1;
		manager.SaveState();
		SaveValues();
		wheelspedia.HidePopup();
		MainMenuManager.m_menuStatus = MenuStatus.mainmenu;
		UnityEngine.SceneManagement.SceneManager.LoadScene("MAINMENU");
	}
	
	public void ResetGame() {
		// Same teardown as Quit, but it does not save mission state, hide the popup or load a
		// scene.
		playerCar.StopAllSounds();
		playerCar.enabled = false;
		GameObject.Find("MISSION MANAGER").GetComponent<MissionManager>().StopAllMusic();
		FMODIntegration.PauseAudio(false);
		paused = false;
		Time.timeScale = 1;
		SaveValues();
	}
	
	public void MoveMenu(UnityEngine.EventSystems.AxisEventData eventData) {
		// The selected object is matched by name against the parent of each label, so those
		// parents need distinct names.
		string tmpSelectedObject = eventData.selectedObject.name;
		int modifier = 0;
		if (eventData.moveDir == UnityEngine.EventSystems.MoveDirection.Left)
			modifier = -1;
		else if (eventData.moveDir == UnityEngine.EventSystems.MoveDirection.Right)
			modifier = 1;

		// Plays for every move, including up and down, which change no value.
		Sound_changeSelection.Play();

		if (modifier != 0) {
			if (tmpSelectedObject.Equals (musicText.transform.parent.gameObject.name)) {
				Options_MusicMoveClamped (modifier);
			}
			else if (tmpSelectedObject.Equals (sfxText.transform.parent.gameObject.name)) {
				Options_SFXMoveClamped (modifier);
			}
			else if (tmpSelectedObject.Equals (textSpeedText.transform.parent.gameObject.name)) {
				Options_TextSpeedMoveClamped (modifier);
			}
		}
	}

	public void Options_MusicMoveClamped (int increment){
		
		musicIndex += increment;
		// Clamp stops at the ends, so step 5 + 1 stays at 5; the volume sent is step / 5, so step
		// 2 gives 0.4.
		musicIndex = Mathf.Clamp(musicIndex, 0, (musicVolumes.Length - 1));	
		
		musicValueText.text = musicVolumes[musicIndex];
		FMODIntegration.SetMusicVolume(1f * musicIndex / (musicVolumes.Length - 1));
	}
	
	public void Options_SFXMoveClamped (int increment){
		
		sfxIndex += increment;
		sfxIndex = Mathf.Clamp(sfxIndex, 0, (sfxVolumes.Length - 1));	
		
		sfxValueText.text = sfxVolumes[sfxIndex];
		FMODIntegration.SetSFXVolume(1f * sfxIndex / (sfxVolumes.Length - 1));
	}


	public void Options_MusicMove (int increment){
		
		// Wraps around: 5 + 1 gives 0, and 0 - 1 gives -1 under C# %, which the next line turns
		// into 5.
		musicIndex = (musicIndex + increment) % musicVolumes.Length;
		if (musicIndex == -1) musicIndex = musicVolumes.Length - 1;
		
		musicValueText.text = musicVolumes[musicIndex];
		FMODIntegration.SetMusicVolume(1f * musicIndex / (musicVolumes.Length - 1));
	}
	
	public void Options_SFXMove (int increment){
		
		// Same wrap as Options_MusicMove, applied to the effects index.
		sfxIndex = (sfxIndex + increment) % sfxVolumes.Length;
		if (sfxIndex == -1) sfxIndex = sfxVolumes.Length - 1;

		sfxValueText.text = sfxVolumes[sfxIndex];
		FMODIntegration.SetSFXVolume(1f * sfxIndex / (sfxVolumes.Length - 1));
	}
	
	public void Options_TextSpeedMoveClamped (int increment){
		textSpeedIndex += increment;
		// Stays within 0..5 with no wrapping.
		textSpeedIndex = Mathf.Clamp(textSpeedIndex, 0, TEXT_SPEEDS - 1);
		
		textSpeedValueText.text = textSpeeds[textSpeedIndex];
	}
	
	public void Options_TextSpeedMove (int increment){
		// Wraps like the volume versions: 5 + 1 becomes 0 and -1 becomes 5.
		textSpeedIndex = (textSpeedIndex + increment) % TEXT_SPEEDS;
		if (textSpeedIndex == -1) textSpeedIndex = TEXT_SPEEDS - 1;
		
		textSpeedValueText.text = textSpeeds[textSpeedIndex];
	}
	
	public void ChangeTextSize(){		
		// Flips 0 to 1 and 1 to 0, then stores the result both in dialogueSystem and under the
		// "bigText" save key.
		textSizeIndex = 1 - textSizeIndex;
		dialogueSystem.bigText = textSizeIndex;
		LanleLia.Save.SaveMap.SetInt("bigText", textSizeIndex);
	}
	
	public void Sound_ConfirmButton (){
		Sound_confirm.Play();
	}

	public void OnCancelButton(string name_Canvas){

	}

	public void  Main (){}
}
