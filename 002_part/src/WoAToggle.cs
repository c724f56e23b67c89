/*
 * A press-and-release toggle button. OnClick flips isOn and shows onSprite or offSprite. Pointer
 * down shrinks the RectTransform to pressedScale of its Start scale, and pointer up restores it.
 * ClickAnimation tweens to 90% over 0.1 s and then snaps back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

[Serializable]
public class WoAToggle : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public bool isOn;
	
	public Sprite offSprite;
	
	public Sprite onSprite;
	
	
	private Image button;
	
	private RectTransform rectTransform;
	
	private Vector3 oldScale;
	
	public float pressedScale;
	
	
	public WoAToggle()
	{
		pressedScale = 0.9f;
	}
	
	public virtual void  Start()
	{
		button = (Image) this.GetComponent(typeof(Image));
		rectTransform = (RectTransform) this.GetComponent(typeof(RectTransform));
		
		// The scale is captured only once here, so later scale changes made elsewhere are
		// overwritten on pointer up.
		oldScale = rectTransform.localScale;
	}
	
	
	public virtual void  OnClick()
	{
		isOn = !isOn;
		
		if (isOn)
			button.sprite = onSprite;
		else
			button.sprite = offSprite;
	}
	
	public virtual void  OnPointerDown(PointerEventData eventData)
	{
		rectTransform.localScale = oldScale * pressedScale;
	}
	
	public virtual void  OnPointerUp(PointerEventData eventData)
	{
		rectTransform.localScale = oldScale;
	}
	
	public virtual IEnumerator ClickAnimation()
	{
		LeanTween.scale(rectTransform, oldScale * 0.9f, 0.1f).setEase(LeanTweenType.easeOutQuart);
		
		yield return new WaitForSeconds(0.1f);
		
		rectTransform.localScale = oldScale;
	}
}
