/*
 * Drives one car in one of three modes picked by aiCar and trafficCar: the player's car, a rival
 * AI car, or a traffic car whose Update only handles dust, engine sound and lights. Awake calls
 * CarSetup, which copies the chosen model's driving values, shows that model's body, places the
 * collision probes and points the FMOD emitters at the model's events. Each frame Update probes
 * the road in GetTrack and then runs player input or AI logic. The car is placed either on a pair
 * of lane splines (SnapToSpline, blended by currentOffset from 0 on the right lane to 2 on the
 * left) or by steering toward road-block track points (SnapToTrack, Go). Speed changes mostly come
 * from coroutines that lerp currentSpeed over several frames, coordinated through flags such as
 * increasingSpeed, mustBrake, stoppingCar and collisionNow. Lane changes are LeanTween value
 * tweens whose ids are kept so later calls can test or cancel them, and taking a fork follows a
 * one-segment Bezier path.
 */
using System;
using FMODUnity;
using UnityEngine;

[Serializable]
public partial class car : MonoBehaviour
{
    /// <summary>
    /// Together with trafficCar this picks the mode: neither flag set means the player's car, and
    /// the player-only checks throughout test both flags. StopForCutscene sets this flag itself.
    /// </summary>
    public bool aiCar = false;
    /// <summary>
    /// Cleared by SwitchToAI, so a car flagged as both AI and traffic runs as AI.
    /// </summary>
    public bool trafficCar = false;

    /// <summary>
    /// Cast to int, this indexes carsProperties, so its value must stay below that array's length.
    /// </summary>
    public CARS selectedCar;

    /// <summary>
    /// The start, stop, door, engine, NPC-engine and horn arrays are all indexed by the model's
    /// carSoundType in CarSetup, so the first four entries must keep the same category order in
    /// every array.
    /// </summary>
    string[] startSoundEvents =
        {
            "event:/Cars/Large/large_start", "event:/Cars/Medium/medium_start", "event:/Cars/Small/small_start", "event:/Cars/Sporty/sporty_start"
        };

    string[] stopSoundEvents =
        {
            "event:/Cars/Large/large_stop", "event:/Cars/Medium/medium_stop", "event:/Cars/Small/small_stop", "event:/Cars/Sporty/sporty_stop"
        };

    string[] doorSoundEvents =
        {
            "event:/Cars/Large/large_doorOpenClose", "event:/Cars/Medium/medium_doorOpenClose", "event:/Cars/Small/small_doorOpenClose", "event:/Cars/Sporty/sporty_doorOpenClose"
        };

    string[] engineSoundEvents =
        {
            "event:/Cars/Large/large_engine", "event:/Cars/Medium/medium_engine", "event:/Cars/Small/small_engine", "event:/Cars/Sporty/sporty_engine"
        };

    string[] engineNPCSoundEvents =
        {
            "event:/Cars/Large/large_engineNPC", "event:/Cars/Medium/medium_engineNPC", "event:/Cars/Small/small_engineNPC", "event:/Cars/Sporty/sporty_engineNPC"
        };

    /// <summary>
    /// GetTrack's random horn pick includes the fifth entry only when SelectCar.selectedCar is 1;
    /// otherwise it picks among the first four.
    /// </summary>
    string[] hornSoundEvents =
        {
            "event:/Cars/Large/large_horn", "event:/Cars/Medium/medium_horn", "event:/Cars/Small/small_horn", "event:/Cars/Sporty/sporty_horn",
            "event:/Cars/Extra/aurelia_horn"
            
        };

    /// <summary>
    /// Created with 13 slots. CarSetup hides every entry's body except the selected one, so each
    /// entry needs its carBody assigned.
    /// </summary>
    public CARPROPERTIES[] carsProperties = new CARPROPERTIES[13];

    MissionManager mm;

    /// <summary>
    /// This value and the others through correction are overwritten from the chosen model in
    /// CarSetup, so the inspector values only last until Awake.
    /// </summary>
    public float topSpeed = 100;

    public float minSpeed = 10;

    public float accelTime = 1f;

    public float decelTime = 1f;

    public float topTurnSpeed = 100;

    public float grip = 1;

    public float correction = 1;

    /// <summary>
    /// Travel direction used by Go when moveOnSpline is false. SnapToTrack turns it toward the
    /// nearest track point, and ApplyGrip turns it toward desiredDirection.
    /// </summary>
    public Vector3 realDirection = Vector3.forward;

    /// <summary>
    /// Direction the body faces in RotateGFX. AlignToDirection pulls it toward realDirection, and
    /// the angle between the two sets dust and brake-sound load in Effects.
    /// </summary>
    public Vector3 desiredDirection = Vector3.forward;

    /// <summary>
    /// Recomputed every Update from currentOffset: any offset below 1 counts as the right lane.
    /// </summary>
    public bool isOnRightLane = true;

    /// <summary>
    /// True while SnapToSpline follows moveToBranchSpline. It blocks further fork and lane-change
    /// input in ManageInput until the Bezier ends.
    /// </summary>
    private bool isMovingOnBranch = false;

    /// <summary>
    /// World units per second for Go and for the branch Bezier. On lane splines, SnapToSpline
    /// divides it by the spline's point count to get a path-percent step.
    /// </summary>
    public float currentSpeed = 0;

    /// <summary>
    /// Set by Go and used by AvoidTraffic as a yaw rate in degrees per second.
    /// </summary>
    public float currentTurnSpeed = 0;

    /// <summary>
    /// SnapToTrack divides currentSpeed by this for its turn rate, except on straight blocks, where
    /// it divides by 2.
    /// </summary>
    public float turnSpeedFactor = 3f;

    public ParticleSystem dust;

    /// <summary>
    /// Slip angle in degrees at or below which Effects emits no dust.
    /// </summary>
    public int dustAngle = 5;

    /// <summary>
    /// Needs at least six entries, because SetCollisionPoints writes indices 0 to 5. Index 0 is the
    /// front-centre probe used for the road ray and the forward rays, indices 1 and 2 are front
    /// corners, and indices above 2 are rear probes.
    /// </summary>
    public Transform[] collisionPoints;

    /// <summary>
    /// Road block object found by GetTrack. SolveCollision clears it and loops until GetTrack sets
    /// it again.
    /// </summary>
    public GameObject currentTrack;

    /// <summary>
    /// Before each road hit, GetTrack copies the old value into prevRoadBlock, so the two fields
    /// differ on the frames just after a new block is entered.
    /// </summary>
    public RoadBlock currentRoadBlock;

    private RoadBlock prevRoadBlock;

    /// <summary>
    /// Copied from the block every Update. The AI compares it against the road length to start its
    /// cutscene stop.
    /// </summary>
    public int currentRBIndex;

    /// <summary>
    /// Chooses the 2a/2b splines and aiCars2 lists instead of 1a/1b. SnapToSpline sets it when the
    /// branch Bezier finishes, and while it is set GetTrack drops blocks that are not branch
    /// blocks.
    /// </summary>
    public bool onBranch = false;

    /// <summary>
    /// Set by StopCar once the car is parked. StopCar then waits, one frame at a time, until other
    /// code clears it.
    /// </summary>
    public RoadBlock stoppedAtBlock;

    /// <summary>
    /// Points SnapToTrack searches for the nearest heading. GetTrack refreshes them from the hit
    /// block's middlePoints.
    /// </summary>
    public Transform[] currentTrackPoints;

    /// <summary>
    /// Used for the downward road ray in GetTrack; collisionsLayerMask is used for the probe rays,
    /// and carsLayerMask for the forward rays in ChallengeTraffic and AvoidTraffic.
    /// </summary>
    public LayerMask roadLayerMask;

    public LayerMask collisionsLayerMask;

    public LayerMask carsLayerMask;

    /// <summary>
    /// True while a SolveCollision loop runs. IncreaseSpeed treats it like a released accelerator.
    /// </summary>
    public bool collisionNow = false;

    /// <summary>
    /// Guards IncreaseSpeed: while it is set, new IncreaseSpeed coroutines return at once, so only
    /// one acceleration ramp writes currentSpeed at a time.
    /// </summary>
    public bool increasingSpeed = false;

    public BoxCollider carCollider;

    /// <summary>
    /// The active body, set by CarSetup. FlashCar hides and shows it.
    /// </summary>
    public GameObject currentCar;

    public Transform[] frontWheels;

    public Light carLights;

    /// <summary>
    /// When set, ManageInput only eases the speed down to minSpeed, and ManageAI stops requesting
    /// top speed.
    /// </summary>
    public bool disabledCarInput = false;

    public RoadGenerator rg;

    public Traffic trafficScript;

    public StudioEventEmitter engineSound;

    public StudioEventEmitter engineTrafficSound;

    public StudioEventEmitter startSound;

    public StudioEventEmitter doorSound;

    public StudioEventEmitter stopSound;

    public StudioEventEmitter breaksSound;

    public StudioEventEmitter hornSound;

    public StudioEventEmitter crashSound;

    public StudioEventEmitter crashCarSound;

    public StudioEventEmitter sirenSound;

    public AudioClip[] sorpaClips;

    /// <summary>
    /// Found in Start on the object named LanleLiaManager. The player branch of Update reads
    /// steering and the accelerator through linkToWoaInput, so that object must exist before the
    /// first Update.
    /// </summary>
    private LanleLia.Controller.ControllerManager linkToControllerManager;

    private WoAInput linkToWoaInput;

    /// <summary>
    /// Static, so it is shared by all cars. It is cleared on branch moves, lane changes, stop-block
    /// stops, and in SnapToSpline whenever the steer magnitude is below 1, which includes no
    /// steering at all.
    /// </summary>
    [NonSerialized]
    public static bool notGameAchievement = true;

    public float mouseSensitivity = 0.5f;

    /// <summary>
    /// Makes the first Update start one IncreaseSpeed, to topSpeed for AI and to minSpeed
    /// otherwise, then clears itself.
    /// </summary>
    public bool autostart = true;

    public ParticleSystem kineticLines;

    public Material kineticLinesNightMaterial;

    /// <summary>
    /// Entry chosen by CarSetup. SetColor writes into its renderer's materials.
    /// </summary>
    CARPROPERTIES thisCarProperties;

