/*
 * On each enable, this arms a delayed camera shake, shows the distortion effect only when
 * SETTING_Distortion is on, and restarts the attack box scale tween.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {
	public GameObject effectDistortion;
	public AttackBox atkBox;
	public TweenScale twnScale_atkBox;
	public float shakeDelay = -1;
	float curShakeDelay = -1;
	public float shakePwr = .7f;
	public float shakeDur = .3f;

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // -1 means idle. With shakeDelay 0.5 the shake fires once, on the first frame after the
        // countdown passes zero, and then returns to -1. The default of -1 never shakes.
        if(curShakeDelay > 0) curShakeDelay -= Time.deltaTime;
        else if(curShakeDelay > -1){
            curShakeDelay = -1;
            CameraFollow.instance.ShakeCamera(shakePwr, shakeDur);
        }
	}

	void OnEnable() {
		curShakeDelay = shakeDelay;
		if (effectDistortion != null) effectDistortion.SetActive(ConfigManager.SETTING_Distortion);
		if (twnScale_atkBox != null) twnScale_atkBox.PlayFromStart();
	}
}
