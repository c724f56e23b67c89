/*
 * Runs the end-of-game screen. Awake shows or hides it from the static showEnding flag. Start only
 * runs once the object is active; it records the reached ending in SaveMap, tallies completed
 * endings, unlocks cars and trophies, saves, and refreshes the achievement icons. The endings
 * table filled in Start is read by GetHint and its three per-route helpers to pick one hint, so
 * GetHint must run after that loop. The hint and the play-again button are revealed later by
 * fade-in coroutines, and PlayAgain returns to the main menu.
 */
using System;
using System.Collections;
using LanleLia.Online.Trophy;
using LanleLia.Save;
using LanleLia.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[System.Serializable]
public class EndingScreen : MonoBehaviour
{
	public TextMeshProUGUI endingText;

	public TextMeshProUGUI hintText;

	public TextMeshProUGUI playAgainText;

	public GameObject[] achievementsObj;

	public int debugTime;

	public int debugEnding;

	public float showHintAfter;

	public float showButtonAfter;

	public float fadeInTime;

	private LanleLia.Controller.ControllerManager linkToControllerManager;

	private WoAInput linkToWoaInput;

	private TextManager textmanager;

	private TrophyManager trophyManager;

	/// <summary>
	/// Letters shown in ENDING_X, indexed by ending number; index 0 serves an ending number of
	/// zero.
	/// </summary>
	private string[] ending;

	private int completedEndings;

	[System.NonSerialized]
	public static bool showEnding;

	public bool debugShowEnding;

	/// <summary>
	/// Indexed 1..ENDINGS_NUM by ending number; slot 0 is never filled and stays false.
	/// </summary>
	private bool[] endings;

	public EndingScreen()
	{
		debugTime = -1;
		debugEnding = -1;
		showHintAfter = 2f;
		showButtonAfter = 4f;
		fadeInTime = 0.5f;
		ending = new string[]
		{
			"DEBUG",
			"A",
			"B",
			"C",
			"D",
			"E",
			"F",
			"G",
			"H",
			"I",
			"J",
			"K",
			"L",
			"M",
			"N",
			"O",
			"P"
		};
	}

	static EndingScreen()
	{
	}

	public virtual void Awake()
	{
		// In editor debug sessions the inspector flag can force the screen on; it never turns off
		// a showEnding that is already set.
		if (!showEnding && Debug.isDebugBuild && Application.isEditor)
			showEnding = debugShowEnding;
		// Deactivating here also keeps Unity from calling Start until the object is activated.
		gameObject.SetActive(showEnding);
		GameObject postcardBackground = GameObject.Find("PostcardBackground");
		// The postcard background's fade is switched off and its group made fully transparent
		// while this screen is up.
		if (postcardBackground)
		{
			CanvasFadeInOut canvasFadeInOut = (CanvasFadeInOut)postcardBackground.GetComponent(typeof(CanvasFadeInOut));
			canvasFadeInOut.enabled = false;
			CanvasGroup canvasGroup = (CanvasGroup)postcardBackground.GetComponent(typeof(CanvasGroup));
			canvasGroup.alpha = 0f;
		}
	}

	public virtual void ShowAchievements()
	{
		int unlockedCount = 0;
		// Shows or hides one object per achievement key 0..24, so achievementsObj needs at least
		// 25 entries; key 0 is counted when set, but its object is never switched on.
		for (int i = 0; i < 25; i++)
			if (SaveMap.GetBool("achievement" + i))
			{
				unlockedCount++;
				if (i != 0)
					achievementsObj[i].SetActive(true);
			}
			else
				achievementsObj[i].SetActive(false);
		if (unlockedCount == 24)
			trophyManager.UnlockTrophy(0);
	}

