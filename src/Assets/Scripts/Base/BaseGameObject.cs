/*
 * Unity component base with empty overridable lifecycle hooks; ProcessKey reports a key unhandled
 * (false) unless overridden.
 */
using UnityEngine;

public class BaseGameObject : MonoBehaviour {
	// Use this for initialization
	protected virtual void Awake () {
		
	}

	protected virtual void Start () {

	}

	protected virtual void Update () {
		
	}

	public virtual bool ProcessKey(KeyCode key) {
		return false;
	}
}
