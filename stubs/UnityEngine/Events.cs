// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with listeners.
// Instantiate copies the listeners whose target is a UnityEngine.Object (the "persistent" ones, as
// a scene or prefab would hold them), pointed at the clone when the target is inside the clone.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> listeners = new List<Delegate>();
		internal readonly Dictionary<Delegate, object> arguments = new Dictionary<Delegate, object>();

		protected void Add(Delegate d) { if (d != null) listeners.Add(d); }
		protected Delegate[] Snapshot() { return listeners.ToArray(); }

		internal void CopyListenersFrom(UnityEventBase src, Dictionary<object, object> map)
		{
			listeners.Clear();
			foreach (Delegate d in src.listeners)
			{
				Delegate n = Object.RemapDelegate(d, map, false);
				if (n != null) listeners.Add(n);
				object argument;
				if (n != null && src.arguments.TryGetValue(d, out argument)) arguments[n] = argument;
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		/// <summary>
		/// Listeners run in the order they were added, with fixed-argument ones mixed among the
		/// rest. Unity calls persistent listeners before runtime ones.
		/// </summary>
		public void Invoke()
		{
			foreach (Delegate d in Snapshot())
			{
				object argument;
				if (arguments.TryGetValue(d, out argument)) d.DynamicInvoke(argument);
				else ((UnityAction)d)();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
	}
}

namespace UnityEditor.Events
{
	using UnityEngine.Events;

	public static class UnityEventTools
	{
		/// <summary>
		/// Here the listener and its fixed argument are kept only in memory and called through
		/// DynamicInvoke. Unity's editor versions write a serialized persistent call instead.
		/// </summary>
		public static void AddStringPersistentListener(UnityEvent unityEvent, UnityAction<string> call, string argument) { Add(unityEvent, call, argument); }
		public static void AddBoolPersistentListener(UnityEvent unityEvent, UnityAction<bool> call, bool argument) { Add(unityEvent, call, argument); }

		static void Add(UnityEvent unityEvent, System.Delegate call, object argument)
		{
			unityEvent.listeners.Add(call);
			unityEvent.arguments[call] = argument;
		}
	}
}
