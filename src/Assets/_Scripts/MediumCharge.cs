/*
 * Shows the particles and sound of a skill being charged by its owner, with virtual steps that
 * subclasses override. StartCharging activates the object, restarts the particles and resets the
 * scale. SetChargeMult grows particle start sizes as the charge builds, and StopCharging stops the
 * effects and fades the sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class MediumCharge : MonoBehaviour {
    public SkillData sd;
    private ParticleSystem _effectMain;
    public ParticleSystem effectMain { 
        get { if (_effectMain == null) _effectMain = GetComponent<ParticleSystem>(); return _effectMain; }
        set { _effectMain = value; }
    }

    public GameObject prefab_effectPreLaunch;
    public ParticleSystem effectPreLaunch;
    public AudioClip acCharge;
    AudioSource asCharge;
    public BaseCharacter owner;
	/// <summary>
	/// Holds start sizes captured on the first SetChargeMult, so later scaling multiplies the
	/// originals instead of compounding.
	/// </summary>
	public Dictionary<ParticleSystem, float> oriSize;

    public float currentScale = 1;
    public bool isMultScale = true;
	// Use this for initialization
	void Awake () {
		
	} 

	// Use this for initialization
	protected virtual void Start () {
		
	}
	
	// Update is called once per frame
	protected virtual void Update () {
        
	}

	public virtual void StartCharging() {
        if (acCharge != null) asCharge = AudioManager.instance.Play(acCharge, false);
		gameObject.SetActive(true);
        effectMain.Clear(true);
        effectMain.Play(true);
		transform.localScale = Vector3.one;
	}

	public virtual void StopCharging() {
		effectMain.Stop(true);
        if(effectPreLaunch != null) effectPreLaunch.Stop(true);
        if (asCharge != null) AudioManager.instance.FadeOut(asCharge, .2f);
    }

    public virtual void SetChargeMult(float mult, float maxMult) {
		if (isMultScale) {
			if(oriSize == null) {
				oriSize = new Dictionary<ParticleSystem, float>();
				ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>(true);
				for (int i = 0; i < pss.Length; i++) {
					oriSize.Add(pss[i], pss[i].startSize);
				}
			}
			// The scale steps with whole multipliers: mult 2.7 with maxMult 4 gives 2/4+1 = 1.5.
			// Sizes are rewritten only when this value changes.
			var curScale = Mathf.Floor(mult) / maxMult + 1;
			if(curScale != currentScale) {
				currentScale = curScale;
				foreach (KeyValuePair<ParticleSystem, float> kvp in oriSize) {
					kvp.Key.startSize = kvp.Value * curScale;
				}
			}
		}
	}

    public virtual void PlayEffectPreLaunch() {
		// Skills whose id contains "Mini Kame" use the owner's shared pre-launch effect instead of
		// this object's.
		if (sd.id.Contains("Mini Kame")) {
			effectPreLaunch = owner.effect_preMiniKame;
		}
		if (effectPreLaunch != null) {
			effectPreLaunch.gameObject.SetActive(true);
			effectPreLaunch.Clear(true);
			effectPreLaunch.Play(true);
		}
	}
}