	public virtual void Start()
	{
		SaveMap.SetBool("SAVE_isPresent", false);
		// Requires a LanleLiaManager object in the scene; without it the GetComponent calls below
		// throw.
		GameObject lanleLiaManager = GameObject.Find("LanleLiaManager");
		linkToControllerManager = (LanleLia.Controller.ControllerManager)lanleLiaManager.GetComponent(typeof(LanleLia.Controller.ControllerManager));
		linkToWoaInput = (WoAInput)lanleLiaManager.GetComponent(typeof(WoAInput));
		trophyManager = (TrophyManager)lanleLiaManager.GetComponent("TrophyManager");
		textmanager = TextManager.GetInstance();
		// Languages needing a special font switch every ChangeFont in the children, inactive ones
		// included, to Arial.
		if (textmanager.needSpecialFont())
		{
			foreach (ChangeFont changeFont in GetComponentsInChildren<ChangeFont>(true))
				changeFont.ChangeFontToArial();
		}
		if (Options.audioIsOff)
			AudioListener.pause = true;
		else
			AudioListener.pause = false;
		float completionTime = 0f;
		// A negative debugTime means use the real completion time; a debug time is honoured only
		// in debug builds, otherwise completionTime stays 0.
		if (debugTime < 0)
			completionTime = Mathf.Floor(MissionManager.completionTime);
		else if (Debug.isDebugBuild)
			completionTime = debugTime;
		// Example: 754 s gives minutes "12" and seconds "34", logged as 12:34.
		string minutes = Mathf.Floor(completionTime / 60f).ToString("00");
		string seconds = (completionTime % 60f).ToString("00");
		Debug.Log("COMPLETION TIME " + minutes + ":" + seconds);
		int endingNumber = 0;
		// Same scheme as debugTime: a non-negative debugEnding applies only in debug builds,
		// otherwise ending 0 is used.
		if (debugEnding < 0)
			endingNumber = MissionManager.selectedEnding;
		else if (Debug.isDebugBuild)
			endingNumber = debugEnding;
		endings = new bool[MissionManager.ENDINGS_NUM + 1];
		// The current ending is stored before the loop so that it is counted in completedEndings.
		SaveMap.SetInt("ending" + endingNumber, 1);
		for (int j = 1; j < MissionManager.ENDINGS_NUM + 1; j++)
		{
			endings[j] = SaveMap.GetInt("ending" + j, 0) == 1;
			if (endings[j])
				completedEndings++;
		}
		SaveMap.SetInt("completedEndings", completedEndings);
		// endingNumber must be within 0..16 to index the letter table.
		endingText.text = textmanager.GetText("ENDING_X").Replace("[xxx]", ending[endingNumber]);
		hintText.gameObject.SetActive(false);
		// The hint is set up only while some ending is still missing; once all are done it stays
		// inactive.
		if (completedEndings < MissionManager.ENDINGS_NUM)
		{
			hintText.text = GetHint();
			StartCoroutine(SetVisibleIn(hintText.gameObject, showHintAfter, hintText, fadeInTime));
		}
		playAgainText.text = textmanager.GetText("PLAY_AGAIN");
		// The button's parent is hidden now and faded in through its Image after showButtonAfter
		// seconds.
		playAgainText.transform.parent.gameObject.SetActive(false);
		StartCoroutine(SetVisibleIn(playAgainText.transform.parent.gameObject, showButtonAfter, (Image)playAgainText.transform.parent.gameObject.GetComponent(typeof(Image)), fadeInTime));
		// Any car other than index 12 is marked unlocked and remembered as the last one used.
		if (SelectCar.selectedCar != 12)
		{
			SaveMap.SetString(Enum.GetName(typeof(CARS), SelectCar.selectedCar), "unlocked");
			SaveMap.SetInt("LastUsedCar", SelectCar.selectedCar);
		}
		trophyManager.UnlockTrophy(1);
		// Per-ending trophy ids are offset by one: ending 3 unlocks trophy 4.
		trophyManager.UnlockTrophy(endingNumber + 1);
		if (completedEndings == MissionManager.ENDINGS_NUM)
			trophyManager.UnlockTrophy(21);
		// Runs after the car record above, so ten or more endings make 12 the last-used car
		// whichever car was driven.
		if (completedEndings >= 10)
		{
			trophyManager.UnlockTrophy(18);
			SaveMap.SetString("Police", "unlocked");
			SaveMap.SetInt("LastUsedCar", 12);
		}
		// Counts unlocked cars by enum name for values 0..12; all 13 unlocked grants trophy 19.
		int unlockedCars = 0;
		for (int j = 0; j < 13; j++)
			if (SaveMap.GetString(Enum.GetName(typeof(CARS), j), "locked") == "unlocked")
				unlockedCars++;
		if (unlockedCars == 13)
			trophyManager.UnlockTrophy(19);
		if (car.notGameAchievement)
			trophyManager.UnlockTrophy(22);
		if (dialogueSystem.silentSageAchievement)
			trophyManager.UnlockTrophy(23);
		// Whole minutes under ten qualify: 599 s gives 9 and unlocks, 600 s gives 10 and does not.
		if (!(Mathf.Floor(completionTime / 60f) >= 10f))
		{
			Debug.Log("game finished in " + Mathf.Floor(completionTime / 60f) + " min");
			trophyManager.UnlockTrophy(24);
		}
		// Progress is saved before the achievement icons are refreshed.
		lanleLiaManager.GetComponent<SaveManager>().Save();
		ShowAchievements();
	}

