// Stand-in for the Java side that src reaches through AndroidJavaClass/AndroidJavaObject: Unity's
// activity (com.unity3d.player.UnityPlayer), android.os.Process, android.os.Bundle, WifiManager,
// java.util.List, the Firebase classes (they log what they are sent and keep it in AndroidDevice),
// and the maker's plug-ins (region collector, location permission granters, native notification).
// Members are named as in Java. Messages to Unity go as UnitySendMessage on a later frame.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UniRx;
using UnityEngine;

namespace AndroidStubs
{
	[JavaClass("com.unity3d.player.UnityPlayer")]
	public class UnityPlayer
	{
		private static UnityPlayerActivity activity;
		public static UnityPlayerActivity currentActivity { get { if (activity == null) activity = new UnityPlayerActivity(); return activity; } }

		public static void UnitySendMessage(string gameObject, string method, string message)
		{
			MainThreadDispatcher.Post(() =>
			{
				GameObject go = GameObject.Find(gameObject);
				if (go == null) { Debug.Log("UnitySendMessage: no GameObject " + gameObject); return; }
				go.SendMessage(method, message);
			});
		}
	}

	[JavaClass("android.content.Context")]
	public class Context
	{
		public Context getApplicationContext() { return ApplicationContext.Instance; }

		public object getSystemService(string name)
		{
			// Only "wifi" gives a service in this stub and any other name gives null, whereas
			// Android returns the system service for each name it defines.
			if (name == "wifi") return new WifiManager();
			return null;
		}
	}

	[JavaClass("android.app.Application")]
	public class ApplicationContext : Context
	{
		internal static readonly ApplicationContext Instance = new ApplicationContext();
	}

	[JavaClass("com.unity3d.player.UnityPlayerActivity")]
	public class UnityPlayerActivity : Context
	{
		/// <summary>
		/// The stub ignores nonRoot and always returns true. On Android, with nonRoot false the
		/// move only works for the task's root activity, and the call returns false otherwise.
		/// </summary>
		public bool moveTaskToBack(bool nonRoot)
		{
			Debug.Log("Activity: moveTaskToBack");
			AndroidDevice.MovedToBack = true;
			return true;
		}
	}

	[JavaClass("android.net.wifi.WifiManager")]
	public class WifiManager
	{
		public bool isWifiApEnabled() { return AndroidDevice.WifiApEnabled; }
	}

	[JavaClass("android.os.Process")]
	public class Process
	{
		public static int myPid() { return Environment.ProcessId; }

		public static void killProcess(int pid)
		{
			if (pid != myPid()) return;
			Debug.Log("Process: killProcess " + pid);
			AndroidDevice.Killed = true;
			// Android ends the process at once when it kills its own pid. This stub only records
			// the kill and calls Application.Quit, so the caller's following code still runs.
			Application.Quit();
		}
	}

	[JavaClass("android.os.Bundle")]
	public class Bundle
	{
		internal readonly Dictionary<string, string> values = new Dictionary<string, string>();
		public void putString(string key, string value) { values[key] = value; }
	}

	[JavaClass("java.util.List")]
	public class JavaList
	{
		internal readonly List<object> items;
		internal JavaList(IEnumerable<object> items) { this.items = new List<object>(items); }
		public bool isEmpty() { return items.Count == 0; }
	}

	[JavaClass("com.google.firebase.FirebaseOptions")]
	public class FirebaseOptions
	{
	}

	[JavaClass("com.google.firebase.FirebaseOptions$Builder")]
	public class FirebaseOptionsBuilder
	{
		private readonly FirebaseOptions options = new FirebaseOptions();
		/// <summary>
		/// Each setter drops its value here, so build returns an empty FirebaseOptions, the same
		/// object on every call. The real builder keeps the values in the options it builds.
		/// </summary>
		public FirebaseOptionsBuilder setApplicationId(string v) { return this; }
		public FirebaseOptionsBuilder setApiKey(string v) { return this; }
		public FirebaseOptionsBuilder setGcmSenderId(string v) { return this; }
		public FirebaseOptionsBuilder setProjectId(string v) { return this; }
		public FirebaseOptions build() { return options; }
	}

	[JavaClass("com.google.firebase.FirebaseApp")]
	public class FirebaseApp
	{
		private static readonly List<object> apps = new List<object> { new FirebaseApp() };

		internal static void ResetApps()
		{
			apps.Clear();
			apps.Add(new FirebaseApp());
		}

		public static JavaList getApps(Context context) { return new JavaList(apps); }

		public static FirebaseApp initializeApp(Context context)
		{
			if (apps.Count == 0) apps.Add(new FirebaseApp());
			Debug.Log("FirebaseApp: initializeApp, " + apps.Count + " app(s)");
			return (FirebaseApp)apps[0];
		}

