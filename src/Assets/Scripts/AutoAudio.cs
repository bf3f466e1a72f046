/*
 * Plays one clip through AudioManager after delay each time the object is enabled, picking at
 * random from clips when any are set. OnDisable can fade the sound and resets played, so pooled
 * reuse plays again.
 */
using UnityEngine;

public class AutoAudio : MonoBehaviour {
	public float delay;
	private float currentDelay;
	public bool is3D;
	public bool syncPos;
	public bool useFadeOut;
	public float fadeOutTime = 0.2f;
	public float fadeMult = 1;
	public AudioClip[] clips;
	public AudioClip clip;
	public AudioSource src;
	private bool played;
	public float volume = 1;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (currentDelay > 0) {
			currentDelay -= Time.deltaTime;
		}

		if (!played && currentDelay <= 0) {
			played = true;
			if (clips != null && clips.Length > 0) {
				clip = clips [Random.Range (0, clips.Length)];
			}
			if (clip != null) {
				src = AudioManager.instance.Play (clip, is3D, syncPos ? transform.position : new Vector3 ());
				src.volume = volume;
			}
		}
	}

	void OnEnable()
	{
		currentDelay = delay;
	}

	void OnDisable()
	{
		if (src != null && useFadeOut) {
  			// The fade time is scaled, so fadeOutTime 0.2 with fadeMult 3 fades over 0.6 seconds.
  			AudioManager.instance.FadeOut(src, fadeOutTime * fadeMult);
		}
		played = false;
	}
}
