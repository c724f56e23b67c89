/*
 * Turns the first touch and an optional WoAToggle into per-frame steering, selection, tap, swipe
 * and accelerate signals that other scripts poll through the getters. Update must run every frame.
 * Once a touch moves past a DPI-scaled threshold, Update classifies it as a horizontal steer or a
 * vertical selection; a touch that does neither stays a tap. Release flags such as tap, selection
 * confirm and swipe completion are set only for the frame the touch ends. Distances are in inches
 * and are multiplied by screenDPI to get pixels.
 */
using System;
using UnityEngine;
using LanleLia.Controller;

[Serializable]
public class WoAInput : MonoBehaviour
{
	private ControllerManager linkToControllerManager;
	
	private float rightTrigger;
	
	private bool rightTriggerTriggered;
	
	private bool rightTriggerReleased;
	
	private float leftTrigger;
	
	private bool leftTriggerTriggered;
	
	private bool leftTriggerReleased;
	
	private Vector2 touchStartPosition;
	
	private Vector2 prevPosition;
	
	private float touchStartTime;
	
	/// <summary>
	/// At 100 dpi, 0.08 inch means a horizontal move of more than 8 px from the touch start turns
	/// on steering.
	/// </summary>
	private float minSteerDist;
	
	/// <summary>
	/// Per-frame horizontal delta that marks a steering swipe; at 100 dpi this is 0.8 px.
	/// </summary>
	private float minSteerSwipeDist;
	
	/// <summary>
	/// Horizontal distance that gives a steer of 1; at 100 dpi this is 50 px. touchSteer is not
	/// clamped, so 100 px gives 2.
	/// </summary>
	private float maxSteerDist;
	
	private float minSelectionSwipeDistance;
	
	/// <summary>
	/// Seconds a touch may stay stationary and still count as a tap.
	/// </summary>
	private float tapSensitivity;
	
	private float touchSteer;
	
	private float touchSteerTemp;
	
	private float touchSelection;
	
	private bool touchConfirmSelection;
	
	private bool enableTouchSteer;
	
	private bool enableTouchSelection;
	
	private bool isTap;
	
	private bool isTapConfirm;
	
	private Vector2 touchPos;
	
	public Vector2 tapPosition;
	
	private bool isSwipe;
	
	private bool isSwipeCompleted;
	
	public Direction swipeDirection;
	
	private Vector2 oldPosition;
	
	private float minSelectionTime;
	
	public WoAToggle accelerateToggle;
	
	private bool accelerateOldState;
	
	private bool accelerateTriggered;
	
	private bool accelerateReleased;
	
	private float screenDPI;
	
	public bool ignoreInput;
	
	
	public WoAInput()
	{
		minSteerDist = 0.08f;
		minSteerSwipeDist = 0.008f;
		
		maxSteerDist = 0.5f;
		
		minSelectionSwipeDistance = 0.05f;
		
		tapSensitivity = 0.13f;
		
		isSwipe = true;
		
		isSwipeCompleted = true;
		
		screenDPI = 100;
	}
	
	public virtual void  Start()
	{
		screenDPI = Screen.dpi;
		// Screen.dpi returns 0 when the device does not report it, so 100 is used in that case.
		if(screenDPI <= 0)
			screenDPI = 100;
	}
	
	
	public virtual void  SetAccelerateToggle(bool on)
	{
		if (accelerateToggle != null)
			accelerateToggle.isOn = on;
	}
	
