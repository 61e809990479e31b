// Stand-in for InControl: the active device (the device last used), each
// device's controls and which of them went down this frame, read from the keys
// and joystick buttons of UnityEngine.Input as InControl's keyboard and gamepad profiles map them;
// and InControlInputModule, which moves the UI selection with the d-pad and submits with Action1.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace InControl
{
	public enum InputControlType
	{
		None = 0,
		LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight, LeftStickButton,
		RightStickUp, RightStickDown, RightStickLeft, RightStickRight, RightStickButton,
		DPadUp, DPadDown, DPadLeft, DPadRight,
		LeftTrigger, RightTrigger, LeftBumper, RightBumper,
		Action1, Action2, Action3, Action4, Action5, Action6, Action7, Action8,
		TouchPadButton,
		Back, Start, Select, System, Options, Pause, Menu, Share, Home, View, Power, Capture, Plus, Minus,
		LeftStickX, LeftStickY, RightStickX, RightStickY, DPadX, DPadY,
		Command,
	}

	public class InputControl
	{
		public static readonly InputControl Null = new InputControl(null);

		private readonly InputDevice device;
		private int pressFrame = -10;

		public InputControl(InputDevice device)
		{
			this.device = device;
		}

		/// <summary>True during the frame its key or button went down.</summary>
		public bool IsPressed { get { return device != null && Time.frameCount == pressFrame; } }
		public bool WasPressed { get { return IsPressed; } }

		internal void HostPress(int frame) { pressFrame = frame; }
	}

	public class InputDevice
	{
		public static readonly InputDevice Null = new InputDevice("None", true);

		private readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();

		public string Name { get; private set; }

		public InputDevice(string name) : this(name, false) { }

		private InputDevice(string name, bool isNull)
		{
			Name = name;
			foreach (InputControlType t in Enum.GetValues(typeof(InputControlType)))
			{
				if (t == InputControlType.None) continue;
				InputControl c = new InputControl(isNull ? null : this);
				controls[t] = c;
			}
		}

		/// <summary>Never null: InputControl.Null for None.</summary>
		public InputControl GetControl(InputControlType type)
		{
			InputControl c;
			return controls.TryGetValue(type, out c) ? c : InputControl.Null;
		}

		public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
		public InputControl DPadUp { get { return GetControl(InputControlType.DPadUp); } }
		public InputControl DPadDown { get { return GetControl(InputControlType.DPadDown); } }
		public InputControl DPadLeft { get { return GetControl(InputControlType.DPadLeft); } }
		public InputControl DPadRight { get { return GetControl(InputControlType.DPadRight); } }
	}

	public static class InputManager
	{
		private static InputDevice activeDevice;

		// The keyboard profile's keys; JoystickButton0.. map to the gamepad's controls in this order.
		private static readonly Dictionary<KeyCode, InputControlType> keyboardKeys = new Dictionary<KeyCode, InputControlType>
		{
			{ KeyCode.UpArrow, InputControlType.DPadUp }, { KeyCode.DownArrow, InputControlType.DPadDown },
			{ KeyCode.LeftArrow, InputControlType.DPadLeft }, { KeyCode.RightArrow, InputControlType.DPadRight },
			{ KeyCode.Space, InputControlType.Action1 }, { KeyCode.Backspace, InputControlType.Action2 },
			{ KeyCode.Return, InputControlType.Start }, { KeyCode.Escape, InputControlType.Back },
		};
		private static readonly InputControlType[] joystickButtons =
		{
			InputControlType.Action1, InputControlType.Action2, InputControlType.Action3, InputControlType.Action4,
			InputControlType.LeftBumper, InputControlType.RightBumper, InputControlType.Back, InputControlType.Start,
			InputControlType.LeftStickButton, InputControlType.RightStickButton,
		};
		private static InputDevice keyboard, gamepad, touch;
		private static int readFrame = -1;

		/// <summary>Never null: InputDevice.Null (named "None") when no device is active.</summary>
		public static InputDevice ActiveDevice { get { ReadInput(); return activeDevice ?? InputDevice.Null; } }

		/// <summary>Once a frame: a key or joystick button that went down presses its control on the
		/// keyboard ("Keyboard/Mouse") or the gamepad ("Gamepad") for this frame, and a tap (a touch
		/// that began, or the mouse button it simulates) makes the "Touch Input Device" active.</summary>
		private static void ReadInput()
		{
			if (readFrame == Time.frameCount) return;
			readFrame = Time.frameCount;
			if (keyboard == null)
			{
				keyboard = new InputDevice("Keyboard/Mouse");
				gamepad = new InputDevice("Gamepad");
				touch = new InputDevice("Touch Input Device");
			}
			foreach (KeyValuePair<KeyCode, InputControlType> key in keyboardKeys)
				if (Input.GetKeyDown(key.Key)) Press(keyboard, key.Value);
			for (int i = 0; i < joystickButtons.Length; i++)
				if (Input.GetKeyDown(KeyCode.JoystickButton0 + i)) Press(gamepad, joystickButtons[i]);
			if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
				activeDevice = touch;
		}

		private static void Press(InputDevice device, InputControlType type)
		{
			device.GetControl(type).HostPress(Time.frameCount);
			activeDevice = device;
		}

		/// <summary>Host: no active device.</summary>
		public static void HostReset()
		{
			activeDevice = null;
			keyboard = gamepad = touch = null;
			readFrame = -1;
		}
	}

	/// <summary>Moves the selection of the EventSystem beside it with the active device's d-pad, among the
	/// selectables under the selected one's parent in their order (to the first selected when none is),
	/// and submits the selected one with Action1.</summary>
	public class InControlInputModule : BaseInputModule
	{
		void Update()
		{
			EventSystem system = GetComponent<EventSystem>();
			InputDevice device = InputManager.ActiveDevice;
			int move = device.DPadDown.WasPressed || device.DPadRight.WasPressed ? 1 : device.DPadUp.WasPressed || device.DPadLeft.WasPressed ? -1 : 0;
			GameObject selected = system.currentSelectedGameObject;
			if (selected == null || !selected.activeInHierarchy)
			{
				if (move != 0) system.SetSelectedGameObject(system.firstSelectedGameObject);
			}
			else if (move != 0)
			{
				List<Selectable> list = new List<Selectable>(selected.transform.parent.GetComponentsInChildren<Selectable>());
				list.RemoveAll(s => !s.IsInteractable());
				int index = list.IndexOf(selected.GetComponent<Selectable>()) + move;
				if (index >= 0 && index < list.Count) system.SetSelectedGameObject(list[index].gameObject);
			}
			else if (device.Action1.WasPressed)
			{
				ExecuteEvents.Execute(selected, new BaseEventData(system), ExecuteEvents.submitHandler);
			}
		}
	}
}
