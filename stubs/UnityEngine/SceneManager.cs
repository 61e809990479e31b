// Stand-in for Unity's UnityEngine.SceneManagement: Scene, SceneManager.LoadScene (by name, done at
// the end of the frame: what is not kept with DontDestroyOnLoad is destroyed and the
// builder registered with EngineHost.RegisterScene runs), GetActiveScene, sceneLoaded.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0 }

	public struct Scene
	{
		readonly string m_Name;
		readonly int m_Index;
		internal Scene(string name, int index) { m_Name = name; m_Index = index; }
		public string name { get { return m_Name; } }
		public static bool operator ==(Scene a, Scene b) { return a.m_Name == b.m_Name && a.m_Index == b.m_Index; }
		public static bool operator !=(Scene a, Scene b) { return !(a == b); }
		public override bool Equals(object o) { return o is Scene && (Scene)o == this; }
		public override int GetHashCode() { return m_Name == null ? 0 : m_Name.GetHashCode(); }
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return EngineHost.s_ActiveScene; }

		public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName, null); }

		internal static void RaiseSceneLoaded(Scene scene)
		{
			UnityAction<Scene, LoadSceneMode> h = sceneLoaded;
			if (h == null) return;
			foreach (Delegate d in h.GetInvocationList())
			{
				try { ((UnityAction<Scene, LoadSceneMode>)d)(scene, LoadSceneMode.Single); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
		internal static void ClearHandlers() { sceneLoaded = null; }
	}
}
