/*
 * Boots the config and save through Wiring.Boot on cleared PlayerPrefs. Checks what the save keeps
 * across boots, how an older save is filled in, a few shared helpers, and the rules for power
 * rating, story score, gold, rep and emblems.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using Xunit;

public class ConfigTests
{
    [Fact]
    public void SaveKeepsGoldAndEmblemsAcrossBoots()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        Wiring.Boot();
        Assert.True(PlayerPrefs.HasKey("GameSave"));
        ConfigManager.AddEmblem("Wolf");
        ConfigManager.AddEmblem("Wolf");
        ConfigManager.AddGold(250);

        Host.Reset();
        Wiring.Boot();

        // The new save starts with 500 gold, as 500 + 300 - 100 = 700 below also shows, and
        // GoldGained keeps its 250 across the second boot.
        Assert.Equal(750, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
        Assert.Equal(2, ConfigManager.DATA_GAMESAVE["equipped"]["emblems"]["Wolf"].ToInt());
        Assert.Equal(250, ConfigManager.GoldGained);
    }

    [Fact]
    public void OlderSaveGetsTheDefaultsItLacks()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        // The default save is edited to look older: three keys are dropped, and gold and Health
        // are changed so that kept values differ from defaults.
        JsonData old = ConfigManager.LoadConfig("GameSave");
        ((IDictionary)old).Remove("rep");
        ((IDictionary)old["upgrades"]).Remove("Mana");
        ((IDictionary)old).Remove("tutorial");
        old["gold"] = 42;
        old["upgrades"]["Health"] = 3;
        PlayerPrefs.SetString("GameSave", old.ToJson());

        Wiring.Boot();

        JsonData save = ConfigManager.DATA_GAMESAVE;
        Assert.Equal(42, save["gold"].ToInt());
        Assert.Equal(3, save["upgrades"]["Health"].ToInt());
        Assert.Equal(50, save["rep"].ToInt());
        Assert.Equal(0, save["upgrades"]["Mana"].ToInt());
        Assert.False(save["tutorial"]["Level4"]["isDone"].ToBool());
    }

    [Fact]
    public void SharedHelpersMoveSectionsWriteHexAndMakePrefabs()
    {
        Host.Reset();
        // The two items at indices 1 and 2 move to start at index 3: [0,3,4], then [1,2], then
        // [5].
        Assert.Equal(new[] { 0, 3, 4, 1, 2, 5 }, new[] { 0, 1, 2, 3, 4, 5 }.MoveSection(1, 3, 2));
        // Channels are rounded: 0.124 × 255 = 31.62 gives 32, hex 20, where truncating would give
        // 1F.
        Assert.Equal("20FF00", new Color(0.124f, 1, 0).ToHex());
        var parent = new GameObject("Parent");
        GameObject made = parent.InstantiatePrefab<GameObject>(new GameObject("Item"));
        Assert.Equal(parent.transform, made.transform.parent);
    }

    [Fact]
    public void RatingsScoresAndBalancesFollowTheirRules()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        Wiring.Boot();
        JsonData save = ConfigManager.DATA_GAMESAVE;

        Assert.Equal(30f, ConfigManager.GetUpgradeAmount("Health", 5));
        Assert.Equal(100, ConfigManager.GetPowerRating());
        save["upgrades"]["Mana"] = 2;
        save["equipped"]["emblem"] = "Bear";
        save["equipped"]["emblems"]["Bear"] = 3;
        Assert.Equal(10f, ConfigManager.GetCurrentUpgradeAmount("Mana"));
        // Mana 2 x 5; Bear's Health 10 and Armor 8, each extra emblem adds 1 (2 for the first stat).
        Assert.Equal(100 + 10 + (10 + 4) + (8 + 2), ConfigManager.GetPowerRating());

        save["story"]["score"][0] = 120;
        save["story"]["score"][3] = 30;
        Assert.Equal(150f, ConfigManager.GetStoryScore());

        // GoldGained counts only gains, so 300 - 100 leaves 700 gold but 300 gained.
        ConfigManager.AddGold(300);
        ConfigManager.AddGold(-100);
        Assert.Equal(700, save["gold"].ToInt());
        Assert.Equal(300, ConfigManager.GoldGained);

        // Rep stops at 0, where 50 - 80 would give -30.
        ConfigManager.AddRep(-80);
        Assert.Equal(0, save["rep"].ToInt());

        for (int i = 0; i < ConfigManager.maxEmblemQuantity + 2; i++)
        {
            ConfigManager.AddEmblem("Tiger");
        }
        Assert.Equal(ConfigManager.maxEmblemQuantity, save["equipped"]["emblems"]["Tiger"].ToInt());
    }
}
