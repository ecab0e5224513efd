/*
 * Plays one-shot AudioClips on AudioSources taken from HidePool, either flat 2D (spatialBlend 0,
 * with stereo pan) or positioned 3D (spatialBlend 1 at a world point, with distance, doppler and
 * rolloff settings). Overloads taking a clip array pick one clip at random and forward it.
 * Overloads without a delay forward with delay 0, so all playback ends in the two delay overloads
 * or the scheduled one. Every started source is added to playingSources and returned to the
 * caller. Update later clears the clip and mixer group of sources that are no longer playing and
 * recycles them to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

public class AudioSourceTransform : SingletonMonoBehaviour<AudioSourceTransform, CreateOnRequest>
{
	/// <summary>
	/// Applied only when a 3D call asks for AudioRolloffMode.Custom and the curve has at least two
	/// keys.
	/// </summary>
	public AnimationCurve customFalloff;
	/// <summary>
	/// Template object built lazily by GetSource; HidePool spawns from it, and it never plays
	/// itself.
	/// </summary>
	AudioSource sourcePrefab;

	/// <summary>
	/// Sources started by this component and not yet recycled; Update scans this list each frame.
	/// </summary>
	List<AudioSource> playingSources = new List<AudioSource>(64);
	
	AudioSource GetSource() 
	{
		if (sourcePrefab == null)
		{
			GameObject any = new GameObject("audiosource");			
			sourcePrefab = (AudioSource)any.AddComponent<AudioSource>();
			// Set on the template so spawned sources wait for the explicit Play, PlayDelayed or
			// PlayScheduled call.
			sourcePrefab.playOnAwake = false;
		}						

		return HidePool.instance.Spawn(sourcePrefab.gameObject).GetComponent<AudioSource>();
		}

	void FreeSource(AudioSource src)
	{				
		HidePool.instance.Recycle(src.gameObject);
	}
	
	public AudioSource PlayOnce(AudioClip[] clips, Vector3 worldPos, AudioMixerGroup group, 
		float maxDistance, float minDistance = 1, float doppler = 0, float pitch = 1, float volume = 1, AudioRolloffMode rolloff = AudioRolloffMode.Logarithmic)
	{
		return PlayOnce(0, clips, worldPos, group, maxDistance, minDistance, doppler, pitch, volume, rolloff);
	}
	
	public AudioSource PlayOnce(AudioClip[] clips, AudioMixerGroup group, 
		float pitch = 1, float volume = 1, float pan = 0)
	{
		return PlayOnce (0, clips, group, pitch, volume, pan);
	}
	
	public AudioSource PlayOnce(AudioClip clip, Vector3 worldPos, AudioMixerGroup group, 
		float maxDistance, float minDistance = 1, float doppler = 0, float pitch = 1, float volume = 1, AudioRolloffMode rolloff = AudioRolloffMode.Logarithmic)
	{
		return PlayOnce (0, clip, worldPos, group, maxDistance, minDistance, doppler, pitch, volume, rolloff);
	}
	
    public AudioSource PlayOnceScheduled(AudioClip[] clips, AudioMixerGroup group, double time,
        float pitch = 1, float volume = 1, float pan = 0)
    {
        if (clips == null || clips.Length == 0)
            return null;
        // Random.Range with ints excludes the upper bound, so any index from 0 to Length - 1 can
        // be picked.
        AudioClip clip = clips[Random.Range(0, clips.Length)];
        return PlayOnceScheduled(clip, group, time, pitch, volume, pan);

    }

    public AudioSource PlayOnceScheduled(AudioClip clip, AudioMixerGroup group, double time,
        float pitch = 1, float volume = 1, float pan = 0)
    {
        if (clip == null)
        {
            Debug.LogError("Audio Clip is null");
            return null;
        }
        var source = GetSource();
        source.spatialBlend = 0;
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.panStereo = pan;
        source.outputAudioMixerGroup = group;
        // time is on the AudioSettings.dspTime clock, which lets several clips start
        // sample-accurately together.
        source.PlayScheduled(time);
        playingSources.Add(source);
        return source;
    }

    public AudioSource PlayOnce(AudioClip clip, AudioMixerGroup group,
		float pitch = 1, float volume = 1, float pan = 0)
	{
		return PlayOnce (0, clip, group, pitch, volume, pan);
	}
	
	
	public AudioSource PlayOnce(float delay, AudioClip[] clips, Vector3 worldPos, AudioMixerGroup group, 
		float maxDistance, float minDistance = 1, float doppler = 0, float pitch = 1, float volume = 1, AudioRolloffMode rolloff = AudioRolloffMode.Logarithmic)
	{
		if (clips == null || clips.Length == 0)
			return null;		
		AudioClip clip = clips[Random.Range(0, clips.Length)];
		return PlayOnce (delay, clip, worldPos, group, maxDistance, minDistance, doppler, pitch, volume, rolloff);
	}
	
	public AudioSource PlayOnce(float delay, AudioClip[] clips, AudioMixerGroup group, 
		float pitch = 1, float volume = 1, float pan = 0)
	{
		if (clips == null || clips.Length == 0)
			return null;
		AudioClip clip = clips[Random.Range(0, clips.Length)];

		return PlayOnce (delay, clip, group, pitch, volume, pan);
	}
	
	public AudioSource PlayOnce(float delay, AudioClip clip, AudioMixerGroup group, 
		float pitch = 1, float volume = 1, float pan = 0)
	{
		if (clip == null)
		{
			Debug.LogError ("Audio Clip is null");
			return null;
		}
		var source = GetSource();
		source.spatialBlend = 0;
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.panStereo = pan;
		
		// A delay of zero or less plays at once.
		if (delay > 0)
			source.PlayDelayed(delay);
		else
			source.Play();		
		
		source.outputAudioMixerGroup = group;
		playingSources.Add(source);
		return source;
	}
	
	public AudioSource PlayOnce(float delay, AudioClip clip, Vector3 worldPos, AudioMixerGroup group, 
		float maxDistance, float minDistance = 1, float doppler = 0, float pitch = 1, float volume = 1, AudioRolloffMode rolloff = AudioRolloffMode.Logarithmic)
	{		
		if (clip == null)
		{
			Debug.LogError ("Audio Clip is null");
			return null;
		}
		
		var source = GetSource();		
		// Fully 3D, so loudness and panning come from the listener's position relative to worldPos
		// and the distance settings.
		source.spatialBlend = 1;		
		source.transform.position = worldPos;
		
		source.clip = clip;
		source.dopplerLevel = doppler;
		source.maxDistance = maxDistance;
		source.minDistance = minDistance;
		source.volume = volume;
		source.pitch = pitch;
		source.rolloffMode = rolloff;		
		if (rolloff == AudioRolloffMode.Custom && customFalloff != null && customFalloff.length > 1)
		{
			source.SetCustomCurve (AudioSourceCurveType.CustomRolloff, customFalloff);
		}
		if (delay > 0)
			source.PlayDelayed(delay);
		else
			source.Play();		
		
		source.outputAudioMixerGroup = group;
		
		playingSources.Add(source);

		return source;
	}

	void Update()
	{
		for (int i = 0; i < playingSources.Count; i++)
		{
			AudioSource source = playingSources[i];
			// A stopped source has its clip and mixer group cleared before recycling, so the
			// pooled object keeps no reference to them.
			if (!source.isPlaying)
			{
				source.clip = null;
				source.outputAudioMixerGroup = null;
				playingSources.RemoveAt(i);
				FreeSource(source);
			}
		}
	}

}
