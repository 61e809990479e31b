// Stand-in for Unity's UnityEngine.PlayerPrefs: typed key/values kept in memory and in
// "playerprefs.json" under Application.persistentDataPath (read on first use, written by Save and by
// EngineHost.Quit), so values survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Unity's PlayerPrefs also has GetFloat, SetFloat, HasKey and DeleteAll. This stub has none of
	/// them, even though float entries in the file are still read back.
	/// </summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
		static string s_LoadedFrom;
		static readonly object s_Lock = new object();

		static string FilePath { get { return Path.Combine(EngineHost.PersistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (s_LoadedFrom != path)
				{
					s_LoadedFrom = path;
					s_Values.Clear();
					if (File.Exists(path))
					{
						try
						{
							using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
								foreach (JsonProperty p in doc.RootElement.EnumerateObject())
								{
									string type = p.Value[0].GetString();
									JsonElement v = p.Value[1];
									if (type == "int") s_Values[p.Name] = v.GetInt32();
									else if (type == "float") s_Values[p.Name] = v.GetSingle();
									else s_Values[p.Name] = v.GetString();
								}
						}
						catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
					}
				}
				return s_Values;
			}
		}

		static T Get<T>(string key, T defaultValue)
		{
			lock (s_Lock)
			{
				object v;
				return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
			}
		}
		static void Set(string key, object value) { lock (s_Lock) Values[key] = value; }

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static void DeleteKey(string key) { lock (s_Lock) Values.Remove(key); }

		public static void Save()
		{
			lock (s_Lock)
			{
				Dictionary<string, object> values = Values;
				using (MemoryStream ms = new MemoryStream())
				{
					using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
					{
						w.WriteStartObject();
						foreach (KeyValuePair<string, object> kv in values)
						{
							w.WriteStartArray(kv.Key);
							if (kv.Value is int) { w.WriteStringValue("int"); w.WriteNumberValue((int)kv.Value); }
							else if (kv.Value is float) { w.WriteStringValue("float"); w.WriteNumberValue((float)kv.Value); }
							else { w.WriteStringValue("string"); w.WriteStringValue((string)kv.Value); }
							w.WriteEndArray();
						}
						w.WriteEndObject();
					}
					Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
					File.WriteAllBytes(FilePath, ms.ToArray());
				}
			}
		}

		internal static void ResetAll()
		{
			lock (s_Lock)
			{
				s_Values.Clear();
				s_LoadedFrom = FilePath;
				try { if (File.Exists(FilePath)) File.Delete(FilePath); } catch (IOException) { }
			}
		}
	}
}
