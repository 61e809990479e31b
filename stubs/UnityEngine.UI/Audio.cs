// Stand-in for Unity's audio (UnityEngine.AudioSource, AudioClip, UnityEngine.Audio.AudioMixer, AudioMixerSnapshot):
// what is set; no sound.
// Host side: AudioClip.Create for a blank clip, and public constructors for a mixer and its snapshots.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (channels < 1) throw new ArgumentException("Number of channels must be greater than zero.");
			if (frequency < 1) throw new ArgumentException("Frequency must be greater than zero.");
			AudioClip clip = new AudioClip();
			clip.name = name;
			return clip;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		public bool playOnAwake = true;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

		void OnEnable() { if (playOnAwake) Play(); }
		void OnDisable() { Stop(); }

		public void Play() { }

		public void Stop() { }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		public AudioMixer(string name) { this.name = name; }
	}

	public class AudioMixerSnapshot : Object
	{
		public AudioMixerSnapshot(AudioMixer mixer, string name)
		{
			this.name = name;
		}

		public void TransitionTo(float timeToReach) { }
	}
}