	public virtual float GetMinSelectionSwipeDist()
	{
		return minSelectionSwipeDistance;
	}
	
	
	public virtual void  Update()
	{
		if (accelerateToggle != null) {
		    accelerateToggle.enabled = ! pauseMenu.paused;
			accelerateTriggered = false;
			accelerateReleased = false;
			// Comparing with last frame's toggle state gives pressed and released flags that last
			// one frame.
			if (accelerateToggle.isOn && !accelerateOldState)
				accelerateTriggered = true;
			if (!accelerateToggle.isOn && accelerateOldState)
				accelerateReleased = true;
			accelerateOldState = accelerateToggle.isOn;
		}
		
		// The release flags last only for the frame of the release, also while another finger
		// stays down.
		isTapConfirm = false;
		isSwipeCompleted = false;
		touchConfirmSelection = false;
		
		if (!ignoreInput && Input.touchCount > 0) {
			
			// Only the first touch is tracked; further fingers are ignored.
			var t = Input.touches[0];
			touchPos = t.position;
			
			Vector2 deltaPosition = new Vector2();
			
			if(t.phase == TouchPhase.Began) 
			{
				touchStartPosition = t.position;
				touchStartTime = Time.time;
				// A new touch starts as a tap candidate unless pauseMenu.paused is set.
				isTap = ! pauseMenu.paused ;
				
				
			} else if(t.phase == TouchPhase.Moved)
			{
				deltaPosition = t.deltaPosition;
				
				// Steering is tested before selection, so a move that crosses both thresholds in
				// one frame becomes a steer. Once a mode is set for a touch, the other mode is no
				// longer checked.
				if (!enableTouchSelection)
					if (Mathf.Abs((t.position - touchStartPosition).x) > minSteerDist * screenDPI) {
						enableTouchSteer = true;
						isTap = false;
					}
				
				if (!enableTouchSteer && !enableTouchSelection)
					if (Mathf.Abs((t.position - touchStartPosition).y) > minSelectionSwipeDistance * screenDPI) {
						enableTouchSelection = true;
						isTap = false;
					}
				
				if (enableTouchSteer && Mathf.Abs(deltaPosition.x) > minSteerSwipeDist * screenDPI)
				{
					isSwipe = true;
					swipeDirection = deltaPosition.x >= 0 ? Direction.Right : Direction.Left;
				}
				
			} else if (t.phase == TouchPhase.Stationary)
			{
				// Holding still for longer than tapSensitivity, for example for 0.2 s, cancels the
				// tap.
				if (Time.time - touchStartTime > tapSensitivity)
					isTap = false;
			} else if (t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Ended)
			{
				
				// A selection gesture takes precedence, so ending one never also reports a tap.
				if (enableTouchSelection)
				{
					enableTouchSelection = false;
					touchConfirmSelection = true;
				}
				else if (isTap)
				{
					isTapConfirm = true;
					tapPosition = t.position;
				}
				
				if (enableTouchSteer && isSwipe)
					isSwipeCompleted = true;
				
				
				enableTouchSteer = false;
				
			}
			
			// Example at 100 dpi: a finger 25 px right of the start gives touchSteer 0.5, and a
			// finger left of the start gives a negative value.
			if (enableTouchSteer)
				touchSteer = (t.position - touchStartPosition).x / (maxSteerDist * screenDPI);
			
			// Selection stays in raw pixels and is not divided by screenDPI.
			if (enableTouchSelection)
				touchSelection = (t.position - touchStartPosition).y;
			
		} else {
			
			// With no touch or ignoreInput set, the rest of the per-gesture state resets so flags last only
			// while a finger is down or for the release frame.
			isSwipe = false;
			
			touchSelection = 0;
			touchSteer = 0;
			touchSteerTemp = 0;
			enableTouchSteer = false;
			enableTouchSelection = false;
			
		}
	}
	
	
	public virtual bool PressedAccelerate()
	{
		if (accelerateToggle != null)
			return accelerateToggle.isOn; 
		
		// Without the toggle, any held touch that is no longer a tap candidate counts as
		// accelerating.
		return (Input.touchCount > 0 && !isTap);
	}
	
	public virtual bool TriggeredAccelerate(){
		if (accelerateToggle != null)
			return accelerateTriggered; 
		
		// The fallback reads the raw touch phase, so it is true only on the frame the first touch
		// begins.
		return (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began);
		
	}
	
	public virtual bool ReleasedAccelerate(){
		if (accelerateToggle != null)
			return accelerateReleased; 
		
		return (Input.touchCount > 0 && ( Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled));
		
	}
	
	public virtual float GetSteer(){
		
		return touchSteer;
		
	}
	
	public virtual float GetSelection(){
		
		return touchSelection;
		
	}
	
	public virtual bool GetConfirmSelection(){
		
		return touchConfirmSelection;
		
	}
	
	public virtual bool IsSelecting(){
		
		return enableTouchSelection;
		
	}
	
	public virtual bool IsSwipe(){
		
		return isSwipeCompleted;
	}
	
	public virtual bool IsTap(){
		
		return isTapConfirm;
	}
	
	/// <summary>
	/// Returns the latest first-touch position, which is refreshed on every frame with a touch.
	/// </summary>
	public virtual Vector2 GetTapPosition()
	{
		return touchPos;
	}
	
	public virtual void  Main()
	{
	}
}
