using UnityEngine;
using UnityEngine.UI;

public class DebugManager : MonoBehaviour {
    public static DebugManager instance;
	// Use this for initialization
	void Awake() {
        instance = this;
	}
    public Text debugText;
    
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    /// <summary>
    /// Always writes to the Unity log. The on-screen text only grows once a DebugManager has run
    /// Awake.
    /// </summary>
    public static void Log(string str)
    {
        Debug.Log(str);
        if(instance != null) instance.debugText.text += str + "\n";
    }
}
