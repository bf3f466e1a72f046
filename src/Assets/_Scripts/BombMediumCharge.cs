/*
 * Drives a bomb-style medium charge through the owner's medium projectile rather than this
 * object's own particles. Starting creates the projectile, shows it and plays its core effect;
 * stopping hides it; the charge multiplier is passed on to the projectile.
 */
using UnityEngine;
using UnityEngine.UI;

public class BombMediumCharge : MediumCharge {
    /// <summary>
    /// When true, each override then also runs the MediumCharge behaviour, which includes particle
    /// scaling, charge sound and this object's own effects.
    /// </summary>
    public bool useBase = false;
    public override void SetChargeMult(float mult, float maxMult) {
        if(owner.skillMediumProjectile != null) owner.skillMediumProjectile.SetMult(mult, maxMult);
        if(useBase) base.SetChargeMult(mult, maxMult);
    }
    public override void StartCharging()
    {
        owner.CreateSkillMediumProjectile();
        if(owner.skillMediumProjectile != null) owner.skillMediumProjectile.gameObject.SetActive(true);
        ParticleSystem core = owner.skillMediumProjectile.GetComponent<SkillBomb>().core;
        if(core != null) core.Play(true);
        if (useBase) base.StartCharging();
    }
    public override void StopCharging()
    {
        if(owner.skillMediumProjectile != null) owner.skillMediumProjectile.gameObject.SetActive(false);
        if (useBase) base.StopCharging();
    }
}
