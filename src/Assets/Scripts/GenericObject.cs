using UnityEngine;

public class GenericObject : MonoBehaviour {
	#region UNITY

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    #endregion

    /// <summary>
    /// Deactivating the GameObject also stops its Update and hides its children.
    /// </summary>
    public void Disable() {
        gameObject.SetActive(false);
    }

    public void Enable() {
        gameObject.SetActive(true);
    }

}
