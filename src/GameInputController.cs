using System;
using UnityEngine;
using InControl;

/// <summary>
/// Reads the active InControl device each frame: keeps currentInputMode up to date while
/// isEnableUpdate is set, and hands the device to the mapping callback while one is set (the
/// controller mapping dialog). Sits on GameCore.
/// </summary>
public class GameInputController : MonoBehaviour
{
	public enum InputMode
	{
		TOUCH,
		KEYBOARD,
		GAMEPAD
	}

	/// <summary>
	/// The kind of device the player used last.
	/// </summary>
	public static InputMode currentInputMode = InputMode.TOUCH;

	private static GameInputController instance;

	public static GameInputController Instance
	{
		get { return instance; }
	}

	public bool isEnableUpdate = false;

	private Action<int, InputDevice> mappingCallback;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Sets the callback that receives (player index, device) every frame; null ends mapping mode.
	/// </summary>
	public void SetMappingMode(Action<int, InputDevice> onInput)
	{
		mappingCallback = onInput;
	}

	void Update()
	{
		InputDevice device = InputManager.ActiveDevice;
		if (device == null)
		{
			return;
		}
		if (isEnableUpdate)
		{
			UpdateInputMode(device);
		}
		if (mappingCallback != null)
		{
			mappingCallback(0, device);
		}
	}

	private static void UpdateInputMode(InputDevice device)
	{
		string name = device.Name;
		if (string.IsNullOrEmpty(name) || name == "None")
		{
			return;
		}
		if (name == "Touch Input Device")
		{
			currentInputMode = InputMode.TOUCH;
		}
		else if (name.IndexOf("Keyboard", StringComparison.OrdinalIgnoreCase) >= 0)
		{
			currentInputMode = InputMode.KEYBOARD;
		}
		else
		{
			currentInputMode = InputMode.GAMEPAD;
		}
	}
}
