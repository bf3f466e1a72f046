/*
 * Boots the player build through Program.Main for one second from an empty PlayerPrefs, checking
 * the configs, the save, the billing event in the log, sign-in and the menu scene, then loads a
 * scene through BufferManager.
 */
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

        // A load that is not instant activates its scene once it is ready.
        var buffer = Wiring.Make<BufferManager>();
        Object.DontDestroyOnLoad(buffer.gameObject);
        bool duelLoaded = false;
        Host.SetScene(2, () => duelLoaded = true);
        buffer.gameObject.SetActive(true);
        Host.Step();
        buffer.LoadScene(2, false);
        // Half a second of frames lets the load finish before the flag is checked.
        Host.Run(0.5f);
        Assert.True(duelLoaded);
    }
}
