/*
 * Wraps the Android Firebase Analytics Java API through Unity's JNI bridge. Init gets the
 * application context from the Unity player activity, initializes FirebaseApp, then stores the
 * analytics instance in a static field. LogEvent and SetProperty both call that field, so Init
 * must run first; before it they dereference null.
 */
using System.Collections.Generic;
using UnityEngine;

public class FirebaseAnalytics
{
    /// <summary>
    /// Null until Init assigns the Java analytics instance; shared by both logging methods.
    /// </summary>
    private static AndroidJavaObject fba_instance = null;

    public FirebaseAnalytics()
    {
    }

    public static void Init()
    {
        // Get the current activity       
        AndroidJavaClass unity_player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unity_player.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext");

        // Call static method to initialize the Firebase instance
        AndroidJavaClass fba_class = new AndroidJavaClass("com.google.firebase.FirebaseApp");
        fba_class.CallStatic<AndroidJavaObject>("initializeApp", context);

        // Get the instance itself
        AndroidJavaClass fba_instance_class = new AndroidJavaClass("com.google.firebase.analytics.FirebaseAnalytics");
        fba_instance = fba_instance_class.CallStatic<AndroidJavaObject>("getInstance", context);
    }

    public static void LogEvent(string eventType, Dictionary<string, string> eventParams)
    {
        // Each dictionary pair becomes a string entry in a new Android Bundle, so every parameter
        // value reaches Firebase as text.
        AndroidJavaObject fba_bundle = new AndroidJavaObject("android.os.Bundle");
        foreach(KeyValuePair<string, string> param in eventParams)
        {
            fba_bundle.Call("putString", param.Key, param.Value);
        }
        fba_instance.Call("logEvent", eventType, fba_bundle);
        // Releases the Bundle's Java reference once logEvent has been called.
        fba_bundle.Dispose();
    }

    public static void SetProperty(string property, string data)
    {
        AndroidJavaObject fba_bundle = new AndroidJavaObject("android.os.Bundle");
        fba_instance.Call("setUserProperty", property, data);
    }
}
