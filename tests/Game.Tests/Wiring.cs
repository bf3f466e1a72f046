using System;
using System.Reflection;
using UnityEngine;

// What a scene file would hold: objects made inactive and linked, then activated by the test.
public static class Wiring
{
    // An inactive object with one component, as a scene holds it before its load ends.
    public static T Make<T>(string name = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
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
        for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsInitOnly
                    || !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract)
                {
                    continue;
                }
                var current = f.GetValue(component) as UnityEngine.Object;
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
                    if (depth > 1)
                    {
                        Wire(made, depth - 1);
                    }
                    value = made;
                }
                else
                {
                    var asset = (UnityEngine.Object)Activator.CreateInstance(f.FieldType);
                    asset.name = f.Name;
                    value = asset;
                }
                f.SetValue(component, value);
            }
        }
        return component;
    }

    static GameObject Child(Component owner, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(owner.transform, false);
        return go;
    }
}
