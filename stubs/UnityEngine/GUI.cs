// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle): records what is drawn, presses come from the start program.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUISkin : ScriptableObject { }

	public class GUIStyle
	{
		public string name { get; set; } = "";
		public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
	}

	public sealed class GUILayoutOption { }

	// For the start program: Drawn holds this frame's (kind: "label"/"button"/"field", text) entries;
	// Press(label) makes the next frame's Button with that label return true; Type(text) is what the next TextField returns.
	public static class GUI
	{
		public static readonly List<(string kind, string text)> Drawn = new List<(string kind, string text)>();
		static readonly List<string> s_Queued = new List<string>(), s_Pressed = new List<string>();
		static string s_Typed;

		public static GUISkin skin { get; set; }

		public static void Press(string label) { s_Queued.Add(label); }
		public static void Type(string text) { s_Typed = text; }

		internal static void BeginFrame()
		{
			Drawn.Clear();
			s_Pressed.Clear(); s_Pressed.AddRange(s_Queued); s_Queued.Clear();
		}

		internal static bool DoButton(string text) { Drawn.Add(("button", text)); return s_Pressed.Remove(text); }
		internal static void DoLabel(string text) { Drawn.Add(("label", text)); }

		public static bool Button(Rect position, string text) { return DoButton(text); }
		public static void Label(Rect position, string text) { DoLabel(text); }
		public static string TextField(Rect position, string text)
		{
			if (s_Typed != null) { text = s_Typed; s_Typed = null; }
			Drawn.Add(("field", text));
			return text;
		}
	}

	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.DoButton(text); }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.DoLabel(text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel(text); }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
