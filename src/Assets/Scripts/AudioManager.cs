/*
 * Plays one-shot clips on AudioSources that it creates and tracks. Update fades out the sources
 * listed in fadingOutASrcs and destroys each tracked source once it stops. A separate priority
 * channel, asPrio, plays acPrio clips by index and ignores requests below the clip currently
 * playing. The static instance is set in Awake, so the most recent Awake wins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour {
	public AudioClip[] acPrio;
	public AudioSource asPrio;
	public AudioSource asUpgrade,asBuyGold;
	public AudioMixerGroup mixerGroupSFX_Voice, mixerGroupSFX, mixerGroupBGM;
	public GameObject staticAudioContainer;
	public Transform audioContainer;
	public static AudioManager instance;

	public Dictionary<AudioSource,float> fadingOutASrcs;
	public List<AudioSource> playingASrcs;

	private int curPrio = 0;

	// Use this for initialization
	void Awake () {
		instance = this;
		fadingOutASrcs = new Dictionary<AudioSource,float>();
		playingASrcs = new List<AudioSource>();
	}

	void Start()
	{
		ConfigManager.RefreshAudio();
	}

	// Update is called once per frame
	void Update () {
		if (curPrio > 0 && !asPrio.isPlaying) {
			curPrio = 0;
		}

		// process fade out
		if (fadingOutASrcs.Count > 0) {
			// The keys are copied first, because removing entries while iterating the dictionary's
			// key collection would throw.
			List<AudioSource> keys = new List<AudioSource>(fadingOutASrcs.Keys);
			for (int i = 0; i < keys.Count; i++) {
				AudioSource aSrc = keys[i];
				if ( aSrc != null) {
					if (aSrc.volume > 0) {
						// Volume falls by deltaTime / fadeTime each frame, so a source at volume 1
						// with fadeTime 0.2 goes silent in 0.2 seconds. The clamp keeps the
						// divisor between one frame and 10 seconds.
						aSrc.volume -= Time.deltaTime / Mathf.Clamp(fadingOutASrcs[aSrc], Time.deltaTime, 10);
					}
					else {
						fadingOutASrcs.Remove(aSrc);
					}
				}
			}
		}

		// destroy if not playing
		if (playingASrcs.Count > 0) {
			// Iterating backwards keeps RemoveAt from skipping the next element.
			for (int i = playingASrcs.Count - 1; i >= 0 ; i--) {
				if (!playingASrcs[i].isPlaying) {
					AudioSource aSrc = playingASrcs[i];
					if (fadingOutASrcs.ContainsKey(aSrc)) {
						fadingOutASrcs.Remove(aSrc);
					}
					playingASrcs.RemoveAt(i);
					Destroy(aSrc);
					aSrc = null;
				}
			}
		}
	}

	public AudioSource Play(AudioClip clip, bool is3D = false, Vector3 pos = new Vector3(), float volume = 1
	                        , float delay = 0, AudioMixerGroup group = null) {
		AudioSource aSrc = null;
		// A zero position means the source is not positioned, so it goes on the shared static
		// container even when is3D is set.
		if (pos != new Vector3()) {
			GameObject go = new GameObject();
			go.transform.parent = audioContainer;
			go.transform.position = pos;
			aSrc = go.AddComponent<AudioSource>();
			// A delayed source is not playing yet, so its auto-destroy starts disabled and
			// DelayPlay enables it after playback begins.
			go.AddComponent<AutoDestroyAudio>().enabled = delay <= 0;
			go.name = clip.name;
		} else {
			aSrc = staticAudioContainer.AddComponent<AudioSource>();
		}

		if (is3D) {
			aSrc.spatialBlend = 1;
			aSrc.minDistance = 0.1f;
			aSrc.maxDistance = 14f;
			aSrc.rolloffMode = AudioRolloffMode.Custom;
		}

		aSrc.clip = clip;
		aSrc.volume = volume;
		aSrc.playOnAwake = false;
		if (group != null) {
			aSrc.outputAudioMixerGroup = group;
		}
		else {
			aSrc.outputAudioMixerGroup = mixerGroupSFX;
		}

		if (delay > 0) {
			StartCoroutine(DelayPlay(delay, aSrc));
		}
		else {
			aSrc.Play();
			// A delayed source joins playingASrcs only when it starts, so Update does not destroy
			// it while it waits.
			playingASrcs.Add(aSrc);
		}
		return aSrc;
	}

	IEnumerator DelayPlay(float delay, AudioSource aSrc)
	{
		yield return new WaitForSeconds(delay);

		aSrc.Play();
		playingASrcs.Add(aSrc);
		AutoDestroyAudio autoDestroy = aSrc.GetComponent<AutoDestroyAudio>();
		if (autoDestroy != null)
			autoDestroy.enabled = true;
	}

	public void FadeOut(AudioSource aSrc, float fadeTime = 0.2f)
	{
		if (aSrc != null && !fadingOutASrcs.ContainsKey(aSrc)) {
			fadingOutASrcs.Add(aSrc, fadeTime);
		}
	}

	public void OnButtonClick()
	{
		PlayPrio (0);
	}

	public void OnToggleClick(bool val)
	{
		OnButtonClick ();
	}

	public void OnError() {
		PlayPrio (1);
	}

	public void OnGoldBought()
	{
		asBuyGold.Play ();
	}

	public void OnUpgrade()
	{
		asUpgrade.Play ();
	}

	public void OnOpenGate()
	{
		PlayPrio (4);
	}

	public void PlayPrio(int targetPrio)
	{
		// For example, while the error clip (priority 1) plays, button clicks (priority 0) are
		// ignored until it stops and Update resets curPrio.
		if (targetPrio >= curPrio) {
			asPrio.clip = acPrio [targetPrio];
			asPrio.Play ();
			curPrio = targetPrio;
		}
	}
}
