using UnityEngine;
using Spine;

/// <summary>
/// Only forwards to BaseCharacter. The isDead check runs after base.Update.
/// </summary>
public class Goku : BaseCharacter
{
	protected override void Awake() {
		base.Awake();
	}

	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	protected override void Update () {	
		base.Update();

		if (isDead) return;
	}

	public override void Die() {
		base.Die();
	}
}
