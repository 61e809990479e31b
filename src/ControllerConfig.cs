using System;
using System.Collections.Generic;
using System.Text;
using InControl;

/// <summary>
/// The gamepad bindings of every device seen, and which one is in use. Serialize/Deserialize give
/// the text that AccountManager keeps in the controller config file: one line per device,
/// "name=A,B,C,X,Y,Z,Start" (InputControlType names), the device in use first.
/// </summary>
public class ControllerConfig
{
	public const string DEFAULT_CONTROLLER = "Default";

	private static ControllerConfig instance;

	public static ControllerConfig Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new ControllerConfig();
			}
			return instance;
		}
	}

	private readonly List<ControllerProfile> controllers = new List<ControllerProfile>();
	private ControllerProfile currentController;

	public ControllerProfile CurrentController
	{
		get
		{
			if (currentController == null)
			{
				SetController(DEFAULT_CONTROLLER);
			}
			return currentController;
		}
	}

	/// <summary>
	/// Uses the profile of that device, made with the default bindings when it is new.
	/// </summary>
	public void SetController(string deviceName)
	{
		if (string.IsNullOrEmpty(deviceName))
		{
			deviceName = DEFAULT_CONTROLLER;
		}
		currentController = Find(deviceName);
		if (currentController == null)
		{
			currentController = new ControllerProfile(deviceName);
			controllers.Add(currentController);
		}
	}

	private ControllerProfile Find(string deviceName)
	{
		for (int i = 0; i < controllers.Count; i++)
		{
			if (controllers[i].Name == deviceName)
			{
				return controllers[i];
			}
		}
		return null;
	}

	public string Serialize()
	{
		StringBuilder text = new StringBuilder();
		ControllerProfile current = CurrentController;
		AppendLine(text, current);
		for (int i = 0; i < controllers.Count; i++)
		{
			if (controllers[i] != current)
			{
				AppendLine(text, controllers[i]);
			}
		}
		return text.ToString();
	}

	private static void AppendLine(StringBuilder text, ControllerProfile p)
	{
		text.Append(p.Name.Replace("\n", " ").Replace("=", "-")).Append('=')
			.Append(p.A).Append(',').Append(p.B).Append(',').Append(p.C).Append(',')
			.Append(p.X).Append(',').Append(p.Y).Append(',').Append(p.Z).Append(',')
			.Append(p.Start).Append('\n');
	}

	/// <summary>
	/// Replaces the profiles with those in text (as Serialize writes it); lines that do not parse
	/// are skipped. The first device becomes the one in use.
	/// </summary>
	public void Deserialize(string text)
	{
		controllers.Clear();
		currentController = null;
		if (text != null)
		{
			foreach (string rawLine in text.Split('\n'))
			{
				ControllerProfile profile = ParseLine(rawLine.Trim('\r'));
				if (profile != null && Find(profile.Name) == null)
				{
					controllers.Add(profile);
				}
			}
		}
		if (controllers.Count > 0)
		{
			currentController = controllers[0];
		}
	}

	private static ControllerProfile ParseLine(string line)
	{
		int pos = line.LastIndexOf('=');
		if (pos <= 0)
		{
			return null;
		}
		string[] values = line.Substring(pos + 1).Split(',');
		if (values.Length != 7)
		{
			return null;
		}
		InputControlType[] types = new InputControlType[7];
		for (int i = 0; i < 7; i++)
		{
			if (!Enum.TryParse(values[i].Trim(), out types[i]))
			{
				return null;
			}
		}
		ControllerProfile profile = new ControllerProfile(line.Substring(0, pos));
		profile.A = types[0];
		profile.B = types[1];
		profile.C = types[2];
		profile.X = types[3];
		profile.Y = types[4];
		profile.Z = types[5];
		profile.Start = types[6];
		return profile;
	}
}
