/*
 * Static wrappers call native Android classes through Java interop. They read the device country
 * and language, check coarse-location permission and show the permission dialog. The two instance
 * methods only log the granted or denied outcome.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CountryDetectorAndroid : MonoBehaviour {
	public static string GetCountryCode()
	{
		// Each call creates a new AndroidJavaClass; nothing is cached between calls.
		AndroidJavaClass regionCollector = new AndroidJavaClass("net.caldeza.regioncollector.DeviceRegionCollector");
		return regionCollector.CallStatic<string>("getDeviceCountry");
	}

    public static string GetLanguage()
    {
        AndroidJavaClass regionCollector = new AndroidJavaClass("net.caldeza.regioncollector.DeviceRegionCollector");
        return regionCollector.CallStatic<string>("getDeviceLanguage");
    }

    /*
     * check if location access permission is granted
     */ 
    public static bool IsCoarseLocationGranted()
    {
        PhoenixDebug.LogError("PERMISSION", "Checking if location access is granted");
        AndroidJavaClass locationAccessGranter = new AndroidJavaClass("net.caldeza.regioncollector.LocationAccessGranter");
        return locationAccessGranter.CallStatic<bool>("IsCoarseLocationPermissionGranted");
    }

    /*
     * Display a permission dialog
     */ 
    public static void ShowRequestLocationDialog()
    {
        PhoenixDebug.LogError("PERMISSION", "Display request location permission dialog");
        AndroidJavaClass locationAccessGranter = new AndroidJavaClass("net.caldeza.regioncollector.LocationAccessGranter");
        // Returns no result, so the user's answer is not reported through this call.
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