    /// <summary>
    /// For traffic cars, Update zeroes the dust emission instead of running Effects.
    /// </summary>
    public bool selectingCar = false;

    /// <summary>
    /// Chooses spline placement (SnapToSpline) or free driving (SnapToTrack, AlignToDirection, Go,
    /// RotateGFX).
    /// </summary>
    public bool moveOnSpline = true;

    /// <summary>
    /// Right-path percent travelled since the current block was entered. The fork, branch and stop
    /// decisions use small thresholds on it, such as 0.007, 0.005 and 0.0035.
    /// </summary>
    public float splineOnBlock;

    public bool forceTutorialSlowCar;

    /// <summary>
    /// forceTutorialNoInput blocks both lane changes and zeroes the steer in SnapToSpline.
    /// forceTutorialGoLeft blocks changes to the right, and forceTutorialGoRight blocks changes to
    /// the left.
    /// </summary>
    public bool forceTutorialNoInput;

    public bool forceTutorialGoLeft;

    public bool forceTutorialGoRight;

    /// <summary>
    /// The eight collider corners, filled by SetCollisionPoints.
    /// </summary>
    Vector3[] markers = new Vector3[8];

    /// <summary>
    /// True while StopCar or the AI's cutscene stop is in control. While it is set, the player's
    /// Update skips input and track code, and Effects shows no dust.
    /// </summary>
    public bool stoppingCar = false;

    /// <summary>
    /// Makes the next stop block stop the car whatever the input; it is cleared as soon as StopCar
    /// starts.
    /// </summary>
    public bool forceStopCar = false;

    /// <summary>
    /// Remembers a right steer on the right lane for about a second, so a stop block reached just
    /// after it still stops the car.
    /// </summary>
    bool saveStopCarInput = false;

    float saveStopCarTime = 0;

    /// <summary>
    /// Refreshed from input each ManageInput call and cleared once a lane change consumes it.
    /// </summary>
    public bool saveSwipe = false;

    public float startOffset;

    public Traffic trafficCarAhead;

    /// <summary>
    /// Recomputed by BrakeToAvoidTraffic every spline frame. It blocks IncreaseSpeed, and when a
    /// lane change starts while it is set, the traffic car ahead is slowed.
    /// </summary>
    public bool mustBrake = false;

    /// <summary>
    /// Last frame's mustBrake. Brake thresholds are widened while it is set, so braking does not
    /// toggle on and off at the edge of the gap.
    /// </summary>
    public bool wasBraking;

    private float AvoidTime = 0f;

    public float targetLoad = 0;

    /// <summary>
    /// LeanTween ids, with -1 meaning none. currentTween always holds the latest tween from
    /// CreateChangeLaneSpline, and the other three record which purpose started one.
    /// </summary>
    public int currentTween = -1;

    public int leftTween = -1;

    public int rightTween = -1;

    public int collisionTween = -1;

    /// <summary>
    /// Progress from 0 to 1 along moveToBranchSpline. SnapToSpline ends the branch move once it
    /// passes 0.99.
    /// </summary>
    public float changeLanePathPercent = 0;

    /// <summary>
    /// True when the last lane change went left. SolveCollision swerves the opposite way when a
    /// collision interrupts a running change.
    /// </summary>
    public bool lastDirection = false;

    float changeLaneSpeedLimiter = 0.95f;

    LTBezierPath moveToBranchSpline;

    int BRANCH_SPLINE_POINTS = 4;

    /// <summary>
    /// Four control points for the branch Bezier: the car's position, two copies of the heading
    /// intersection, and the branch start.
    /// </summary>
    Vector3[] moveToBranchSplinePoints = new Vector3[4];

    /// <summary>
    /// Lane blend: 0 puts the car on the right spline, 2 on the left, and 1 midway; SnapToSpline
    /// lerps between the two spline points by half of it.
    /// </summary>
    public float currentOffset = 0;

    /// <summary>
    /// Smoothed toward half of targetValue. It blends the two look-ahead points, and the blend is
    /// unclamped, so values outside 0 to 1 turn the car beyond either lane.
    /// </summary>
    float changeLaneLookAt = 0;

    /// <summary>
    /// Position along the right and left splines as fractions from 0 to 1. The lane the car is on
    /// leads, and the other lane's value follows it, scaled by the block's length ratio.
    /// </summary>
    public double currentPathPercentRight = 0;

    public double currentPathPercentLeft = 0;

    private float prevPathPercent = 0;

    private float splineSumLeft = 0;

    private float splineSumRight = 0;

    /// <summary>
    /// Point the car looks at. The branch Bezier smooths it across frames, and OnDrawGizmos draws
    /// it.
    /// </summary>
    private Vector3 targetLookAt;

    /// <summary>
    /// Offset the car is heading toward: 2 for left, 0 for right, or values in between from analog
    /// steering.
    /// </summary>
    public float targetValue = 0;

    int ignore = 2;

    Vector3 rightPosition;

    Vector3 leftPosition;

    Vector3 rightLookPosition;

    Vector3 leftLookPosition;

    /// <summary>
    /// skipHitTries is the one rotating probe that GetTrack checks in a frame, besides probes 1 and
    /// 2.
    /// </summary>
    int hitTries = 0;

    /// <summary>
    /// Toggled on every GetTrack call, so the road raycast runs on alternate calls.
    /// </summary>
    bool skipFrameRoadRaycast = false;

    int skipHitTries;

    /// <summary>
    /// Two-second latch, so one crash adds only one to the mission's collision counter.
    /// </summary>
    public bool waitForNewCollision;

    public bool flashingCar;

    car rivalCar;

    /// <summary>
    /// Seconds during which the tailed car was hit straight ahead, summed across frames.
    /// ChallengeTraffic resets the sum when another qualifying car is seen, and starts the
    /// challenge once it passes timeToChallenge.
    /// </summary>
    float rivalCounter;

    float timeToChallenge = 45f;

    /// <summary>
    /// AI lane-avoidance swerves are spaced at least freezeAvoidAfter seconds apart, measured by
    /// avoidElapsedTime.
    /// </summary>
    float avoidElapsedTime = 0;

    float freezeAvoidAfter = 1f;

    float changeLaneRandomAfter = 0;

    float changeLaneRandomMin = 10;

    float changeLaneRandomMax = 20;

    /// <summary>
    /// Added to an AI car's speed in SnapToSpline. RubberBand makes it positive while the player is
    /// ahead on the left path.
    /// </summary>
    public float rubberBandSpeedMod;

    // Use this for initialization
    public virtual void Awake()
    {
        mm = (MissionManager) FindObjectOfType(typeof(MissionManager));
        // CarSetup runs before SwitchToAI and the start sound, so the emitters already point at
        // the model's events when they play.
        CarSetup();

        if (aiCar)
            SwitchToAI();
        // Only the player's car plays its start sound and shows speed lines, so kineticLines must
        // be assigned on that car.
        if (!aiCar && !trafficCar && startSound != null)
        {
            startSound.Play();
            kineticLines.gameObject.SetActive(true);
        }
            
    }

    // Use this for initialization
    public virtual void Start()
    {
        // If no object has that name, Find returns null and the GetComponent call throws.
        linkToControllerManager =
            (LanleLia.Controller.ControllerManager)
            GameObject.Find("LanleLiaManager").GetComponent(typeof(LanleLia.Controller.ControllerManager));
        linkToWoaInput = (WoAInput) GameObject.Find("LanleLiaManager").GetComponent(typeof(WoAInput));
    }

    public virtual void SwitchToAI()
    {
        // Clearing trafficCar leaves aiCar alone to pick the AI branch of Update.
        trafficCar = false;
    }

    public virtual void PlayDoorSound()
    {
        doorSound.Play();
    }

    public virtual void OnDestroy()
    {
        StopAllSounds();
    }

    public virtual void StopAllSounds()
    {
        // Every emitter listed here must be assigned, or the call throws; the crash emitters are
        // not stopped.
        engineSound.Stop();
        engineTrafficSound.Stop();
        stopSound.Stop();
        startSound.Stop();
        breaksSound.Stop();
        // Load is reset so a later brake sound starts without leftover skid load.
        breaksSound.SetParameter("load", 0);
        doorSound.Stop();
        hornSound.Stop();
        sirenSound.Stop();
    }

    public virtual System.Collections.IEnumerator FocusEngine()
    {
        // Raises the engine's focus parameter from 0 toward 1 over focusTime seconds, one step per
        // frame. At 60 fps each step adds about 0.0083, so it takes about 120 frames; the last
        // value sent is just below 1, because the loop ends after adding.
        var focus = 0f;
        const float focusTime = 2f;
        while (focus < 1)
        {
            engineSound.SetParameter("focus", focus);
            focus += Time.deltaTime / focusTime;
            yield return null;
        }
    }

    /// <summary>
    /// Builds the car as the model selectedCar names. The player's car takes the menu's choice once
    /// the menu has set one (SelectCar.selectedCar stays -1 until then); other cars keep their own.
    /// The model's driving values are copied, its body alone is shown, and the collider, collision
    /// points, shadow and sounds follow it.
    /// </summary>
    public virtual void CarSetup()
    {
        var isPlayer = !aiCar && !trafficCar;
        if (isPlayer && SelectCar.selectedCar != -1)
            selectedCar = (CARS) SelectCar.selectedCar;
        thisCarProperties = carsProperties[(int) selectedCar];

        topSpeed = thisCarProperties.topSpeed;
        minSpeed = thisCarProperties.minSpeed;
        accelTime = thisCarProperties.accelTime;
        decelTime = thisCarProperties.decelTime;
        topTurnSpeed = thisCarProperties.topTurnSpeed;
        grip = thisCarProperties.grip;
        correction = thisCarProperties.correction;

        // Each other model's body is hidden, so only the selected model's object is visible
        // afterward.
        for (var i = 0; i < carsProperties.Length; i++)
            carsProperties[i].carBody.SetActive(i == (int) selectedCar);
        currentCar = thisCarProperties.carBody;
        carCollider = thisCarProperties.carCollider;
        // The body's renderer sits on the collider's object.
        thisCarProperties.carBodyRenderer = carCollider.GetComponent<Renderer>();
        frontWheels = thisCarProperties.frontWheels;

        // The probes are built from the collider just chosen, so this call must follow the
        // carCollider assignment.
        SetCollisionPoints(carCollider);
        transform.Find("CarShadowProjector").GetComponent<CarShadowProjector>().SetParams(selectedCar);

        // Emitters and event arrays are paired by position. Each emitter gets the event at the
        // model's sound type, and Lookup is called after Event is changed.
        StudioEventEmitter[] emitters = { startSound, stopSound, doorSound, engineSound, engineTrafficSound, hornSound };
        string[][] events = { startSoundEvents, stopSoundEvents, doorSoundEvents, engineSoundEvents, engineNPCSoundEvents, hornSoundEvents };
        for (var i = 0; i < emitters.Length; i++)
        {
            emitters[i].Event = events[i][(int) thisCarProperties.carSoundType];
            emitters[i].Lookup();
        }

        if (isPlayer)
        {
            // A colour index past the model's colour list is clamped in SetColor.
            SetColor(SelectCar.colorIndex);
            if (PaletteManager.isNightTime)
                kineticLines.GetComponent<Renderer>().material = kineticLinesNightMaterial;
        }
    }

