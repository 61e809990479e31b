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

		public float length { get { return (float)m_Samples / m_Frequency; } }
		public int channels { get { return m_Channels; } }
		public int frequency { get { return m_Frequency; } }
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public int priority = 128;
		public AudioMixerGroup outputAudioMixerGroup;

		bool m_Playing, m_Paused;
		float m_StartTime, m_PausedAt;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

		float Elapsed { get { return m_Paused ? m_PausedAt : Time.unscaledTime - m_StartTime; } }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Paused || m_Clip == null) return false;
				return loop || Elapsed < m_Clip.length;
			}
		}

		public float time
		{
			get
			{
				if (!m_Playing || m_Clip == null || m_Clip.length <= 0f) return 0f;
				float t = Elapsed;
				return loop ? t % m_Clip.length : Mathf.Min(t, m_Clip.length);
			}
			set { m_StartTime = Time.unscaledTime - value; m_PausedAt = value; }
		}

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

		public void Pause()
		{
			if (!m_Playing || m_Paused) return;
			m_PausedAt = Elapsed;
			m_Paused = true;
		}


		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
			lastOneShot = clip;
		}

		public AudioClip lastOneShot { get; private set; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		internal readonly List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();
		internal readonly List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();
		readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();

		public AudioMixer(string name) { this.name = name; }

		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		public AudioMixerSnapshot currentSnapshot { get; internal set; }
		public float lastTransitionTime { get; internal set; }


		public bool SetFloat(string name, float value) { m_Params[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return m_Params.TryGetValue(name, out value); }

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

	public class AudioMixerGroup : Object
	{
		public AudioMixerGroup(AudioMixer mixer, string name)
		{
			this.name = name;
			audioMixer = mixer;
			if (mixer != null) mixer.m_Groups.Add(this);
		}

		public AudioMixer audioMixer { get; private set; }
	}
}
