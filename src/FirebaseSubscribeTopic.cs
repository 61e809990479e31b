/*
 * Keeps the device on one Firebase topic in each of three categories: age bracket, payer status
 * and app version with platform. The current topic of each category is remembered in PlayerPrefs.
 * Each Subscribe method returns early when notifications are not allowed and works out the wanted
 * topic. Only if that differs from the stored one does it unsubscribe the old topic, subscribe the
 * new one and store it. Repeat calls with unchanged state make no Firebase calls.
 */
using UnityEngine;

/// <summary>
/// Class help to subscribe Firebase topics for age, payer status and app version
/// </summary>
public class FirebaseSubscribeTopic
{
    /// <summary>
    /// PlayerPrefs keys under which the last subscribed topic of each category persists across
    /// sessions.
    /// </summary>
    private const string subscribe_age = "subscribe_age";
    private const string subscribe_user_pays = "subscribe_user_pays";
    private const string subscribe_app_version = "subscribe_app_version";

    /// <summary>
    /// An empty string means no topic of this category has been subscribed yet.
    /// </summary>
    private static string SubscribedAgeTopic
    {
        get
        {
            return PlayerPrefs.GetString(subscribe_age, string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(subscribe_age, value);
        }
    }

    private static string SubscribedUserPaysTopic
    {
        get
        {
            return PlayerPrefs.GetString(subscribe_user_pays, string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(subscribe_user_pays, value);
        }
    }

    private static string SubscribedAppVersionTopic
    {
        get
        {
            return PlayerPrefs.GetString(subscribe_app_version, string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(subscribe_app_version, value);
        }
    }

    public static void SubscribeAge(int age)
    {
        if (!NofiticationPermission.AllowNotification)
        {
            return;
        }
        // Ages below AgeGatePolicy.STANDARD_AGE map to Under_13; an age equal to it or above maps
        // to Equal_Or_Greater_Than_13.
        string subscribedTopic = age < AgeGatePolicy.STANDARD_AGE ? EnumCollection.SubscribedTopic.Under_13.ToString()
            : EnumCollection.SubscribedTopic.Equal_Or_Greater_Than_13.ToString();
        if (!SubscribedAgeTopic.Equals(subscribedTopic))
        {
            // On the first subscription nothing is stored, so the unsubscribe is skipped.
            if (!string.IsNullOrEmpty(SubscribedAgeTopic))
            {
                FirebaseNotifications.UnsubscribeToTopic(SubscribedAgeTopic);
            }
            FirebaseNotifications.SubscribeToTopic(subscribedTopic);
            // The stored topic is updated only after the subscribe call, so the next comparison
            // sees the new topic.
            SubscribedAgeTopic = subscribedTopic;
        }
    }

    public static void SubscribeUserPays()
    {
        if (!NofiticationPermission.AllowNotification)
        {
            return;
        }
        // Payer status comes from whether the current game index has the no-ads version.
        string subscribedTopic = AccountManager.Instance.IsNoAdsVersion(GameConfigs.indexGame) ? EnumCollection.SubscribedTopic.Payers.ToString()
            : EnumCollection.SubscribedTopic.Non_Payers.ToString();

        if (!SubscribedUserPaysTopic.Equals(subscribedTopic))
        {
            if (!string.IsNullOrEmpty(SubscribedUserPaysTopic))
            {
                FirebaseNotifications.UnsubscribeToTopic(SubscribedUserPaysTopic);
            }
            FirebaseNotifications.SubscribeToTopic(subscribedTopic);
            SubscribedUserPaysTopic = subscribedTopic;
        }
    }

    public static void SubscribeAppVersion()
    {
        if (!NofiticationPermission.AllowNotification)
        {
            return;
        }
        // Platforms other than Android and iPhone leave this empty, giving a topic such as
        // "App_Version__1.2" with a doubled underscore.
        string platform = string.Empty;

        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                platform = "Android";
                break;
            case RuntimePlatform.IPhonePlayer:
                platform = "Ios";
                break;
        }

        // For example, Android with build version "1.2" gives "App_Version_Android_1.2".
        string subscribedTopic = EnumCollection.SubscribedTopic.App_Version.ToString() + "_" + platform + "_" + GetBuildVersion();

        if (!SubscribedAppVersionTopic.Equals(subscribedTopic))
        {
            if (!string.IsNullOrEmpty(SubscribedAppVersionTopic))
            {
                FirebaseNotifications.UnsubscribeToTopic(SubscribedAppVersionTopic);
            }
            FirebaseNotifications.SubscribeToTopic(subscribedTopic);
            SubscribedAppVersionTopic = subscribedTopic;
        }
    }

    // Read build version from txt file
    private static string GetBuildVersion()
    {
        // The first line of the resource must have the form key=value; the text after the first
        // '=' is returned, and only up to a second '=' if one follows. A missing resource yields
        // an empty string.
        TextAsset build_version = Resources.Load("Configs/build_version") as TextAsset;
        if (build_version != null)
        {
            var lines = build_version.text.Split('\n');
            var keyAndValue = lines[0].Split('=');

            return keyAndValue[1];
        }
        else
        {
            return string.Empty;
        }
    }
}
