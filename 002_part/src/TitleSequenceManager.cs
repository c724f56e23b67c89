/*
 * Plays the opening credits. It starts the theme partway in and fades it up, then DoTitleSequence
 * shows one card per charsProperties entry, reusing a single instantiated character animation and
 * alternating mirrored sides. For each card it starts FadeTitle and FadeBG, which read the shared
 * currentAnim.duration and charFadeTime to fade and scroll the caption and background. After the
 * last entry it fades audio and screen together, then loads the Rome level. Awake hides the object
 * unless showTitles is set, and the skip toggle speeds everything up through Time.timeScale.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

[System.Serializable]
public class TitleSequenceManager : MonoBehaviour {
	
	public FMODUnity.StudioEventEmitter openingTheme;
	/// <summary>
	/// Multiplied by 1000 because SetTimelinePosition takes milliseconds, so 53 seeks to 53000.
	/// </summary>
	public int startSecond = 53;
	public float waitTime = 3;

	LanleLia.Text.TextManager textmanager;
	public GameObject character;
	public UIFadeInOut fadeOut;
	public Texture2D[] BGS;
	public Renderer BG;
	public float BGfade = 0.3f;
	/// <summary>
	/// Entries 0 to 9 are captioned character cards; any entry from index 10 on is shown as the
	/// final logo card.
	/// </summary>
	public CHARPROPERTIES[] charsProperties = new CHARPROPERTIES[10];
	public TMPro.TextMeshProUGUI openingCreditsText;
	public float textVertScrollSpeed = 3;
	[HideInInspector]
	public float textPosY;
	public float charDuration = 1;
	public float charFadeTime = 1;
	public float logoDuration = 5;
	public float finalFadeDuration = 4;
	
	public GameObject currentChar;
	public titleSeqAnimation currentAnim;
	static public bool showTitles = false;
	public bool debugTitles = true;

	public Toggle skipToggle;
	public float pauseTime = 0.5f;
	public float charPositionX = 200;
	public float charLocalScaleX = 480;
	public float charLocalScaleY = 270;

	public float timeScaleFFW = 3f;

	public virtual void Awake() {
		// In editor debug builds, debugTitles can switch the sequence on when nothing else has set
		// showTitles.
		if(!showTitles && Debug.isDebugBuild && Application.isEditor)
			showTitles = debugTitles;

		// Deactivating here stops Start from running, so no music or sequence begins.
		this.gameObject.SetActive(showTitles);
	}

	public virtual void Start() {
		if(openingTheme)
		{
			openingTheme.Play();
			openingTheme.SetTimelinePosition(startSecond*1000);
			StartCoroutine(FadeAudio(false, 1));
		}

		textmanager = LanleLia.Text.TextManager.GetInstance();

		openingCreditsText.text = string.Empty;
		// The background starts fully transparent until FadeBG raises its alpha.
		Color mainColor = BG.material.color;
		mainColor.a = 0;
		BG.material.color = mainColor;
		textPosY = openingCreditsText.rectTransform.position.y;

		if (textmanager.needSpecialFont())
		{
			// Passing true also reaches inactive children, so hidden text gets the replacement
			// font too.
			ChangeFont[] traverser = this.GetComponentsInChildren<ChangeFont>(true);
			for ( int i = 0; i < traverser.Length; i++ ) {
				traverser[i].ChangeFontToArial();
			}
		}

		StartCoroutine(DoTitleSequence());
	}

	public virtual IEnumerator DoTitleSequence() { 
		
		yield return new WaitForSeconds(waitTime);

		currentChar = Instantiate(character, new Vector3(charPositionX, 0, 0), Quaternion.identity);
		currentChar.transform.parent = this.transform;
		currentAnim = currentChar.GetComponent<titleSeqAnimation>();

		// pauseTime is zeroed so the first card appears with no pause, then restored after the
		// first pass.
		float savePauseTime = pauseTime;
		pauseTime = 0;
		bool right = true;

		for (int i = 0; i < charsProperties.Length; i++){

			// These values are recomputed every card and overwrite the inspector values. Portrait
			// halves the scale, 480x270 becoming 240x135.
			if (splash.fixPortrait)
			{				
				charPositionX = 0;
				charLocalScaleX = 480/2;
				charLocalScaleY = 270/2;
			}
			else
			{				
				charPositionX = 0;
				charLocalScaleX = 480;
				charLocalScaleY = 270;
			}

			if(pauseTime > 0)
				yield return new WaitForSeconds(pauseTime);

			pauseTime = savePauseTime;

			if(i<10){
				if(right){
					currentChar.transform.localScale = new Vector3(charLocalScaleX,charLocalScaleY,1);
					Vector3 v = currentChar.transform.position;
					v.x = charPositionX;
					currentChar.transform.position = v;
				}
				else{
					// A negative X scale mirrors the character for left-side cards.
					currentChar.transform.localScale = new Vector3(-charLocalScaleX,charLocalScaleY,1);
					Vector3 v = currentChar.transform.position;
					v.x = -charPositionX;
					currentChar.transform.position = v;
				}
			}

			else{
				currentChar.transform.localScale = new Vector3(charLocalScaleX,charLocalScaleY,1);
				Vector3 v = currentChar.transform.position;
				v.x = 0;
				currentChar.transform.position = v;
			}

			currentAnim.maskTexture = charsProperties[i].maskTexture;
			currentAnim.occlTexture = charsProperties[i].occlTexture;
			currentAnim.emisTexture = charsProperties[i].emisTexture;
			currentAnim.BGTexture 	= 	charsProperties[i].BGTexture;

			// The tenth card runs 2 seconds longer, so a charDuration of 1 gives 3. Logo cards use
			// logoDuration and skip the animation's own fade-out.
			if(i<9)
			{
				currentAnim.duration 	= charDuration;
			}
			else if(i==9)
			{
				currentAnim.duration 	= charDuration + 2;
			}
			else
			{
				currentAnim.duration 	= logoDuration;
				currentAnim.fadeout		= false;
			}

			currentAnim.fadeTime 	= charFadeTime;
			currentAnim.Initialize();

			if(i<10)
				StartCoroutine(FadeTitle(right,i));

			StartCoroutine(FadeBG(i));

			// The logo card waits only duration minus finalFadeDuration, so the final fade
			// overlaps it. With 5 and 4, the wait is 1 second.
			if(i < 10) 
				yield return new WaitForSeconds(currentAnim.duration);
			else
				yield return new WaitForSeconds(currentAnim.duration - finalFadeDuration);

			right = !right;

		}

		if(openingTheme)
			StartCoroutine(FadeAudio(true, finalFadeDuration-1));

		if(fadeOut)
		{
			fadeOut.FadeOut();
			yield return new WaitForSeconds(finalFadeDuration);
			
			LoadingAnim loadingAnim = FindObjectOfType(typeof(LoadingAnim)) as LoadingAnim;
			if(loadingAnim)
				loadingAnim.StartLoadingAnim(true);

			MissionManager.showPostcard = false;
			MissionManager.selectedScene	= 1;
			
			// Resets any fast-forward from SkipIntro before the next scene loads.
			Time.timeScale = 1;
			SceneManager.LoadSceneAsync("LEVEL_ROMA");
		}
	}

	public virtual IEnumerator FadeTitle(bool right,int i){    		
		if (splash.fixPortrait)
			openingCreditsText.rectTransform.sizeDelta = new Vector2 (350, 400);
		else
			openingCreditsText.rectTransform.sizeDelta = new Vector2 (800, 400);
		
		float t = 0;

		Color mainColor = openingCreditsText.color;
		mainColor.a = 0;
		// An empty titString keeps the previous caption and position, but it still fades and
		// scrolls.
		if(charsProperties[i].titString != string.Empty)
		{
			// The localized text is uppercased, and the name goes on its own line, larger and
			// bold.
			openingCreditsText.text = textmanager.GetText(charsProperties[i].titString).ToUpper()+ "\n<size=+18><b>"+charsProperties[i].titName+"</b></size>";
			openingCreditsText.text = openingCreditsText.text.Replace("<br>","\n");
			Vector3 v = openingCreditsText.rectTransform.position;
			v.y = textPosY;
			openingCreditsText.rectTransform.position = v;
			
			if (right)
				openingCreditsText.alignment = TMPro.TextAlignmentOptions.Left;
			else
				openingCreditsText.alignment = TMPro.TextAlignmentOptions.Right;
		}

	    // Alpha rises over the first charFadeTime and falls over the last. With duration 3 and
	    // fade 1, t=2.5 gives 1-(2.5-2)/1=0.5.
	    while (t < currentAnim.duration) { 
	        t += Time.deltaTime;
			if(t < charFadeTime)
				mainColor.a = t/charFadeTime;
			openingCreditsText.rectTransform.position = new Vector3(openingCreditsText.rectTransform.position.x,openingCreditsText.rectTransform.position.y - Time.deltaTime * textVertScrollSpeed,openingCreditsText.rectTransform.position.z);

			if(t > (currentAnim.duration - charFadeTime))
				mainColor.a = 1 - (t-(currentAnim.duration - charFadeTime))/charFadeTime;
			
			openingCreditsText.color = mainColor;

	      	yield return null; 
	    } 
	}

	public virtual IEnumerator FadeBG(int i){    		
		float t = 0;

		// BGS is indexed in step with charsProperties, so it needs at least as many entries.
		BG.material.SetTexture("_MainTex", BGS[i]);

		// Each card gets a random light tint, with every channel between 0.5 and 1.
		Color mainColor = new Color(Random.Range(0.5f,1f), Random.Range(0.5f,1f),Random.Range(0.5f,1f));
		mainColor.a = 0;
		float offset = 0;
		BG.material.SetTextureOffset("_MainTex", new Vector2(0,0));	

	    while (t < currentAnim.duration) 
		{ 
	        t += Time.deltaTime;
			if(t < charFadeTime)
				mainColor.a = (t/charFadeTime)*BGfade;
				// This line is outside the if, so the offset grows every frame by 0.01 per second
				// of scaled time.
				offset 	+= Time.deltaTime/100;
			BG.material.SetTextureOffset("_MainTex", new Vector2(offset,0));										
			if(t > (currentAnim.duration - charFadeTime))
				mainColor.a = (1 - (t-(currentAnim.duration - charFadeTime))/charFadeTime)*BGfade;

			BG.material.color = mainColor;
	      	yield return null; 
	    } 
	}

	public virtual IEnumerator FadeAudio(bool outF, float ffDuration){    								
	    float t = 0;

	    while (t < ffDuration) { 
	        t += Time.deltaTime;
			// fadeVal goes from 1 to 0; fading in flips it to 0 to 1. With ffDuration 3 and t=1.5
			// it is 0.5.
			float fadeVal = (ffDuration-t)/ffDuration;
			if (!outF)
				fadeVal = 1 - fadeVal;
			if(t < finalFadeDuration)
				openingTheme.SetParameter("volume",fadeVal);
	      	yield return null; 
	    } 
	}

	public virtual void Update() {
		// Any left-click release reveals the skip toggle, if one is assigned.
		if (Input.GetMouseButtonUp(0) && skipToggle) {
			skipToggle.gameObject.SetActive (true);
		}
	}

	public virtual void SkipIntro(){
		if (skipToggle.isOn == true) {			
			// Time.timeScale speeds up WaitForSeconds and every deltaTime-driven fade, by 3 with
			// the default setting.
			Time.timeScale = timeScaleFFW;
		} else {			
			Time.timeScale = 1;
		}
	}
}
