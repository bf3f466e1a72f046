using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

// What a scene file would hold: objects made inactive and linked, then activated by the test.
public static class Wiring
{
    // An inactive object with one component, as a scene holds it before its load ends.
    public static T Make<T>(string name = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        // The object is made inactive before the component is added, so the component's Awake
        // waits for the test to activate it.
        go.SetActive(false);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go.AddComponent<T>();
    }

    // Gives every empty inspector link of the component (public or [SerializeField]; objects, components,
    // assets) a blank object of its own under it, and does the same for the components made, down to depth.
    public static T Wire<T>(T component, int depth = 2) where T : Component
    {
        // Stops at MonoBehaviour, leaving Unity's own base fields alone.
        for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only inspector-visible, writable Unity object fields of a concrete type.
                // Abstract types can't be created.
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsInitOnly
                    || !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract)
                {
                    continue;
                }
                var current = f.GetValue(component) as UnityEngine.Object;
                // Unity's != also treats destroyed objects as empty. Links already set are kept.
                if (current != null)
                {
                    continue;
                }
                object value;
                if (f.FieldType == typeof(GameObject))
                {
                    value = Child(component, f.Name);
                }
                else if (typeof(Component).IsAssignableFrom(f.FieldType))
                {
                    Component made = Child(component, f.Name).AddComponent(f.FieldType);
                    // Depth bounds the recursion: with the default 2, the components made here get
                    // their own links, and theirs are left empty.
                    if (depth > 1)
                    {
                        Wire(made, depth - 1);
                    }
                    value = made;
                }
                else
                {
                    var asset = (UnityEngine.Object)Activator.CreateInstance(f.FieldType);
                    // Assets get no object, only the field's name.
                    asset.name = f.Name;
                    value = asset;
                }
                f.SetValue(component, value);
            }
        }
        return component;
    }

    // What the boot scene (scene 0) leaves alive, activated as its load ends, then one frame: ConfigManager (configs and
    // save loaded), InputManager, GoogleAnalyticManager, GPSManager signed in with its three boards, AdmobManager.
    public static void Boot()
    {
        var config = Make<ConfigManager>();
        config.heroColors = new[] { Color.white, Color.white, Color.white, Color.white, Color.white };
        Component input = Make<InputManager>(), analytics = Make<GoogleAnalyticManager>();
        var gps = Make<GPSManager>();
        gps.IsActive = true;
        gps.IsAuthenticate = true;
        gps.LeaderBoards = new List<string> { "leaderboard_story_score", "leaderboard_power_rating", "leaderboard_net_worth" };
        var admob = Make<AdmobManager>();
        admob.admobConfig = new AdmobConfig { interShow = true, showType = 0, interNumberShow = 1 };
        // Activated only once all are made and set, so each one's start-up sees the others and
        // these values.
        foreach (Component c in new Component[] { config, input, analytics, gps, admob })
        {
            c.gameObject.SetActive(true);
        }
        // The one frame runs what waits for the first update.
        Host.Step();
    }

    // Runs the action with standard output (where the log and the log-only services write) captured; returns it.
    public static string Log(Action action)
    {
        var log = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            // Restored even if the action throws. The capture is then lost, since the exception
            // propagates.
            Console.SetOut(stdout);
        }
        return log.ToString();
    }

    static GameObject Child(Component owner, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(owner.transform, false);
        return go;
    }
}
