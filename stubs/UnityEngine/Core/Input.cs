// Stand-in for the Unity engine (UnityEngine.Input, KeyCode): no device. The start or a test sets
// the state with Input.SetKey / SetMouseButton / SetMousePosition / SetAxis; GetKeyDown and GetKeyUp
// report the changes seen at the start of each frame run by EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Key state set through SetKey and SetMouseButton is compared with last frame's state only in
	/// BeginFrame, so GetKey, GetKeyDown and GetKeyUp see a change only after the next BeginFrame;
	/// axes and the mouse position are plain stored values read back as set.
	/// </summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_HeldLastFrame = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static Vector3 s_MousePosition;

		// ---- setters for the start and the tests ----
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed) s_Held.Add(key); else s_Held.Remove(key);
		}
		public static void SetMouseButton(int button, bool pressed) { SetKey(KeyCode.Mouse0 + button, pressed); }
		public static void SetMousePosition(Vector3 position) { s_MousePosition = position; }
		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }
		/// <summary>Releases every key and button and zeroes the axes.</summary>
		public static void ReleaseAll() { s_Held.Clear(); s_Axes.Clear(); }

		internal static void BeginFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			foreach (KeyCode k in s_Held) if (!s_HeldLastFrame.Contains(k)) s_Down.Add(k);
			foreach (KeyCode k in s_HeldLastFrame) if (!s_Held.Contains(k)) s_Up.Add(k);
			s_HeldLastFrame.Clear();
			s_HeldLastFrame.UnionWith(s_Held);
		}

		internal static void ResetState()
		{
			s_Held.Clear(); s_HeldLastFrame.Clear(); s_Down.Clear(); s_Up.Clear(); s_Axes.Clear();
			s_MousePosition = Vector3.zero;
		}

		// ---- reading ----
		public static bool GetKey(KeyCode key) { return s_HeldLastFrame.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static bool anyKey { get { return s_HeldLastFrame.Count > 0; } }
		public static bool anyKeyDown { get { return s_Down.Count > 0; } }
		public static Vector3 mousePosition { get { return s_MousePosition; } }
		/// <summary>
		/// An axis that was never set gives 0 here, whereas Unity throws an ArgumentException for
		/// an axis that is not set up; the stored value also comes back without Unity's smoothing.
		/// </summary>
		public static float GetAxis(string axisName) { float v; return s_Axes.TryGetValue(axisName, out v) ? v : 0f; }
		public static float GetAxisRaw(string axisName) { float v = GetAxis(axisName); return v > 0f ? 1f : v < 0f ? -1f : 0f; }
	}

	// The engine's key numbers (letters and digits are their ASCII codes).
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
		LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
		Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
		KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
		AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
		JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334,
		JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339,
		JoystickButton10 = 340, JoystickButton11 = 341, JoystickButton12 = 342, JoystickButton13 = 343, JoystickButton14 = 344,
		JoystickButton15 = 345, JoystickButton16 = 346, JoystickButton17 = 347, JoystickButton18 = 348, JoystickButton19 = 349,
	}
}
