// Stand-in for the engine's UnityEngine.Input, Touch, TouchPhase and KeyCode (headless, fed by the start program).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	// Feed API for the start program (state applies to the next frame; Engine.Frame ends it with EndFrame):
	//   PressKey(KeyCode) / ReleaseKey(KeyCode)        a key goes down / up (also drives the buttons and axes mapped to it)
	//   PressButton(string) / ReleaseButton(string)    a virtual button ("Accelerate", "Submit", ...) goes down / up
	//   SetAxis(string, float)                         an axis value, held until set again (0 gives the axis back to its keys)
	//   TouchBegin(Vector2) / TouchMove(Vector2) / TouchEnd()   finger 0; a touch is also mouse button 0 at its position
	// A release in the frame of its press is kept for the next frame, so the press is seen first.
	public static class Input
	{
		class Switches
		{
			readonly HashSet<object> m_Held = new HashSet<object>(), m_Down = new HashSet<object>(), m_Up = new HashSet<object>(), m_Later = new HashSet<object>();
			public void Press(object k) { m_Later.Remove(k); if (m_Held.Add(k)) m_Down.Add(k); }
			public void Release(object k)
			{
				if (m_Down.Contains(k)) m_Later.Add(k);
				else if (m_Held.Remove(k)) m_Up.Add(k);
			}
			public bool Held(object k) { return m_Held.Contains(k); }
			public bool Down(object k) { return m_Down.Contains(k); }
			public bool Up(object k) { return m_Up.Contains(k); }
			public bool AnyDown { get { return m_Down.Count > 0; } }
			public void EndFrame()
			{
				m_Down.Clear(); m_Up.Clear();
				foreach (var k in m_Later) if (m_Held.Remove(k)) m_Up.Add(k);
				m_Later.Clear();
			}
		}

		static readonly Switches s_Keys = new Switches(), s_Buttons = new Switches();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		// The engine's default input manager entries for the buttons and axes in use.
		static readonly Dictionary<string, KeyCode[]> s_ButtonKeys = new Dictionary<string, KeyCode[]>
		{
			{ "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter } }, { "Cancel", new[] { KeyCode.Escape } }, { "Jump", new[] { KeyCode.Space } },
		};
		static readonly Dictionary<string, KeyCode[][]> s_AxisKeys = new Dictionary<string, KeyCode[][]>
		{
			{ "Horizontal", new[] { new[] { KeyCode.LeftArrow, KeyCode.A }, new[] { KeyCode.RightArrow, KeyCode.D } } },
			{ "Vertical", new[] { new[] { KeyCode.DownArrow, KeyCode.S }, new[] { KeyCode.UpArrow, KeyCode.W } } },
		};
		static readonly Dictionary<string, KeyCode> s_KeyNames = new Dictionary<string, KeyCode>
		{
			{ "escape", KeyCode.Escape }, { "return", KeyCode.Return }, { "enter", KeyCode.KeypadEnter }, { "space", KeyCode.Space },
			{ "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
			{ "left shift", KeyCode.LeftShift }, { "right shift", KeyCode.RightShift }, { "left ctrl", KeyCode.LeftControl }, { "right ctrl", KeyCode.RightControl },
		};

		static bool s_Touching, s_EndLater;
		static Touch s_Touch;
		static Vector3 s_MousePosition;
		static Vector2 s_MouseDelta;

		public static void PressKey(KeyCode key) { s_Keys.Press(key); }
		public static void ReleaseKey(KeyCode key) { s_Keys.Release(key); }
		public static void PressButton(string buttonName) { s_Buttons.Press(buttonName); }
		public static void ReleaseButton(string buttonName) { s_Buttons.Release(buttonName); }
		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

		public static void TouchBegin(Vector2 pos)
		{
			s_Touching = true; s_EndLater = false;
			s_Touch = new Touch { fingerId = 0, position = pos, deltaPosition = Vector2.zero, phase = TouchPhase.Began, tapCount = 1 };
			s_MousePosition = new Vector3(pos.x, pos.y, 0f);
		}
		public static void TouchMove(Vector2 pos)
		{
			if (!s_Touching) return;
			Vector2 d = pos - s_Touch.position;
			s_Touch.deltaPosition += d;
			s_Touch.position = pos;
			if (s_Touch.phase != TouchPhase.Began) s_Touch.phase = TouchPhase.Moved;
			s_MousePosition = new Vector3(pos.x, pos.y, 0f);
			s_MouseDelta += d;
		}
		public static void TouchEnd()
		{
			if (!s_Touching) return;
			if (s_Touch.phase == TouchPhase.Began) s_EndLater = true;
			else s_Touch.phase = TouchPhase.Ended;
		}

		internal static void EndFrame()
		{
			s_Keys.EndFrame(); s_Buttons.EndFrame();
			s_MouseDelta = Vector2.zero;
			if (!s_Touching) return;
			if (s_Touch.phase == TouchPhase.Ended) { s_Touching = false; return; }
			s_Touch.phase = s_EndLater ? TouchPhase.Ended : TouchPhase.Stationary;
			s_Touch.deltaPosition = Vector2.zero;
			s_EndLater = false;
		}

		static KeyCode Key(string name)
		{
			name = name.ToLowerInvariant();
			if (s_KeyNames.TryGetValue(name, out var k)) return k;
			if (name.Length == 1 && char.IsLetter(name[0])) return (KeyCode)name[0];
			if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
			if (name.Length > 1 && name[0] == 'f' && int.TryParse(name.Substring(1), out int n) && n >= 1 && n <= 12) return KeyCode.F1 + (n - 1);
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static bool GetKey(KeyCode key) { return s_Keys.Held(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Keys.Down(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Keys.Up(key); }
		public static bool GetKey(string name) { return GetKey(Key(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Key(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Key(name)); }
		public static bool anyKeyDown { get { return s_Keys.AnyDown || s_Buttons.AnyDown || GetMouseButtonDown(0); } }

		static bool AnyKey(string buttonName, Func<KeyCode, bool> test) { return s_ButtonKeys.TryGetValue(buttonName, out var keys) && keys.Any(test); }
		/// <summary>
		/// A button name with no key mapping and never pressed gives false here, whereas Unity
		/// throws an ArgumentException for a button not set up in the input manager.
		/// </summary>
		public static bool GetButton(string buttonName) { return s_Buttons.Held(buttonName) || AnyKey(buttonName, GetKey); }
		public static bool GetButtonDown(string buttonName) { return s_Buttons.Down(buttonName) || AnyKey(buttonName, GetKeyDown); }
		public static bool GetButtonUp(string buttonName) { return s_Buttons.Up(buttonName) || AnyKey(buttonName, GetKeyUp); }

		public static float GetAxisRaw(string axisName)
		{
			if (s_Axes.TryGetValue(axisName, out float v) && v != 0f) return v;
			if (axisName == "Mouse X") return s_MouseDelta.x * 0.1f;
			if (axisName == "Mouse Y") return s_MouseDelta.y * 0.1f;
			// An unknown axis gives 0 here, unlike Unity, which throws an ArgumentException for an
			// axis that is not set up.
			if (!s_AxisKeys.TryGetValue(axisName, out var keys)) return 0f;
			return (keys[1].Any(GetKey) ? 1f : 0f) - (keys[0].Any(GetKey) ? 1f : 0f);
		}
		/// <summary>
		/// No smoothing: the raw value comes back at once, whereas Unity eases toward it using the
		/// axis gravity and sensitivity.
		/// </summary>
		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

		/// <summary>
		/// Only button 0 exists, and only a touch drives it, so other mouse buttons are always
		/// false here.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_Touching && s_Touch.phase != TouchPhase.Ended; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Touching && s_Touch.phase == TouchPhase.Began; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Touching && s_Touch.phase == TouchPhase.Ended; }
		public static Vector3 mousePosition { get { return s_MousePosition; } }

		/// <summary>
		/// At most one touch, finger 0, unlike Unity's multi-touch.
		/// </summary>
		public static int touchCount { get { return s_Touching ? 1 : 0; } }
		public static Touch[] touches { get { return s_Touching ? new[] { s_Touch } : new Touch[0]; } }
		public static Touch GetTouch(int index)
		{
			if (!s_Touching || index != 0) throw new ArgumentException("Index out of bounds.");
			return s_Touch;
		}
	}
}
