// Stand-in for the Unity player loop: the host-side entry (only the example, Layout and the tests call
// it): run a frame, register and load scenes, make prefab assets, set the Resources and data folders,
// read the log. Inside: the object registry, the lifecycle (Awake/OnEnable/Start/Update/LateUpdate/
// OnDisable/OnDestroy found by name by reflection), coroutines, invokes and deferred destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		static string s_ResourcesFolder, s_PersistentDataPath;
		public static string ResourcesFolder
		{
			get { return s_ResourcesFolder ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set { s_ResourcesFolder = value; Resources.ClearCache(); }
		}
		public static string PersistentDataPath
		{
			get { return s_PersistentDataPath ?? Path.Combine(Path.GetTempPath(), "com.dorbetor.beyondoasis"); }
			set { s_PersistentDataPath = value; }
		}
		public static bool Offline;
		public static readonly List<string> Log = new List<string>();
		public static bool EchoToConsole = true;
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested;
		public static Action<MonoBehaviour> BeforeAwake;
		public static event Action FrameStarted;
		public static event Action FrameEnded;

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
		static int s_DeferDepth;

		internal static void Register(GameObject g) { s_Objects.Add(g); }
		internal static void Register(Behaviour b) { s_Behaviours.Add(b); }

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject g in s_Objects.ToArray()) if (g.isLive) yield return g;
		}
		internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
		{
			foreach (GameObject g in s_Objects.ToArray())
			{
				if (g.isDestroyed || g.isAsset || (!includeInactive && !g.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(g)) { yield return g; continue; }
				foreach (Component c in g.components.ToArray()) if (!c.isDestroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
		static string s_PendingScene;
		static readonly List<AsyncOperation> s_PendingSceneOps = new List<AsyncOperation>();
		internal static Scene s_ActiveScene = new Scene(null, -1);

		public static void RegisterScene(string name, Action build)
		{
			for (int i = 0; i < s_Scenes.Count; i++)
				if (s_Scenes[i].Key == name) { s_Scenes[i] = new KeyValuePair<string, Action>(name, build); return; }
			s_Scenes.Add(new KeyValuePair<string, Action>(name, build));
		}
		internal static int SceneIndex(string name)
		{
			for (int i = 0; i < s_Scenes.Count; i++) if (s_Scenes[i].Key == name) return i;
			return -1;
		}
		internal static string SceneName(int index) { return index >= 0 && index < s_Scenes.Count ? s_Scenes[index].Key : null; }

		internal static bool RequestScene(string name, AsyncOperation op)
		{
			if (SceneIndex(name) < 0)
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return false;
			}
			s_PendingScene = name;
			if (op != null) s_PendingSceneOps.Add(op);
			return true;
		}

		public static void LoadScene(string name)
		{
			if (SceneIndex(name) < 0) throw new ArgumentException("Scene '" + name + "' is not registered");
			s_PendingScene = name;
			ProcessSceneLoad();
		}

		static void ProcessSceneLoad()
		{
			while (s_PendingScene != null)
			{
				string name = s_PendingScene;
				s_PendingScene = null;
				List<AsyncOperation> ops = new List<AsyncOperation>(s_PendingSceneOps);
				s_PendingSceneOps.Clear();
				foreach (GameObject g in s_Objects.ToArray())
					if (!g.isDestroyed && g.transform.parentT == null && !g.dontDestroyOnLoad && !g.isPrefabRoot) DestroyGameObject(g);
				s_Objects.RemoveAll(g => g.isDestroyed);
				s_Behaviours.RemoveAll(b => b.isDestroyed);
				int index = SceneIndex(name);
				s_ActiveScene = new Scene(name, index);
				s_LevelLoadTime = s_Time;
				BeginDefer();
				try { s_Scenes[index].Value(); }
				finally { EndDefer(); }
				SceneManager.RaiseSceneLoaded(s_ActiveScene);
				foreach (AsyncOperation op in ops) op.Complete();
			}
		}

		public static GameObject NewPrefab(string name)
		{
			GameObject g = new GameObject(name);
			g.isPrefabRoot = true;
			return g;
		}
		public static GameObject BuildPrefab(string name, Action<GameObject> build)
		{
			BeginDefer();
			try { GameObject g = NewPrefab(name); build(g); return g; }
			finally { EndDefer(); }
		}
		public static void Build(Action build)
		{
			BeginDefer();
			try { build(); }
			finally { EndDefer(); }
		}

		internal static void BeginDefer() { s_DeferDepth++; }
		internal static void EndDefer()
		{
			if (--s_DeferDepth > 0) return;
			foreach (GameObject g in s_Objects.ToArray())
				if (g.isLive) foreach (Component c in g.components.ToArray()) if (c is Behaviour) Refresh((Behaviour)c);
		}

		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, Type[] args)
		{
			(Type, string, int) key = (type, name, args == null ? -1 : args.Length);
			MethodInfo m;
			lock (s_Methods)
			{
				if (s_Methods.TryGetValue(key, out m)) return m;
				for (Type t = type; t != null && t != typeof(object) && m == null; t = t.BaseType)
				{
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
						ParameterInfo[] ps = mi.GetParameters();
						if (args == null ? ps.Length > 1 : ps.Length != args.Length) continue;
						if (args != null) { bool ok = true; for (int i = 0; i < ps.Length; i++) if (ps[i].ParameterType != args[i]) ok = false; if (!ok) continue; }
						m = mi; break;
					}
				}
				s_Methods[key] = m;
			}
			return m;
		}

		static object Invoke(Object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
			catch (Exception e) { Debug.LogException(e, target); }
			return null;
		}

		internal static void CallLifecycle(Behaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name, Type.EmptyTypes);
			if (m == null) return;
			object r = Invoke(b, m, null);
			if (r is IEnumerator && b is MonoBehaviour && b.owner != null && b.owner.isLive) StartCoroutine((MonoBehaviour)b, (IEnumerator)r, null);
		}

		internal static bool CallMessage(Component c, string methodName, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), methodName, null);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				if (value != null && !ps[0].ParameterType.IsInstanceOfType(value))
				{
					Debug.LogError("Failed to call function " + methodName + " of class " + c.GetType().Name + ": argument type mismatch");
					return true;
				}
				args = new object[] { value };
			}
			Invoke(c, m, args);
			return true;
		}

		internal static IEnumerator CallForEnumerator(MonoBehaviour b, string methodName, object value)
		{
			MethodInfo m = FindMethod(b.GetType(), methodName, null);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return null;
			return Invoke(b, m, m.GetParameters().Length == 1 ? new object[] { value } : null) as IEnumerator;
		}

		internal static void Refresh(Behaviour b)
		{
			GameObject g = b.owner;
			bool live = !b.isDestroyed && g != null && g.isLive;
			if (b.onEnableCalled && !(live && b.enabledFlag))
			{
				b.onEnableCalled = false;
				CallLifecycle(b, "OnDisable");
			}
			if (g != null && !g.isDestroyed && !g.activeInHierarchy && b is MonoBehaviour) StopCoroutines((MonoBehaviour)b, c => true);
			if (!live || s_DeferDepth > 0) return;
			if (!b.awoken)
			{
				b.awoken = true;
				if (b is MonoBehaviour && BeforeAwake != null) BeforeAwake((MonoBehaviour)b);
				CallLifecycle(b, "Awake");
				if (b.isDestroyed || !g.isLive) return;
			}
			if (b.enabledFlag && !b.onEnableCalled)
			{
				b.onEnableCalled = true;
				CallLifecycle(b, "OnEnable");
			}
		}

		internal static void RefreshTree(GameObject g)
		{
			foreach (Component c in g.components.ToArray()) if (c is Behaviour) Refresh((Behaviour)c);
			foreach (Transform t in g.transform.children.ToArray()) RefreshTree(t.gameObject);
		}

		struct PendingDestroy { public Object obj; public float time; }
		static readonly List<PendingDestroy> s_PendingDestroys = new List<PendingDestroy>();

		internal static void QueueDestroy(Object o, float delay)
		{
			s_PendingDestroys.Add(new PendingDestroy { obj = o, time = s_Time + Math.Max(0f, delay) });
		}

		static void ProcessDestroys()
		{
			List<PendingDestroy> due = new List<PendingDestroy>();
			for (int i = 0; i < s_PendingDestroys.Count; i++)
				if (s_PendingDestroys[i].time <= s_Time) { due.Add(s_PendingDestroys[i]); s_PendingDestroys.RemoveAt(i--); }
			foreach (PendingDestroy p in due) DestroyNow(p.obj);
			s_Objects.RemoveAll(g => g.isDestroyed);
			s_Behaviours.RemoveAll(b => b.isDestroyed);
		}

		internal static void DestroyNow(Object o)
		{
			if (Object.IsNull(o)) return;
			if (o is GameObject) DestroyGameObject((GameObject)o);
			else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (o is Component)
			{
				Component c = (Component)o;
				if (c is Behaviour) Teardown((Behaviour)c, true);
				c.isDestroyed = true;
				if (c.owner != null) c.owner.components.Remove(c);
			}
			else o.isDestroyed = true;
		}

		static void Teardown(Behaviour b, bool callDestroy)
		{
			if (b.onEnableCalled) { b.onEnableCalled = false; CallLifecycle(b, "OnDisable"); }
			if (b is MonoBehaviour) { StopCoroutines((MonoBehaviour)b, c => true); CancelInvokes((MonoBehaviour)b, null); }
			if (callDestroy && b.awoken) { b.awoken = false; CallLifecycle(b, "OnDestroy"); }
		}

		static void DestroyGameObject(GameObject g)
		{
			if (g.isDestroyed) return;
			List<GameObject> tree = new List<GameObject>();
			Collect(g, tree);
			foreach (GameObject x in tree)
				foreach (Component c in x.components.ToArray()) if (c is Behaviour && ((Behaviour)c).onEnableCalled) { ((Behaviour)c).onEnableCalled = false; CallLifecycle((Behaviour)c, "OnDisable"); }
			foreach (GameObject x in tree)
				foreach (Component c in x.components.ToArray()) if (c is Behaviour) Teardown((Behaviour)c, true);
			foreach (GameObject x in tree)
			{
				foreach (Component c in x.components) c.isDestroyed = true;
				x.isDestroyed = true;
			}
			g.transform.AttachTo(null);
		}
		static void Collect(GameObject g, List<GameObject> list)
		{
			list.Add(g);
			foreach (Transform t in g.transform.children) Collect(t.gameObject, list);
		}

		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.owner == null || !owner.owner.isLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, root = routine, methodName = methodName };
			co.stack.Add(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (c.owner == (object)owner && !c.done && match(c)) c.done = true;
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				if (co.stack.Count == 0) { co.done = true; break; }
				IEnumerator top = co.stack[co.stack.Count - 1];
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, co.owner); co.done = true; break; }
				if (co.done) break;
				if (!more) { co.stack.RemoveAt(co.stack.Count - 1); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co.stack.Add((IEnumerator)y); continue; }
				co.waitFor = y;
				co.yieldFrame = s_FrameCount;
				if (y is WaitForSeconds) co.resumeTime = s_Time + ((WaitForSeconds)y).seconds;
				break;
			}
		}

		static bool Ready(Coroutine co)
		{
			object w = co.waitFor;
			if (w is WaitForEndOfFrame) return false;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WaitForSeconds) return s_FrameCount > co.yieldFrame && s_Time >= co.resumeTime;
			return s_FrameCount > co.yieldFrame;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.isDestroyed || co.owner.owner == null || !co.owner.owner.isLive) { co.done = true; continue; }
				if (endOfFrame ? co.waitFor is WaitForEndOfFrame : Ready(co)) Step(co);
			}
			s_Coroutines.RemoveAll(c => c.done);
		}

		class InvokeEntry { public MonoBehaviour owner; public string method; public float time; public float repeat; public bool cancelled; }
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

		internal static void AddInvoke(MonoBehaviour b, string method, float delay, float repeat)
		{
			if (FindMethod(b.GetType(), method, Type.EmptyTypes) == null)
			{
				Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + method + " couldn't be called.");
				return;
			}
			s_Invokes.Add(new InvokeEntry { owner = b, method = method, time = s_Time + Math.Max(0f, delay), repeat = repeat });
		}
		internal static void CancelInvokes(MonoBehaviour b, string method)
		{
			foreach (InvokeEntry e in s_Invokes) if (e.owner == (object)b && (method == null || e.method == method)) e.cancelled = true;
			s_Invokes.RemoveAll(e => e.cancelled);
		}
		internal static bool IsInvoking(MonoBehaviour b, string method)
		{
			foreach (InvokeEntry e in s_Invokes) if (!e.cancelled && e.owner == (object)b && (method == null || e.method == method)) return true;
			return false;
		}
		static void RunInvokes()
		{
			List<InvokeEntry> due = new List<InvokeEntry>();
			foreach (InvokeEntry e in s_Invokes) if (!e.cancelled && e.time <= s_Time) due.Add(e);
			due.Sort((a, b) => a.time.CompareTo(b.time));
			foreach (InvokeEntry e in due)
			{
				if (e.cancelled) continue;
				if (e.owner.isDestroyed) { e.cancelled = true; continue; }
				if (e.repeat > 0f) e.time += e.repeat; else e.cancelled = true;
				CallLifecycle(e.owner, e.method);
			}
			s_Invokes.RemoveAll(e => e.cancelled || e.owner.isDestroyed);
		}

		internal static float s_Time, s_DeltaTime, s_UnscaledTime, s_UnscaledDeltaTime, s_Realtime, s_TimeScale = 1f, s_LevelLoadTime;
		internal static int s_FrameCount;

		public static void Frame(float deltaTime)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = deltaTime;
			s_UnscaledTime += deltaTime;
			// Real time here advances only by the frame step passed in and by Pause, not by the
			// wall clock as Unity's realtimeSinceStartup does.
			s_Realtime += deltaTime;
			s_DeltaTime = deltaTime * s_TimeScale;
			s_Time += s_DeltaTime;
			if (FrameStarted != null) FrameStarted();

			Behaviour[] all = s_Behaviours.ToArray();
			foreach (Behaviour b in all)
				if (!b.started && b.onEnableCalled && !b.isDestroyed) { b.started = true; CallLifecycle(b, "Start"); }
			RunPass(all, "Update");
			RunInvokes();
			RunQueued();
			RunCoroutines(false);
			RunPass(s_Behaviours.ToArray(), "LateUpdate");
			RunCoroutines(true);
			ProcessDestroys();
			ProcessSceneLoad();
			if (FrameEnded != null) FrameEnded();
			InputHost.EndFrame();
		}

		public static void PressKey(KeyCode key) { InputHost.PressKey(key); }

		static readonly List<Action> s_NextFrame = new List<Action>();
		internal static void RunNextFrame(Action action) { lock (s_NextFrame) s_NextFrame.Add(action); }
		static void RunQueued()
		{
			Action[] list;
			lock (s_NextFrame) { list = s_NextFrame.ToArray(); s_NextFrame.Clear(); }
			foreach (Action a in list)
			{
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		static void RunPass(Behaviour[] list, string method)
		{
			foreach (Behaviour b in list)
				if (b.started && b.onEnableCalled && !b.isDestroyed) CallLifecycle(b, method);
		}

		public static void Run(float seconds, float step = 1f / 30f)
		{
			for (float t = 0; t < seconds - 1e-6f; t += step) Frame(step);
		}

		/// <summary>The app goes to the background or comes back; the device's real-time clock has run on
		/// for the seconds it was away.</summary>
		public static void Pause(bool paused, float secondsAway = 0f)
		{
			s_Realtime += secondsAway;
			foreach (Behaviour b in s_Behaviours.ToArray())
			{
				if (b.isDestroyed || b.owner == null || !b.owner.isLive) continue;
				MethodInfo m = FindMethod(b.GetType(), "OnApplicationPause", new Type[] { typeof(bool) });
				if (m != null) Invoke(b, m, new object[] { paused });
			}
		}

		/// <summary>
		/// Only OnApplicationQuit runs and PlayerPrefs are saved. When Unity quits, it also
		/// disables and destroys the loaded objects, so OnDisable and OnDestroy run as well.
		/// </summary>
		public static void Quit()
		{
			foreach (Behaviour b in s_Behaviours.ToArray())
				if (!b.isDestroyed && b.owner != null && b.owner.isLive) CallLifecycle(b, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		public static void Reset()
		{
			foreach (GameObject g in s_Objects.ToArray()) if (!g.isDestroyed && g.transform.parentT == null) DestroyGameObject(g);
			s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_PendingDestroys.Clear();
			s_PendingScene = null; s_PendingSceneOps.Clear(); s_DeferDepth = 0;
			s_ActiveScene = new Scene(null, -1);
			s_Time = s_DeltaTime = s_UnscaledTime = s_UnscaledDeltaTime = s_Realtime = s_LevelLoadTime = 0f;
			s_TimeScale = 1f; s_FrameCount = 0;
			SceneManager.ClearHandlers();
			PlayerPrefs.ResetAll();
			Resources.ClearCache();
			lock (Log) Log.Clear();
			lock (s_NextFrame) s_NextFrame.Clear();
			OpenedUrls.Clear();
			QuitRequested = false;
			InputHost.Reset();
		}

		internal static void AddLog(string line)
		{
			lock (Log) Log.Add(line);
			if (EchoToConsole) Console.WriteLine(line);
		}
	}
}
