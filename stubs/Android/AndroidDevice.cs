// Host-side settings of the Android device stand-in (no Unity counterpart): what the Java side in
// stubs/Android answers (country, language, permissions, Wi-Fi hotspot, Firebase token) and what it
// was sent (Firebase events, user properties, topics, the kill of the process ...). Tests read and set it.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class AndroidDevice
	{
		public static string Country = "US";
		public static string Language = "en";
		public static bool PermissionGranted;
		public static string PermissionAnswer = "PERMISSION_DENIED";
		public static string LocationCallbackObject = "GameCore(Clone)";
		public static bool WifiApEnabled;
		public static string FirebaseToken = NewToken();
		public static readonly List<string> Topics = new List<string>();
		public static readonly List<KeyValuePair<string, Dictionary<string, string>>> AnalyticsEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();
		public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();
		public static bool? NotificationReceiverEnabled;
		public static bool MovedToBack;
		public static bool Killed;

		public static void Reset()
		{
			Country = "US"; Language = "en"; PermissionGranted = false; PermissionAnswer = "PERMISSION_DENIED";
			LocationCallbackObject = "GameCore(Clone)"; WifiApEnabled = false;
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
