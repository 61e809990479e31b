/*
 * Turns a user's age into three stored feature switches, for social networks, push notifications
 * and ads, each kept in PlayerPrefs as 1 or 0 under its own key. IsValidAge checks the age against
 * a range and, when it passes, hands it to SetUserPolicyByAge. That method compares the age with
 * each feature threshold and writes the results through the static properties.
 */
using UnityEngine;

public class AgeGatePolicy 
{
	/// <summary>
	/// Ages below this lower bound, like those above MAX_AGE, are rejected in IsValidAge.
	/// </summary>
	public static int REQUIRED_AGE					= 4;
	public static int MAX_AGE						= 200;
	public static int RESTRICTED_AGE				= 13;
	
	/// <summary>
	/// Each threshold is compared with &gt;=, so with a value of 13 an age of 13 turns the feature
	/// on and an age of 12 turns it off.
	/// </summary>
	public static int ADS_AGE						= 13;
	public static int PUSHNOTIFICATIONS_AGE			= 13;
	public static int SOCIALNETWORKS_AGE			= 13;
	public static int STANDARD_AGE					= 13;
	public static int EMAIL_COLLECTION_AGE			= 13;

	/// <summary>
	/// These strings are the PlayerPrefs key names, so changing one loses any value already stored
	/// under it.
	/// </summary>
	public static string key_pushnotifications_available	= "key_pushnotifications_available";
	public static string key_socialnetworks_available		= "key_socialnetworks_available";
	public static string key_ads_available					= "key_ads_available";

	public static bool IsSocialNetworksAvailable {
		get
		{
			return PlayerPrefs.GetInt(key_socialnetworks_available, 0) > 0;
		} 
		set
		{
			PlayerPrefs.SetInt(key_socialnetworks_available, (value ? 1 : 0));
		}
	}

	public static bool IsPushNotificationsAvailable {
		get
		{
			return PlayerPrefs.GetInt(key_pushnotifications_available, 0) > 0;
		} 
		set
		{
			PlayerPrefs.SetInt(key_pushnotifications_available, (value ? 1 : 0));
		}
	}

	public static bool IsAdsAvailable {
		get
		{
			// Ads default to on when the key was never written, while the other two flags default
			// to off.
			return PlayerPrefs.GetInt(key_ads_available, 1) > 0;
		} 
		set
		{
			PlayerPrefs.SetInt(key_ads_available, (value ? 1 : 0));
		}
	}

	public AgeGatePolicy()
	{

	}

	void Awake () 
	{
		PUSHNOTIFICATIONS_AGE	= RESTRICTED_AGE;
		SOCIALNETWORKS_AGE		= RESTRICTED_AGE;
		STANDARD_AGE			= RESTRICTED_AGE;
		EMAIL_COLLECTION_AGE	= RESTRICTED_AGE;
	}

	/// <summary>
	/// Any age from REQUIRED_AGE to MAX_AGE is accepted and immediately written to PlayerPrefs as a
	/// side effect.
	/// </summary>
	public static bool IsValidAge(int age)
	{
		if (age > MAX_AGE || age < REQUIRED_AGE)
		{
			return false;
		}

		SetUserPolicyByAge(age);
		return true;
	}

	/// <summary>
	/// Example: age 10 stores all three flags as 0, and age 13 or above stores all three as 1,
	/// given the thresholds as initialised.
	/// </summary>
	public static void SetUserPolicyByAge(int age)
	{
		PhoenixDebug.Log("AGEGATE", "PROCESSING USER AGE = " + age);

		// -1 turns every feature on without comparing against any threshold.
		if (age == -1)
		{	
			IsSocialNetworksAvailable = true;
			IsAdsAvailable = true;	
			IsPushNotificationsAvailable = true;
			
			return;
		} 
		else
		{
			if(age >= SOCIALNETWORKS_AGE)
				IsSocialNetworksAvailable = true;
			else
				IsSocialNetworksAvailable = false;

			PhoenixDebug.Log("AGEGATE", "SOCIAL NETWORK: " + IsSocialNetworksAvailable);

			if (age >= ADS_AGE)
				IsAdsAvailable = true;
			else
				IsAdsAvailable = false;

			PhoenixDebug.Log("AGEGATE", "ADS: " + IsAdsAvailable);

			IsPushNotificationsAvailable = age >= PUSHNOTIFICATIONS_AGE;
		}
	}
}
