/*
 * Bridges Android permission checks and requests to a native class through Unity's Java interop. A
 * static initialize step looks up that class and the current activity, then caches both in static
 * fields. The static check and request methods run initialize on demand if it has not run yet, and
 * OnEnable runs it too. Results arrive as a string in permissionRequestCallbackInternal, which
 * passes them on to the static PermissionRequestCallback when one is set.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;

public class AndroidPermissionGranter : MonoBehaviour
{
    /// <summary>
    /// Each member's integer value is what gets passed to the native side, so the order of the
    /// members matters.
    /// </summary>
    public enum Permission
    {
        WRITE_EXTERNAL_STORAGE,
        ACCESS_COARSE_LOCATION
    }

    private const string WRITE_EXTERNAL_STORAGE = "WRITE_EXTERNAL_STORAGE";
    private const string ACCESS_COARSE_LOCATION = "ACCESS_COARSE_LOCATION";

    public const string PERMISSION_GRANTED = "PERMISSION_GRANTED";
    public const string PERMISSION_DENIED_NEVER_ASK_AGAIN = "PERMISSION_DENIED_NEVER_ASK_AGAIN";
    public const string PERMISSION_DENIED = "PERMISSION_DENIED";

    private const string NOODLE_PERMISSION_GRANTER = "GameCore(Clone)";

    private static bool initialized = false;
    private static AndroidJavaClass noodlePermissionGranterClass;
    private static AndroidJavaObject activity;

    public static Action<string> PermissionRequestCallback = null;

    public void Awake()
	{
        
	}

    // Use this for initialization
    void OnEnable()
    {
        if (!initialized)
        {
            initialize();
        }
    }

    /// <summary>
    /// The activity comes from UnityPlayer.currentActivity, and grantPermission needs it as its
    /// first argument.
    /// </summary>
    private static void initialize()
    {
        noodlePermissionGranterClass = new AndroidJavaClass("net.caldeza.regioncollector.LocationGranter");
        AndroidJavaClass UnityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = UnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        initialized = true;
    }

    public static bool IsPermissionGranted(AndroidPermissionGranter.Permission permission)
    {
        PhoenixDebug.Log("PERMISSION", "CHECK LOCATION GRANTED STATUS");
        if (noodlePermissionGranterClass == null)
        {
            initialize();
        }
        // The enum is sent as its int value; for example, ACCESS_COARSE_LOCATION is sent as 1.
        return noodlePermissionGranterClass.CallStatic<bool>("isCoarseLocationPermissionGranted", (int)permission);
    }

    public static void GrantPermission(AndroidPermissionGranter.Permission permission)
    {
        PhoenixDebug.LogError("PERMISSION", "ASKING - " + permission.ToString());
        if (!initialized)
        {
            initialize();
        }
        noodlePermissionGranterClass.CallStatic("grantPermission", activity, (int)permission);
    }

    // Call back
    void permissionRequestCallbackInternal(string message)
    {
        // This does nothing when no handler is set, and a handler assigned later does not receive
        // earlier messages.
        if (PermissionRequestCallback != null)
        {
            PermissionRequestCallback(message);
        }
    }
}
