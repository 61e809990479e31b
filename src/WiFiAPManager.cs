/*
 * Asks Android's Wi-Fi service, through the current Unity activity, whether the hotspot is
 * enabled, and returns false on an exception from that service call.
 */
using UnityEngine;

public class WiFiAPManager : MonoBehaviour {

    public static bool IsWiFiAPEnabled()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            // Only the service lookup and call are inside the try; the activity lookup above is
            // not.
            try
            {
                using (AndroidJavaObject wifiManager = currentActivity.Call<AndroidJavaObject>("getSystemService", "wifi"))
                {
                    return wifiManager.Call<bool>("isWifiApEnabled");
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        
        //default will return
        return false;
    }


}
