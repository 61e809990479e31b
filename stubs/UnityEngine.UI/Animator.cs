// Stand-in for Unity's UnityEngine.Animator: parameters (triggers, bools, ints, floats), the state set with Play and
// the playback flags are kept as state; nothing animates, and animation events are called by name by whoever needs them.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal float m_NormalizedTime;
		public bool IsName(string name) { return name == m_Name || name == "Base Layer." + m_Name; }
		public int shortNameHash { get { return Animator.StringToHash(m_Name ?? ""); } }
		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + (m_Name ?? "")); } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return 1f; } }
		public float speed { get { return 1f; } }
		public bool loop { get { return false; } }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		string m_State = "";
		float m_StateTime;

		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public bool isInitialized { get { return true; } }
		public bool isInPlaybackMode { get; private set; }

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}

		public void SetTrigger(string name) { m_Bools[name] = true; }
		public void ResetTrigger(string name) { m_Bools[name] = false; }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }
		public void SetInteger(string name, int value) { m_Ints[name] = value; }
		public int GetInteger(string name) { int v; return m_Ints.TryGetValue(name, out v) ? v : 0; }
		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_State = stateName ?? "";
			m_StateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}
		public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
		public void Rebind() { m_Bools.Clear(); m_Ints.Clear(); m_Floats.Clear(); m_State = ""; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_Name = m_State, m_NormalizedTime = m_StateTime };
		}

		public void StartPlayback() { isInPlaybackMode = true; }
		public void StopPlayback() { isInPlaybackMode = false; }
	}
}
