using System;
using System.Collections;
using UnityEngine;
using Zenject;

/// <summary>
/// Registers the device for push notifications: turns the native receiver on or off by the
/// player's permission, then, once Firebase is ready, reads the token and subscribes the topics.
/// </summary>
public class PushNotificationManager : MonoBehaviour
{
	[Inject]
	protected FirebaseManager _firebaseManager;

	private bool isRegistering = false;

	public static bool IsNotificationEnabled
	{
		get
		{
			return NofiticationPermission.AllowNotification;
		}
	}

	public void RegisterForNotification()
	{
		bool allow = NofiticationPermission.AllowNotification;
		PhoenixDebug.Log("FIREBASE", "RegisterForNotification - allowed = " + allow);
		try
		{
			FirebaseNotifications.TogglePushNotificationStatus(allow);
		}
		catch (Exception e)
		{
			PhoenixDebug.LogError("FIREBASE", "RegisterForNotification - receiver status: " + e.Message);
		}

		// Without permission the receiver stays off and no topic is touched.
		if (!allow || isRegistering)
		{
			return;
		}
		isRegistering = true;
		StartCoroutine(RegisterWhenFirebaseReady());
	}

	private IEnumerator RegisterWhenFirebaseReady()
	{
		if (_firebaseManager == null)
		{
			_firebaseManager = FindObjectOfType<FirebaseManager>();
		}
		if (_firebaseManager == null)
		{
			PhoenixDebug.LogError("FIREBASE", "RegisterForNotification - no FirebaseManager");
			isRegistering = false;
			yield break;
		}

		// IsFBinit is 0 while the dependency check has not finished, below 0 when it failed.
		while (_firebaseManager.IsFBinit == 0)
		{
			yield return null;
		}
		if (_firebaseManager.IsFBinit < 0)
		{
			isRegistering = false;
			yield break;
		}

		if (string.IsNullOrEmpty(_firebaseManager.Token))
		{
			try
			{
				_firebaseManager.Token = FirebaseNotifications.GetToken();
			}
			catch (Exception e)
			{
				PhoenixDebug.LogError("FIREBASE", "RegisterForNotification - token: " + e.Message);
			}
		}
		PhoenixDebug.Log("FIREBASE", "RegisterForNotification - token = " + _firebaseManager.Token);

		yield return _firebaseManager.SubscribeTopics();
		isRegistering = false;
	}
}
