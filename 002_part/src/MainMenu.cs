/*
 * Runs the title menu as a three-state machine: 0 shows leaderboards, 1 is attract mode and 2 is
 * car selection. Accelerate steps from 0 to 1 to 2, and in state 2 it loads the level. After 30 s
 * in state 1, or 30 s without input in state 2, the menu returns to the leaderboard. UpdateScores
 * builds the board line by line in boardS, which Update copies to the screen each frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LanleLia.Save;
using LanleLia.Controller;

[System.Serializable]
public class MainMenu : MonoBehaviour
{
    public Options options;
    public SelectCar selectCar;

    public GameObject[] carSelectionItems;
    public GameObject[] attarctModeItems;
    public GameObject[] leaderBoardsItems;
    public GameObject[] arcadeItems;
    public GameObject[] PCItems;

    public FadeInOut fadeCard;

    public Text dialogueTutorial;
    /// <summary>
    /// TypeTutorial indexes this array by tutorialLine, which Update cycles through 0..2, so it
    /// needs at least three entries.
    /// </summary>
    public string[] tutorialLines = new string[] { "Press dialogue button to change color.", "This button also controls the dialogue options.", "Speak with your passanger to change the outcome of the story." };

    public Text leaderboard;

    public Text loadingText;

    public Text startText;
    public Text selectText;

    private int state;

    /// <summary>
    /// Index into ending; the cycling code wraps back to 1, so it skips entry 0.
    /// </summary>
    private int currentEnding;
    /// <summary>
    /// True while an UpdateScores coroutine runs; it blocks starting another, so two never
    /// interleave writes to boardS.
    /// </summary>
    private bool updatingScores;

    private string boardS = "";

    private bool changingColor = false;

    private int tutorialLine;

    private bool lineRefresh;
    /// <summary>
    /// Counts seconds spent in state 1, or idle in state 2, and is compared against 30.
    /// </summary>
    private float waitState1;

    private ControllerManager linkToControllerManager;

    public int[] highScores;

    /// <summary>
    /// Delay between board lines. Update sets it to 0 while vertical input is held, so the rest of
    /// a running board appears almost at once.
    /// </summary>
    public float scoreWait = 0.1f;

    private string[] ending = new string[] { "DEBUG", "A", "B", "C", "D", "E", "F", "G", "H", "I", "L" };

    public virtual void Awake()
    {
        Cursor.visible = true;
        AudioListener.pause = false;
        InitializeStaticVars();
        state = 1;
        ChangeState(state);
    }

    public virtual void Start()
    {
        // Update reads this every frame, so a LanleLiaManager object with a ControllerManager must
        // exist.
        linkToControllerManager = (ControllerManager)GameObject.Find("LanleLiaManager").GetComponent(typeof(ControllerManager));
    }

    public virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            Application.Quit();

        if (Input.GetButtonDown("Accelerate") || linkToControllerManager.TriggeredRightShoulder())
        {
            // LoadGame and LoadTutorial set changingSelection, so once loading starts, further
            // presses are ignored.
            if (!selectCar.changingSelection)
            {
                if (state < 2)
                {
                    state++;
                    waitState1 = 0;
                    ChangeState(state);
                }
                else
                {
                    StartCoroutine(LoadGame());
                }
            }
        }

        if (Input.GetAxis("Vertical") != 0 || linkToControllerManager.LeftStick().y != 0)
        {
            // While the input is held, the ending advances once per finished board, because
            // updatingScores stays true until the board completes.
            if (!updatingScores && state == 0)
            {
                currentEnding++;

                // With 11 labels, stepping past index 10 (L) returns to 1 (A).
                if (currentEnding > ending.Length - 1)
                    currentEnding = 1;

                StartCoroutine(UpdateScores(currentEnding));

                scoreWait = 0f;
            }

            if (state == 2 && !changingColor)
            {
                // changingColor latches until vertical input returns to zero, so one push changes
                // the color and the tutorial line only once.
                changingColor = true;
                tutorialLine++;

                if (tutorialLine > 2)
                    tutorialLine = 0;

                StopCoroutine("TypeTutorial");
                StartCoroutine("TypeTutorial", tutorialLine);
                selectCar.ChangeColor(selectCar.unlockedCars[selectCar.currentSelection], selectCar.currentSelection);
            }
        }
        else
        {
            changingColor = false;
            scoreWait = 0.1f;
        }

        // Attract mode switches to the leaderboard after 30 s, whether or not there is input.
        if (state == 1)
        {
            waitState1 += Time.deltaTime;

            if (waitState1 > 30)
            {
                state = 0;
                ChangeState(state);
                waitState1 = 0;
            }
        }

        if (state == 2)
        {
            // The horizontal input steps the car row one car a slide; the slide hides the tutorial.
            float horizontal = Input.GetAxis("Horizontal") + linkToControllerManager.LeftStick().x + Input.GetAxis("Mouse X");
            // The three inputs are summed and can cancel to 0, which the check below skips; a
            // positive sum gives 1 and a negative sum gives -1.
            int direction = horizontal > 0 ? 1 : -1;
            if (horizontal != 0 && selectCar.CanChangeSelection(direction))
                StartCoroutine(selectCar.ChangeSelection(direction, dialogueTutorial.transform.parent.gameObject));

            if (Input.GetAxis("Vertical") == 0 && Input.GetAxis("Horizontal") == 0 && linkToControllerManager.LeftStick().y == 0 && linkToControllerManager.LeftStick().x == 0 && Input.GetAxis("Mouse X") == 0)
            {
                waitState1 += Time.deltaTime;

                if (waitState1 > 30)
                {
                    state = 0;
                    ChangeState(state);
                    waitState1 = 0;
                }
            }
            else
                waitState1 = 0;
        }

        leaderboard.text = boardS;
    }

    public virtual IEnumerator TypeTutorial(int line)
    {
        // Reveals one character every 0.02 s, so a 50-character line takes about 1 s.
        dialogueTutorial.text = "";

        int letter = 0;

        char[] dialogueChars = tutorialLines[line].ToCharArray();

        while (letter < dialogueChars.Length)
        {
            dialogueTutorial.text += dialogueChars[letter];
            letter++;
            yield return new WaitForSeconds(0.02f);
        }
    }

    public virtual void ChangeState(int state)
    {
        // The parameter shadows the state field; arcadeItems are always switched off, and PCItems
        // are never touched.
        if (state == 0)
        {
            ActivationState(carSelectionItems, false);
            ActivationState(attarctModeItems, false);

            ActivationState(leaderBoardsItems, true);
        }
        else if (state == 1)
        {
            ActivationState(carSelectionItems, false);
            ActivationState(leaderBoardsItems, false);

            ActivationState(attarctModeItems, true);
        }
        else if (state == 2)
        {
            ActivationState(leaderBoardsItems, false);
            ActivationState(attarctModeItems, false);

            ActivationState(carSelectionItems, true);

            tutorialLine = 0;
            // Started by name so that Update can stop it with StopCoroutine("TypeTutorial").
            StartCoroutine("TypeTutorial", 0);
        }

        ActivationState(arcadeItems, false);
    }

    public virtual void ActivationState(GameObject[] objs, bool setActive)
    {
        foreach (GameObject obj in objs)
            obj.SetActive(setActive);
    }

    public virtual void AutoUpdateScores()
    {
        // After the last ending it switches to attract mode and resets to ending 1, but it still
        // starts building that board.
        if (state == 0 && !updatingScores)
        {
            currentEnding++;

            if (currentEnding > ending.Length - 1)
            {
                state = 1;
                ChangeState(state);
                currentEnding = 1;
            }

            StartCoroutine(UpdateScores(currentEnding));
        }
    }

    public virtual IEnumerator UpdateScores(int endingIndex)
    {
        updatingScores = true;

        leaderboard.text = "";

        // The loop runs to highScores.Length, so this size sets how many ranks are shown.
        highScores = new int[9];

        boardS = "";

        boardS += "ENDING " + ending[endingIndex] + "\n";

        yield return new WaitForSeconds(scoreWait);

        for (int i = 0; i < highScores.Length; i++)
        {
            // For the first rank of ending 3 the keys are Ending3HS1 and Ending3HS1Name; a missing
            // score reads 5999 and a missing name reads AAA.
            string highScoreKey = "Ending" + endingIndex + "HS" + (i + 1);

            int thisScore = SaveMap.GetInt(highScoreKey, 5999);

            string thisName = SaveMap.GetString(highScoreKey + "Name", "AAA");

            // Converts seconds to mm:ss; for example, 5999 gives 99 and 59, shown as 99:59.
            string minutes = (Mathf.Floor(thisScore / 60)).ToString("00");
            string seconds = (thisScore % 60).ToString("00");

            boardS += thisName + " " + minutes + ":" + seconds + "\n";

            yield return new WaitForSeconds(scoreWait);
        }

        // With scoreWait at 0.1 a board takes about 1.2 s: ten 0.1 s waits plus this 0.2 s.
        yield return new WaitForSeconds(0.2f);

        updatingScores = false;
    }

    public virtual void LoadTutorialClick()
    {
        StartCoroutine(LoadTutorial());
    }

    /// <summary>
    /// Same as LoadGame, but it selects scene 7.
    /// </summary>
    public virtual IEnumerator LoadTutorial()
    {
        selectCar.changingSelection = true;

        // Applies the options, starts fading the card toward opaque and hides the tutorial box,
        // all before the 3 s wait and the async scene load.
        options.SetOptions();
        fadeCard.fadeDir = 1;

        loadingText.text = "LOADING...";

        dialogueTutorial.transform.parent.gameObject.SetActive(false);

        yield return new WaitForSeconds(3);

        MissionManager.selectedScene = 7;
        SceneManager.LoadSceneAsync("LEVEL");
    }

    public virtual void InitializeStaticVars()
    {
        // Resets the run statics each time the menu wakes, so a new game starts at scene 1 at
        // Rome_l0 with no car chosen (-1).
        MissionManager.completionTime = 0;
        SelectCar.selectedCar = -1;
        MissionManager.sceneIndex = 1;

        MissionManager.selectedScene = 1;
        MissionManager.nextLevel = true;

        MissionManager.startLocation = LOCATIONS.Rome_l0;
        MissionManager.challenge = 1;
        MissionManager.selectedEnding = 0;
        PaletteManager.isNightTime = false;
    }

    public virtual IEnumerator LoadGame()
    {
        selectCar.changingSelection = true;

        options.SetOptions();
        fadeCard.fadeDir = 1;

        loadingText.text = "LOADING...";

        dialogueTutorial.transform.parent.gameObject.SetActive(false);

        yield return new WaitForSeconds(3);

        MissionManager.selectedScene = 1;
        SceneManager.LoadSceneAsync("LEVEL");
    }
}
