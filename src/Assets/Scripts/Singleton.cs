using UnityEngine;

// One instance of T per scene: the one placed in the scene, or a new one made on first use.
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // Unity's == null is also true for a destroyed object, so a destroyed instance is
            // looked up or made again.
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    // The new object is named after the type.
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return _instance;
        }
    }
}
