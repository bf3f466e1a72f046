/*
 * Drives the menu's flow from a fresh boot: the opening gate, the form stack with its zoom and
 * back steps, the exit prompt, a new story's hero pick, and starting story, versus and training
 * matches. Each test boots through Menu.Boot, which resets the host and PlayerPrefs, so tests
 * share nothing. Host.Run and Host.Step advance frames so tweens and timers finish. GameManager's
 * static fields then show what a match would start with.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// The key is held for one frame and released on the next, so a single Escape is seen and the
    /// next call starts from a released key.
    /// </summary>
    static void Escape()
    {
        Host.SetKey(KeyCode.Escape, true);
        Host.Step();
        Host.SetKey(KeyCode.Escape, false);
        Host.Step();
    }


    [Fact]
    public void GateOpensOnTheSaveAndFormsStackWithZoomAndBack()
    {
        GUIManager gui = Menu.Boot();
        // The gate is still opening right after boot. OpenGate runs frames until its tween has
        // finished.
        Assert.True(gui.isOpeningGate);
        Menu.OpenGate();
        Assert.False(gui.isOpeningGate);
        Assert.Equal(new Vector3(0, 2500, 0), gui.twnPos_CloseGate.transform.localPosition);
        // A fresh save shows 500 gold on the first and last gold texts and 50 reputation.
        Assert.Equal("500", gui.txtGolds[0].text);
        Assert.Equal("500", gui.txtGolds[3].text);
        Assert.Equal("50", gui.txtRep.text);
        Assert.Equal(ConfigManager.GetPowerRating().ToString(), gui.txtPowerRating[0].text);
        Assert.Equal("Goku", gui.twnChangeChar[0].GetComponent<Image>().sprite.name);
        Assert.Equal(ConfigManager.currentHeroIds[14], gui.twnChangeChar[1].GetComponent<Image>().sprite.name);

        // Start then Story leaves only formStory on the stack.
        gui.OnClickStart();
        gui.formPlayMode.OnClickedStory();
        Assert.Equal(new FormBase[] { gui.formStory }, gui.formStack);
        gui.formStory.zoomRect = Menu.Child<RectTransform>(gui, "StoryZoom");
        gui.formStory.zoomRect.sizeDelta = new Vector2(640, 360);
        // Zooming onto the story rect brings the camera's orthographic size from 540 to 270.
        // Escape undoes the zoom and returns to play mode.
        gui.ZoomTo(gui.formStory.zoomRect);
        Host.Run(0.5f);
        Assert.Equal(270f, gui.mainCamera.orthographicSize, 1);

        Escape();
        Host.Run(0.5f);
        Assert.Equal(540f, gui.mainCamera.orthographicSize, 1);
        Assert.Equal(new FormBase[] { gui.formPlayMode }, gui.formStack);
        // Back from play mode empties the stack and re-enables Start.
        gui.OnClickButtonBack();
        Assert.Empty(gui.formStack);
        Assert.True(gui.btnStart.interactable);
    }

    [Fact]
    public void EscapeWithNoFormAsksToExitAndTheAnswerReachesIt()
    {
        GUIManager gui = Menu.Boot();
        Menu.OpenGate();
        Escape();
        Assert.True(gui.popUpMisc.isOpened);
        Assert.Equal("EXIT GAME", gui.popUpMisc.txtTitle.text);
        // No closes the exit prompt without quitting. Yes, after a second Escape, logs
        // Application.Quit.
        Assert.DoesNotContain("Application.Quit", Wiring.Log(gui.popUpMisc.OnClickNo));
        Assert.False(gui.popUpMisc.isOpened);
        Escape();
        Assert.Contains("Application.Quit", Wiring.Log(gui.popUpMisc.OnClickYes));
    }

    [Fact]
    public void NewStoryPicksAHeroAndBuildsTheLadder()
    {
        // Booting with no hero marks a new story and puts the hero pick on the stack.
        GUIManager gui = Menu.Boot(null);
        Assert.True(GUIManager.isNewStory);
        FormSelectHero pick = gui.formSelectHero;
        Assert.Equal(new FormBase[] { pick }, gui.formStack);
        // Start with no hero chosen stays on tab 0 and asks nothing.
        gui.OnClickStart();
        Assert.Equal(0, pick.selectedTabIndex);
        Assert.False(gui.popUpMisc.isOpened);

        // Once a hero is picked, the first Start moves to tab 1 and the second asks for
        // confirmation. No returns to tab 0 and leaves the save's character empty.
        pick.OnSelectPlayerHero(1);
        gui.OnClickStart();
        Assert.Equal(1, pick.selectedTabIndex);
        gui.OnClickStart();
        Assert.Equal("SELECT HERO: HULK", gui.popUpMisc.txtTitle.text);
        gui.popUpMisc.OnClickNo();
        Assert.Equal(0, pick.selectedTabIndex);
        Assert.Equal("", ConfigManager.DATA_GAMESAVE["character"].ToString());

        gui.OnClickStart();
        gui.OnClickStart();
        // Yes saves Hulk, logs the analytics event and closes the pick. It also builds a 15-hero
        // ladder starting Goku, Frieza, Hulk, with stage 14 as the last of 15 and the picked
        // hero's boss unlocked.
        string log = Wiring.Log(gui.popUpMisc.OnClickYes);
        Assert.Contains("ANALYTICS EVENT NewStory: char: Hulk", log);
        Assert.Empty(gui.formStack);
        Assert.Equal(15, ConfigManager.currentHeroIds.Length);
        Assert.Equal(new[] { "Goku", "Frieza", "Hulk" }, ConfigManager.currentHeroIds[..3]);
        Assert.Equal("Map5", ConfigManager.currentMapIds[0]);
        var save = LitJson.JsonMapper.ToObject(PlayerPrefs.GetString("GameSave"));
        Assert.Equal("Hulk", save["character"].ToString());
        Assert.Equal(14, save["story"]["stage"].ToInt());
        Assert.Equal(15, save["story"]["maps"].Count);
        Assert.True(save["bosses"]["Hulk"]["unlocked"].ToBool());
    }

    [Fact]
    public void StoryLadderStartsAnUnlockedBossAndLoadsTheDuel()
    {
        bool duelLoaded = false;
        // The stage and the defeated boss are written in setup, before the menu activates and
        // reads the save.
        GUIManager gui = Menu.Boot("Goku", g =>
        {
            ConfigManager.DATA_GAMESAVE["story"]["stage"] = 12;
            ConfigManager.DATA_GAMESAVE["bosses"][ConfigManager.currentHeroIds[13]]["defeated"] = 1;
        });
        // Loading scene 2 sets the flag, so the test can tell the duel was loaded.
        Host.SetScene(2, () => duelLoaded = true);
        Menu.OpenGate();
        gui.OnClickStart();
        gui.formPlayMode.OnClickedStory();
        Host.Run(0.5f);
        FormStory story = gui.formStory;
        Assert.Equal(15, story.buttons.Length);
        Assert.Equal(15, gui.listEnemy.childCount);
        // With stage 12 and boss 13 beaten once, button 11 shows a lock and 12 does not. Button 13
        // shows difficulty icon 1, and 14 shows no icon.
        Assert.True(story.buttons[11].imgLock.enabled);
        Assert.False(story.buttons[12].imgLock.enabled);
        Assert.True(story.buttons[13].imgDif.gameObject.activeSelf);
        Assert.Equal("DifIcon1", story.buttons[13].imgDif.sprite.name);
        Assert.False(story.buttons[14].imgDif.gameObject.activeSelf);

        // Selecting button 5 leaves Start disabled, and clicking it anyway does not raise the
        // blocker.
        story.buttons[5].btn.onClick.Invoke();
        Assert.False(gui.btnStart.interactable);
        gui.OnClickStart();
        Assert.False(gui.blocker.activeSelf);

        story.buttons[13].btn.onClick.Invoke();
        Assert.True(gui.btnStart.interactable);
        // Starting boss 13 fills GameManager with the story duel: stage level 1, the ladder's map
        // 13, Goku against hero 13.
        gui.OnClickStart();
        Assert.True(GameManager.isStory);
        Assert.Equal(1, GameManager.stageLevel);
        Assert.Equal(ConfigManager.currentMapIds[13], GameManager.mapId);
        Assert.Equal("Goku", GameManager.char0Id);
        Assert.Equal(ConfigManager.currentHeroIds[13], GameManager.char1Id);
        gui.OnAnimStartComplete();
        // After the start animation completes, two seconds of frames reach the scene load.
        Host.Run(2f);
        Assert.True(duelLoaded);
    }

    [Fact]
    public void VersusExplainsTheWagerThenRollsAnOpponentAndStarts()
    {
        GUIManager gui = Menu.Boot();
        Menu.OpenGate();
        gui.OnClickStart();
        gui.formPlayMode.OnClickedVersus();
        Assert.True(gui.popupVersus.isOpened);
        Assert.False(gui.formVersus.isOpened);
        // The wager explanation shows before the versus form. Yes turns off showWagerInfo in the
        // save, then swaps play mode for the versus form while Start stays disabled.
        gui.popupVersus.OnClickYes();
        Assert.False(LitJson.JsonMapper.ToObject(PlayerPrefs.GetString("GameSave"))["showWagerInfo"].ToBool());
        Assert.True(gui.formVersus.isOpened);
        Assert.False(gui.formPlayMode.isOpened);
        Assert.False(gui.btnStart.interactable);

        // Three seconds lets the opponent roll finish. The rolled hero's name is shown and Start
        // comes back.
        Host.Run(3f);
        Assert.True(gui.btnStart.interactable);
        string rival = ConfigManager.baseHeroIds[gui.formVersus.currentHeroIndex];
        Assert.Equal(ConfigManager.CONFIG_CHARACTERS[rival]["name"].ToString(), gui.formVersus.txtDesc.text);
        gui.OnClickStart();
        Assert.False(GameManager.isStory);
        Assert.Equal("Goku", GameManager.char0Id);
        Assert.Equal(rival, GameManager.char1Id);
        // A versus match uses a base map and stage level 0 or 1.
        Assert.Contains(GameManager.mapId, ConfigManager.baseMapIds);
        Assert.InRange(GameManager.stageLevel, 0, 1);
    }

    [Fact]
    public void VersusIsRefusedBelowTheWager()
    {
        GUIManager gui = Menu.Boot();
        // The wager explanation is skipped, so the reputation check comes straight away. With 29
        // reputation the form stays closed and a one-button pop-up refuses.
        ConfigManager.DATA_GAMESAVE["showWagerInfo"] = false;
        ConfigManager.DATA_GAMESAVE["rep"] = 29;
        Menu.OpenGate();
        gui.OnClickStart();
        gui.formPlayMode.OnClickedVersus();
        Assert.False(gui.formVersus.isOpened);
        Assert.True(gui.formPlayMode.isOpened);
        Assert.Equal("NOT ENOUGH REPUTATION", gui.popUpMisc.txtTitle.text);
        Assert.True(gui.popUpMisc.singleButtonObj.activeSelf);
    }

    [Fact]
    public void TrainingCollapsesTheMenuThenStartsTheTrainingMap()
    {
        GUIManager gui = Menu.Boot();
        Menu.OpenGate();
        // A stage level of 5 is set first, to show that training resets it to 0.
        GameManager.stageLevel = 5;
        gui.OnClickTraining();
        // Collapsing starts at once, but the blocker waits for the 0.3 s collapse tween set up by
        // Menu.Boot. After 0.5 s the training match is set: map Training, no chosen character, not
        // story.
        Assert.True(gui.isAllCollapsed);
        Assert.False(gui.blocker.activeSelf);
        Host.Run(0.5f);
        Assert.True(gui.blocker.activeSelf);
        Assert.Equal("Training", GameManager.mapId);
        Assert.Equal(0, GameManager.stageLevel);
        Assert.Null(GameManager.char0Id);
        Assert.False(GameManager.isStory);
    }
}
