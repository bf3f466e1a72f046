using UnityEngine;
using System.Collections.Generic;

// Reuses instances of a prefab: an instance that has switched itself off (AutoDisable, AttackBox) is handed out again.
public static class PoolManager
{
    /// <summary>
    /// Keyed by prefab asset. Each list holds every instance made from that prefab, active or not.
    /// </summary>
    private static Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    public static GameObject GetObject(string resourcesPath, bool forceNew = false)
    {
        GameObject prefab = Resources.Load<GameObject>(resourcesPath);
        if (prefab == null)
        {
            Debug.Log("PoolManager: no prefab at " + resourcesPath);
            // Callers get null when no prefab exists at the path.
            return null;
        }
        return GetObject(prefab, forceNew);
    }

    public static GameObject GetObject(GameObject prefab)
    {
        return GetObject(prefab, false);
    }

    private static GameObject GetObject(GameObject prefab, bool forceNew)
    {
        List<GameObject> pool;
        if (!pools.TryGetValue(prefab, out pool))
        {
            pool = new List<GameObject>();
            pools[prefab] = pool;
        }

        GameObject go = null;
        // The loop runs backwards so RemoveAt skips nothing. The first inactive instance found is
        // the one added last.
        for (int i = pool.Count - 1; i >= 0; i--)
        {
            if (pool[i] == null)
            {
                pool.RemoveAt(i); // destroyed with its scene or its parent
            }
            else if (!forceNew && go == null && !pool[i].activeSelf)
            {
                go = pool[i];
            }
        }

        if (go == null)
        {
            go = Object.Instantiate(prefab);
            pool.Add(go);
        }

        // The name is a config key (characters) and is changed by users (hit effects).
        go.name = prefab.name;
        // An active instance counts as in use. It returns to the pool only by switching itself
        // off.
        go.SetActive(true);
        return go;
    }

    public static void Clear()
    {
        foreach (List<GameObject> pool in pools.Values)
        {
            for (int i = 0; i < pool.Count; i++)
            {
                if (pool[i] != null)
                {
                    // Destroy takes effect at the end of the frame. The pools are emptied at once,
                    // so nothing is handed out in between.
                    Object.Destroy(pool[i]);
                }
            }
        }
        pools.Clear();
    }
}
