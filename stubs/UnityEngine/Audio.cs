// Stand-in for Unity's audio: nothing is heard. AudioSource keeps clip, volume and time honest (playing stops when
// the clip's length has passed, unless it loops); AudioMixer keeps named groups and float parameters.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public sealed class AudioClip : Object
	{
		/// <summary>
		/// Every clip lasts two seconds here, while Unity takes the length from the clip's audio
		/// data, so time and isPlaying follow this value.
		/// </summary>
		public float length = 2f;
	}

	public sealed class AudioListener : Behaviour { }

	public sealed class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		bool playing, paused;
		float startTime, pausedAt;

		public float volume = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float spatialBlend;
		public float dopplerLevel = 1f;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode;
		public AudioMixerGroup outputAudioMixerGroup;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; playing = false; paused = false; pausedAt = 0f; } }

		float length { get { return m_Clip != null ? m_Clip.length : 0f; } }

		public float time
		{
			get
			{
				if (paused) return pausedAt;
				if (!playing || length <= 0f) return 0f;
				float t = Mathf.Max(0f, Time.time - startTime);
				return loop ? Mathf.Repeat(t, length) : Mathf.Min(t, length);
			}
			set
			{
				if (paused) pausedAt = value;
				else startTime = Time.time - value;
			}
		}

		public bool isPlaying
		{
			get
			{
				if (!playing || paused || m_Clip == null) return false;
				return loop || Time.time - startTime < length;
			}
		}

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			if (m_Clip == null) return;
			playing = true;
			paused = false;
			startTime = Time.time + delay;
		}

		public void Pause()
		{
			if (!isPlaying) return;
			pausedAt = time;
			paused = true;
		}

		public void Stop() { playing = false; paused = false; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; internal set; }
	}

	public class AudioMixer : Object
	{
		Dictionary<string, float> parameters = new Dictionary<string, float>();
		Dictionary<string, AudioMixerGroup> groups = new Dictionary<string, AudioMixerGroup>();

		/// <summary>The group with this name; a blank mixer makes each group it is asked for.</summary>
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			if (!groups.TryGetValue(subPath, out AudioMixerGroup g)) groups[subPath] = g = new AudioMixerGroup { name = subPath, audioMixer = this };
			return new[] { g };
		}

		/// <summary>
		/// Any name is stored and true is returned here; Unity returns false when the mixer exposes
		/// no parameter of that name.
		/// </summary>
		public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
	}
}
