using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// One of the three reply options: holds a line and its linecode, and types the line out once
/// the option is shown; stopType ends the typing.
/// </summary>
public class DialogueOption : MonoBehaviour {
	public TMPro.TextMeshProUGUI textObject;
	public bool stopType;
	string sLinecode = string.Empty;
	string sLine = string.Empty;

	public void UpdateLine(string linecode, string line, int priority)
	{
		sLinecode = linecode;
		sLine = line;
		// An option already on screen retypes its new line at once.
		if (textObject.enabled)
			StartTyping ();
	}

	public void Show()
	{
		if (textObject.enabled)
			return;
		textObject.enabled = true;
		GetComponent<Image> ().enabled = true;
		StartTyping ();
	}

	public void Hide()
	{
		StopCoroutine ("TypeLine");
		textObject.enabled = false;
		GetComponent<Image> ().enabled = false;
	}

	public void Clear()
	{
		StopCoroutine ("TypeLine");
		sLinecode = string.Empty;
		sLine = string.Empty;
		textObject.text = string.Empty;
	}

	public string GetLine()
	{
		return sLine;
	}

	public string GetLinecode()
	{
		return sLinecode;
	}

	void StartTyping()
	{
		stopType = false;
		StopCoroutine ("TypeLine");
		StartCoroutine ("TypeLine");
	}

	IEnumerator TypeLine()
	{
		// One character a frame.
		for (int i = 1; i <= sLine.Length && !stopType; i++)
		{
			textObject.text = sLine.Substring (0, i);
			yield return null;
		}
	}
}
