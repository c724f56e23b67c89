/*
 * Runs a scripted driving tutorial as a state machine. Each Update switches on the static status,
 * shows the prompt and hint animation for the current step, and advances once the player car, the
 * traffic or the ds flags show the step was done. Failed attempts go through the FadeAndReset
 * coroutine: it blanks the screen, blocks input, rewinds the car and traffic, then sets hasFaded
 * so lane hints start only after a retry. The Show and Stop method pairs start and cancel
 * LeanTween animations on the hint sprites, with show flags so that per-frame calls start only one
 * set. In Reminder mode the component instead times how long the player hesitates, replays the
 * lane or dialogue hint, and saves flags so a finished reminder is not shown again in later runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every Tutorial and readable without a reference. Start overwrites
    /// it from startingStatus, and each Update case may replace it, which is how the steps advance.
    /// </summary>
    public static TutorialStatus status;
    /// <summary>
    /// Start gives the full sequence from the lane changes onward. Reminder goes straight to the
    /// hesitation timers, and Start then deactivates this object if both reminder flags are already
    /// saved.
    /// </summary>
    public TutorialStatus startingStatus = TutorialStatus.Start;

    public dialogueSystem ds;
    public UIFadeInOut fadeOut;
    public RectTransform touchSprite;
    public RectTransform hoverSprite;
    public RectTransform haloSprite;
    public RectTransform acceleratehaloSprite;

    /// <summary>
    /// Seconds, compared with elapsedTime. That timer is reset to 0 on every step change and at the
    /// end of FadeAndReset, so each delay counts from the start of the current step or retry.
    /// </summary>
    public float showTextTutTime = 3;
    public float showAnimationTutTime = 3;
    /// <summary>
    /// In the first two lane steps the hint animation waits this long after a retry, and only once
    /// hasFaded is true.
    /// </summary>
    public float showAnimationAfterFadeTime = 1;

    // Change Lane Tut
    public float showChangeLaneTutTime = 2;
    public float ChangeLaneDuration = 1;
    public int ChangeLaneRepeat = 3;
    public int ChangeLaneDistance = 100;
    /// <summary>
    /// The stop hint starts only while currentPathPercentRight is inside a narrow window above this
    /// value; with 0.45 it must fall between 0.45 and 0.452.
    /// </summary>
    public float StopPathPercent = 0.45f;
    /// <summary>
    /// WaitForTobacco moves on to StopTobacco once currentPathPercentRight passes this value.
    /// </summary>
    public float StopTextTutPathPercent = 0.09f;
    public car playerCar;
    public Traffic slowCar;
    public Traffic secondCar;

    // Change Dialog
    public float showChangeDialogueTime = 2;
    public float ChangeDialogueDuration = 1;
    public int ChangeDialogueRepeat = 3;
    public int ChangeDialogueDistance = 80;

    // Select Dialog
    public float SelectDialogueDuration = 1;

    // Accelerator
    public RectTransform accelerateButton;
    public float ShowAccelerateDuration = 0.4f;

    // Text
    public TMPro.TextMeshProUGUI tutorialText;
    string swipeLeftText;
    string swipeRightText;
    string swipeDownText;
    string tapText;
    string swipeRightStop;
    string tryAgainText;

    bool hasChangedDialogue;
    bool hasSelectedDialogue;

    bool showChangeLaneTut;
    bool showChangeDialogTut;
    bool showSelectDialogTut;
    /// <summary>
    /// Polled by the ShowSelectDialogTutorial loop; setting it true ends that loop at its next
    /// check, not at once.
    /// </summary>
    bool stopSelectDialogTut;
    bool stopTobaccoTut;
    bool showAccelerateTut;
    bool stopAccelerateTut;

    Vector3 touchSpritePos;
    WoAInput woaInput;
    /// <summary>
    /// isFading stays true for the whole FadeAndReset run and keeps the steps from showing text or
    /// starting another reset. hasFaded turns true when a reset finishes and is cleared whenever a
    /// step changes.
    /// </summary>
    bool isFading;
    bool hasFaded;

    public GUISkin skin;
    /// <summary>
    /// Seconds of hesitation in Reminder mode before a hint is replayed.
    /// </summary>
    public float remindAfter = 7;
    float elapsedTime;
    /// <summary>
    /// These timers grow only while dialogue options are shown or the car must brake, not across
    /// all time.
    /// </summary>
    float elapsedTimeDialogue;
    float elapsedTimeLane;
    bool hasRemindedDialogue;
    bool hasRemindedLane;

    /// <summary>
    /// LeanTween ids, kept so the Stop methods can cancel exactly the tweens their Show method
    /// started.
    /// </summary>
    int changeLaneTween1;
    int changeLaneTween2;

    int changeDialogTween1;
    int changeDialogTween2;

    /// <summary>
    /// Looks up the localized prompts once and finds the input component on a scene object found by
    /// name. It caches the resting position of touchSprite before any tween moves it, so every hint
    /// restarts from the same point.
    /// </summary>
    public virtual void Start()
    {
        status = startingStatus;

        swipeLeftText = LanleLia.Text.TextManager.GetInstance().GetText("Tutorial_swipeLeftChangeLane");
        swipeRightText = LanleLia.Text.TextManager.GetInstance().GetText("Tutorial_swipeRightChangeLane");
        swipeDownText = LanleLia.Text.TextManager.GetInstance().GetText("Tutorial_swipeDownChangeDialogue");
        tapText = LanleLia.Text.TextManager.GetInstance().GetText("Tutorial_tapSelectDialogue");
        swipeRightStop = LanleLia.Text.TextManager.GetInstance().GetText("Tutorial_swipeRightStop");
        tryAgainText = LanleLia.Text.TextManager.GetInstance().GetText("TryAgain");
        woaInput = (WoAInput)GameObject.Find("LanleLiaManager").GetComponent(typeof(WoAInput));
        touchSpritePos = this.touchSprite.anchoredPosition;

        // Reminder mode with both lessons already saved has nothing left to show, so the object
        // switches itself off and its Update no longer runs.
        if (status == TutorialStatus.Reminder
            && LanleLia.Save.SaveMap.GetBool("hasRemindedDialogue") == true
            && LanleLia.Save.SaveMap.GetBool("hasRemindedLane") == true)
        {
            gameObject.SetActive(false);
        }

        // The prompt switches to an Arial font when the current language needs a special font.
        if (tutorialText)
            if (LanleLia.Text.TextManager.GetInstance().needSpecialFont()) tutorialText.GetComponentInChildren<ChangeFont>().ChangeFontToArial(); else tutorialText.GetComponentInChildren<ChangeFont>().ChangeFontToNormal();
    }

    public virtual void Update()
    {
        // Shared timer for the tutorial steps; the Reminder cases use their own timers.
        elapsedTime += Time.deltaTime;

        switch (status)
        {
            // Hides the accelerate button and blocks the car's input so the first prompt comes
            // before any driving. The next frame starts the left lane step with a zeroed timer.
            case TutorialStatus.Start:

                accelerateButton.gameObject.SetActive(false);
                this.playerCar.forceTutorialNoInput = true;

                status = TutorialStatus.ChangeLaneLeft;

                this.elapsedTime = 0;
                break;

            // Show how to change lane
            case TutorialStatus.ChangeLaneLeft:
                // After showTextTutTime the car takes input again and the swipe left prompt
                // appears; neither happens while a reset is fading.
                if (elapsedTime > showTextTutTime && !this.isFading)
                {
                    this.playerCar.forceTutorialNoInput = false;
                    tutorialText.text = swipeLeftText;
                    tutorialText.gameObject.SetActive(true);
                }

                // Called every frame here but starts its tweens only once; repeat -1 makes
                // LeanTween loop them until StopChangeLaneTutorial cancels them.
                if (this.hasFaded && elapsedTime > showAnimationAfterFadeTime)
                    ShowChangeLaneTutorial(true, -1);

                // Driving past 0.045 of the left path without changing lane counts as a miss, and
                // the car is put back at 0.003 with currentOffset 0.
                if (!this.isFading && playerCar.currentPathPercentLeft > 0.045f)
                    StartCoroutine(FadeAndReset(0.003f, true, false));

                // A running leftTween means the player's swipe has started a lane change, which
                // completes this step.
                if (LeanTween.isTweening(playerCar.leftTween) && !this.isFading)
                {
                    StopChangeLaneTutorial();
                    status = TutorialStatus.ChangeLaneRight;
                    elapsedTime = 0;
                    this.hasFaded = false;
                }

                break;
            // Show how to change lane right
            case TutorialStatus.ChangeLaneRight:

                // Until the car is more than 0.004 ahead of slowCar on the path, the step timer is
                // held at 0 and secondCar is put back. The swipe right prompt appears only after
                // that point.
                if (playerCar.currentPathPercentLeft < (slowCar.currentPathPercent + 0.004f))
                {
                    this.elapsedTime = 0;

                    this.secondCar.ResetPosition();
                }
                else if (!this.isFading)
                {
                    tutorialText.text = swipeRightText;
                    tutorialText.gameObject.SetActive(true);
                }

                if (this.hasFaded && elapsedTime > showAnimationAfterFadeTime)
                    ShowChangeLaneTutorial(false, -1);

                // A collision, or driving past 0.08 without changing back, resets the car to 0.02
                // with currentOffset 2.
                if (!this.isFading)
                    if (playerCar.collisionNow || playerCar.currentPathPercentLeft > 0.08f)
                        StartCoroutine(FadeAndReset(0.02f, false, false));

                // Passing 0.1 ends the step. So does being ahead of slowCar while rightTween runs
                // outside a reset.
                if (playerCar.currentPathPercentLeft > 0.1f || (playerCar.currentPathPercentLeft > slowCar.currentPathPercent && LeanTween.isTweening(playerCar.rightTween) && !this.isFading))
                {
                    StopChangeLaneTutorial();
                    status = TutorialStatus.WaitForTobacco;
                    elapsedTime = 0;
                    this.hasFaded = false;
                }

                break;
            // Show status change tutorial
            case TutorialStatus.WaitForTobacco:

                // Set again on every frame of this step.
                secondCar.tutorialStartPosition = 0;

                if (playerCar.currentPathPercentRight > StopTextTutPathPercent)
                {
                    status = TutorialStatus.StopTobacco;
                    elapsedTime = 0;
                    tutorialText.text = swipeRightStop;
                    tutorialText.gameObject.SetActive(true);
                    this.hasFaded = false;
                }

                break;
            // Do a tutorial at stop
            case TutorialStatus.StopTobacco:

                // Unlike the earlier lane hints, this one repeats ChangeLaneRepeat times (3 by
                // default) instead of looping. It still needs a finished reset through hasFaded.
                if (hasFaded && playerCar.currentPathPercentRight > StopPathPercent && playerCar.currentPathPercentRight < (StopPathPercent + 0.002f))
                    ShowChangeLaneTutorial(false, ChangeLaneRepeat);

                if (!this.isFading)
                {
                    tutorialText.text = swipeRightStop;
                    tutorialText.gameObject.SetActive(true);
                }

                // Going past 0.13 on the left path resets the car to 0.085 with currentOffset 0
                // and forces acceleration off. showChangeLaneTut is cleared so the hint can start
                // again after the retry.
                if (!this.isFading && playerCar.currentPathPercentLeft > 0.13f)
                {
                    StartCoroutine(FadeAndReset(0.085f, true, true));
                    stopTobaccoTut = false;
                    showChangeLaneTut = false;
                }

                // Next
                if (playerCar.stoppedAtBlock)
                {
                    tutorialText.gameObject.SetActive(false);
                    StopChangeLaneTutorial();
                    // Show new dialogue
                    ds.tutorialFreezeDialogue = false;
                    status = TutorialStatus.ChangeDialogue;
                    elapsedTime = 0;
                    this.hasFaded = false;
                }
                break;
            case TutorialStatus.ChangeDialogue:

                // The dialogue is started one second into the step; the flag is set again on every
                // later frame.
                if (elapsedTime > 1)
                    ds.tutorialStartDialogue = true;

                if (elapsedTime > showTextTutTime)
                {
                    tutorialText.text = swipeDownText;
                    tutorialText.gameObject.SetActive(true);
                }

                if (elapsedTime > showAnimationTutTime)
                    ShowChangeDialogTutorial();

                // Changing the dialogue leads to the tap step.
                if (ds.tutorialHasChangedDialogue)
                {
                    StopChangeDialogTutorial();
                    status = TutorialStatus.SelectDialogue;
                    elapsedTime = 0;
                }

                // Selecting without changing first skips the tap step and goes straight to the
                // second change round.
                if (ds.hasSelected)
                {
                    StopChangeDialogTutorial();
                    StopSelectDialogTutorial();
                    status = TutorialStatus.ChangeDialogue2;
                    elapsedTime = 0;
                }

                break;
            // Select dialog (new)
            case TutorialStatus.SelectDialogue:

                if (elapsedTime > showTextTutTime)
                {
                    tutorialText.text = tapText;
                    tutorialText.gameObject.SetActive(true);
                }

                // Started every frame, but the coroutine returns early while showSelectDialogTut
                // is true, so only one hint loop runs.
                if (elapsedTime > showAnimationTutTime)
                    StartCoroutine(ShowSelectDialogTutorial(0));

                if (ds.hasSelected)
                {
                    StopSelectDialogTutorial();
                    // Cleared so the next step waits for a fresh change rather than the one that
                    // led here.
                    ds.tutorialHasChangedDialogue = false;
                    status = TutorialStatus.ChangeDialogue2;
                    elapsedTime = 0;
                }

                break;
            case TutorialStatus.ChangeDialogue2:

                if (elapsedTime > showTextTutTime)
                {
                    tutorialText.text = swipeDownText;
                    tutorialText.gameObject.SetActive(true);
                }

                if (elapsedTime > showAnimationTutTime)
                    this.ShowChangeDialogTutorial();

                if (ds.tutorialHasChangedDialogue)
                {
                    StopChangeDialogTutorial();
                    status = TutorialStatus.SelectDialogue2;
                    elapsedTime = 0;
                }
                break;
            case TutorialStatus.SelectDialogue2:

                // The second round waits two seconds longer than the first before the prompt and
                // hint.
                if (elapsedTime > showTextTutTime + 2)
                {
                    tutorialText.text = tapText;
                    tutorialText.gameObject.SetActive(true);
                }

                if (elapsedTime > showAnimationTutTime + 2)
                    StartCoroutine(ShowSelectDialogTutorial(0));

                if (this.ds.hasSelected)
                {
                    this.StopSelectDialogTutorial();
                    status = TutorialStatus.EndTutorial;
                    elapsedTime = 0;
                }
                break;
            case TutorialStatus.EndTutorial:

                // Ends any select hint loop still running.
                stopSelectDialogTut = true;


                // Once the car leaves the block, intro music starts on the MissionManager found by
                // name. The status becomes IntroCredits, which no case of this switch handles.
                if (!playerCar.stoppedAtBlock)
                {
                    StartCoroutine(((MissionManager)GameObject.Find("MISSION MANAGER").GetComponent(typeof(MissionManager))).StartIntroMusic());
                    status = TutorialStatus.IntroCredits;
                }

                break;
            case TutorialStatus.Reminder:

                if (ds.showingOptions)
                    elapsedTimeDialogue += Time.deltaTime;

                if (playerCar.mustBrake)
                    elapsedTimeLane += Time.deltaTime;

                // Doing the action unaided saves the matching flag, so its reminder never fires,
                // here or in a later run.
                if (ds.tutorialHasChangedDialogue)
                {
                    LanleLia.Save.SaveMap.SetBool("hasRemindedDialogue", true);
                    hasRemindedDialogue = true;
                }
         

                if (LeanTween.isTweening(playerCar.leftTween))
                {
                    LanleLia.Save.SaveMap.SetBool("hasRemindedLane", true);
                    hasRemindedLane = true;
                }
            

                // With remindAfter 7, seven seconds of options on screen without a change replay
                // the dialogue hint, now repeating 10 times, and the lane timer is zeroed.
                if (!hasRemindedDialogue && elapsedTimeDialogue > remindAfter)
                {
                    ChangeDialogueRepeat = 10;
                    ShowChangeDialogTutorial();
                    status = TutorialStatus.ReminderChangeDialogue;
                    elapsedTimeLane = 0;
                }
                // Seven seconds of needed braking without a left lane change replay the left swipe
                // hint 10 times and zero the dialogue timer.
                if (!hasRemindedLane && elapsedTimeLane > remindAfter)
                {
                    ShowChangeLaneTutorial(true, 10);
                    status = TutorialStatus.ReminderChangeLaneLeft;
                    elapsedTimeDialogue = 0;
                }
                

                break;
            case TutorialStatus.ReminderChangeDialogue:

                // Set on entry so the Reminder checks stay off while this hint runs.
                hasRemindedDialogue = true;

                if (ds.tutorialHasChangedDialogue)
                {
                    StopChangeDialogTutorial();
                    status = TutorialStatus.Reminder;
                    LanleLia.Save.SaveMap.SetBool("hasRemindedDialogue", true);
                }

               
                // Selecting without changing consumes the selection, clears the flag and zeroes
                // the timer, so the reminder can fire again after another remindAfter seconds.
                if (ds.hasSelected)
                {
                    StopChangeDialogTutorial();
                    ds.hasSelected = false;
                    status = TutorialStatus.Reminder;
                    elapsedTimeDialogue = 0;
                    hasRemindedDialogue = false;
                }
                break;

            case TutorialStatus.ReminderChangeLaneLeft:

                // Set on entry so the Reminder checks stay off while this hint runs.
                hasRemindedLane = true;

                if (LeanTween.isTweening(playerCar.leftTween))
                {
                    StopChangeLaneTutorial();
                    status = TutorialStatus.Reminder;
                    LanleLia.Save.SaveMap.SetBool("hasRemindedLane", true);
                }
                break;
        }

        // Check if coming in to another dialogue
        if (status >= TutorialStatus.ChangeDialogue && status <= TutorialStatus.ChangeDialogue2)
            if (!playerCar.stoppedAtBlock)
            {
                this.StopChangeLaneTutorial();
                StopChangeDialogTutorial();
                StopSelectDialogTutorial();
                status = TutorialStatus.EndTutorial;
            }

        // slowCar is put back on every frame while status lies in this numeric range.
        if (status >= TutorialStatus.ChangeLaneLeft && status <= TutorialStatus.Reminder)
            slowCar.ResetPosition();

    }

    /// <summary>
    /// A first call enables touchSprite at its cached position with full alpha. It then slides the
    /// sprite ChangeLaneDistance units sideways while fading it to clear over the same
    /// ChangeLaneDuration, so each pass fades as it moves; with the defaults, a left hint goes from
    /// x to x - 100 in one second. Later calls only keep the flag set until StopChangeLaneTutorial
    /// clears it.
    /// </summary>
    public virtual void ShowChangeLaneTutorial(bool left, int repeat)
    {
        if (!showChangeLaneTut)
        {
            touchSprite.GetComponent<RawImage>().enabled = true;

            touchSprite.anchoredPosition = touchSpritePos;
            SetAlpha(touchSprite, 1);
            this.changeLaneTween1 = LeanTween.moveX(touchSprite, touchSprite.anchoredPosition.x + (left ? -1 : 1) * ChangeLaneDistance, ChangeLaneDuration).setEase(LeanTweenType.easeOutCubic).setRepeat(repeat).id;
            this.changeLaneTween2 = LeanTween.alpha(touchSprite, 0, ChangeLaneDuration).setEase(LeanTweenType.easeInQuart).setRepeat(repeat).id;
        }

        this.showChangeLaneTut = true;
    }

    /// <summary>
    /// Cancels the two stored tweens and hides the prompt and touchSprite; clearing the flag lets
    /// the next Show start fresh tweens.
    /// </summary>
    public virtual void StopChangeLaneTutorial()
    {
        LeanTween.cancel(changeLaneTween1);
        LeanTween.cancel(changeLaneTween2);
        tutorialText.gameObject.SetActive(false);
        touchSprite.GetComponent<RawImage>().enabled = false;

        this.showChangeLaneTut = false;

    }


    /// <summary>
    /// Restricts the dialogue to changing on every call, then on a first call slides touchSprite
    /// down by ChangeDialogueDistance while fading it. ChangeDialogueRepeat is read when the tweens
    /// start, which is why the reminder sets it to 10 before calling.
    /// </summary>
    public virtual void ShowChangeDialogTutorial()
    {
        ds.tutorialOnlyChangeDialog = true;

        if (!this.showChangeDialogTut)
        {

            touchSprite.GetComponent<RawImage>().enabled = true;


            touchSprite.anchoredPosition = touchSpritePos;
            SetAlpha(touchSprite, 1);
            this.changeDialogTween1 = LeanTween.moveY(touchSprite, touchSprite.anchoredPosition.y - ChangeDialogueDistance, ChangeDialogueDuration).setEase(LeanTweenType.easeOutSine).setRepeat(this.ChangeDialogueRepeat).id;
            this.changeDialogTween2 = LeanTween.alpha(touchSprite, 0, ChangeDialogueDuration).setEase(LeanTweenType.easeInExpo).setRepeat(this.ChangeDialogueRepeat).id;
        }

        this.showChangeDialogTut = true;

    }

    /// <summary>
    /// Also clears ds.tutorialHasChangedDialogue, so callers must act on that flag before calling
    /// this.
    /// </summary>
    public virtual void StopChangeDialogTutorial()
    {
        LeanTween.cancel(changeDialogTween1);
        LeanTween.cancel(changeDialogTween2);
        tutorialText.gameObject.SetActive(false);
        touchSprite.GetComponent<RawImage>().enabled = false;

        this.showChangeDialogTut = false;


        ds.tutorialOnlyChangeDialog = false;
        ds.tutorialHasChangedDialogue = false;

    }

    /// <summary>
    /// stopSelectDialogTut is cleared on every call, even when the call returns at once because a
    /// loop is already running. After waitBefore, the hint appears only if nothing is selected yet
    /// and the status is still a select step. Each pass waits 0.2 of SelectDialogueDuration,
    /// squeezes hoverSprite to 0.8 scale over 0.1 s and snaps it back. It then grows haloSprite
    /// from that scale to 1.5 times while fading it over 0.5 s, and waits the other 0.8; with a
    /// duration of 1 a pass lasts 1.1 s.
    /// </summary>
    public virtual System.Collections.IEnumerator ShowSelectDialogTutorial(float waitBefore)
    {
        this.stopSelectDialogTut = false;

        if (showSelectDialogTut)
            yield break;

        showSelectDialogTut = true;
        yield return new WaitForSeconds(waitBefore);

        if (ds.hasSelected || stopSelectDialogTut)
            yield break;

        if (status != TutorialStatus.SelectDialogue && status != TutorialStatus.SelectDialogue2)
            yield break;

        hoverSprite.anchoredPosition = touchSpritePos;
        hoverSprite.GetComponent<RawImage>().enabled = true;
        SetAlpha(this.hoverSprite, 1);


        Vector3 oldScale = this.hoverSprite.localScale;
        Vector3 haloOldScale = this.haloSprite.localScale;

        while (!stopSelectDialogTut)
        {
            yield return new WaitForSeconds(SelectDialogueDuration * 0.2f);

            LeanTween.scale(this.hoverSprite, oldScale * 0.8f, 0.1f).setEase(LeanTweenType.easeOutQuart);
            yield return new WaitForSeconds(0.1f);
            this.hoverSprite.localScale = oldScale;
            this.haloSprite.localScale = oldScale;
            this.haloSprite.GetComponent<RawImage>().enabled = true;

            SetAlpha(this.haloSprite, 1);

            LeanTween.scale(this.haloSprite, oldScale * 1.5f, 0.5f).setEase(LeanTweenType.easeOutQuart);
            LeanTween.alpha(this.haloSprite, 0, 0.5f).setEase(LeanTweenType.easeOutQuart);

            yield return new WaitForSeconds(SelectDialogueDuration * 0.8f);
        }

        // On leaving the loop the hover sprite fades out, and the halo and prompt are hidden.
        LeanTween.alpha(this.hoverSprite, 0, 0.5f).setEase(LeanTweenType.easeInExpo);
        this.haloSprite.GetComponent<RawImage>().enabled = false;
        tutorialText.gameObject.SetActive(false);

    }

    /// <summary>
    /// Makes the loop stop at its next check and lets a new one start. It consumes ds.hasSelected,
    /// so a later step needs a new selection, and makes both sprites fully transparent at once.
    /// </summary>
    public virtual void StopSelectDialogTutorial()
    {
        this.stopSelectDialogTut = true;
        showSelectDialogTut = false;
        ds.hasSelected = false;
        ds.tutorialOnlySelectConfirm = false;

        tutorialText.gameObject.SetActive(false);
        StopCoroutine("ShowSelectDialogTutorial");

        SetAlpha(this.hoverSprite, 0);
        SetAlpha(this.haloSprite, 0);

    }

    /// <summary>
    /// Needs a Graphic on the same object; returns the alpha it replaced, which the callers here
    /// ignore.
    /// </summary>
    float SetAlpha(RectTransform rectTransform, float alpha)
    {
        Graphic graphic = (Graphic)rectTransform.GetComponent(typeof(Graphic));
        Color color = graphic.color;
        float prevAlpha = color.a;
        color.a = alpha;
        graphic.color = color;
        return prevAlpha;
    }

    /// <summary>
    /// Takes five seconds in all. Input is blocked and the screen fades out; after 2 s the retry
    /// text appears, and 1 s later the car is placed at playerPathPercent with lane offset 0 or 2
    /// and both traffic cars are reset. The screen then fades back in, input returns 1 s later, and
    /// the flags and timer change 1 s after that, so lane hints count showAnimationAfterFadeTime
    /// from that moment.
    /// </summary>
    public virtual System.Collections.IEnumerator FadeAndReset(float playerPathPercent, bool rightLane, bool forceAccelerateOff)
    {
        this.isFading = true;

        woaInput.ignoreInput = true;
        fadeOut.FadeOut();

        this.tutorialText.text = string.Empty;
        yield return new WaitForSeconds(2);
        this.tutorialText.text = tryAgainText;
        yield return new WaitForSeconds(1);
        // Both path percentages are set because different steps read the left one or the right
        // one.
        playerCar.currentPathPercentRight = playerPathPercent;
        playerCar.currentPathPercentLeft = playerPathPercent;
        playerCar.currentOffset = rightLane ? 0 : 2;



        // Used by the stop step, so the car starts the retry at minimum speed with acceleration
        // off.
        if (forceAccelerateOff)
        {
            woaInput.SetAccelerateToggle(false);
            playerCar.currentSpeed = playerCar.minSpeed;
        }

        slowCar.ResetPosition();
        secondCar.ResetPosition();

        fadeOut.FadeIn();
        yield return new WaitForSeconds(1);

        woaInput.ignoreInput = false;


        this.tutorialText.text = string.Empty;
        yield return new WaitForSeconds(1);
        this.isFading = false;
        this.hasFaded = true;
        this.elapsedTime = 0;
    }
}
