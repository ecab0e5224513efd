// Stand-in for the engine's audio (AudioSource, AudioClip, AudioMixer): settings are kept and nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}

	public enum AudioSourceCurveType
	{
		CustomRolloff = 0,
		SpatialBlend = 1,
		ReverbZoneMix = 2,
		Spread = 3
	}

	public class AudioClip : Object
	{
		/// <summary>Seconds; no clip is ever loaded, so this stays 0.</summary>
		public float length { get; internal set; }
	}

	/// <summary>Counts as playing only while its clip (of length above 0) would still sound; time stays 0.</summary>
	public class AudioSource : Behaviour
	{
		bool mStarted;
		float mEndTime;

		public AudioClip clip { get; set; }
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float panStereo { get; set; }
		public float spatialBlend { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get { return 0f; } }

		public bool isPlaying
		{
			get { return mStarted && clip != null && clip.length > 0f && (loop || Time.unscaledTime < mEndTime); }
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			mStarted = true;
			mEndTime = Time.unscaledTime + delay + (clip != null ? clip.length : 0f);
		}

		/// <summary>The audio clock is not kept, so a scheduled start plays at once.</summary>
		public void PlayScheduled(double time)
		{
			PlayDelayed(0f);
		}

		public void Stop()
		{
			mStarted = false;
		}

		public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve)
		{
		}
	}
}

namespace UnityEngine.Audio
{
	/// <summary>Keeps the exposed parameters set on it.</summary>
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> mValues = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			mValues[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return mValues.TryGetValue(name, out value);
		}
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; internal set; }
	}
}
