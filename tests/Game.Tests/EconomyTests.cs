/*
 * Drives the menu's economy screens through their click handlers and checks both the on-screen
 * texts and the saved game. Each test starts from Boot, and Menu.Boot clears PlayerPrefs and
 * rebuilds the scene, so the only state a test carries over is what it hands to Boot as `more`.
 * Gold reads and writes the in-memory save, while Saved parses the copy kept in PlayerPrefs, so an
 * assert on Saved also proves the change was written out. Most tests open a form, click a row,
 * confirm its pop-up and then read the results, using Wiring.Log to capture the leaderboard and
 * achievement lines a call emits.
 */
using System;
using System.Collections.Generic;
using LitJson;
using OnePF;
using Rooster;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EconomyTests
{
    // The menu with the list rows' prefabs and the boot scene's billing manager.
    // more runs before the scene starts (e.g. gives back the preferences a former run kept).
    static GUIManager Boot(Action more = null)
    {
        // Menu.Boot runs this callback before the menu is activated, so every link set here is in
        // place before any Start runs.
        GUIManager gui = Menu.Boot("Goku", g =>
        {
            // `more` runs first. Menu.Boot has already wiped PlayerPrefs, so this is the only
            // point where values from an earlier boot can be put back before the scene reads them.
            if (more != null)
            {
                more();
            }
            // The billing manager must be live before the gold shop is used, or a purchase has
            // nothing to go through.
            Wiring.Make<InAppManager>().gameObject.SetActive(true);
            g.formStats.list.itemPrefab = Item<ListItemUpgrade>();
            g.formEquip.list.itemPrefab = Item<ListItemEquip>();
            g.formEquip.listStats.itemPrefab = Item<ListItem>(true);
            g.popUpEquip.listStats.itemPrefab = Item<ListItem>(true);
            g.formGold.listGold.itemPrefab = Item<ListItemGold>();
            g.formAchievement.listAchievement.itemPrefab = Item<ListItemAchievement>(true);
            // The upgrade pop-up gets five level markers, Level0 to Level4, each with an Image.
            var levels = new TweenAlpha[5];
            for (int i = 0; i < levels.Length; i++)
            {
                levels[i] = Menu.Child<TweenAlpha>(g.popUpUpgrade.item, "Level" + i);
                levels[i].gameObject.AddComponent<Image>();
            }
            g.popUpUpgrade.item.twnAlpha_levels = levels;
            g.popUpUpgrade.item.txtValue = null;
            g.popUpGold.item.txtLabel = null;
            g.popUpGold.item.txtValue = null;
            // Eight gift boxes, Box0 to Box7, each a "Gift" child under a Button. The daily gift
            // test depends on this count, since it reads eight pack ids back from the boxes.
            for (int i = 0; i < 8; i++)
            {
                GiftBoxAnimEvent box = Menu.Child<GiftBoxAnimEvent>(Menu.Child<Button>(g.formGift, "Box" + i), "Gift");
                box.rigTop = Menu.Child<Image>(box, "Top").gameObject.AddComponent<Rigidbody2D>();
                Wiring.Wire(box);
            }
            g.formSettings.tBGM.onValueChanged.AddListener(g.formSettings.OnToggleBGM);
            g.formSettings.tSFX.onValueChanged.AddListener(g.formSettings.OnToggleSFX);
            // The map container starts at scale zero with its own TweenScale, so the map test can
            // see opening grow it to Vector3.one.
            g.formMap.twnScale_form = g.formMap.container.AddComponent<TweenScale>();
            g.formMap.container.transform.localScale = Vector3.zero;
        });
        // One more frame after the one Menu.Boot already steps, so the wiring done here is picked
        // up before the tests start.
        Host.Step();
        return gui;
    }

    // A row prefab; rows whose data has no label and value leave those texts unlinked.
    static GameObject Item<T>(bool texts = false) where T : ListItem
    {
        T item = Wiring.Wire(Wiring.Make<T>());
        if (!texts)
        {
            item.txtLabel = null;
            item.txtValue = null;
        }
        return item.gameObject;
    }

    static float Gold
    {
        get { return ConfigManager.DATA_GAMESAVE["gold"].ToFloat(); }
        set { ConfigManager.DATA_GAMESAVE["gold"] = value; }
    }

    /// <summary>
    /// Parses the "GameSave" string each time it is read, so it always reflects the last write to
    /// PlayerPrefs rather than the live JsonData.
    /// </summary>
    static JsonData Saved
    {
        get { return JsonMapper.ToObject(PlayerPrefs.GetString("GameSave")); }
    }

    [Fact]
    public void UpgradeBuysOneLevelForHalfTheConfigPriceAndRefusesWithoutTheGold()
    {
        GUIManager gui = Boot();
        gui.formStats.Open();
        Host.Step();
        // The stats list has six rows: Health plus the five stats set in the next test.
        Assert.Equal(6, gui.formStats.list.items.Count);
        var health = (ListItemUpgrade)gui.formStats.list.items[0];
        Assert.Equal("+0%", health.txtTotal.text);
        Assert.Equal("200", health.txtGold.text);

        // First buy: the save starts with 500 gold and the row asks 200, so confirming leaves 500
        // − 200 = 300 and raises Health to level 1 (+5%).
        health.OnClick();
        Assert.True(gui.popUpUpgrade.isOpened);
        Assert.True(gui.popUpUpgrade.btnYes.gameObject.activeSelf);
        string log = Wiring.Log(gui.popUpUpgrade.OnClickYes);
        Assert.Equal(1, Saved["upgrades"]["Health"].ToInt());
        Assert.Equal(300, Saved["gold"].ToInt());
        Assert.Equal("105", gui.txtPowerRating[0].text);
        Assert.Contains("PUT SCORE: 105; board: leaderboard_power_rating", log);
        Assert.Contains("UNLOCK ACHIEVEMENT achievementUpgraded", log);
        Assert.Equal("+5%", ((ListItemUpgrade)gui.formStats.list.items[0]).txtTotal.text);

        ((ListItemUpgrade)gui.formStats.list.items[0]).OnClick();
        // The next level costs 400, but only 300 is left. Confirming must change neither the level
        // nor the gold, and the pop-up must stay open.
        Assert.Equal("400", gui.popUpUpgrade.item.txtGold.text);
        gui.popUpUpgrade.OnClickYes();
        Assert.Equal(1, Saved["upgrades"]["Health"].ToInt());
        Assert.Equal(300, Gold);
        Assert.True(gui.popUpUpgrade.isOpened);
    }

    [Fact]
    public void UpgradeToTheLastLevelUnlocksMaxedOutThenOffersNoMore()
    {
        GUIManager gui = Boot();
        foreach (string stat in new[] { "Mana", "Melee", "Spell", "Armor", "Resist" })
        {
            // All five other stats are set to level 5. Together with Health's last level this
            // makes all six rows maxed, which unlocks the second achievement checked below.
            ConfigManager.DATA_GAMESAVE["upgrades"][stat] = 5;
        }
        ConfigManager.DATA_GAMESAVE["upgrades"]["Health"] = 4;
        // Health goes from 4 to 5 while 2000 drops to 500, so the last level costs 1500.
        Gold = 2000;
        gui.formStats.Open();
        var health = (ListItemUpgrade)gui.formStats.list.items[0];
        health.OnClick();
        string log = Wiring.Log(gui.popUpUpgrade.OnClickYes);
        Assert.Equal(5, Saved["upgrades"]["Health"].ToInt());
        Assert.Equal(500, Saved["gold"].ToInt());
        Assert.Contains("UNLOCK ACHIEVEMENT achievementMaxedOut", log);
        Assert.Contains("UNLOCK ACHIEVEMENT achievementArmedToTheTeeth", log);

        // The row is read again because the list is rebuilt after a purchase, and the old
        // reference would show stale texts.
        health = (ListItemUpgrade)gui.formStats.list.items[0];
        Assert.Equal("MAX", health.txtPlus.text);
        // A maxed row still opens the pop-up, but with only its single button. Confirming then
        // leaves level 5 and 500 gold unchanged.
        health.OnClick();
        Assert.False(gui.popUpUpgrade.btnYes.gameObject.activeSelf);
        Assert.True(gui.popUpUpgrade.singleButtonObj.activeSelf);
        gui.popUpUpgrade.OnClickYes();
        Assert.Equal(5, ConfigManager.DATA_GAMESAVE["upgrades"]["Health"].ToInt());
        Assert.Equal(500, Gold);
    }

    [Fact]
    public void EmblemIsBoughtWithTheGoldItCostsThenEquippedUpToTheMaximum()
    {
        GUIManager gui = Boot();
        gui.formEquip.Open();
        Assert.Equal(8, gui.formEquip.list.items.Count);
        // Row 1 is the Bear emblem. It starts with zero owned and nothing equipped.
        var bear = (ListItemEquip)gui.formEquip.list.items[1];
        Assert.Equal("0", bear.txtNumber.text);

        bear.OnClicked();
        Assert.Equal("", ConfigManager.DATA_GAMESAVE["equipped"]["emblem"].ToString());
        Assert.Equal("BUY", gui.formEquip.txtBtnBuy.text);
        // The first confirm is refused: it costs 1000, but only 500 is held, so the count stays 0
        // and the gold stays 500.
        gui.formEquip.OnClickBuy();
        Assert.Equal("1000", gui.popUpEquip.txtGold.text);
        gui.popUpEquip.OnClickYes();
        Assert.Equal(0, ConfigManager.DATA_GAMESAVE["equipped"]["emblems"]["Bear"].ToInt());
        Assert.Equal(500, Gold);

        // With 1500 the same open pop-up is confirmed again: 1500 − 1000 = 500. The Bear is
        // counted once and equipped, and the button turns to UPGRADE.
        Gold = 1500;
        string log = Wiring.Log(gui.popUpEquip.OnClickYes);
        JsonData saved = Saved;
        Assert.Equal(1, saved["equipped"]["emblems"]["Bear"].ToInt());
        Assert.Equal("Bear", saved["equipped"]["emblem"].ToString());
        Assert.Equal(500, saved["gold"].ToInt());
        Assert.Equal("118", gui.txtPowerRating[0].text);
        Assert.Contains("UNLOCK ACHIEVEMENT achievementWoooShiny", log);
        Assert.Equal("UPGRADE", gui.formEquip.txtBtnBuy.text);
        Assert.Equal("1", ((ListItemEquip)gui.formEquip.list.items[1]).txtNumber.text);

        // Setting the count to the maximum directly and calling Refresh shows the capped state
        // (MAX and "M") without buying up to it. Buying is then offered with a single button only.
        ConfigManager.DATA_GAMESAVE["equipped"]["emblems"]["Bear"] = ConfigManager.maxEmblemQuantity;
        gui.formEquip.Refresh();
        Assert.Equal("MAX", gui.formEquip.txtBtnBuy.text);
        Assert.Equal("M", ((ListItemEquip)gui.formEquip.list.items[1]).txtNumber.text);
        gui.formEquip.OnClickBuy();
        Assert.False(gui.popUpEquip.btnYes.gameObject.activeSelf);
        Assert.True(gui.popUpEquip.singleButtonObj.activeSelf);
    }

    [Fact]
    public void GoldPackIsAddedOnlyWhenTheStorePays()
    {
        GUIManager gui = Boot();
        gui.OnClickFormGold();
        Assert.Equal(ConfigManager.CONFIG_IAP.Count, gui.formGold.listGold.items.Count);
        // Row 1 offers 5500 gold. The number of rows must equal the number of IAP config entries.
        var pack = (ListItemGold)gui.formGold.listGold.items[1];
        Assert.Equal("5500", pack.txtGold.text);

        // Without payment the store reports failure, and the gold stays at 500.
        pack.OnClick();
        gui.popUpGold.OnClickYes();
        Assert.Equal("UNSUCCESSFUL", gui.popUpMisc.txtTitle.text);
        Assert.Equal(500, Gold);

        // The finally resets the flag, so no later test sees paid purchases, even if an assert
        // throws.
        OpenIAB.PayPurchases = true;
        try
        {
            pack.OnClick();
            gui.popUpGold.OnClickYes();
        }
        finally
        {
            OpenIAB.PayPurchases = false;
        }
        Assert.Equal("GOLD RECEIVED", gui.popUpMisc.txtTitle.text);
        // 500 + 5500 = 6000, which is saved only after the paid purchase.
        Assert.Equal(6000, Saved["gold"].ToInt());
    }

    [Fact]
    public void DailyGiftOpensOneBoxOnceADay()
    {
        GUIManager gui = Boot();
        Assert.True(gui.btnGift.btn.interactable);
        Assert.True(gui.btnGift.objReady.activeSelf);

        gui.OnClickBtnGift();
        var packs = new List<int>();
        foreach (GiftBoxAnimEvent b in gui.formGift.giftBoxes)
        {
            packs.Add(b.packId);
        }
        // Sorted so the check does not depend on which box got which pack. Eight boxes hold packs
        // 0 ×3, 1 ×2, and one each of 2, 3 and 4.
        packs.Sort();
        Assert.Equal(new[] { 0, 0, 0, 1, 1, 2, 3, 4 }, packs);

        GiftBoxAnimEvent box = Array.Find(gui.formGift.giftBoxes, b => b.packId == 3);
        // Charging a box disables its parent Button, so the same box cannot be clicked twice.
        box.StartCharging();
        Assert.False(box.transform.parent.GetComponent<Button>().interactable);
        box.OnOpenTop();
        // One second lets the box's open sequence reach the gift pop-up. Pack 3 grants 5000 gold,
        // so 500 + 5000 = 5500 is saved.
        Host.Run(1f);
        Assert.True(gui.popUpGift.isOpened);
        Assert.Contains("5000 GOLD", gui.popUpGift.txtDesc.text);
        Assert.Equal(5500, Saved["gold"].ToInt());

        // Confirming stores today's date under "GiftClaimed", closes the form and disables the
        // gift button until the next day.
        gui.popUpGift.OnClickYes();
        Assert.Equal(DateTime.Today.ToString(), PlayerPrefs.GetString("GiftClaimed"));
        Assert.False(gui.formGift.isOpened);
        Assert.False(gui.btnGift.btn.interactable);

        // Toggling the button off and on makes it re-read the claim date. After just over a second
        // its timer shows an h:mm:ss countdown.
        gui.btnGift.gameObject.SetActive(false);
        gui.btnGift.gameObject.SetActive(true);
        Host.Run(1.1f);
        Assert.True(gui.btnGift.objNotReady.activeSelf);
        Assert.Matches(@"^\d+:\d\d:\d\d$", gui.btnGift.txtTimer.text);

        // Pack 4 is shown directly. Summing the owned counts over the eight emblem slots by index
        // shows it added exactly one emblem.
        gui.popUpGift.Show(4);
        int owned = 0;
        foreach (int i in new[] { 0, 1, 2, 3, 4, 5, 6, 7 })
        {
            owned += ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][i].ToInt();
        }
        Assert.Equal(1, owned);
    }

    [Fact]
    public void AchievementListShowsUnlockedLockedAndSecretAndPaysAClaimOnce()
    {
        GUIManager gui = Boot();
        // One achievement is unlocked outright and another only reaches 50 progress. That gives
        // one claimable row and one locked row, besides the rows left locked.
        SingletonGame<GPSManager>.Instance.UnLockAchievement(Achievement.achievementUpgraded);
        SingletonGame<GPSManager>.Instance.SetProgressAchievement(Achievement.achievementGamer, 50);
        gui.OnClickAchievement();
        List<ListItem> rows = gui.formAchievement.listAchievement.items;
        Assert.Equal(ConfigManager.CONFIG_ACHIEVEMENTS.Count, rows.Count);
        // The lambda captures the variable `rows`, not its list, so after `rows` is reassigned
        // below it searches the rebuilt list.
        Func<string, ListItemAchievement> row = id => (ListItemAchievement)rows.Find(r => r.itemData["id"].ToString() == id);

        ListItemAchievement gamer = row("achievementGamer");
        Assert.Equal("LOCKED", gamer.txtClaim.text);
        Assert.False(gamer.btnClaim.interactable);
        // At least one row shows its label as SECRET and is also locked.
        Assert.Contains(rows, r => r.txtLabel.text == "SECRET" && ((ListItemAchievement)r).txtClaim.text == "LOCKED");

        ListItemAchievement upgraded = row("achievementUpgraded");
        Assert.Equal("CLAIM", upgraded.txtClaim.text);
        Assert.True(upgraded.btnClaim.interactable);
        // Claiming twice pays once: 500 + 200 = 700. The claim is stored under
        // "AchievementClaims", which is what blocks the second payment.
        upgraded.OnClickClaim();
        upgraded.OnClickClaim();
        Assert.Equal(700, Saved["gold"].ToInt());
        Assert.Equal("GOLD RECEIVED", gui.popUpMisc.txtTitle.text);
        Assert.True(JsonMapper.ToObject(PlayerPrefs.GetString("AchievementClaims"))["achievementUpgraded"].ToBool());

        // After Refresh the row shows CLAIMED with its button disabled, so the claim outlives the
        // rows that showed it.
        gui.formAchievement.Refresh();
        rows = gui.formAchievement.listAchievement.items;
        upgraded = row("achievementUpgraded");
        Assert.Equal("CLAIMED", upgraded.txtClaim.text);
        Assert.False(upgraded.btnClaim.interactable);
    }

    [Fact]
    public void SoundTogglesSetTheMixerAndAreKeptAndTheMapOpensAndCloses()
    {
        GUIManager gui = Boot();
        gui.formSettings.OnClickOpen();
        Assert.True(gui.formSettings.tBGM.isOn);
        // Turning BGM off sets the mixer's BGM_Volume to −80 and stores 0 under "BGM".
        gui.formSettings.tBGM.isOn = false;
        float volume;
        AudioManager.instance.mixerGroupBGM.audioMixer.GetFloat("BGM_Volume", out volume);
        Assert.Equal(-80f, volume);
        Assert.Equal(0, PlayerPrefs.GetInt("BGM"));

        int kept = PlayerPrefs.GetInt("BGM");
        // The kept value is restored inside `more`, after Menu.Boot wipes PlayerPrefs. A fresh
        // menu then starts with BGM muted and SFX still at 0, and both toggles match.
        gui = Boot(() => PlayerPrefs.SetInt("BGM", kept));
        AudioManager.instance.mixerGroupBGM.audioMixer.GetFloat("BGM_Volume", out volume);
        Assert.Equal(-80f, volume);
        AudioManager.instance.mixerGroupSFX.audioMixer.GetFloat("SFX_Volume", out volume);
        Assert.Equal(0f, volume);
        gui.formSettings.Open();
        Assert.False(gui.formSettings.tBGM.isOn);
        Assert.True(gui.formSettings.tSFX.isOn);

        gui.formMap.Open();
        // Half a second is enough for the map's open tween to bring its container from zero to
        // full scale.
        Host.Run(0.5f);
        Assert.Equal(Vector3.one, gui.formMap.container.transform.localScale);
        gui.formMap.Close();
        Host.Run(0.5f);
        // OnFinishClosing is called directly. Only then is the map marked closed and its object
        // deactivated.
        gui.formMap.OnFinishClosing();
        Assert.False(gui.formMap.isOpened);
        Assert.False(gui.formMap.gameObject.activeSelf);
    }
}
