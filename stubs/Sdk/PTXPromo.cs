// Stand-in for the maker's PTXPromo cross-promotion plug-in: the full-screen placement (closed;
// nothing is drawn) and PTXPromoDataParser, typed reads of the parsed RouterMeta JSON that
// fall back to the defaults given when a key is missing or of another type.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class PTXPromo
{
	public static PTXPromoPlacement m_fullScreenPlacement;
}

public class PTXPromoPlacement
{
	public string Name { get; private set; }
	public bool IsShowing { get; private set; }

	public void CloseButtonClicked()
	{
		if (!IsShowing) return;
		Debug.Log("PTXPromo: close " + Name);
		IsShowing = false;
	}
}

public static class PTXPromoDataParser
{
	private static object Get(Dictionary<string, object> dic, string key)
	{
		object v;
		return dic != null && key != null && dic.TryGetValue(key, out v) ? v : null;
	}

	public static Dictionary<string, object> GetPropertyAsDic(Dictionary<string, object> dic, string key)
	{
		return Get(dic, key) as Dictionary<string, object>;
	}

	public static List<object> GetPropertyAsObjList(Dictionary<string, object> dic, string key)
	{
		return Get(dic, key) as List<object> ?? new List<object>();
	}

	public static string GetPropertyAsString(Dictionary<string, object> dic, string key, string defaultValue = "")
	{
		object v = Get(dic, key);
		if (v == null) return defaultValue;
		if (v is double) return ((double)v).ToString(CultureInfo.InvariantCulture);
		if (v is bool) return (bool)v ? "true" : "false";
		return v.ToString();
	}

	public static bool GetPropertyAsBool(Dictionary<string, object> dic, string key, bool defaultValue)
	{
		object v = Get(dic, key);
		if (v is bool) return (bool)v;
		if (v is long) return (long)v != 0;
		if (v is string)
		{
			string s = ((string)v).Trim();
			bool b;
			if (bool.TryParse(s, out b)) return b;
			if (s == "1") return true;
			if (s == "0") return false;
		}
		return defaultValue;
	}

	public static int GetPropertyAsInt(Dictionary<string, object> dic, string key, int defaultValue)
	{
		object v = Get(dic, key);
		if (v is long && (long)v >= int.MinValue && (long)v <= int.MaxValue) return (int)(long)v;
		if (v is double && !double.IsNaN((double)v) && Math.Abs((double)v) <= int.MaxValue) return (int)(double)v;
		int i;
		if (v is string && int.TryParse(((string)v).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
		return defaultValue;
	}

}
