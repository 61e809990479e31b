/*
 * Looks up display texts by key from one text asset in Resources. The asset is parsed on the first
 * lookup and kept for the rest of the session. The constants are the key strings that callers pass
 * to LoadKey.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MyClasses
{
	/// <summary>
	/// Texts by key from Resources/Localization/strings_en ("KEY=text" lines, "\n" for a line
	/// break, "#" for a comment). An unknown key is returned as it is, so a server message that is
	/// not a key still shows.
	/// </summary>
	public static class MyLocalizationManager
	{
		public const string DIALOG_BUTTON_OK = "_DIALOG_BUTTON_OK";
		public const string DIALOG_BUTTON_CANCEL = "_DIALOG_BUTTON_CANCEL";
		public const string DIALOG_BUTTON_YES = "_DIALOG_BUTTON_YES";
		public const string DIALOG_BUTTON_NO = "_DIALOG_BUTTON_NO";
		public const string DIALOG_BUTTON_RESUME = "_DIALOG_BUTTON_RESUME";
		public const string DIALOG_BUTTON_START_OVER = "_DIALOG_BUTTON_START_OVER";
		public const string DIALOG_TITLE_CONNECTION_DETECTED = "_DIALOG_TITLE_CONNECTION_DETECTED";
		public const string DIALOG_CONTENT_CONNECTION_DETECTED = "_DIALOG_CONTENT_CONNECTION_DETECTED";
		public const string DIALOG_TITLE_EXIT_GAME = "_DIALOG_TITLE_EXIT_GAME";
		public const string DIALOG_CONTENT_EXIT_GAME = "_DIALOG_CONTENT_EXIT_GAME";
		public const string DIALOG_TITLE_HAVE_LOCAL_SAVE_NO_INTERNET = "_DIALOG_TITLE_HAVE_LOCAL_SAVE_NO_INTERNET";
		public const string DIALOG_CONTENT_HAVE_LOCAL_SAVE_NO_INTERNET = "_DIALOG_CONTENT_HAVE_LOCAL_SAVE_NO_INTERNET";
		public const string IAP_ERROR_TITLE = "_IAP_ERROR_TITLE";
		public const string IAP_ERROR_CONTENT = "_IAP_ERROR_CONTENT";
		public const string DIALOG_PURCHASE_NO_ADS_PROCESSING = "_DIALOG_PURCHASE_NO_ADS_PROCESSING";
		public const string DIALOG_TITLE_PURCHASE_NO_ADS_SUCCESS = "_DIALOG_TITLE_PURCHASE_NO_ADS_SUCCESS";
		public const string DIALOG_CONTENT_PURCHASE_NO_ADS_SUCCESS = "_DIALOG_CONTENT_PURCHASE_NO_ADS_SUCCESS";
		public const string DIALOG_TITLE_PURCHASE_NO_ADS_ERROR = "_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR";
		public const string DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_ALREADY_OWNED = "_DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_ALREADY_OWNED";
		public const string DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_CANT_BUY = "_DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_CANT_BUY";
		public const string DIALOG_CONTENT_REMOVE_ADS_ALL_GAME = "_DIALOG_CONTENT_REMOVE_ADS_ALL_GAME";
		public const string DIALOG_CONTENT_REMOVE_ADS_THIS_GAME = "_DIALOG_CONTENT_REMOVE_ADS_THIS_GAME";
		public const string REMOVE_ADS_TITLE = "_REMOVE_ADS_TITLE";
		public const string DIALOG_TITLE_UPDATE_USER_ERROR_ALREADY_USE = "_DIALOG_TITLE_UPDATE_USER_ERROR_ALREADY_USE";
		public const string DIALOG_CONTENT_UPDATE_USER_ERROR_ALREADY_USE = "_DIALOG_CONTENT_UPDATE_USER_ERROR_ALREADY_USE";
		public const string DIALOG_TITLE_RESTORE_PURCHASE_ERROR = "_DIALOG_TITLE_RESTORE_PURCHASE_ERROR";
		public const string DIALOG_CONTENT_RESTORE_PURCHASE_ERROR = "_DIALOG_CONTENT_RESTORE_PURCHASE_ERROR";

		/// <summary>
		/// The path is relative to a Resources folder and has no file extension, as Resources.Load
		/// expects.
		/// </summary>
		private const string STRINGS_PATH = "Localization/strings_en";

		private static Dictionary<string, string> texts;

		/// <summary>
		/// A null key gives an empty string. Any other key that is not in the table comes back as
		/// it was passed.
		/// </summary>
		public static string LoadKey(string key)
		{
			if (key == null)
			{
				return string.Empty;
			}
			if (texts == null)
			{
				// The table is loaded once; when the asset is missing, the empty table is kept, so
				// every lookup returns its key.
				texts = Load();
			}
			string text;
			if (texts.TryGetValue(key, out text))
			{
				return text;
			}
			return key;
		}

		private static Dictionary<string, string> Load()
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			TextAsset asset = Resources.Load<TextAsset>(STRINGS_PATH);
			if (asset == null)
			{
				Debug.LogError("MyLocalizationManager: missing Resources/" + STRINGS_PATH);
				return result;
			}
			foreach (string rawLine in asset.text.Split('\n'))
			{
				// Trimming a trailing carriage return lets files with Windows line endings parse
				// the same way.
				string line = rawLine.TrimEnd('\r');
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				int pos = line.IndexOf('=');
				// A position of -1 means the line has no '=', and 0 means its key would be empty;
				// both lines are skipped.
				if (pos <= 0)
				{
					continue;
				}
				// Only the first '=' splits the line, so "A=b=c" maps A to "b=c". The key is
				// trimmed but the value is not, the two-character sequence backslash-n becomes a
				// line break, and a later line with the same key overwrites an earlier one.
				result[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Replace("\\n", "\n");
			}
			return result;
		}
	}
}
