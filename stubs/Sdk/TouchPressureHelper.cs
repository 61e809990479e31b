// Stand-in for the touch-pressure (3D Touch / force touch) helper plug-in: reads the device's touches
// and their pressure from UnityEngine.Input (the host sets them with InputHost.SetTouches and
// InputHost.TouchPressureSupported); a vibration goes to Handheld.Vibrate and is recorded.
using System.Collections.Generic;
using UnityEngine;

public class TouchPressureHelper
{
	private static TouchPressureHelper instance;
	public static TouchPressureHelper Instance { get { if (instance == null) instance = new TouchPressureHelper(); return instance; } }

	public static readonly List<int> HostVibrations = new List<int>();

	public bool touchPressureSupported { get { return Input.touchPressureSupported; } }

	private static bool Find(int fingerId, out Touch touch)
	{
		foreach (Touch t in Input.touches)
		{
			if (t.fingerId == fingerId && t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled) { touch = t; return true; }
		}
		touch = default(Touch);
		return false;
	}

	public int getTouchID(int pointerId)
	{
		Touch t;
		return Find(pointerId, out t) ? pointerId : -1;
	}

	public bool isPressed(int touchId) { Touch t; return Find(touchId, out t); }

	public float getPressure(int touchId) { Touch t; return Find(touchId, out t) ? t.pressure : 0f; }

	public float getMaximumPossiblePressure(int touchId)
	{
		Touch t;
		return Find(touchId, out t) && t.maximumPossiblePressure > 0f ? t.maximumPossiblePressure : 1f;
	}

	public static void touch3DVibrate(int id)
	{
		HostVibrations.Add(id);
		Handheld.Vibrate();
	}
}