	/// <summary>
	/// Checks unreached places first, then routes whose five endings are all missing. Only then
	/// does it ask the helper for the selected ending's route, falling through the other two routes
	/// in turn. Returns an empty string when no rule applies.
	/// </summary>
	public virtual string GetHint()
	{
		string text = string.Empty;
		if (!SaveMap.GetBool("reachedPiombino", false))
			text = textmanager.GetText("ENDGAME_HINT_PIOMBINO");
		else if (!SaveMap.GetBool("reachedBracciano", false))
			text = textmanager.GetText("ENDGAME_HINT_BRACCIANO");
		else if (!SaveMap.GetBool("reachedCivitavecchia", false))
			text = textmanager.GetText("ENDGAME_HINT_CIVITAVECCHIA");
		else if (!SaveMap.GetBool("reachedSiena", false))
			text = textmanager.GetText("ENDGAME_HINT_SIENA");
		else if (SaveMap.GetBool("reachedCivitavecchia", false) && !endings[5] && !endings[6] && !endings[7] && !endings[12] && !endings[13])
			text = textmanager.GetText("ENDGAME_HINT_ANGELO");
		else if (SaveMap.GetBool("reachedSiena", false) && !endings[8] && !endings[9] && !endings[10] && !endings[15] && !endings[16])
			text = textmanager.GetText("ENDGAME_HINT_EDOARDO");
		if (text == string.Empty)
		{
			// Example: after ending 6, if Angelo's helper is empty, Edoardo's and then Olga's are
			// tried.
			switch (MissionManager.selectedEnding)
			{
			case 1:
			case 2:
			case 3:
			case 4:
			case 11:
			case 14:
				text = GetHintOlga();
				if (text == string.Empty)
					text = GetHintAngelo();
				if (text == string.Empty)
					text = GetHintEdoardo();
				break;
			case 5:
			case 6:
			case 7:
			case 12:
			case 13:
				text = GetHintAngelo();
				if (text == string.Empty)
					text = GetHintEdoardo();
				if (text == string.Empty)
					text = GetHintOlga();
				break;
			case 8:
			case 9:
			case 10:
			case 15:
			case 16:
				text = GetHintEdoardo();
				if (text == string.Empty)
					text = GetHintOlga();
				if (text == string.Empty)
					text = GetHintAngelo();
				break;
			}
		}
		return text;
	}

