using System;
using System.Collections;
using UnityEngine;
using Zenject;

/// <summary>
/// Starts Firebase (the app, analytics and the messaging token) and keeps the device's push topics
/// for age, payer status and app version up to date.
/// </summary>
public class FirebaseManager : MonoBehaviour
{
	[Inject]
	protected AnalyticsManager _analyticsManager;

	/// <summary>
	/// 0 while the dependency check has not run, 1 once Firebase is ready, -1 when it failed.
	/// Analytics keeps its events queued while this is not above 0.
	/// </summary>
	public int IsFBinit = 0;

	/// <summary>
	/// The messaging token, read once Firebase is ready.
	/// </summary>
	public string Token = string.Empty;

	public void CheckDepencies()
	{
		if (IsFBinit > 0)
		{
			return;
		}
		if (_analyticsManager == null)
		{
			_analyticsManager = GetComponent<AnalyticsManager>();
		}
		if (_analyticsManager == null)
		{
			_analyticsManager = FindObjectOfType<AnalyticsManager>();
		}

		try
		{
			// The app must exist before analytics asks for its instance.
			if (_analyticsManager != null)
			{
				_analyticsManager.InitFirebaseApps();
			}
			FirebaseAnalytics.Init();
			IsFBinit = 1;
		}
		catch (Exception e)
		{
			IsFBinit = -1;
			PhoenixDebug.LogError("FIREBASE", "CheckDepencies - Firebase could not start: " + e.Message);
			return;
		}

		try
		{
			Token = FirebaseNotifications.GetToken();
		}
		catch (Exception e)
		{
			PhoenixDebug.LogError("FIREBASE", "CheckDepencies - no token: " + e.Message);
		}
		PhoenixDebug.Log("FIREBASE", "CheckDepencies - ready, token = " + Token);
	}

	/// <summary>
	/// Subscribes the app-version, payer and age topics one per frame once Firebase is ready. Each
	/// topic call does nothing while notifications are not allowed.
	/// </summary>
	public IEnumerator SubscribeTopics()
	{
		while (IsFBinit == 0)
		{
			yield return null;
		}
		if (IsFBinit < 0)
		{
			yield break;
		}

		PhoenixDebug.Log("FIREBASE", "SubscribeTopics - allowed = " + NofiticationPermission.AllowNotification);
		SafeCall(FirebaseSubscribeTopic.SubscribeAppVersion);
		yield return null;

		SafeCall(FirebaseSubscribeTopic.SubscribeUserPays);
		yield return null;

		// The age topic needs a known age; -1 means the age gate has not been passed.
		if (AccountManager.Instance != null && AccountManager.Instance.UserAge >= 0)
		{
			SubscribeAge(AccountManager.Instance.UserAge);
		}
	}

	public void SubscribeAge(int age)
	{
		PhoenixDebug.Log("FIREBASE", "SubscribeAge - age = " + age);
		SafeCall(() => FirebaseSubscribeTopic.SubscribeAge(age));
	}

	/// <summary>
	/// Moves the device between the payer and non-payer topics, e.g. after a purchase.
	/// </summary>
	public void SubscribeUserPayingStatus()
	{
		PhoenixDebug.Log("FIREBASE", "SubscribeUserPayingStatus");
		SafeCall(FirebaseSubscribeTopic.SubscribeUserPays);
	}

	private void SafeCall(Action action)
	{
		try
		{
			action();
			PlayerPrefs.Save();
		}
		catch (Exception e)
		{
			PhoenixDebug.LogError("FIREBASE", "Topic subscription failed: " + e.Message);
		}
	}
}
