// Stand-in for Unity's UnityEngine.Input, KeyCode, Touch, Screen and SleepTimeout: input is state that the host sets
// through UnityEngine.InputHost (a key pressed for one frame, touches, the mouse); the engine core calls
// InputHost.EndFrame() at the end of each frame and InputHost.Reset() on EngineHost.Reset().
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Delete = 127, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Keypad0 = 256,
		Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266,
		KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281, F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286,
		F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42,
		Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47, Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62,
		Question = 63, At = 64, LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96, A = 97, B = 98,
		C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108,
		M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118,
		W = 119, X = 120, Y = 121, Z = 122, LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Numlock = 300, CapsLock = 301,
		ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310,
		LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319, Mouse0 = 323,
		Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329, JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333,
		JoystickButton4 = 334, JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339, JoystickButton10 = 340, JoystickButton11 = 341, JoystickButton12 = 342, JoystickButton13 = 343,
		JoystickButton14 = 344, JoystickButton15 = 345, JoystickButton16 = 346, JoystickButton17 = 347, JoystickButton18 = 348, JoystickButton19 = 349, Joystick1Button0 = 350, Joystick1Button1 = 351, Joystick1Button2 = 352, Joystick1Button3 = 353,
		Joystick1Button4 = 354, Joystick1Button5 = 355, Joystick1Button6 = 356, Joystick1Button7 = 357, Joystick1Button8 = 358, Joystick1Button9 = 359, Joystick1Button10 = 360, Joystick1Button11 = 361, Joystick1Button12 = 362, Joystick1Button13 = 363,
		Joystick1Button14 = 364, Joystick1Button15 = 365, Joystick1Button16 = 366, Joystick1Button17 = 367, Joystick1Button18 = 368, Joystick1Button19 = 369, Joystick2Button0 = 370, Joystick2Button1 = 371, Joystick2Button2 = 372, Joystick2Button3 = 373,
		Joystick2Button4 = 374, Joystick2Button5 = 375, Joystick2Button6 = 376, Joystick2Button7 = 377, Joystick2Button8 = 378, Joystick2Button9 = 379, Joystick2Button10 = 380, Joystick2Button11 = 381, Joystick2Button12 = 382, Joystick2Button13 = 383,
		Joystick2Button14 = 384, Joystick2Button15 = 385, Joystick2Button16 = 386, Joystick2Button17 = 387, Joystick2Button18 = 388, Joystick2Button19 = 389, Joystick3Button0 = 390, Joystick3Button1 = 391, Joystick3Button2 = 392, Joystick3Button3 = 393,
		Joystick3Button4 = 394, Joystick3Button5 = 395, Joystick3Button6 = 396, Joystick3Button7 = 397, Joystick3Button8 = 398, Joystick3Button9 = 399, Joystick3Button10 = 400, Joystick3Button11 = 401, Joystick3Button12 = 402, Joystick3Button13 = 403,
		Joystick3Button14 = 404, Joystick3Button15 = 405, Joystick3Button16 = 406, Joystick3Button17 = 407, Joystick3Button18 = 408, Joystick3Button19 = 409, Joystick4Button0 = 410, Joystick4Button1 = 411, Joystick4Button2 = 412, Joystick4Button3 = 413,
		Joystick4Button4 = 414, Joystick4Button5 = 415, Joystick4Button6 = 416, Joystick4Button7 = 417, Joystick4Button8 = 418, Joystick4Button9 = 419, Joystick4Button10 = 420, Joystick4Button11 = 421, Joystick4Button12 = 422, Joystick4Button13 = 423,
		Joystick4Button14 = 424, Joystick4Button15 = 425, Joystick4Button16 = 426, Joystick4Button17 = 427, Joystick4Button18 = 428, Joystick4Button19 = 429, Joystick5Button0 = 430, Joystick5Button1 = 431, Joystick5Button2 = 432, Joystick5Button3 = 433,
		Joystick5Button4 = 434, Joystick5Button5 = 435, Joystick5Button6 = 436, Joystick5Button7 = 437, Joystick5Button8 = 438, Joystick5Button9 = 439, Joystick5Button10 = 440, Joystick5Button11 = 441, Joystick5Button12 = 442, Joystick5Button13 = 443,
		Joystick5Button14 = 444, Joystick5Button15 = 445, Joystick5Button16 = 446, Joystick5Button17 = 447, Joystick5Button18 = 448, Joystick5Button19 = 449, Joystick6Button0 = 450, Joystick6Button1 = 451, Joystick6Button2 = 452, Joystick6Button3 = 453,
		Joystick6Button4 = 454, Joystick6Button5 = 455, Joystick6Button6 = 456, Joystick6Button7 = 457, Joystick6Button8 = 458, Joystick6Button9 = 459, Joystick6Button10 = 460, Joystick6Button11 = 461, Joystick6Button12 = 462, Joystick6Button13 = 463,
		Joystick6Button14 = 464, Joystick6Button15 = 465, Joystick6Button16 = 466, Joystick6Button17 = 467, Joystick6Button18 = 468, Joystick6Button19 = 469, Joystick7Button0 = 470, Joystick7Button1 = 471, Joystick7Button2 = 472, Joystick7Button3 = 473,
		Joystick7Button4 = 474, Joystick7Button5 = 475, Joystick7Button6 = 476, Joystick7Button7 = 477, Joystick7Button8 = 478, Joystick7Button9 = 479, Joystick7Button10 = 480, Joystick7Button11 = 481, Joystick7Button12 = 482, Joystick7Button13 = 483,
		Joystick7Button14 = 484, Joystick7Button15 = 485, Joystick7Button16 = 486, Joystick7Button17 = 487, Joystick7Button18 = 488, Joystick7Button19 = 489, Joystick8Button0 = 490, Joystick8Button1 = 491, Joystick8Button2 = 492, Joystick8Button3 = 493,
		Joystick8Button4 = 494, Joystick8Button5 = 495, Joystick8Button6 = 496, Joystick8Button7 = 497, Joystick8Button8 = 498, Joystick8Button9 = 499, Joystick8Button10 = 500, Joystick8Button11 = 501, Joystick8Button12 = 502, Joystick8Button13 = 503,
		Joystick8Button14 = 504, Joystick8Button15 = 505, Joystick8Button16 = 506, Joystick8Button17 = 507, Joystick8Button18 = 508, Joystick8Button19 = 509
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum TouchType { Direct, Indirect, Stylus }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public float pressure { get; set; }
		public float maximumPossiblePressure { get; set; }
		public TouchType type { get; set; }
		public float radius { get; set; }
		public float radiusVariance { get; set; }
		public float altitudeAngle { get; set; }
		public float azimuthAngle { get; set; }
	}

	public static class Input
	{
		public static bool GetKey(KeyCode key) { return InputHost.s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return InputHost.s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return InputHost.s_Up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

		/// <summary>Unity's default virtual buttons (Input Manager), by the keys bound to them.</summary>
		static readonly Dictionary<string, KeyCode[]> s_Buttons = new Dictionary<string, KeyCode[]>
		{
			{ "Cancel", new[] { KeyCode.Escape, KeyCode.JoystickButton1 } },
			{ "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.JoystickButton0 } },
			{ "Jump", new[] { KeyCode.Space, KeyCode.JoystickButton3 } },
			{ "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0, KeyCode.JoystickButton0 } },
			{ "Fire2", new[] { KeyCode.LeftAlt, KeyCode.Mouse1, KeyCode.JoystickButton1 } },
			{ "Fire3", new[] { KeyCode.LeftShift, KeyCode.Mouse2, KeyCode.JoystickButton2 } },
		};

		static KeyCode[] Button(string buttonName)
		{
			KeyCode[] keys;
			if (buttonName == null || !s_Buttons.TryGetValue(buttonName, out keys))
				throw new ArgumentException("Input Button " + buttonName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
			return keys;
		}

		public static bool GetButton(string buttonName) { return Array.Exists(Button(buttonName), GetKey); }
		public static bool GetButtonDown(string buttonName) { return Array.Exists(Button(buttonName), GetKeyDown); }
		public static bool GetButtonUp(string buttonName) { return Array.Exists(Button(buttonName), GetKeyUp); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static Vector3 mousePosition { get { return InputHost.s_MousePosition; } }
		public static bool mousePresent { get { return true; } }

		public static int touchCount { get { return InputHost.s_Touches.Count; } }
		public static Touch[] touches { get { return InputHost.s_Touches.ToArray(); } }
		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= InputHost.s_Touches.Count) throw new ArgumentException("Index out of bounds.");
			return InputHost.s_Touches[index];
		}
		public static bool touchSupported { get { return true; } }
		public static bool touchPressureSupported { get { return InputHost.TouchPressureSupported; } }
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static bool backButtonLeavesApp { get; set; }

		public static bool anyKey { get { return InputHost.s_Held.Count > 0; } }
		public static bool anyKeyDown { get { return InputHost.s_Down.Count > 0; } }
		public static string inputString { get { return InputHost.s_InputString; } }

		public static void ResetInputAxes() { InputHost.s_Held.Clear(); InputHost.s_Down.Clear(); InputHost.s_Up.Clear(); }

		/// <summary>Unity's key names ("a", "1", "space", "escape", "up", "joystick button 0", "[1]", ...).</summary>
		static KeyCode KeyFromName(string name)
		{
			string n = (name ?? "").ToLowerInvariant();
			if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
			if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
			int b;
			if (n.StartsWith("joystick button ") && int.TryParse(n.Substring(16), out b) && b >= 0 && b < 20) return KeyCode.JoystickButton0 + b;
			if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out b) && b >= 0 && b < 7) return KeyCode.Mouse0 + b;
			switch (n)
			{
				case "backspace": return KeyCode.Backspace;
				case "tab": return KeyCode.Tab;
				case "return": return KeyCode.Return;
				case "enter": return KeyCode.KeypadEnter;
				case "escape": return KeyCode.Escape;
				case "space": return KeyCode.Space;
				case "delete": return KeyCode.Delete;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left alt": return KeyCode.LeftAlt;
				case "right alt": return KeyCode.RightAlt;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}

	/// <summary>
	/// Host side of Input and Screen (the example, the Layout and the tests): what the device reports.
	/// A key pressed with PressKey is down (GetKeyDown, GetKey) until the end of the next frame that runs, then up
	/// (GetKeyUp) during the frame after. The engine core calls EndFrame() at the end of every frame.
	/// </summary>
	public static class InputHost
	{
		internal static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Tapped = new HashSet<KeyCode>();
		internal static readonly List<Touch> s_Touches = new List<Touch>();
		internal static Vector3 s_MousePosition;
		internal static string s_InputString = "";

		public static bool TouchPressureSupported { get; set; }

		/// <summary>A tap: the key is down during the next frame and up during the frame after.</summary>
		public static void PressKey(KeyCode key)
		{
			s_Down.Add(key);
			s_Held.Add(key);
			s_Tapped.Add(key);
		}

		/// <summary>The key goes down during the next frame and stays held until ReleaseKey.</summary>
		public static void HoldKey(KeyCode key)
		{
			if (s_Held.Add(key)) s_Down.Add(key);
			s_Tapped.Remove(key);
		}

		/// <summary>The key is up (GetKeyUp) during the next frame.</summary>
		public static void ReleaseKey(KeyCode key)
		{
			if (s_Held.Remove(key)) s_Up.Add(key);
			s_Tapped.Remove(key);
		}

		public static void PressMouseButton(int button) { PressKey(KeyCode.Mouse0 + button); }
		public static void HoldMouseButton(int button) { HoldKey(KeyCode.Mouse0 + button); }
		public static void ReleaseMouseButton(int button) { ReleaseKey(KeyCode.Mouse0 + button); }
		public static void SetMousePosition(Vector3 position) { s_MousePosition = position; }

		/// <summary>Characters typed during the next frame (Input.inputString).</summary>
		public static void TypeText(string text) { s_InputString += text ?? ""; }

		/// <summary>
		/// The touches of the next frame. After each frame, Began and Moved touches become Stationary and Ended or
		/// Canceled ones are removed, so a tap is SetTouches(Began) then SetTouches(Ended).
		/// </summary>
		public static void SetTouches(params Touch[] touches)
		{
			s_Touches.Clear();
			if (touches != null) s_Touches.AddRange(touches);
		}

		public static void ClearTouches() { s_Touches.Clear(); }

		/// <summary>Screen size and density that Screen reports (default 1920x1080 at 320 dpi).</summary>
		public static void SetScreen(int width, int height, float dpi)
		{
			Screen.SetResolution(width, height, Screen.fullScreen);
			Screen.s_Dpi = dpi;
		}

		/// <summary>Called by the engine core at the end of every frame.</summary>
		public static void EndFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			s_InputString = "";
			foreach (KeyCode key in s_Tapped)
			{
				s_Held.Remove(key);
				s_Up.Add(key);
			}
			s_Tapped.Clear();
			for (int i = s_Touches.Count - 1; i >= 0; i--)
			{
				Touch t = s_Touches[i];
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { s_Touches.RemoveAt(i); continue; }
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				s_Touches[i] = t;
			}
		}

		/// <summary>Called by EngineHost.Reset(): clears input and restores the default Screen and Handheld state.</summary>
		public static void Reset()
		{
			s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Tapped.Clear(); s_Touches.Clear();
			s_MousePosition = Vector3.zero;
			s_InputString = "";
			TouchPressureSupported = false;
			Input.backButtonLeavesApp = false;
			Screen.ResetDefaults();
			Handheld.ResetRecords();
		}
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		static int s_Width = 1920, s_Height = 1080;
		internal static float s_Dpi = 320f;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static float dpi { get { return s_Dpi; } }
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static Rect safeArea { get { return new Rect(0f, 0f, s_Width, s_Height); } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
			fullScreen = fullscreen;
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { SetResolution(width, height, fullscreen); }

		internal static void ResetDefaults()
		{
			s_Width = 1920; s_Height = 1080; s_Dpi = 320f;
			fullScreen = true;
			orientation = ScreenOrientation.LandscapeLeft;
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}
}
