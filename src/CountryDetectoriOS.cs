/*
 * A stub country lookup that returns an empty string on every call.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CountryDetectoriOS : MonoBehaviour {
	
	public static string GetCountryCode()
	{
		return string.Empty;
	}
}
