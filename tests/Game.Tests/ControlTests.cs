/*
 * Plays the player's input against a duel with the boss idle. Covers taps, holds, double taps and
 * swipes in tap mode, the two pads in analog mode, switching modes, input refused before the start
 * or while blocked, the skill slot buttons, and Escape in the menu. Touch goes through Duel.Touch
 * in world coordinates and adds a frame. The pad Press holds a button for 0.05 seconds and waits
 * 0.02 after release.
 */
using LitJson;
using UnityEngine;
using Xunit;

public class ControlTests
{
    // A versus match up to FIGHT with the boss's AI off.
    static GameManager Match(bool start = true)
    {
        // With start false the duel is only built, so a test can act before FIGHT.
        GameManager gm = Duel.Build("Goku", "Hulk", "Map1", false, 0);
        if (start)
        {
            Duel.WarmUp();
            gm.OnAuto2Clicked(false);
            Duel.Run(0.1f);
        }
        return gm;
    }

    static void Touch(Vector3 world, float hold = 0.05f, float drag = 0f)
    {
        Duel.Touch(world, hold, drag);
        Host.Step();
    }

    static void Press(AnalogControl pad, int button)
    {
        pad.OnButtonDown(button);
        Duel.Run(0.05f);
        pad.OnButtonUp(button);
        Duel.Run(0.02f);
    }

    [Fact]
    public void TapsOnTheGroundDashAndChangeHeightAndATapOnTheEnemyInReachAttacks()
    {
        GameManager gm = Match();
        BaseCharacter hero = gm.char0, boss = gm.char1;
        // A tap two units right on the ground dashes, and a tap on the boss within reach dashes in
        // and raises the attack trigger within the touch's own frames.
        Touch(hero.transform.position + Vector3.right * 2);
        Duel.Run(1f);
        bool attacked = false;
        hero.onTriggerAttack += () => attacked = true;
        Touch(boss.transform.position); // in reach: dash in to attack
        Assert.True(attacked);
        Duel.Run(1f);

        float x = hero.transform.position.x;
        Touch(hero.transform.position + Vector3.left * 2); // a dash goes as far as maxDashRange
        Duel.Run(1f);
        Assert.Equal(x - ConfigManager.maxDashRange, hero.transform.position.x, 3);
        // A tap straight above the hero at height2's y lifts it to that height.
        Touch(new Vector3(hero.transform.position.x, GameManager.height2));
        Duel.Run(1f);
        Assert.Equal(2, hero.heightLevel);
        Assert.Equal(GameManager.height2, hero.transform.position.y, 3);
    }

    [Fact]
    public void HoldsDoubleTapsAndSwipesUseTheHerosSkills()
    {
        GameManager gm = Match();
        BaseCharacter hero = gm.char0;
        // Holding the mouse on the hero for 0.3 seconds starts focus, and lifting ends it.
        Vector3 screen = Camera.main.WorldToScreenPoint(hero.transform.position);
        Host.SetMouse(screen, true);
        Duel.Run(0.3f);
        Assert.True(hero.isUsingFocus);
        Host.SetMouse(screen, false);
        Duel.Run(0.1f);
        Assert.False(hero.isUsingFocus);

        float mana = hero.mana;
        // Two short taps on the hero make a double tap: the first alone leaves the sonic blast
        // ready, the second fires it, so mana drops by about its cost.
        Touch(hero.transform.position, 0.02f);
        Assert.False(hero.CheckSkillCoolingDown(hero.sonicId));
        Touch(hero.transform.position, 0.02f);
        Assert.True(hero.CheckSkillCoolingDown(hero.sonicId));
        Assert.True(hero.mana < mana - hero.sonicBlastData.mana + 1);
        Duel.Run(0.5f);

        Touch(hero.transform.position, 0.05f, -300f); // away from the enemy
        Touch(hero.transform.position, 0.05f, 100f); // short of minSwipe
        Assert.False(hero.isUsingHeavyAttack);
        // Only the 300 drag toward the enemy passes the swipe threshold and starts the heavy
        // attack.
        Touch(hero.transform.position, 0.05f, 300f);
        Assert.True(hero.isUsingHeavyAttack);
    }

