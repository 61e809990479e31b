// Stand-in for Unity's JNI bridge (UnityEngine.AndroidJavaObject, AndroidJavaClass,
// AndroidJavaException): calls are dispatched by Java class name to the C# replacements of the Java
// side in stubs/Android (classes marked [JavaClass("java.name")], members named as in Java).
using System;
using System.Collections.Generic;
using System.Reflection;
using AndroidStubs;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject : IDisposable
	{
		internal readonly Type javaType;
		internal readonly object instance;

		public AndroidJavaObject(string className, params object[] args)
		{
			javaType = JavaRuntime.FindClass(className);
			object[] a = JavaRuntime.Unwrap(args);
			foreach (ConstructorInfo c in javaType.GetConstructors())
			{
				if (JavaRuntime.Fits(c.GetParameters(), a))
				{
					instance = c.Invoke(JavaRuntime.Convert(c.GetParameters(), a));
					return;
				}
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no constructor of " + className + " for " + a.Length + " arguments");
		}

		internal AndroidJavaObject(Type javaType, object instance)
		{
			this.javaType = javaType;
			this.instance = instance;
		}

		public void Call(string methodName, params object[] args) { JavaRuntime.Invoke(javaType, instance, methodName, args, false); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return JavaRuntime.To<ReturnType>(JavaRuntime.Invoke(javaType, instance, methodName, args, false)); }
		public void CallStatic(string methodName, params object[] args) { JavaRuntime.Invoke(javaType, null, methodName, args, true); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return JavaRuntime.To<ReturnType>(JavaRuntime.Invoke(javaType, null, methodName, args, true)); }

		public FieldType GetStatic<FieldType>(string fieldName) { return JavaRuntime.To<FieldType>(JavaRuntime.GetField(javaType, null, fieldName, true)); }

		/// <summary>
		/// The body is empty, so disposing releases nothing in this stub, whereas Unity's Dispose
		/// frees the JNI reference that the object holds.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(JavaRuntime.FindClass(className), null) { }
	}
}

namespace AndroidStubs
{
	[AttributeUsage(AttributeTargets.Class)]
	public class JavaClassAttribute : Attribute
	{
		public string Name;
		public JavaClassAttribute(string name) { Name = name; }
	}

	internal static class JavaRuntime
	{
		private static Dictionary<string, Type> classes;

		internal static Type FindClass(string name)
		{
			if (classes == null)
			{
				Dictionary<string, Type> d = new Dictionary<string, Type>();
				foreach (Type t in typeof(JavaRuntime).Assembly.GetTypes())
				{
					JavaClassAttribute a = t.GetCustomAttribute<JavaClassAttribute>();
					if (a != null) d[a.Name] = t;
				}
				classes = d;
			}
			Type type;
			if (name != null && classes.TryGetValue(name.Replace('/', '.'), out type)) return type;
			throw new UnityEngine.AndroidJavaException("java.lang.ClassNotFoundException: " + name);
		}

		internal static string JavaName(Type t)
		{
			JavaClassAttribute a = t.GetCustomAttribute<JavaClassAttribute>();
			return a != null ? a.Name : t.Name;
		}

		internal static object[] Unwrap(object[] args)
		{
			if (args == null) return new object[] { null };
			object[] r = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				UnityEngine.AndroidJavaObject o = args[i] as UnityEngine.AndroidJavaObject;
				r[i] = o != null ? o.instance : args[i];
			}
			return r;
		}

		private static bool IsNumber(Type t)
		{
			return t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte) || t == typeof(float) || t == typeof(double);
		}

		internal static bool Fits(ParameterInfo[] ps, object[] args)
		{
			if (ps.Length != args.Length) return false;
			for (int i = 0; i < ps.Length; i++)
			{
				Type p = ps[i].ParameterType;
				object a = args[i];
				if (a == null) { if (p.IsValueType) return false; continue; }
				if (p.IsInstanceOfType(a)) continue;
				// In this stub any numeric argument fits any numeric parameter and is converted by
				// Convert. Unity instead builds the JNI signature from the C# argument types, so
				// there a long passed where Java expects an int finds no method.
				if (IsNumber(p) && IsNumber(a.GetType())) continue;
				return false;
			}
			return true;
		}

		internal static object[] Convert(ParameterInfo[] ps, object[] args)
		{
			object[] r = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				Type p = ps[i].ParameterType;
				r[i] = args[i] != null && !p.IsInstanceOfType(args[i]) ? System.Convert.ChangeType(args[i], p) : args[i];
			}
			return r;
		}

		internal static object Invoke(Type type, object instance, string name, object[] args, bool isStatic)
		{
			object[] a = Unwrap(args);
			BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			foreach (MethodInfo m in type.GetMethods(flags))
			{
				if (m.Name != name || !Fits(m.GetParameters(), a)) continue;
				if (!isStatic && instance == null) throw new UnityEngine.AndroidJavaException("java.lang.NullPointerException: " + name + " on a class");
				try
				{
					return m.Invoke(isStatic ? null : instance, Convert(m.GetParameters(), a));
				}
				catch (TargetInvocationException e)
				{
					if (e.InnerException is UnityEngine.AndroidJavaException) throw e.InnerException;
					throw new UnityEngine.AndroidJavaException(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
				}
			}
			throw new UnityEngine.AndroidJavaException("java.lang.NoSuchMethodError: no " + (isStatic ? "static" : "non-static") + " method " + JavaName(type) + "." + name + " for " + a.Length + " arguments");
		}

		internal static object GetField(Type type, object instance, string name, bool isStatic)
		{
			BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			FieldInfo f = type.GetField(name, flags);
			if (f != null) return f.GetValue(instance);
			PropertyInfo p = type.GetProperty(name, flags);
			if (p != null) return p.GetValue(instance);
			throw new UnityEngine.AndroidJavaException("java.lang.NoSuchFieldError: " + JavaName(type) + "." + name);
		}

		internal static T To<T>(object value)
		{
			if (typeof(T) == typeof(UnityEngine.AndroidJavaObject))
			{
				if (value == null) return default(T);
				return (T)(object)new UnityEngine.AndroidJavaObject(value.GetType(), value);
			}
			if (value == null) return default(T);
			if (value is T) return (T)value;
			return (T)System.Convert.ChangeType(value, typeof(T));
		}
	}
}
