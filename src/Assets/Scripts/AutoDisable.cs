using UnityEngine;

public class AutoDisable : MonoBehaviour {
	public float lifeTime = -1;
	private float currentLifeTime = -1;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// -1 means idle; lifeTime of -1 or less never disables, anything above -1 up to 0 disables
		// on the next Update.
		if (currentLifeTime > 0) {
			currentLifeTime -= Time.deltaTime;
		} else if (currentLifeTime > -1) {
			currentLifeTime = -1;
			gameObject.SetActive (false);
		}
	}

	void OnDisable()
	{
		currentLifeTime = -1;
	}

	void OnEnable()
	{
		currentLifeTime = lifeTime;
	}
}
