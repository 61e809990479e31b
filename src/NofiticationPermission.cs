using UnityEngine;

/// <summary>
/// Whether the player may receive push notifications. The age gate sets it from the age policy;
/// until then notifications are allowed. The Firebase topic code reads it before every change.
/// </summary>
public static class NofiticationPermission
{
	private const string key_allow_notification = "key_allow_notification";

	public static bool AllowNotification
	{
		get
		{
			return PlayerPrefs.GetInt(key_allow_notification, 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(key_allow_notification, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}
}
