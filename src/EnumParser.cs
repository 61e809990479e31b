using System;
using System.Collections.Generic;

public class EnumParser
{
	public static Dictionary<string, object> EnumDB = new Dictionary<string, object>();

	public static object ConvertToEnum(Type enumType, string key)
	{
		// The cache key is the type name plus the lowercased key, and the name is matched in any
		// case; Enum.Parse throws on unknown names and caches nothing.
		string dbKey = enumType.Name + "." + key.ToLower();
		if (EnumDB.ContainsKey(dbKey))
		{
			return EnumDB[dbKey];
		}
		EnumDB[dbKey] = Enum.Parse(enumType, key, true);
		return EnumDB[dbKey];
	}
}