	/// <summary>
	/// Each route helper returns the first matching hint from the endings table, or an empty
	/// string.
	/// </summary>
	public virtual string GetHintOlga()
	{
		string result = string.Empty;
		if ((endings[2] || endings[11]) && !endings[1])
			result = textmanager.GetText("ENDGAME_HINT_K");
		else if (endings[1] && !endings[2] && !endings[11])
			result = textmanager.GetText("ENDGAME_HINT_J");
		else if (endings[2] && !endings[11])
			result = textmanager.GetText("ENDGAME_HINT_B");
		else if (endings[4] && !endings[3])
			result = textmanager.GetText("ENDGAME_HINT_N");
		else if (endings[3] && endings[4] && !endings[14])
			result = textmanager.GetText("ENDGAME_HINT_H");
		return result;
	}

	public virtual string GetHintAngelo()
	{
		string result = string.Empty;
		if (endings[5] && !endings[12])
			result = textmanager.GetText("ENDGAME_HINT_E");
		else if ((endings[5] || endings[12]) && !endings[6])
			result = textmanager.GetText("ENDGAME_HINT_L");
		else if ((endings[5] || endings[6] || endings[12]) && !endings[7] && !endings[13])
			result = textmanager.GetText("ENDGAME_HINT_M");
		else if (endings[7] && !endings[13])
			result = textmanager.GetText("ENDGAME_HINT_G");
		return result;
	}

	public virtual string GetHintEdoardo()
	{
		string result = string.Empty;
		if ((endings[9] || endings[15] || endings[16]) && !endings[8])
			result = textmanager.GetText("ENDGAME_HINT_I");
		else if ((endings[9] || endings[8] || endings[16]) && !endings[15])
			result = textmanager.GetText("ENDGAME_HINT_H");
		else if ((endings[9] || endings[8] || endings[15]) && !endings[16])
			result = textmanager.GetText("ENDGAME_HINT_O");
		else if (SaveMap.GetBool("reachedSiena", false) && !endings[10])
			result = textmanager.GetText("ENDGAME_HINT_P");
		return result;
	}

	/// <summary>
	/// Alpha bounces between 0 and 1, one second each way as Time.time advances; it has to be
	/// called every frame.
	/// </summary>
	public virtual void FadeText()
	{
		Color color = endingText.color;
		color.a = Mathf.PingPong(Time.time, 1f);
		endingText.color = color;
	}

	/// <summary>
	/// Alpha is zeroed before the wait so the object is transparent when activated, then rises by
	/// deltaTime/fadeTime each frame. With fadeTime 0.5 at 60 fps each step adds about 0.033,
	/// reaching 1 after about 30 frames.
	/// </summary>
	public virtual IEnumerator SetVisibleIn(GameObject go, float wait, TextMeshProUGUI text, float fadeTime)
	{
		Color color = text.color;
		color.a = 0f;
		text.color = color;
		yield return new WaitForSeconds(wait);
		go.SetActive(true);
		while (text.color.a < 1f)
		{
			float alpha = text.color.a + Time.deltaTime / fadeTime;
			Color faded = text.color;
			faded.a = alpha;
			text.color = faded;
			yield return null;
		}
	}

	/// <summary>
	/// Same fade for any Graphic; used for the play-again button's Image.
	/// </summary>
	public virtual IEnumerator SetVisibleIn(GameObject go, float wait, Graphic graphic, float fadeTime)
	{
		Color color = graphic.color;
		color.a = 0f;
		graphic.color = color;
		yield return new WaitForSeconds(wait);
		go.SetActive(true);
		while (graphic.color.a < 1f)
		{
			float alpha = graphic.color.a + Time.deltaTime / fadeTime;
			Color faded = graphic.color;
			faded.a = alpha;
			graphic.color = faded;
			yield return null;
		}
	}

	public virtual void PlayAgain()
	{
		// Set before loading so the main menu reads startgame once it loads.
		MainMenuManager.m_menuStatus = MenuStatus.startgame;
		SceneManager.LoadSceneAsync("MAINMENU");
	}

	public virtual void Main()
	{
	}
}
