using System.Globalization;
using UnityEngine;

/// <summary>
/// Where the player put the on-screen touch controls, as screen ratios (0..1) in PlayerPrefs.
/// </summary>
public static class TouchMapping
{
	public enum TOUCH_MAP
	{
		DPAD,
		BUTTON_A,
		BUTTON_B,
		BUTTON_C
	}

	/// <summary>
	/// What LoadTouchMap gives when nothing was saved: the item keeps its own default position.
	/// </summary>
	public static readonly Vector2 NO_RATIO = new Vector2(-1f, -1f);

	private const string KEY_PREFIX = "key_touch_map_";

	public static void SaveTouchMap(TOUCH_MAP key, Vector2 ratio)
	{
		string value = ratio.x.ToString("R", CultureInfo.InvariantCulture) + ";" + ratio.y.ToString("R", CultureInfo.InvariantCulture);
		PlayerPrefs.SetString(KEY_PREFIX + key, value);
	}

	/// <summary>
	/// The saved ratio of that control, or NO_RATIO when none was saved.
	/// </summary>
	public static Vector2 LoadTouchMap(TOUCH_MAP key)
	{
		string value = PlayerPrefs.GetString(KEY_PREFIX + key, string.Empty);
		string[] parts = value.Split(';');
		float x;
		float y;
		if (parts.Length == 2
			&& float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			&& float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
		{
			return new Vector2(x, y);
		}
		return NO_RATIO;
	}
}
