// Host-side settings of the Android device stand-in (no Unity counterpart): what the Java side in
// stubs/Android answers (country, language, permissions, Wi-Fi hotspot, Firebase token) and what it
// was sent (Firebase events, user properties, topics, the kill of the process ...). Tests read and set it.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class AndroidDevice
	{
		/// <summary>ISO country code the region collector reports.</summary>
		public static string Country = "US";
		/// <summary>Language code the region collector reports.</summary>
		public static string Language = "en";
		/// <summary>The location (and storage) permission is granted.</summary>
		public static bool PermissionGranted;
		/// <summary>What the user answers to the next permission dialog: AndroidPermissionGranter's
		/// "PERMISSION_GRANTED", "PERMISSION_DENIED" or "PERMISSION_DENIED_NEVER_ASK_AGAIN".</summary>
		public static string PermissionAnswer = "PERMISSION_DENIED";
		/// <summary>GameObject that gets the location dialog's OnLocationPermissionGranted/Denied message.</summary>
		public static string LocationCallbackObject = "GameCore(Clone)";
		/// <summary>Permission dialogs shown (the permission ordinal, or -1 for the region collector's dialog).</summary>
		public static readonly List<int> PermissionDialogs = new List<int>();
		public static bool WifiApEnabled;
		public static string FirebaseToken = NewToken();
		/// <summary>Firebase topics subscribed, in order.</summary>
		public static readonly List<string> Topics = new List<string>();
		/// <summary>Firebase analytics events (name, parameters).</summary>
		public static readonly List<KeyValuePair<string, Dictionary<string, string>>> AnalyticsEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();
		public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();
		/// <summary>The native notification receiver's switch (null until set).</summary>
		public static bool? NotificationReceiverEnabled;
		/// <summary>The activity was moved to the back (home screen).</summary>
		public static bool MovedToBack;
		/// <summary>The process was killed (android.os.Process.killProcess of our pid).</summary>
		public static bool Killed;

		public static void Reset()
		{
			Country = "US"; Language = "en"; PermissionGranted = false; PermissionAnswer = "PERMISSION_DENIED";
			LocationCallbackObject = "GameCore(Clone)"; PermissionDialogs.Clear(); WifiApEnabled = false;
			FirebaseToken = NewToken(); Topics.Clear(); AnalyticsEvents.Clear(); UserProperties.Clear();
			NotificationReceiverEnabled = null; MovedToBack = false; Killed = false;
			AndroidStubs.FirebaseApp.ResetApps();
		}

		private static string NewToken()
		{
			return "fcm-" + System.Guid.NewGuid().ToString("N");
		}
	}
}
