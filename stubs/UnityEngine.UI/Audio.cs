// Stand-in for Unity's audio (UnityEngine.AudioSource, AudioClip, UnityEngine.Audio.AudioMixer, AudioMixerSnapshot,
// AudioMixerGroup): what is set and whether a source is playing (by unscaled game time and the clip's length); no sound.
// Host side: AudioClip.Create for a blank clip, and public constructors for a mixer and its snapshots and groups.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		int m_Samples, m_Channels = 1, m_Frequency = 44100;

		AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (channels < 1) throw new ArgumentException("Number of channels must be greater than zero.");
			if (frequency < 1) throw new ArgumentException("Frequency must be greater than zero.");
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Samples = Math.Max(0, lengthSamples);
			clip.m_Channels = channels;
			clip.m_Frequency = frequency;
			return clip;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		public bool playOnAwake = true;

		bool m_Playing, m_Paused;
		float m_StartTime;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

		void OnEnable() { if (playOnAwake) Play(); }
		void OnDisable() { Stop(); }

		public void Play()
		{
			if (m_Clip == null) return;
			m_Playing = true;
			m_Paused = false;
			m_StartTime = Time.unscaledTime;
		}

		public void Stop() { m_Playing = false; m_Paused = false; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		internal readonly List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();

		public AudioMixer(string name) { this.name = name; }

		public AudioMixerSnapshot currentSnapshot { get; internal set; }
		public float lastTransitionTime { get; internal set; }
	}

	public class AudioMixerSnapshot : Object
	{
		public AudioMixerSnapshot(AudioMixer mixer, string name)
		{
			this.name = name;
			audioMixer = mixer;
			if (mixer != null) mixer.m_Snapshots.Add(this);
		}

		public AudioMixer audioMixer { get; private set; }

		public void TransitionTo(float timeToReach)
		{
			if (audioMixer == null) return;
			audioMixer.currentSnapshot = this;
			audioMixer.lastTransitionTime = timeToReach;
		}
	}
}
