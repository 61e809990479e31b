using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MiniJSON;

/// <summary>
/// The game's settings: the build configuration parsed from ConfigString.value, the start-up flags
/// that the splash and the menu wait on, and the values kept in PlayerPrefs between runs.
/// </summary>
public static class GameConfigs
{
	// Build configuration (ConfigString.value)
	public static string gameKey;
	public static string GameCode;
	public static string gameName;
	public static string gameAlias;
	public static string[] romLanguages;
	public static string[] Android_NoAdsItem;
	public static string Android_Subscription;
	public static string android_BundleID;
	public static string xpromo_router;
	public static string[] Android_Banner;
	public static string Android_Fullscreen;
	public static string Android_RewardVideo;
	public static string Android_XPromo;
	public static string FacebookAppImageURL;

	// Index of this game in the per-game arrays (SKUs, purchases, production flags).
	public static int indexGame = 0;
	// Version of the client sent to the multiplayer machine and the lobby.
	public static int GameClientVersion = 1;
	// Seconds of play that one rewind covers.
	public static int rewindDuration = 10;
	public static float scaleFactor = 1f;
	public static string selectedRomName = string.Empty;

	// Start-up flags
	public static int countProcessInit = 0;
	public static bool isInitGameCompleted = false;
	public static bool isLoadedLogo = false;
	public static bool isLoadedCrossPromo = false;
	public static bool isNotCompletedCrossPromo = false;

	private const string KEY_FIRST_LAUNCH = "FirstLaunch";
	private const string KEY_CONSENT_ACCEPTED = "ConsentAccepted";
	private const string KEY_LEGAL_REFERENCE_VERSION = "LegalReferenceVersion";
	private const string KEY_LEGAL_REFERENCE_UPDATED = "LegalReferenceUpdated";
	private const string KEY_COUNTRY_REFERENCE_VERSION = "CountryReferenceVersion";
	private const string KEY_COUNTRY_REFERENCE_UPDATED = "CountryRefenrenceUpdated";
	private const string KEY_ROM_LANGUAGE = "key_rom_language";

	private static bool gdprChecked = false;
	private static bool isInGDPRRegion = true;

	// code, English name, native name
	private static readonly string[,] LANGUAGES = new string[,]
	{
		{ "EN", "English", "English" },
		{ "FR", "French", "Français" },
		{ "DE", "German", "Deutsch" },
		{ "ES", "Spanish", "Español" },
		{ "IT", "Italian", "Italiano" },
		{ "PT", "Portuguese", "Português" },
		{ "NL", "Dutch", "Nederlands" },
		{ "SV", "Swedish", "Svenska" },
		{ "JA", "Japanese", "日本語" },
		{ "JP", "Japanese", "日本語" },
		{ "KO", "Korean", "한국어" },
		{ "ZH", "Chinese", "中文" },
		{ "RU", "Russian", "Русский" },
	};

	static GameConfigs()
	{
		Dictionary<string, object> config = Json.Deserialize(ConfigString.value) as Dictionary<string, object>;
		if (config == null)
		{
			config = new Dictionary<string, object>();
		}
		gameKey = ReadString(config, "gameKey");
		GameCode = ReadString(config, "GameCode");
		gameName = ReadString(config, "gameName");
		gameAlias = ReadString(config, "gameAlias");
		romLanguages = ReadList(config, "selectedRomLanguages");
		Android_NoAdsItem = ReadList(config, "android_NoAds");
		Android_Subscription = ReadString(config, "android_Subscription");
		android_BundleID = ReadString(config, "android_BundleID");
		xpromo_router = ReadString(config, "XPromo_Router");
		Android_Banner = ReadList(config, "Android_Banner");
		Android_Fullscreen = ReadString(config, "Android_Fullscreen");
		Android_RewardVideo = ReadString(config, "Android_RewardVideo");
		Android_XPromo = ReadString(config, "Android_XPromo");
		FacebookAppImageURL = ReadString(config, "FacebookAppImageURL");
	}

	private static string ReadString(Dictionary<string, object> config, string key)
	{
		object value;
		if (config.TryGetValue(key, out value) && value != null)
		{
			return value.ToString();
		}
		return string.Empty;
	}

	// A comma list such as "EN,FR,DE,ES"; empty entries are dropped.
	private static string[] ReadList(Dictionary<string, object> config, string key)
	{
		List<string> items = new List<string>();
		foreach (string item in ReadString(config, key).Split(','))
		{
			string trimmed = item.Trim();
			if (trimmed.Length > 0)
			{
				items.Add(trimmed);
			}
		}
		return items.ToArray();
	}

	/// <summary>
	/// Folder for the files downloaded at start-up (legal index, country regulation, mappings).
	/// </summary>
	public static string SETTING_PATH
	{
		get { return Application.persistentDataPath + "/Settings"; }
	}

	public static bool FirstLaunch
	{
		get { return PlayerPrefs.GetInt(KEY_FIRST_LAUNCH, 1) == 1; }
		set { PlayerPrefs.SetInt(KEY_FIRST_LAUNCH, value ? 1 : 0); PlayerPrefs.Save(); }
	}

