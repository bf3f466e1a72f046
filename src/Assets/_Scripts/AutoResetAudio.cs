using UnityEngine;

/// <summary>
/// Rewinds its audio source whenever this object is disabled, so the next enable plays from the
/// start.
/// </summary>
public class AutoResetAudio : MonoBehaviour {
	public AudioSource audioSrc;

	void Awake() {
		// Includes inactive children, so a source that starts disabled is still found.
		if (audioSrc == null) audioSrc = GetComponentInChildren<AudioSource>(true);
	}
	// Use this for initialization
	void Start() {

	}

	// Update is called once per frame
	void Update () {
		
	}

	void OnDisable() {
		if (audioSrc != null) audioSrc.time = 0;
	}
}
