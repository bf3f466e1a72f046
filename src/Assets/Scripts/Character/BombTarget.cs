/*
 * Shows a two-sprite target marker whose halves spread apart by a multiplier and fade and slide in
 * through tweens. OnEnable makes the sprites transparent, StartTracking shows them faintly with no
 * spread, and SetMult places them and stores the end points that PlayAnimDropDelay tweens toward.
 */
using UnityEngine;

public class BombTarget : MonoBehaviour {
	public TweenAlpha[] twnDropDelayAlpha;
	public TweenPosition[] twnDropDelayPos;
	public SpriteRenderer[] srs;

	public float mult = 1f;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnEnable() {
		for (int i = 0; i < srs.Length; i++) {
			Color tempCol = srs[i].color;
			tempCol.a = 0f;
			srs[i].color = tempCol;
		}
	}

	Vector3 targetLeft;
	Vector3 targetRight;
	public void SetMult(float mult) {
		// A zero or negative multiplier falls back to 1, meaning no spread.
		if (mult <= 0) {
			mult = 1f;
		}

		this.mult = mult;

		// Each sprite is offset (mult - 1) × 0.35 on x, mirrored; for example, mult 3 gives -0.7
		// and +0.7. srs needs at least two entries.
		targetLeft = new Vector3(-(mult - 1f) * .35f, srs[0].transform.localPosition.y, srs[0].transform.localPosition.z);
		srs[0].transform.localPosition = targetLeft;

		targetRight = new Vector3((mult - 1f) * .35f, srs[1].transform.localPosition.y, srs[1].transform.localPosition.z);
		srs[1].transform.localPosition = targetRight;
	}

	public void StartTracking() {
		for (int i = 0; i < srs.Length; i++) {
			Color tempCol = srs[i].color;
			tempCol.a = .25f;
			srs[i].color = tempCol;
		}
		SetMult(1);
	}

	public void Hide() {
		for (int i = 0; i < twnDropDelayAlpha.Length; i++) {
			// Only the alpha tweens are reversed, so the sprites fade out in place.
			twnDropDelayAlpha[i].PlayReverse();
		}
	}

	public void StopAnimDelay() {
		for (int i = 0; i < twnDropDelayAlpha.Length; i++) {
			twnDropDelayAlpha[i].enabled = false;
		}

		for (int i = 0; i < twnDropDelayPos.Length; i++) {
			twnDropDelayPos[i].enabled = false;
		}
	}

	public void PlayAnimDropDelay(float delay) {
		for (int i = 0; i < twnDropDelayAlpha.Length; i++) {
			twnDropDelayAlpha[i].ResetToBeginning();
			twnDropDelayAlpha[i].PlayForward();
		}

		for (int i = 0; i < twnDropDelayPos.Length; i++) {
			// The first position tween heads to the left point and every later one to the right
			// point, taking delay seconds.
			twnDropDelayPos[i].to = i == 0 ? targetLeft : targetRight;
			twnDropDelayPos[i].duration = delay;
			twnDropDelayPos[i].ResetToBeginning();
			twnDropDelayPos[i].PlayForward();
		}
	}
}
