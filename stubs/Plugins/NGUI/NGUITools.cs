// Stand-in for NGUI's NGUITools: the helpers the game calls.
using UnityEngine;

public static class NGUITools
{
    // Destroys every child object of the transform.
    public static void DestroyChildren(this Transform t)
    {
        for (int i = t.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(t.GetChild(i).gameObject);
        }
    }
}
