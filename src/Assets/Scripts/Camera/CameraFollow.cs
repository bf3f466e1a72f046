/*
 * Drives an orthographic camera, exposed as a static instance, that follows the midpoint of the
 * two characters held by GameManager and picks one of three preset sizes from their distance and
 * flying state. OnHit zooms in one step per hit; Update counts the hit timer down and then tweens
 * back to the current preset. While hits are active or an ultimate is in use, following and preset
 * selection pause. ShakeCamera adds a fading random offset each frame, and ZoomTo is the shared
 * step that either snaps the size or runs the TweenOrthoSize component.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {

	public float shakeAmount;
	public float currentShakeAmount;
	/// <summary>
	/// A timer of -1 means no shake; Update shakes only while currentShakeTimer is above zero.
	/// </summary>
	public float shakeTimer = -1;
	public float currentShakeTimer = -1;

	public Vector3 oriPos;
	public TweenOrthoSize twnOSize;
	public Camera cam;

	/// <summary>
	/// Set in Awake, so the last camera to awake is the one other code reaches.
	/// </summary>
	public static CameraFollow instance;

	public int zoomLevel = 1; // 0 near, 1 normal, 2 far
	private float followSpeed = 4f;

	private int maxHitLevel = 3;
	private int hitLevel = 0; // max 3 - when reaches 3, dont add level anymore
	public static float hitZoomIncrRate = .1f;
	public static float hitEffectTime = .3f;
	/// <summary>
	/// -1 means no hit effect is pending. A positive value counts down, and a value in (-1, 0]
	/// triggers one reset back to the preset zoom.
	/// </summary>
	private float currentHitEffectTime = -1;
	private float preHitZoomAmount;
	private Vector3 preHitPos;

	public bool isFlying; // character is in super yellow mode
	public Vector3 targetPos;

	/// <summary>
	/// While true, Update skips following and preset selection so the hit zoom is not overridden.
	/// </summary>
	public bool isInAction {
		get {
			return hitLevel > 0 || GameManager.instance.isUsingUlti;
		}
	}

	void Awake() {
		instance = this;

		oriPos = transform.position;
		twnOSize = gameObject.GetComponent<TweenOrthoSize>();
		cam = gameObject.GetComponent<Camera>();

		targetPos = transform.position;
	}

	// Use this for initialization
	void Start () {
		
	}

	public void OnHit(Vector3 pos) {
		if (hitLevel == 0) {
			preHitPos = transform.position;
		}

		if (hitLevel < maxHitLevel) {
			hitLevel++;
		}
		
		currentHitEffectTime = hitEffectTime;

		pos.x = (GameManager.instance.char0.transform.position.x + GameManager.instance.char1.transform.position.x) / 2f;
		// Each hit zooms in further. For example, at hitLevel 2 the size becomes minCamSize - 0.2,
		// with a floor of minCamSize - 0.3 at level 3. A duration of 0 snaps instantly, and x is
		// recentred on the characters' midpoint.
		ZoomTo(pos, GameManager.minCamSize - hitLevel * hitZoomIncrRate, 0);
	}

	/// <summary>
	/// Orthographic size is the half-height, so the width is aspect × size × 2; for example, size 5
	/// at 16:9 gives about 17.8.
	/// </summary>
	public float GetCamWidth() {
		float camHalfHeight = cam.orthographicSize;
		float camHalfWidth = cam.aspect * camHalfHeight;
		return camHalfWidth * 2f;
	}
	
	// Update is called once per frame
	void Update () {
		if (!GameManager.isGameStarted)
			return;

		if (!isInAction) {
			float camHalfHeight = cam.orthographicSize;
			float camHalfWidth = cam.aspect * camHalfHeight;
			float fullWidth = camHalfWidth * 2f;

			// position y is only limitedly affected by char are flying or not
			targetPos.x = (GameManager.instance.char0.transform.position.x + GameManager.instance.char1.transform.position.x) / 2f;
			// isFlying changes only on a transition, so targetPos.y is set once per change and
			// then kept.
			if (GameManager.instance.char0.isFlying || GameManager.instance.char1.isFlying) {
				// if not yet flying, its the first time we've fly
				if (!isFlying) {
					isFlying = true;
					targetPos.y = GameManager.maxCamHeight;
				}
			} else {
				// resetting back
				if (isFlying) {
					isFlying = false;
					targetPos.y = GameManager.minCamHeight;
				}
			}

			// detect distance between 2 chars
			// if too far away or when one of them fly - max zoom
			float dist = Mathf.Abs(GameManager.instance.char0.transform.position.x - GameManager.instance.char1.transform.position.x);
			
			// && binds tighter than ||, so flying forces maximum zoom whatever the distance;
			// ZoomToMax does nothing if the zoom is already at level 2.
			if (!(zoomLevel == 2) && dist >= GameManager.charDistanceThreshold || isFlying) {
				// max zoom
				ZoomToMax();
			} else if (!(zoomLevel == 1) && dist < GameManager.charDistanceThreshold && !isFlying) {
				// go to middle only when the distance is below threshold and not flying
				// can either be 0 or 2
				targetPos.x = (GameManager.instance.char0.transform.position.x + GameManager.instance.char1.transform.position.x) / 2f;
				ZoomToMedium();
			}

			// Keeps targetPos.x within half of maxCharDistance of char0; for example, with a
			// distance of 10 and char0 at x = 3, x stays in [-2, 8].
			float camHalfLimitWidth = GameManager.maxCharDistance / 2f;
			float camLimitOffsetFromChar = 0f;
			if (targetPos.x < GameManager.instance.char0.transform.position.x - camHalfLimitWidth + camLimitOffsetFromChar) {
				targetPos.x = GameManager.instance.char0.transform.position.x - camHalfLimitWidth + camLimitOffsetFromChar;
			} else if (targetPos.x > GameManager.instance.char0.transform.position.x + camHalfLimitWidth - camLimitOffsetFromChar) {
				targetPos.x = GameManager.instance.char0.transform.position.x + camHalfLimitWidth - camLimitOffsetFromChar;
			}

			if (transform.position != targetPos) {
				// Each frame moves a fraction deltaTime × 4 of the remaining gap, about 6% at 60
				// fps, easing in toward the target.
				transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * followSpeed);
			}
		}

		// When the timer runs out, one frame at or below zero sets it to -1, clears hitLevel and
		// tweens back to the current preset over 0.2 s without moving the camera.
		if (currentHitEffectTime > 0) {
			currentHitEffectTime -= Time.deltaTime;
		} else if (currentHitEffectTime > -1) {
			currentHitEffectTime = -1;
			hitLevel = 0;
			
			switch (zoomLevel) {
				case 0: 
					ZoomTo(transform.position, GameManager.minCamSize, .2f, false); break; // hit fade effect time
				case 1: 
					ZoomTo(transform.position, GameManager.medCamSize, .2f, false); break; // hit fade effect time
				case 2: 
					ZoomTo(transform.position, GameManager.maxCamSize, .2f, false); break; // hit fade effect time
			}
		}
		
		// shake
		if (currentShakeTimer > 0) {
			// The amplitude shrinks linearly with the time left, so at half the time it is half
			// the power.
			currentShakeAmount = shakeAmount * (currentShakeTimer / shakeTimer); // shake reduction effect
			
			Vector2 ranVal = UnityEngine.Random.insideUnitCircle * currentShakeAmount;
			// The offset is added to the current position; on later frames the follow Lerp pulls
			// the camera back toward targetPos.
			transform.position += new Vector3(ranVal.x, ranVal.y, 0);

			currentShakeTimer -= RealTime.deltaTime;
		}
	}

	public void ZoomToMin() {
		// The tween starts only when the level changes, so calling this every frame does not
		// restart it.
		if (zoomLevel != 0) {
			ZoomTo(transform.position, GameManager.minCamSize, .3f);
			zoomLevel = 0;
		}
	}

	public void ZoomToMedium() {
		if (zoomLevel != 1) {
			ZoomTo(transform.position, GameManager.medCamSize, .3f);
			zoomLevel = 1;
		}
	}

	public void ZoomToMax() {
		if (zoomLevel != 2) {
			ZoomTo(transform.position, GameManager.maxCamSize, .3f);
			zoomLevel = 2;
		}
	}

	public void ZoomTo(Vector3 pos, float zoomSize, float dur = .5f, bool updatePos = true) {
		// Keeps z so the camera stays at its depth.
		if (updatePos && pos != transform.position) // dont modify z
			transform.position = new Vector3(pos.x, pos.y, transform.position.z);

		// Disabling the tween stops a running tween from overwriting the snapped size.
		if (dur <= 0) {
			twnOSize.enabled = false;
			cam.orthographicSize = zoomSize;
		} else {
			// Starting from the current size lets a zoom change made mid-tween carry on smoothly.
			twnOSize.from = cam.orthographicSize;
			twnOSize.to = zoomSize;
			twnOSize.duration = dur;
			twnOSize.ResetToBeginning();
			twnOSize.PlayForward();
		}
	}

	/// <summary>
	/// Replaces any shake already running.
	/// </summary>
	public void ShakeCamera(float shakePwr, float shakeDur) {
		shakeAmount = shakePwr;
		currentShakeAmount = shakeAmount;
		shakeTimer = shakeDur;
		currentShakeTimer = shakeTimer;
	}

	public bool isOutsideViewport(Renderer sr) {
		// Only the horizontal extent is tested. The result is true when the sprite lies wholly
		// past the left or right screen edge.
		Vector3 rightEdge = cam.WorldToScreenPoint(new Vector3(sr.bounds.center.x + sr.bounds.size.x / 2f, 0, 0));
		Vector3 leftEdge = cam.WorldToScreenPoint(new Vector3(sr.bounds.center.x - sr.bounds.size.x / 2f, 0, 0));

		return rightEdge.x < 0 || leftEdge.x > cam.pixelWidth;
	}
}
