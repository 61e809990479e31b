/*
 * Calls Firebase messaging Java APIs and a native notification plugin through Unity's Android
 * bridge. The methods fetch the device token, subscribe to or unsubscribe from topics by name, and
 * switch the plugin's notification receiver on or off. Each call looks up its Java singleton
 * afresh, so nothing is kept between calls.
 */
using UnityEngine;

public class FirebaseNotifications
{
    public FirebaseNotifications()
    {
    }

    public static string GetToken()
    {
        AndroidJavaClass firebaseInstanceClz = new AndroidJavaClass("com.google.firebase.iid.FirebaseInstanceId");
        AndroidJavaObject firebaseInstanceObj = firebaseInstanceClz.CallStatic<AndroidJavaObject>("getInstance");
        string token = firebaseInstanceObj.Call<string>("getToken");
        // The token is logged before it is returned to the caller.
        PhoenixDebug.Log("GetToken = " + token, string.Empty);
        return token;
    }

    public static void SubscribeToTopic(string topicName)
    {
        AndroidJavaClass firebaseMessagingClz = new AndroidJavaClass("com.google.firebase.messaging.FirebaseMessaging");
        AndroidJavaObject firebaseMessagingObj = firebaseMessagingClz.CallStatic<AndroidJavaObject>("getInstance");
        // The topic name is passed through unchanged; FirebaseSubscribeTopic uses this and the
        // unsubscribe method to swap topics.
        firebaseMessagingObj.Call("subscribeToTopic", topicName);
    }

    public static void UnsubscribeToTopic(string topicName)
    {
        AndroidJavaClass firebaseMessagingClz = new AndroidJavaClass("com.google.firebase.messaging.FirebaseMessaging");
        AndroidJavaObject firebaseMessagingObj = firebaseMessagingClz.CallStatic<AndroidJavaObject>("getInstance");
        firebaseMessagingObj.Call("unsubscribeFromTopic", topicName);
    }

    public static void TogglePushNotificationStatus(bool isEnabled)
    {
        AndroidJavaClass nativeNotificationClz = new AndroidJavaClass("net.caldeza.games.unity.plugins.pushnotification.NativeNotification");
        if (nativeNotificationClz != null)
        {
            // The flag goes straight to the plugin's static receiver switch.
            nativeNotificationClz.CallStatic("SetNotificationReceiverStatus", isEnabled);
        }
    }
}
