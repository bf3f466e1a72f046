using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void PlayerBootLoadsConfigsSignsInAndAsksForTheMenu()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        bool menuLoaded = false;
        Host.SetScene(1, () => menuLoaded = true);
        string log = Wiring.Log(() => Program.Main(new[] { "--seconds", "1" }));

        Assert.True(menuLoaded);
        Assert.True(PlayerPrefs.HasKey("GameSave"));
        Assert.Equal(5, ConfigManager.CONFIG_CHARACTERS.Count);
        Assert.Contains("billingSupportedEvent", log);
        Assert.True(Social.localUser.authenticated);
        Assert.True(GPSManager.Instance.IsAuthenticate);
    }
}
