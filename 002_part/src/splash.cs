/*
 * Runs the startup screen: picks the screen orientation from the device's size and aspect, fades
 * through a disclaimer and a logo, then asks the save manager to load and reacts to the result.
 * Update drives a state machine in m_startStatus with one shared timer, and each state change
 * cross-fades two canvas groups through coroutines. LoadingResults moves from loading to the
 * finished, error or stop screens, whose buttons call the save manager and return to loading.
 * Static flags set here outlive the scene, and unlockEverything is read by the car selection.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using LanleLia.Utility;
using LanleLia.Text;
using LanleLia.Controller;
using LanleLia.Save;

[System.Serializable]
public class splash : MonoBehaviour
{

	public bool debugPortrait;
	public bool debugLandscape;
	public bool debugiPhoneX;
	/// <summary>
	/// Set in Start for large screens when blockAppOnTablet is on; it keeps the disclaimer showing
	/// blockAppText and makes taps do nothing.
	/// </summary>
	private bool blockApp;
	public bool blockAppOnTablet = true;
	public string blockAppText = "Tablets are non supported, at the moment. Please download the game on a phone";

	public StartStatus m_startStatus = StartStatus.disclaimer;

	public float fade_time = 1f;
	public float disclaimer_time = 3f;
	public float santalogo_time = 3f;
	public float lanlelialogo_time = 3f;
	public float unitylogo_time = 3f;

	public TextMeshProUGUI disclaimerText;
	public CanvasGroup disclaimerCanvasGroup;
	public CanvasGroup santaLogoCanvasGroup;
	public CanvasGroup lanleliaLogoCanvasGroup;
	public CanvasGroup unityLogoCanvasGroup;
	public CanvasGroup backgroundCanvasGroup;

	public CanvasGroup loadingCanvasGroup;
	public TextMeshProUGUI loadingText;

	public CanvasGroup pressACanvasGroup;
	public TextMeshProUGUI pressText;
	public TextMeshProUGUI toStartText;

	public CanvasGroup loadErrorCanvasGroup;
	public UnityEngine.UI.Text explanationLoadErrorText;
	public UnityEngine.UI.Text retryLoadErrorText;
	public UnityEngine.UI.Text deleteLoadErrorText;

	public CanvasGroup loadStopCanvasGroup;
	public UnityEngine.UI.Text explanationLoadStopText;
	public UnityEngine.UI.Text saveLoadStopText;

	public CanvasGroup loadOkCanvasGroup;

	public UnityEngine.UI.Image crossLoadErrorImage;
	public UnityEngine.UI.Image circleLoadErrorImage;
	public UnityEngine.UI.Image crossLoadStopImage;

	[System.NonSerialized]
	public static bool unlockEverything = false;
	[System.NonSerialized]
	public static bool iPhoneX = false;
	[System.NonSerialized]
	public static bool fixPortrait = true;

	private float time;

	private TextManager textManager;
	private ControllerManager linkToControllerManager;
	private SaveManager linkToSaveManager;

	public virtual void Start()
	{

		// Diagonals over 6.5 inches count as tablets and switch to landscape.
		if (GetDeviceDiagonalSizeInInches () > 6.5f) {
			fixPortrait = false;
			if (blockAppOnTablet) blockApp = true;
		}

		// Either ratio above 1.9 marks a tall screen and forces portrait even on a tablet; 1125 by
		// 2436 gives about 2.17.
		if (Screen.height * 1f / (Screen.width * 1f) > 1.9f || Screen.width * 1f / (Screen.height * 1f) > 1.9f) 
		{
			Debug.Log ("iPhoneX");
			iPhoneX = true;
			fixPortrait = true;
		}
			
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		if (fixPortrait) Screen.orientation = ScreenOrientation.Portrait;
		else {
			Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToLandscapeRight = true;
			Screen.autorotateToPortrait = false;
			Screen.autorotateToPortraitUpsideDown = false;
			// Landscape is forced first and autorotation turned on a frame later in
			// SetAutoritation, so the app starts sideways and can then turn between the two
			// landscape sides.
			if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown) Screen.orientation = ScreenOrientation.LandscapeLeft;
			StartCoroutine (SetAutoritation ());
		}


		// Both managers and the icon manager come from one scene object found by name, which must
		// exist when Start runs.
		linkToControllerManager = GameObject.Find("LanleLiaManager").GetComponent( typeof(ControllerManager) ) as ControllerManager;
		linkToSaveManager = GameObject.Find("LanleLiaManager").GetComponent( typeof(SaveManager) ) as SaveManager;

		textManager = TextManager.GetInstance ();

		if (blockApp) disclaimerText.text = blockAppText;
		else disclaimerText.text = textManager.GetText ("Disclaimer");
		retryLoadErrorText.text = textManager.GetText ("LoadRetry");
		deleteLoadErrorText.text = textManager.GetText ("LoadDelete");
		saveLoadStopText.text = textManager.GetText ("LoadNewSave");
		loadingText.text = textManager.GetText ("Loading");
		explanationLoadStopText.text = textManager.GetText ("LoadFreeSpace");
		explanationLoadErrorText.text = textManager.GetText ("LoadDataCorrupted");
		pressText.text = textManager.GetText ("Press");
		toStartText.text = textManager.GetText ("ToStart");

		crossLoadErrorImage.sprite = (GameObject.Find ("LanleLiaManager").GetComponent(typeof(IconManager)) as IconManager).GetIcon ("Cross");
		circleLoadErrorImage.sprite = (GameObject.Find ("LanleLiaManager").GetComponent(typeof(IconManager)) as IconManager).GetIcon ("Circle");
		crossLoadStopImage.sprite = (GameObject.Find ("LanleLiaManager").GetComponent(typeof(IconManager)) as IconManager).GetIcon ("Cross");

		StartCoroutine (showCanvas (disclaimerCanvasGroup));
	}

	/// <summary>
	/// Waits one frame so the forced LandscapeLeft takes effect before autorotation.
	/// </summary>
	public virtual IEnumerator SetAutoritation (){
		yield return null;
		Screen.orientation = ScreenOrientation.AutoRotation;
	}

	public virtual float GetDeviceDiagonalSizeInInches()
	{
		// Screen.dpi can be 0 on some devices; the size is then unknown and taken as 0, a phone.
		if (Screen.dpi <= 0)
			return 0;
		float screenWidth = Screen.width / Screen.dpi;
		float screenHeight = Screen.height / Screen.dpi;
		// Width and height in inches by Pythagoras: 1080 by 1920 at 440 dpi give about 2.45 and
		// 4.36, a diagonal near 5.0.
		float diagonalInches = Mathf.Sqrt( Mathf.Pow (screenWidth, 2) + Mathf.Pow (screenHeight, 2) );

		Debug.Log ("Getting device inches: " + diagonalInches);

		return diagonalInches;
	}

	public virtual void Update()
	{
		// Before loading, a tap skips the logos, stops every running fade and jumps straight to
		// loading; blocked apps ignore taps.
		if (m_startStatus < StartStatus.loading && blockApp == false && Input.GetMouseButtonDown(0)) {
			time = 0;
			m_startStatus = StartStatus.loading;

			StopAllCoroutines ();

			disclaimerCanvasGroup.alpha = 0;
			santaLogoCanvasGroup.alpha = 0;
			lanleliaLogoCanvasGroup.alpha = 0;
			unityLogoCanvasGroup.alpha = 0;
			loadingCanvasGroup.alpha = 1;

			StartCoroutine (FadeLast ());
		}
			
		switch (m_startStatus) {
		case StartStatus.disclaimer:
			// The shared timer is zeroed on each state change, so every state times only its own
			// stay.
			time += Time.deltaTime;
			if (!blockApp && time > disclaimer_time) {
				time = 0;
				// logo_santa goes directly to loading, so the logo_lanlelia and logo_unity states
				// are never entered from here.
				m_startStatus = StartStatus.logo_santa;
				StartCoroutine ( switchCanvas ( disclaimerCanvasGroup, santaLogoCanvasGroup ) );
			}
			break;
		case StartStatus.logo_santa:
			time += Time.deltaTime;
			if (time > santalogo_time) {
				time = 0;
				m_startStatus = StartStatus.loading;
				StartCoroutine ( switchCanvas ( santaLogoCanvasGroup, loadingCanvasGroup ) );
				StartCoroutine (FadeLast ());
			}
			break;
		case StartStatus.logo_lanlelia:
			time += Time.deltaTime;
			if (time > lanlelialogo_time) {
				time = 0;
				m_startStatus = StartStatus.logo_unity;
				StartCoroutine ( switchCanvas ( lanleliaLogoCanvasGroup, unityLogoCanvasGroup ) );
			}
			break;
		case StartStatus.logo_unity:
			time += Time.deltaTime;
			if (time > unitylogo_time) {
				time = 0;
				m_startStatus = StartStatus.loading;
				StartCoroutine ( switchCanvas ( unityLogoCanvasGroup, loadingCanvasGroup ) );
				StartCoroutine (FadeLast ());
			}
			break;
		// Stays here until LoadingResults changes the state.
		case StartStatus.loading:
			break;
		case StartStatus.load_error:
			// Cross calls Load and circle calls Delete on the save manager; both then return to
			// the loading screen.
			if (linkToControllerManager.TriggeredCrossButton ()) {
				linkToSaveManager.Load ();
				m_startStatus = StartStatus.loading;
				StartCoroutine ( switchCanvas ( loadErrorCanvasGroup, loadingCanvasGroup ) );
			}
			else if (linkToControllerManager.TriggeredCircleButton ()) {
				linkToSaveManager.Delete ();
				m_startStatus = StartStatus.loading;
				StartCoroutine ( switchCanvas ( loadErrorCanvasGroup, loadingCanvasGroup ) );
			}
			break;
		case StartStatus.load_stop:
			if (linkToControllerManager.TriggeredCrossButton ()) {
				// Cross calls Save and returns to loading.
				linkToSaveManager.Save ();
				m_startStatus = StartStatus.loading;
				StartCoroutine ( switchCanvas ( loadStopCanvasGroup, loadingCanvasGroup ) );
			}
			break;
		case StartStatus.load_ok:
			break;
		default:
			OnScreenLog.Add ("Status not managed");
			break;
		}
	}

	/// <summary>
	/// Acts on saveMode: 1 saves and stays loading, 2 shows the finished canvas and loads the
	/// MAINMENU scene, 3 and 4 open the error and stop screens; 0 and other values change nothing.
	/// </summary>
	public virtual void LoadingResults(){
		OnScreenLog.Add ("Loading results: mode -> " + linkToSaveManager.saveMode);

		switch (linkToSaveManager.saveMode) {
		case 0:
			break;
		case 1: 
			linkToSaveManager.Save ();
			m_startStatus = StartStatus.loading;
			break;
		case 2:
			m_startStatus = StartStatus.load_ok;
			StartCoroutine ( switchCanvas ( loadingCanvasGroup, loadOkCanvasGroup ) );
			SceneManager.LoadScene ("MAINMENU");
			break;
		case 3:
			m_startStatus = StartStatus.load_error;
			StartCoroutine ( switchCanvas ( loadingCanvasGroup, loadErrorCanvasGroup ) );
			break;
		case 4:
			m_startStatus = StartStatus.load_stop;
			StartCoroutine ( switchCanvas ( loadingCanvasGroup, loadStopCanvasGroup ) );
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// The fade-out runs to its end before the fade-in starts, so a switch lasts two fade_time; a
	/// null group skips its half.
	/// </summary>
	public virtual IEnumerator switchCanvas(CanvasGroup oldOne, CanvasGroup newOne)
	{
		if (oldOne != null ) yield return StartCoroutine (hideCanvas (oldOne));
		if (newOne != null ) yield return StartCoroutine (showCanvas (newOne));
	}

	/// <summary>
	/// Input turns on at once while alpha climbs from 0; Mathf.Lerp clamps t / fade_time, so the
	/// last frame ends at exactly 1. With fade_time 1, alpha is 0.5 after half a second.
	/// </summary>
	public virtual IEnumerator showCanvas(CanvasGroup newOne)
	{
		newOne.interactable = true;
		newOne.blocksRaycasts = true;
		float t = 0;
		while (t < fade_time)
		{
			t += Time.deltaTime;
			newOne.alpha = Mathf.Lerp (0f, 1f, t / fade_time);
			yield return null;
		}
	}

	/// <summary>
	/// Input is cut before the fade, so a fading group takes no taps.
	/// </summary>
	public virtual IEnumerator hideCanvas(CanvasGroup oldOne)
	{
		oldOne.interactable = false;
		oldOne.blocksRaycasts = false;
		float t = 0;
		while (t < fade_time)
		{
			t += Time.deltaTime;
			oldOne.alpha = Mathf.Lerp (1f, 0f, t / fade_time);
			yield return null;
		}
	}

	/// <summary>
	/// Idles for one fade_time, then fades in, leaving the interaction flags untouched.
	/// </summary>
	public virtual IEnumerator showCanvasBackground(CanvasGroup newOne)
	{
		float t = 0;
		while (t < fade_time) {
			t += Time.deltaTime;
			yield return null;
		}

		t = 0;
		while (t < fade_time) {
			t += Time.deltaTime;
			newOne.alpha = Mathf.Lerp (0f, 1f, t / fade_time);
			yield return null;
		}
	}

	public virtual IEnumerator FadeLast()
	{
		// Waits one fade_time, as long as the fade-out half of a canvas switch, before asking the
		// save manager to load.
		yield return new WaitForSeconds(fade_time);

		linkToSaveManager.Load ();

	}

	public virtual void Main () {}
}
