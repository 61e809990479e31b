// Stand-in for Unity's UnityEngine.Animator: parameters (triggers, bools, ints, floats), the state set with Play and
// the playback flags are kept as state; nothing animates, and animation events are called by name by whoever needs them.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal float m_NormalizedTime;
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
		public bool isInPlaybackMode { get; private set; }


		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_State = stateName ?? "";
			m_StateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}


		public void StopPlayback() { isInPlaybackMode = false; }
	}
}
