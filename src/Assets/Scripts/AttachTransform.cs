using UnityEngine;

public class AttachTransform : MonoBehaviour {
	public Transform target;
	public bool position;
	public bool rotation;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Copies the target's world position and/or rotation every frame; does nothing while
		// target is unset.
		if (target == null)
			return;
		
		if (position && target.position != transform.position) {
			transform.position = target.position;
		}

		if (rotation && target.rotation != transform.rotation) {
			transform.rotation = target.rotation;
		}
	}
}
