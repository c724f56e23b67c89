/*
 * Runs the credits scene. Awake shows the object only when the static showCredits flag is set.
 * Start loads the localized credits, waits for ScrollCredits, then returns to the main menu.
 * ScrollCredits moves the canvas upward while RepeatFadeBG keeps launching FadeBG, which fades a
 * random card in and out behind the text. A tap reveals the skip toggle, which speeds up
 * scrolling. Update and ScrollCredits share the holdCredits flag.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using LanleLia.Controller;
using LanleLia.Text;


[System.Serializable]
public class Credits : MonoBehaviour {

	public TextMeshProUGUI Background_hintLabel;
	public TextMeshProUGUI creditsText;	
	public RectTransform canvasCredits;
	public RectTransform backButton;
	
	private ControllerManager linkToControllerManager;
	private WoAInput linkToWoaInput;
	
	
	private TextManager textmanager;
	
	public static bool showCredits = false;
	public bool debugCredits=false;
	public UnityEngine.UI.Toggle skipToggle;


	public Renderer BGgfx;
	public Texture2D[] cards;

	
	private bool holdCredits = false;
	
	public FMODUnity.StudioEventEmitter creditsTheme;
	
	public float scrollT = 0.0f;
	public float scrollSpeed = 0.6f;
	public int scrollSpeedFast = 5;
	float scaleX;
	public virtual void Awake ()
	{
		// In the editor on debug builds, debugCredits can force the scene to show even when
		// showCredits was never set.
		if(showCredits==false && Debug.isDebugBuild && Application.isEditor) showCredits=debugCredits;
		gameObject.SetActive(showCredits);
		if (splash.iPhoneX)
		    backButton.anchoredPosition = new Vector2(backButton.anchoredPosition.x, -120);
	}

	// Use this for initialization
	public virtual IEnumerator Start () {
		
		GameObject lanleLiaManager = GameObject.Find("LanleLiaManager");
		linkToControllerManager = (ControllerManager)lanleLiaManager.GetComponent(typeof(ControllerManager));
		linkToWoaInput = (WoAInput)lanleLiaManager.GetComponent(typeof(WoAInput));
		
		textmanager=TextManager.GetInstance();
		if (textmanager.needSpecialFont())
		{
			ChangeFont[] components = GetComponentsInChildren<ChangeFont>(true);
			foreach( ChangeFont component in components) 
			{ component.ChangeFontToArial();}
		}

		creditsText.text=textmanager.GetCredits();

		scaleX = BGgfx.transform.localScale.x;
		// Start continues only after ScrollCredits, including its final hold, has finished; then
		// it resets the menu status and loads the main menu asynchronously.
		yield return StartCoroutine(ScrollCredits());
		MainMenuManager.m_menuStatus = MenuStatus.mainmenu;
		
		UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MAINMENU");
	}
	
	public virtual void Update () 
	{
		
		// While holdCredits is true the end hold is running, so taps don't reveal the skip toggle
		// then.
		if (!holdCredits)
			if(Input.GetMouseButtonUp(0))
				skipToggle.gameObject.SetActive(true);
	}
	
	
	
	public virtual void BackToMenu ()
	{
		MainMenuManager.m_menuStatus = MenuStatus.mainmenu;
		skipToggle.gameObject.SetActive(false);
		UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MAINMENU");
	}
	
	
	public virtual IEnumerator ScrollCredits()
	{
		// holdCredits starts false, so this wait is skipped on a normal entry; it loops only if
		// the flag is already set, until accelerate is released.
		while (holdCredits)
		{
			if (linkToWoaInput.ReleasedAccelerate())
				holdCredits = false;
			yield return null;
		}
		Background_hintLabel.text = textmanager.GetText("Credits");
		StartCoroutine("RepeatFadeBG");
	 	creditsTheme.Play();
	 	creditsTheme.SetTimelinePosition(3000);
		float maxT = 60.0f; 
		float startY = canvasCredits.anchoredPosition.y;
		
		int numLines = creditsText.text.Split("\n"[0]).Length;
		
		// Scroll length scales with the line count: with 40 lines, maxT is 40 and the canvas moves
		// from startY to 40*52 = 2080. At scrollSpeed 0.6, one pass takes about 67 seconds.
		maxT=numLines;
		float maxLerp = maxT*52;

		while (scrollT < maxT)
		{
			scrollT += Time.deltaTime * scrollSpeed;
			
			// Skipping adds scrollSpeedFast per second on top of the normal speed, but only once
			// scrollT passes 1 (about 1.7 seconds at speed 0.6).
			if (skipToggle.isOn)
				if (scrollT > 1.0f)
					scrollT += scrollSpeedFast* Time.deltaTime;
			
			canvasCredits.anchoredPosition = new Vector2(canvasCredits.anchoredPosition.x, Mathf.Lerp(startY, maxLerp  , scrollT / maxT));
			yield return null;
		}
		
		//wait for max seconds one more time
		holdCredits = true;
		scrollT = 0;
		// After scrolling, the hold ends on an accelerate press or after 3 seconds, whichever
		// comes first; scrollT is reused as that timer.
		while (holdCredits)
		{
            //wait for accelerate to continue
            if (linkToWoaInput.TriggeredAccelerate())
				holdCredits = false;
                                // wait for 3 secs max
			scrollT += Time.deltaTime;
			if (scrollT > 3)
				holdCredits = false;
			yield return null;
		}
	}

	
	public virtual IEnumerator RepeatFadeBG()
	{
		 float frequency=18;
		 // Starting t at frequency-6 makes the first fade begin about 6 seconds in. After that a
		 // new FadeBG starts every 18 seconds, and since each lasts 15 they don't overlap.
		 float t = frequency-6;
		 while(true)
		 {
			t += Time.deltaTime;
			if (t > frequency)
			{
				t = 0;
				StartCoroutine(FadeBG());
			}
			yield return null;
		 }
	}

	public virtual IEnumerator FadeBG()
	{
		float t = 0;
		float duration = 15f;
		float fadeTime = 2f;
		float maxOpacity = 0.3f;
		int i=Random.Range(0,cards.Length);
		
		// The card's y follows -scrollT. x is randomized in a narrower range, with z pushed to
		// 600, when splash.fixPortrait is set.
		BGgfx.transform.position=new Vector3(BGgfx.transform.position.x,-scrollT,BGgfx.transform.position.z);
		if(splash.fixPortrait)
		{
			BGgfx.transform.position=new Vector3(Random.Range(-15f,15f),BGgfx.transform.position.y,600);
		}
		else
		{
			BGgfx.transform.position=new Vector3(Random.Range(-150f,150f),BGgfx.transform.position.y,0);			
		}
		// Mirroring through a negative x scale is allowed only for card indices above 5, with even
		// odds; scaleX from Start restores the normal orientation.
		if(Random.value > 0.5f && i >5)
			BGgfx.transform.localScale = new Vector3(-scaleX, BGgfx.transform.localScale.y, BGgfx.transform.localScale.z);
		else 
			BGgfx.transform.localScale = new Vector3(scaleX, BGgfx.transform.localScale.y, BGgfx.transform.localScale.z);

		BGgfx.material.SetTexture("_DetailAlbedoMap", cards[i]);
		Color mainColor = new Color(Random.Range(0.5f,1f), Random.Range(0.5f,1f), Random.Range(0.5f,1f));
		mainColor.a = 0;
		while (t < duration)
		{
			t += Time.deltaTime;
			if (t < fadeTime) mainColor.a = t / fadeTime * maxOpacity;
			// Alpha ramps from 0 to maxOpacity over the first fadeTime and back down over the
			// last; in between it holds the last ramp value. At t = 14 of 15, alpha is (1 -
			// (14-13)/2) * 0.3 = 0.15.
			if (t > duration - fadeTime) mainColor.a = (1 - (t - (duration - fadeTime))/fadeTime) * maxOpacity;
			BGgfx.material.color = mainColor;
			yield return null;
		}
	}
}
