/*
 * Moves a camera pivot to follow the player car at a fixed horizontal offset, and animates the
 * main camera's field of view. The X/Z offset is taken once in Awake. Each LateUpdate then places
 * the pivot at the car position minus that offset, at a height chosen by portrait or landscape
 * mode, with optional smoothing. The field of view follows one of three paths: a zoom-in target,
 * an intro curve driven by a 0–1 progress value, or a tweened target that depends on whether the
 * car must brake. Input and controller components are found by name on a manager object in Start.
 */
using System;
using LanleLia.Controller;
using UnityEngine;
[Serializable]
public class NewCameraFollow : MonoBehaviour
{
    public virtual void Awake()
    {
        //Offsets
        this.deltaX = this.playerCar.transform.position.x - this.cameraPivot.position.x;
        this.deltaZ = this.playerCar.transform.position.z - this.cameraPivot.position.z;
    }
    public virtual void Start()
    {
        this.linkToControllerManager =
            (ControllerManager)GameObject.Find("LanleLiaManager").GetComponent(typeof(ControllerManager));
        this.linkToWoaInput = (WoAInput)GameObject.Find("LanleLiaManager").GetComponent(typeof(WoAInput));
    }
    public virtual void LateUpdate()
    {
        var movePos = new Vector3();
        movePos.x = this.playerCar.transform.position.x - this.deltaX;
        if (!splash.fixPortrait)
            movePos.y = this.cameraPosYLandscape;
        else
            movePos.y = this.cameraPosYPortrait;
        movePos.z = this.playerCar.transform.position.z - this.deltaZ;
        // SmoothDamp closes on the target in roughly 0.2 s and keeps its running velocity in
        // smoothVelocity between frames.
        if (this.smoothCameraPos)
            this.cameraPivot.position = Vector3.SmoothDamp(this.cameraPivot.position, movePos,
                ref this.smoothVelocity, 0.2f);
        else
            this.cameraPivot.position = movePos;
        if (this.zoomIn)
        {
            if (!splash.fixPortrait)
                this.AnimateFOV(this.fovTargetLandscape - 3, this.timeFOVChange);
            else
                this.AnimateFOV(this.fovTargetPortrait - 3, this.timeFOVChange);
        }
        else
        {
            if (this.animateFOV)
            {
                if (this.introFOV)
                {
                    if (!splash.fixPortrait)
                        this.AnimateFOV(this.introCurveLandscape, this.timeFOVintro);
                    else
                        this.AnimateFOV(this.introCurve, this.timeFOVintro);
                }
                else
                {
                    if (!splash.fixPortrait)
                        this.AnimateFOV(!this.playerCar.mustBrake ? this.fovTargetLandscape : this.fovTargetBrakeLandscape,
                            this.timeFOVChange);
                    else
                        this.AnimateFOV(!this.playerCar.mustBrake ? this.fovTargetPortrait : this.fovTargetBrakePortrait,
                            this.timeFOVChange);
                }
            }
        }
    }
    public virtual void AnimateFOV(float target, float aTime)
    {
        // A tween starts only when the target changes, so calling this every frame does not
        // restart the animation. oldTarget is updated on every call.
        if (this.oldTarget != target)
        {
            // Cancels the running FOV tween, so the previous tween stops writing fieldOfView
            // before the new one begins.
            LeanTween.cancel(this.fovTween);
            this.fovTween = LeanTween.value(this.gameObject, Camera.main.fieldOfView, target, aTime)
                .setOnUpdate((float val) =>
                {
                    Camera.main.fieldOfView = val;
                }).id;
        }
        this.oldTarget = target;
    }
    public virtual void AnimateFOV(AnimationCurve curve, float aTime)
    {
        // With aTime 1 at 60 fps, progress moves about 0.0167 per frame, so a full sweep of the
        // curve takes one second.
        var increment = Time.deltaTime / aTime;
        // During the intro, progress always rises. Afterwards it rises while accelerate is held
        // and car input is enabled, and falls otherwise.
        if (this.introFOV || this.linkToWoaInput.PressedAccelerate() && !this.playerCar.disabledCarInput)
            this.lerpFOV += increment;
        else
            this.lerpFOV -= increment;
        this.lerpFOV = Mathf.Clamp(this.lerpFOV, 0, 1);
        Camera.main.fieldOfView = curve.Evaluate(this.lerpFOV);
        if (this.introFOV)
        {
            // This is true once lerpFOV passes 1 minus epsilon, which after the clamp means it has
            // reached 1. The intro then ends and progress resets to 0.
            if (!(this.lerpFOV - 1f + Mathf.Epsilon <= 0))
            {
                this.introFOV = false;
                this.lerpFOV = 0;
            }
        }
    }
    public bool animateFOV = false;
    public bool introFOV = false;
    public bool smoothCameraPos = false;
    public car playerCar;
    public Transform cameraPivot;
    private float deltaX;
    private float deltaZ;
    public AnimationCurve fovCurve;
    public AnimationCurve fovCurveLandscape;
    public float fovTargetPortrait = 14f;
    public float fovTargetBrakePortrait = 18;
    public float fovTargetLandscape = 14f;
    public float fovTargetBrakeLandscape = 14f;
    public float timeFOVChange = 10f;
    public AnimationCurve introCurve;
    public AnimationCurve introCurveLandscape;
    public float timeFOVintro = 1f;
    public float cameraPosYPortrait;
    public float cameraPosYLandscape;
    /// <summary>
    /// Progress along the FOV curve, held in the 0–1 range by the clamp in AnimateFOV.
    /// </summary>
    public float lerpFOV = 0.5f;
    private ControllerManager linkToControllerManager;
    private WoAInput linkToWoaInput;
    private Vector3 smoothVelocity = Vector3.zero;
    private float directionX = 1f;
    private float directionY = -1f;
    public float rotationSpeed = 2;
    public Vector2 rotXLimits = new Vector2(-90, 90);
    public Vector2 rotYLimits = new Vector2(-20, 40);
    public float rotX;
    public float rotY = -30;
    public bool zoomIn;
    /// <summary>
    /// LeanTween id of the running FOV tween; it is -1 before any tween has started.
    /// </summary>
    public int fovTween = -1;
    public float oldTarget = 0;
    public virtual void Main()
    {
    }
}
