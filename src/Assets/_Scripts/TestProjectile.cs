/*
 * While a game is running with a first character, every frame this re-enables each inactive
 * SkillProjectile under this object with char1 as its owner, and switches its collider back on.
 */
using UnityEngine;

public class TestProjectile : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (GameManager.instance.char1 == null || !GameManager.isGameStarted) return;

		var skillProjs = transform.GetComponentsInChildren<SkillProjectile>(true);
		foreach (var skillProj in skillProjs) {
			if (!skillProj.gameObject.activeSelf) {
				skillProj.owner = GameManager.instance.char1;
				skillProj.gameObject.SetActive(true);
			} if (!skillProj.GetComponent<Collider2D>().enabled) {
				skillProj.GetComponent<Collider2D>().enabled = true;
			}
		}
	}
}
