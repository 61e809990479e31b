// Stand-in for MiniJSON and its two renamed copies (PTXPMiniJSON, MoPubInternal.ThirdParty.MiniJSON):
// one JSON reader/writer on System.Text.Json. Objects are Dictionary<string, object>, arrays
// List<object>, numbers long (integers) or double, then string, bool and null. Bad JSON gives null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				{
					return Read(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Read(p.Value);
					return d;
				case JsonValueKind.Array:
					List<object> l = new List<object>();
					foreach (JsonElement x in e.EnumerateArray()) l.Add(Read(x));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long n;
					if (e.TryGetInt64(out n)) return n;
					return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(w, obj);
				}
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		private static void Write(Utf8JsonWriter w, object v)
		{
			if (v == null) { w.WriteNullValue(); return; }
			if (v is string) { w.WriteStringValue((string)v); return; }
			if (v is bool) { w.WriteBooleanValue((bool)v); return; }
			if (v is char) { w.WriteStringValue(v.ToString()); return; }
			if (v is IDictionary)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry kv in (IDictionary)v)
				{
					w.WritePropertyName(kv.Key.ToString());
					Write(w, kv.Value);
				}
				w.WriteEndObject();
				return;
			}
			// Any IEnumerable becomes an array here, whereas MiniJSON treats only an IList that
			// way and writes other sequences as their ToString text.
			if (v is IEnumerable)
			{
				w.WriteStartArray();
				foreach (object x in (IEnumerable)v) Write(w, x);
				w.WriteEndArray();
				return;
			}
			if (v is float || v is double || v is decimal)
			{
				double d = Convert.ToDouble(v, CultureInfo.InvariantCulture);
				// NaN and infinities become null here, whereas MiniJSON appends their "R" text
				// instead.
				if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteNullValue();
				else w.WriteRawValue(v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture));
				return;
			}
			if (v is sbyte || v is byte || v is short || v is ushort || v is int || v is uint || v is long || v is ulong)
			{
				w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture));
				return;
			}
			w.WriteStringValue(v.ToString());
		}
	}
}

namespace PTXPMiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json) { return MiniJSON.Json.Deserialize(json); }
	}
}

namespace MoPubInternal.ThirdParty.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json) { return global::MiniJSON.Json.Deserialize(json); }
	}
}
