// Stand-in for Unity's UnityEngine.Animator: parameters (triggers, bools, ints, floats), the state set with Play and
// the playback flags are kept as state; nothing animates, and animation events are called by name by whoever needs them.
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		string m_State = "";
		float m_StateTime;

		public bool isInPlaybackMode { get; private set; }

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_State = stateName ?? "";
			m_StateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}


		public void StopPlayback() { isInPlaybackMode = false; }
	}
}
