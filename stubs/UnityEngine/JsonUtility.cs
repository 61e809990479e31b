// Stand-in for Unity's UnityEngine.JsonUtility: maps a JSON object onto the serializable fields
// (public, or [SerializeField] private; not static/readonly/[NonSerialized]) of a class or struct,
// with nested [Serializable] classes, generic ones, List<T> and arrays. A field whose JSON value does
// not fit its type keeps its value, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// FromJson builds the target with its parameterless constructor when it has one, or as an
	/// uninitialized object otherwise, then parses the text leniently, skipping comments and
	/// accepting trailing commas. Fill copies each matching property through Convert, which
	/// recurses into nested objects and arrays. Complete then replaces null array, List and class
	/// fields with empty instances, recursing at most eight levels deep. The serializable field
	/// list for each type is built once under a lock and cached, base-class fields first.
	/// </summary>
	public static class JsonUtility
	{
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (type == null) throw new ArgumentNullException("type");
			if (type.IsAbstract || typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			object obj = New(type);
			Overwrite(json, obj);
			return obj;
		}

		static void Overwrite(string json, object obj)
		{
			JsonDocument doc;
			try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
			using (doc)
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
				Fill(doc.RootElement, obj);
			}
		}

		static object New(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		internal static FieldInfo[] SerializedFields(Type type)
		{
			lock (s_Fields)
			{
				FieldInfo[] r;
				if (s_Fields.TryGetValue(type, out r)) return r;
				List<Type> chain = new List<Type>();
				for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) chain.Insert(0, t);
				List<FieldInfo> list = new List<FieldInfo>();
				foreach (Type t in chain)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
						if (!Supported(f.FieldType)) continue;
						list.Add(f);
					}
				r = list.ToArray();
				s_Fields[type] = r;
				return r;
			}
		}

		static bool Supported(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Quaternion) || t == typeof(Color) || t == typeof(Color32) || t == typeof(Rect)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && ElementSupported(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return ElementSupported(t.GetGenericArguments()[0]);
			if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsGenericType && !t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}
		static bool ElementSupported(Type e)
		{
			if (e.IsArray || (e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>))) return false;
			return Supported(e);
		}

		static void Fill(JsonElement obj, object target)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				JsonElement v;
				if (!obj.TryGetProperty(f.Name, out v)) continue;
				object cur = f.GetValue(target);
				bool ok;
				object val = Convert(v, f.FieldType, cur, out ok);
				if (ok) f.SetValue(target, val);
			}
			Complete(target, 0);
		}

		static void Complete(object target, int depth)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				Type t = f.FieldType;
				if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
				else if (!t.IsValueType && t != typeof(string))
				{
					object o = New(t);
					Complete(o, depth + 1);
					f.SetValue(target, o);
				}
			}
		}

		static object Convert(JsonElement v, Type t, object current, out bool ok)
		{
			ok = true;
			switch (v.ValueKind)
			{
				case JsonValueKind.Null:
					ok = false; return null;
				case JsonValueKind.String:
					if (t == typeof(string)) return v.GetString();
					if (t == typeof(char)) { string s = v.GetString(); if (s.Length == 1) return s[0]; }
					break;
				case JsonValueKind.True:
				case JsonValueKind.False:
					if (t == typeof(bool)) return v.GetBoolean();
					break;
				case JsonValueKind.Number:
					object n = Number(v, t);
					if (n != null) return n;
					break;
				case JsonValueKind.Array:
					if (t.IsArray)
					{
						Type et = t.GetElementType();
						List<object> items = Items(v, et);
						Array a = Array.CreateInstance(et, items.Count);
						for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
						return a;
					}
					if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
					{
						IList l = (IList)Activator.CreateInstance(t);
						foreach (object o in Items(v, t.GetGenericArguments()[0])) l.Add(o);
						return l;
					}
					break;
				case JsonValueKind.Object:
					if (!t.IsPrimitive && !t.IsEnum && t != typeof(string) && !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
					{
						object o = current != null && !t.IsValueType ? current : New(t);
						if (t.IsValueType) o = current ?? New(t);
						FillStruct(v, ref o);
						return o;
					}
					break;
			}
			ok = false;
			return null;
		}

		static void FillStruct(JsonElement v, ref object boxed)
		{
			Type t = boxed.GetType();
			if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Quaternion) || t == typeof(Color) || t == typeof(Color32) || t == typeof(Rect))
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					string n = f.Name.StartsWith("m_") ? f.Name.Substring(2).ToLowerInvariant() : f.Name;
					if (n == "w" && t == typeof(Rect)) n = "width";
					if (n == "h" && t == typeof(Rect)) n = "height";
					JsonElement e; bool ok;
					if (!v.TryGetProperty(n, out e)) continue;
					object val = Convert(e, f.FieldType, null, out ok);
					if (ok) f.SetValue(boxed, val);
				}
				return;
			}
			Fill(v, boxed);
		}

		static List<object> Items(JsonElement arr, Type et)
		{
			List<object> list = new List<object>();
			foreach (JsonElement e in arr.EnumerateArray())
			{
				bool ok;
				object o = Convert(e, et, null, out ok);
				if (!ok) o = et == typeof(string) ? "" : (Supported(et) && !et.IsPrimitive && !et.IsEnum) ? New(et) : (et.IsValueType ? Activator.CreateInstance(et) : null);
				list.Add(o);
			}
			return list;
		}

		static object Number(JsonElement v, Type t)
		{
			Type u = t.IsEnum ? Enum.GetUnderlyingType(t) : t;
			double d;
			if (!v.TryGetDouble(out d)) return null;
			object r = null;
			if (u == typeof(float)) r = (float)d;
			else if (u == typeof(double)) r = d;
			else if (u == typeof(decimal)) { decimal m; if (v.TryGetDecimal(out m)) r = m; }
			else if (u == typeof(int)) { int x; if (v.TryGetInt32(out x)) r = x; }
			else if (u == typeof(long)) { long x; if (v.TryGetInt64(out x)) r = x; }
			else if (u == typeof(short)) { short x; if (v.TryGetInt16(out x)) r = x; }
			else if (u == typeof(byte)) { byte x; if (v.TryGetByte(out x)) r = x; }
			else if (u == typeof(sbyte)) { sbyte x; if (v.TryGetSByte(out x)) r = x; }
			else if (u == typeof(uint)) { uint x; if (v.TryGetUInt32(out x)) r = x; }
			else if (u == typeof(ulong)) { ulong x; if (v.TryGetUInt64(out x)) r = x; }
			else if (u == typeof(ushort)) { ushort x; if (v.TryGetUInt16(out x)) r = x; }
			if (r != null && t.IsEnum) r = Enum.ToObject(t, r);
			return r;
		}
	}
}
