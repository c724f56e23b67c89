/*
 * Runs one encyclopedia overlay that survives scene loads: the first instance keeps itself, and
 * later copies destroy themselves. Awake reads the entries from a TSV file and builds one title
 * button per entry, named with the entry's index, and the other methods parse those names back to
 * reach Database. Topics are unlocked through AddTopic, which shows a timed popup and saves the
 * list as a single '|'-joined string. FilterBy shows only buttons of the chosen category that have
 * an unlocked topic and text in the current language. Show, BackToMenu and Hide toggle visibility
 * through the CanvasGroup, and Show can hold a callback that runs once on close.
 */
using System;
using Boo.Lang.Runtime;
using ICallable = Boo.Lang.ICallable;
using System.Collections;
using System.Collections.Generic;
using LanleLia.Save;
using LanleLia.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public partial class Wheelspedia : MonoBehaviour
{

	public List<WheelspediaEntry> Database;
	/// <summary>
	/// Topics unlocked so far; an entry shows once any of its topics is listed here.
	/// </summary>
	public List<string> Unlocked;
	public TextMeshProUGUI topBar;
	public ScrollRect titleScrollView;
	public ScrollRect definitionScrollView;
	public Transform content;
	public Transform categoriesParent;
	public Transform dots;
	public GameObject buttonPrefab;
	public GameObject linePrefab;
	public TextMeshProUGUI categoryButton;
	string[] categoryLabels;
	public TextMeshProUGUI definition;
	public Button backButton;
	public GameObject popup;
	public TextMeshProUGUI popupText;
	public GameObject backgroudFadeL;
	/// <summary>
	/// This order must match the title and definition column pairs of the TSV, and
	/// currentLanguageIndex indexes into it; "fr" gives 2. The current language must be one of
	/// these codes, since IndexOf gives -1 otherwise and the definitions lookups then throw.
	/// </summary>
	string[] WheelspediaLang = ("en|it|fr|sp|ge|ru|pt").Split('|');
	public int titleMaxLength = 20;
	public Transform iPhoneXBackgound;
	public RectTransform titleContentRectTransform;
	RectTransform titleRectTransform;
	int currentLanguageIndex = 2;
	int currentCategory;
	GameObject previousSelection;
	public float scrollSpeed = 10f;
	CanvasGroup canvas;
	bool unlockAll;

	/// <summary>
	/// The first instance to run Awake; AddTopic, Unpause and HidePopup run their coroutine calls
	/// on it.
	/// </summary>
	[System.NonSerialized]
	static Wheelspedia Instance;

	/// <summary>
	/// Called once by BackToMenu and then cleared; a scene load also clears it.
	/// </summary>
	ICallable closeCallback;

	/// <summary>
	/// Topic most recently unlocked. When it is set, Show opens onto its entry, because FilterBy
	/// selects the matching button and TitlePressed then reads that selection.
	/// </summary>
	string lastTopic = string.Empty;
	object lastSelected;

	/// <summary>
	/// Wraps a C# Action so it can be stored where an ICallable is expected; Call ignores its
	/// arguments and returns null.
	/// </summary>
	internal class CallableAction : ICallable
	{
		readonly Action action;

		public CallableAction(Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action();
			return null;
		}
	}

	/// <summary>
	/// Keeps only the first instance across scene loads and starts it hidden and non-interactive.
	/// </summary>
	public void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
		}
		else
		{

			DontDestroyOnLoad(gameObject);

			if (Instance == null)
				Instance = this;

			canvas = GetComponent<CanvasGroup>();
			canvas.alpha = 0;
			canvas.interactable = false;
			canvas.blocksRaycasts = false;

			content.gameObject.SetActive(false);

			// The popup is looked up by object name only when it was not assigned.
			if (!popup)
			{
				popup = GameObject.Find("WheelspediaPopup").transform.Find("Popup").gameObject;
				popupText = (TextMeshProUGUI)GameObject.Find("PopupText").GetComponent(typeof(TextMeshProUGUI));
			}
			popup.SetActive(false);

			// The popup's button opens the encyclopedia on top of a paused game.
			popup.GetComponentInChildren<Button>().onClick.AddListener(() => PauseAndShow());

			titleRectTransform = titleScrollView.GetComponent<RectTransform>();

			// Starts empty; the saved topics are read separately by LoadUnlockedEntries.
			Unlocked = new List<string>();
			LoadEntries();

			backButton.onClick.AddListener(BackToMenu);

			categoryLabels = new string[(int)WheelspediaEntryType.Count];
			// WheelspediaEntryType.Count categories, as in NextCategory and in UpdateLabels;
			// WheelspediaEntryType.All must have value 0 so that index 0 means "All".
			for (WheelspediaEntryType e = WheelspediaEntryType.All; e < WheelspediaEntryType.Count; e++)
				categoryLabels[(int)e] = e.ToString();

			// The button name is the entry's index as text. UpdateLabels, FilterBy and
			// TitlePressed parse it back, so names must stay numeric.
			for (int i = 0; i < Database.Count; i++)
			{

				GameObject currentSelection = Instantiate(buttonPrefab, Vector3.zero, Quaternion.identity);
				currentSelection.transform.SetParent(titleScrollView.content, false);

				// Portrait buttons are 600 wide; landscape buttons are 350 wide with a 26-point
				// font.
				if (splash.fixPortrait)
				{
					RectTransform rt = (RectTransform)currentSelection.GetComponent(typeof(RectTransform));
				    Vector2 sD = rt.sizeDelta;
					sD.x = 600;
					rt.sizeDelta = sD;
				}
				else
				{
					RectTransform rt = (RectTransform)currentSelection.GetComponent(typeof(RectTransform));
					Vector2 sD = rt.sizeDelta;
					sD.x = 350;
					rt.sizeDelta = sD;
					((TextMeshProUGUI)currentSelection.GetComponentInChildren(typeof(TextMeshProUGUI))).fontSize = 26;
				}

				currentSelection.name = string.Empty + i;
				// TitlePressed reads the clicked button from the EventSystem's current selection,
				// not from a captured index.
				currentSelection.GetComponent<Button>().onClick.AddListener(() => TitlePressed());
			}

			// When the second splash flag is set, the canvas reference height becomes 1550, an
			// extra background is shown and the popup moves to y = -100.
			if (splash.iPhoneX)
			{
				CanvasScaler cs = (CanvasScaler)GetComponent(typeof(CanvasScaler));
				Vector2 rR = cs.referenceResolution;
				rR.y = 1550;
				cs.referenceResolution = rR;

				iPhoneXBackgound.gameObject.SetActive(true);

				RectTransform rt2 = (RectTransform)popup.GetComponent(typeof(RectTransform));
				Vector2 ap = rt2.anchoredPosition;
				ap.y = -100;
				rt2.anchoredPosition = ap;
			}
		}
	}

	public void OnEnable()
	{
		// A later copy destroys itself in Awake and never sets up its canvas.
		if (Instance != this)
			return;

		canvas.alpha = 0;
		canvas.interactable = false;
		canvas.blocksRaycasts = false;

		content.gameObject.SetActive(false);
	}

	/// <summary>
	/// With a pause canvas present, the game is paused invisibly and Unpause becomes the close
	/// callback; otherwise Show runs with no callback.
	/// </summary>
	public void PauseAndShow()
	{
		GameObject go = GameObject.Find("PauseCanvasUI");
		if (go)
		{
			((pauseMenu)go.GetComponent(typeof(pauseMenu))).PauseInvisible();
			Show(new CallableAction(Unpause));
		}
		else
			Show(null);
	}

	public void Unpause()
	{
		Instance.StopCoroutine("ShowPopup");
		popup.SetActive(false);
		((pauseMenu)GameObject.Find("PauseCanvasUI").GetComponent(typeof(pauseMenu))).PauseInvisible();
	}

	/// <summary>
	/// Portrait shows only the title list; landscape shows titles and definition side by side,
	/// split at 40% of the width. The language index is refreshed before the labels are rebuilt,
	/// and the callback is stored last.
	/// </summary>
	public void Show(ICallable callback)
	{
		if (splash.fixPortrait)
		{
			definitionScrollView.gameObject.SetActive(false);
			titleScrollView.transform.parent.gameObject.SetActive(true);
			topBar.text = "Wheelspedia";
		}
		else
		{
			backgroudFadeL.SetActive(true);

			definitionScrollView.gameObject.SetActive(true);
			RectTransform rt = (RectTransform)titleScrollView.transform.parent.GetComponent(typeof(RectTransform));
			rt.anchorMax = new Vector2(0.4f, 1);
			RectTransform rt2 = (RectTransform)definitionScrollView.GetComponent(typeof(RectTransform));
			rt2.anchorMin = new Vector2(0.4f, 0);
			categoriesParent.gameObject.SetActive(false);
			dots.gameObject.SetActive(false);
			RectTransform rt3 = (RectTransform)titleScrollView.GetComponent(typeof(RectTransform));
			rt3.offsetMax = new Vector2(rt3.offsetMax.x, 0);
		}

		canvas.alpha = 1;
		canvas.interactable = true;
		canvas.blocksRaycasts = true;

		content.gameObject.SetActive(true);

		previousSelection = EventSystem.current.currentSelectedGameObject;

		var currLang = TextManager.GetInstance().currLang;
		currentLanguageIndex = Array.IndexOf(WheelspediaLang, currLang);

		UpdateLabels();
		definition.text = string.Empty;

		// With no pending topic, selection goes to the first category control.
		if (lastTopic == string.Empty)
			EventSystem.current.SetSelectedGameObject(categoriesParent.GetChild(0).gameObject);
		else
			TitlePressed();

		closeCallback = callback;
	}

	/// <summary>
	/// Unity sends this after a scene load; it drops the callback and the pending topic.
	/// </summary>
	public void OnLevelWasLoaded()
	{
		closeCallback = null;
		lastTopic = string.Empty;
	}

	/// <summary>
	/// In portrait, with a definition open, the first press only returns to the title list.
	/// Otherwise the overlay closes and the callback, if any, runs once.
	/// </summary>
	public void BackToMenu()
	{
		if (splash.fixPortrait && definitionScrollView.gameObject.activeSelf)
		{
			definitionScrollView.gameObject.SetActive(false);
			titleScrollView.transform.parent.gameObject.SetActive(true);
			topBar.text = "Wheelspedia";
		}
		else
		{
			if (!RuntimeServices.EqualityOperator(closeCallback, null))
			{
				closeCallback.Call(new object[0]);
				closeCallback = null;
			}

			lastTopic = string.Empty;

			canvas.alpha = 0;
			canvas.interactable = false;
			canvas.blocksRaycasts = false;

			content.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Closes without running or clearing closeCallback.
	/// </summary>
	public void Hide()
	{
		lastTopic = string.Empty;

		canvas.alpha = 0;
		canvas.interactable = false;
		canvas.blocksRaycasts = false;

		content.gameObject.SetActive(false);
	}

	public void HidePopup()
	{
		Instance.StopCoroutine("ShowPopup");
		popup.SetActive(false);
	}

	/// <summary>
	/// Resets the list to all categories and relabels the category buttons through TextManager,
	/// using the enum names as text keys. It then rewrites every title button in the current
	/// language.
	/// </summary>
	public void UpdateLabels()
	{
		FilterBy("All");

		for (WheelspediaEntryType e = WheelspediaEntryType.All; e < WheelspediaEntryType.Count; e++)
			categoryLabels[(int)e] = TextManager.GetInstance().GetText(e.ToString());

		categoryButton.text = categoryLabels[currentCategory];

		if (TextManager.GetInstance().needSpecialFont())
		{
			categoryButton.GetComponentInChildren<ChangeFont>().ChangeFontToArial();
			topBar.GetComponentInChildren<ChangeFont>().ChangeFontToArial();
		}
		else
		{
			categoryButton.GetComponentInChildren<ChangeFont>().ChangeFontToNormal();
			topBar.GetComponentInChildren<ChangeFont>().ChangeFontToNormal();
		}

		foreach (Transform titleButton in titleScrollView.content)
		{
			int index = int.Parse(titleButton.name);
			((TextMeshProUGUI)titleButton.GetComponentInChildren(typeof(TextMeshProUGUI))).text = GetTitle(index);

			if (TextManager.GetInstance().needSpecialFont())
				titleButton.GetComponentInChildren<ChangeFont>().ChangeFontToArial();
			else
				titleButton.GetComponentInChildren<ChangeFont>().ChangeFontToNormal();
		}
	}

	/// <summary>
	/// Unescapes the stored title and breaks it once after the first space at or beyond
	/// titleMaxLength. With 20, "Roundabout priority rules apply" has its first such space at 25,
	/// so it becomes "Roundabout priority rules " and "apply" on two lines; a title without one
	/// stays unbroken.
	/// </summary>
	string GetTitle(int index)
	{
		string title = WWW.UnEscapeURL(Database[index].definitions[currentLanguageIndex].title);

		if (title.Length > titleMaxLength)
		{
			int i = title.IndexOf(" ", titleMaxLength);
			if (i > -1)
				title = title.Insert(i + 1, "\n");
		}

		return title;
	}

	/// <summary>
	/// Wraps from the last category back to 0, which is All.
	/// </summary>
	public void NextCategory()
	{
		currentCategory += 1;
		if (currentCategory == (int)WheelspediaEntryType.Count)
			currentCategory = 0;

		CategoryPressed();
	}

	/// <summary>
	/// Wraps from 0 to the last label; categoryLabels has WheelspediaEntryType.Count entries, so
	/// both directions cover the same range.
	/// </summary>
	public void PreviousCategory()
	{
		currentCategory -= 1;
		if (currentCategory < 0)
			currentCategory = categoryLabels.Length - 1;

		CategoryPressed();
	}

	/// <summary>
	/// Filters by the enum name of the current index, clears the definition and scrolls the titles
	/// back to the top, where 1 is the top.
	/// </summary>
	public void CategoryPressed()
	{
		categoryButton.text = categoryLabels[currentCategory];
		WheelspediaEntryType t = (WheelspediaEntryType)currentCategory;
		FilterBy(t.ToString());
		definition.text = string.Empty;
		titleScrollView.verticalNormalizedPosition = 1;
	}

	/// <summary>
	/// A selection whose name is not a number, such as a category control, falls back to selecting
	/// the first category control.
	/// </summary>
	public void TitlePressed()
	{
		if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
		{
			int index;

			if (int.TryParse(EventSystem.current.currentSelectedGameObject.name, out index))
			{
				// In landscape, each "<size=24" tag in the definition is rewritten to the
				// definition's own font size; a size of 30 gives "<size=30".
				definition.text = Database[index].definitions[currentLanguageIndex].definition;
				definitionScrollView.verticalNormalizedPosition = 1;

				if (splash.fixPortrait)
				{
					// In portrait the bold heading is cut off because the top bar shows the title
					// instead. The +5 skips "</b>" and the character after it; if the tag is absent
					// IndexOf gives -1 and the cut starts at index 4.
					definition.text = definition.text.Substring(definition.text.IndexOf("</b>") + 5);
					definitionScrollView.gameObject.SetActive(true);
					titleScrollView.transform.parent.gameObject.SetActive(false);
					topBar.text = WWW.UnEscapeURL(Database[index].definitions[currentLanguageIndex].title);
				}
				else
					definition.text = definition.text.Replace("<size=24", "<size=" + definition.fontSize);
			}
			else
				EventSystem.current.SetSelectedGameObject(categoriesParent.GetChild(0).gameObject);
		}
		else
			EventSystem.current.SetSelectedGameObject(categoriesParent.GetChild(0).gameObject);
	}

	/// <summary>
	/// Each button is shown if its entry matches the type (All matches any), has an unlocked topic
	/// (or unlockAll is set), and has a non-empty title and definition in the current language. A
	/// match breaks out of the loop so the button stays active; each topic checked without a match
	/// hides it. A button whose topic is lastTopic is also selected.
	/// </summary>
	public void FilterBy(string type)
	{
		int index = 0;
		foreach (Transform titleButton in titleScrollView.content)
		{
			index = int.Parse(titleButton.name);

			WheelspediaEntry wiki = Database[index];

			for (int j = 0; j < wiki.topic.Length; j++)
			{
				if (type == "All" || wiki.type.ToString() == type)
				{
					if (unlockAll || Unlocked.Contains(wiki.topic[j]))
					{
						if (wiki.definitions[currentLanguageIndex].title != string.Empty && wiki.definitions[currentLanguageIndex].definition != string.Empty)
						{
							if (lastTopic == wiki.topic[j])
							{
								EventSystem.current.SetSelectedGameObject(titleButton.gameObject);
							}
							titleButton.gameObject.SetActive(true);
							break;
						}
					}
				}
				titleButton.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Makes FilterBy ignore Unlocked; it is not saved.
	/// </summary>
	public void UnlockAll()
	{
		unlockAll = true;
	}

	/// <summary>
	/// Editor-only keys: L steps to the next language, R shows the popup for a random entry, and T
	/// tries to unlock an empty topic. Escape works everywhere and acts like the back button.
	/// </summary>
	public void Update()
	{
		if (Application.isEditor)
		{
			if (Input.GetKeyDown(KeyCode.L))
			{
				currentLanguageIndex += 1;
				UpdateLabels();
			}

			if (Input.GetKeyDown(KeyCode.R))
			{
				StopCoroutine("ShowPopup");
				// The integer Range excludes its upper bound, so the index is always a valid
				// entry.
				StartCoroutine("ShowPopup", UnityEngine.Random.Range(0, Database.Count));
			}

			if (Input.GetKeyDown(KeyCode.T))
				AddTopic(string.Empty);
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BackToMenu();
		}

		UpdateScroll();
	}

	/// <summary>
	/// Smoothly scrolls the title list to keep the selected title in view, for example under
	/// keyboard navigation.
	/// </summary>
	public void UpdateScroll()
	{
		if (EventSystem.current == null)
			return;

		GameObject gO = EventSystem.current.currentSelectedGameObject;
		if (gO == null)
			return;

		if (gO.transform.parent != titleContentRectTransform.transform)
			return;

		// Skipped while the mouse button is held, so it does not fight a drag.
		if (!Input.GetMouseButton(0))
		{
			RectTransform vTR = gO.GetComponent<RectTransform>();
			// A button at y -300 in content 1000 high gives a diff of -0.3 and a target of 0.7,
			// rounded to two decimals.
			float diff = vTR.localPosition.y / titleContentRectTransform.rect.height;
			float result = Mathf.Round((1 + diff) * 100) / 100;
			// Moves scrollSpeed times the unscaled delta of the remaining distance each frame,
			// about 0.16 at 60 fps; unscaled time keeps it moving when Time.timeScale is 0.
			titleScrollView.normalizedPosition = Vector2.Lerp(titleScrollView.normalizedPosition, new Vector2(0, result), scrollSpeed * Time.unscaledDeltaTime);
		}
	}

	// Entries come from wheelspedia.tsv in the streaming assets: one line an entry, tab-separated:
	// topics (comma-separated), category, then a title and a definition per language of
	// WheelspediaLang in that order (missing languages are empty; "\n" in a definition is a line
	// break). Titles are stored URL-escaped.
	void LoadEntries()
	{
		Database = new List<WheelspediaEntry>();
		foreach (string line in System.IO.File.ReadAllLines(System.IO.Path.Combine(Application.streamingAssetsPath, "wheelspedia.tsv")))
		{
			// Blank lines and lines starting with '#' are skipped.
			if (line.Trim() == string.Empty || line.StartsWith("#"))
				continue;
			string[] cells = line.Split('\t');
			var definitions = new WheelspediaDefinition[WheelspediaLang.Length];
			for (int l = 0; l < definitions.Length; l++)
			{
				// Language l reads its title from column 2 + 2l and its definition from column 3 +
				// 2l, so "fr" uses columns 6 and 7; columns past the end give empty strings.
				string title = 2 + l * 2 < cells.Length ? cells[2 + l * 2] : string.Empty;
				string text = 3 + l * 2 < cells.Length ? cells[3 + l * 2].Replace("\\n", "\n") : string.Empty;
				definitions[l] = new WheelspediaDefinition(Uri.EscapeDataString(title), text);
			}
			// Enum.Parse throws if the category column is not a WheelspediaEntryType name; the
			// first column is split on commas into the topics.
			Database.Add(new WheelspediaEntry((WheelspediaEntryType)Enum.Parse(typeof(WheelspediaEntryType), cells[1]), cells[0].Split(','), definitions));
		}
	}

	public void LoadUnlockedEntries()
	{
		string loadedData = SaveMap.GetString("Wheelspedia", string.Empty);
		// An empty saved string splits into one empty value, which the loop skips, leaving
		// Unlocked empty.
		string[] values = loadedData.Split('|');
		Unlocked.Clear();

		for (int i = 0; i < values.Length; i++)
			if (values[i] != string.Empty)
				Unlocked.Add(values[i]);

		Debug.Log("Loaded " + Unlocked.Count + " wiki entries.");
	}

	/// <summary>
	/// Returns false in the tutorial scene, for an unknown topic, or for one already unlocked; true
	/// only when something new was unlocked.
	/// </summary>
	public bool AddTopic(string newTopic)
	{
		if (SceneManager.GetActiveScene().name == "LEVEL_TUTORIAL")
			return false;

		bool found = false;
		int index = 0;

		for (int j = 0; !found && j < Database.Count; j++)
		{
			for (int e = 0; e < Database[j].topic.Length; e++)
			{
				if (Database[j].topic[e] == newTopic)
				{
					found = true;
					index = j;
					break;
				}
			}
		}


		// Every topic of the matching entry is unlocked together, so its other topics are not
		// reported again later.
		if (found && !Unlocked.Contains(newTopic))
		{
			for (int e = 0; e < Database[index].topic.Length; e++)
				Unlocked.Add(Database[index].topic[e]);

			lastTopic = newTopic;

			// The popup coroutine is restarted by name on the first instance, so a newer unlock
			// replaces a pending popup.
			Instance.StopCoroutine("ShowPopup");
			Instance.StartCoroutine("ShowPopup", index);
			Save();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Waits 2 seconds, refreshes the language, then shows the entry's title for 5 seconds; an
	/// entry with no title in the current language shows nothing.
	/// </summary>
	public IEnumerator ShowPopup(int index)
	{
		yield return new WaitForSeconds(2);

		var currLang = TextManager.GetInstance().currLang;
		currentLanguageIndex = Array.IndexOf(WheelspediaLang, currLang);

		if (Database[index].definitions[currentLanguageIndex].title != string.Empty)
		{
			if (TextManager.GetInstance().needSpecialFont())
				popupText.GetComponentInChildren<ChangeFont>().ChangeFontToArial();
			else
				popupText.GetComponentInChildren<ChangeFont>().ChangeFontToNormal();

			popupText.text = WWW.UnEscapeURL(Database[index].definitions[currentLanguageIndex].title);

			popup.SetActive(true);
			yield return new WaitForSeconds(5);
			popup.SetActive(false);
		}
	}

	/// <summary>
	/// Joins the topics with '|', so ["a", "b"] becomes "a|b"; a topic must not contain '|' or it
	/// will split when loaded.
	/// </summary>
	public void Save()
	{
		string topics = string.Empty;
		for (int i = 0; i < Unlocked.Count; i++)
		{
			if (i == 0)
				topics = Unlocked[i];
			else
				topics = topics + "|" + Unlocked[i];
		}

		// Writes the string to the save map, then asks the SaveManager on a scene object found by
		// name to save.
		SaveMap.SetString("Wheelspedia", topics);
		((SaveManager)GameObject.Find("LanleLiaManager").GetComponent(typeof(SaveManager))).Save();
	}
}