    public virtual void SetColor(int colorsIndex)
    {
        // Clamps too-large indices to the last colour; for example, with 7 colours, index 9
        // becomes 6. Negative indices are not clamped.
        if (colorsIndex >= thisCarProperties.carColors.Length)
            colorsIndex = thisCarProperties.carColors.Length - 1;
        // Each listed material slot on the body renderer gets the colour. Renderer.materials
        // returns instanced materials, so other objects sharing the asset are unaffected.
        for (var i = 0; i < thisCarProperties.alternateMaterialIndex.Length; i++)
            thisCarProperties.carBodyRenderer.materials[thisCarProperties.alternateMaterialIndex[i]].color = thisCarProperties.carColors[colorsIndex];
    }

    public virtual void SetCollisionPoints(BoxCollider thisCarCollider)
    {
        var center = thisCarCollider.center;
        var extents = thisCarCollider.size * 0.5f;
        // The bits of i choose each axis sign: bit 0 flips x, bit 1 flips y, bit 2 flips z. So
        // markers[0] is (+x,+y,+z), markers[4] is (+x,+y,-z), markers[5] is (-x,+y,-z) and
        // markers[7] is all negative, each scaled by the parent's x scale.
        for (var i = 0; i < 8; i++)
        {
            var point = extents;
            point.Scale(new Vector3((i & 1) != 0 ? -1 : 1, (i & 2) != 0 ? -1 : 1, (i & 4) != 0 ? -1 : 1));
            markers[i] = (center + point) * thisCarCollider.transform.parent.localScale.x;
        }
        var colliderOffset = thisCarCollider.transform.parent.localPosition + thisCarCollider.transform.localPosition;
        // With centre (0,0.5,0), size (1,1,2) and scale 1, probe 0 sits at (0,0.5,1.5), probes 1
        // and 2 at x -0.5 and +0.5 with z 1, probes 3 and 4 at x +0.5 and -0.5 with z -1, and
        // probe 5 at (0,0.5,-1); each point then has the collider's offset added.
        collisionPoints[0].localPosition = new Vector3(0, 0.5f, markers[0].z * 1.5f) + colliderOffset;
        collisionPoints[1].localPosition = new Vector3(markers[7].x, 0.5f, markers[0].z) + colliderOffset;
        collisionPoints[2].localPosition = new Vector3(markers[4].x, 0.5f, markers[0].z) + colliderOffset;
        collisionPoints[3].localPosition = new Vector3(markers[4].x, 0.5f, markers[5].z) + colliderOffset;
        collisionPoints[4].localPosition = new Vector3(markers[7].x, 0.5f, markers[5].z) + colliderOffset;
        collisionPoints[5].localPosition = new Vector3(0, 0.5f, markers[5].z) + colliderOffset;
        // The scale is applied after the offset is added, so the offset is scaled too: AI points
        // by 1.2, others by 1.3. For example, probe 0 above becomes (0,0.65,1.95) on the player's
        // car when the offset is zero.
        for (var i = 0; i < collisionPoints.Length; i++)
            if (aiCar)
                collisionPoints[i].localPosition = Vector3.Scale(collisionPoints[i].localPosition,
                                                                 new Vector3(1.2f, 1.2f, 1.2f));
            else
                collisionPoints[i].localPosition = Vector3.Scale(collisionPoints[i].localPosition,
                                                                 new Vector3(1.3f, 1.3f, 1.3f));
    }

