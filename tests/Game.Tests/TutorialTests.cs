/*
 * Plays the story tutorials through a built duel by feeding taps, holds and dialog clicks. After
 * each input it checks which action the TutorialManager awaits, what the dialog box and the hand
 * hint show, and what was saved. Match marks the given levels done in the save before warm-up, so
 * the first undone level starts, and NextRound shows what the following round starts. Saved reads
 * the PlayerPrefs save back as JSON, and ReadyUnlocked asks Social for the Ready achievement, so
 * each test checks both what was persisted and what was reported.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
    // A new player's story match up to FIGHT, with the tutorials given as done already.
    static GameManager Match(params string[] done)
    {
        GameManager gm = Duel.Build("Goku", "Hulk", "Map1", true, 0, tutorial: true);
        foreach (string id in done)
        {
            ConfigManager.DATA_GAMESAVE["tutorial"][id]["isDone"] = true;
        }
        Duel.WarmUp();
        Duel.Run(0.1f);
        return gm;
    }

    /// <summary>
    /// Touches a world point for hold seconds, then runs for after seconds so the move or skill can
    /// play out; the default 0.05 hold is a tap.
    /// </summary>
    static void Touch(Vector3 world, float hold = 0.05f, float after = 1f)
    {
        Duel.Touch(world, hold);
        Duel.Run(after);
    }

    static string Hand(TutorialManager tm)
    {
        // Returns the hand hint's text, such as TAP or HOLD, or null while the hand is hidden.
        return tm.hand.gameObject.activeSelf ? tm.hand.twnAlpha_text.GetComponent<Text>().text : null;
    }

    static JsonData Saved()
    {
        // Reads the save from PlayerPrefs, so the checks see what was persisted rather than the
        // in-memory DATA_GAMESAVE.
        return JsonMapper.ToObject(PlayerPrefs.GetString("GameSave"));
    }

    static bool ReadyUnlocked()
    {
        bool ready = false;
        // The result is read right after the call, so it is true only if LoadAchievements answers
        // synchronously. A missing achievement counts as locked.
        Social.LoadAchievements(list =>
        {
            foreach (var a in list)
            {
                // Using |= keeps a match found earlier in the list.
                ready |= a.id == "achievementReady" && a.percentCompleted >= 100;
            }
        });
        return ready;
    }

    // Ends the round by the boss's death and plays the next round up to FIGHT.
    static void NextRound(GameManager gm)
    {
        gm.char1.health = 0;
        Duel.Run(6f);
        Duel.WarmUp();
        Duel.Run(0.1f);
    }

    [Fact]
    public void Level1RunsDialogByDialogOnTapsAndTheAwaitedActions()
    {
        GameManager gm = Match();
        TutorialManager tm = gm.tutMan;
        BaseCharacter hero = gm.char0;
        Vector3 spawn = hero.transform.position;
        Assert.Equal("Level1", tm.currentTutId);
        Assert.Equal("Welcome to the arena! Tap to continue.", gm.dialogBox.txtDialog.text);
        // The boss's AI is off while the tutorial runs, and the dialog accepts input.
        Assert.False(gm.aiCtrl.gameObject.activeSelf);
        Assert.True(gm.dialogBox.cgDialog.interactable);

        Touch(spawn + Vector3.right * 2); // a "block" dialog holds the hero
        Assert.Equal(spawn, hero.transform.position);
        Assert.Equal(TutorialAction.None, tm.listeningTutAction);

        // Continuing arms the first awaited action, closes the dialog to input and shows the focus
        // box, with no hand hint for moving.
        gm.dialogBox.OnClickContinue();
        Assert.Equal(TutorialAction.MoveBackward, tm.listeningTutAction);
        Assert.False(gm.dialogBox.cgDialog.interactable);
        Assert.True(tm.focusBox.gameObject.activeSelf);
        Assert.Null(Hand(tm));

        // Neither a skill slot nor a tap at flight height is the awaited MoveBackward, so the step
        // holds and the hero stays on the ground.
        gm.OnClickSkillSlot1(); // not the awaited action
        Touch(new Vector3(spawn.x, GameManager.height1)); // flying up is not allowed yet
        Assert.Equal(TutorialAction.MoveBackward, tm.listeningTutAction);
        Assert.Equal(0, hero.heightLevel);

        Touch(spawn + Vector3.right * 2); // any dash lands on the marked spot behind
        // The marked spot is 1.5 units behind the spawn, whatever point was tapped.
        Assert.Equal(spawn.x - 1.5f, hero.transform.position.x, 3);
        Assert.Equal(TutorialAction.MoveForward, tm.listeningTutAction);
        Touch(spawn + Vector3.right * 2);
        Assert.Equal(TutorialAction.MoveUp, tm.listeningTutAction);
        Touch(new Vector3(spawn.x, GameManager.height1));
        Assert.Equal(1, hero.heightLevel);
        Assert.Equal(TutorialAction.MoveDown, tm.listeningTutAction);
        Touch(spawn);
        Assert.Equal(TutorialAction.FireSkill1Quick, tm.listeningTutAction);
        Assert.Equal("TAP", Hand(tm));
        // A 0.3 second touch on the boss counts as the quick fire. Two seconds let the skill
        // finish before the next step is read.
        Touch(gm.char1.transform.position, 0.3f, 2f);
        Assert.Equal(TutorialAction.FireSkill1Full, tm.listeningTutAction);
        Assert.Equal("HOLD", Hand(tm));
        // The expected focus is the boss's screen point raised by 0.2 times
        // ConfigManager.sreenRate.
        Vector3 focus = Camera.main.WorldToScreenPoint(gm.char1.transform.position) + Vector3.up * 0.2f * ConfigManager.sreenRate;
        Assert.True(Vector3.Distance(focus, tm.focusBox.target.position) < 0.05f); // the boss, with the step's offset
        // A three second hold is the full charge. It brings Level1's closing dialog, while the
        // controls stay blocked.
        Touch(gm.char1.transform.position, 3f, 2f);
        Assert.Equal("Well done! Tap to continue.", gm.dialogBox.txtDialog.text);
        Assert.True(gm.charCtrl.isBlocked);

        // The closing continue ends Level1 and saves it as done, without marking Level2.
        gm.dialogBox.OnClickContinue();
        Assert.Null(tm.currentTutId);
        Assert.True(Saved()["tutorial"]["Level1"]["isDone"].ToBool());
        Assert.False(Saved()["tutorial"]["Level2"]["isDone"].ToBool());

        NextRound(gm); // the next round starts the next tutorial
        Assert.Equal("Level2", tm.currentTutId);
        Assert.Equal("Time to fight up close. Tap to continue.", gm.dialogBox.txtDialog.text);
    }

    [Fact]
    public void FinishingLevel4SavesItRestoresTheMatchAndUnlocksReady()
    {
        // With three levels done Level4 starts, and during it the hero cannot die.
        GameManager gm = Match("Level1", "Level2", "Level3");
        TutorialManager tm = gm.tutMan;
        BaseCharacter hero = gm.char0;
        Assert.Equal("Level4", tm.currentTutId);
        Assert.False(hero.canDie);

        gm.dialogBox.OnClickContinue();
        Assert.Equal(TutorialAction.UseFocus, tm.listeningTutAction);
        Assert.Equal("HOLD", Hand(tm));
        Assert.Equal(hero.maxMana * 0.2f, hero.mana); // the mana bar dialog empties it
        // A four second hold on the hero answers UseFocus.
        Touch(hero.transform.position, 4f);
        Assert.Equal(TutorialAction.UseShield, tm.listeningTutAction);
        Assert.Equal("DOUBLE TAP", Hand(tm));
        // Two taps 0.1 seconds apart make the double tap for UseShield.
        Touch(hero.transform.position, 0.05f, 0.1f);
        Touch(hero.transform.position);
        Assert.Equal("You are ready. Good luck, fighter!", gm.dialogBox.txtDialog.text);
        // Ready is not reported until the closing dialog is continued.
        Assert.False(ReadyUnlocked());

        // Finishing Level4 saves it, ends tutorial mode and reports Ready. It also returns the
        // match to normal: controls unblocked, moves allowed, boss AI on, the boss able to die,
        // and mana regeneration under 100 per second.
        gm.dialogBox.OnClickContinue();
        Assert.True(Saved()["tutorial"]["Level4"]["isDone"].ToBool());
        Assert.False(GameManager.isTutorial);
        Assert.True(ReadyUnlocked());
        Assert.False(gm.charCtrl.isBlocked);
        Assert.True(hero.canMoveX && hero.canSkill0 && hero.canHeavy);
        Assert.True(gm.aiCtrl.gameObject.activeSelf);
        Assert.True(gm.char1.canDie);
        Assert.True(hero.genManaPerSec < 100);

        NextRound(gm); // no tutorial is left
        // The boss's death counts for the hero, and no tutorial runs after Level4.
        Assert.Equal(1, gm.char0Score);
        Assert.Null(tm.currentTutId);
        Assert.False(tm.isOn);
    }

    [Fact]
    public void SkippingAsksFirstThenEndsTheTutorialsWithoutReady()
    {
        GameManager gm = Match("Level1");
        TutorialManager tm = gm.tutMan;
        BaseCharacter hero = gm.char0;
        IngameGUIManager igm = IngameGUIManager.instance;
        // Continue, then three touches (ahead, on the boss, behind) bring Level2 to its heavy
        // attack step. That step shows a swipe hand and the heavy hint.
        gm.dialogBox.OnClickContinue();
        Touch(hero.transform.position + Vector3.right * 2);
        Touch(gm.char1.transform.position);
        Touch(hero.transform.position + Vector3.left * 3);
        Assert.Equal(TutorialAction.UseHeavy, tm.listeningTutAction);
        Assert.True(tm.hand.gameObject.activeSelf && tm.hand.twnPos_hand.enabled); // the swipe
        Assert.True(tm.heavyAttackHint.activeSelf);

        // Skipping first opens a confirm pop-up. Answering No leaves Level2 running and marks
        // nothing as skipped.
        igm.OnClickSkipTut();
        Assert.True(igm.popUpMisc.isOpened);
        igm.popUpMisc.OnClickNo();
        Assert.Equal("Level2", tm.currentTutId);
        Assert.False(ConfigManager.DATA_GAMESAVE["skippedTutorial"].ToBool());

        // Answering Yes ends the tutorials at once: the skip button hides, and the save records
        // skippedTutorial and the running Level2 as done. Ready is not reported.
        igm.OnClickSkipTut();
        igm.popUpMisc.OnClickYes();
        Assert.Null(tm.currentTutId);
        Assert.False(igm.btnSkipTut.activeSelf);
        Assert.True(Saved()["skippedTutorial"].ToBool());
        Assert.True(Saved()["tutorial"]["Level2"]["isDone"].ToBool());
        Assert.False(ReadyUnlocked());

        NextRound(gm); // Level3 is not done, yet no tutorial starts
        Assert.Null(tm.currentTutId);
        Assert.False(GameManager.isTutorial);
    }
}
