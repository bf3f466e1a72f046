/*
 * Checks dashing, flying, melee, heavy attacks, skills, focus, the sonic blast and death, each
 * from a fresh duel built by Fight. Fight zeroes both heroes' crit rates and mana and health
 * regeneration and the player's ulti gain, so health, mana and ulti change only through the action
 * under test, and the expected values are written as formulas over the heroes' fields. Swing and
 * Charge replay an input together with the clip frames it would play. Shown reads a hit effect
 * under critContainer, and Place sets a hero on the ground line.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

// BaseCharacter's actions in a duel: Goku (player, char0) against Ironman (boss, char1), the boss's AI off.
// Hits come from the 2D triggers; the animation events a clip would raise are called as the clip would.
public class CombatTests
{
    GameManager gm;
    BaseCharacter a, b;

    void Fight()
    {
        gm = Duel.Build("Goku", "Ironman", "Map1", false, 0);
        Duel.WarmUp();
        gm.OnAuto2Clicked(false);
        a = gm.char0;
        b = gm.char1;
        a.critRate = b.critRate = 0;
        a.genManaPerSec = b.genManaPerSec = a.genHPPerSec = b.genHPPerSec = a.genUltiPerSec = 0;
        Duel.Run(0.1f);
    }

    static void Place(BaseCharacter bc, float x)
    {
        bc.TeleportTo(new Vector2(x, GameManager.height0));
    }

    [Fact]
    public void DashIsClampedByRangeEnemyAndMapAndStopsWhenObstructed()
    {
        Fight();
        Assert.True(a.transform.localScale.x < 0); // faces the boss on its right
        a.DashTo(new Vector3(-20, GameManager.height0, 0));
        Duel.Run(1f);
        // From the start x of -2.5, a target 17.5 units further left is cut to maxDashRange.
        Assert.Equal(-2.5f - ConfigManager.maxDashRange, a.transform.position.x, 3);

        Place(b, 5);
        Place(a, -4);
        a.DashTo(new Vector3(-20, GameManager.height0, 0));
        Duel.Run(1f);
        // Here the enemy sets the limit: the hero ends maxCharDistance left of the boss at 5,
        // short of a full dash.
        Assert.Equal(5 - GameManager.maxCharDistance, a.transform.position.x, 3);

        Place(b, 12);
        Place(a, 13.5f);
        Duel.Run(0.1f);
        Assert.True(a.transform.localScale.x > 0); // now faces left
        a.DashTo(new Vector3(20, GameManager.height0, 0));
        Duel.Run(1f);
        // With the boss behind at 12, a dash right stops at the map's edge, half of mapWidth.
        Assert.Equal(GameManager.mapWidth / 2, a.transform.position.x, 3);

        Place(a, 11.2f);
        a.DashTo(new Vector3(20, GameManager.height0, 0));
        Duel.Run(0.5f);
        // Only 0.8 from the boss at 12, a dash toward it does not move the hero and leaves the
        // dash state at once.
        Assert.Equal(11.2f, a.transform.position.x, 3);
        Assert.False(a.isDashing);
    }

    [Fact]
    public void ZonesAndTeleportChangeHeightAndFlyingSpendsManaUntilTheFall()
    {
        Fight();
        a.ToZone2(a.transform.position.x);
        Assert.True(a.isFlying && a.isChangingHeight);
        Duel.Run(0.6f);
        Assert.Equal(2, a.heightLevel);
        Assert.Equal(GameManager.height2, a.transform.position.y, 3);
        float mana = a.mana;
        Duel.Run(1f);
        // Flying drains flyManaPerSec each second; the comparison is to one decimal place.
        Assert.Equal(mana - a.flyManaPerSec, a.mana, 1);

        a.ToZone1(a.transform.position.x);
        Duel.Run(0.6f);
        Assert.Equal(1, a.heightLevel);
        // At 0.05 mana the flight can't be paid for, so the hero falls to height 0 and stops
        // flying.
        a.mana = 0.05f;
        Duel.Run(0.6f);
        Assert.Equal(0, a.heightLevel);
        Assert.False(a.isFlying);
        Assert.Equal(GameManager.height0, a.transform.position.y, 3);

        // A y of 2.5 lands on height2 and leaves the hero flying.
        a.TeleportTo(new Vector2(1, 2.5f));
        Assert.Equal(new Vector3(1, GameManager.height2, 0), a.transform.position);
        Assert.True(a.isFlying);
        // During the Attack clip a teleport is refused, so x stays 1.
        a.animator.Play("Attack");
        Host.Step();
        a.TeleportTo(new Vector2(-3, 0));
        Assert.Equal(1f, a.transform.position.x);

        a.bce.SetPos("0,0,0"); // the clip event that shifts the hero, on a device with a decimal comma
        Vector3 home = a.transform.localPosition;
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // Under de-DE a culture-bound parse would read 0.5 as 5, so the expected shift of 0.5 and
        // 1.5 shows SetPos reads points whatever the culture; the culture is restored before the
        // assert so a failure can't leak it into later tests.
        a.bce.SetPos("0,0.5,1.5");
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(home + new Vector3(-1.5f, 0.5f), a.transform.localPosition);
    }

    // One swing: the attack trigger, then the clip's attack frame; the box strikes after its delay.
    void Swing(int frame)
    {
        a.Attack();
        a.bce.OnAttack(frame);
        Duel.Run(0.15f);
    }

    bool Shown(string effect)
    {
        // Find gives null when critContainer has no child of that name, so a missing effect reads
        // as not shown.
        Transform t = gm.critContainer.Find(effect);
        return t != null && t.gameObject.activeSelf;
    }

    [Fact]
    public void MeleeHitsThroughTriggersBlockedOrNotWithStunComboScoreCritAndMiss()
    {
        Fight();
        // 0.9 units puts the boss in reach, and its Attack clip keeps it from blocking, which
        // standing idle would do.
        Place(b, a.transform.position.x + 0.9f);
        b.animator.Play("Attack");
        Duel.Run(0.05f);
        a.mana = 50;
        float hp = b.health;
        int attacks = 0;
        a.onTriggerAttack = () => attacks++;
        Swing(0);
        // Melee damage is reduced by armor; skill damage later in this class is reduced by resist.
        float dmg = a.baseDamage * (1 - b.bonusArmor);
        Assert.Equal(hp - dmg, b.health, 2);
        Assert.True(b.isStunned);
        Assert.Equal(50 + a.manaPerMeleeHit, a.mana, 3);
        Assert.Equal(1, gm.comboHitCount);
        Assert.Equal(dmg, gm.score, 2);
        a.Attack(); // resting between swings
        Assert.Equal(1, attacks);

        a.critRate = 1;
        hp = b.health;
        // 0.3 seconds lets the stun and the rest between swings pass before the next swing.
        Duel.Run(0.3f);
        Swing(1);
        Assert.Equal(hp - dmg * a.critMult, b.health, 2);
        Assert.True(Shown("CritEffect"));
        Assert.Equal(2, gm.comboHitCount);

        b.animator.Play("IdleStay"); // standing still blocks: no crit, part of the damage taken from mana
        Duel.Run(0.3f);
        hp = b.health;
        float mp = b.mana;
        Swing(2);
        // A blocked hit is split by shieldHealthToMana: for example, 10 damage at 0.3 costs 7
        // health and 3 mana.
        Assert.Equal(hp - dmg * (1 - b.shieldHealthToMana), b.health, 2);
        Assert.Equal(mp - dmg * b.shieldHealthToMana, b.mana, 2);
        Assert.True(b.effectMiniShield.isPlaying);
        b.mana = 2;
        hp = b.health;
        Duel.Run(0.3f);
        Swing(0);
        // With only 2 mana, the mana absorbs 2 and health takes the rest, so 10 damage would cost
        // 8 health.
        Assert.Equal(hp - dmg + 2, b.health, 2);
        Assert.Equal(0, b.mana);

        Duel.Run(0.3f);
        b.TeleportTo(new Vector2(b.transform.position.x, GameManager.height1)); // another height: the swing misses
        hp = b.health;
        Swing(0);
        Duel.Run(0.1f);
        Assert.Equal(hp, b.health);
        Assert.True(Shown("MissEffect"));
    }

    [Fact]
    public void HeavyAttackDashesThroughTheEnemyRangeAndCooldownAllowing()
    {
        Fight();
        AttackBox heavy = a.abHeavyAttack;
        Place(a, 1);
        Duel.Run(0.05f);
        a.UseHeavyAttack(); // too close
        Assert.False(a.isUsingHeavyAttack);

        // Back at -2.5 the heavy attack can start, and the boss's Attack clip keeps it from
        // blocking the hit.
        Place(a, -2.5f);
        b.animator.Play("Attack");
        Duel.Run(0.05f);
        int attacks = 0;
        a.onTriggerAttack = () => attacks++;
        float hp = b.health;
        a.UseHeavyAttack();
        Assert.True(a.isUsingHeavyAttack);
        Duel.Run(0.5f);
        Assert.Equal(hp - heavy.damage * (1 - b.bonusArmor), b.health, 2);
        Assert.Equal(3 * a.baseDamage, heavy.damage);
        Assert.False(a.isUsingHeavyAttack);
        // The dash ends 1 to 2 units short of the boss, where the queued swing then lands.
        Assert.InRange(b.transform.position.x - a.transform.position.x, 1, 2);
        Assert.Equal(1, attacks); // the queued swing once there

        Place(a, -2.5f);
        Duel.Run(0.5f);
        a.UseHeavyAttack(); // cooling down
        Assert.False(a.isUsingHeavyAttack);
        // The heavy attack's cooldown shows on the dash cooldown image.
        Assert.True(a.hud.imgDashCD1.fillAmount > 0);
    }

    // Charges the selected skill at the boss as the player's hold does: the trigger's clip, then frames.
    void Charge(string clip, float seconds)
    {
        a.targetFirePos = b.transform.position;
        a.StartChargingMedium();
        a.animator.Play(clip);
        Duel.Run(seconds);
    }

    [Fact]
    public void KameChargesWithManaReleasesAndKnocksDownAtFullPowerThenCoolsDown()
    {
        Fight();
        // Picking slot 2 with canSkill2 off and then slot 1 must end on Mini Kame, with the kame
        // hardpoint and the charge effect under the front belly mount.
        a.canSkill2 = false;
        a.SelectedSkillSlot = 2;
        a.SelectedSkillSlot = 1;
        Assert.Equal("Mini Kame", a.skillDataSmall.id);
        Assert.Same(a.hardPoint_kame, a.currentHardPoint);
        Assert.Same(a.mount_bellyFront, a.mediumCharge[0].transform.parent);
        Assert.True(gm.skillSlots[1].isOn);
        // The boss hovers at height1, and with no fly cost its mana can't run out and drop it.
        b.TeleportTo(new Vector2(2.5f, GameManager.height1));
        b.flyManaPerSec = 0;

        SkillData kame = a.skillDataSmall;
        Charge("Kame_charge", 2.5f);
        // Full power takes (maxMult - 1) / multPerSec seconds at kame.mana * multPerSec *
        // MediumChargeManaRate a second, which is (maxMult - 1) * kame.mana * rate: with maxMult
        // 3, mana 10 and rate 0.5 that is 10 on top of the kame.mana paid to start.
        float chargeMana = (kame.maxMult - 1) / kame.multPerSec * kame.mana * kame.multPerSec * ConfigManager.MediumChargeManaRate;
        Assert.InRange(a.mana, a.maxMana - kame.mana - chargeMana - 0.5f, a.maxMana - kame.mana - chargeMana);
        Assert.Equal(kame.maxMult, a.totalMedChargeMult);
        Assert.Equal("x3", gm.uiPowerMult.txtMult.text);
        Assert.True(a.mediumCharge[0].effectMain.isPlaying);
        Assert.True(gm.targetLock.lrPointerT.gameObject.activeSelf);

        float hp = b.health;
        a.ReleaseMedium();
        Duel.Run(0.4f);
        // A skill hit scales with the charge multiplier and is reduced by resist, not armor.
        Assert.Equal(hp - kame.damage * kame.maxMult * (1 - b.bonusResist), b.health, 2);
        Assert.True(b.isKnockdownFlying);
        // OnKnockdownStart is the clip event that swaps the hit box to its knockdown size.
        b.bce.OnKnockdownStart();
        Assert.Equal(b.hitBoxKnockdown.size, b.hitBox.size);
        Assert.True(gm.skillSlotProgs[1].fillAmount > 0);
        float mana = a.mana;
        a.StartChargingMedium(); // cooling down
        Assert.Equal(mana, a.mana);

        Duel.Run(0.4f); // flown off and fallen
        Assert.True(b.isKnockdown && !b.isKnockdownFlying);
        // The hit threw the boss right from 2.5 and brought it from height1 down to the ground.
        Assert.True(b.transform.position.x > 3);
        Assert.Equal(GameManager.height0, b.transform.position.y);
        Assert.Equal(0, b.heightLevel);
        bool recovered = false;
        b.onKnockdownRecover = () => recovered = true;
        // 1.2 seconds covers the rest of the knockdown, and recovery restores the standing hit
        // box.
        Duel.Run(1.2f);
        Assert.True(recovered);
        Assert.False(b.isKnockdown);
        Assert.Equal(b.hitBoxStand.size, b.hitBox.size);
    }

    [Fact]
    public void UltimateButtonNeedsAFullMeterAndManaThenKnocksTheEnemyDown()
    {
        Fight();
        SkillData ulti = a.skillDataUlti;
        Assert.Equal("Kamehameha", ulti.id);
        float hp = b.health;
        // One short of a full meter, the button does nothing and mana stays full.
        a.ulti = a.maxUlti - 1;
        gm.onMouseDown_Ultimate();
        Assert.Equal(a.maxMana, a.mana);
        a.ulti = a.maxUlti;
        // A full meter with mana one short of the cost is refused too: nothing is spent and no
        // damage lands.
        a.mana = ulti.mana - 1;
        gm.onMouseDown_Ultimate();
        Duel.Run(0.4f);
        Assert.Equal(ulti.mana - 1, a.mana);
        Assert.Equal(a.maxUlti, a.ulti);
        Assert.Equal(hp, b.health);

        a.mana = a.maxMana;
        gm.onMouseDown_Ultimate();
        // A successful ultimate takes its mana and empties the meter at once, and the hit lands
        // within 0.25 seconds.
        Assert.Equal(a.maxMana - ulti.mana, a.mana);
        Assert.Equal(0, a.ulti);
        Duel.Run(0.25f);
        Assert.Equal(hp - ulti.damage * (1 - b.bonusResist), b.health, 2);
        Assert.True(b.isKnockdown);
    }

    [Fact]
    public void KiBlastFliesIntoTheBlockAndTheBombFallsOnItsTarget()
    {
        Fight();
        a.mana = 5;
        a.StartChargingMedium(); // not enough mana
        // -1 marks no charge in progress, and the refusal turns on the mana warning tween.
        Assert.Equal(-1, a.currentMediumChargeTime);
        Assert.True(a.hud.twnAlpha_manaWarning.enabled);

        a.mana = a.maxMana;
        Charge("KiBlast_charge", 0.1f);
        float hp = b.health, mp = b.mana;
        a.ReleaseMedium();
        Duel.Run(0.1f);
        // The shot is found in gm.projectiles by its owner and must move right between frames.
        SkillProjectile shot = gm.projectiles.Find(p => p.owner == a);
        float x = shot.transform.position.x;
        Duel.Run(0.1f);
        Assert.True(shot.transform.position.x > x);
        Duel.Run(0.4f);
        // skillDataSmall is the selected slot's skill, here the Ki Blast and after slot 2 the
        // bomb; the idle boss blocks, so the hit splits between health and mana.
        float dmg = a.skillDataSmall.damage * a.skillPowerMult * (1 - b.bonusResist);
        Assert.Equal(hp - dmg * (1 - b.shieldHealthToMana), b.health, 2);
        Assert.Equal(mp - dmg * b.shieldHealthToMana, b.mana, 2);

        // OnFinish1Throw is the clip event that ends the throw before the next charge.
        a.bce.OnFinish1Throw();
        a.animator.Play("IdleStay");
        Duel.Run(0.1f);
        a.SelectedSkillSlot = 2;
        Assert.Same(a.hardPoint_bomb, a.currentHardPoint);
        Charge("SpiritBomb_charge", 2.5f);
        // bombTarget ends at the boss's x, where Charge aimed.
        Assert.Equal(b.transform.position.x, a.bombTarget.x, 1);
        hp = b.health;
        a.ReleaseMedium();
        Duel.Run(1f);
        SkillProjectile bomb = gm.projectiles.Find(p => p is SkillBomb);
        // A second after release the bomb is still above height2, and over the next two seconds it
        // falls for three times the bomb's damage.
        Assert.True(bomb.transform.position.y > GameManager.height2);
        Duel.Run(2f);
        Assert.Equal(hp - a.skillDataSmall.damage * 3 * (1 - b.bonusResist), b.health, 2);
        Assert.True(b.isKnockdown);
    }

    [Fact]
    public void FocusRegeneratesUntilHitAndSonicBlastSpendsManaAndCoolsDown()
    {
        Fight();
        a.genHPPerSec = 2;
        a.genUltiPerSec = 1;
        a.mana = 10;
        a.ulti = 0;
        a.health = 500;
        // In one second of channel, focus adds focusManaPerSec, heals 2 times focusHealthRegenMult
        // (6 at a multiplier of 3) and turns an ulti gain of 1 a second into 3.
        a.UseSkillFocus();
        a.animator.Play("PowerUp_channel");
        Duel.Run(1f);
        Assert.True(a.isUsingFocus);
        Assert.Equal(10 + a.focusManaPerSec, a.mana, 0);
        Assert.Equal(500 + 2 * a.focusHealthRegenMult, a.health, 0);
        Assert.Equal(3, a.ulti, 0);

        Place(b, a.transform.position.x + 0.9f);
        // The boss's attack frame alone, without its trigger, hits: focus breaks, the hero is
        // stunned, and a stunned hero can't focus.
        b.bce.OnAttack(0);
        Duel.Run(0.15f);
        Assert.False(a.isUsingFocus);
        Assert.True(a.isStunned);
        a.UseSkillFocus(); // stunned
        Assert.False(a.isUsingFocus);

        Duel.Run(0.3f);
        a.mana = 20;
        a.UseSkillSonicBlast(); // not enough mana
        Assert.Equal(0, a.totalShieldActivations);
        // 50 mana pays for the blast, which damages the boss and starts the shield cooldown shown
        // on imgShieldCD1.
        a.mana = 50;
        float hp = b.health;
        a.UseSkillSonicBlast();
        Duel.Run(0.2f);
        Assert.Equal(50 - a.sonicBlastData.mana, a.mana, 3);
        Assert.True(b.health < hp);
        Assert.True(a.hud.imgShieldCD1.fillAmount > 0);
        a.UseSkillSonicBlast(); // cooling down
        Assert.Equal(1, a.totalShieldActivations);
    }

    [Fact]
    public void LethalHitEndsTheRoundUnlessTheHeroCannotDie()
    {
        Fight();
        float health = b.health;
        Assert.Equal(30, b.TakeHit(30, null)); // damage with no attack box behind it
        Assert.Equal(health - 30, b.health);

        b.canDie = false; // as training and the tutorial set it
        // With canDie off, zero health neither kills nor ends the round.
        b.health = 0;
        Assert.False(b.isDead);
        Assert.True(GameManager.instance.isBothAlive);

        // A lethal swing kills the boss, scores a round for the player, records the last hit's
        // damage and turns off the loser's hit box.
        b.canDie = true;
        b.health = 10;
        Place(b, a.transform.position.x + 0.9f);
        b.animator.Play("Attack");
        Duel.Run(0.05f);
        Swing(0);
        Assert.True(b.isDead);
        Assert.Equal(1, gm.char0Score);
        Assert.Equal(a.baseDamage * (1 - b.bonusArmor), gm.lastHitDamage, 3);
        Assert.False(b.hitBox.enabled);
        Assert.Equal(0, a.TakeHit(50, b.attackBoxes[0])); // the winner is immortal
    }
}
