/*
 * Acts as a loader scene that loads build index 1 at once on Start. The async path holds
 * activation until the load is nearly done, then Update lets the scene switch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class BufferManager : MonoBehaviour {

	AsyncOperation async;

	private IEnumerator LoadSceneAsync(int index) {
		async = SceneManager.LoadSceneAsync(index);
		async.allowSceneActivation = false;
		yield return async;
	}

	public void LoadScene(int sceneIndex, bool instantly = true) {
		if (instantly) {
			SceneManager.LoadScene(sceneIndex);
		} else {
			StartCoroutine(LoadSceneAsync(sceneIndex));
		}
	}

	// Use this for initialization
	void Start () {
		LoadScene(1);
	}
	
	// Update is called once per frame
	void Update () {
		if (async != null) {
			float progress = async.progress;
			// While activation is held, Unity stops reporting progress at 0.9, so 0.89 detects a
			// finished load.
			if (async.progress >= 0.89f) {
				progress = 1f;
				async.allowSceneActivation = true;
			}
		}
	}
}
