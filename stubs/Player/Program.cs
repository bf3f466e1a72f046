// The Unity player's part: creates what the boot scene (scene 0) holds, runs frames and prints the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using Rooster;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = 5;
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--seconds")
            {
                seconds = float.Parse(args[i + 1], CultureInfo.InvariantCulture);
            }
        }

        // As a scene load does: the objects are made inactive, given their inspector values, then activated.
        var objects = new List<GameObject>();
        Create<ConfigManager>(objects);
        Create<BufferManager>(objects);
        Create<InputManager>(objects);
        Create<GoogleAnalyticManager>(objects);
        var gps = Create<GPSManager>(objects);
        gps.IsActive = true;
        gps.IsAuthenticate = true;
        gps.LeaderBoards = new List<string> { "leaderboard_story_score", "leaderboard_power_rating", "leaderboard_net_worth" };
        var inApp = Create<InAppManager>(objects);
        var admob = Create<AdmobManager>(objects);
        admob.admobConfig = new AdmobConfig { interShow = true, showType = 0, interNumberShow = 1 };
        var fb = Create<FBManager>(objects);
        fb.InitFacebook = true;
        fb.InitAdFlyer = true;

        // ConfigManager's object is woken alone first, and CONFIG_IAP is read before the rest
        // wake. In a Unity scene load, by contrast, no object wakes until all inspector values,
        // such as this SKU list, are set.
        objects[0].SetActive(true);
        inApp.skuListAndroid = new List<string>();
        for (int i = 0; i < ConfigManager.CONFIG_IAP.Count; i++)
        {
            inApp.skuListAndroid.Add(ConfigManager.CONFIG_IAP[i]["sku"].ToString());
        }
        foreach (GameObject go in objects)
        {
            go.SetActive(true);
        }

        Debug.Log("ConfigManager: " + ConfigManager.CONFIG_CHARACTERS.Count + " heroes, " + ConfigManager.CONFIG_ACHIEVEMENTS.Count
            + " achievements, " + ConfigManager.CONFIG_SmallSkillData.Count + " small skills loaded; save game "
            + (PlayerPrefs.HasKey("GameSave") ? "saved" : "missing"));
        Host.Run(seconds);
        Debug.Log("GPSManager: active " + gps.IsActive + ", signed in " + Social.localUser.authenticated);
        Debug.Log("Player stopped after " + seconds + " s");
        return 0;
    }

    static T Create<T>(List<GameObject> objects) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        objects.Add(go);
        return go.AddComponent<T>();
    }
}
