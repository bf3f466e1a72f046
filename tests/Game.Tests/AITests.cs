/*
 * Drives the boss's AIController (gm.aiCtrl, steering char1) and the hero's (aiCtrl2) through live
 * duels with Goku as the hero. Start builds the duel and runs one frame. Fight then steps frames
 * until a condition holds, and some conditions latch a flag with |= because what they look for may
 * last only a frame. Shoot fakes the player's Ki Blast so the defensive reactions have something
 * to answer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AITests
{
    // Steps frames (at most seconds of game time) until done says so.
    static bool Fight(GameManager gm, float seconds, Func<bool> done)
    {
        // At 60 frames a second, 1.5 seconds gives 90 frames; done is checked before each Step and
        // once more after the last one.
        for (int i = 0; i < seconds * 60; i++)
        {
            Duel.Idle();
            if (done())
            {
                return true;
            }
            Host.Step();
        }
        return done();
    }

    static GameManager Start(string player, string boss, float stageLevel, float gameTime = 90)
    {
        GameManager gm = Duel.Build(player, boss, "Map1", story: false, stageLevel: stageLevel);
        GameManager.gameTime = gameTime;
        Duel.WarmUp();
        Duel.Idle();
        Host.Step();
        return gm;
    }

    [Fact]
    public void DifficultyComesFromStageLevelAndHeroConfig()
    {
        // Stage 14 with the Hulk's config gives the boss three skills and every ability checked
        // here, while the hero's aiCtrl2 keeps a 0.5 melee chance.
        GameManager gm = Start("Goku", "Hulk", 14);
        AIController boss = gm.aiCtrl;

        Assert.Equal(new[] { "Ki Blast", "Mini Kame", "Energy Bomb" }, boss.availableSkills);
        Assert.Equal(0.7f, boss.aiOffMeleeChance);
        Assert.Equal(0.2f, boss.aiOffRanShield);
        Assert.Equal(0.5f, gm.aiCtrl2.aiOffMeleeChance);
        Assert.Equal(0.7f, boss.stopEnemyFocusChance);
        Assert.True(boss.canUseShield && boss.canUseMultiKnockdown && boss.canUseSkill3);
        Assert.InRange(boss.currentChangeHeightTimeR, 0.8f, 1.5f);
        Assert.InRange(boss.currentManaToStartFocus, 0.3f, 0.8f);

        // ApplyDifLevel rereads the static stage level, so at 0 the same controller loses the
        // shield, second skill, knockdown and heavy attack.
        GameManager.stageLevel = 0;
        boss.ApplyDifLevel();
        Assert.Equal(0.1f, boss.stopEnemyFocusChance);
        Assert.False(boss.canUseShield || boss.canUseSkill2 || boss.canKnockdown || boss.canUseHeavy);
    }

    [Fact]
    public void BossFocusesWhenLowPicksSkillsOffCooldownAndPursuesWithMeleeAndSkills()
    {
        GameManager gm = Start("Goku", "Hulk", 14);
        AIController ai = gm.aiCtrl;
        BaseCharacter boss = gm.char1;
        var actions = new HashSet<string>();
        bool aimed = false, fired = false;
        ai.onAction = a =>
        {
            actions.Add(a);
            if (a == "START CHARGING")
            {
                aimed |= Math.Sign(boss.targetFirePos.x - boss.animChargeContainer.position.x) == Math.Sign(gm.char0.transform.position.x - boss.transform.position.x);
            }
        };

        // No mana starts focus and full mana ends it, unless health is low, which keeps focus
        // going until health is restored.
        boss.mana = 0;
        Assert.True(ai.TakeAction());
        Assert.True(boss.isUsingFocus);
        boss.mana = boss.maxMana;
        Assert.True(ai.TakeInstantAction());
        Assert.False(boss.isUsingFocus);
        Assert.Contains("STOP FOCUSING", actions);
        boss.health = boss.maxHealth * 0.1f;
        ai.UseFocus(false); // focusing for health goes on while the mana is full
        ai.TakeInstantAction();
        Assert.True(boss.isUsingFocus);
        boss.health = boss.maxHealth;
        Assert.True(ai.TakeInstantAction());
        Assert.False(boss.isUsingFocus);

        // availableSkills is ordered Ki Blast, Mini Kame, Energy Bomb, so cooling slots 0 and 2
        // leaves slot 1; with all three cooling, the forced slot 0 stays selected.
        boss.AddSkillCooldown("Ki Blast", 1);
        boss.AddSkillCooldown("Energy Bomb", 1);
        ai.SelectRandomSkill();
        Assert.Equal(1, boss.SelectedSkillSlot);
        boss.AddSkillCooldown("Mini Kame", 1);
        boss.ForceEquipSkillSlot(0);
        ai.SelectRandomSkill();
        Assert.Equal(0, boss.SelectedSkillSlot);

        ai.enableSkills = false;
        // struck latches a swing or heavy attack, since either may come and go before the height
        // change is seen.
        bool struck = false;
        Assert.True(Fight(gm, 20, () => (struck |= actions.Contains("ATTACK") || boss.isUsingHeavyAttack) && actions.Contains("CHANGE HEIGHT")));
        ai.enableSkills = true;
        ai.enableMelee = false;
        // aimed, set at START CHARGING, checks that the fire target lay on the hero's side of the
        // charge container.
        Assert.True(Fight(gm, 20, () => fired |= gm.projectiles.Exists(p => p.owner == boss)));
        Assert.True(aimed);
        Assert.Contains("START SKILL PURSUIT", actions);
        Assert.Contains("RELEASE CHARGING", actions);
    }

    // A player's Ki Blast flying at the boss's height, as BaseCharacter.UseSkillMedium launches it.
    static SkillProjectile Shoot(GameManager gm, float x)
    {
        BaseCharacter from = gm.char0;
        // A pooled projectile gets every field the launch reads: slot 0's skill data, owner,
        // damage, a multiplier of 1 and speed.
        var p = PoolManager.GetObject("Prefabs/Effects/Ki Blast").GetComponent<SkillProjectile>();
        p.skillData = from.GetSkillDataAt(0);
        p.owner = from;
        p.damage = p.skillData.damage;
        p.SetMult(1, p.skillData.maxMult);
        p.transform.position = new Vector3(x, gm.char1.transform.position.y, 0);
        p.moveSpeed = p.skillData.moveSpeed;
        p.Launch(Vector3.right, false);
        return p;
    }

    [Fact]
    public void BossDodgesAnIncomingProjectileToTheClosestSafeHeight()
    {
        GameManager gm = Start("Goku", "Hulk", 14);
        AIController ai = gm.aiCtrl;
        BaseCharacter boss = gm.char1;
        // With no block chance and no shield, melee or skills, evading is the boss's only answer
        // to the shot 12 units to its left.
        ai.aiDefRanBlock = 0;
        ai.canUseShield = ai.enableMelee = ai.enableSkills = false;
        var actions = new List<string>();
        ai.onAction = actions.Add;
        float health = boss.health;

        SkillProjectile shot = Shoot(gm, boss.transform.position.x - 12);
        Fight(gm, 1, () => actions.Contains("EVADE"));

        Assert.Contains("EVADE", actions);
        Assert.Equal(1, ai.evadeToHeight);
        bool rose = false;
        // The boss must reach height 1 and the shot pass a unit beyond it with no health lost.
        Assert.True(Fight(gm, 1.5f, () => (rose |= boss.heightLevel == 1) && shot.transform.position.x > boss.transform.position.x + 1));
        Assert.Equal(health, boss.health);
    }

    [Fact]
    public void AutoPlayFightsAWholeMatchToAWinnerAndTheScoreBoard()
    {
        // Goku against Goku on stage 0, with 15 seconds of game time and a one-second end delay,
        // keeps the match short.
        GameManager gm = Start("Goku", "Goku", 0, 15);
        GameManager.gameEndDelay = 1;
        gm.aiDebugger.gameObject.SetActive(true);
        var heroActions = new List<string>();
        gm.aiCtrl2.onAction = heroActions.Add;

        // Auto disables the player's controller and hands the hero to aiCtrl2, so AI plays both
        // sides until the score board shows.
        gm.OnAutoClicked(true);

        Assert.False(gm.charCtrl.enabled);
        Assert.True(gm.aiCtrl2.gameObject.activeSelf);
        Assert.True(Fight(gm, 200, () => gm.scoreBoard.gameObject.activeSelf));
        Assert.Contains(gm.gameWinner, new[] { 0, 1 });
        Assert.Equal(GameManager.winScore, gm.gameWinner == 0 ? gm.char0Score : gm.char1Score);
        Assert.Equal(gm.gameWinner == 0 ? "VICTORY" : "DEFEATED", gm.scoreBoard.txtTitle.text);
        Assert.NotEmpty(heroActions);
        Assert.False(string.IsNullOrEmpty(gm.aiDebugger.txtAction.text));
    }

    [Fact]
    public void ReactionBlocksOrShieldsByWeightAndShieldsOutOfAKnockdownWhenABeamCharges()
    {
        GameManager gm = Start("Goku", "Hulk", 14);
        AIController ai = gm.aiCtrl;
        BaseCharacter boss = gm.char1, hero = gm.char0;
        var actions = new List<string>();
        ai.onAction = actions.Add;
        ai.enableMelee = ai.enableSkills = false;
        // Zero evade and melee-block chances leave the ranged block and shield weights to pick the
        // reaction; 0.15 seconds puts the shot in flight.
        ai.aiDefRanEvade = ai.aiDefMelEvade = ai.aiDefMelBlock = 0;
        Shoot(gm, boss.transform.position.x - 12);
        Host.Run(0.15f);

        ai.aiDefRanShield = 0;
        ai.CheckIncomingDanger();
        Assert.True(ai.TakeReaction());
        Assert.Equal("BLOCK", actions[actions.Count - 1]);

        ai.aiDefRanBlock = 0;
        ai.aiDefRanShield = 1;
        float mana = boss.mana;
        // The shield is the sonic blast: it costs that skill's mana and starts its cooldown.
        Assert.True(ai.TakeReaction());
        Assert.Equal("SHIELD", actions[actions.Count - 1]);
        Assert.Equal(mana - boss.sonicBlastData.mana, boss.mana);
        Assert.True(boss.CheckSkillCoolingDown(boss.sonicId));

        // Cleared cooldowns free the shield again for the hero's charge once the knockdown has
        // ended.
        boss.skillsCooldown.Clear();
        boss.PlayAnimGetHitKnockdown(true);
        Assert.True(Fight(gm, 5, () => !boss.isKnockdown));
        actions.Clear();
        hero.SelectedSkillSlot = 1;
        hero.StartChargingMedium();
        Assert.True(Fight(gm, 1, () => actions.Contains("SHIELD")));
    }
}
