// Stand-in for the AppsFlyer Unity plug-in (legacy static API) and its AppsFlyerTrackerCallbacks
// component: logs what it is sent to Debug.Log and keeps the events in AppsFlyer.SentEvents.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> SentEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

	private static string devKey;

	public static void setIsDebug(bool shouldEnable) { Debug.Log("AppsFlyer: setIsDebug " + shouldEnable); }
	public static void init(string key) { devKey = key; Debug.Log("AppsFlyer: init"); }
	public static void setAppID(string id) { Debug.Log("AppsFlyer: setAppID " + id); }

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Dictionary<string, string> copy = eventValues != null ? new Dictionary<string, string>(eventValues) : new Dictionary<string, string>();
		SentEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, copy));
		Debug.Log("AppsFlyer: trackRichEvent " + eventName + " " + MiniJSON.Json.Serialize(copy) + (devKey == null ? " (before init)" : ""));
	}

	public static void HostReset()
	{
		SentEvents.Clear();
		devKey = null;
	}
}

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
}
