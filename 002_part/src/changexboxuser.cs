/*
 * Drives a loading screen. Start caches the save and controller managers and fills three labels
 * with localized text. FadeLast waits fade_time seconds, then asks the save manager to load.
 * LoadingResults opens the main menu only when saveMode is 2 and otherwise logs on screen. The
 * canvas coroutines fade CanvasGroups over fade_time.
 */
using UnityEngine;
using System.Collections;

using LanleLia.Controller;
using LanleLia.Save;
using LanleLia.Text;
using LanleLia.Utility;
using TMPro;


[System.Serializable]
public class changexboxuser : MonoBehaviour {

	public ChangeUserStatus m_startStatus;
	public float fade_time = 1;
	public CanvasGroup backgroundCanvasGroup;
	public CanvasGroup loadingCanvasGroup;
	public TextMeshProUGUI loadingText;
	public CanvasGroup pressACanvasGroup;
	public TextMeshProUGUI pressText;
	public TextMeshProUGUI toStartText;

	private float time ;

	private TextManager textManager;
	
	private ControllerManager linkToControllerManager;
	private SaveManager linkToSaveManager;

			// Use this for initialization
	public virtual void Start () {
		linkToControllerManager = (ControllerManager)GameObject.Find("LanleLiaManager").GetComponent(typeof(ControllerManager));
		linkToSaveManager = (SaveManager)GameObject.Find("LanleLiaManager").GetComponent(typeof(SaveManager));
		
		textManager = TextManager.GetInstance();

		loadingText.text = textManager.GetText("Loading");
		pressText.text = textManager.GetText("Press");
		toStartText.text = textManager.GetText("ToStart");
	}
	
			// Update is called once per frame
	public virtual void Update () 
	{
		if( m_startStatus == ChangeUserStatus.loading )
		{
			
		}
	}
	
	public virtual void LoadingResults() 
	{
                		// Debug
		OnScreenLog.Add("Loading results: mode -> " + linkToSaveManager.saveMode);

		if(linkToSaveManager.saveMode == 2)
		{
			Application.LoadLevel("MAINMENU");
		}
		else
		{
                    // Errore di salvataggio
			OnScreenLog.Add("Errore di salvataggio");
		}
	}
	
	

	
	public virtual IEnumerator switchCanvas(CanvasGroup oldOne, CanvasGroup newOne) 
	{
		if (oldOne != null) {
			// Each fade is awaited, so the new canvas starts appearing only after the old one is
			// fully hidden; a null argument skips its half.
			yield return StartCoroutine( hideCanvas(oldOne) );
		}
		if (newOne != null) {
			yield return StartCoroutine( showCanvas(newOne) );
		}
	}

	public virtual IEnumerator showCanvas(CanvasGroup newOne) 
	{

		// Input is enabled before the fade starts, so the canvas takes clicks while still partly
		// transparent; hideCanvas cuts input first instead.
		newOne.interactable = true;
		newOne.blocksRaycasts = true;
		float t = 0;
		while (t < fade_time) 
		{
			t += Time.deltaTime;
			// t can overshoot fade_time on the last frame, but Lerp clamps t/fade_time to 1, so
			// alpha ends exactly at 1.
			newOne.alpha = Mathf.Lerp(0f, 1f, t / fade_time);
			yield return null;
		}
	}

	public virtual IEnumerator hideCanvas(CanvasGroup oldOne) 
	{
		oldOne.interactable = false;
		oldOne.blocksRaycasts = false;
		float t = 0;
		while (t < fade_time) 
		{
			t += Time.deltaTime;
			oldOne.alpha = Mathf.Lerp(1f, 0f, t / fade_time);
			yield return null;
		}
	}

	public virtual IEnumerator showCanvasBackground(CanvasGroup newOne) 
	{

		
		// The first loop only waits, so with the default fade_time of 1 the background starts
		// appearing after 1 second and is fully visible after 2.
		float t = 0;
		while (t < fade_time) 
		{
			t += Time.deltaTime;
			yield return null;
		}
		t = 0;
		while (t < fade_time) 
		{
			t += Time.deltaTime;
			newOne.alpha = Mathf.Lerp(0f, 1f, t / fade_time);
			yield return null;
		}
		
	}
	
	public virtual IEnumerator FadeLast()
	{
		yield return new WaitForSeconds(fade_time);
		linkToSaveManager.Load();
	}
	
}
