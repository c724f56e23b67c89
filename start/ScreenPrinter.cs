// Prints what a person would see: the visible texts of the active UI (object path and text), IMGUI labels and buttons.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static class ScreenPrinter
{
	public static void Print()
	{
		Engine.Output("[screen] frame " + Time.frameCount + " scene " + Engine.ActiveScene);
		foreach (var go in Engine.LiveObjects())
		{
			if (!go.activeInHierarchy || Hidden(go.transform)) continue;
			string text = null;
			var tmp = go.GetComponent<TMP_Text>();
			if (tmp != null && tmp.enabled) text = tmp.text;
			var ui = go.GetComponent<Text>();
			if (ui != null && ui.enabled) text = ui.text;
			var mesh = go.GetComponent<TextMesh>();
			if (mesh != null) text = mesh.text;
			if (!string.IsNullOrEmpty(text)) Engine.Output("  " + InputScript.Path(go) + ": " + text.Replace("\n", " / "));
		}
		foreach (var item in GUI.Drawn) Engine.Output("  [" + item.kind + "] " + item.text);
	}

	// Hidden by a canvas group at zero alpha or a disabled canvas above it.
	static bool Hidden(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			var g = t.GetComponent<CanvasGroup>();
			if (g != null && g.alpha <= 0.01f && !g.ignoreParentGroups) return true;
			var c = t.GetComponent<Canvas>();
			if (c != null && !c.enabled) return true;
		}
		return false;
	}
}
