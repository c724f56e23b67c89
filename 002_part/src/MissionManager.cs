/*
 * Runs one driving level from load to arrival. Awake and Start work out the scene, challenge, road
 * seed and postcard from static fields that outlive scene loads, then either set up fresh dialogue
 * topics, apply a fixed save point or restore a save. Each frame, Update follows the player's road
 * block, starts stop dialogues, switches ambience and radio, scores the active challenge, and
 * starts the Ending coroutine near the end of the road. Ending updates the static fields, so the
 * next Awake can rebuild from them, then loads the next level or plays the epilogue and opens the
 * credits scene. SaveState writes SaveMap keys that LoadScene and LoadState read back with the
 * same names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LanleLia.Text;
using LanleLia.Save;
using LanleLia.Online.Trophy;
using UnityScript.Lang;
using FMODUnity;

/// <summary>
/// Static fields keep their values across SceneManager loads, because no instance owns them.
/// Instance fields start fresh with each level's own MissionManager. Every level-to-level hand-over
/// therefore goes through the statics: Ending writes them and the next Awake reads them.
/// </summary>
[System.Serializable]
public class MissionManager : MonoBehaviour
{
    /// <summary>
    /// Number of ending topics that Ending scans, from "endingA" up to the letter at this index.
    /// GetCharForNumber's table stops at index 16, so any higher value would run past it.
    /// </summary>
    [System.NonSerialized]
    public static int ENDINGS_NUM = 16;

    /// <summary>
    /// Ending and the tutorial's disco stop clear this before loading the next level. Awake then
    /// skips the postcard, fades up from black, and sets the flag back to true for the following
    /// load.
    /// </summary>
    [System.NonSerialized]
    public static bool showPostcard = true;

    [System.NonSerialized]
    public static int sceneIndex = 1;
    /// <summary>
    /// Story scenes are 1 to 6, and 7 is the tutorial. Together with startLocation it picks the
    /// challenge in SelectChallenge. As "S" plus the number, it also names the scene's dialogue
    /// topics.
    /// </summary>
    [System.NonSerialized]
    public static int selectedScene = 1;
    /// <summary>
    /// 0 means the tutorial, and 1 to 9 are the values SelectChallenge assigns. The same number
    /// selects the branch in SetUpChallenge, StartChallenge, EvaluateChallenge, SaveState,
    /// LoadState and PickMusic.
    /// </summary>
    [System.NonSerialized]
    public static int challenge = 1;
    /// <summary>
    /// -1 means no news track has been picked yet. ChangeMusic then picks a random one and
    /// afterwards steps through the list in order.
    /// </summary>
    [System.NonSerialized]
    public static int currentNews = -1;
    /// <summary>
    /// True only until the first level's Awake has chosen a challenge and initialised the topic
    /// table.
    /// </summary>
    [System.NonSerialized]
    public static bool firstScene = true;

    /// <summary>
    /// These five flags mark a start from a fixed save point. Start sends any of them to
    /// LoadSavePoint instead of the normal start, and Ending clears all five once the arrival
    /// cutscene is done.
    /// </summary>
    [System.NonSerialized]
    public static bool startFromCivitavecchia = false;
    [System.NonSerialized]
    public static bool startFromBracciano = false;
    [System.NonSerialized]
    public static bool startFromPiombino = false;
    [System.NonSerialized]
    public static bool startFromSienaAngelo = false;
    [System.NonSerialized]
    public static bool startFromSienaOlga = false;

    /// <summary>
    /// LoadScene only loads a save whose stored version equals this value. Changing it makes every
    /// earlier save unloadable.
    /// </summary>
    [System.NonSerialized]
    private static int saveVersion = 1;
    /// <summary>
    /// Gates only the Debug.Log lines in LoadScene, LoadState and LoadChallengeCar. It does not
    /// affect loading itself.
    /// </summary>
    [System.NonSerialized]
    public static bool debugLoad = true;

    /// <summary>
    /// Awake resets this to Default in non-debug builds, so a scene picked in the inspector only
    /// applies while testing.
    /// </summary>
    public SCENES scene;

    /// <summary>
    /// On a fresh start (nextLevel false), a value other than Default replaces the challenge that
    /// SelectChallenge would pick.
    /// </summary>
    public CHALLENGES debugChallenge = CHALLENGES.Default;

    public RoadGenerator rg;
    public TopicManager tm;
    public UIFadeInOut blackHoleFadeL;
    public UIFadeInOut blackHoleFadeP;
    public UIFadeInOut UIBlackFade;

    private CanvasFadeInOut backgroundFade;
    public GameObject postcardCanvasPrefab;
    private RawImage postcardImage;

    public UIFadeInOut fadeTotal;

    public GameObject woaLogo;

    /// <summary>
    /// Update copies these three from the player car's current road block each frame. The POI and
    /// stop checks, the ending trigger and the duel test all read them.
    /// </summary>
    public int currentRBIndex;
    public bool onBranch;
    public RoadBlock currentRB;

    /// <summary>
    /// False when a level is entered from outside the level flow, so Awake derives scene and
    /// challenge from the inspector. Ending and the debug reload keys set it before loading the
    /// next level.
    /// </summary>
    [System.NonSerialized]
    public static bool nextLevel = false;
    [System.NonSerialized]
    public static LOCATIONS startLocation;

    /// <summary>
    /// Indexed by the integer value of the start location. A zero entry leaves the road generator's
    /// own seed in place.
    /// </summary>
    public int[] levelsSeeds;
    public int tutorialSeed;

    public dialogueSystem ds;

    /// <summary>
    /// Filled by addPOI as decorations are placed. AddDialoguePOI removes at most one passed entry
    /// per check.
    /// </summary>
    public List<POI> poiList = new List<POI>();
    public List<Decoration> pointsOfInterest = new List<Decoration>();
    /// <summary>
    /// Stop blocks registered through addStop. LoadState clears the entry at index 2 for challenge
    /// 6, so that challenge expects at least three registered stops.
    /// </summary>
    public List<RoadBlock> stopBlocks = new List<RoadBlock>();

    public Texture2D[] backgrounds;

    /// <summary>
    /// Read by DoEpilogue at index ending - 1. Each entry supplies the two background images for
    /// one ending.
    /// </summary>
    public epilogue[] epilogues;

    /// <summary>
    /// The ending starts once the player passes the block this many blocks before the end of the
    /// road. With a 200-block main road and 6, it triggers on block 195. The race finish line is
    /// placed at block 194.
    /// </summary>
    public int endingRoadBlocs = 6;

    /// <summary>
    /// Set by StartChallenge, and for challenge 5 also saved and restored. While it is true,
    /// AddDialogueStop leaves the accelerate toggle alone near stops and before the fork.
    /// </summary>
    public bool inChallenge;

    /// <summary>
    /// Set at the very start of Ending. It stops Update from starting Ending again and freezes
    /// challenge evaluation.
    /// </summary>
    [HideInInspector]
    public bool endingDone;
    public bool useChrisLines;

    /// <summary>
    /// Keeps Update from starting a second CarStopDialogue while the player is still stopped at the
    /// same block.
    /// </summary>
    private bool inCarStopDialogue;

    [System.NonSerialized]
    public static bool debugDialogue = false;

    /// <summary>
    /// Compared against collisionsChallenge.maxCollisions in challenge 2, and saved and restored
    /// for that challenge only.
    /// </summary>
    public int collisionsCounter = 0;

    /// <summary>
    /// "S" plus the scene number. The debug keys append "End" to it to jump the dialogue to the
    /// scene's end.
    /// </summary>
    public string s_currentScene = String.Empty;

    /// <summary>
    /// Recomputed from EvaluateChallenge every frame until the ending starts. Ending then reads the
    /// last value to set the challenge's Complete topic.
    /// </summary>
    public bool challengeWin = false;

    /// <summary>
    /// The ending number used by DoEpilogue. Ending sets it to the last matching ending topic, and
    /// LoadState sets it from a saved epilogue.
    /// </summary>
    [System.NonSerialized]
    public static int selectedEnding;

    /// <summary>
    /// Set only by the debug C key. Ending then marks the challenge complete whatever challengeWin
    /// holds.
    /// </summary>
    private bool forceChallengeWin = false;

    /// <summary>
    /// Settings and runtime state for challenges 1 to 9, one object each. Only the object matching
    /// the current challenge number is touched.
    /// </summary>
    public CHALLENGE1 dialogueChallenge = new CHALLENGE1();
    public CHALLENGE2 collisionsChallenge = new CHALLENGE2();
    public CHALLENGE3 duelChallenge = new CHALLENGE3();
    public CHALLENGE4 timeTrialChallenge = new CHALLENGE4();
    public CHALLENGE5 tailCarChallenge = new CHALLENGE5();
    public CHALLENGE6 burglaryChallenge = new CHALLENGE6();
    public CHALLENGE7 policeChallenge = new CHALLENGE7();
    public CHALLENGE8 raceChallenge = new CHALLENGE8();
    public CHALLENGE9 ospitalChallenge = new CHALLENGE9();

    public StudioEventEmitter radioEmitter;
    public StudioEventEmitter ambienceCoast;
    public StudioEventEmitter ambienceVillage;
    public StudioEventEmitter ambienceRomeDay;
    public StudioEventEmitter ambienceRomeNight;
    public StudioEventEmitter cutsceneBG;

    /// <summary>
    /// Index into musicSoundEvents, or -1 when the radio is off. It is static, so the next level
    /// moves on to the following station instead of repeating one.
    /// </summary>
    [System.NonSerialized]
    public static int currentMusic;
    /// <summary>
    /// Chance that a station change plays a news track rather than music. With 0.25, about one
    /// change in four plays news.
    /// </summary>
    public float playNewsPercent = 0.25f;
    /// <summary>
    /// While true, Update restarts the radio through ChangeMusic whenever the emitter has stopped.
    /// ChangeMusic clears it during the station-change jingle so that no second change starts
    /// alongside.
    /// </summary>
    public bool playRadio = true;
    public bool playAmbience = true;

    public GameObject FPSCounter;

    public PaletteManager pm;

    public Canvas epilogueCanvas;
    public RawImage epilogueImage;
    public RawImage epilogueImageShadow;
    public TextMeshProUGUI epilogueText;

    WoAInput linkToWoaInput;

    /// <summary>
    /// Set by LoadScene before it loads a saved scene. SetUpChallenge reads it to skip the start
    /// delays, and Start then runs LoadState and clears it.
    /// </summary>
    [System.NonSerialized]
    public static bool loadingScene = false;

    string[] musicSoundEvents = new string[] { "event:/Radio/radio_01", "event:/Radio/radio_02", "event:/Radio/radio_03", "event:/Radio/radio_04", "event:/Radio/radio_05", "event:/Radio/radio_06" };
    string[] radioNewsEvents = new string[] { "event:/Radio/radio_news_01", "event:/Radio/radio_news_02", "event:/Radio/radio_news_03", "event:/Radio/radio_news_04" };
    string musicChangeStationSoundEvent = "event:/Radio/radio_change_station";

    /// <summary>
    /// Seconds of play summed over all levels. Ending adds the current level's time, and LoadState
    /// restores the saved total.
    /// </summary>
    [System.NonSerialized]
    public static float completionTime = 0;

    bool startIntroMusic = false;

    /// <summary>
    /// Holds the played-linecode list loaded from a save. Ending hands it back to the linecode
    /// manager when a level resumes straight into the arrival cutscene.
    /// </summary>
    string playedLinecodes = string.Empty;
    public string lastLineCode = string.Empty;
    public string lastPassengerLineCode = string.Empty;

    /// <summary>
    /// Set when play resumes inside the arrival cutscene, whether from a save or a fixed save
    /// point. Awake and Ending then skip the postcard fade, and Ending clears the flag.
    /// </summary>
    [System.NonSerialized]
    public static bool startFromCutscene = false;

    /// <summary>
    /// Dialogue window before a POI or stop, in road blocks. Its topic switches on from this many
    /// blocks ahead and off again in the last half.
    /// </summary>
    int distancePOIDialogue = 10;
    /// <summary>
    /// Period in seconds of the repeating POI and stop checks that Main schedules.
    /// </summary>
    float distancePOITimeCheck = 0.2f;

    /// <summary>
    /// Road block where a forked road splits. AddDialogueStop changes the accelerate toggle a few
    /// blocks either side of it and sets the fork topic on it.
    /// </summary>
    public int forkBlockIndex = 114;

    float debugCutsceneTime = Mathf.Infinity;

    /// <summary>
    /// Where the current arrival cutscene leads. It is saved so LoadState can restart Ending for
    /// the same place.
    /// </summary>
    LOCATIONS endingLocation;
    /// <summary>
    /// -1 outside the epilogue, otherwise the ending being shown. SaveState stores it so a resumed
    /// game goes straight back to that epilogue.
    /// </summary>
    public int isInEpilogue = -1;
    /// <summary>
    /// Set after one station change has been made without the end-of-track flag. Later such
    /// requests are then ignored.
    /// </summary>
    bool changedMusic;

    public virtual void Awake()
    {
        // In a release build the level always starts from the scene held in the static fields,
        // never from the inspector value.
        if (!scene.Equals(SCENES.Default) && !Debug.isDebugBuild)
            scene = SCENES.Default;

        // Keeps the device screen awake while driving. OnApplicationQuit restores the system
        // setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Ending and the tutorial's disco stop start this loading animation before LoadSceneAsync,
        // so the new level turns it off once it is awake.
        LoadingAnim loading = (LoadingAnim)GameObject.FindObjectOfType(typeof(LoadingAnim));
        if (loading)
            loading.StopLoadingAnim();



        FMODIntegration.SetWorldVolume(1);

        // Reuses an active object named PostcardImage if one can be found. Otherwise the prefab is
        // instantiated and searched again. The prefab therefore needs an active PostcardImage with
        // a RawImage, whose parent holds a CanvasFadeInOut.
        GameObject PostcardComponent = GameObject.Find("PostcardImage");
        if (PostcardComponent == null)
        {
            GameObject.Instantiate(postcardCanvasPrefab);
            PostcardComponent = GameObject.Find("PostcardImage");
        }
        postcardImage = (RawImage)PostcardComponent.GetComponent(typeof(RawImage));
        backgroundFade = (CanvasFadeInOut)PostcardComponent.transform.parent.GetComponent(typeof(CanvasFadeInOut));
        backgroundFade.enabled = true;
        // A normal start calls FadeIn on the postcard layer. A resume into the arrival cutscene
        // calls FadeOutImmediate instead, which is the state Ending reaches with FadeOut and that
        // DeactivateRendering waits for as alpha 1.
        if(showPostcard && !startFromCutscene)
            backgroundFade.FadeIn();
        if(startFromCutscene)
            backgroundFade.FadeOutImmediate();

        startLocation = rg.startLocation;
        // Entered from outside the level flow, so the scene comes from the inspector and the
        // challenge from debugChallenge or SelectChallenge. The check below only logs a mismatch
        // between scene and road location and carries on.
        if (!nextLevel)
        {
            if (debugChallenge != CHALLENGES.Default)
                challenge = (int)debugChallenge;
            else
                SelectChallenge();
            tm.InitializeTopicManager();
            if (scene == SCENES.Default)
                scene = SCENES.Olga1_s1;
            selectedScene = (int)scene;
            if ((selectedScene == 1 && startLocation != LOCATIONS.Rome_l0) || 
                (selectedScene == 2 && startLocation != LOCATIONS.Civitavecchia_l1 && startLocation != LOCATIONS.Bracciano_l2) ||
                (selectedScene == 3 && startLocation != LOCATIONS.Piombino_l3 && startLocation != LOCATIONS.Siena_l4) ||
                (selectedScene == 4 && startLocation != LOCATIONS.Civitavecchia_l1) || 
                (selectedScene == 5 && startLocation != LOCATIONS.Piombino_l3 && startLocation != LOCATIONS.Siena_l4))
                Debug.LogError("AWAKE - THIS SCENE CANNOT HAPPEN IN THIS LOCATION! Scene: " + selectedScene + "Location: " + startLocation);
        }

        if (!firstScene)
            ds.expressionsManager.ScaleSprite(false);

        // The first level of a session, and every scene 1, chooses the challenge again and resets
        // the topic manager. A chain started at scene 1 therefore begins with fresh dialogue
        // state.
        if(firstScene || selectedScene == 1)
        {
            SelectChallenge();
            tm.InitializeTopicManager();
            firstScene = false;
        }

        s_currentScene = "S" + selectedScene.ToString();
        // A non-zero per-location seed overrides the generator's seed, so each location can always
        // produce the same road. The tutorial below overrides it again with tutorialSeed.
        if (levelsSeeds[(int)rg.startLocation] != 0)
            rg.seed = levelsSeeds[(int)rg.startLocation];

        // Scene 7 is the tutorial. It runs at night, with challenge 0 (no radio, night ambience),
        // and with the tutorial and S7End topics already set.
        if (selectedScene == 7)
        {
            PaletteManager.isNightTime = true;
            ds.linecodeManager.m_gTopicManager.SetTopicTo("tutorial", true);
            ds.linecodeManager.m_gTopicManager.SetTopicTo("S7End", true);
            ds.tutorial = true;
            challenge = 0;
            rg.seed = tutorialSeed;
        }
        else
        {
            PaletteManager.isNightTime = false;
            ds.tutorial = false;
        }

        // The backgrounds array is indexed by the start location's integer value, just as Ending
        // indexes it by the destination.
        postcardImage.texture = backgrounds[(int)rg.startLocation];

        // A level loaded with showPostcard false hides the postcard at once and fades up from
        // black at a quarter of the fade speed that DoEpilogue sets.
        if(!showPostcard)
        {
            backgroundFade.alpha = 0;
            UIBlackFade.fadeSpeed = 0.25f;
            UIBlackFade.FadeIn();
            showPostcard = true;
        }

        // Passing true also reaches inactive children, so the hidden epilogue canvas gets the
        // replacement font before DoEpilogue shows it.
        if (LanleLia.Text.TextManager.GetInstance().needSpecialFont())
        {
            ChangeFont[] components = epilogueCanvas.gameObject.GetComponentsInChildren<ChangeFont>(true);
            for (int i = 0, len = components.Length; i < len; i++)
                components[i].ChangeFontToArial();
        }
    }

    public virtual void Start()
    {
        ds.linecodeManager.SetUseJalranoLines(useChrisLines);

        // The tutorial's lines are filed under "S0", the same line scene that Ending switches to
        // for arrival cutscenes.
        if (!(selectedScene == 7))
            ds.linecodeManager.SetCurrentScene("S" + selectedScene.ToString());
        else
            ds.linecodeManager.SetCurrentScene("S0");

        linkToWoaInput = (WoAInput)GameObject.Find("LanleLiaManager").GetComponent(typeof(WoAInput));
        if (linkToWoaInput == null)
            Debug.LogError("MissionManager: linkToWoaInput not found");

        // This must follow the input lookup, because the duel and race set-ups use the input
        // component. It must also come before loadingScene is cleared below, since several
        // challenges skip their intro timers while loading.
        SetUpChallenge(challenge);

        // The music depends on the challenge chosen above: challenge 0 has no radio, challenge 1
        // starts a random station, and later challenges move to the next station.
        PickMusic();

        // Save-point starts need the base level topics before LoadSavePoint adds the scripted
        // topics for that point.
        if(startFromCivitavecchia || startFromBracciano || startFromPiombino || startFromSienaAngelo || startFromSienaOlga)
        {
            InitializeLevelTopics();
            LoadSavePoint();
        }
        else if(loadingScene)
        {
            // LoadState replaces the whole topic table, so InitializeLevelTopics is not called on
            // this path.
            StartCoroutine(LoadState());
            loadingScene = false;

        }
        else
            InitializeLevelTopics();

        Debug.Log("Level: [" + rg.LevelSelect + "]\n" +
                "Location: [" + startLocation + "]\n" +
                "Scene: [" + selectedScene + "]\n" +
                "Challenge: [" + challenge + "]\n");
    }

    public virtual void InitializeLevelTopics()
    {
        // Sets a topic named after the player's car enum value and one named "challenge" plus the
        // number, for example "challenge3". Dialogue can then branch on both.
        ds.linecodeManager.m_gTopicManager.SetTopicTo(rg.playerCar.selectedCar.ToString(), true);
        ds.linecodeManager.m_gTopicManager.SetTopicTo("challenge" + challenge, true);
    }

    public virtual void PickMusic()
    {
        // The global Unity random state is saved, reseeded from the clock for a varied station,
        // and restored at the end. Any other user of UnityEngine.Random continues the sequence it
        // had before.
        int seed = UnityEngine.Random.seed;
        UnityEngine.Random.seed = DateTime.Now.Millisecond;

        playRadio = true;
        bool playNews = false;

        // Challenge 0 (the tutorial) plays no radio, challenge 1 starts a random station, and each
        // later challenge continues from the previous level's station. For example, currentMusic 5
        // wraps to 0 with six stations.
        if (challenge == 0)
        {
            currentMusic = -1;
            playRadio = false;
        }
        else if (challenge == 1)
        {
            currentNews = -1;
            currentMusic = UnityEngine.Random.Range(0, musicSoundEvents.Length - 1);
        }
        else
            currentMusic = (currentMusic + 1) % musicSoundEvents.Length;

        if(!playNews && currentMusic > -1)
        {
            radioEmitter.Event = musicSoundEvents[currentMusic];
            radioEmitter.Lookup();
            radioEmitter.Play();

            // Starts the track at a random point up to 40000 ms into its FMOD timeline, so levels
            // do not all begin on the same bar.
            int randomStart = UnityEngine.Random.Range(0, 40000);
            radioEmitter.SetTimelinePosition(randomStart);
        }

        UnityEngine.Random.seed = seed;
    }

    public virtual IEnumerator StartIntroMusic()
    {
        // Plays the station-change sound to its end, then starts radio_07 at 25000 ms into its
        // timeline.
        startIntroMusic = true;

        radioEmitter.Stop();
        radioEmitter.Event = musicChangeStationSoundEvent;
        radioEmitter.Lookup();
        radioEmitter.Play();

        // The coroutine yields once per frame until the station-change sound has finished.
        while (radioEmitter.IsPlaying())
            yield return null;

        radioEmitter.Stop();
        radioEmitter.Event = "event:/Radio/radio_07";
        radioEmitter.Lookup();
        radioEmitter.Play();

        radioEmitter.SetTimelinePosition(25000);
    }

    public virtual IEnumerator FadeAudio(StudioEventEmitter emitter, bool outF, float ffDuration, float maxVolume)
    {
        // Moves the volume linearly over ffDuration seconds. With a duration of 3 and a maximum of
        // 1, a fade-out is at 0.5 after 1.5 s, and a fade-in at the same point gives 1 - 0.5 =
        // 0.5.
        float t = 0;
        while (t < ffDuration)
        {
            t += Time.deltaTime;
            float fadeVal = maxVolume * (ffDuration - t) / ffDuration;
            if (!outF) fadeVal = maxVolume - fadeVal;
            emitter.SetVolume(fadeVal);

            yield return null;
        }

    }

    public virtual void SaveState()
    {
        // The tutorial is never saved, so a save always points at a story scene.
        if (selectedScene == 7)
            return;

        // LoadScene checks this flag and the version before reading any other key.
        SaveMap.SetBool("SAVE_isPresent", true);

        // [ SAVE VERSION ]
        SaveMap.SetInt("SAVE_version", saveVersion);

        // [ SCENE ]
        SaveMap.SetString("SAVE_currentLevel", SceneManager.GetActiveScene().name);
        SaveMap.SetInt("SAVE_startLocation", (int)startLocation);
        SaveMap.SetInt("SAVE_selectedScene", selectedScene);

        // [ PASSENGER ]
        SaveMap.SetString("SAVE_passenger", ds.expressionsManager.GetCurrentPassenger());

        // [ CHALLENGE ]
        if (challenge == 2)
            SaveMap.SetInt("SAVE_collisionsCounter", collisionsCounter);
        else if (challenge == 3)
            SaveChallengeCar(0, duelChallenge.rival);
        else if (challenge == 4)
            SaveMap.SetFloat("SAVE_timeTrialChallenge", timeTrialChallenge.elapsedTime);
        else if (challenge == 5)
        {
            // During the tail-car chase, the tailed car's progress along the road is held in the
            // car controller's left path percent. It is copied to the Traffic progress first so
            // the saved values agree.
            if (inChallenge)
                tailCarChallenge.terrorist.currentPathPercent = tailCarChallenge.terrorist.carSystem.currentPathPercentLeft;

            SaveChallengeCar(0, tailCarChallenge.terrorist.carSystem);

            SaveMap.SetBool("SAVE_tailCarChallenge_terroristLost", tailCarChallenge.terroristLost);
            SaveMap.SetBool("SAVE_inChallenge", inChallenge);
        }
        else if (challenge == 7)
        {
            SaveChallengeCar(0, policeChallenge.police);
            SaveMap.SetBool("SAVE_policeChallenge_arrested", policeChallenge.arrested);


        }
        else if (challenge == 8)
        {
            // A race saves exactly three rivals, at indexes 0 to 2. LoadState reads the same three
            // indexes back.
            SaveChallengeCar(0, raceChallenge.racers[0]);
            SaveChallengeCar(1, raceChallenge.racers[1]);
            SaveChallengeCar(2, raceChallenge.racers[2]);
        }
        // [/ CHALLENGE ]

        // [ DIALOGUES ]
        StringBuilder topicList = new StringBuilder();

        // Topics are flattened to alternating key and value fields ending in '%', for example
        // "S1%True%IDLE%False%". An empty key is skipped because LoadState treats an empty field
        // as padding, and an empty key would shift every pair after it.
        foreach (KeyValuePair<string, bool> pair in TopicManager.m_aTopicSettings)
        {
            if (pair.Key != string.Empty)
            {
                topicList.Append(pair.Key);
                topicList.Append("%");
                topicList.Append(pair.Value);
                topicList.Append("%");
            }
        }

        SaveMap.SetString("SAVE_dialogues", topicList.ToString());

        // Whether the player was choosing a reply. LoadState uses it to decide whether to resume
        // from the passenger's line or to show the options again.
        SaveMap.SetBool("SAVE_showingOptions", ds.showingOptions);

        SaveMap.SetString("SAVE_playedLinecodes", ds.linecodeManager.GetPlayedLinecodes());
        SaveMap.SetString("SAVE_lastLineCode", ds.linecodeManager.lastLineCode);
        SaveMap.SetString("SAVE_lastPassengerLineCode", ds.linecodeManager.lastPassengerLineCode);
        // [/ DIALOGUES ]

        SaveMap.SetInt("SAVE_isEpilogue", isInEpilogue);

        // Marks a save made during the arrival cutscene. LoadScene uses it to skip the postcard
        // fade, and LoadState restarts Ending toward the saved endingLocation.
        SaveMap.SetBool("SAVE_isCutscene", ds.cutscene);
        SaveMap.SetInt("SAVE_endingLocation", (int)endingLocation);

        // The stored time includes the time spent in this level, so after loading it already
        // counts everything played so far; in the arrival cutscene or the epilogue it is counted already.
        SaveMap.SetFloat("SAVE_completionTime", completionTime + (endingDone || isInEpilogue != -1 ? 0 : Time.timeSinceLevelLoad));

        // [ PLAYER CAR ]
        SaveMap.SetInt("SAVE_playerCar_selectedCar", (int)rg.playerCar.selectedCar);
        // The colour is a static on the car selector, not on the car itself, so it is read and
        // restored there.
        SaveMap.SetInt("SAVE_playerCar_colorIndex", SelectCar.colorIndex);

        // Path percents are doubles on the car and Traffic components. They are stored as floats
        // because SaveMap only offers SetFloat.
        SaveMap.SetBool("SAVE_playerCar_onBranch", rg.playerCar.onBranch);
        SaveMap.SetFloat("SAVE_playerCar_currentPathPercentRight", (float)rg.playerCar.currentPathPercentRight);
        SaveMap.SetFloat("SAVE_playerCar_currentSpeed", rg.playerCar.currentSpeed);
        SaveMap.SetFloat("SAVE_playerCar_currentOffset", rg.playerCar.currentOffset);
        SaveMap.SetFloat("SAVE_playerCar_trafficPathPercent", (float)((Traffic)rg.playerCar.GetComponent(typeof(Traffic))).currentPathPercent);
        SaveMap.SetBool("SAVE_playerCar_stoppingCar", rg.playerCar.stoppingCar);
        // [/ PLAYER CAR ]

        Debug.Log("Game saved");
    }
    public virtual void SaveChallengeCar(int index, car challengeCar)
    {
        // Keys carry the index, for example SAVE_challengCar1_currentSpeed. LoadChallengeCar must
        // build them with exactly the same spelling.
        SaveMap.SetInt("SAVE_challengCar" + index + "_selectedCar", (int)challengeCar.selectedCar);
        SaveMap.SetFloat("SAVE_challengCar" + index + "_currentPathPercentRight", (float)challengeCar.currentPathPercentRight);
        SaveMap.SetFloat("SAVE_challengCar" + index + "_currentSpeed", challengeCar.currentSpeed);
        SaveMap.SetFloat("SAVE_challengCar" + index + "_currentOffset", challengeCar.currentOffset);
        SaveMap.SetFloat("SAVE_challengCar" + index + "_trafficPathPercent", (float)((Traffic)challengeCar.GetComponent(typeof(Traffic))).currentPathPercent);
    }

    public virtual void OnApplicationQuit()
    {
        // Writes the level state into SaveMap, then asks SaveManager to store it, before giving
        // the sleep timeout back to the system.
        SaveState();
        ((SaveManager)GameObject.Find("LanleLiaManager").GetComponent(typeof(SaveManager))).Save();
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    public virtual void OnApplicationPause()
    {
        // Backgrounding the app saves and stores the state in the same way as quitting, so the
        // level can be resumed later.
        SaveState();
        ((SaveManager)GameObject.Find("LanleLiaManager").GetComponent(typeof(SaveManager))).Save();
    }

    /// <summary>
    /// Reads only what is needed to pick and open the saved scene. The rest is read by LoadState
    /// once the new scene's Start sees loadingScene.
    /// </summary>
    public static void LoadScene()
    {
        bool isPresent = SaveMap.GetBool("SAVE_isPresent", false);
        int version = SaveMap.GetInt("SAVE_version", 0);

        // Without a save, or with a save of another version, the method only logs a warning and
        // loads nothing.
        if (isPresent && version == saveVersion)
        {
            string loadedScene = SaveMap.GetString("SAVE_currentLevel");
            if(debugLoad)
                Debug.Log("loadedScene: " + loadedScene);

            startLocation = (LOCATIONS)SaveMap.GetInt("SAVE_startLocation");
            selectedScene = SaveMap.GetInt("SAVE_selectedScene");
            if (debugLoad)
                Debug.Log("selectedScene: " + selectedScene);

            if (SaveMap.GetBool("SAVE_isCutscene"))
                startFromCutscene = true;

            // Both statics outlive the load. showPostcard is forced back on in case a level
            // transition had cleared it.
            loadingScene = true;
            showPostcard = true;
            SceneManager.LoadSceneAsync(loadedScene);

        }
        else if(!isPresent)
        {
            Debug.LogWarning("No save available");
        }
        else if(version != saveVersion)
        {
            Debug.LogWarning("Save file has a different version: " + version + "/" + saveVersion);
        }
    }

    public virtual IEnumerator LoadState()
    {
        // [ DIALOGUES ]
        string dialogueList = SaveMap.GetString("SAVE_dialogues");

        // "S1%True%IDLE%False%" splits into S1, True, IDLE, False and a trailing empty field. Each
        // non-empty field is a key, the field after it is its value, and the loop skips the pair
        // with the extra increment.
        string[] topics = dialogueList.Split('%');
        Dictionary<string, bool> topicsDictionary = new Dictionary<string, bool>();

        string topic = string.Empty;

        for (int i = 0; i < topics.Length; i++)
        {
            if (topics[i] != string.Empty)
            {
                topic = topics[i];
                i++;
                string boolValue = topics[i];

                bool bValue = false;

                // SaveState writes bool.ToString(), which gives "True" or "False". Comparing in
                // upper case accepts either. Any other text logs an error and stores false.
                if (boolValue.ToUpper() == "TRUE")
                    bValue = true;
                else if (boolValue.ToUpper() == "FALSE")
                    bValue = false;
                else
                    Debug.LogError("Error in reading topicsDictionary");

                // Dictionary.Add throws on a repeated key. A save written by SaveState holds each
                // key once, because it was enumerated from a dictionary.
                topicsDictionary.Add(topic, bValue);
                if (debugLoad)
                    Debug.Log("topic: " + topic + " bValue: " + boolValue);
            }
        }
        // Replaces the shared topic table outright, so any topic not in the save is gone after
        // loading.
        TopicManager.m_aTopicSettings = topicsDictionary;

        playedLinecodes = SaveMap.GetString("SAVE_playedLinecodes");
        ds.linecodeManager.SetPlayedLinecodes(playedLinecodes);
        lastLineCode = SaveMap.GetString("SAVE_lastLineCode");
        if (debugLoad)
            Debug.Log("lastLineCode: " + lastLineCode);
        // The last line spoken goes to the dialogue system as the line to resume from.
        ds.sLastLineBeforeStop = lastLineCode;



        bool isCutscene = SaveMap.GetBool("SAVE_isCutscene");
        if (debugLoad)
            Debug.Log("isCutscene: " + isCutscene);
        int isEpilogue = SaveMap.GetInt("SAVE_isEpilogue", -1);
        if(debugLoad)
            Debug.Log("isEpilogue: " + isEpilogue);

        completionTime = SaveMap.GetFloat("SAVE_completionTime");

        // A save made during the epilogue skips the level entirely: it replays that ending and
        // opens the credits scene.
        if(isEpilogue != -1)
        {
            rg.playerCar.enabled = false;
            selectedEnding = isEpilogue;
            yield return StartCoroutine(DoEpilogue(isEpilogue));
            Credits.showCredits = false;
            EndingScreen.showEnding = true;
            TitleSequenceManager.showTitles = false;
            SceneManager.LoadScene("CREDITS");
            yield break;
        }

        // An empty or missing passenger string leaves the passenger the scene already set up.
        string sPassengerCharacter = SaveMap.GetString("SAVE_passenger");
        if (sPassengerCharacter != null && sPassengerCharacter != string.Empty)
            ds.expressionsManager.SetCurrentPassenger(sPassengerCharacter);
        // [/ DIALOGUES ]

        // [ PLAYER CAR ]
        SelectCar.selectedCar = SaveMap.GetInt("SAVE_playerCar_selectedCar");
        if (debugLoad)
            Debug.Log("rg.playerCar.selectedCar: " + rg.playerCar.selectedCar);
        SelectCar.colorIndex = SaveMap.GetInt("SAVE_playerCar_colorIndex");
        rg.playerCar.CarSetup();

        rg.playerCar.onBranch = SaveMap.GetBool("SAVE_playerCar_onBranch");
        if (debugLoad)
            Debug.Log("rg.playerCar.onBranch: " + rg.playerCar.onBranch);

        rg.playerCar.currentPathPercentRight = SaveMap.GetFloat("SAVE_playerCar_currentPathPercentRight");
        // Both path-percent fields get the single saved value, so neither lane side keeps an old
        // position.
        rg.playerCar.currentPathPercentLeft = rg.playerCar.currentPathPercentRight;
        if (debugLoad)
            Debug.Log("rg.playerCar.currentPathPercentRight: " + rg.playerCar.currentPathPercentRight);

        rg.playerCar.currentSpeed = SaveMap.GetFloat("SAVE_playerCar_currentSpeed");
        if (debugLoad)
            Debug.Log("rg.playerCar.currentSpeed: " + rg.playerCar.currentSpeed);

        rg.playerCar.currentOffset = SaveMap.GetFloat("SAVE_playerCar_currentOffset");
        // The lateral target is set to the restored offset, so the car holds its lane instead of
        // moving toward the scene's starting target.
        rg.playerCar.targetValue = rg.playerCar.currentOffset;
        if (debugLoad)
            Debug.Log("rg.playerCar.currentOffset: " + rg.playerCar.currentOffset);

        ((Traffic)rg.playerCar.GetComponent(typeof(Traffic))).currentPathPercent = SaveMap.GetFloat("SAVE_playerCar_trafficPathPercent");
        if (debugLoad)
            Debug.Log("rg.playerCar.trafficPathPercent: " + ((Traffic)rg.playerCar.GetComponent(typeof(Traffic))).currentPathPercent);

        // The saved stopping state is applied as a forced stop, so a car that was pulling in at a
        // stop stays stopped.
        rg.playerCar.forceStopCar = SaveMap.GetBool("SAVE_playerCar_stoppingCar");
        if (debugLoad)
            Debug.Log("rg.playerCar.forceStopCar: " + rg.playerCar.forceStopCar);
        // [/ PLAYER CAR ]

        if (isCutscene)
        {
            int endingLocation = SaveMap.GetInt("SAVE_endingLocation");
            if (debugLoad)
                Debug.Log("endingLocation: " + endingLocation);
            StartCoroutine(Ending((LOCATIONS)endingLocation));
        }
        else
        {
            // [ DIALOGUES ]
            lastPassengerLineCode = SaveMap.GetString("SAVE_lastPassengerLineCode");
            if (debugLoad)
                Debug.Log("lastPassengerLineCode: " + lastPassengerLineCode);
            // With no reply options showing and a passenger line saved, dialogue resumes from the
            // passenger's line.
            if (!SaveMap.GetBool("SAVE_showingOptions") && (lastPassengerLineCode != null && lastPassengerLineCode != string.Empty))
                ds.startFromPassenger = true;
            
            // If reply options were showing, the last line is dropped so the options are offered
            // again.
            if (SaveMap.GetBool("SAVE_showingOptions"))
                lastLineCode = string.Empty;

            // [ CHALLENGE ]
            if (challenge == 2)
                collisionsCounter = SaveMap.GetInt("SAVE_collisionsCounter");
            else if (challenge == 3)
                LoadChallengeCar(0, duelChallenge.rival);
            else if (challenge == 4)
                timeTrialChallenge.elapsedTime = SaveMap.GetFloat("SAVE_timeTrialChallenge");
            else if (challenge == 5)
            {
                LoadChallengeCar(0, tailCarChallenge.terrorist.carSystem);

                tailCarChallenge.terroristLost = SaveMap.GetBool("SAVE_tailCarChallenge_terroristLost");
                // A tailed car that was already lost stays hidden. Otherwise, if the chase was
                // under way when saved, StartChallenge puts the car back under AI with the
                // restored values.
                if (tailCarChallenge.terroristLost)
                    tailCarChallenge.terrorist.gameObject.SetActive(false);
                else if(SaveMap.GetBool("SAVE_inChallenge"))
                    StartChallenge();
            }
            else if (challenge == 6)
            {
                // Once the bank stop's topic exists, the stop at index 2 is turned into an
                // ordinary road block, so the player is not halted there again.
                if (topicsDictionary.ContainsKey("BANKSTOP"))
                {
                    stopBlocks[2].stopTopic = string.Empty;
                    stopBlocks[2].isStop = false;
                }
            }
            else if(challenge == 7)
            {
                LoadChallengeCar(0, policeChallenge.police);
                policeChallenge.arrested = SaveMap.GetBool("SAVE_policeChallenge_arrested");

                // A saved arrest jumps straight to the arrest's end state. The player car rides on
                // as traffic, from the restored Traffic progress.
                if (policeChallenge.arrested)
                    ArrestAfterLoading(rg.playerCar.trafficScript);
            }
            else if (challenge == 8)
            {
                LoadChallengeCar(0, raceChallenge.racers[0]);
                LoadChallengeCar(1, raceChallenge.racers[1]);
                LoadChallengeCar(2, raceChallenge.racers[2]);
            }
            // [/ CHALLENGE ]
        }

        Debug.Log("Game loaded");
    }

    public virtual void LoadChallengeCar(int index, car challengeCar)
    {
        // The exact inverse of SaveChallengeCar for the same index. Keys that are missing come
        // back as SaveMap's defaults.
        challengeCar.selectedCar = (CARS)SaveMap.GetInt("SAVE_challengCar" + index + "_selectedCar");
        if (debugLoad)
            Debug.Log("challengeCar.selectedCar: " + challengeCar.selectedCar);

        challengeCar.currentPathPercentRight = SaveMap.GetFloat("SAVE_challengCar" + index + "_currentPathPercentRight");
        challengeCar.currentPathPercentLeft = challengeCar.currentPathPercentRight;
        if (debugLoad)
            Debug.Log("challengeCar.currentPathPercentRight: " + challengeCar.currentPathPercentRight);

        challengeCar.currentSpeed = SaveMap.GetFloat("SAVE_challengCar" + index + "_currentSpeed");
        if (debugLoad)
            Debug.Log("challengeCar.currentSpeed: " + challengeCar.currentSpeed);
        

        challengeCar.currentOffset = SaveMap.GetFloat("SAVE_challengCar" + index + "_currentOffset");
        challengeCar.targetValue = challengeCar.currentOffset;
        if (debugLoad)
            Debug.Log("challengeCar.currentOffset: " + challengeCar.currentOffset);

        ((Traffic)challengeCar.GetComponent(typeof(Traffic))).currentPathPercent = SaveMap.GetFloat("SAVE_challengCar" + index + "_trafficPathPercent");
        if (debugLoad)
            Debug.Log("challengeCar.trafficPathPercent: " + ((Traffic)challengeCar.GetComponent(typeof(Traffic))).currentPathPercent);
    }

    public virtual void LoadSavePoint()
    {
        // Each branch adds the topics a player would have set by reaching that point, on top of
        // those set in Start. Dictionary.Add throws if a key is already present, so none of these
        // may be in the table yet.
        Dictionary<string, bool> topicsDictionary;

        if (startFromCivitavecchia)
        {
            topicsDictionary = TopicManager.m_aTopicSettings;
            topicsDictionary.Add("S1", true);
            topicsDictionary.Add("CIVITAVECCHIA", true);
            topicsDictionary.Add("IDLE", false);
            topicsDictionary.Add("NOBOOM", true);
            topicsDictionary.Add("NOBOOMKNOW", true);
            topicsDictionary.Add("NOBOOMTELL", true);
            topicsDictionary.Add("NOBOOMPREGNANT", true);
            topicsDictionary.Add("CIVITAPREGNANT", true);
            topicsDictionary.Add("OLGABOOM", true);
            topicsDictionary.Add("CIVITALEAVE", true);
            topicsDictionary.Add("CIVITAREASON", true);
            topicsDictionary.Add("CIVITAROT", true);
            topicsDictionary.Add("CIVITAFAR", true);
            topicsDictionary.Add("CIVITAMEAN", true);
            topicsDictionary.Add("CIVITASEPARATE", true);
            topicsDictionary.Add("OLGATOILET", true);
            topicsDictionary.Add("LELLAWAIT", true);
            topicsDictionary.Add("ANGELO", true);
            topicsDictionary.Add("ANGELOJERK", true);
            topicsDictionary.Add("ANGELOALRIGHT", true);
            topicsDictionary.Add("ANGELONAME", true);
            topicsDictionary.Add("ANGELOGORILLA", true);
            topicsDictionary.Add("ANGELOALFA", true);
            topicsDictionary.Add("ANGELORACING", true);
            topicsDictionary.Add("ANGELODEAD", true);
            topicsDictionary.Add("ANGELOACCIDENT", true);
            topicsDictionary.Add("ANGELOPORT", true);
            topicsDictionary.Add("ANGELOFRANCE", true);
            topicsDictionary.Add("SAVE_CIVITAVECCHIA", true);
            ds.expressionsManager.SetCurrentPassenger("Angelo");
            startFromCutscene = true;
            // This save point resumes directly in the arrival cutscene at Civitavecchia.
            // startFromCutscene makes Ending skip its postcard fade and restore played linecodes.
            StartCoroutine(Ending(LOCATIONS.Civitavecchia_l1));
        }
        else if(startFromBracciano)
        {
            topicsDictionary = TopicManager.m_aTopicSettings;
            topicsDictionary.Add("S1", true);
            topicsDictionary.Add("CHALLENGE1", true);
            topicsDictionary.Add("IDLE", false);
            topicsDictionary.Add("BUFFER", true);
            topicsDictionary.Add("BRACCIANO", true);
            topicsDictionary.Add("SPEAK", true);
            topicsDictionary.Add("NOBOOM", true);
            topicsDictionary.Add("NOBOOMKNOW", true);
            topicsDictionary.Add("NOBOOMTELL", true);
            topicsDictionary.Add("NOBOOMPREGNANT", true);
            topicsDictionary.Add("BRACCIANOPREGNANT", true);
            topicsDictionary.Add("OLGABOOM", true);
            topicsDictionary.Add("BRACCIANOBELLY", true);
            topicsDictionary.Add("BRACCIANOSAYING", true);
            topicsDictionary.Add("BRACCIANODISCO", true);
            topicsDictionary.Add("BRACCIANOPOINT", true);
            topicsDictionary.Add("BRACCIANODANCE", true);
            topicsDictionary.Add("BRACCIANODANCECONTINUE", true);
            topicsDictionary.Add("BRACCIANOMODERN", true);
            topicsDictionary.Add("BRACCIANOSORRY", true);
            topicsDictionary.Add("BRACCIANOSORRYCONTINUE", true);
            topicsDictionary.Add("BRACCIANOCRAVINGS", true);
            topicsDictionary.Add("BRACCIANOARTICHOKES", true);
            topicsDictionary.Add("BRACCIANOOSTERIA", true);
            topicsDictionary.Add("BRACCIANOTREAT", true);
            topicsDictionary.Add("BRACCIANOHURRY", true);
            topicsDictionary.Add("BRACCIANOCHALLENGE", true);
            topicsDictionary.Add("BRACCIANOPRICK", true);
            topicsDictionary.Add("BRACCIANOCAR", true);
            topicsDictionary.Add("BRACCIANOOLGAIN", true);
            topicsDictionary.Add("BRACCIANOLELLACRAZY", true);
            topicsDictionary.Add("BRACCIANOALLIN", true);
            topicsDictionary.Add("BRACCIANOSIENA", true);
            topicsDictionary.Add("BRACCIANOSEEYOU", true);
            topicsDictionary.Add("S1END", true);
            topicsDictionary.Add("SAVE_BRACCIANO", true);
            // This save point starts the level normally, with the scripted topics and passenger
            // already set.
            ds.expressionsManager.SetCurrentPassenger("Olga");
        }
        else if (startFromPiombino)
        {
            topicsDictionary = TopicManager.m_aTopicSettings;
            topicsDictionary.Add("S1", true);
            topicsDictionary.Add("CHALLENGE1", true);
            topicsDictionary.Add("CIVITAVECCHIA", true);
            topicsDictionary.Add("IDLE", false);
            topicsDictionary.Add("BUFFER", true);
            topicsDictionary.Add("NOBOOM", true);
            topicsDictionary.Add("NOBOOMKNOW", true);
            topicsDictionary.Add("NOBOOMTELL", true);
            topicsDictionary.Add("NOBOOMPREGNANT", true);
            topicsDictionary.Add("CIVITAPREGNANT", true);
            topicsDictionary.Add("OLGABOOM", true);
            topicsDictionary.Add("CIVITALEAVE", true);
            topicsDictionary.Add("CIVITAREASON", true);
            topicsDictionary.Add("CIVITAROT", true);
            topicsDictionary.Add("CIVITAFAR", true);
            topicsDictionary.Add("CIVITAMEAN", true);
            topicsDictionary.Add("CIVITASEPARATE", true);
            topicsDictionary.Add("OLGATOILET", true);
            topicsDictionary.Add("LELLAWAIT", true);
            topicsDictionary.Add("ANGELO", true);
            topicsDictionary.Add("ANGELOJERK", true);
            topicsDictionary.Add("ANGELOALRIGHT", true);
            topicsDictionary.Add("ANGELONAME", true);
            topicsDictionary.Add("ANGELOGORILLA", true);
            topicsDictionary.Add("ANGELOALFA", true);
            topicsDictionary.Add("ANGELORACING", true);
            topicsDictionary.Add("ANGELODEAD", true);
            topicsDictionary.Add("ANGELOACCIDENT", true);
            topicsDictionary.Add("ANGELOPORT", true);
            topicsDictionary.Add("ANGELOFRANCE", true);
            topicsDictionary.Add("LELLAFRANCE", true);
            topicsDictionary.Add("CIVITASWITCH", true);
            topicsDictionary.Add("SWITCHANGELO", true);
            topicsDictionary.Add("ANGELOHELP", true);
            topicsDictionary.Add("LELLAALONE", true);
            topicsDictionary.Add("LANCIAAURELIASELECT", true);
            topicsDictionary.Add("LELLADRIVE", true);
            topicsDictionary.Add("LELLASWEETIE", true);
            topicsDictionary.Add("LELLAWHAT", true);
            topicsDictionary.Add("S1END", true);
            topicsDictionary.Add("LANCIAAURELIA", true);
            topicsDictionary.Add("CHALLENGE6", true);
            topicsDictionary.Add("CIVITAPRISON", true);
            topicsDictionary.Add("CHALLENGE6STARTLELLA", true);
            topicsDictionary.Add("CHALLENGE6START", true);
            topicsDictionary.Add("CH6END", true);
            topicsDictionary.Add("BANKPASSED", true);
            topicsDictionary.Add("S4", true);
            topicsDictionary.Add("PIOMBINO", true);
            topicsDictionary.Add("ANGELOWORRIEDPIOMBINO", true);
            topicsDictionary.Add("ANGELOWORRIEDCONTINUE", true);
            topicsDictionary.Add("ANGELOWORRIEDSERIOUS", true);
            topicsDictionary.Add("ANGELOWORRIEDBANKS", true);
            topicsDictionary.Add("ANGELOWORRIEDYES", true);
            topicsDictionary.Add("ANGELOWORRIEDROB", true);
            topicsDictionary.Add("ANGELOWORRIEDWHAT", true);
            topicsDictionary.Add("ANGELOWORRIEDLIVING", true);
            topicsDictionary.Add("ANGELOWORRIEDFRENCH", true);
            topicsDictionary.Add("ANGELOWORRIEDNICE", true);
            topicsDictionary.Add("ANGELOWORRIEDADDICT", true);
            topicsDictionary.Add("LASTHEIST", true);
            topicsDictionary.Add("LASTHEISTWANTED", true);
            topicsDictionary.Add("LASTHEISTWHO", true);
            topicsDictionary.Add("LASTHEISTLIFE", true);
            topicsDictionary.Add("S4END", true);
            ds.expressionsManager.SetCurrentPassenger("Angelo");
        }
        else if (startFromSienaAngelo)
        {
            topicsDictionary = TopicManager.m_aTopicSettings;
            topicsDictionary.Add("S1", true);
            topicsDictionary.Add("CHALLENGE1", true);
            topicsDictionary.Add("IDLE", false);
            topicsDictionary.Add("CIVITAVECCHIA", true);
            topicsDictionary.Add("NOBOOM", true);
            topicsDictionary.Add("NOBOOMKNOW", true);
            topicsDictionary.Add("NOBOOMTELL", true);
            topicsDictionary.Add("NOBOOMPREGNANT", true);
            topicsDictionary.Add("CIVITAPREGNANT", true);
            topicsDictionary.Add("OLGABOOM", true);
            topicsDictionary.Add("CIVITALEAVE", true);
            topicsDictionary.Add("CIVITAREASON", true);
            topicsDictionary.Add("CIVITAROT", true);
            topicsDictionary.Add("CIVITAFAR", true);
            topicsDictionary.Add("CIVITAMEAN", true);
            topicsDictionary.Add("CIVITASEPARATE", true);
            topicsDictionary.Add("OLGATOILET", true);
            topicsDictionary.Add("LELLAWAIT", true);
            topicsDictionary.Add("ANGELO", true);
            topicsDictionary.Add("ANGELOJERK", true);
            topicsDictionary.Add("ANGELOALRIGHT", true);
            topicsDictionary.Add("ANGELONAME", true);
            topicsDictionary.Add("ANGELOGORILLA", true);
            topicsDictionary.Add("ANGELOALFA", true);
            topicsDictionary.Add("ANGELORACING", true);
            topicsDictionary.Add("ANGELODEAD", true);
            topicsDictionary.Add("ANGELOACCIDENT", true);
            topicsDictionary.Add("ANGELOPORT", true);
            topicsDictionary.Add("ANGELOFRANCE", true);
            topicsDictionary.Add("LELLAFRANCE", true);
            topicsDictionary.Add("CIVITASWITCH", true);
            topicsDictionary.Add("SWITCHANGELO", true);
            topicsDictionary.Add("ANGELOHELP", true);
            topicsDictionary.Add("LELLAALONE", true);
            topicsDictionary.Add("LANCIAAURELIASELECT", true);
            topicsDictionary.Add("LELLADRIVE", true);
            topicsDictionary.Add("LELLASWEETIE", true);
            topicsDictionary.Add("LELLAWHAT", true);
            topicsDictionary.Add("S1END", true);
            topicsDictionary.Add("CHALLENGE6", true);
            topicsDictionary.Add("CIVITAPRISON", true);
            topicsDictionary.Add("BANK", true);
            topicsDictionary.Add("BANKPASSED", true);
            topicsDictionary.Add("CHALLENGE6STARTLELLA", true);
            topicsDictionary.Add("CHALLENGE6START", true);
            topicsDictionary.Add("CH6END", true);
            topicsDictionary.Add("POLICECHECKCHECK", true);
            topicsDictionary.Add("SIENA", true);
            topicsDictionary.Add("ANGELOWORRIEDSIENA", true);
            topicsDictionary.Add("ANGELOWORRIEDCONTINUE", true);
            topicsDictionary.Add("PALIOSIENA", true);
            topicsDictionary.Add("ANGELOWORRIEDSERIOUS", true);
            topicsDictionary.Add("ANGELOWORRIEDBANKS", true);
            topicsDictionary.Add("ANGELOWORRIEDYES", true);
            topicsDictionary.Add("ANGELOWORRIEDROB", true);
            topicsDictionary.Add("ANGELOWORRIEDWHAT", true);
            topicsDictionary.Add("ANGELOWORRIEDLIVING", true);
            topicsDictionary.Add("ANGELOWORRIEDFRENCH", true);
            topicsDictionary.Add("ANGELOWORRIEDNICE", true);
            topicsDictionary.Add("ANGELOWORRIEDADDICT", true);
            topicsDictionary.Add("POLICEHEART", true);
            topicsDictionary.Add("ANGELOSPLITNO", true);
            topicsDictionary.Add("MEETJACKY", true);
            topicsDictionary.Add("MEETJACKYFAN", true);
            topicsDictionary.Add("MEETJACKYLUCKY", true);
            topicsDictionary.Add("MEETJACKYPECULIAR", true);
            topicsDictionary.Add("MEETJACKYINTRODUCE", true);
            topicsDictionary.Add("MEETJACKYNICE", true);
            topicsDictionary.Add("MEETJACKYNICECONTINUE", true);
            topicsDictionary.Add("MEETJACKYSURE", true);
            topicsDictionary.Add("MEETJACKYSTRATOS", true);
            topicsDictionary.Add("LANCIAYES", true);
            topicsDictionary.Add("LANCIAYESWIN", true);
            topicsDictionary.Add("LANCIAYESPLEASURE", true);
            topicsDictionary.Add("RACEREADY", true);
            topicsDictionary.Add("S4END", true);
            ds.expressionsManager.SetCurrentPassenger("Angelo");
        }
        else if (startFromSienaOlga)
        {
            topicsDictionary = TopicManager.m_aTopicSettings;
            topicsDictionary.Add("S1", true);
            topicsDictionary.Add("IDLE", false);
            topicsDictionary.Add("CHALLENGE1", true);
            topicsDictionary.Add("BRACCIANO", true);
            topicsDictionary.Add("NOBOOM", true);
            topicsDictionary.Add("NOBOOMKNOW", true);
            topicsDictionary.Add("NOBOOMTELL", true);
            topicsDictionary.Add("NOBOOMPREGNANT", true);
            topicsDictionary.Add("BRACCIANOPREGNANT", true);
            topicsDictionary.Add("OLGABOOM", true);
            topicsDictionary.Add("BRACCIANOBELLY", true);
            topicsDictionary.Add("BRACCIANOSAYING", true);
            topicsDictionary.Add("BRACCIANODISCO", true);
            topicsDictionary.Add("BRACCIANOPOINT", true);
            topicsDictionary.Add("BRACCIANODANCE", true);
            topicsDictionary.Add("BRACCIANODANCECONTINUE", true);
            topicsDictionary.Add("BRACCIANOMODERN", true);
            topicsDictionary.Add("BRACCIANOSORRY", true);
            topicsDictionary.Add("BRACCIANOSORRYCONTINUE", true);
            topicsDictionary.Add("BRACCIANOCRAVINGS", true);
            topicsDictionary.Add("BRACCIANOARTICHOKES", true);
            topicsDictionary.Add("BRACCIANOOSTERIA", true);
            topicsDictionary.Add("BRACCIANOTREAT", true);
            topicsDictionary.Add("BRACCIANOHURRY", true);
            topicsDictionary.Add("BRACCIANOCHALLENGE", true);
            topicsDictionary.Add("BRACCIANOPRICK", true);
            topicsDictionary.Add("BRACCIANOCAR", true);
            topicsDictionary.Add("BRACCIANOOLGAIN", true);
            topicsDictionary.Add("BRACCIANOLELLACRAZY", true);
            topicsDictionary.Add("BRACCIANOALLIN", true);
            topicsDictionary.Add("BRACCIANOSIENA", true);
            topicsDictionary.Add("BRACCIANOSEEYOU", true);
            topicsDictionary.Add("S1END", true);
            topicsDictionary.Add("CHALLENGE3COMPLETE", true);
            topicsDictionary.Add("S2", true);
            topicsDictionary.Add("SIENA", true);
            topicsDictionary.Add("BELLO", true);
            topicsDictionary.Add("BELLORULES", true);
            topicsDictionary.Add("BELLOPEOPLE", true);
            topicsDictionary.Add("BELLOCOMMIES", true);
            topicsDictionary.Add("BELLOHANDSOFF", true);
            topicsDictionary.Add("BELLODO", true);
            topicsDictionary.Add("BELLOCIRCEO", true);
            topicsDictionary.Add("BELLOJOKE", true);
            topicsDictionary.Add("BELLOCAR", true);
            topicsDictionary.Add("BELLOCHALLENGE", true);
            topicsDictionary.Add("BELLOHELL", true);
            topicsDictionary.Add("BELLOCREEPY", true);
            topicsDictionary.Add("BELLOPROBLEM", true);
            topicsDictionary.Add("OLGAPROBLEM", true);
            topicsDictionary.Add("OLGASTILLUP", true);
            topicsDictionary.Add("OLGADUNNO", true);
            topicsDictionary.Add("BOTHSECRETS1", true);
            topicsDictionary.Add("BOTHSECRETSKIDNAPPED", true);
            topicsDictionary.Add("SAVE_SIENAOLGA", true);
            ds.expressionsManager.SetCurrentPassenger("Olga");
            startFromCutscene = true;
            // Like the first save point, this one resumes directly in the arrival cutscene, here
            // at Siena.
            StartCoroutine(Ending(LOCATIONS.Siena_l4));
        }
    }

    public virtual void SelectChallenge()
    {
        // Maps scene and start location to a challenge. For example, scene 2 from Bracciano gives
        // 3 and scene 5 from Siena gives 8. Any combination not listed keeps the previous value
        // and logs an error.
        if (selectedScene == 1)
            challenge = 1;
        else if (selectedScene == 2 && startLocation == LOCATIONS.Civitavecchia_l1)
            challenge = 2;
        else if (selectedScene == 2 && startLocation == LOCATIONS.Bracciano_l2)
            challenge = 3;
        else if (selectedScene == 3 && startLocation == LOCATIONS.Piombino_l3)
            challenge = 4;
        else if (selectedScene == 3 && startLocation == LOCATIONS.Siena_l4)
            challenge = 5;
        else if (selectedScene == 4)
            challenge = 6;
        else if (selectedScene == 5 && startLocation == LOCATIONS.Piombino_l3)
            challenge = 7;
        else if (selectedScene == 5 && startLocation == LOCATIONS.Siena_l4)
            challenge = 8;
        else if (selectedScene == 6)
            challenge = 9;
        else if (selectedScene == 7)
            challenge = 0;
        else
            Debug.LogError("SELECT CHALLENGE - THIS SCENE CANNOT HAPPEN IN THIS LOCATION! Scene: " + selectedScene + "Location: " + startLocation);
    }

    public virtual void SelectNewCar()
    {
        // Checks the first 12 car enum values, reading each name's "Select" topic. It takes the
        // first selected car that differs from the current one and resets its colour to 0.
        for (int i = 0; i < 12; i++)
        {
            string carTopic = Enum.GetName(typeof(CARS), i);
            if (ds.linecodeManager.m_gTopicManager.GetTopicValue(carTopic + "Select", false) && !(SelectCar.selectedCar == i))
            {
                SelectCar.selectedCar = i;
                SelectCar.colorIndex = 0;
                break;
            }
        }

        // One specific car's Select topic overrides any choice made by the loop above.
        if (ds.linecodeManager.m_gTopicManager.GetTopicValue("Renault4GTLSelect", false))
        {
            SelectCar.selectedCar = (int)CARS.Renault4GTL;
            SelectCar.colorIndex = 0;
        }
    }

    public virtual void SetUpChallenge(int challengNo)
    {
        switch (challengNo)
        {
            case 0:
                return;
            case 1: // Dialogue
                return;
            case 2: // Collisions
                return;
            case 3: // Duel
                // The rival's car depends on the player's: the listed cars face one rival model,
                // and all others face the other.
                if (rg.playerCar.selectedCar == CARS.Fiat127 ||
                    rg.playerCar.selectedCar == CARS.Citroen2cv ||
                    rg.playerCar.selectedCar == CARS.Renault4GTL ||
                    rg.playerCar.selectedCar == CARS.VolkswagenTransporter ||
                    rg.playerCar.selectedCar == CARS.InnocentiMini ||
                    rg.playerCar.selectedCar == CARS.PiaggioApe ||
                    rg.playerCar.selectedCar == CARS.Police ||
                    rg.playerCar.selectedCar == CARS.LotusEsprit)
                    duelChallenge.rival.selectedCar = CARS.CitroenSM;
                else
                    duelChallenge.rival.selectedCar = CARS.LotusEsprit;
                // trafficCar is true while the rival's object is activated and false again
                // straight after.
                duelChallenge.rival.trafficCar = true;
                duelChallenge.rival.gameObject.SetActive(true);
                duelChallenge.rival.trafficCar = false;
                // The rival's top speed is 95% of the player's. For example, 2.0 gives 1.9, so a
                // player who keeps the throttle open can pull ahead.
                duelChallenge.rival.topSpeed = rg.playerCar.topSpeed * 0.95f;
                duelChallenge.rival.accelTime = 5;
                duelChallenge.rival.SetColor(0);
                duelChallenge.rival.turnSpeedFactor = 4;
                // On a fresh start, automatic acceleration is held off for the first 4 seconds. A
                // loaded game skips this delay.
                if (!loadingScene)
                {
                    linkToWoaInput.SetAccelerateToggle(false);
                    StartCoroutine(AccelerateAfter(4));
                }
                return;
            case 4: // Time Trial
                // A faster car gets less time. A top speed of 2 gives 360 - 148 = 212 seconds, and
                // EvaluateChallenge counts elapsedTime against that limit.
                timeTrialChallenge.maxTime = 360 - 74 * rg.playerCar.topSpeed;
                return;
            case 5: // Tail car
                // Places the tailed car on the main road spline at 20% of its length, driving
                // forward.
                tailCarChallenge.terrorist.gameObject.SetActive(true);
                tailCarChallenge.terrorist.spline = rg.splineSystem1a;
                tailCarChallenge.terrorist.direction = 1;
                tailCarChallenge.terrorist.roadLength = rg.primary_road_length;
                tailCarChallenge.terrorist.rg = rg;
                tailCarChallenge.terrorist.currentPathPercent = 0.2f;
                car terroristCarController = tailCarChallenge.terrorist.carSystem;
                terroristCarController.carCollider.gameObject.GetComponent<Renderer>().material.color = tailCarChallenge.carColor;
                terroristCarController.topSpeed = rg.playerCar.topSpeed;

                // The tailed car is appended to the main road's traffic array. It then takes part
                // in CheckTrafficCollisions and sees the same local traffic as the other cars.
                List<Traffic> currentTraffic = new List<Traffic>(rg.aiCars1a);
                currentTraffic.Add(tailCarChallenge.terrorist);
                rg.aiCars1a = currentTraffic.ToArray();
                tailCarChallenge.terrorist.localTraffic = rg.aiCars1a;
                return;
            case 6: // Burglary
                return;
            case 7: // Police Check
                policeChallenge.police.selectedCar = CARS.Police;
                policeChallenge.police.trafficCar = true;
                // On a fresh start the police car appears 6 seconds in. A loaded game activates it
                // at once, before LoadChallengeCar restores its position.
                if (loadingScene)
                    StartCoroutine(SetPoliceActiveAfter(0));
                else
                    StartCoroutine(SetPoliceActiveAfter(6));

                // Lighting switches from distance-based to a 130-unit timed day cycle for this
                // challenge.
                pm.distanceBased = false;
                pm.dayLength = 130;
                return;
            case 8: // Handbrake
                raceChallenge.raceLights[0].SetActive(true);
                rg.playerCar.CarSetup();
                // The player car starts AI-held, with no autostart, until StartRace releases it at
                // the green light.
                rg.playerCar.aiCar = true;
                rg.playerCar.autostart = false;
                int racerColor = 0;
                // Rivals get 99%, 95% and 90% of the player's top speed, by index.
                for (int i = 0; i < raceChallenge.racers.Length; i++)
                {
                    raceChallenge.racers[i].gameObject.SetActive(true);
                    raceChallenge.racers[i].topSpeed = rg.playerCar.topSpeed;
                    if (i == 0)
                        raceChallenge.racers[i].topSpeed = raceChallenge.racers[i].topSpeed * 0.99f;
                    else if (i == 1)
                        raceChallenge.racers[i].topSpeed = raceChallenge.racers[i].topSpeed * 0.95f;
                    else if (i == 2)
                        raceChallenge.racers[i].topSpeed = raceChallenge.racers[i].topSpeed * 0.9f;
                    
                    // Rival colours count up from 0 and skip the player's colour. With the player
                    // on colour 1, the rivals get 0, 2 and 3.
                    if (racerColor == SelectCar.colorIndex)
                        racerColor = racerColor + 1;
                    raceChallenge.racers[i].SetColor(racerColor);
                    racerColor = racerColor + 1;
                }

                raceChallenge.raceStart.SetActive(true);
                raceChallenge.raceEnd.SetActive(true);
                // The finish line sits on the same block at which Update would start the ending,
                // so the race is decided just before the arrival.
                raceChallenge.raceEnd.transform.position = rg.mainRoadBlocks[rg.primary_road_length - this.endingRoadBlocs].transform.position;
                raceChallenge.raceEnd.transform.rotation = rg.mainRoadBlocks[rg.primary_road_length - this.endingRoadBlocs].transform.rotation;
                raceChallenge.checkRaceEnd = (CheckRaceEnd)raceChallenge.raceEnd.GetComponent(typeof(CheckRaceEnd));

                if(!loadingScene)
                    StartCoroutine(StartRace());
                return;
            case 9: // Ospital
                // For this one car only, the first material's colour is replaced with the hospital
                // challenge's colour.
                if (rg.playerCar.selectedCar == CARS.Renault4GTL)
                    rg.playerCar.carCollider.gameObject.GetComponent<Renderer>().materials[0].color = ospitalChallenge.carColor;
                return;
            default:
                Debug.LogError("No challenge selected");
                return;
        }
    }

    public virtual IEnumerator SetPoliceActiveAfter(float seconds)
    {
        // Activates the police car after the delay and sets its top speed to 99% of the player's,
        // just under the player's own.
        yield return new WaitForSeconds(seconds);
        policeChallenge.police.gameObject.SetActive(true);
        policeChallenge.sirenSound.Play();
        policeChallenge.police.trafficCar = false;
        policeChallenge.police.topSpeed = rg.playerCar.topSpeed * 0.99f;
    }

    public virtual IEnumerator AccelerateAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        // Gives automatic acceleration back to the player once the delay has passed.
        linkToWoaInput.SetAccelerateToggle(true);
    }

    public virtual void StartChallenge()
    {
        // The flag is set for every challenge, although only the tail-car chase does anything more
        // here.
        inChallenge = true;
        switch(challenge)
        {
            case 0: // Normal
                break;
            case 1: // Dialogue
                break;
            case 2: // Collisions
                break;
            case 3: // Duel
                break;
            case 4: // Time Trial
                break;
            case 5: // Tail car
                Debug.Log("Start Duel");

                // Puts the tailed car under AI from its current Traffic progress and raises it to
                // top speed. The player's automatic acceleration is held off for 3 seconds.
                car terroristCarController = tailCarChallenge.terrorist.carSystem;
                terroristCarController.aiCar = true;
                terroristCarController.currentPathPercentLeft = terroristCarController.currentPathPercentRight = tailCarChallenge.terrorist.currentPathPercent;
                terroristCarController.SwitchToAI();
                StartCoroutine(terroristCarController.IncreaseSpeed(terroristCarController.topSpeed));
                linkToWoaInput.SetAccelerateToggle(false);
                StartCoroutine(AccelerateAfter(3));
                break;
            case 6: // Burglary
                break;
            case 7: // Police Check
                break;
            case 8: // Handbrake
                break;
            case 9: //Ospital
                break;
        }
    }

    public virtual bool EvaluateChallenge(int challengNo)
    {
        // The result becomes challengeWin, which Ending reads. Challenges that cannot be won by
        // driving return false.
        bool challengeIsActive = true;
        switch(challengNo)
        {
            case 0: // Normal
                challengeIsActive = false;
                return challengeIsActive;
            case 1: // Dialogue
                challengeIsActive = false;
                return challengeIsActive;
            case 2: // Collisions
                challengeIsActive = true;
                // The challenge stays won while the collision count is at most the allowed
                // maximum, and is lost on the first collision beyond it.
                if (collisionsCounter > collisionsChallenge.maxCollisions)
                    challengeIsActive = false;
                return challengeIsActive;
            case 3: // Duel
                challengeIsActive = false;
                // Winning while the player is off the branch and at or ahead of the rival's block.
                // With the rival on block 50, the player needs block 50 or more.
                if (onBranch == false && currentRBIndex > (duelChallenge.rival.currentRBIndex - 1))
                    challengeIsActive = true;
                return challengeIsActive;
            case 4: // Time Trial
                challengeIsActive = true;
                // Time is added only while this runs, and Update stops calling it once the ending
                // has begun.
                timeTrialChallenge.elapsedTime += Time.deltaTime;
                if (timeTrialChallenge.elapsedTime > timeTrialChallenge.maxTime)
                    challengeIsActive = false;
                
                return challengeIsActive;
            case 5: // Tail car
                // The result reflects the lost flag as it was before this frame's check, so losing
                // only counts from the next frame. Being farther away than maxDistanceAbs fails
                // the frame. Squared distances avoid a square root.
                challengeIsActive = !tailCarChallenge.terroristLost;
                // The tailed car is lost once it is more than maxIndexDistance blocks ahead of the
                // player. It is then hidden and stays lost.
                if (tailCarChallenge.terrorist.carSystem.currentRBIndex > (rg.playerCar.currentRBIndex + tailCarChallenge.maxIndexDistance))
                {
                    tailCarChallenge.terrorist.gameObject.SetActive(false);
                    tailCarChallenge.terroristLost = true;
                    Debug.Log("tailing lost");
                }
                Vector3 offset3D = tailCarChallenge.terrorist.transform.position - rg.playerCar.transform.position;
                float distanceSq = offset3D.sqrMagnitude;
                if (distanceSq > tailCarChallenge.maxDistanceAbs * tailCarChallenge.maxDistanceAbs)
                    challengeIsActive = false;
                return challengeIsActive;
            case 6: // Burglary
                return false;
            case 7: // Police Check
                challengeIsActive = true;
                Traffic playerTraffic = rg.playerCar.trafficScript;
                // The arrest starts once the police car is past block 5 and ahead of the player.
                // The arrested flag keeps it from starting twice.
                if (policeChallenge.police.currentRBIndex > 5 && policeChallenge.police.currentRBIndex > rg.playerCar.currentRBIndex && !policeChallenge.arrested)
                {
                    fadeTotal.FadeOut();
                    policeChallenge.arrested = true;
                    StartCoroutine(Arrest(playerTraffic));
                }

                if(policeChallenge.arrestDone)
                {
                    challengeIsActive = false;
                    // After the arrest the player's car rides on as traffic. When it reaches 95%
                    // of the road, it is stopped and the arrival cutscene starts. Clearing
                    // arrestDone makes sure that happens only once.
                    if(playerTraffic && playerTraffic.currentPathPercent > 0.95f)
                    {
                        policeChallenge.arrestDone = false;
                        playerTraffic.speed = 0;
                        playerTraffic.maxSpeed = 0;
                        StartCoroutine(Ending(rg.decorationsGen.endLocation));
                    }
                }
                return challengeIsActive;
            case 8: // Handbrake
                challengeIsActive = true;
                // Before the finish the race counts as won. Afterwards the result is whether the
                // player won.
                if(raceChallenge.checkRaceEnd.raceFinished)
                {
                    challengeIsActive = raceChallenge.checkRaceEnd.playerWon;

                    // Any rival past the ending block also starts the ending. Ending sets
                    // endingDone before its first yield, so the check on later rivals fails and
                    // only one Ending runs.
                    for (int i = 0; i < raceChallenge.racers.Length; i++)
                        if (endingDone == false && raceChallenge.racers[i].currentRBIndex > (rg.primary_road_length - (this.endingRoadBlocs)))
                            StartCoroutine(Ending(rg.decorationsGen.endLocation));
                }
                return challengeIsActive;
            case 9:
                // Once the location has been revealed, and until the player has driven on from the
                // hospital, the hospital block is a stop again, undoing the 40-second release in
                // CheckHospital.
                if (ds.linecodeManager.m_gTopicManager.GetTopicValue("edoLocationReveal", false) && !ds.linecodeManager.m_gTopicManager.GetTopicValue("hospitalGo", false))
                    ospitalChallenge.hospitalStop.isStop = true;

                if(ds.linecodeManager.m_gTopicManager.GetTopicValue("hospitalPassed", false))
                {
                    // After the hospital has been passed, this marks the challenge's remaining
                    // conversation topics as done so they are not offered again.
                    ds.linecodeManager.m_gTopicManager.SetTopicTo("ch9Start", true);
                    ds.linecodeManager.m_gTopicManager.SetTopicTo("ch9End", true);
                    ds.linecodeManager.m_gTopicManager.SetTopicTo("edoLocation", true);
                    ds.linecodeManager.m_gTopicManager.SetTopicTo("edoLocationEnd", true);
                    ds.linecodeManager.m_gTopicManager.SetTopicTo("edoAurelia", true);
                    ds.linecodeManager.m_gTopicManager.SetTopicTo("edoAureliaEnd", true);
                }

                challengeIsActive = false;
                return challengeIsActive;
            default:
                Debug.LogError("No challenge selected");
                return challengeIsActive;
        }
    }

    public virtual IEnumerator Arrest(Traffic playerTraffic)
    {
        ds.linecodeManager.m_gTopicManager.SetTopicTo("challenge7arrested", true);
        policeChallenge.sirenSound.Stop();
        policeChallenge.police.aiCar = false;
        float t = 2f;
        // t counts down from 2 s, and each frame every speed is multiplied by t / 2. The slowdown
        // compounds, ending with factors near zero, and t is clamped so the loop ends at Epsilon.
        while (t > Mathf.Epsilon)
        {
            t -= Time.deltaTime;
            if (t < Mathf.Epsilon)
                t = Mathf.Epsilon;

            policeChallenge.police.currentSpeed = policeChallenge.police.currentSpeed * (t / 2f);
            rg.playerCar.topSpeed = rg.playerCar.topSpeed * (t / 2f);
            rg.playerCar.minSpeed = rg.playerCar.minSpeed * (t / 2f);
            rg.playerCar.currentSpeed = rg.playerCar.currentSpeed * (t / 2f);
            yield return null;
        }

        // The player car becomes a slow Traffic car on the main spline, with the police model and
        // the player's controls disabled.
        ds.Reset();
        policeChallenge.police.gameObject.SetActive(false);
        fadeTotal.FadeIn();
        SelectCar.selectedCar = (int)CARS.Police;
        rg.playerCar.breaksSound.Stop();
        rg.playerCar.dust.gameObject.SetActive(false);
        rg.playerCar.CarSetup();
        rg.playerCar.trafficCar = true;
        rg.playerCar.enabled = false;
        ds.hideAccelerateToggle();
        playerTraffic.enabled = true;
        playerTraffic.spawned = false;
        playerTraffic.spline = rg.splineSystem1a;
        playerTraffic.direction = 1;
        playerTraffic.speed = 2f;
        playerTraffic.maxSpeed = 2f;
        playerTraffic.roadLength = rg.primary_road_length;
        playerTraffic.rg = rg;
        // The respawn point comes from the generator's traffic position, but never earlier than
        // 80% of the road. EvaluateChallenge then ends the level at 95%.
        float respPoint = rg.GetTrafficPosition(true, rg.primary_road_length);
        if (respPoint < 0.8f)
            respPoint = 0.8f;

        rg.decorationsGen.animateDecoration = false;


        playerTraffic.currentPathPercent = respPoint;
        policeChallenge.arrestDone = true;
        StopMusic();
    }

    public virtual void ArrestAfterLoading(Traffic playerTraffic)
    {
        // Same end state as Arrest, without the slowdown, fade, dialogue reset or respawn point.
        // The Traffic progress restored by LoadState is kept.
        policeChallenge.sirenSound.Stop();
        policeChallenge.police.aiCar = false;
        policeChallenge.police.gameObject.SetActive(false);

        SelectCar.selectedCar = (int)CARS.Police;
        rg.playerCar.breaksSound.Stop();
        rg.playerCar.dust.gameObject.SetActive(false);
        rg.playerCar.CarSetup();
        rg.playerCar.trafficCar = true;
        rg.playerCar.enabled = false;
        playerTraffic.enabled = true;
        playerTraffic.spawned = false;
        playerTraffic.spline = rg.splineSystem1a;
        playerTraffic.direction = 1;
        playerTraffic.speed = 2f;
        playerTraffic.maxSpeed = 2f;
        playerTraffic.roadLength = rg.primary_road_length;
        playerTraffic.rg = rg;

        rg.decorationsGen.animateDecoration = false;

        policeChallenge.arrestDone = true;
        StopMusic();
    }

    public virtual IEnumerator StartRace()
    {
        // Timeline: inputs are locked, then the lights come on 3, 4 and 5 seconds in, and 6
        // seconds in the start light shows and everyone is released. Automatic acceleration
        // returns 6 seconds after that.
        rg.playerCar.disabledCarInput = true;
        for (int i = 0; i < raceChallenge.racers.Length; i++)
            raceChallenge.racers[i].disabledCarInput = true;

        linkToWoaInput.SetAccelerateToggle(false);
        yield return new WaitForSeconds(3);
        raceChallenge.raceLights[1].SetActive(true);
        raceChallenge.lightsSound.Play();
        yield return new WaitForSeconds(1);
        raceChallenge.raceLights[2].SetActive(true);
        raceChallenge.lightsSound.Play();
        yield return new WaitForSeconds(1);
        raceChallenge.raceLights[3].SetActive(true);
        raceChallenge.lightsSound.Play();
        yield return new WaitForSeconds(1);
        raceChallenge.raceLights[4].SetActive(true);
        raceChallenge.raceLights[0].SetActive(false);
        raceChallenge.raceLights[1].SetActive(false);
        raceChallenge.raceLights[2].SetActive(false);
        raceChallenge.raceLights[3].SetActive(false);
        raceChallenge.startSound.Play();
        rg.playerCar.aiCar = false;
        rg.playerCar.autostart = true;
        rg.playerCar.disabledCarInput = false;
        for (int i = 0; i < raceChallenge.racers.Length; i++)
            raceChallenge.racers[i].disabledCarInput = false;
        StartCoroutine(AccelerateAfter(6));
    }

    public virtual void addPOI(Decoration newPOI)
    {
        // The POI is tracked by the topic, block index and branch of the road block it was
        // assigned to.
        pointsOfInterest.Add(newPOI);
        addPOIToList(newPOI.pointOfInterest, newPOI.assignedToRoadblock.blockIndex, newPOI.assignedToRoadblock.isBranch);
    }

    public virtual void addPOIToList(string topic, int roadBlockIndex, bool isBranch)
    {
        POI poi = new POI();
        poi.topic = topic;
        poi.roadBlockIndex = roadBlockIndex;
        poi.isBranch = isBranch;

        poiList.Add(poi);
    }

    public virtual void addStop(RoadBlock newStop)
    {
        stopBlocks.Add(newStop);
        // Every stop gets this check, but it only acts on the hospital stop in challenge 9.
        StartCoroutine(CheckHospital(newStop));
    }

    public virtual IEnumerator CheckHospital(RoadBlock newStop)
    {
        // Remembers the hospital stop for EvaluateChallenge and releases it after 40 seconds, so
        // the player is not held there for ever.
        if (challenge == 9 && newStop.stopTopic == "hospital")
        {
            ospitalChallenge.hospitalStop = newStop;
            yield return new WaitForSeconds(40);
            newStop.isStop = false;
        }
    }

    public virtual void NextLanguage()
    {
        string lang = TextManager.GetInstance().currLang;

        // Cycles through four language codes in a fixed order, en, it, sp, fr and back to en. Any
        // other code is left as it is, and the line manager reloads its text either way.
        if (lang == "en")
            lang = "it";
        else if (lang == "it")
            lang = "sp";
        else if (lang == "sp")
            lang = "fr";
        else if (lang == "fr")
            lang = "en";

        TextManager.GetInstance().currLang = lang;

        ds.linecodeManager.UpdateLanguage();
    }

    public virtual void Update()
    {
        // The values of the last known block are kept while the car is between blocks.
        if (rg.playerCar.currentRoadBlock)
        {
            currentRB = rg.playerCar.currentRoadBlock;
            onBranch = currentRB.isBranch;
            currentRBIndex = currentRB.blockIndex;
        }

        // A stop dialogue starts when the car halts at a stop block, at most one at a time.
        if (rg.playerCar.stoppedAtBlock && !inCarStopDialogue)
            StartCoroutine(CarStopDialogue());

        if (!endingDone)
        {
            // Main-road and branch lengths are tested separately, and each leads to its own
            // destination.
            if (!onBranch && currentRBIndex > (rg.primary_road_length - this.endingRoadBlocs))
                StartCoroutine(Ending(rg.decorationsGen.endLocation));
            if (onBranch && currentRBIndex > (rg.secondary_road_length - this.endingRoadBlocs))
                StartCoroutine(Ending(rg.decorationsGen.secondaryLocation));
        }

        if (playAmbience)
        {
            if (challenge == 0)
            {
                if (!ambienceRomeNight.IsPlaying())
                    ambienceRomeNight.Play();
            }
            else
            {
                // Progress along the main road picks the ambience. For example, block 60 of 200 is
                // 0.3, which plays the coast inside the generator's water band. Off the water,
                // challenge 1 plays the Rome day ambience and later challenges the village. The
                // branch never counts as water.
                float percentageOfRoadLength = 1f * currentRBIndex / rg.primary_road_length;

                bool waterPart = percentageOfRoadLength > rg.waterStart && percentageOfRoadLength < rg.waterEnd;
                if (onBranch)
                    waterPart = false;

                if (waterPart && !ambienceCoast.IsPlaying())
                {
                    ambienceCoast.Play();
                    ambienceVillage.Stop();
                    ambienceRomeDay.Stop();
                }

                if (!waterPart)
                {
                    if (challenge == 1)
                    {
                        if (!ambienceRomeDay.IsPlaying())
                        {
                            ambienceRomeDay.Play();
                            ambienceCoast.Stop();
                        }
                    }
                    else
                    {
                        if (!ambienceVillage.IsPlaying())
                        {
                            ambienceVillage.Play();
                            ambienceCoast.Stop();
                        }
                    }
                }
            }
        }

        // Evaluation stops once the ending has begun, so challengeWin keeps its last value.
        if(!endingDone)
            challengeWin = EvaluateChallenge(challenge);

        // Started by name so that Ending can stop it with StopCoroutine("ChangeMusic").
        if (playRadio && !radioEmitter.IsPlaying())
            StartCoroutine("ChangeMusic", true);

        // Shift plus a key runs debug shortcuts, available only in development builds.
        if (Debug.isDebugBuild)
        {
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                if (Input.GetKeyDown(KeyCode.O))
                    NextLanguage();

                if (Input.GetKeyDown(KeyCode.R))
                {
                    nextLevel = true;

                    SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                }

                if (Input.GetKeyDown(KeyCode.N))
                {
                    nextLevel = true;
                    NextScene();
                    SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                }

                if (Input.GetKeyDown(KeyCode.B))
                    StartCoroutine(Ending(rg.decorationsGen.endLocation));
                if (Input.GetKeyDown(KeyCode.S))
                    StartCoroutine(Ending(rg.decorationsGen.secondaryLocation));
                if (Input.GetKeyDown(KeyCode.E))
                    StartCoroutine(DoEpilogue(1));

                if (Input.GetKeyDown(KeyCode.Alpha1))
                {
                    ds.linecodeManager.m_gTopicManager.SetTopicTo("endingB", true);
                    ds.linecodeManager.m_gTopicManager.SetTopicTo(s_currentScene + "End", true);
                }

                if (Input.GetKeyDown(KeyCode.L))
                    ds.linecodeManager.m_gTopicManager.SetTopicTo(s_currentScene + "End", true);

                if (Input.GetKeyDown(KeyCode.D))
                    debugDialogue = true;

                if (Input.GetKeyDown(KeyCode.C))
                {
                    forceChallengeWin = true;

                    ds.linecodeManager.m_gTopicManager.SetTopicTo("edoLocationReveal", true);
                }

                if (Input.GetKeyDown(KeyCode.W))
                    ds.SetDialogSystemVisible(true, false, true);
                if (Input.GetKeyDown(KeyCode.Q))
                    ds.SetDialogSystemVisible(false, false, true);

                if (Input.GetKeyDown(KeyCode.F))
                    FPSCounter.SetActive(true);

                if (Input.GetKeyDown(KeyCode.M))
                    StartCoroutine("ChangeMusic", true);

                if (Input.GetKeyDown(KeyCode.F5))
                    SaveState();

                if (Input.GetKeyDown(KeyCode.F6))
                {
                    StartCoroutine(LoadState());
                }
            }
        }

        CheckTrafficCollisions();
    }

    public virtual void CheckTrafficCollisions()
    {
        // Each road array is checked on its own, so cars on different roads never stop each other.
        CheckTrafficCollisions(rg.aiCars1a);
        CheckTrafficCollisions(rg.aiCars1b);

        CheckTrafficCollisions(rg.aiCars2a);
        CheckTrafficCollisions(rg.aiCars2b);
    }

    public virtual void CheckTrafficCollisions(Traffic[] cars)
    {
        // Within 0.002 of path progress, a pair counts as touching and the car behind is stopped.
        // For example, car i at 0.500 and car j at 0.501 give dist -0.001, so with forward
        // direction car i stops. With the reverse direction car j stops. Only car j's direction is
        // read for the pair.
        if(cars != null && cars.Length > 1)
        {
            for (int i = 0; i < cars.Length - 1; i++)
            {
                for (int j = i + 1; j < cars.Length; j++)
                {
                    if(cars[i] != null && cars[j] != null)
                    {
                        float dist = (float)(cars[i].currentPathPercent - cars[j].currentPathPercent);
                        if (Mathf.Abs(dist) < 0.002f)
                            if (cars[j].direction == 1)
                            {
                                if(dist <= 0)
                                    cars[i].speed = 0;
                                else
                                    cars[j].speed = 0;
                            }
                            else
                            {
                                if(dist <= 0)
                                    cars[j].speed = 0;
                                else
                                    cars[i].speed = 0;
                            }
                    }
                }
            }
        }
    }

    public virtual IEnumerator CarStopDialogue()
    {
        inCarStopDialogue = true;

        // Music drops to half while stopped, except in the tutorial. With a volume setting of 4,
        // it goes from 4/5 = 0.8 to 0.4, and back to 0.8 when the car drives on.
        int musicVolume = GameClass.musicVolume;
        if(!(selectedScene == 7))
            FMODIntegration.SetMusicVolume(1f * (musicVolume / 2f) / 5);

        ds.TurnOffLastTopic();

        string stopTopic = rg.playerCar.stoppedAtBlock.stopTopic;
        // Setting "<topic>Stop" starts the stop's conversation. At the bank or hospital the
        // passenger's portrait also leaves.
        ds.linecodeManager.m_gTopicManager.SetTopicTo(stopTopic + "Stop", true);
        if(stopTopic == "bank" || stopTopic == "hospital")
        {
            ds.linecodeManager.m_gTopicManager.SetTopicTo("portraitExit", true);
            StartCoroutine(ds.expressionsManager.SpriteExit());
        }

        if (selectedScene == 7 && stopTopic == "tobacco")
            ds.SetDialogSystemVisible(true, true, true);

        // The tutorial's last stop ends the tutorial: it zooms in, shows the logo, fades out,
        // marks the tutorial as played, then loads the first story level without a postcard.
        // NextScene turns scene 7 into scene 1.
        if (selectedScene == 7 && stopTopic == "disco")
        {
            rg.playerCar.enabled = false;
            ds.StopCoroutine("UpdateBothConversations");
            ds.SetDialogBalloonsVisible(false, false);
            ds.enabled = false;
            ((NewCameraFollow)Camera.main.GetComponent(typeof(NewCameraFollow))).zoomIn = true;
            yield return new WaitForSeconds(3);
            woaLogo.SetActive(true);
            yield return new WaitForSeconds(4);
            UIBlackFade.FadeOut();
            yield return new WaitForSeconds(2);
            StartCoroutine(FadeAudio(radioEmitter, true, 3, 1));
            yield return new WaitForSeconds(3);
            rg.playerCar.StopAllSounds();
            StopAllMusic();
            NextScene();
            SelectChallenge();
            StartCoroutine(FMODIntegration.FadeOutWorldVolume(7));
            SaveMap.SetBool("tutorialPlayed", true);
            ((SaveManager)GameObject.Find("LanleLiaManager").GetComponent(typeof(SaveManager))).Save();
            LoadingAnim loading = (LoadingAnim)GameObject.FindObjectOfType(typeof(LoadingAnim));
            if (loading)
                loading.StartLoadingAnim(true);
            showPostcard = false;
            SceneManager.LoadSceneAsync("LEVEL_ROMA");
            yield break;
        }

        // Each hitchhiker stop is stored as a bool under its own topic. When all six, hitch1 to
        // hitch6, are set, trophy 20 is unlocked.
        if(stopTopic.StartsWith("hitch"))
        {
            SaveMap.SetBool(stopTopic, true);

            int hitchCount = 0;
            for (int i = 0; i < 6; i++)
                if (SaveMap.GetBool("hitch" + (i + 1), false))
                    hitchCount++;
            if (hitchCount == 6)
                GameObject.Find("LanleLiaManager").GetComponent<TrophyManager>().UnlockTrophy(20);
        }

        // The car waits until dialogue sets "<topic>Go". Every stop block with this topic is then
        // made an ordinary block and its hitchhiker hidden.
        while (!ds.linecodeManager.m_gTopicManager.GetTopicValue(stopTopic + "Go", false))
            yield return null;

        for (int i = 0; i < stopBlocks.Count; i++)
            if (stopBlocks[i].stopTopic == stopTopic)
            {
                stopBlocks[i].stopTopic = string.Empty;
                stopBlocks[i].isStop = false;

                HitchHiker hitchHiker = stopBlocks[i].gameObject.GetComponentInChildren<HitchHiker>();
                if (hitchHiker != null)
                    hitchHiker.gameObject.SetActive(false);
            }
        // Controls and music volume come back, and the stopped block is cleared, so Update can
        // start the next stop dialogue.
        linkToWoaInput.SetAccelerateToggle(true);
        FMODIntegration.SetMusicVolume(1f * musicVolume / 5);
        rg.playerCar.stoppedAtBlock = null;
        inCarStopDialogue = false;
    }

    public virtual void AddDialoguePOI()
    {
        POI passedPOI = null;
        // With a window of 10 and a POI on block 50, blocks 41 to 45 switch the topic on, blocks
        // 46 to 50 switch it off, and from block 51 "<topic>Passed" is set. Only POIs on the
        // player's road part are checked.
        for (int i = 0; i < poiList.Count; i++)
        {
            POI currentPOI = poiList[i];
            if (onBranch == currentPOI.isBranch)
                if (currentRBIndex > currentPOI.roadBlockIndex)
                {
                    ds.linecodeManager.m_gTopicManager.SetTopicTo(currentPOI.topic + "Passed", true);
                    passedPOI = currentPOI;
                }
                else if (currentRBIndex > (currentPOI.roadBlockIndex - (distancePOIDialogue / 2)))
                    ds.linecodeManager.m_gTopicManager.SetTopicTo(currentPOI.topic, false);
                else if (currentRBIndex > (currentPOI.roadBlockIndex - distancePOIDialogue))
                {
                    ds.linecodeManager.m_gTopicManager.SetTopicTo(currentPOI.topic, true);
                    ds.SetLastLineBeforeStop();

                }

            // Driving onto the branch passes every POI on the main road at once.
            if (onBranch && !currentPOI.isBranch)
            {
                ds.linecodeManager.m_gTopicManager.SetTopicTo(currentPOI.topic + "Passed", true);
                passedPOI = currentPOI;
            }

        }
        // At most one passed POI is removed per call, the last one found. Remaining passed ones
        // are removed by later calls.
        if (passedPOI != null)
            poiList.Remove(passedPOI);
    }

    public virtual void AddDialogueStop()
    {

        // With a stop on block 20, blocks 11 to 15 set its topic and 16 to 20 clear it. On blocks
        // 18 to 20, while the stop is active and no challenge is running, automatic acceleration
        // is on only when the car is off the right lane. Past the block, "<topic>Passed" is set
        // and block 21 turns acceleration back on.
        for (int i = 0; i < stopBlocks.Count; i++)
            if (onBranch == stopBlocks[i].isBranch)
                if (currentRBIndex > stopBlocks[i].blockIndex)
                {
                    ds.linecodeManager.m_gTopicManager.SetTopicTo(stopBlocks[i].stopTopic + "Passed", true);
                    if (currentRBIndex < stopBlocks[i].blockIndex + 2)
                        linkToWoaInput.SetAccelerateToggle(true);
                }
                else if (currentRBIndex > (stopBlocks[i].blockIndex - distancePOIDialogue / 2))
                {
                    if (currentRBIndex > (stopBlocks[i].blockIndex - 3) && stopBlocks[i].stopTopic != string.Empty && stopBlocks[i].isStop && !inChallenge)
                        linkToWoaInput.SetAccelerateToggle(!rg.playerCar.isOnRightLane);
                    ds.linecodeManager.m_gTopicManager.SetTopicTo(stopBlocks[i].stopTopic, false);
                }
                else if (currentRBIndex > (stopBlocks[i].blockIndex - distancePOIDialogue))
                    ds.linecodeManager.m_gTopicManager.SetTopicTo(stopBlocks[i].stopTopic, true);

        // On a forked road, acceleration is held from three blocks before the fork so the player
        // can choose a way. It comes back one block past the fork, or at block 0 of the branch.
        // The duel and running challenges are left alone.
        if (rg.forkedRoad && currentRBIndex == forkBlockIndex - 3 && challenge != 3 && !inChallenge)
            linkToWoaInput.SetAccelerateToggle(false);
        if (rg.forkedRoad && currentRBIndex == forkBlockIndex + 1)
            linkToWoaInput.SetAccelerateToggle(true);
        if (rg.forkedRoad && onBranch && currentRBIndex == 0)
            linkToWoaInput.SetAccelerateToggle(true);

        // The fork topic is "bivio1" in scene 1 and "bivio2" in any other scene.
        if (rg.forkedRoad && currentRBIndex == forkBlockIndex)
        {
            if (selectedScene == 1)
                ds.linecodeManager.m_gTopicManager.SetTopicTo("bivio1", true);
            else
                ds.linecodeManager.m_gTopicManager.SetTopicTo("bivio2", true);
        }
    }

    public virtual void NextScene()
    {
        // The tutorial leads to scene 1. Topic flags can redirect scene 1 to scene 4, and scene 2
        // or 4 to scene 6. Otherwise the scene advances by one, and anything past 6 wraps to 1, so
        // scene 6 is followed by scene 1.
        if (selectedScene == 7)
            selectedScene = 1;
        else if (selectedScene == 1 && ds.linecodeManager.m_gTopicManager.GetTopicValue("switchAngelo", false))
            selectedScene = 4;
        else
        {
            if ((selectedScene == 4 || selectedScene == 2) && ds.linecodeManager.m_gTopicManager.GetTopicValue("switchEdoardo", false))
                selectedScene = 6;
            else
                selectedScene = selectedScene + 1;
        }

        if (selectedScene > 6)
            selectedScene = 1;
    }

    public virtual IEnumerator Ending(LOCATIONS newLocation)
    {
        // Set before the first yield, so a second StartCoroutine(Ending) in the same frame already
        // sees endingDone.
        endingDone = true;
        endingLocation = newLocation;

        completionTime += Time.timeSinceLevelLoad;
        postcardImage.texture = backgrounds[(int)newLocation];

        ds.cutscene = true;

        // The fade object depends on whether the display is fixed to portrait.
        if (!splash.fixPortrait)
            blackHoleFadeL.FadeOut();
        else
            blackHoleFadeP.FadeOut();

        rg.playerCar.disabledCarInput = true;
        rg.playerCar.trafficScript.enabled = false;
        StartCoroutine(rg.playerCar.FocusEngine());

        // Each arrival records where a later game may start from, along with a reached flag in
        // SaveMap. Piombino and Siena are also told apart by the current passenger.
        if(newLocation == LOCATIONS.Bracciano_l2)
        {
            GameClass.startFrom = 3;
            SaveMap.SetBool("reachedBracciano", true);
        } 
        else if(newLocation == LOCATIONS.Civitavecchia_l1)
        {
            GameClass.startFrom = 2;
            SaveMap.SetBool("reachedCivitavecchia", true);
        } 
        else if(newLocation == LOCATIONS.Piombino_l3 && ds.expressionsManager.GetCurrentPassenger() == "Angelo")
        {
            GameClass.startFrom = 4;
            SaveMap.SetBool("reachedPiombinoAngelo", true);
        }
        else if(newLocation == LOCATIONS.Siena_l4 && ds.expressionsManager.GetCurrentPassenger() == "Angelo")
        {
            GameClass.startFrom = 5;
            SaveMap.SetBool("reachedSienaAngelo", true);
        }
        else if(newLocation == LOCATIONS.Siena_l4 && ds.expressionsManager.GetCurrentPassenger() == "Olga")
        {
            GameClass.startFrom = 6;
            SaveMap.SetBool("reachedSienaOlga", true);
        }

        if(newLocation == LOCATIONS.Piombino_l3)
            SaveMap.SetBool("reachedPiombino", true);
        else if(newLocation == LOCATIONS.Siena_l4)
            SaveMap.SetBool("reachedSiena", true);

        // Challenge success is recorded as a topic such as "challenge4Complete", which the
        // cutscene's dialogue can read.
        if(challengeWin || forceChallengeWin)
            ds.linecodeManager.m_gTopicManager.SetTopicTo("challenge" + challenge + "Complete", true);

        string s_currentScene = "S" + selectedScene.ToString();
        ds.linecodeManager.m_gTopicManager.SetTopicTo(s_currentScene, true);

        // The destination's string name is set as a topic, and also passed to the line manager for
        // its topics.
        string newLocationString = DecorationsGenerator.LOCATIONS_string[(int)newLocation];
        ds.linecodeManager.m_gTopicManager.SetTopicTo(newLocationString, true);
        ds.linecodeManager.SetWheelspediaTopicsFromLinecode(newLocationString);

        // Waits until the dialogue system accepts the cutscene line scene "S0".
        while (!ds.TrySetCurrentScene("S0"))
            yield return null;

        // A resumed cutscene gets back the played linecodes that LoadState read.
        if (startFromCutscene)
            ds.linecodeManager.SetPlayedLinecodes(playedLinecodes);

        rg.playerCar.PlayDoorSound();
        if (policeChallenge.police)
            policeChallenge.police.gameObject.SetActive(false);
        StopAllMusic();
        StopCoroutine("ChangeMusic");
        cutsceneBG.Play();
        // World sound fades out over 4 seconds while the cutscene's own background track plays.
        StartCoroutine(FMODIntegration.FadeOutWorldVolume(4));

        if (!startFromCutscene)
            backgroundFade.FadeOut();

        ds.doGFXCutscene();
        ds.Reset();

        // Once the postcard has fully covered the view, the 3D layers are no longer drawn.
        StartCoroutine(DeactivateRendering());

        // The next level is not loaded until dialogue has set "<scene>End" and finished printing
        // its text.
        while (!ds.linecodeManager.m_gTopicManager.GetTopicValue(s_currentScene + "End", false) || ds.IsStillPrinting())
            yield return null;

        while (ds.IsStillPrinting())
            yield return null;

        rg.playerCar.StopAllSounds();

        // Order matters: NextScene needs the current topics, and startLocation must be the
        // destination before SelectChallenge maps the new scene and location to a challenge.
        nextLevel = true;
        NextScene();


        startLocation = newLocation;
        if(!(startLocation == LOCATIONS.Viareggio_l5))
            SelectNewCar();
        SelectChallenge();
        
        cutsceneBG.Stop();
        ds.hideFastForwardToggle();
        // Save-point flags apply to one level only, so they are cleared before the next level
        // loads.
        startFromCivitavecchia = false;
        startFromBracciano = false;
        startFromPiombino = false;
        startFromSienaAngelo = false;
        startFromSienaOlga = false;
        startFromCutscene = false;

        // Every destination except the final one loads a level. A scene named "LEVEL" reloads
        // itself, and otherwise the scene name comes from the destination, for example
        // "LEVEL_SIENA".
        if (!(startLocation == LOCATIONS.Viareggio_l5))
        {
            LoadingAnim loading = (LoadingAnim)GameObject.FindObjectOfType(typeof(LoadingAnim));
            if (loading)
                loading.StartLoadingAnim(true);

            if (SceneManager.GetActiveScene().name == "LEVEL")
                SceneManager.LoadSceneAsync("LEVEL");
            else
                SceneManager.LoadSceneAsync("LEVEL_" + DecorationsGenerator.LOCATIONS_string[(int)newLocation].ToUpper());
        }
        else
        {
            string endingTopic = null;
            // Ending topics are checked from A to P, and the last one found set decides
            // selectedEnding.
            for (int i = 1; i < ENDINGS_NUM + 1; i++)
            {
                endingTopic = "ending" + GetCharForNumber(i);
                if (ds.linecodeManager.m_gTopicManager.GetTopicValue(endingTopic, false))
                {
                    selectedEnding = i;
                    Debug.Log(endingTopic);
                }
            }

            // At the final destination, dialogue is ended, the screen fades out over 3 seconds,
            // and then the epilogue plays before the credits scene opens.
            ds.endGame = true;
            ds.enabled = false;
            fadeTotal.FadeOut();
            yield return new WaitForSeconds(3);

            yield return StartCoroutine(DoEpilogue(selectedEnding));
            Credits.showCredits = false;
            EndingScreen.showEnding = true;
            TitleSequenceManager.showTitles = false;
            SceneManager.LoadScene("CREDITS");
        }
    }

    public virtual IEnumerator DeactivateRendering()
    {
        // Waits, one frame at a time, until the postcard layer's alpha reaches 1.
        while (backgroundFade.alpha < 1.0f)
            yield return null;

        // Remove layers from main camera
        Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("Default"));
        Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("ground"));
        Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("cars"));
    }

    public virtual IEnumerator DoEpilogue(int ending)
    {
        // The ending number is stored so SaveState can resume into this epilogue.
        isInEpilogue = ending;
        fadeTotal.FadeIn();
        ds.SetDialogSystemVisible(false, true, true);
        backgroundFade.FadeOut();

        UIBlackFade.fadeSpeed = 1.0f;
        UIBlackFade.FadeIn();

		epilogueCanvas.gameObject.SetActive(true);
        epilogueText.enabled = false;

        if (splash.iPhoneX)
        {
            epilogueText.GetComponent<RectTransform>().sizeDelta = new Vector2(550, epilogueText.GetComponent<RectTransform>().sizeDelta.y);
            epilogueText.fontSize = 45;
        }
        epilogueImageShadow.enabled = false;

        string enumString = string.Empty;
        int timeForEpilogue = 14;
        float bgMovement = 1600f;
        // The image drifts 1600 units in portrait and 670 in landscape.
        if (!splash.fixPortrait)
            bgMovement = 670f;

        // Two pages per ending. The text keys are "ENDING_" plus the ending letter and the page
        // number, so ending 2 shows ENDING_B1 and then ENDING_B2.
        for (int i = 1; i < 3; i++)
        {
            postcardImage.texture = null;
            enumString = "ENDING_" + GetCharForNumber(ending) + i;

            epilogueText.text = TextManager.GetInstance().GetText(enumString);
            // The epilogues array is indexed from 1 here, so ending 0 (the debug slot) would go
            // out of range. Each epilogue needs at least two background images.
            epilogueImage.texture = epilogues[ending - 1].backgrounds[i - 1];

            // Each page's image starts from the same x position and drifts left.
            epilogueImage.rectTransform.anchoredPosition = new Vector2(1223, epilogueImage.rectTransform.anchoredPosition.y);

            yield return null;

            float elapsedTIme = 0;
            while (elapsedTIme < 3)
            {
                elapsedTIme += Time.deltaTime;
                // The per-frame step is capped at 0.016 s of movement, so a slow frame cannot jump
                // the image. In landscape that is about 0.016 × 670 / 19 ≈ 0.56 units a frame.
                epilogueImage.rectTransform.localPosition = new Vector3(epilogueImage.rectTransform.localPosition.x - Mathf.Min(0.016f, Time.deltaTime) * bgMovement / (timeForEpilogue + 5), epilogueImage.rectTransform.localPosition.y, epilogueImage.rectTransform.localPosition.z);
                yield return null;
            }

            // After 3 seconds of image alone, the shadow fades up to half opacity and the text
            // fades in.
            StartCoroutine(FadeIn(epilogueImageShadow, 0.5f));
            StartCoroutine(FadeInText(epilogueText));

            epilogueImageShadow.enabled = true;
            epilogueText.enabled = true;

            elapsedTIme = 0;
            // The text stays for up to 14 seconds, and a tap cuts it short. The fade-out phase
            // below also ends early on a tap.
            while (elapsedTIme < timeForEpilogue && !linkToWoaInput.IsTap())
            {
                elapsedTIme += Time.deltaTime;
                epilogueImage.rectTransform.localPosition = new Vector3(epilogueImage.rectTransform.localPosition.x - Mathf.Min(0.016f, Time.deltaTime) * bgMovement / (timeForEpilogue + 5), epilogueImage.rectTransform.localPosition.y, epilogueImage.rectTransform.localPosition.z);
                yield return null;
            }

            UIBlackFade.fadeSpeed = 1.0f;
            UIBlackFade.FadeOut();
            elapsedTIme = 0;
            while (elapsedTIme < 2 && !linkToWoaInput.IsTap())
            {
                elapsedTIme += Time.deltaTime;
                epilogueImage.rectTransform.localPosition = new Vector3(epilogueImage.rectTransform.localPosition.x - Mathf.Min(0.016f, Time.deltaTime) * bgMovement / (timeForEpilogue + 5), epilogueImage.rectTransform.localPosition.y, epilogueImage.rectTransform.localPosition.z);
                yield return null;
            }

            epilogueImageShadow.enabled = false;
            epilogueText.enabled = false;

            UIBlackFade.FadeIn();
        }

        yield break;
    }

    public virtual IEnumerator FadeIn(Graphic uiComponent, float fadeTo)
    {
        // Alpha rises by 2 per second, so a target of 0.5 is reached after about 0.25 s.
        float alpha = 0;
        int fadeSpeed = 2;

        uiComponent.color = new Color(uiComponent.color.r, uiComponent.color.g, uiComponent.color.b, alpha);
        while (alpha < fadeTo)
        {
            alpha += fadeSpeed * Time.deltaTime;
            uiComponent.color = new Color(uiComponent.color.r, uiComponent.color.g, uiComponent.color.b, alpha);

            yield return null;
        }
    }

    public virtual IEnumerator FadeInText(TextMeshProUGUI uiComponent)
    {
        // Alpha rises by 2 per second, so the text is fully visible after about 0.5 s.
        float alpha = 0;
        int fadeSpeed = 2;

        uiComponent.color = new Color(uiComponent.color.r, uiComponent.color.g, uiComponent.color.b, alpha);
        while (alpha < 1f)
        {
            alpha += fadeSpeed * Time.deltaTime;
            uiComponent.color = new Color(uiComponent.color.r, uiComponent.color.g, uiComponent.color.b, alpha);

            yield return null;
        }
    }

    public virtual string GetCharForNumber(int i)
    {
        // Index 0 is the debug slot and 1 to 16 map to A to P. Any other value throws.
        string[] alphabet = { "DEBUG", "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P" };

        return alphabet[i];
    }

    public virtual void OnDestroy()
    {
        // Stops every emitter when the level object is destroyed, including when a scene load
        // replaces the level.
        StopAllMusic();
    }

    public virtual void StopAllMusic()
    {
        // Besides stopping the radio and cutscene sound, this clears playAmbience, so Update does
        // not start the ambience again.
        radioEmitter.Stop();
        playRadio = false;
        cutsceneBG.Stop();

        playAmbience = false;
        ambienceCoast.Stop();
        ambienceVillage.Stop();
        ambienceRomeDay.Stop();
        ambienceRomeNight.Stop();
    }

    public virtual void StopMusic()
    {
        // Unlike StopAllMusic, this leaves the ambience running.
        radioEmitter.Stop();
        playRadio = false;
        cutsceneBG.Stop();
    }

    public virtual IEnumerator ChangeMusic(bool endTrack)
    {
        // A request without endTrack changes the station only once per level. Update's
        // end-of-track call and the debug key always change it.
        if (!changedMusic || endTrack)
        {
            if (!endTrack)
                changedMusic = true;
            // Clearing playRadio keeps Update from starting another change while this one is
            // playing the jingle.
            playRadio = false;
            radioEmitter.Stop();

            radioEmitter.Event = musicChangeStationSoundEvent;
            radioEmitter.Lookup();
            radioEmitter.Play();

            while (radioEmitter.IsPlaying())
                yield return null;

            radioEmitter.Stop();

            bool playNews = false;

            // Each change rolls for news. The first news item is random and later ones follow in
            // order. Otherwise the next music station in the list is played.
            if (UnityEngine.Random.value < playNewsPercent)
            {
                playNews = true;
                if (currentNews == -1)
                    currentNews = UnityEngine.Random.Range(0, radioNewsEvents.Length - 1);
                else
                    currentNews = (currentNews + 1) % radioNewsEvents.Length;
            }
            else
                currentMusic = (currentMusic + 1) % musicSoundEvents.Length;

            if (playNews)
            {
                radioEmitter.Event = radioNewsEvents[currentNews];
                radioEmitter.Lookup();
                radioEmitter.Play();

                // News starts up to 15000 ms into its timeline and music up to 40000 ms in.
                int randomStart = UnityEngine.Random.Range(0, 15000);
                radioEmitter.SetTimelinePosition(randomStart);
            }
            else
            {
                radioEmitter.Event = musicSoundEvents[currentMusic];
                radioEmitter.Lookup();
                radioEmitter.Play();

                int randomStart = UnityEngine.Random.Range(0, 40000);
                radioEmitter.SetTimelinePosition(randomStart);
            }

            playRadio = true;
        }
    }

    public virtual void Main()
    {
        // Main() is the script's top-level code, which the engine runs once right after Awake.
        // Each check runs every 0.2 s.
        InvokeRepeating("AddDialoguePOI", distancePOITimeCheck, distancePOITimeCheck);
        InvokeRepeating("AddDialogueStop", distancePOITimeCheck, distancePOITimeCheck);
    }
}
