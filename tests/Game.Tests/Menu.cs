using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The menu scene's objects (scene 1) wired as its scene file holds them, over what scene 0 leaves alive (Wiring.Boot):
// AudioManager and GUIManager with its forms and pop-ups (each form a blank, wired child, closed).
public static class Menu
{
    // Holder of the prefabs given to the host (inactive); put more prefabs under it, run UI() on them.
    public static Transform prefabs;

    // A clean world with configs and save loaded; hero goes into the save (null or "" leaves no hero picked).
    // setup runs before the scene is activated: give a form the extra links or arrays its job needs there.
    // Returns the GUIManager after its Start (one frame); the gate is still opening.
    public static GUIManager Boot(string hero = "Goku", Action<GUIManager> setup = null)
    {
        // The world and prefs are cleared before Wiring.Boot so it loads a fresh save, and the
        // hero is written into that save afterwards.
        Host.Reset();
        PlayerPrefs.DeleteAll();
        Wiring.Boot();
        ConfigManager.DATA_GAMESAVE["character"] = hero ?? "";
        // This is static, so it is set back on every boot and no earlier test's value carries in.
        GUIManager.isReturningFromIngame = false;

        AudioManager audio = Wiring.Wire(Wiring.Make<AudioManager>());
        audio.acPrio = new AudioClip[] { new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip() };
        audio.gameObject.SetActive(true);

        GUIManager gui = Wiring.Make<GUIManager>();
        gui.mainRectT = Child<RectTransform>(gui, "Canvas");
        gui.mainRectT.sizeDelta = new Vector2(1280, 720);
        // Kept local because the story form's scroll content (below) points at this same
        // RectTransform.
        RectTransform list = Child<RectTransform>(gui, "ListEnemy");
        gui.listEnemy = list;
        Wiring.Wire(gui, 3);
        // Added disabled so the camera tweens run only when the menu starts them, as ZoomTo does.
        gui.mainCamera.gameObject.AddComponent<TweenOrthoSize>().enabled = false;
        gui.mainCamera.gameObject.AddComponent<TweenPosition>().enabled = false;
        gui.btnGift.gameObject.AddComponent<Button>();
        // The order is fixed: tests read index 0 as Gold and index 3 as GoldShop. They start at
        // "0", so a "500" later must come from the save.
        gui.txtGolds = new Text[] { Child<Text>(gui, "Gold"), Child<Text>(gui, "GoldStats"), Child<Text>(gui, "GoldEquip"), Child<Text>(gui, "GoldShop") };
        foreach (Text t in gui.txtGolds)
        {
            t.text = "0";
            t.gameObject.AddComponent<TweenNumber>().enabled = false;
        }
        gui.txtPowerRating = new Text[] { Child<Text>(gui, "PowerRating") };
        gui.twnChangeChar = new TweenAlpha[] { Tween<TweenAlpha, Image>(gui, "Char0"), Tween<TweenAlpha, Image>(gui, "Char1") };
        gui.twnVS = new TweenPosition[] { Tween<TweenPosition, Image>(gui, "VS0"), Tween<TweenPosition, Image>(gui, "VS1") };
        TweenPosition collapse = Tween<TweenPosition, Image>(gui, "Collapse");
        collapse.to = new Vector3(-800, 0, 0);
        collapse.duration = 0.3f;
        // The Training test needs this: the blocker comes up only once this 0.3 s slide finishes
        // and calls OnCollapsedAll.
        collapse.AddOnFinished(gui.OnCollapsedAll);
        gui.collapseAllTweens = new UITweener[] { collapse };
        gui.startGameTweens = new UITweener[] { Tween<TweenAlpha, Image>(gui, "StartGame") };
        // Starts off; the Training test checks that it is still off right after the collapse
        // starts.
        gui.blocker.SetActive(false);
        gui.twnAlpha_emblem.enabled = false;
        gui.twnAlpha_emblem.AddOnFinished(gui.OnShowEmblemComplete);

        // Two tabs with the intro on tab 1; the new-story test moves between tab 0 and tab 1.
        Tabs(gui.formSelectHero, 2, 1);
        // One button per base hero, so this needs the configs Wiring.Boot loaded above.
        gui.formSelectHero.storyHeroButtons = Heroes(gui.formSelectHero, gui.formSelectHero.txtTitle, gui.formSelectHero.twnScale_lens);
        Tabs(gui.formStory, 3, 2);
        gui.formStory.storyHeroButtons = Heroes(gui.formStory, gui.formStory.txtTitle, gui.formStory.twnScale_lens);
        gui.formStory.ssrChars.content = list;

        // Prefabs sit active under an inactive holder: out of the world, their clones active.
        prefabs = new GameObject("Prefabs").transform;
        // The holder is switched off before the button is added, so the prefab never runs in the
        // world.
        prefabs.gameObject.SetActive(false);
        StoryBtnEnemy btn = Wiring.Wire(Child<StoryBtnEnemy>(prefabs, "StoryEnemyButton"));
        // The prefab gets its RectTransforms before it is registered, so every clone carries them.
        UI(btn.gameObject);
        Host.SetPrefab("Prefabs/GUI/StoryEnemyButton", btn.gameObject);

        // This must come after every child is made, since objects added later get no
        // RectTransform.
        UI(gui.gameObject);
        foreach (Component c in gui.GetComponentsInChildren<FormBase>(true))
        {
            // Only forms directly under the GUIManager are closed; forms nested deeper keep their
            // state.
            if (c.transform.parent == gui.transform)
            {
                c.gameObject.SetActive(false);
            }
        }
        // Runs while the GUIManager is still inactive, so what it sets is in place by Start.
        if (setup != null)
        {
            setup(gui);
        }
        gui.gameObject.SetActive(true);
        Host.Step();
        return gui;
    }