    [Fact]
    public void HoldingOnTheEnemyOutOfReachChargesTheSkillAndLiftingFiresIt()
    {
        GameManager gm = Match();
        BaseCharacter hero = gm.char0, boss = gm.char1;
        // Held on the boss out of reach, the hold charges the skill without moving the hero from
        // its start; lifting ends the charge (-1) and leaves the hero's projectile active.
        Vector3 screen = Camera.main.WorldToScreenPoint(boss.transform.position);
        Host.SetMouse(screen, true);
        Duel.Run(1f);
        Assert.True(hero.currentMediumChargeTime > 0.5f);
        Assert.Equal(hero.transform.position, new Vector3(-GameManager.startCharDistance / 2, GameManager.height0, 0));
        Host.SetMouse(screen, false);
        Duel.Run(0.05f);
        Assert.Equal(-1, hero.currentMediumChargeTime);
        Assert.Contains(Object.FindObjectsOfType<SkillProjectile>(), p => p.owner == hero && p.gameObject.activeInHierarchy);
    }

    [Fact]
    public void AnalogPadsDashChangeHeightFocusAndFireAndTheModeIsSaved()
    {
        GameManager gm = Match();
        CharController ctrl = gm.charCtrl;
        BaseCharacter hero = gm.char0;
        // OnSwitchCtrl swaps the tap container for the pads, relabels the button and writes
        // isAnalog into the stored GameSave, read back here from PlayerPrefs.
        IngameGUIManager.instance.OnSwitchCtrl();
        Assert.True(ctrl.analogContainer.activeSelf && !ctrl.tapContainer.activeSelf);
        Assert.Equal("CONTROL: ANALOG", IngameGUIManager.instance.txtBtnAnalog.text);
        Assert.True(JsonMapper.ToObject(PlayerPrefs.GetString("GameSave"))["settings"]["isAnalog"].ToBool());
        Touch(hero.transform.position + Vector3.left * 2); // taps do nothing in analog mode
        Duel.Run(0.5f);
        Assert.Equal(-GameManager.startCharDistance / 2, hero.transform.position.x);

        // On the left pad, button 3 dashes left by maxDashRange and button 4 raises the hero one
        // level.
        Press(ctrl.actrlLeft, 3);
        Duel.Run(1f);
        Assert.Equal(-GameManager.startCharDistance / 2 - ConfigManager.maxDashRange, hero.transform.position.x, 3);
        Press(ctrl.actrlLeft, 4);
        Duel.Run(1f);
        Assert.Equal(1, hero.heightLevel);

        // Button 0 focuses while held, and the release ends focus at once, with no frame between.
        ctrl.actrlLeft.OnButtonDown(0);
        Duel.Run(0.1f);
        Assert.True(hero.isUsingFocus);
        ctrl.actrlLeft.OnButtonUp(0);
        Assert.False(hero.isUsingFocus);
        Press(ctrl.actrlLeft, 0); // a second press soon after is the sonic blast
        Assert.True(hero.CheckSkillCoolingDown(hero.sonicId));
        Duel.Run(0.5f);

        ctrl.actrlRight.OnButtonDown(3); // held out of reach: the first skill charges at the enemy
        Duel.Run(0.3f);
        Assert.True(hero.currentMediumChargeTime > 0);
        ctrl.actrlRight.OnButtonUp(3);
        Duel.Run(0.05f);
        Assert.Contains(Object.FindObjectsOfType<SkillProjectile>(), p => p.owner == hero && p.gameObject.activeInHierarchy);
        Duel.Run(0.5f);
        Press(ctrl.actrlRight, 2);
        Assert.True(hero.isUsingHeavyAttack);

        IngameGUIManager.instance.OnSwitchCtrl();
        Assert.Equal("CONTROL: TAP", IngameGUIManager.instance.txtBtnAnalog.text);
        // Switching back clears the flag in the in-memory save as well.
        Assert.False(ConfigManager.DATA_GAMESAVE["settings"]["isAnalog"].ToBool());
    }

