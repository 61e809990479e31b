// Stand-in for Unity's UnityEngine.Animator: Play and StopPlayback keep no state; nothing animates, and animation
// events are called by name by whoever needs them.
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public void Play(string stateName) { }

		public void StopPlayback() { }
	}
}
