// Stand-in for Zenject (Extenject): the [Inject] attribute and a small container that GameCore's
// components are bound into and that fills [Inject] members of each scene object before its Awake,
// as a scene context does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Zenject
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
	public class InjectAttribute : Attribute
	{
	}

	public static class StubContainer
	{
		private static readonly Dictionary<Type, object> bindings = new Dictionary<Type, object>();

		public static void Install()
		{
			UnityEngine.EngineHost.BeforeAwake -= OnBeforeAwake;
			UnityEngine.EngineHost.BeforeAwake += OnBeforeAwake;
		}

		private static void OnBeforeAwake(UnityEngine.MonoBehaviour mb)
		{
			Inject(mb);
		}

		public static void Bind(object instance)
		{
			if (instance == null) throw new ArgumentNullException("instance");
			for (Type t = instance.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				if (IsEngineType(t)) break;
				bindings[t] = instance;
			}
			foreach (Type i in instance.GetType().GetInterfaces())
			{
				if (!IsEngineType(i)) bindings[i] = instance;
			}
		}

		private static bool IsEngineType(Type t)
		{
			string ns = t.Namespace ?? "";
			return ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || ns == "System" || ns.StartsWith("System.");
		}

		public static object Resolve(Type type)
		{
			object instance;
			if (bindings.TryGetValue(type, out instance))
			{
				UnityEngine.Object uo = instance as UnityEngine.Object;
				if (!(uo is null) && uo == null) return null;
				return instance;
			}
			return null;
		}

		public static void Inject(object target)
		{
			if (target == null) return;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(flags))
				{
					if (!f.IsDefined(typeof(InjectAttribute), false)) continue;
					// An unbound type leaves a field as it is and gives a method a null argument;
					// Zenject throws for a required [Inject] it cannot resolve.
					object value = Resolve(f.FieldType);
					if (value != null) f.SetValue(target, value);
				}
				foreach (PropertyInfo p in t.GetProperties(flags))
				{
					if (!p.IsDefined(typeof(InjectAttribute), false) || p.GetSetMethod(true) == null) continue;
					object value = Resolve(p.PropertyType);
					if (value != null) p.SetValue(target, value);
				}
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					if (!m.IsDefined(typeof(InjectAttribute), false)) continue;
					ParameterInfo[] ps = m.GetParameters();
					object[] args = new object[ps.Length];
					for (int i = 0; i < ps.Length; i++) args[i] = Resolve(ps[i].ParameterType);
					m.Invoke(target, args);
				}
			}
		}

		public static void Clear()
		{
			bindings.Clear();
		}
	}
}
