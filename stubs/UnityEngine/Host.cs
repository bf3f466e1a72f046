// Stand-in for the Unity player's own part: steps frames, sets input, gives prefabs and scene builders, resets.
using System;

namespace UnityEngine
{
    public static class Host
    {
        // One frame: time, Start, FixedUpdate, physics, Update, Invoke, coroutines, LateUpdate, scene loads, destroys.
        public static void Step(float deltaTime = 1f / 60f)
        {
            Runtime.Step(deltaTime);
        }

        // Frames for that much unscaled time.
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-3);
            for (int i = 0; i < frames; i++)
            {
                Runtime.Step(deltaTime);
            }
        }

        public static void SetKey(KeyCode key, bool down)
        {
            Input.SetKey(key, down);
        }

        public static void SetMouse(Vector3 position, bool button0Down)
        {
            Input.SetMouse(position, button0Down);
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.SetTouches(touches);
        }

        // Resources.Load of the path returns the prefab. It leaves the scene, as a prefab asset is not in one:
        // no messages, not found by type, not unloaded; its root counts as active, so clones come out active.
        public static void SetPrefab(string resourcesPath, GameObject prefab)
        {
            Runtime.SetPrefab(resourcesPath, prefab);
        }

        // LoadScene(Async) of that index unloads what is not DontDestroyOnLoad, then runs the builder.
        public static void SetScene(int buildIndex, Action build)
        {
            Runtime.s_Scenes[buildIndex] = build;
        }

        // Destroys every object (without messages) and clears prefabs, scenes, input, time and pending work.
        public static void Reset()
        {
            Runtime.Reset();
        }
    }
}
