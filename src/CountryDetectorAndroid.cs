using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Static wrappers around Java helper classes; they work only on Android, where AndroidJavaClass is
/// backed.
/// </summary>
public class CountryDetectorAndroid : MonoBehaviour {
	public static string GetCountryCode()
	{
		string countryCode = string.Empty;   	  
		AndroidJavaClass activity = new AndroidJavaClass("net.caldeza.regioncollector.DeviceRegionCollector");
		// The value returned is whatever the Java getter gives, unchecked; it may be empty or
		// null.
		countryCode = activity.CallStatic<string>("getDeviceCountry");
		return countryCode;
	}

    public static string GetLanguage()
    {
        string localeCode = string.Empty;
        AndroidJavaClass activity = new AndroidJavaClass("net.caldeza.regioncollector.DeviceRegionCollector");
        localeCode = activity.CallStatic<string>("getDeviceLanguage");
        return localeCode;
    }

    /*
     * check if location access permission is granted
     */ 
    public static bool IsCoarseLocationGranted()
    {
        bool isGranted = true;
        PhoenixDebug.LogError("PERMISSION", "Checking if location access is granted");
        AndroidJavaClass locationAccessGranter = new AndroidJavaClass("net.caldeza.regioncollector.LocationAccessGranter");
        // The default of true is always overwritten by the Java result.
        isGranted = locationAccessGranter.CallStatic<bool>("IsCoarseLocationPermissionGranted");
        return isGranted;
    }

    /*
     * Display a permission dialog
     */ 
    public static void ShowRequestLocationDialog()
    {
        PhoenixDebug.LogError("PERMISSION", "Display request location permission dialog");
        AndroidJavaClass locationAccessGranter = new AndroidJavaClass("net.caldeza.regioncollector.LocationAccessGranter");
        locationAccessGranter.CallStatic("DisplayRequestPermissionDialog");
    }

    /*
     * Call Back when app gets location permission
     */ 
    public void OnLocationPermissionGranted()
    {
        PhoenixDebug.LogError("PERMISSION", "Location permission granted");
    }

    /*
     * Call Back when location permission is denied
     */
    public void OnLocationPermissionDenied()
    {
        PhoenixDebug.LogError("PERMISSION", "Location permission denied");
    }
}
