// Stand-in for Unity's UnityEngine.Input, KeyCode, Touch, Screen and SleepTimeout: input is state that the host sets
// through UnityEngine.InputHost (a key pressed for one frame, touches, the mouse); the engine core calls
// InputHost.EndFrame() at the end of each frame and InputHost.Reset() on EngineHost.Reset().
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, KeypadEnter = 271,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
		JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334,
		JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public float pressure { get; set; }
		public float maximumPossiblePressure { get; set; }
	}

	public static class Input
	{
		/// <summary>
		/// A key set by InputHost.PressKey reads as held only until the next EndFrame, which
		/// releases every pressed key; in Unity GetKey stays true for as long as the key is
		/// physically down.
		/// </summary>
		public static bool GetKey(KeyCode key) { return InputHost.s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return InputHost.s_Down.Contains(key); }

		/// <summary>
		/// Only these two button names exist here, with fixed keys, and any other name throws; in
		/// Unity the buttons come from the project's Input Manager settings.
		/// </summary>
		static readonly Dictionary<string, KeyCode[]> s_Buttons = new Dictionary<string, KeyCode[]>
		{
			{ "Cancel", new[] { KeyCode.Escape, KeyCode.JoystickButton1 } },
			{ "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.JoystickButton0 } },
		};

		static KeyCode[] Button(string buttonName)
		{
			KeyCode[] keys;
			if (buttonName == null || !s_Buttons.TryGetValue(buttonName, out keys))
				throw new ArgumentException("Input Button " + buttonName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
			return keys;
		}

		public static bool GetButtonDown(string buttonName) { return Array.Exists(Button(buttonName), GetKeyDown); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

		public static int touchCount { get { return InputHost.s_Touches.Count; } }
		public static Touch[] touches { get { return InputHost.s_Touches.ToArray(); } }
		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= InputHost.s_Touches.Count) throw new ArgumentException("Index out of bounds.");
			return InputHost.s_Touches[index];
		}
		public static bool touchPressureSupported { get { return InputHost.TouchPressureSupported; } }
		public static bool backButtonLeavesApp { get; set; }


	}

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

		public static void PressKey(KeyCode key)
		{
			s_Down.Add(key);
			s_Held.Add(key);
			s_Tapped.Add(key);
		}





		public static void SetTouches(params Touch[] touches)
		{
			s_Touches.Clear();
			if (touches != null) s_Touches.AddRange(touches);
		}

		public static void ClearTouches() { s_Touches.Clear(); }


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
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		/// <summary>
		/// The new size is visible at once; Unity applies a resolution change only when the current
		/// frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
			fullScreen = fullscreen;
		}

		/// <summary>
		/// The refresh rate argument is ignored.
		/// </summary>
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
