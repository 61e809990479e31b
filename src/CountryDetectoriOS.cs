using UnityEngine;
using UnityEngine.SceneManagement;

public class CountryDetectoriOS : MonoBehaviour {
	
	public static string GetCountryCode()
	{
		string countryCode = string.Empty;   	  
		// Always empty, so callers must handle an unknown country.
		return countryCode;
	}
}
