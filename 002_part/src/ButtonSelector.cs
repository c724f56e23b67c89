/*
 * Finds and keeps references when the object starts: the child label, the canvas renderer of this
 * object's Button target graphic, and the starting left padding of any child horizontal layout
 * group.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ButtonSelector : MonoBehaviour
{
	public bool moveButton;

	private TMPro.TextMeshProUGUI text;

	private Text uiText;

	private CanvasRenderer canvasRenderer;

	private HorizontalLayoutGroup horizontalLayoutGroup;

	private string oldText;

	private int startingPadding;

	public bool changeTextColor;

	public ButtonSelector()
	{
		oldText = string.Empty;
		changeTextColor = true;
	}

	public virtual void Start()
	{
		text = (TMPro.TextMeshProUGUI)GetComponentInChildren(typeof(TMPro.TextMeshProUGUI));
		// The legacy Text label is looked up only when no TextMeshPro label exists, so uiText
		// stays null whenever text is set.
		if (text == null)
		{
			uiText = (Text)GetComponentInChildren(typeof(Text));
		}
		// Needs a Button with an assigned target graphic on this same object.
		canvasRenderer = ((Button)GetComponent(typeof(Button))).targetGraphic.canvasRenderer;
		horizontalLayoutGroup = (HorizontalLayoutGroup)GetComponentInChildren(typeof(HorizontalLayoutGroup));
		// The padding is recorded only if a layout group is found; otherwise startingPadding stays
		// 0.
		if (horizontalLayoutGroup != null)
		{
			startingPadding = horizontalLayoutGroup.padding.left;
		}
	}

	public virtual void Main()
	{
	}
}