    public virtual void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            if (!aiCar && !trafficCar)
            {
                LTSpline spline = null;
                LTSpline otherSpline = null;
                if (onBranch)
                {
                    spline = rg.splineSystem2a;
                    otherSpline = rg.splineSystem2b;
                }
                else
                {
                    spline = rg.splineSystem1a;
                    otherSpline = rg.splineSystem1b;
                }

                // Draws the right and left spline positions and the look target from the last
                // SnapToSpline, only for the player's car in play mode.
                Gizmos.color = Color.red;
                Gizmos.DrawSphere(rightPosition, 0.02f);
                Gizmos.DrawSphere(leftPosition, 0.02f);
                Gizmos.DrawSphere(targetLookAt, 0.02f);
            }
        }
    }

    // Update is called once per frame
    public virtual void Update()
    {
        if (autostart)
        {
            StartCoroutine(IncreaseSpeed(aiCar ? topSpeed : minSpeed));
            autostart = false;
        }

        if (currentRoadBlock)
            currentRBIndex = currentRoadBlock.blockIndex;

        // Offsets below 1 count as the right lane; for example, partway through a tween from 0 to
        // 2, an offset of 1.2 already counts as the left lane.
        isOnRightLane = currentOffset < 1;

        if (aiCar)
        {
            GetTrack();
            ManageAI();
            // Dust shows only while a lane tween runs; otherwise the constant traffic engine loop
            // is kept playing.
            EffectsOneTime(!LeanTween.isTweening(currentTween));
            // Within the last six blocks of the road, the AI hands control to StopForCutscene. For
            // example, with a road length of 50, block index 45 starts the stop, which brakes to
            // zero over 3 seconds.
            if (!stoppingCar)
                if (!onBranch && currentRBIndex > rg.primary_road_length - 6 ||
                    onBranch && currentRBIndex > rg.secondary_road_length - 6)
                {
                    stoppingCar = true;
                    disabledCarInput = true;
                    StartCoroutine(StopForCutscene(3f));
                }
            // Once the mission ending is done, the component disables itself, so Update stops
            // running for this car.
            if (rg.mm.endingDone)
            {
                enabled = false;
                return;
            }
        }
        else if (trafficCar)
        {
            if (selectingCar)
            {
                // Particles in traffic cars are still remaining visible at the main menu, so let's hide them here, shall we
                var psEmission = dust.emission;
                psEmission.rate = new ParticleSystem.MinMaxCurve(0);
            }
            else
                Effects(true);
        }
        else
        {
            // While prevRoadBlock differs from currentRoadBlock, the reference percent is reset,
            // so splineOnBlock measures right-path progress from the block's entry.
            if (currentRoadBlock != prevRoadBlock)
                prevPathPercent = (float) currentPathPercentRight;
            splineOnBlock = (float) (currentPathPercentRight - prevPathPercent);
            // if steering right on the right lane then set a flag
            if (isOnRightLane && linkToWoaInput.GetSteer() > 0.1f)
            {
                saveStopCarInput = true;
                saveStopCarTime = 0;
            }
            saveStopCarTime += Time.deltaTime;
            // and restore after a second
            if (saveStopCarInput && saveStopCarTime > 1f)
                saveStopCarInput = false;

            // check if the current road has a stop
            if (currentRoadBlock && currentRoadBlock.isStop && currentRoadBlock.stopTopic == "disco" &&
               !stoppingCar)
                StartCoroutine(StopCar(currentRoadBlock));

            if (currentRoadBlock && currentRoadBlock.isStop)
            {
                // if (no input) or (steer R & not going left) or (steer L & not going right) - but respect the flags
                if (forceStopCar || (isOnRightLane && moveOnSpline &&
                   (linkToWoaInput.GetSteer() > 1 || saveStopCarInput) ||
                   !moveOnSpline && !linkToWoaInput.PressedAccelerate())
                   )
                {
                    if (!currentRoadBlock.isStraight)
                        Debug.LogError("Only straight roads can be stops!");
                    // StopCar is started only once. The car is put back on the right lane,
                    // matching the side it parks on.
                    if (!stoppingCar)
                    {
                        notGameAchievement = false;
                        StartCoroutine(StopCar(currentRoadBlock));
                        forceStopCar = false;
                        currentOffset = 0;
                        isOnRightLane = true;
                    }
                }
                else
                {
                    if (!stoppingCar)
                    {
                        // GetTrack runs before ManageInput, so input decisions use the block from
                        // this frame's probe.
                        GetTrack();
                        ManageInput();
                        if (!moveOnSpline)
                        {
                            Go();
                            RotateGFX();
                        }

                        // Outside a running challenge, challenge 5 looks ahead for the tailed car
                        // in order to start it.
                        if (!rg.mm.inChallenge && MissionManager.challenge == 5)
                            ChallengeTraffic();
                    }
                }
            }
            else
            {
                if (!stoppingCar)
                {
                    GetTrack();
                    ManageInput();
                    if (!moveOnSpline)
                    {
                        Go();
                        RotateGFX();
                    }

                    if (!rg.mm.inChallenge && MissionManager.challenge == 5)
                        ChallengeTraffic();
                }
            }
            // Effects count as on only while a lane tween runs and the accelerator is held, and
            // EffectsOneTime receives the inverse.
            var effectToggle = LeanTween.isTweening(currentTween);
            if (!aiCar && !linkToWoaInput.PressedAccelerate())
                effectToggle = false;
            EffectsOneTime(!effectToggle);
        }


        // Car lights follow the palette's night flag and are switched only when they differ from
        // it.
        if (PaletteManager.isNightTime && !carLights.enabled)
        {
            carLights.enabled = true;
        }
        else
        {
            if (!PaletteManager.isNightTime && carLights.enabled)
            {
                carLights.enabled = false;
            }
        }
    }

    public virtual void ManageInput()
    {
        // With input disabled, the car only eases down toward minSpeed, and the siren is stopped.
        if (disabledCarInput)
        {
            sirenSound.Stop();
            StartCoroutine(DecreaseSpeed(minSpeed, false));
        }
        else
        {
            // If accelerated, go faster; else, slow down

            if (linkToWoaInput.PressedAccelerate() && !increasingSpeed)
            {
                StartCoroutine(IncreaseSpeed(topSpeed));
            }

            // Speed lines start on the frame the accelerator is triggered, unless they are already
            // playing.
            if (linkToWoaInput.TriggeredAccelerate() && !kineticLines.isPlaying)
            {
                kineticLines.Play();
            }

            if (linkToWoaInput.ReleasedAccelerate())
            {
                sirenSound.Stop();
                StartCoroutine(DecreaseSpeed(minSpeed, false));
            }

            var steer = linkToWoaInput.GetSteer();
            saveSwipe = linkToWoaInput.IsSwipe();

            // Branch handling
            if (!isMovingOnBranch && currentRoadBlock && currentRoadBlock.isFork &&
                splineOnBlock < 0.007f)
                if (rg.IsRightFork() && isOnRightLane && steer > 0.1f ||
                    !rg.IsRightFork() && !isOnRightLane && steer < -0.1f)
                {
                    // Running lane tweens are cancelled so they stop writing currentOffset while
                    // the Bezier places the car.
                    if (leftTween != -1)
                        LeanTween.cancel(leftTween);
                    if (rightTween != -1)
                        LeanTween.cancel(rightTween);
                    isMovingOnBranch = true;
                    CreateMoveToBranchSpline(rg.IsRightFork());
                    notGameAchievement = false;
                    // Returning skips lane changes and spline placement for this frame.
                    return;
                }

            // Lane change
            if (!isMovingOnBranch && !forceTutorialNoInput && !forceTutorialGoRight &&
                (steer < -1 || saveSwipe && linkToWoaInput.swipeDirection == Direction.Left))
            {
                if (currentOffset < 2 && !LeanTween.isTweening(leftTween) && !LeanTween.isTweening(collisionTween))
                {
                    leftTween = CreateChangeLaneSpline(true);
                    notGameAchievement = false;
                    saveSwipe = false;
                    return;
                }
            }

            // The mirror case: a steer beyond 1, or a right swipe, moves right only if the offset
            // is above 0.
            if (!isMovingOnBranch && !forceTutorialNoInput && !forceTutorialGoLeft &&
                (steer > 1 || saveSwipe && linkToWoaInput.swipeDirection == Direction.Right))
            {
                if (currentOffset > 0 && !LeanTween.isTweening(rightTween) && !LeanTween.isTweening(collisionTween))
                {
                    rightTween = CreateChangeLaneSpline(false);
                    notGameAchievement = false;
                    saveSwipe = false;
                    return;
                }
            }

            // Spline mode brakes for traffic and then places the car; free mode steers toward the
            // track and realigns the body direction.
            if (moveOnSpline)
            {
                BrakeToAvoidTraffic();
                SnapToSpline();
            }
            else
            {
                SnapToTrack();
                AlignToDirection();
            }
        }
    }

    /// <summary>
    /// Wait until there is a gap in the traffic to initilize a new tween 
    /// </summary>
    public virtual void BrakeToAvoidTraffic()
    {
        // Picks the spline, traffic list and own path percent for the car's road (main or branch)
        // and lane.
        LTSpline spline = null;
        Traffic[] cars = null;
        float ownPathPercent;
        if (onBranch)
            if (isOnRightLane)
            {
                spline = rg.splineSystem2a;
                cars = rg.aiCars2a;
                ownPathPercent = (float) currentPathPercentRight;
            }
            else
            {
                spline = rg.splineSystem2b;
                cars = rg.aiCars2b;
                ownPathPercent = (float) currentPathPercentLeft;
            }
        else if (isOnRightLane)
        {
            spline = rg.splineSystem1a;
            cars = rg.aiCars1a;
            ownPathPercent = (float) currentPathPercentRight;
        }
        else
        {
            spline = rg.splineSystem1b;
            cars = rg.aiCars1b;
            ownPathPercent = (float) currentPathPercentLeft;
        }

        // The braking distance is max(0.8, 0.6 × speed) world units, turned into a path fraction;
        // for example, speed 2 on a spline of distance 100 gives 1.2 / 100 = 0.012.
        var brakePathTreshold = Mathf.Max(0.8f, currentSpeed * 0.6f) / spline.distance;
        // While the car was already braking, the gap needed to keep braking grows 1.5 times, so
        // braking does not flicker at the threshold.
        wasBraking = mustBrake;
        mustBrake = false;
        trafficCarAhead = null;
        float speedToSetFriend = 1f; //safe value for comparison

        for (var i = 0; i < cars.Length; i++)
        {
            var other = cars[i];
            if (!isOnRightLane)
                continue; //don't care about other lane
            if (other && other.gameObject.activeSelf)
            {
                // Only cars ahead count. The first one inside the threshold becomes
                // trafficCarAhead, and its speed becomes the speed to match.
                if (other.currentPathPercent - ownPathPercent > 0)
                    if (wasBraking && other.currentPathPercent - ownPathPercent < brakePathTreshold * 1.5f ||
                        !wasBraking && other.currentPathPercent - ownPathPercent < brakePathTreshold * 1.0f)
                    {
                        mustBrake = true;
                        trafficCarAhead = other;
                        speedToSetFriend = other.speed; //set the speed to the same as the car ahead
                        break;
                    }
            }
        }

        // Challenges 3, 5 and 8 also brake behind the duel rival, the tailed car or the three
        // racers. If several racers are close, the last one checked sets the speed.
        switch (MissionManager.challenge)
        {
            case 3:
                if (MustBrake(mm.duelChallenge.rival, brakePathTreshold))
                {
                    mustBrake = true;
                    speedToSetFriend = mm.duelChallenge.rival.currentSpeed;
                }
                break;

            case 5:
                if (MustBrake(mm.tailCarChallenge.terrorist.carSystem, brakePathTreshold))
                {
                    mustBrake = true;
                    speedToSetFriend = mm.tailCarChallenge.terrorist.carSystem.currentSpeed;
                }
                break;
            case 8:
                for (int i = 0; i < 3; i++)
                {
                    if (MustBrake(mm.raceChallenge.racers[i], brakePathTreshold))
                    {
                        mustBrake = true;
                        speedToSetFriend = mm.raceChallenge.racers[i].currentSpeed;
                    }
                }
                break;
            default:
                break;
        }

        // Braking lerps quickly (brakeStrong) to the speed of the car ahead. With no brake and no
        // accelerator, the car climbs back toward minSpeed if it is below it.
        if (mustBrake)
            StartCoroutine(DecreaseSpeed(speedToSetFriend, true));
        else if (!linkToWoaInput.PressedAccelerate())
            StartCoroutine(IncreaseSpeed(minSpeed));
    }

    /// <summary>
    /// Brake when the other car is on the same lane and ahead on the right path percent, within
    /// brakeLimit, or within 1.2 × brakeLimit when already braking.
    /// </summary>
    public virtual bool MustBrake(car otherCar, float brakeLimit)
    {
        // ok we are in same carline and the other car is in FRONT of us
        var valid = otherCar.isOnRightLane == isOnRightLane;
        if (valid)
            valid = (otherCar.currentPathPercentRight - currentPathPercentRight) > 0;
        if (valid)
            if (wasBraking)
                valid = (otherCar.currentPathPercentRight - currentPathPercentRight) < brakeLimit * 1.2f;
            else if (!wasBraking)
                valid = (otherCar.currentPathPercentRight - currentPathPercentRight) < brakeLimit * 1.0f;
        return valid;
    }

    public virtual void ManageAI()
    {
        // Requests top speed every frame; IncreaseSpeed ignores the request while one ramp is
        // already running.
        if (!increasingSpeed && !disabledCarInput)
            StartCoroutine(IncreaseSpeed(topSpeed));

        AvoidTrafficSpline();

        RubberBand();
        // Unity's boolean test on this turns false once the component is destroyed, and placement
        // is then skipped.
        if (this)
            if (moveOnSpline)
            {
                SnapToSpline();
            }
            else
            {
                SnapToTrack();
                AlignToDirection();
            }
        else
            // just to suppress switch back to human player
            AvoidTime = 0.3f;

        AvoidTime -= Time.deltaTime;
    }

    public virtual void EffectsOneTime(bool areOff)
    {
        // When the effects are on, daytime dust runs at a flat 10 per second; at night the rate is
        // left as it was.
        var emissionModule = dust.emission;
        if (!areOff)
        {
            if (!PaletteManager.isNightTime)
            {
                var thisDust = dust.emission;
                thisDust.rate = new ParticleSystem.MinMaxCurve(10);
            }
        }
        else
        {
            // When the effects are off, the dust and brake sound stop, and the constant traffic
            // engine loop is started only if it is not already playing.
            emissionModule.rate = new ParticleSystem.MinMaxCurve(0);
            breaksSound.Stop();

            // Do just one time!
            if (!engineTrafficSound.IsPlaying())
            {
                engineTrafficSound.Play();

                // constant speed of 50kmh
                engineTrafficSound.SetParameter("speed", 0.5f);
            }
        }
    }

    public virtual void Effects(bool areOff)
    {
        var emissionModule = dust.emission;
        if (!areOff)
        {
            // Dust scales with slip beyond dustAngle and with speed. For example, slip 20°,
            // dustAngle 5 and half of top speed give 1000 × 15 / 85 × 0.5 ≈ 88 per second.
            var slipAngle = Vector3.Angle(desiredDirection, realDirection);
            var actualDust = 1000 * (slipAngle - dustAngle) / (90 - dustAngle) * currentSpeed / topSpeed;
            if (actualDust > 0 && !stoppingCar)
            {
                if (!PaletteManager.isNightTime)
                    emissionModule.rate = new ParticleSystem.MinMaxCurve(actualDust);

                if (!breaksSound.IsPlaying() && !aiCar)
                    breaksSound.Play();

                // Maps a slip of 0 to 90 degrees onto a brake-sound load from 0 to 1.
                var load = Mathf.Abs(slipAngle / 90); // -> 0-1
                breaksSound.SetParameter("load", load);
            }
            else
            {
                emissionModule.rate = new ParticleSystem.MinMaxCurve(0);
                breaksSound.Stop();
            }

            if (!aiCar)
            {
                // The engine speed parameter is the fraction of top speed, so it reaches 1 at
                // topSpeed.
                engineSound.Play();
                engineSound.SetParameter("speed", currentSpeed / topSpeed);
            }
        }
        else
        {
            emissionModule.rate = new ParticleSystem.MinMaxCurve(0);
            breaksSound.Stop();

            // Do just one time!
            if (!engineTrafficSound.IsPlaying())
            {
                engineTrafficSound.Play();

                // constant speed of 50kmh
                engineTrafficSound.SetParameter("speed", 0.5f);
            }
        }
    }

    public virtual void RotateGFX()
    {
        transform.rotation = Quaternion.LookRotation(desiredDirection);
    }

    public virtual void SteerWheels(Quaternion rotationA, Quaternion rotationB)
    {
        // Aims the front wheels at ten times the yaw difference between the two rotations, turning
        // at most 120 degrees per second; for example, a 3° difference aims them at 30°, which is
        // reached in 0.25 s.
        var forwardA = rotationA * Vector3.forward;
        var forwardB = rotationB * Vector3.forward;
        var angleBegin = Mathf.Atan2(forwardA.x, forwardA.z) * Mathf.Rad2Deg;
        var angleDesired = Mathf.Atan2(forwardB.x, forwardB.z) * Mathf.Rad2Deg;
        var angleDiff = 10 * Mathf.DeltaAngle(angleBegin, angleDesired);
        var maxRotThisFrame = 12 * 10 * Time.deltaTime;
        for (var i = 0; i < frontWheels.Length; i++)
            frontWheels[i].localRotation = Quaternion.RotateTowards(frontWheels[i].localRotation,
                                                                    Quaternion.Euler(0, angleDiff, 0), maxRotThisFrame);
    }

    public virtual void Go()
    {
        transform.Translate(realDirection * Time.deltaTime * currentSpeed, Space.World);
        // Turn speed grows linearly with speed and caps at topTurnSpeed once speed reaches
        // minSpeed; for example, half of minSpeed gives half of topTurnSpeed.
        currentTurnSpeed = Mathf.Min(topTurnSpeed, (currentSpeed / minSpeed) * topTurnSpeed);

        Debug.DrawLine(transform.position, transform.position + realDirection, Color.red);
    }

    public virtual void AlignToDirection()
    {
        // Vector3.RotateTowards takes radians, so this turns by correction × 30 radians per
        // second.
        desiredDirection = Vector3.RotateTowards(desiredDirection, realDirection, (correction * 30) * Time.deltaTime, 0);
    }


    // LERP Spline Stuff - www.LeanTween.io

    public virtual int CreateChangeLaneSpline(bool toLeft)
    {
        lastDirection = toLeft;
        // Cancelling the previous tween keeps a single tween writing currentOffset.
        LeanTween.cancel(currentTween);
        var changeLaneTime = float.MaxValue; // some high value

        // Faster speed when we're going slower = better handling!
        if (!aiCar)
            changeLaneTime = Mathf.Max(0.4f, Mathf.Min(0.7f, 0.8f / currentSpeed));
        if (aiCar)
            changeLaneTime = 0.75f;

        startOffset = currentOffset;
        targetValue = toLeft ? 2 : 0;

        // faster when just a small offset has to be corrected
        changeLaneTime = changeLaneTime * (Mathf.Abs(targetValue - startOffset) / 2);
        // The time scales with the share of a full lane (2 units) still to cover; from offset 0.5
        // to 2, that is 0.75 of the full time. The eased tween then writes currentOffset on each
        // update.
        currentTween =
            LeanTween.value(gameObject, startOffset, targetValue, changeLaneTime).setEase(LeanTweenType.easeOutQuad)
                     .setOnUpdate((float val) => currentOffset = val).id;

        // Starting a lane change while braking slows the traffic car ahead to 80%, except in scene
        // 7. A player moving left also calls TransferCar on unseen left-lane cars less than 0.05
        // ahead.
        if (mustBrake)
        {
            if (trafficCarAhead && MissionManager.selectedScene != 7)
                trafficCarAhead.speed = 0.8f * trafficCarAhead.speed;

            if (!aiCar)
                if (toLeft && MissionManager.selectedScene != 7)
                {
                    var cars = rg.aiCars1b;
                    if (onBranch)
                        cars = rg.aiCars2b;
                    for (var i = 0; i < cars.Length; i++)
                        if (cars[i] != null)
                        {
                            var diff = cars[i].currentPathPercent - currentPathPercentRight;
                            if (!((MeshRenderer) cars[i].carSystem.currentCar.GetComponentInChildren(typeof(MeshRenderer))).isVisible && diff > 0 &&
                               diff < .05) //try to avoid "spawn-in-lane-killing"
                                cars[i].TransferCar();
                        }
                }
        }

        // Cleared so IncreaseSpeed is not held back until BrakeToAvoidTraffic runs again.
        mustBrake = false;
        return currentTween;
    }

    /// <summary>
    ///     http://stackoverflow.com/questions/17439139/what-is-best-way-to-calculate-the-intersection-of-2-paths
    /// </summary>
    public virtual Vector3 LineLineIntersection(Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2,
                                                Vector3 lineVec2)
    {
        var result = new Vector3();
        var diff = linePoint2 - linePoint1;
        var cross1 = Vector3.Cross(lineVec1, lineVec2);
        var cross2 = Vector3.Cross(diff, lineVec2);

        var planarFactor = Vector3.Dot(diff, cross1);

        if (Mathf.Abs(planarFactor) < 0.0001f && cross1.sqrMagnitude > 0.0001f)
        {
            var s = Vector3.Dot(cross2, cross1) / cross1.sqrMagnitude;
            result = linePoint1 + (lineVec1 * s);
        }
        else
        {
            result = Vector3.zero;
        }

        return result;
    }

    public virtual void CreateMoveToBranchSpline(bool toRight)
    {
        // Do not break out of accelerate
        linkToWoaInput.SetAccelerateToggle(true);

        LTSpline spl = null;
        // For a right fork, splineOnBlock above 0.0035 ends on the branch's 2b spline at offset 2,
        // and otherwise on 2a at offset 0; a left fork reverses the test.
        if (splineOnBlock > 0.0035f)
        {
            targetValue = 2;
            spl = rg.splineSystem2b;
        }
        else
        {
            targetValue = 0;
            spl = rg.splineSystem2a;
        }
        if (!toRight)
        {
            if (splineOnBlock < 0.0035f)
            {
                targetValue = 2;
                spl = rg.splineSystem2b;
            }
            else
            {
                targetValue = 0;
                spl = rg.splineSystem2a;
            }
        }
        // The offset is set straight to the end lane, because the Bezier, not the lane blend,
        // places the car until the branch move finishes.
        currentOffset = targetValue;
        changeLaneLookAt = targetValue * .5f;

        LTSpline currentSpline = null;

        var currentPercent = 0f;
        if (isOnRightLane)
        {
            currentSpline = rg.splineSystem1a;
            currentPercent = (float) currentPathPercentRight;
        }
        else
        {
            currentSpline = rg.splineSystem1b;
            currentPercent = (float) currentPathPercentLeft;
        }

        // The step is 1/pts.Length of the current main spline, and the branch's tangent end is
        // taken two such steps along the branch spline.
        var stepDistance = 1f / currentSpline.pts.Length;
        var tangentStart = spl.point(0);
        var tangentEnd = spl.point(0 + stepDistance * 2);

        // The two middle points are replaced by the place where the car's heading line meets the
        // branch's start tangent. The curve therefore leaves along the car's heading and arrives
        // along the branch.
        moveToBranchSplinePoints[0] = transform.position;
        moveToBranchSplinePoints[1] = transform.position + transform.forward;
        moveToBranchSplinePoints[2] = tangentEnd;
        moveToBranchSplinePoints[3] = tangentStart;

        var intersection = LineLineIntersection(moveToBranchSplinePoints[0],
                                                moveToBranchSplinePoints[1] - moveToBranchSplinePoints[0],
                                                moveToBranchSplinePoints[3],
                                                moveToBranchSplinePoints[2] - moveToBranchSplinePoints[3]);
        moveToBranchSplinePoints[1] = intersection;
        moveToBranchSplinePoints[2] = intersection;

        moveToBranchSpline = new LTBezierPath(moveToBranchSplinePoints);
        changeLanePathPercent = 0;
    }


    public virtual void OnDrawGizmosSelected()
    {
        // In play mode, with the car selected, this draws the branch Bezier in yellow and its
        // control polygon and points in red.
        if (moveToBranchSpline != null &&
            moveToBranchSpline.pts != null)
            if (Application.isPlaying)
            {
                Gizmos.color = Color.yellow;
                moveToBranchSpline.gizmoDraw(-1);

                Gizmos.color = Color.red;
                var cnt = moveToBranchSpline.pts.Length - 1;
                for (; cnt > 0; cnt--)
                    Gizmos.DrawLine(moveToBranchSpline.pts[cnt], moveToBranchSpline.pts[cnt - 1]);

                cnt = moveToBranchSpline.pts.Length - 1;
                for (; cnt >= 0; cnt--)
                    Gizmos.DrawSphere(moveToBranchSpline.pts[cnt], 0.01f);
            }
    }

    public virtual float splineRatioNearPoint(LTSpline spline, Vector3 pt, int searchStart, int searchSize)
    {
        // Searches ptsAdj from searchStart - searchSize up to (but excluding) searchStart +
        // searchSize, kept inside the array, and returns the nearest index as a fraction; for
        // example, 101 points with best index 25 give 0.25. An empty window returns 0.
        var shortestDist = float.MaxValue;
        var shortestIndex = 0;
        for (var i = searchStart - searchSize; i < searchStart + searchSize && i < spline.ptsAdjLength; i++)
        {
            if (i < 0)
            {
                continue;
            }
            var distThisPoint = Vector3.Distance(pt, spline.ptsAdj[i]);
            if (distThisPoint < shortestDist)
            {
                shortestDist = distThisPoint;
                shortestIndex = i;
            }
        }
        return 1f * shortestIndex / (spline.ptsAdjLength - 1);
    }

    public virtual void SnapToSpline()
    {
        #region PERCENTAGE PATH SYSTEM

        // Set related splines
        LTSpline right = null; //from right to left
        LTSpline left = null;
        if (onBranch)
        {
            right = rg.splineSystem2a;
            left = rg.splineSystem2b;
        }
        else
        {
            right = rg.splineSystem1a;
            left = rg.splineSystem1b;
        }

        // During a branch move, the car follows the Bezier at currentSpeed world units per second,
        // and the look target moves halfway toward one unit ahead each frame.
        if (isMovingOnBranch)
        {
            changeLanePathPercent += currentSpeed * Time.deltaTime / moveToBranchSpline.distance;
            moveToBranchSpline.place(transform, changeLanePathPercent);
            var targetLookAtInFuture = transform.position + transform.forward;
            targetLookAt = Vector3.Lerp(targetLookAt, targetLookAtInFuture, 0.5f);
            transform.LookAt(targetLookAt);

            // Near the end of the curve, the car switches to the branch splines, with both
            // percents reset to 0 and the lane chosen in CreateMoveToBranchSpline.
            if (changeLanePathPercent > 0.99f)
            {
                isMovingOnBranch = false;
                currentPathPercentRight = 0;
                currentPathPercentLeft = 0;
                currentOffset = targetValue;
                changeLaneLookAt = targetValue * 0.5f;
                onBranch = true;
            }
        }
        else
        {
            // Straight driving on spline train 
            var numPts = right.pts.Length;
            float roadLength = 1;
            // roadLength is the block's right length divided by its left length, inverted for
            // blocks mirrored with an x scale of -1. For example, right 10 and left 12 give 0.833,
            // so on the right lane the left percent advances 1.2 times the step.
            if (currentRoadBlock && currentRoadBlock.rightSplineLenght > 0 &&
                currentRoadBlock.leftSplineLenght > 0)
            {
                roadLength = currentRoadBlock.rightSplineLenght / currentRoadBlock.leftSplineLenght;
                if(Mathf.Approximately(currentRoadBlock.transform.localScale.x, -1f))
                {
                    roadLength = 1 / roadLength;
                }
            }

            // An AI car's speed on the path includes the rubber-band bonus only while it is
            // moving.
            var actualSpeed = currentSpeed;
            if (aiCar && currentSpeed > 0)
            {
                actualSpeed = actualSpeed + rubberBandSpeedMod;
            }

            // The path step is speed divided by the point count, per second, not speed divided by
            // distance: speed 2 on a 200-point spline covers 0.01 of the path per second.
            var percentPerFrame = actualSpeed / numPts * Time.deltaTime;
            // The look-ahead fraction is 1 / (distance × k), with k falling from 4 to 2 as speed
            // rises from 0 to 2; at speed 1 on distance 100 it is 1/300.
            var stepDistance = 1 / (right.distance * Mathf.Max(2, 4 - currentSpeed));

            // Move on the right side per default - this path gets offset to left
            if (currentOffset < 1)
            {
                currentPathPercentRight = currentPathPercentRight + percentPerFrame;
                currentPathPercentLeft = currentPathPercentLeft + percentPerFrame / roadLength;

                // Fixes a bug probably caused by fast acceleration
                if (prevRoadBlock != null && currentRoadBlock != prevRoadBlock && !LeanTween.isTweening(currentTween))
                {
                    // On a new block, the left percent is re-synced to the nearest left point half
                    // a unit to the car's left, searching 20 points around the right percent's
                    // index.
                    currentPathPercentLeft = splineRatioNearPoint(left,
                        transform.position + transform.TransformDirection(-0.5f, 0f, 0f),
                        (int) (currentPathPercentRight * (right.ptsAdjLength - 1)), 20);
                }
            }
            else
            {
                // the car is on the left lane, so the left path leads
                currentPathPercentLeft = currentPathPercentLeft + percentPerFrame;
                currentPathPercentRight = currentPathPercentRight + percentPerFrame * roadLength;

                // Fixes a bug probably caused by fast acceleration
                if (prevRoadBlock != null && currentRoadBlock != prevRoadBlock && !LeanTween.isTweening(currentTween))
                {
                    // The mirror re-sync for the left lane looks half a unit to the right.
                    currentPathPercentRight = splineRatioNearPoint(right,
                        transform.position + transform.TransformDirection(0.5f, 0f, 0f),
                        (int) (currentPathPercentLeft * (left.ptsAdjLength - 1)), 20);
                }
            }

            // Get the 2 spline points
            rightPosition = right.point((float) currentPathPercentRight);

            // Get two points ahead for a lookAt orientation
            rightLookPosition = right.point((float) (currentPathPercentRight + stepDistance));

            // Get the 2 spline points
            leftPosition = left.point((float) currentPathPercentLeft);

            // Get two points ahead for a lookAt orientation
            leftLookPosition = left.point((float) (currentPathPercentLeft + stepDistance));

            // try out the neat side car effect
            var cornerFactor = 6 + 4 * (2 - Mathf.Abs(currentOffset - targetValue));
            var fastRetCornerFactor = 4 * Time.deltaTime;

            // When no tween runs, the player steers within the lane directly, and the offset moves
            // toward targetValue by 4 × deltaTime of the gap each frame.
            if (!aiCar && !LeanTween.isTweening(currentTween))
            {
                var inputOffset = linkToWoaInput.GetSteer();
                if (forceTutorialNoInput) inputOffset = 0;

                // On the right lane, a left steer of -0.3 gives a target of 0.3, and a right steer
                // in the first part of a fork leans out to at most -0.35. On the left lane, a
                // right steer of 0.3 gives 1.7.
                if (Mathf.Abs(inputOffset) < 1)
                {
                    notGameAchievement = false;
                    if (isOnRightLane)
                    {
                        if (inputOffset < 0)
                            targetValue = -inputOffset;
                        else if (currentRoadBlock && currentRoadBlock.isFork && inputOffset > 0 &&
                                 splineOnBlock < 0.005f)
                            targetValue = Mathf.Max(-inputOffset, -0.35f);
                        else
                            targetValue = 0;
                    }
                    else
                    {
                        if (inputOffset > 0)
                            targetValue = 2 - inputOffset;
                        else
                            targetValue = 2;
                    }
                }
                // cornerFactor is fixed at 10 while the player controls the offset directly.
                cornerFactor = 10;
                currentOffset = Mathf.Lerp(currentOffset, targetValue, fastRetCornerFactor);
            }

            // Vector3.Lerp clamps, so a negative offset leaves the car on the right spline, while
            // the unclamped look-at blend below still turns it outward.
            transform.position = Vector3.Lerp(rightPosition, leftPosition, 0.5f * currentOffset);
            changeLaneLookAt = Mathf.Lerp(changeLaneLookAt, targetValue * 0.5f, cornerFactor * Time.deltaTime);
            targetLookAt = Vector3.LerpUnclamped(rightLookPosition, leftLookPosition,
                                        changeLaneLookAt);

            transform.LookAt(targetLookAt);
        }

        #endregion
    }

    public virtual void SnapToTrack()
    {
        var shortestPathAngle = new Vector3();
        var shortestDistance = float.PositiveInfinity;
        // The nearest point is chosen by distance from one unit ahead.
        var ahead = transform.TransformPoint(new Vector3(0, 0, 1));
        for (var i = 0; i < currentTrackPoints.Length; i++)
        {
            var thisPoint = currentTrackPoints[i];
            var distance = Vector3.Distance(ahead, thisPoint.position);
            if (distance < shortestDistance)
            {
                shortestDistance = distance;
                // Only the nearest point's yaw is used, which gives a level forward vector.
                shortestPathAngle = Quaternion.Euler(0, thisPoint.eulerAngles.y, 0) * new Vector3(0, 0, 1);
            }
        }

        // The turn rate in radians per second is speed divided by turnSpeedFactor, or speed
        // divided by 2 on a straight block; for example, speed 3 with a factor of 3 turns 1 rad/s,
        // or 1.5 rad/s on a straight.
        var slowerTurn = currentSpeed / turnSpeedFactor;
        if (currentTrack && currentRoadBlock && currentRoadBlock.isStraight)
            slowerTurn = currentSpeed / 2;

        realDirection = Vector3.RotateTowards(realDirection, shortestPathAngle, slowerTurn * Time.deltaTime, 0);

        // Debug als Vektor
        Debug.DrawLine(transform.position, transform.position + shortestPathAngle, Color.blue);
    }

    public virtual void ApplyGrip()
    {
        // Turns toward desiredDirection faster at low speed: grip 0.5 at half of top speed gives
        // 0.5 × 0.7 × 60 = 21 radians per second.
        realDirection = Vector3.RotateTowards(realDirection, desiredDirection,
                                              (grip * (1.2f - currentSpeed / topSpeed) * Time.deltaTime) * 60,
                                              0);

        if (grip > 1)
            Debug.LogError("Grip must be < 1!");
    }

    public virtual System.Collections.IEnumerator IncreaseSpeed(float targetSpeed)
    {
        // Starts only if the target is above the current speed, no brake is needed and no ramp
        // runs. The duration is accelTime times the missing share of the target; for example,
        // accelTime 1 from 0.5 to 2 gives 0.75 s.
        if (targetSpeed > currentSpeed && !mustBrake && !increasingSpeed)
        {
            increasingSpeed = true;

            var speedDelta = targetSpeed - currentSpeed;
            var lerpTime = accelTime * speedDelta / targetSpeed;

            var startSpeed = currentSpeed;
            float t = 0;
            while (t < lerpTime)
            {
                // Releasing the accelerator, braking or colliding ends a player's ramp only above
                // minSpeed; below it, and for AI cars in every case, the ramp continues.
                if ((!aiCar && !linkToWoaInput.PressedAccelerate()) || // stop in the middle of acceleration
                    mustBrake || collisionNow // car broke or collided -> slowdown
                    )
                {
                    if (currentSpeed > minSpeed && !aiCar)
                    {
                        increasingSpeed = false;
                        yield break;
                    }
                }
                // Each step lerps from the speed at the start, so other writes to currentSpeed
                // during the ramp are overwritten on the next frame.
                currentSpeed = Mathf.Lerp(startSpeed, targetSpeed, t / lerpTime);
                yield return null;
                t += Time.deltaTime;
            }

            currentSpeed = targetSpeed;
            increasingSpeed = false;
        }
    }

    public virtual System.Collections.IEnumerator DecreaseSpeed(float targetSpeed, bool brakeStrong)
    {
        if (currentSpeed > targetSpeed)
        {
            var speedDelta = currentSpeed - targetSpeed;
            // Lasts at least 2 s, or else decelTime times the share of the top-to-target range
            // still to lose. A strong brake uses 0.5 / speed instead; for example, 0.25 s at speed
            // 2.
            var lerpTime = Mathf.Max(2f, decelTime * speedDelta / (topSpeed - targetSpeed));

            if (brakeStrong)
                lerpTime = 0.5f / currentSpeed;

            var startSpeed = currentSpeed;
            float t = 0;
            while (t < lerpTime)
            {
                // A player pressing the accelerator while not forced to brake cancels the
                // slow-down, leaving the speed where the ramp had reached.
                if (!aiCar && !mustBrake && linkToWoaInput.PressedAccelerate()) // stop in the middle of decelertion
                    yield break;

                currentSpeed = Mathf.Lerp(startSpeed, targetSpeed, t / lerpTime);
                yield return null;
                t += Time.deltaTime;
            }
            currentSpeed = targetSpeed;
        }
    }
    public virtual System.Collections.IEnumerator StopForCutscene(float timeToStop)
    {
        // Marks the car as AI, then lerps the speed linearly to zero over timeToStop seconds. The
        // caller also sets disabledCarInput, so ManageAI stops requesting top speed.
        aiCar = true;
        var startSpeed = currentSpeed;
        float t = 0;
        while (t < timeToStop)
        {
            currentSpeed = Mathf.Lerp(startSpeed, 0, t / timeToStop);
            yield return null;
            t += Time.deltaTime;
        }
        currentSpeed = 0;
    }

    public virtual void GetTrack()
    {
        var hit = new RaycastHit();
        // The road ray casts one unit down from the front probe.
        var ray = new Ray(collisionPoints[0].position, (-transform.up));
        Debug.DrawRay(ray.origin, ray.direction, Color.red);

        if (!skipFrameRoadRaycast && Physics.Raycast(ray, out hit, 1f, roadLayerMask.value))
            if (hit.collider != null)
            {
                // currentTrack, currentTrackPoints, prevRoadBlock, currentRoadBlock
                currentTrack = hit.collider.transform.parent.parent.gameObject;
                prevRoadBlock = currentRoadBlock;
                currentRoadBlock = currentTrack.GetComponent<RoadBlock>();
                currentTrackPoints = currentRoadBlock.middlePoints;

                // Drop the roadblock if the car is on a branch but the block is not
                if (onBranch)
                    if (!currentRoadBlock.isBranch)
                        currentRoadBlock = null;
            }
        skipFrameRoadRaycast = !skipFrameRoadRaycast;

        // Cycles the extra probe index and jumps from 1 to 3; with six probes it visits 3, 4, 5,
        // 0, then 3 again, so index 2 is never the extra one.
        skipHitTries = (skipHitTries + 1) % collisionPoints.Length;
        // we've got 1 can ignore
        if (skipHitTries == 1)
            skipHitTries = 3;

        for (hitTries = 0; hitTries < collisionPoints.Length; hitTries++)
        {
            // Each call therefore tests the two front corner probes plus one rotating probe.
            if (hitTries != skipHitTries && hitTries != 1 && hitTries != 2) continue;

            ray.origin = collisionPoints[hitTries].position;
            Debug.DrawRay(ray.origin, ray.direction, Color.green);

            // A hit counts only on layer 11, and only if the hit object's grandparent is not this
            // car.
            if (Physics.Raycast(ray, out hit, 1f, collisionsLayerMask.value))
                if (
                    (hit.collider != null) && (hit.collider.gameObject.layer == 11) &&
                    (hit.collider.transform.parent.parent != transform)
                    )
                {
                    // The player's car honks on impact except in challenge 8, choosing a random
                    // horn event each time.
                    if (!hornSound.IsPlaying() && !aiCar && MissionManager.challenge != 8)
                    {
                        hornSound.Stop();
                        if (SelectCar.selectedCar == 1)
                            hornSound.Event = hornSoundEvents[UnityEngine.Random.Range(0, hornSoundEvents.Length)];
                        else
                            hornSound.Event = hornSoundEvents[UnityEngine.Random.Range(0, hornSoundEvents.Length - 1)];
                        hornSound.Lookup();
                        hornSound.Play();
                    }

                    // The other car's component sits on the hit collider's grandparent, as with
                    // road blocks.
                    var hitCar = hit.collider.transform.parent.parent.gameObject.GetComponent<car>();
                    var otherCarPlayer = false;
                    if (hitCar.aiCar || hitCar.trafficCar)
                        otherCarPlayer = false;
                    else
                        otherCarPlayer = true;
                    var otherCarTraffic = hitCar.trafficCar;

                    CheckTerroristCollision(hitCar);

                    // Only the first probe that hits is handled on each call.
                    StartCoroutine(SolveCollision(collisionPoints[hitTries], true, hitTries, otherCarTraffic,
                                                  otherCarPlayer, hitCar.transform));
                    break;
                }
        }
    }

    public virtual System.Collections.IEnumerator SolveCollision(Transform collisionPoint, bool isCar,
                                                                 int collisionPointIndex,
                                                                 bool trafficCar, bool withPlayer, Transform otherCar)
    {
        if (isCar)
        {
            // Only play the original sound
            if (!crashCarSound.IsPlaying() && !aiCar)
            {
                crashCarSound.Play();
            }
        }
        else
        {
            // Only play the original sound
            if (!crashSound.IsPlaying() && !aiCar)
            {
                crashSound.Play();
            }
        }

        // Clearing currentTrack keeps the loop running until GetTrack next finds road, which is at
        // least one frame; collisionNow stays set for that time.
        currentTrack = null;
        collisionNow = true;
        while (currentTrack == null || currentTrack.Equals(null))
        {
            // AI cars flash, lose 40% of their speed each frame and swerve with a lane tween.
            if (aiCar)
            {
                // Stop motion but avoid traffic after the coll
                if (!flashingCar) StartCoroutine(FlashCar());
                currentSpeed *= 0.6f;
                if (!(LeanTween.isTweening(collisionTween)))
                {
                    // With no running tween, a car on the right lane swerves left and a car on the
                    // left lane swerves right; during a tween it reverses the last direction.
                    var direction = !(LeanTween.isTweening(currentTween)) ? isOnRightLane : !lastDirection;
                    collisionTween = CreateChangeLaneSpline(direction);
                }
            }
            else if (isCar)
            {
                // The player's car counts at most one collision per two seconds, flashes, and sets
                // the speed of a traffic car it hit to zero.
                if (!flashingCar)
                {
                    StartCoroutine(AddCollisionCounter());
                    StartCoroutine(FlashCar());
                }
                var traffic = (Traffic) otherCar.GetComponent(typeof(Traffic));
                if (traffic)
                    traffic.speed = 0;
                // A hit on a rear probe (index above 2) only keeps speed at or above minSpeed. A
                // front hit cuts speed by 40% per frame, down to no less than 0.6, and swerves.
                if (collisionPointIndex > 2)
                {
                    if (currentSpeed < minSpeed)
                        currentSpeed = minSpeed;
                }
                else
                {
                    currentSpeed *= 0.6f;
                    currentSpeed = Mathf.Max(0.6f, currentSpeed);
                    if (!(LeanTween.isTweening(collisionTween)))
                    {
                        var direction = !(LeanTween.isTweening(currentTween)) ? isOnRightLane : !lastDirection;
                        collisionTween = CreateChangeLaneSpline(direction);
                    }
                }
            }
            else
                currentSpeed -= 0.5f * Time.deltaTime;

            if (currentSpeed < 0)
                currentSpeed = 0;
            // Requested every frame; for the player, the ramp ends early while collisionNow is set
            // and speed is above minSpeed.
            StartCoroutine(IncreaseSpeed(topSpeed));

            yield return null;
        }

        collisionNow = false;
    }

    private System.Collections.IEnumerator AddCollisionCounter()
    {
        if (waitForNewCollision)
        { yield break; }
        else
        {
            // The latch clears two seconds later, so hits in that window are not counted.
            rg.mm.collisionsCounter += 1;
            waitForNewCollision = true;
            yield return new WaitForSeconds(2);
            waitForNewCollision = false;
        }
    }

    public virtual System.Collections.IEnumerator FlashCar()
    {
        flashingCar = true;
        const float flashDuration = 3f;
        const float flashFrequence = 0.3f;

        // Starting at half a period keeps the body visible for the first 0.15 s; after that it
        // alternates every 0.3 s until 3 s have passed.
        float flashTime = flashFrequence / 2; //start with half visible
        bool active = false;

        Transform shadow = transform.Find("CarShadowProjector");

        while (flashTime < flashDuration)
        {
            active = Mathf.FloorToInt(flashTime / flashFrequence) % 2 == 0;
            currentCar.SetActive(active);
            shadow.gameObject.SetActive(active);
            flashTime += Time.deltaTime;
            yield return null;
        }

        // Both objects are shown again, whatever phase the loop ended in.
        currentCar.SetActive(true);
        shadow.gameObject.SetActive(true);
        flashingCar = false;
    }

    public virtual void CheckTerroristCollision(car hit)
    {
        // Hitting the tailed car outside a running challenge starts that challenge.
        if (!rg.mm.inChallenge && rg.mm.tailCarChallenge.terrorist != null && hit == rg.mm.tailCarChallenge.terrorist.carSystem)
        {
            rg.mm.StartChallenge();
        }
    }

    public virtual void ChallengeTraffic()
    {
        var hit = new RaycastHit();
        // Casts 2 units forward, at height 0.1 from the front probe, against the cars layer.
        var ray = new Ray(
            new Vector3(collisionPoints[0].position.x, 0.1f, collisionPoints[0].position.z), transform.forward);
        Debug.DrawRay(ray.origin, ray.direction, Color.black);

        if (Physics.Raycast(ray, out hit, 2f, carsLayerMask.value))
            if (hit.collider != null)
            {
                // Get the rival distance
                if (hit.collider == rg.mm.tailCarChallenge.terrorist.carSystem.carCollider)
                {
                    rivalCar = rg.mm.tailCarChallenge.terrorist.carSystem;
                    rivalCounter += Time.deltaTime;
                } // Get another traffic nearby
                else
                {
                    // Another car whose traffic direction is positive becomes the rival and resets
                    // the time sum; other hits leave the sum unchanged.
                    if (hit.collider.transform.parent.parent.gameObject.GetComponent<car>().trafficScript.direction > 0)
                    {
                        rivalCar = hit.collider.transform.parent.parent.gameObject.GetComponent<car>();
                        rivalCounter = 0;
                    }
                }

                if (rivalCounter > timeToChallenge)
                    rg.mm.StartChallenge();
            }
    }

    public virtual void AvoidTrafficSpline()
    {
        if (!aiCar)
            return;
        if (changeLaneRandomAfter == 0)
            changeLaneRandomAfter = UnityEngine.Random.Range(changeLaneRandomMin, changeLaneRandomMax);

        avoidElapsedTime += Time.deltaTime;
        // When no tween runs and more than freezeAvoidAfter seconds have passed, any car within
        // 0.008 path percent ahead on the car's own lane makes it change to the other lane.
        if (!LeanTween.isTweening(currentTween) && avoidElapsedTime > freezeAvoidAfter)
        {
            if (isOnRightLane)
            {
                for (var i = 0; i < rg.aiCars1a.Length; i++)
                {
                    if (rg.aiCars1a[i] &&
                        (rg.aiCars1a[i].currentPathPercent > currentPathPercentRight &&
                         rg.aiCars1a[i].currentPathPercent <
                         currentPathPercentRight + 0.008f)
                    )
                    {
                        // Passing isOnRightLane as toLeft moves a right-lane car left and a
                        // left-lane car right.
                        CreateChangeLaneSpline(isOnRightLane);
                        avoidElapsedTime = 0;
                    }
                }
            }
            else
            {
                for (var i = 0; i < rg.aiCars1b.Length; i++)
                {
                    if (rg.aiCars1b[i] &&
                        (rg.aiCars1b[i].currentPathPercent > currentPathPercentLeft &&
                         rg.aiCars1b[i].currentPathPercent < currentPathPercentLeft + 0.008f)
                    )
                    {
                        CreateChangeLaneSpline(isOnRightLane);
                        avoidElapsedTime = 0;
                    }
                }
            }
        }
    }

    public virtual bool isOtherLaneFree()
    {
        var otherLaneIsFree = true;
        var otherLaneCars = rg.aiCars1a;
        if (isOnRightLane)
            otherLaneCars = rg.aiCars1b;

        // Becomes false when a car on the other list lies up to 0.01 ahead of this car's left
        // percent, or when the player or a challenge-8 racer is on the other lane within -0.002 to
        // +0.01.
        var bestLaneFree = true;
        for (var i = 0; i < otherLaneCars.Length; i++)
            if (otherLaneCars[i] && otherLaneCars[i].currentPathPercent > currentPathPercentLeft &&
                otherLaneCars[i].currentPathPercent < currentPathPercentLeft + 0.01f)
                bestLaneFree = false;
        if (rg.playerCar && ((isOnRightLane ^ rg.playerCar.isOnRightLane) == otherLaneIsFree) &&
            (rg.playerCar.currentPathPercentLeft > currentPathPercentLeft - 0.002f &&
             rg.playerCar.currentPathPercentLeft < currentPathPercentLeft + 0.01f))
            bestLaneFree = false;

        if (MissionManager.challenge == 8)
        {
            for (var i = 0; i < mm.raceChallenge.racers.Length; i++)
                if ((isOnRightLane ^ mm.raceChallenge.racers[i].isOnRightLane) == otherLaneIsFree &&
                    (mm.raceChallenge.racers[i].currentPathPercentLeft > currentPathPercentLeft - 0.002f &&
                    mm.raceChallenge.racers[i].currentPathPercentLeft < currentPathPercentLeft + 0.01f))
                    bestLaneFree = false;
        }

        return bestLaneFree;
    }

    public virtual void RubberBand()
    {
        if (rg.playerCar)
        {
            var diff = rg.playerCar.currentPathPercentLeft - currentPathPercentLeft;
            // The bonus is the player's lead on the left path times the player's top speed, times
            // 7 when the player leads and 5 when behind; a lead of 0.01 with top speed 3 gives
            // +0.21.
            rubberBandSpeedMod = (float) (diff * rg.playerCar.topSpeed * (diff <= 0 ? 5 : 7));
        }
    }

    public virtual bool AvoidTraffic()
    {
        var avoid = false;
        var hit = new RaycastHit();
        var ray = new Ray(
            new Vector3(collisionPoints[0].position.x, 0.1f, collisionPoints[0].position.z),
            transform.forward * 0.5f);
        Debug.DrawRay(ray.origin, ray.direction, Color.black);

        if (Physics.Raycast(ray, out hit, 3f, carsLayerMask.value))
            if (hit.collider != null)
            {
                avoid = true;
                // Avoid the car in front by changing the desired direction depending on the turnSpeed (d)
                var hitCar = hit.collider.transform.parent.parent.gameObject.GetComponent<car>();
                var d = 0;

                // Turns away from a traffic car against its direction, or otherwise away from the
                // side of the block the car is on, then turns the travel direction toward the new
                // heading.
                if (hitCar.trafficCar)
                    d = -1 * hitCar.trafficScript.direction;
                else if (currentRoadBlock)
                {
                    d = (int) Mathf.Sign(currentRoadBlock.transform.InverseTransformPoint(transform.position).x);
                }

                // if a hit occurs, pseudo-drifting effect for AI cars
                desiredDirection = Quaternion.Euler(new Vector3(0, Time.deltaTime * currentTurnSpeed * d, 0)) *
                                   desiredDirection;
                ApplyGrip();
            }
        return avoid;
    }

    public virtual System.Collections.IEnumerator StopCar(RoadBlock stopBlock)
    {
        // The speed drops to zero at once, and stoppingCar is set before the first yield.
        stopSound.Play();

        stoppingCar = true;
        currentSpeed = 0;
        var stopComplete = false;
        var parkAnimTime = 0.7f;
        float t = 0;
        var tempPos = transform.position;
        var tempRot = transform.rotation;

        // Parks 0.6 to the right of the block centre and 0.8 along it, angled 30°. Disco stops
        // take 2 s and go to 1.0. If the car is already more than 1.2 units into the block, it
        // parks at 1.1, angled -30°.
        var targetRotation = 30;
        float targetPosition = 0.8f;
        if (stopBlock.stopTopic == "disco")
        {
            parkAnimTime = 2f;
            targetPosition = 1f;
        }
        if (splineOnBlock * rg.splineSystem1a.distance > 1.2f)
        {
            targetRotation = -30;
            targetPosition = 1.1f;
        }
        

        // Runs until t passes parkAnimTime; Slerp and Lerp clamp t / parkAnimTime, so the last
        // frame lands exactly on the target.
        while (!stopComplete)
        {
            t += Time.deltaTime;
            transform.rotation = Quaternion.Slerp(tempRot,
                                                  stopBlock.transform.rotation *
                                                  Quaternion.Euler(0, targetRotation, 0), t / parkAnimTime);
            transform.position = Vector3.Lerp(tempPos, stopBlock.transform.TransformPoint
                (new Vector3(0.6f, 0f, targetPosition)), t / parkAnimTime);

            if (t > parkAnimTime)
                stopComplete = true;

            yield return null;
        }

        doorSound.Play();

        // Other code must clear this for the car to leave the stop.
        stoppedAtBlock = stopBlock;

        // Inform the stopcall that we have arrived and prevent increasing speed
        while (stoppedAtBlock)
            yield return null;

        // Wait for clearence in the carline

        var freeRoad = false;
        while (!freeRoad)
        {
            freeRoad = true;

            // The road is free only when no car on the 1a list is between 1 unit behind and 2
            // units ahead in world distance; the check repeats every frame.
            for (var i = 0; i < rg.aiCars1a.Length; i++)
            {
                var diff = rg.splineSystem1a.distance * (rg.aiCars1a[i].currentPathPercent - currentPathPercentRight);
                if (diff > -1 && diff < 2)
                    freeRoad = false;
            }

            yield return null;
        }

        // Rotate back to straight direction
        t = 0;
        tempPos = transform.position;
        tempRot = transform.rotation;
        doorSound.Play();

        // Pulls back out to 0.25 to the right and 1.8 along the block, facing along it.
        while (stopComplete)
        {
            t += Time.deltaTime;
            transform.rotation = Quaternion.Slerp(tempRot,
                                                  stopBlock.transform.rotation * Quaternion.Euler(0, 0, 0),
                                                  t / parkAnimTime);
            transform.position = Vector3.Lerp(tempPos,
                                              stopBlock.transform.TransformPoint(new Vector3(0.25f, 0f, 1.8f)),
                                              t / parkAnimTime);

            if (t > parkAnimTime)
                stopComplete = false;

            yield return null;
        }

        // Both directions match the new facing, and the speed restarts at minSpeed.
        realDirection = transform.forward;
        desiredDirection = transform.forward;
        currentSpeed = minSpeed;
        stoppingCar = false;

        LTSpline splineRight;
        if (onBranch)
            splineRight = rg.splineSystem2a;
        else
            splineRight = rg.splineSystem1a;

        // The right percent is found again near the new position, searching 30 points around the
        // old percent moved ahead by 0.005 and back by splineOnBlock.
        currentPathPercentRight = splineRatioNearPoint(splineRight, transform.position,
            (int) ((currentPathPercentRight + 0.005f - splineOnBlock) * (splineRight.ptsAdjLength - 1)), 30);

        changeLaneLookAt = 0;
    }

    public virtual void Main()
    {
    }
}
