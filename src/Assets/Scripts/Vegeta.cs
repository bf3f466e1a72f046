using UnityEngine;

/// <summary>
/// Only forwards Start and Update to BaseCharacter.
/// </summary>
public class Vegeta : BaseCharacter
{
	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	protected override void Update () {	
		base.Update();
	}
}
