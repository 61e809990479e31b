using System;
using InControl;

/// <summary>
/// The gamepad bindings of one device: which control plays each logical button.
/// </summary>
[Serializable]
public class ControllerProfile
{
	public string Name;
	public InputControlType A = InputControlType.Action1;
	public InputControlType B = InputControlType.Action2;
	public InputControlType C = InputControlType.Action3;
	public InputControlType X = InputControlType.Action4;
	public InputControlType Y = InputControlType.LeftBumper;
	public InputControlType Z = InputControlType.RightBumper;
	public InputControlType Start = InputControlType.Start;

	public ControllerProfile(string name)
	{
		Name = name;
	}
}