	public static bool ConsentAccepted
	{
		get { return PlayerPrefs.GetInt(KEY_CONSENT_ACCEPTED, 0) == 1; }
		set { PlayerPrefs.SetInt(KEY_CONSENT_ACCEPTED, value ? 1 : 0); PlayerPrefs.Save(); }
	}

	public static int LegalReferenceVersion
	{
		get { return PlayerPrefs.GetInt(KEY_LEGAL_REFERENCE_VERSION, 0); }
		set { PlayerPrefs.SetInt(KEY_LEGAL_REFERENCE_VERSION, value); PlayerPrefs.Save(); }
	}

	public static bool LegalReferenceUpdated
	{
		get { return PlayerPrefs.GetInt(KEY_LEGAL_REFERENCE_UPDATED, 0) == 1; }
		set { PlayerPrefs.SetInt(KEY_LEGAL_REFERENCE_UPDATED, value ? 1 : 0); PlayerPrefs.Save(); }
	}

	public static int CountryReferenceVersion
	{
		get { return PlayerPrefs.GetInt(KEY_COUNTRY_REFERENCE_VERSION, 0); }
		set { PlayerPrefs.SetInt(KEY_COUNTRY_REFERENCE_VERSION, value); PlayerPrefs.Save(); }
	}

	public static bool CountryRefenrenceUpdated
	{
		get { return PlayerPrefs.GetInt(KEY_COUNTRY_REFERENCE_UPDATED, 0) == 1; }
		set { PlayerPrefs.SetInt(KEY_COUNTRY_REFERENCE_UPDATED, value ? 1 : 0); PlayerPrefs.Save(); }
	}

	/// <summary>
	/// The selected ROM language code, the same value that MainMenuScene.ChangeRomLanguage writes;
	/// the first language of the build when none is stored.
	/// </summary>
	public static string ROMLanguageCode
	{
		get
		{
			string fallback = romLanguages.Length > 0 ? romLanguages[0] : "EN";
			return PlayerPrefs.GetString(KEY_ROM_LANGUAGE, fallback);
		}
		set { PlayerPrefs.SetString(KEY_ROM_LANGUAGE, value); PlayerPrefs.Save(); }
	}

	/// <summary>
	/// True when the device's country is in the GDPR list of SETTING_PATH/country_regulation.txt.
	/// While that list or the country is unknown the player is treated as in a GDPR region.
	/// </summary>
	public static bool IsInGDPRRegion
	{
		get
		{
			if (!gdprChecked)
			{
				UpdateGDPR();
			}
			return isInGDPRRegion;
		}
	}

	/// <summary>
	/// Recomputes IsInGDPRRegion from the country regulation file, which is JSON of the form
	/// {"GDPR":["AT","BE",...]} (a bare array of codes is read too), and the device's country.
	/// </summary>
	public static void UpdateGDPR()
	{
		gdprChecked = true;
		isInGDPRRegion = true;

		string path = SETTING_PATH + "/country_regulation.txt";
		if (!File.Exists(path))
		{
			PhoenixDebug.Log("GDPR", "UpdateGDPR() - no country regulation file");
			return;
		}

		List<object> countries = null;
		try
		{
			object parsed = Json.Deserialize(File.ReadAllText(path));
			Dictionary<string, object> dict = parsed as Dictionary<string, object>;
			if (dict != null)
			{
				object list;
				if (dict.TryGetValue("GDPR", out list))
				{
					countries = list as List<object>;
				}
			}
			else
			{
				countries = parsed as List<object>;
			}
		}
		catch (Exception e)
		{
			PhoenixDebug.LogError("GDPR", "UpdateGDPR() - bad country regulation file: " + e.Message);
		}
		if (countries == null)
		{
			return;
		}

		string country = null;
		try
		{
			country = CountryDetectorAndroid.GetCountryCode();
		}
		catch (Exception e)
		{
			PhoenixDebug.LogError("GDPR", "UpdateGDPR() - no device country: " + e.Message);
		}
		if (string.IsNullOrEmpty(country))
		{
			return;
		}

		bool found = false;
		foreach (object code in countries)
		{
			if (code != null && string.Equals(code.ToString().Trim(), country.Trim(), StringComparison.OrdinalIgnoreCase))
			{
				found = true;
				break;
			}
		}
		isInGDPRRegion = found;
		PhoenixDebug.Log("GDPR", "UpdateGDPR() - country " + country + " in GDPR region: " + found);
	}

	/// <summary>
	/// Display name of a language code: in that language when native is true, else in English.
	/// An unknown code is returned as it is.
	/// </summary>
	public static string GetLanguage(string code, bool native)
	{
		if (code == null)
		{
			return string.Empty;
		}
		for (int i = 0; i < LANGUAGES.GetLength(0); i++)
		{
			if (string.Equals(LANGUAGES[i, 0], code.Trim(), StringComparison.OrdinalIgnoreCase))
			{
				return native ? LANGUAGES[i, 2] : LANGUAGES[i, 1];
			}
		}
		return code;
	}
}
