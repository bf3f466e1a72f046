using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DuelTests
{
    // Ends rounds by the loser's death until the score board shows (or the rounds are played).
    static void KillRounds(GameManager gm, bool bossDies, int rounds)
    {
        for (int i = 0; i < rounds; i++)
        {
            Duel.WarmUp();
            (bossDies ? gm.char1 : gm.char0).health = 0;
            Host.Run(6f);
        }
    }

    /// <summary>
    /// Only achievements at 100% or more are collected.
    /// </summary>
    static HashSet<string> Achievements()
    {
        var ids = new HashSet<string>();
        // The set is returned right after this call, so it holds only what the callback adds
        // before LoadAchievements returns.
        Social.LoadAchievements(list =>
        {
            foreach (var a in list)
            {
                if (a.percentCompleted >= 100)
                {
                    ids.Add(a.id);
                }
            }
        });
        return ids;
    }

    [Fact]
    public void VersusMatchSpawnsCountsDownAndPaysTheWinner()
    {
        GameManager gm = Duel.Build("Goku", "Hulk", "Map1", false, 0);
        Host.Step();
        // The versus bet is taken at once: 50 RP less the 30 RP bet leaves 20.
        Assert.Equal(20, ConfigManager.DATA_GAMESAVE["rep"].ToInt()); // 30 RP bet
        Host.Run(3f);
        Assert.Equal("2", gm.txtWarmUpTime.text);
        Duel.WarmUp();
        Assert.True(GameManager.isGameStarted);
        Assert.Equal("Goku", gm.char0.name);
        Assert.Equal("Hulk", gm.char1.name);
        Assert.Equal(1250, gm.char1.maxHealth);
        Assert.Equal("Ki Blast", gm.char0.skillDataSmall.id);
        Host.Run(1.1f);
        Assert.Equal("89", gm.textTimer.text);

        // One round won is not the match: the board stays hidden until char0's second win.
        KillRounds(gm, true, 1);
        Assert.Equal(1, gm.char0Score);
        Assert.False(gm.scoreBoard.gameObject.activeSelf);
        KillRounds(gm, true, 1);

        Assert.Equal(0, gm.gameWinner);
        Assert.True(gm.scoreBoard.gameObject.activeSelf);
        Assert.Equal("VICTORY", gm.scoreBoard.txtTitle.text);
        var save = LitJson.JsonMapper.ToObject(PlayerPrefs.GetString("GameSave"));
        Assert.Equal(1, save["wins"].ToInt());
        Assert.Equal(1, save["winStreakVS"].ToInt());
        Assert.Equal(1, save["bosses"]["Hulk"]["defeatedTimes"].ToInt());
        // A win gives the bet back, returning rep from 20 to 50.
        Assert.Equal(50, save["rep"].ToInt()); // bet given back
        // The reward is 500 starting gold plus the rounded-up sum of 100 and the time left, e.g.
        // 45.3 s left gives 500 + 146 = 646.
        Assert.Equal(500 + Mathf.CeilToInt(100 + gm.totalRemainingTime), save["gold"].ToInt());
        Assert.Equal(1, GameManager.versusGameIndex);
        Assert.Contains("achievementFirstBlood", Achievements());
        Host.Run(6f); // the gold row counts up part by part to the reward
        Assert.Equal(4, gm.scoreBoard.listScore.items.Count);
        // The third row shows only the gold won in this match, without the starting 500.
        Assert.Equal((save["gold"].ToInt() - 500).ToString(), gm.scoreBoard.listScore.items[2].txtValue.text);
    }

    [Fact]
    public void StoryWinUnlocksTheBossAndContinueFightsTheNext()
    {
        GameManager gm = Duel.Build("Goku", "Green Arrow", "Map1", true, 0);
        KillRounds(gm, true, 2);
        Assert.Equal(0, gm.gameWinner);
        Assert.Equal(13, ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt());
        Assert.True(ConfigManager.DATA_GAMESAVE["bosses"]["Green Arrow"]["unlocked"].ToBool());
        // A story match takes no bet here, and the win leaves rep at 75.
        Assert.Equal(75, ConfigManager.DATA_GAMESAVE["rep"].ToInt());

        // Continue moves to the next stage, with the next boss and map.
        gm.OnClickContinue();
        Duel.WarmUp();
        Assert.Equal(1, GameManager.stageLevel);
        Assert.Equal("Ironman", gm.char1.name);
        Assert.Equal("Map2", EnvironmentManager.instance.name);
        Assert.False(gm.scoreBoard.gameObject.activeSelf);
    }

    [Fact]
    public void VersusLossKeepsTheBetAndReplayOrQuitFollowTheBoard()
    {
        GameManager gm = Duel.Build("Hulk", "Frieza", "Map3", false, 3);
        Duel.WarmUp();
        // The base score is set after the warm-up, so the stage bonus is measured on 100.
        gm.score = 100;
        KillRounds(gm, false, 2);
        Assert.Equal(1, gm.gameWinner);
        // Two rounds are played, yet the score is 130 and not 169, so the bonus is added once.
        Assert.Equal(130, gm.score, 3); // stage 3 adds 30% once, at the match's end
        Assert.Equal("DEFEATED", gm.scoreBoard.txtTitle.text);
        Assert.Equal(1, ConfigManager.DATA_GAMESAVE["loseStreakVS"].ToInt());
        Assert.Equal(500, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
        // A loss keeps the bet: rep stays at 20 and gold at 500.
        Assert.Equal(20, ConfigManager.DATA_GAMESAVE["rep"].ToInt());

        // Replaying hides the board, clears the round scores and leaves rep at 0.
        gm.CloseScoreBoard(false);
        Assert.False(gm.scoreBoard.gameObject.activeSelf);
        Assert.Equal(0, gm.char1Score);
        Assert.Equal(0, ConfigManager.DATA_GAMESAVE["rep"].ToInt());

        bool menu = false;
        // Loading scene 1, the menu, is what this callback observes.
        Host.SetScene(1, () => menu = true);
        gm.CloseScoreBoard(true);
        Host.Run(4f);
        Assert.True(menu);
    }

    [Fact]
    public void TimeOutGoesToTheHealthierOrIsTight()
    {
        GameManager gm = Duel.Build("Goku", "Goku", "Map1", false, 0);
        Duel.WarmUp();
        gm.OnAuto2Clicked(false);
        // With 0.05 s left the clock runs out within the next 0.2 s.
        gm.remainingGameTime = 0.05f;
        Host.Run(0.2f);
        Assert.Equal("00", gm.textTimer.text);
        // Both heroes are still at full health, so the timeout gives no point and shows the tight
        // label.
        Assert.Equal(0, gm.char0Score + gm.char1Score);
        Assert.Equal(1f, gm.twnTight0.GetComponent<UnityEngine.UI.Text>().color.a);
        Host.Run(6f);
        // After a tight round no winner is set and the board stays hidden.
        Assert.Equal(-1, gm.gameWinner);
        Assert.False(gm.scoreBoard.gameObject.activeSelf);

        Duel.WarmUp();
        // char0 below full health hands the timeout round to char1.
        gm.char0.health = 500;
        gm.remainingGameTime = 0.05f;
        Host.Run(0.2f);
        Assert.Equal(1, gm.char1Score);

        // Health is weighed as a share of each hero's own maximum.
        Duel.WarmUp();
        gm.char1.maxHealth = 2 * gm.char0.maxHealth;
        // char1 is at 80% of its own maximum and char0 at 100%, so char0 wins although char1 has
        // more health points, e.g. 1600 against 1000.
        gm.char1.health = 1.6f * gm.char0.maxHealth;
        gm.remainingGameTime = 0.05f;
        Host.Run(0.2f);
        Assert.Equal(1, gm.char0Score);
    }

    [Fact]
    public void BossEmblemIsCapturedInVersusAndExplodesInStory()
    {
        GameManager gm = Duel.Build("Goku", "Hulk", "Map1", false, 8);
        Duel.WarmUp();
        // The emblem id is read before the fight so the save can be checked for it afterwards.
        string emblem = gm.emblemId1;
        Assert.NotNull(gm.char1.objEmblem);
        KillRounds(gm, true, 2);
        Assert.True(gm.scoreBoard.containerEmblem.activeSelf);
        Assert.Equal(1, ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][emblem].ToInt());
        Assert.True(ConfigManager.DATA_GAMESAVE["droppedEmblem"].ToBool());
        int price = ConfigManager.CONFIG_Equips["emblem"][emblem]["price"].ToInt();
        // GoldGained counts the captured emblem's price together with the gold the match added to
        // the 500.
        Assert.Equal(price + ConfigManager.DATA_GAMESAVE["gold"].ToInt() - 500, ConfigManager.GoldGained);

        // The same boss in story mode gives no emblem; its emblem object dies instead.
        gm = Duel.Build("Goku", "Hulk", "Map1", true, 8);
        KillRounds(gm, true, 2);
        Assert.False(gm.scoreBoard.containerEmblem.activeSelf);
        Assert.True(gm.char1.objEmblem.isDead);
    }

    [Fact]
    public void EscapePausesSurrenderAsksAndFunctionKeysSlowTime()
    {
        GameManager gm = Duel.Build("Goku", "Hulk", "Map1", false, 0);
        Duel.WarmUp();
        Press(KeyCode.Escape);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(IngameGUIManager.instance.cg_pauseMenu.interactable);
        gm.StartResuming();
        // Resuming is not instant; after 1.2 s the game runs at full speed again.
        Host.Run(1.2f);
        Assert.False(gm.isPaused);
        Assert.Equal(1f, Time.timeScale);

        Press(KeyCode.F2);
        Assert.Equal(0.1f, Time.timeScale);
        // A second press of the same key restores normal speed, so F3 is measured from 1.
        Press(KeyCode.F2);
        Press(KeyCode.F3);
        Assert.Equal(0.5f, Time.timeScale);
        Press(KeyCode.F3);

        // The lightshaft setting swaps the static shafts for the image effect.
        gm.OnChange_SettingLightshaft(true);
        Assert.True(gm.ieSunshaft.enabled);
        Assert.False(EnvironmentManager.instance.staticLightShafts[0].activeSelf);
        gm.OnChange_SettingLightshaft(false);

        var popUp = IngameGUIManager.instance.popUpMisc;
        IngameGUIManager.instance.OnClickQuit();
        Assert.True(popUp.isOpened);
        Assert.Contains("30 RP", popUp.txtDesc.text);
        // Escape closes the open pop-up instead of pausing again.
        Press(KeyCode.Escape);
        Assert.False(popUp.isOpened);
        bool menu = false;
        Host.SetScene(1, () => menu = true);
        IngameGUIManager.instance.OnClickQuit();
        popUp.OnClickYes();
        Host.Run(4f);
        Assert.True(menu);
    }

    /// <summary>
    /// The key is held for one step and released for one, so it counts as a single press.
    /// </summary>
    static void Press(KeyCode key)
    {
        Host.SetKey(key, true);
        Host.Step();
        Host.SetKey(key, false);
        Host.Step();
    }

    [Fact]
    public void StageCameraAndSoundFollowTheFight()
    {
        GameManager gm = Duel.Build("Goku", "Hulk", "Map4", false, 0);
        // Map size is zeroed so the values checked later come from the warm-up.
        GameManager.mapWidth = GameManager.mapHeight = 0;
        // These values are set on the loaded prefab before the warm-up.
        var map = Resources.Load<GameObject>("Prefabs/Environment/Maps/Map4").GetComponent<EnvironmentManager>();
        map.farLayer.position = Vector3.up * 2; // as the map places it
        map.farMinY = -1;
        map.farMaxY = 1;
        Duel.WarmUp();
        Assert.Equal("Map4", EnvironmentManager.instance.name);
        Assert.Equal(10f, GameManager.mapHeight);
        Assert.Equal(15.5f, EnvironmentManager.instance.wallRight.transform.localPosition.x);
        var cf = CameraFollow.instance;
        gm.OnAuto2Clicked(false);
        // The dash target is moved with the hero so that it stays at x 8.
        gm.char1.targetDashPos = gm.char1.transform.position = new Vector3(8, GameManager.height0, 0);
        Host.Run(1f);
        Assert.Equal(2, cf.zoomLevel);
        Assert.Equal(GameManager.maxCamSize, cf.cam.orthographicSize, 2);
        Assert.True(cf.transform.position.x > 1f);
        Assert.Equal(0, cf.transform.position.y, 3); // the low camera: the far layer its minimum below where it was placed
        // The far layer ends at its place of 2 plus its minimum of -1.
        Assert.Equal(1, EnvironmentManager.instance.farLayer.position.y, 3);

        var am = AudioManager.instance;
        AudioSource src = am.Play(gm.acVictory);
        am.FadeOut(src, 0.5f);
        Host.Run(0.3f);
        Assert.True(src.volume < 0.6f);
        Host.Run(1f);
        Assert.DoesNotContain(src, am.playingASrcs);
        // Unity compares a destroyed object as null, so this shows the source was destroyed after
        // the fade.
        Assert.True(src == null);

        AudioSource late = am.Play(gm.acVictory, pos: Vector3.one, delay: 0.5f); // a sound placed in the world, later
        Host.Run(0.6f);
        Assert.True(late != null && late.isPlaying);
        Host.Run(1f);
        Assert.True(late == null);
    }
}
