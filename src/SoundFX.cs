/*
 * Asset describing one sound effect: its clips, mixer group and playback settings. PlayOnce picks
 * a clip, randomises pitch and hands it to AudioSourceTransform, either as a 3D sound at a world
 * position or as a 2D one with pan.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

[CreateAssetMenu(fileName="soundFX", menuName="SoundFX", order=1)]
public class SoundFX : ScriptableObject
{
	public AudioMixerGroup group;

	public float pitchVariance;

	[Header("3D settings")]
	public AudioRolloffMode rollOff;
	public float doppler;

	[Validation.Required(3, "Audio clips missing or empty", false, false)]
	public List<AudioClip> clips = new List<AudioClip>();	
	public float minDistance = 1;
	public float maxDistance = 40;

	/// <summary>
	/// Shared by both PlayOnce overloads and by every user of this asset.
	/// </summary>
	private int lastIndex = -1;

	int GetClipIndex()
	{
		if (clips == null || clips.Count == 0)
		{
			Debug.LogError ("No clips in soundFX!");
			return -1;
		}
		int newIndex = Random.Range (0, this.clips.Count);
		// A repeat of the last pick moves one index on, wrapping: with 3 clips and lastIndex 2, a
		// roll of 2 becomes 0. A single clip always gives 0.
		if (newIndex == lastIndex)
		{
			++newIndex;
			if (newIndex >= clips.Count)
				newIndex = 0;
		}
		lastIndex = newIndex;		
		return lastIndex;
	}

	public AudioSource PlayOnce(Vector3 worldPos, float volume = 1, float delay = 0)
	{
		int idx = GetClipIndex ();
		if (idx >= 0)
		{
			var clip = clips[idx];		
			// A pitchVariance of 0.1 gives a pitch between 0.9 and 1.1.
			var newPitch = Random.Range (1 - this.pitchVariance, 1 + this.pitchVariance);
			return AudioSourceTransform.instance.PlayOnce (delay, clip, worldPos, group, maxDistance, minDistance, doppler, newPitch, volume, this.rollOff);
		}
		return null;
	}

	public AudioSource PlayOnce(float volume = 1, float pan = 0, float delay = 0)
	{
		int idx = GetClipIndex ();
		if (idx >= 0)
		{
			var clip = clips[idx];
			var newPitch = Random.Range (1 - this.pitchVariance, 1 + this.pitchVariance);
			return AudioSourceTransform.instance.PlayOnce(delay, clip, group, newPitch, volume, pan);
		}
		return null;
	}
}
