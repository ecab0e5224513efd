/*
 * Plays clips through pools of AudioSources and sets volumes on an AudioMixer. Each MixGroup owns
 * a pool of sources created on this GameObject, plus one exposed mixer parameter that acts as its
 * volume. Named MixBlends shift those volumes by decibel offsets. Start builds the pools first and
 * then links each ParamBlend to a group's MixParam by name, so blends only resolve after
 * SetupGroups has run. Playback takes the first idle source in a group's linked list and moves it
 * to the tail, which rotates through the pool. Volume changes are written at once with SetFloat or
 * tweened with DOTween, and any disabled MixParam is forced to its offValue instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Audio;

using DG.Tweening;

using Validation;

public class AudioGroupManager : SingletonMonoBehaviour<AudioGroupManager, DontCreateOnRequest>
{
	[Header("Audio")]
	[Required("AudioGroupManager is missing a mixer")]
	public AudioMixer masterMixer;

	[Space(10)]
	public bool audioBool = false;

	[
	Required("AudioGroupManager has a MixGroup with no target paramater")]
	[Space(35)]
	public MixGroup[] mixerGroups;

	[Space(35)]
	public MixBlend[] mixBlends;
	[System.Serializable]
	public class MixGroup
	{
		public AudioMixerGroup targetGroup;
		public Vector2 minMaxSourceCount;
		public MixParam volumeControl;
		[HideInInspector]
		public LinkedList<AudioSource> sourceList = new LinkedList<AudioSource>();
	}
	[System.Serializable]
	public class MixParam
	{
		[Required("AudioGroupManager has a MixParam with no target paramater")]
		public string exposedParameter;
		public float startValue;
		[HideInInspector]
		public float userValue;
		[HideInInspector]
		public float targetValue;
		[HideInInspector]
		public bool enabled = true;
		/// <summary>
		/// Level written when the parameter is off or faded out; -80 dB is the bottom of a Unity
		/// mixer's volume range.
		/// </summary>
		[HideInInspector]
		public float offValue = -80;
	}
	[System.Serializable]
	public class MixBlend
	{
		[
		Required ("AudioGroupManager has a MixBlend without a name")]
		public string blendName;
		[HideInInspector]
		public bool active;
		public ParamBlend[] parameterBlends;
	}
	[System.Serializable]
	public class ParamBlend
	{
		[
		Required ("AudioGroupManager has a ParamBlend without a name")]
		public string mixParamName;
		/// <summary>
		/// SetupBlends fills this from mixParamName. It stays null when no group's exposedParameter
		/// matches, and ApplyBlend then skips the entry.
		/// </summary>
		[HideInInspector]
		public AudioGroupManager.MixParam param;
		public float decibalEffect;
	}

	/// <summary>
	/// Groups must be set up before blends, because blend lookup searches the groups' volume
	/// controls.
	/// </summary>
	void Start()
	{
		SetupGroups();
		SetupBlends();
	}

	public void SetupGroups()
	{
		for (int i = 0; i < mixerGroups.Length; i++)
		{
			MixParam tempParam = mixerGroups[i].volumeControl;
			tempParam.targetValue = tempParam.startValue;
			tempParam.userValue = tempParam.startValue;
			// Sources are added through the singleton instance, so they are attached to its
			// GameObject.
			instance.AddSourceSet(mixerGroups[i]);
		}
	}

	public void SetupBlends()
	{
		for(int i = 0; i < mixBlends.Length; i++)
		{
			MixBlend tempBlend = mixBlends[i];
			for(int j = 0; j < tempBlend.parameterBlends.Length; j++)
			{
				ParamBlend tempParamBlend = tempBlend.parameterBlends[j];
				tempParamBlend.param = FindParamater(tempParamBlend.mixParamName);
			}
		}
	}

	public MixGroup FindMixGroup(AudioMixerGroup group)
	{
		for (int i = 0; i < mixerGroups.Length; i++)
		{
			MixGroup temp = mixerGroups[i];
			if (temp.targetGroup == group)
				return temp;
		}

		return null;
	}

	/// <summary>
	/// Linear search over the group volume controls only. The first match wins if two groups share
	/// a name, and the result is null when nothing matches.
	/// </summary>
	public MixParam FindParamater(string exposedParamater)
	{
		for (int i = 0; i < mixerGroups.Length; i++)
		{
			MixGroup temp = mixerGroups[i];
			if (temp.volumeControl.exposedParameter == exposedParamater)
				return temp.volumeControl;
		}

		return null;
	}

	public MixBlend FindBlend(string target)
	{
		for(int i = 0; i < mixBlends.Length; i++)
		{
			if (mixBlends[i].blendName == target)
				return mixBlends[i];
		}
		return null;
	}

	public void FadeAudio(bool fadeIn, float duration)
	{
		audioBool = fadeIn;
		for (int i = 0; i < mixerGroups.Length; i++)
			TweenParameterOnOff(mixerGroups[i].volumeControl, fadeIn, duration);
	}

	public void ApplyBlend(MixBlend blend, bool addBlend, float duration)
	{
		for(int i = 0; i < blend.parameterBlends.Length; i++)
		{
			ParamBlend pBlend = blend.parameterBlends[i];
			if (pBlend == null)
				continue;

			MixParam param = pBlend.param;
			if (param == null)
				continue;

			// The flag is set only by entries that resolve, so a blend whose entries are all null
			// or unlinked keeps its previous active value.
			blend.active = addBlend;
			// Example: adding a blend of -10 to a target of 0 with userValue 0 gives min(-10, 0) =
			// -10. Removing it gives min(-10 - (-10), 0) = 0.
			if (addBlend)
				param.targetValue = Mathf.Min(param.targetValue + pBlend.decibalEffect, param.userValue);
			else
				param.targetValue = Mathf.Min(param.targetValue - pBlend.decibalEffect, param.userValue);
			TweenParameter(param, param.targetValue, duration);
		}
	}

	public void ToggleMixerParameter(string param)
	{
        if (masterMixer == null)
            return;

		MixParam mixParam = FindParamater(param);
		if (mixParam == null)
			return;

		if(mixParam.enabled)
			SetMixerParameter(mixParam, false);
		else
			SetMixerParameter(mixParam, true);
	}

	/// <summary>
	/// Always stores the flag, but changes the mixer only while audioBool is true, and then jumps
	/// straight to startValue or offValue without tweening.
	/// </summary>
	public void SetMixerParameter(MixParam param, bool state)
	{
		param.enabled = state;
		if (audioBool)
		{
            if (param.enabled)
                masterMixer.SetFloat(param.exposedParameter, param.startValue);
            else
                masterMixer.SetFloat(param.exposedParameter, param.offValue);
		}
	}

	/// <summary>
	/// Each flag is re-enabled before the tween call, so TweenParameterOnOff always takes its
	/// fade-in branch here.
	/// </summary>
	public void RestoreDefaults(float duration = .2f)
	{
		for (int i = 0; i < mixerGroups.Length; i++)
		{
			mixerGroups[i].volumeControl.enabled = true;
			TweenParameterOnOff(mixerGroups[i].volumeControl, true, duration);
		}
	}

	/// <summary>
	/// Coroutine that makes animates a mixer param, fading in or out over a duration.
	/// </summary>
	/// <returns>The parameter.</returns>
	/// <param name="param">Param.</param>
	/// <param name="fadeIn">If set to <c>true</c> fade in.</param>
	/// <param name="duration">Duration.</param>
	public IEnumerator FadeParameter(MixParam param, bool fadeIn, float duration)
	{
		MixParam temp = param;

		if (!temp.enabled)  // param is off so make it silent
		{
			masterMixer.SetFloat(temp.exposedParameter, temp.offValue);
			yield break;
		}
		float progress	= 0;	
		float percent	= 0;
		float val		= 0;

		while (progress < duration)
		{
			// smoothDeltaTime can carry progress past duration; Mathf.Lerp clamps percent to 1, so
			// the last write lands on the end value. A duration of 0 skips the loop and writes
			// nothing.
			progress		+= Time.smoothDeltaTime;
			percent			= progress / duration;
			if(fadeIn)
				val			= Mathf.Lerp(temp.offValue, temp.startValue, percent);
			else
				val			= Mathf.Lerp(temp.startValue, temp.offValue, percent);
			masterMixer.SetFloat(temp.exposedParameter, val);
			yield return null;
		}
	}

	public void TweenParameterOnOff(MixParam param, bool fadeIn, float duration)
	{
		if (!param.enabled)  // param is off so make it silent
		{
			masterMixer.SetFloat(param.exposedParameter, param.offValue);
			return;
		}

		if (fadeIn)
			masterMixer.DOSetFloat(param.exposedParameter, param.startValue, duration); // swollen helper method that makes tweening a mixer float easier
		else
			masterMixer.DOSetFloat(param.exposedParameter, param.offValue, duration);
	}

	public void TweenParameter(MixParam param, float value, float duration)
	{
		if (!param.enabled)  // param is off so make it silent
		{
			masterMixer.SetFloat(param.exposedParameter, param.offValue);
			return;
		}
		masterMixer.DOSetFloat(param.exposedParameter, value, duration);
	}

	// -------------------------------------------------------------------------------------------------------------
	public void AddSoundSet(UIButtonSoundSet set)
	{
		// Repeated registration of the same set leaves a single entry.
		if (uiButtonSoundSets.Contains(set))
			return;

		uiButtonSoundSets.Add(set);
	}
	[HideInInspector]
	[Space(35)]
	public List<UIButtonSoundSet> uiButtonSoundSets = new List<UIButtonSoundSet>();
	// -------------------------------------------------------------------------------------------------------------

	public void AddSourceSet(MixGroup group)
	{
		// Only x is read, and the loop runs while i < x, so a fractional count rounds up: 2.5
		// creates three sources.
		for(int i = 0; i < group.minMaxSourceCount.x; i++)
		{
			AudioSource source = gameObject.AddComponent<AudioSource>();
			source.outputAudioMixerGroup = group.targetGroup;
			group.sourceList.AddLast(source);
		}
	}

	public void SortToLast(LinkedList<AudioSource> source, AudioSource audio)
	{
		// Moving a source to the tail marks it as the most recently used.
		source.Remove(audio);
		source.AddLast(audio);
	}

	/// <summary>
	/// Checks at most Count sources from the head, rotating each busy one to the tail so the next
	/// check sees a new head. With A playing and B idle, A moves behind B and B is returned. If all
	/// are playing, each rotates once, the order returns to where it started, and the result is
	/// null. An empty list returns null without reading First.
	/// </summary>
	public AudioSource FindFirstAvailableSource(LinkedList<AudioSource> source)
	{
		AudioSource temp = null;
		int checkedCount = 0;

		while (temp == null && checkedCount < source.Count)
		{
			checkedCount++;
			AudioSource aSource = source.First.Value;
			if (aSource.isPlaying)
				SortToLast(source, aSource);
			else
				temp = aSource;
		}
		return temp;
	}

	/// <summary>
	/// When every source is busy, the clip is dropped silently.
	/// </summary>
	public void Play(LinkedList<AudioSource> source, AudioClip clip, bool loop = false)
	{
		AudioSource audio = FindFirstAvailableSource(source);
		if (audio == null)
		{
			return;
		}

		audio.clip = clip;
		audio.loop = loop;
		audio.Play();
		SortToLast(source, audio);
	}

	/// <summary>
	/// Picks a random clip other than the one played last. Example: clips [a, b, c] with
	/// lastUsedClip 1 give candidates {0, 2}.
	/// </summary>
	public void PlayJukeboxClip(UIButtonSoundSet button, ClipSet clipSet, bool loop = false)
	{
		if (clipSet.clips == null || clipSet.clips.Count == 0)
			return;

		// Resolves and caches the group on the button the first time. FindMixGroup can return
		// null, in which case nothing plays.
		if (button.mixGroup == null || button.mixGroup.targetGroup == null)
			button.mixGroup = FindMixGroup(button.targetGroup);

		AudioClip temp = null;
		List<int> candidates = new List<int>();
		for (int i = 0; i < clipSet.clips.Count; i++)
		{
			if (i != clipSet.lastUsedClip && clipSet.clips[i] != null)
				candidates.Add(i);
		}
		// Falls back to repeating the last clip only when it is the sole non-null clip.
		if (candidates.Count == 0 && clipSet.lastUsedClip >= 0 && clipSet.lastUsedClip < clipSet.clips.Count && clipSet.clips[clipSet.lastUsedClip] != null)
			candidates.Add(clipSet.lastUsedClip);
		if (candidates.Count == 0)
			return;
		int index = candidates[Random.Range(0, candidates.Count)];
		clipSet.lastUsedClip = index;
		temp = clipSet.clips[index];

		if (!ReferenceEquals(button.mixGroup, null)) // null if no group assigned?
		{
			if (button.mixGroup.sourceList.Count > 0)
				Play(button.mixGroup.sourceList, temp , loop);
		}
	}

	[Header("Music")]
	public AudioMixerGroup musicGroup;
	public ClipSet musicSets;

	/// <summary>
	/// The music group is looked up again on every call. A null clip, an unmatched group or an
	/// empty pool plays nothing.
	/// </summary>
	public void PlayMusic(int index, bool loop = false)
	{
		AudioClip temp = musicSets.clips[index];
		if (temp == null)
			return;

		MixGroup group = FindMixGroup(musicGroup);
		if (group != null) 
		{
			if (group.sourceList.Count > 0)
				Play(group.sourceList, temp, loop); 
		}
	}
}
