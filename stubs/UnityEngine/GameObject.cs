// Stand-in for Unity's UnityEngine.GameObject: components, active state, Find by name/path/tag,
// AddComponent (Awake/OnEnable at once, or deferred while a scene or an Instantiate is built),
// GetComponent(s)[InChildren|InParent], SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly RectTransform rectTransform;
		internal bool activeSelfFlag = true;
		internal bool isPrefabRoot;
		internal bool dontDestroyOnLoad;
		internal string tagValue = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			// Every object gets a RectTransform here, which also serves as its Transform. In Unity
			// only UI objects carry a RectTransform.
			rectTransform = (RectTransform)CreateComponent(typeof(RectTransform));
			EngineHost.Register(this);
		}

		public Transform transform { get { return rectTransform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted here and there is no getter. Unity throws when the tag is not
		/// defined in the tag manager.
		/// </summary>
		public string tag { set { tagValue = value ?? "Untagged"; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = rectTransform; t != null; t = t.parentT)
					if (!t.gameObject.activeSelfFlag) return false;
				return true;
			}
		}
		internal bool isAsset { get { return transform.root.gameObject.isPrefabRoot; } }
		internal bool isLive { get { return !isDestroyed && activeInHierarchy && !isAsset; } }

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			activeSelfFlag = value;
			EngineHost.RefreshTree(this);
		}

		internal Component CreateComponent(Type type)
		{
			Component.s_PendingOwner = this;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { throw e.InnerException; }
			finally { Component.s_PendingOwner = null; }
			c.owner = this;
			components.Add(c);
			if (c is Behaviour) EngineHost.Register((Behaviour)c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform) || componentType == typeof(RectTransform)) return rectTransform;
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			Component c = CreateComponent(componentType);
			if (c is Behaviour) EngineHost.Refresh((Behaviour)c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (!c.isDestroyed && c is T) return (T)(object)c;
			return default(T);
		}
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components) if (!c.isDestroyed && c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			foreach (Component c in Collect(typeof(T), true, includeInactive)) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
		public T GetComponentInParent<T>(bool includeInactive)
		{
			T[] all = GetComponentsInParent<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			for (Transform t = rectTransform; t != null; t = t.parentT)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				list.AddRange(t.gameObject.GetComponents<T>());
			}
			return list.ToArray();
		}

		List<Component> Collect(Type type, bool children, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			if (!children) { foreach (Component c in components) if (!c.isDestroyed && type.IsInstanceOfType(c)) list.Add(c); return list; }
			if (!includeInactive && !activeInHierarchy) return list;
			CollectInto(list, type, includeInactive);
			return list;
		}
		void CollectInto(List<Component> list, Type type, bool includeInactive)
		{
			if (isDestroyed || (!includeInactive && !activeSelfFlag)) return;
			foreach (Component c in components) if (!c.isDestroyed && type.IsInstanceOfType(c)) list.Add(c);
			foreach (Transform child in rectTransform.children.ToArray()) child.gameObject.CollectInto(list, type, includeInactive);
		}

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy && !isDestroyed)
			{
				foreach (Component c in components.ToArray())
				{
					if (!(c is MonoBehaviour) || c.isDestroyed) continue;
					if (EngineHost.CallMessage(c, methodName, value)) received = true;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject g in EngineHost.LiveObjects())
				{
					if (g.transform.parentT != null || g.name != first) continue;
					if (slash < 0) return g;
					Transform t = g.transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject g in EngineHost.LiveObjects()) if (g.name == name) return g;
			return null;
		}
		/// <summary>
		/// A tag with no live match gives null here. Unity also throws when the tag is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject g in EngineHost.LiveObjects()) if (g.tagValue == tag) return g;
			return null;
		}
	}
}