    [Fact]
    public void InputIsIgnoredBeforeTheStartAndWhileBlockedYetLiftingEndsFocus()
    {
        GameManager gm = Match(false);
        Host.Run(2f); // the warm-up: heroes in place, the game not started
        BaseCharacter hero = gm.char0;
        CharController ctrl = gm.charCtrl;
        // Before the start, Escape does not pause, and neither a tap nor the pad's dash moves the
        // hero.
        Host.SetKey(KeyCode.Escape, true);
        Host.Step();
        Host.SetKey(KeyCode.Escape, false);
        Assert.False(gm.isPaused);
        Touch(hero.transform.position + Vector3.left * 2);
        ctrl.actrlLeft.OnButtonDown(3);
        Host.Run(0.5f);
        Assert.Equal(-GameManager.startCharDistance / 2, hero.transform.position.x);

        Duel.WarmUp();
        gm.OnAuto2Clicked(false);
        Duel.Run(0.1f);
        Vector3 screen = Camera.main.WorldToScreenPoint(hero.transform.position);
        Host.SetMouse(screen, true);
        Duel.Run(0.3f);
        Assert.True(hero.isUsingFocus);
        ctrl.isBlocked = true; // as a tutorial's dialog does
        // Lifting still ends a focus begun before the block, but every gesture after it is
        // refused: a double tap aside, a double tap on the hero, a swipe and both pads' buttons.
        Host.SetMouse(screen, false);
        Host.Step();
        Assert.False(hero.isUsingFocus);
        Touch(hero.transform.position + Vector3.left * 2, 0.02f);
        Touch(hero.transform.position + Vector3.left * 2, 0.02f);
        Touch(hero.transform.position, 0.02f);
        Touch(hero.transform.position, 0.02f);
        Touch(hero.transform.position, 0.05f, 300f);
        ctrl.actrlLeft.OnButtonDown(3);
        ctrl.actrlRight.OnButtonDown(2);
        Host.Step();
        Assert.False(hero.isDashing || hero.isUsingHeavyAttack || hero.CheckSkillCoolingDown(hero.sonicId));
        Assert.Equal(-GameManager.startCharDistance / 2, hero.transform.position.x);
    }

    [Fact]
    public void SkillSlotsSelectUnlessControlIsOffInTheGameAndTellTheTutorial()
    {
        GameManager gm = Match(false);
        Host.Run(2f);
        // Slot buttons work before the start; they are ignored only once the player's control is
        // off in the game.
        gm.OnClickSkillSlot2(); // before the start
        Assert.Equal(2, gm.char0.SelectedSkillSlot);
        Duel.WarmUp();
        gm.OnClickSkillSlot1();
        Assert.Equal(1, gm.char0.SelectedSkillSlot);
        // The selected skill comes from the save's small-skill list for Goku, index 1.
        Assert.Equal(ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["small"][1].ToString(), gm.char0.skillDataSmall.id);
        gm.OnAutoClicked(true); // control off
        gm.OnClickSkillSlot0();
        Assert.Equal(1, gm.char0.SelectedSkillSlot);

        // A story tutorial duel with Levels 1 and 2 marked done before the warm-up; after the
        // first dialog it waits for SelectSkill2, which slot 1 answers, moving on to
        // FireSkill2Full.
        gm = Duel.Build("Goku", "Hulk", "Map1", true, 0, tutorial: true);
        ConfigManager.DATA_GAMESAVE["tutorial"]["Level1"]["isDone"] = true;
        ConfigManager.DATA_GAMESAVE["tutorial"]["Level2"]["isDone"] = true;
        Duel.WarmUp();
        Duel.Run(0.1f);
        gm.dialogBox.OnClickContinue();
        Assert.Equal(TutorialAction.SelectSkill2, gm.tutMan.listeningTutAction);
        gm.OnClickSkillSlot1();
        Assert.Equal(TutorialAction.FireSkill2Full, gm.tutMan.listeningTutAction);
    }

    [Fact]
    public void DisabledKeysStopEscapeUntilEnabledAgain()
    {
        GUIManager gui = Menu.Boot();
        Menu.OpenGate();
        gui.OnClickStart();
        // Start pushes the play-mode form. With keys disabled and the event system off, Escape
        // leaves it in place; once keys are enabled again, Escape pops it.
        Assert.Equal(new FormBase[] { gui.formPlayMode }, gui.formStack);
        gui.DisableKeys(true);
        Assert.False(gui.eventSystem.enabled);
        Press(KeyCode.Escape);
        Assert.Equal(new FormBase[] { gui.formPlayMode }, gui.formStack);
        gui.DisableKeys(false);
        Press(KeyCode.Escape);
        Assert.Empty(gui.formStack);
    }

    static void Press(KeyCode key)
    {
        // The key is held for one frame and released for one, so each state gets a full frame.
        Host.SetKey(key, true);
        Host.Step();
        Host.SetKey(key, false);
        Host.Step();
    }
}