		public static FirebaseApp initializeApp(Context context, FirebaseOptions options)
		{
			if (apps.Count > 0) throw new AndroidJavaException("java.lang.IllegalStateException: FirebaseApp name [DEFAULT] already exists!");
			FirebaseApp app = new FirebaseApp();
			apps.Add(app);
			return app;
		}
	}

	[JavaClass("com.google.firebase.analytics.FirebaseAnalytics")]
	public class FirebaseAnalytics
	{
		private static readonly FirebaseAnalytics instance = new FirebaseAnalytics();
		public static FirebaseAnalytics getInstance(Context context) { return instance; }

		public void logEvent(string name, Bundle bundle)
		{
			Dictionary<string, string> p = bundle != null ? new Dictionary<string, string>(bundle.values) : new Dictionary<string, string>();
			AndroidDevice.AnalyticsEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(name, p));
			Debug.Log("FirebaseAnalytics: logEvent " + name + " " + MiniJSON.Json.Serialize(p));
		}

		public void setUserProperty(string name, string value)
		{
			if (value == null) AndroidDevice.UserProperties.Remove(name);
			else AndroidDevice.UserProperties[name] = value;
			Debug.Log("FirebaseAnalytics: setUserProperty " + name + " = " + value);
		}
	}

	[JavaClass("com.google.firebase.iid.FirebaseInstanceId")]
	public class FirebaseInstanceId
	{
		private static readonly FirebaseInstanceId instance = new FirebaseInstanceId();
		public static FirebaseInstanceId getInstance() { return instance; }
		public string getToken() { return AndroidDevice.FirebaseToken; }
	}

	[JavaClass("com.google.firebase.messaging.FirebaseMessaging")]
	public class FirebaseMessaging
	{
		private static readonly FirebaseMessaging instance = new FirebaseMessaging();
		private static readonly Regex TopicName = new Regex("^[a-zA-Z0-9-_.~%]{1,900}$");
		public static FirebaseMessaging getInstance() { return instance; }

		public object subscribeToTopic(string topic)
		{
			// An invalid name is only logged here, whereas Firebase Messaging throws
			// IllegalArgumentException for a name that fails this pattern.
			if (topic == null || !TopicName.IsMatch(topic)) { Debug.Log("FirebaseMessaging: subscribe failed, invalid topic name " + topic); return null; }
			if (!AndroidDevice.Topics.Contains(topic)) AndroidDevice.Topics.Add(topic);
			Debug.Log("FirebaseMessaging: subscribed to " + topic);
			return null;
		}

		public object unsubscribeFromTopic(string topic)
		{
			if (topic == null || !TopicName.IsMatch(topic)) { Debug.Log("FirebaseMessaging: unsubscribe failed, invalid topic name " + topic); return null; }
			AndroidDevice.Topics.Remove(topic);
			Debug.Log("FirebaseMessaging: unsubscribed from " + topic);
			return null;
		}
	}

	[JavaClass("net.caldeza.games.unity.plugins.pushnotification.NativeNotification")]
	public class NativeNotification
	{
		public static void SetNotificationReceiverStatus(bool enabled)
		{
			AndroidDevice.NotificationReceiverEnabled = enabled;
			Debug.Log("NativeNotification: receiver " + (enabled ? "on" : "off"));
		}
	}

	[JavaClass("net.caldeza.regioncollector.DeviceRegionCollector")]
	public class DeviceRegionCollector
	{
		public static string getDeviceCountry() { return AndroidDevice.Country; }
		public static string getDeviceLanguage() { return AndroidDevice.Language; }
	}

	[JavaClass("net.caldeza.regioncollector.LocationAccessGranter")]
	public class LocationAccessGranter
	{
		public static bool IsCoarseLocationPermissionGranted() { return AndroidDevice.PermissionGranted; }

		public static void DisplayRequestPermissionDialog()
		{
			bool granted = LocationGranter.Answer() == "PERMISSION_GRANTED";
			UnityPlayer.UnitySendMessage(AndroidDevice.LocationCallbackObject, granted ? "OnLocationPermissionGranted" : "OnLocationPermissionDenied", "");
		}
	}

	[JavaClass("net.caldeza.regioncollector.LocationGranter")]
	public class LocationGranter
	{
		public static bool isCoarseLocationPermissionGranted(int permission) { return AndroidDevice.PermissionGranted; }

		public static void grantPermission(UnityPlayerActivity activity, int permission)
		{
			UnityPlayer.UnitySendMessage("GameCore(Clone)", "permissionRequestCallbackInternal", Answer());
		}

		internal static string Answer()
		{
			if (AndroidDevice.PermissionGranted) return "PERMISSION_GRANTED";
			string answer = AndroidDevice.PermissionAnswer ?? "PERMISSION_DENIED";
			if (answer == "PERMISSION_GRANTED") AndroidDevice.PermissionGranted = true;
			return answer;
		}
	}
}
