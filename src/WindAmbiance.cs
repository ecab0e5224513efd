/*
 * Plays a layered wind ambience. Two sources take turns, each starting a random clip once the
 * other is halfway through its clip. A third source loops random clips on its own, and a mixer
 * parameter follows camera zoom.
 */
using UnityEngine;
using UnityEngine.Audio;

public class WindAmbiance : MonoBehaviour {
	public AudioMixerGroup group;
	public AudioClip[] clips;
	private AudioSource source1, source2, source3;

	// use for lowering volume as camera zooms out, negative values only
	// more negative is lower
	public float camZoomToVolume = -16;

	void Start() {
		source1 = gameObject.AddComponent<AudioSource>();
		source2 = gameObject.AddComponent<AudioSource>();
		source3 = gameObject.AddComponent<AudioSource>();

		source1.panStereo = -0.5f;
		source2.panStereo = 0.5f;

		source1.outputAudioMixerGroup = group;
		source2.outputAudioMixerGroup = group;
		source3.outputAudioMixerGroup = group;
	}

	void Update() {
		if(MapCamera.Instance != null) {
			// With the default -16, half zoom sets the parameter to -8.
			group.audioMixer.SetFloat("wind_zoom_scale_volume", camZoomToVolume * MapCamera.Instance.percentZoom);
		}

		// Neither turn-taking source is playing, as on the first frame, so source1 starts panned
		// left.
		if(!source1.isPlaying && !source2.isPlaying) {
			// pick clip
			AudioClip clip = clips[Random.Range(0, clips.Length)];
			// pick side
			source1.clip = clip;
			source1.panStereo = Random.Range(-0.8f, -0.4f);
			source1.Play();
		}

		// source2 is panned left here as well.
		if(source1.isPlaying && !source2.isPlaying && source1.time > source1.clip.length * 0.5f) {
			// pick clip
			AudioClip clip = clips[Random.Range(0, clips.Length)];
			// pick side

			source2.panStereo = Random.Range(-0.8f, -0.4f);
			source2.clip = clip;
			source2.Play();
		}

		// Once source2 is past halfway, source1 starts again, panned right this time.
		if(source2.isPlaying && !source1.isPlaying && source2.time > source2.clip.length * 0.5f) {
			// pick clip
			AudioClip clip = clips[Random.Range(0, clips.Length)];
			// pick side

			source1.clip = clip;
			source1.panStereo = Random.Range(0.4f, 0.8f);
			source1.Play();
		}

		if(!source3.isPlaying) {
			// pick clip
			AudioClip clip = clips[Random.Range(0, clips.Length)];
			source3.clip = clip;
			source3.Play();
		}
	}
}
