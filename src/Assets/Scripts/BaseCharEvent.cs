/*
 * Relays animation events to the handlers assigned to its public delegate fields and skips any
 * that are left null. SetPos offsets the parent transform from the local position it recorded in
 * Awake.
 */
using UnityEngine;

public class BaseCharEvent : MonoBehaviour
{
	public delegate void EventBlockEnd();
	public delegate void EventKnockdownStart();
	public delegate void EventKnockdownEnd();
	public delegate void EventOnFire(int index = -1);
	public delegate void EventOnFinishKameFire();
	public delegate void EventOnFinish1Throw();
	public delegate void EventOnAttack(int frame);

	public EventBlockEnd onBlockEnd;
	public EventKnockdownStart onKnockdownStart;
	public EventKnockdownEnd onKnockdownEnd;
	public EventOnFire onFire;
	public EventOnFinishKameFire onFinishKameFire;
	public EventOnFinish1Throw onFinish1Throw;
	public EventOnAttack onAttack;

	Vector3 parentOriPos;

	void Awake() {
		// The position is recorded once, so SetPos offsets are absolute rather than cumulative.
		// The object must have a parent transform.
		parentOriPos = transform.parent.localPosition;
	}

	public void OnBlockEnd() {
		if (onBlockEnd != null)
			onBlockEnd();
	}

	public void OnKnockdownStart() {
		if (onKnockdownStart != null)
			onKnockdownStart();
	}

	public void OnKnockdownEnd() {
		if (onKnockdownEnd != null)
			onKnockdownEnd();
	}

	public void OnFire(int index = -1) {
		if (onFire != null)
			onFire(index);
	}

	public void OnFinishKameFire() {
		if (onFinishKameFire != null)
			onFinishKameFire();
	}

	public void OnFinish1Throw() {
		if (onFinish1Throw != null)
			onFinish1Throw();
	}

	public void OnAttack(int frame) {
		if (onAttack != null)
			onAttack(frame);
	}

	public void SetPos(string pos) {
		string[] _pos = pos.Split(',');

		// The comma-separated string must have at least three parts, and only parts 2 and 1 are
		// parsed, using invariant culture. For example, "0,3,5" places the parent at its original
		// position plus (-5, 3, 0).
		transform.parent.localPosition = parentOriPos + new Vector3(-float.Parse(_pos[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(_pos[1], System.Globalization.CultureInfo.InvariantCulture));
	}

	void Start() {
	}

	void Update() {
	}
}
