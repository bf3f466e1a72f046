using System;
using System.IO;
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
        var log = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(log);
        try
        {
            Program.Main(new[] { "--seconds", "1" });
        }
        finally
        {
            Console.SetOut(stdout);
        }

        Assert.True(menuLoaded);
        Assert.True(PlayerPrefs.HasKey("GameSave"));
        Assert.Equal(5, ConfigManager.CONFIG_CHARACTERS.Count);
        Assert.Contains("billingSupportedEvent", log.ToString());
        Assert.True(Social.localUser.authenticated);
        Assert.True(GPSManager.Instance.IsAuthenticate);
    }
}
