// Stand-in for Unity's player loop: live objects, lifecycle messages, destroys, Invoke, scene loads, one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // The messages a script type implements, found by name as Unity does (private, protected, inherited, virtual).
    internal sealed class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, Messages> s_Tables = new Dictionary<Type, Messages>();
        private static readonly Dictionary<string, MethodInfo> s_Named = new Dictionary<string, MethodInfo>();

        internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;

        internal static Messages For(Type type)
        {
            Messages m;
            if (!s_Tables.TryGetValue(type, out m))
            {
                m = new Messages();
                m.Awake = Find(type, "Awake", Type.EmptyTypes);
                m.OnEnable = Find(type, "OnEnable", Type.EmptyTypes);
                m.Start = Find(type, "Start", Type.EmptyTypes);
                m.Update = Find(type, "Update", Type.EmptyTypes);
                m.LateUpdate = Find(type, "LateUpdate", Type.EmptyTypes);
                m.FixedUpdate = Find(type, "FixedUpdate", Type.EmptyTypes);
                m.OnDisable = Find(type, "OnDisable", Type.EmptyTypes);
                m.OnDestroy = Find(type, "OnDestroy", Type.EmptyTypes);
                s_Tables[type] = m;
            }
            return m;
        }

        private static MethodInfo Find(Type type, string name, Type[] args)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, Flags, null, args, null);
                if (method != null && !method.IsAbstract)
                {
                    return method;
                }
            }
            return null;
        }

        // Calls a message; an exception is logged and the frame goes on, as in Unity.
        internal static void Call(MonoBehaviour target, MethodInfo method, object[] args = null)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                IEnumerator routine = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null) as IEnumerator;
                if (routine != null)
                {
                    target.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // The method with that name taking nothing (Invoke, OnApplicationQuit).
        internal static void CallNamed(MonoBehaviour target, string name)
        {
            Type type = target.GetType();
            string key = type.AssemblyQualifiedName + "|" + name;
            MethodInfo method;
            if (!s_Named.TryGetValue(key, out method))
            {
                method = Find(type, name, Type.EmptyTypes);
                s_Named[key] = method;
            }
            Call(target, method);
        }

        // The method with that name taking the value (or taking nothing).
        internal static void Send(MonoBehaviour target, string name, object value)
        {
            Type type = target.GetType();
            Type valueType = value == null ? typeof(object) : value.GetType();
            string key = type.AssemblyQualifiedName + "|" + name + "|" + valueType.AssemblyQualifiedName;
            MethodInfo method;
            if (!s_Named.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        ParameterInfo[] ps = m.GetParameters();
                        if (m.Name == name && !m.IsAbstract && ps.Length == 1
                            && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(valueType)))
                        {
                            method = m;
                            break;
                        }
                    }
                }
                if (method == null)
                {
                    method = Find(type, name, Type.EmptyTypes);
                }
                s_Named[key] = method;
            }
            if (method != null)
            {
                Call(target, method, method.GetParameters().Length == 1 ? new[] { value } : null);
            }
        }
    }

    internal static class Runtime
    {
        private struct PendingInvoke
        {
            internal MonoBehaviour target;
            internal string method;
            internal float due;
            internal int frame;
        }

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        private static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
        internal static readonly Dictionary<int, Action> s_Scenes = new Dictionary<int, Action>();
        internal static int s_ActiveScene;

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static void RegisterBehaviour(MonoBehaviour mb)
        {
            mb.m_Messages = Messages.For(mb.GetType());
            s_Behaviours.Add(mb);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < s_Objects.Count; i++)
            {
                if (!s_Objects[i].m_Destroyed)
                {
                    yield return s_Objects[i];
                }
            }
        }

        // ---- active state and the messages it sends ----

        private static bool ComputeActive(GameObject go)
        {
            Transform parent = go.m_Transform.m_Parent;
            return go.m_ActiveSelf && !go.m_IsAsset && !go.m_Destroyed
                && ((object)parent == null || parent.m_GameObject.m_ActiveInHierarchy);
        }

        private static void CollectChanged(GameObject go, List<GameObject> changed)
        {
            bool active = ComputeActive(go);
            if (active == go.m_ActiveInHierarchy)
            {
                return;
            }
            go.m_ActiveInHierarchy = active;
            changed.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                CollectChanged(child.m_GameObject, changed);
            }
        }

        // After activeSelf or the parent changed: the whole subtree's state first, then Awake/OnEnable or OnDisable.
        internal static void RefreshActive(GameObject go)
        {
            if ((object)go == null || go.m_Destroyed)
            {
                return;
            }
            List<GameObject> changed = new List<GameObject>();
            CollectChanged(go, changed);
            if (changed.Count == 0)
            {
                return;
            }
            bool nowActive = go.m_ActiveInHierarchy;
            foreach (GameObject g in changed)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb == null || mb.m_Destroyed)
                    {
                        continue;
                    }
                    if (!nowActive)
                    {
                        Deactivate(mb);
                    }
                    else if (g.m_ActiveInHierarchy)
                    {
                        Activate(mb);
                    }
                }
            }
            if (!nowActive)
            {
                Coroutines.StopInactive();
            }
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Call(mb, mb.m_Messages.Awake);
            }
            if (mb.m_Destroyed || !mb.m_GameObject.m_ActiveInHierarchy)
            {
                return;
            }
            if (mb.m_Enabled && !mb.m_EnableCalled)
            {
                mb.m_EnableCalled = true;
                Messages.Call(mb, mb.m_Messages.OnEnable);
            }
        }

        private static void Deactivate(MonoBehaviour mb)
        {
            if (mb.m_EnableCalled)
            {
                mb.m_EnableCalled = false;
                Messages.Call(mb, mb.m_Messages.OnDisable);
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.m_Enabled)
            {
                Deactivate(mb);
            }
            else if (mb.m_Awoken && !mb.m_Destroyed && !mb.m_EnableCalled && (object)mb.m_GameObject != null
                && mb.m_GameObject.m_ActiveInHierarchy)
            {
                mb.m_EnableCalled = true;
                Messages.Call(mb, mb.m_Messages.OnEnable);
            }
        }

        // ---- destroy and instantiate ----

        internal static void Destroy(Object obj, bool immediate)
        {
            if ((object)obj == null || obj.m_Destroyed)
            {
                return;
            }
            if (immediate)
            {
                DestroyNow(obj);
            }
            else if (!s_PendingDestroy.Contains(obj))
            {
                s_PendingDestroy.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject)
            {
                DestroyGameObject((GameObject)obj);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
            }
            else if (obj is Component)
            {
                DestroyComponent((Component)obj);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                CollectTree(child.m_GameObject, all);
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            CollectTree(go, all);
            foreach (GameObject g in all)
            {
                g.m_ActiveInHierarchy = false;
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour)
                    {
                        Deactivate((MonoBehaviour)c);
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb != null && mb.m_Awoken && !mb.m_Destroyed)
                    {
                        Messages.Call(mb, mb.m_Messages.OnDestroy);
                    }
                }
            }
            foreach (GameObject g in all)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                }
            }
            Transform parent = go.m_Transform.m_Parent;
            if ((object)parent != null)
            {
                parent.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
            }
            Coroutines.StopInactive();
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                Deactivate(mb);
                if (mb.m_Awoken)
                {
                    Messages.Call(mb, mb.m_Messages.OnDestroy);
                }
            }
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
            Coroutines.StopInactive();
        }

        // Clones a GameObject's whole hierarchy (or the one holding a component); an asset is copied alone.
        internal static Object Instantiate(Object original)
        {
            if ((object)original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if ((object)source == null && original is Component)
            {
                source = ((Component)original).m_GameObject;
            }
            if ((object)source == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = Serializer.CloneHierarchy(source, map);
            root.name = source.name + "(Clone)";
            root.m_Transform.m_LocalPosition = source.m_Transform.position;
            root.m_Transform.m_LocalRotation = source.m_Transform.rotation;
            RefreshActive(root);
            return map[original];
        }

        // ---- Invoke, scene loads, quitting ----

        internal static void ScheduleInvoke(MonoBehaviour target, string method, float delay)
        {
            PendingInvoke p = new PendingInvoke();
            p.target = target;
            p.method = method;
            p.due = Time.time + delay;
            p.frame = Time.s_FrameCount;
            s_Invokes.Add(p);
        }

        private static void RunInvokes()
        {
            foreach (PendingInvoke p in s_Invokes.ToArray())
            {
                if (p.target.m_Destroyed)
                {
                    s_Invokes.Remove(p);
                }
                else if (Time.s_FrameCount > p.frame && Time.time >= p.due)
                {
                    s_Invokes.Remove(p);
                    Messages.CallNamed(p.target, p.method);
                }
            }
        }

        internal static AsyncOperation QueueLoad(int index, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            op.m_SceneIndex = index;
            op.m_Mode = mode;
            s_Loads.Add(op);
            return op;
        }

        private static void RunLoads()
        {
            foreach (AsyncOperation op in s_Loads.ToArray())
            {
                // Progress climbs by a fixed 0.45 a frame, capped at 0.9, so a load queued at zero
                // activates in the second Step that processes it, and LoadScene's preset 0.9
                // activates in the first; Unity reports real loading progress rather than a fixed
                // schedule.
                op.progress = Math.Min(0.9f, op.progress + 0.45f);
                if (op.progress >= 0.9f && op.allowSceneActivation)
                {
                    s_Loads.Remove(op);
                    LoadNow(op.m_SceneIndex, op.m_Mode);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
        }

        private static void LoadNow(int index, LoadSceneMode mode)
        {
            Action build;
            // A build index with no builder only logs a plain message, and RunLoads still marks
            // the operation done; Unity reports an error for a scene index it cannot load.
            if (!s_Scenes.TryGetValue(index, out build) || build == null)
            {
                Debug.Log("Scene " + index + " is not available: it has no builder.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in s_Objects.ToArray())
                {
                    if (!go.m_Destroyed && !go.m_IsAsset && !go.m_DontDestroyOnLoad && (object)go.m_Transform.m_Parent == null)
                    {
                        DestroyGameObject(go);
                    }
                }
                s_ActiveScene = index;
            }
            build();
        }

        internal static void SendToAll(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_Awoken)
                {
                    Messages.CallNamed(mb, message);
                }
            }
        }

        // ---- one frame ----

        private enum Phase
        {
            FixedUpdate,
            Update,
            LateUpdate
        }

        private static void RunStarts()
        {
            for (int i = 0; i < s_Behaviours.Count; i++)
            {
                MonoBehaviour mb = s_Behaviours[i];
                if (!mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    Messages.Call(mb, mb.m_Messages.Start);
                }
            }
        }

        private static void Run(Phase phase)
        {
            int count = s_Behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour mb = s_Behaviours[i];
                if (!mb.m_Started || !mb.m_EnableCalled || mb.m_Destroyed)
                {
                    continue;
                }
                Messages m = mb.m_Messages;
                Messages.Call(mb, phase == Phase.Update ? m.Update : phase == Phase.LateUpdate ? m.LateUpdate : m.FixedUpdate);
            }
        }

        private static void FlushDestroys()
        {
            Object[] pending = s_PendingDestroy.ToArray();
            s_PendingDestroy.Clear();
            foreach (Object obj in pending)
            {
                DestroyNow(obj);
            }
        }

        internal static void Step(float unscaledDelta)
        {
            Time.Advance(unscaledDelta);
            Input.BeginFrame();
            RunStarts();
            // FixedUpdate and the 2D physics step run exactly once in each frame whose scaled
            // delta is positive, however long that frame is; Unity runs them zero or more times a
            // frame from an accumulated fixed timestep.
            if (Time.deltaTime > 0f)
            {
                Run(Phase.FixedUpdate);
                Physics2D.Step();
            }
            Run(Phase.Update);
            RunInvokes();
            Coroutines.Resume(false);
            Run(Phase.LateUpdate);
            Coroutines.Resume(true);
            RunLoads();
            FlushDestroys();
            Input.EndFrame();
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
        }

        internal static void SetPrefab(string path, GameObject prefab)
        {
            if ((object)prefab != null)
            {
                prefab.m_IsAsset = true;
                RefreshActive(prefab);
                prefab.m_ActiveSelf = true;
            }
            Resources.s_Prefabs[path] = prefab;
        }

        // Ends every object as an unload does (OnDisable, OnDestroy: handlers the scripts put on statics go too)
        // and clears all pending work.
        internal static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null)
                {
                    DestroyGameObject(go);
                }
            }
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                go.m_ActiveInHierarchy = false;
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                }
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            s_Invokes.Clear();
            s_Loads.Clear();
            s_Scenes.Clear();
            s_ActiveScene = 0;
            Resources.s_Prefabs.Clear();
            Coroutines.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
        }
    }
}