    // Frames until the gate is open (its tween has finished).
    public static void OpenGate()
    {
        Host.Run(1.5f);
    }

    // Every object of a UI scene has a RectTransform (100 x 100 here); links to the old transforms follow.
    public static void UI(GameObject root)
    {
        // Adding a RectTransform swaps out the object's Transform. Transform fields are gathered
        // first and pointed at the new transform afterwards.
        var links = new List<Tuple<FieldInfo, Component, GameObject>>();
        foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            // DeclaredOnly lists only a type's own fields, so each base class is walked to reach
            // their private fields too.
            for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only fields typed exactly Transform are relinked; others are left as they
                    // are.
                    var tr = f.FieldType == typeof(Transform) ? f.GetValue(mb) as Transform : null;
                    if (tr != null)
                    {
                        links.Add(Tuple.Create(f, (Component)mb, tr.gameObject));
                    }
                }
            }
        }
        // This includes the root itself and inactive children.
        foreach (Transform tr in root.GetComponentsInChildren<Transform>(true))
        {
            tr.gameObject.AddComponent<RectTransform>();
        }
        foreach (var link in links)
        {
            link.Item1.SetValue(link.Item2, link.Item3.transform);
        }
    }

    public static T Child<T>(Component parent, string name) where T : Component
    {
        var go = new GameObject(name);
        // With false the child sits at its parent's origin, not where the world held it.
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    static T Tween<T, G>(Component parent, string name) where T : UITweener where G : Component
    {
        T t = Child<T>(parent, name);
        t.gameObject.AddComponent<G>();
        // Disabled so it waits until the menu plays it.
        t.enabled = false;
        return t;
    }

    // Tabs of a form, with the tweens of the hero intro tab under its "Container".
    static void Tabs(FormBase form, int count, int intro)
    {
        form.formTabs = new FormTab[count];
        for (int i = 0; i < count; i++)
        {
            form.formTabs[i] = Wiring.Wire(Child<FormTab>(form, "Tab" + i));
        }
        // intro must be below count; the tween sits under a "Container" child of that tab.
        Tween<TweenAlpha, Image>(Child<RectTransform>(form.formTabs[intro], "Container"), "Intro");
    }

    // The hero buttons of a hero pick, with the title's and lens' own tweens.
    static StoryHeroButton[] Heroes(FormBase form, Text title, TweenScale lens)
    {
        title.gameObject.AddComponent<TweenScale>().enabled = false;
        title.gameObject.AddComponent<Outline>();
        lens.gameObject.AddComponent<Image>();
        lens.gameObject.AddComponent<TweenAlpha>().enabled = false;
        var buttons = new StoryHeroButton[ConfigManager.baseHeroIds.Length];
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i] = Wiring.Wire(Child<StoryHeroButton>(form, "Hero" + i));
        }
        return buttons;
    }
}
