/*
 * Plays a heat-distortion pulse each time the object is enabled. The scale tween restarts and the
 * material's _BumpAmt falls from startDistortion toward zero.
 */
using UnityEngine;

public class Heatwave: MonoBehaviour {
	public TweenScale twnScale;
	float currentDistortion;
	public float startDistortion = 40;

	void Awake() {
		if (twnScale == null) twnScale = gameObject.GetComponent<TweenScale>();	
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(currentDistortion > 0){
			// The rate is 60 units per second, so the default 40 fades in about 0.67 seconds.
			currentDistortion -= Time.deltaTime * 60;
			gameObject.GetComponent<Renderer>().material.SetFloat("_BumpAmt", currentDistortion);
		}
	}

	void OnEnable() {
		StartEffect();
	}

	public void StartEffect(){
		twnScale.ResetToBeginning();
		twnScale.PlayForward();
		currentDistortion = startDistortion;
	}
}
