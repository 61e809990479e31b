// Stand-in for Unity's UnityEngine.Object: name, Instantiate (deep clone of a GameObject tree with
// references remapped into the clone), Destroy (end of frame), DestroyImmediate, DontDestroyOnLoad,
// FindObjectOfType, and the "destroyed object == null" comparison that Unity scripts rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		internal readonly int instanceId = System.Threading.Interlocked.Increment(ref s_NextId);
		internal bool isDestroyed;
		string m_Name = "";

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}
		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && (object)o == null) return false;
			return this == o;
		}
		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

		internal static bool IsNull(Object o) { return (object)o == null || o.isDestroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineHost.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored here. Unity refuses to destroy an asset unless it is
		/// true, while this stub hands any live object to EngineHost.DestroyNow either way.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			EngineHost.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go == null) return;
			if (go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.dontDestroyOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T), false); }
		public static Object FindObjectOfType(Type type, bool includeInactive)
		{
			foreach (Object o in EngineHost.FindAll(type, includeInactive)) return o;
			return null;
		}

		static readonly object Skip = new object();

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (src == null)
			{
				Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, typeof(object), map);
				typeof(Object).GetField("instanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, System.Threading.Interlocked.Increment(ref s_NextId));
				copy.isDestroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			EngineHost.BeginDefer();
			GameObject clone;
			try
			{
				List<KeyValuePair<Component, Component>> comps = new List<KeyValuePair<Component, Component>>();
				clone = CloneTree(src, map, comps);
				foreach (KeyValuePair<Component, Component> p in comps)
				{
					CopyFields(p.Key, p.Value, typeof(Component), map);
					if (p.Key is Behaviour) ((Behaviour)p.Value).enabledFlag = ((Behaviour)p.Key).enabledFlag;
				}
				clone.name = src.name + "(Clone)";
				if (parent != null) clone.transform.SetParent(parent, worldStays);
				if (pos.HasValue) clone.transform.position = pos.Value;
				if (rot.HasValue) clone.transform.rotation = rot.Value;
			}
			finally { EngineHost.EndDefer(); }
			return original is GameObject ? clone : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> comps)
		{
			GameObject g = new GameObject(src.name);
			g.activeSelfFlag = src.activeSelfFlag;
			g.tagValue = src.tagValue;
			map[src] = g;
			map[src.transform] = g.transform;
			g.rectTransform.CopyLocalFrom(src.rectTransform);
			foreach (Component c in src.components)
			{
				if (c is Transform || c.isDestroyed) continue;
				Component nc = g.CreateComponent(c.GetType());
				map[c] = nc;
				comps.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (Transform child in src.transform.children.ToArray())
			{
				GameObject cc = CloneTree(child.gameObject, map, comps);
				cc.transform.AttachTo(g.transform);
			}
			return g;
		}

		static bool IsEngineBase(Type t)
		{
			return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
		}

		/// <summary>
		/// This copies every instance field that is not marked NonSerialized, including private
		/// fields without SerializeField. Unity's Instantiate copies only serialized fields, so a
		/// clone here keeps private runtime state that a Unity clone would leave at its initial
		/// values.
		/// </summary>
		static void CopyFields(object src, object dst, Type stopAt, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != stopAt && !(stopAt != typeof(object) && IsEngineBase(t)); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && stopAt != typeof(object)) continue;
					if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					object v = CopyValue(f.GetValue(src), map);
					if (v != Skip) f.SetValue(dst, v);
				}
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object known;
			if (map.TryGetValue(v, out known)) return known;
			Type t = v.GetType();
			if (v is Object || v is string || t.IsValueType || t.IsPointer) return v;
			if (v is UnityEventBase)
			{
				UnityEventBase e = (UnityEventBase)Activator.CreateInstance(t, true);
				map[v] = e;
				e.CopyListenersFrom((UnityEventBase)v, map);
				return e;
			}
			if (v is Delegate) return Skip; // not serialized: the clone keeps its own (constructor) value
			if (v is Array)
			{
				Array a = (Array)v;
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++)
				{
					object e = CopyValue(a.GetValue(i), map);
					na.SetValue(e == Skip ? a.GetValue(i) : e, i);
				}
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)v;
				IList nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object o in l)
				{
					object e = CopyValue(o, map);
					nl.Add(e == Skip ? o : e);
				}
				return nl;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate))
			{
				object n = RuntimeHelpers.GetUninitializedObject(t);
				map[v] = n;
				CopyFields(v, n, typeof(object), map);
				return n;
			}
			return Skip;
		}

		internal static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map, bool keepOthers)
		{
			Delegate result = null;
			foreach (Delegate part in d.GetInvocationList())
			{
				Delegate np = null;
				object mapped;
				if (part.Target is Object && map.TryGetValue(part.Target, out mapped))
					np = Delegate.CreateDelegate(part.GetType(), mapped, part.Method);
				else if (part.Target is Object || part.Target == null || keepOthers)
					np = part;
				if (np != null) result = Delegate.Combine(result, np);
			}
			return result;
		}
	}

	/// <summary>
	/// Unity's enum also has DontRequireReceiver = 1. Only RequireReceiver exists in this stub.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver = 0 }
}
