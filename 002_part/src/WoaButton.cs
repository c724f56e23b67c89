/*
 * A button that fires OnClick from WoAInput taps rather than from pointer events. Each frame it
 * checks for a tap confirmed in that frame that lands inside its rectangle.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class WoaButton : MonoBehaviour
{
	public bool interactable;
	
	public UnityEvent OnClick;
	
	
	private WoAInput woaInput;
	
	private RectTransform rectTransform;
	
	private CanvasGroup canvasGroup;
	
	
	public WoaButton()
	{
		interactable = true;
	}
	
	public virtual void  Start()
	{
		// Requires a "LanleLiaManager" object carrying WoAInput in the scene; otherwise Start
		// throws.
		GameObject obj = GameObject.Find("LanleLiaManager");
		woaInput = (WoAInput) obj.GetComponent(typeof(WoAInput));
		
		rectTransform = (RectTransform) this.GetComponent(typeof(RectTransform));
		canvasGroup = (CanvasGroup) this.GetComponentInParent(typeof(CanvasGroup));
	}
	
	public virtual void  Update()
	{
		if (interactable && woaInput.IsTap())
			if (canvasGroup == null || canvasGroup.alpha > 0 && canvasGroup.interactable)
				if (RectTransformUtility.RectangleContainsScreenPoint(rectTransform, woaInput.GetTapPosition()))
					OnClick.Invoke();
	}
	
	public virtual void  Main()
	{
	}
}
