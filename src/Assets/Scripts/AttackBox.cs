/*
 * A pooled hit volume for one attack, kept inactive until Attack arms it. Update runs two
 * countdowns in turn: the hit delay, which then enables the collider, and the lifetime, after
 * which the box deactivates itself and shows a miss effect if a melee attack landed nothing. A
 * value of -1 in either timer means it is idle. Contacts go through ProcessCollision, which
 * handles floor hits, damage to opposing characters and clashes with opposing attack boxes.
 * ShowHitEffect spawns the impact, shakes the camera and picks the target's reaction animation
 * from hitType.
 */
using UnityEngine;

public class AttackBox : MonoBehaviour {
	public SkillData skillData;
	public bool isForceDestroySmaller;
	public bool isDestroyedOnHitBigger = true;
	public float maxImpactScale = 2;
	public float impactMultScale;
	public bool isAttackLifeTimeMultDependant;
	public float powerMult = 1;
	public float maxPowerMult = 1;
	public bool isOnlyHitOnce = true;
	public bool isHitEnabled = true;
	public bool isMelee = true;
	public bool useRayCast;
	public float attackHitDelay = 0.1f;
	private float currentAttackHitDelay = -1f;
	public float attackLifeTime = 0.1f;
	private float currentAttackLifeTime = -1f;
	public float damage = -1;
	public float stunTime;
	public int animIndex = -1;
	public bool isHitAlready;
	public HitType hitType;
	public enum HitType {
		Normal, Heavy, Knockdown
	};

	public GameObject prefabHit, prefabMuzzle;
	public BaseCharacter owner;
	public Collider2D box;
	public bool isHiddenOnImpact;

	public GameObject goHit, goMuzzle;
	private bool isRayCasting;

	protected bool isWallHitProtected;

	public TweenScale twnScale;

	/// <summary>
	/// Maps powerMult from the range 1 to maxMult onto a scale from 1 to 2. For example, mult 3 and
	/// max 5 give (2/4)+1 = 1.5. The hit type uses fixed thresholds: below 2 is Normal, below 3 is
	/// Heavy, and anything else is Knockdown, so 2.5 gives Heavy.
	/// </summary>
	public virtual void SetMult(float mult, float maxMult)
	{
		powerMult = mult;
		maxPowerMult = maxMult;
		if (maxPowerMult > 1) {
			transform.localScale = Vector3.one * ((powerMult - 1) / (maxPowerMult - 1) + 1);	
		} 
		else {
			transform.localScale = Vector3.one;
		}

		if (powerMult < 2) {
			hitType = HitType.Normal;
		} else if (powerMult < 3) {
			hitType = HitType.Heavy;
		} else {
			hitType = HitType.Knockdown;
		}
	}

	protected virtual void Awake()
	{
		if (!useRayCast && box == null) {
			box = GetComponentInChildren<Collider2D>();
		}

		if (box != null) {
			box.enabled = false;
		}
		
		// The box starts disabled and inactive, so it stays idle until Attack activates it.
		gameObject.SetActive (false);
	}

	// Use this for initialization
	protected virtual void Start () {
	}

	protected virtual void LateUpdate()
	{
		// isHitEnabled is cleared here, not in ShowHitEffect, so every collision processed before
		// this frame's LateUpdate still lands.
		if (isHitAlready && isOnlyHitOnce) {
			isHitEnabled = false;
		}
	}

	void OnDrawGizmos()
	{
		
	}

	// Update is called once per frame
	protected virtual void Update () {

		if (currentAttackHitDelay > 0) {
			currentAttackHitDelay -= Time.deltaTime;
		} 
		else if (currentAttackHitDelay > -1) {
			currentAttackHitDelay = -1;
			
			if (box != null) {
				box.enabled = true;
			}

			currentAttackLifeTime = attackLifeTime;
		}
		
		if (currentAttackLifeTime > 0) {
			// When the lifetime depends on power, it counts down slower as power grows. With
			// powerMult 2, a lifetime of 0.1 lasts 0.2 seconds.
			currentAttackLifeTime -= Time.deltaTime / (isAttackLifeTimeMultDependant ? powerMult : 1);

			if (useRayCast && isHitEnabled) {
				CastRay ();
			}
		} 
		else if (currentAttackLifeTime > -1) {
			currentAttackLifeTime = -1;

			if (!isHitAlready && isMelee) {
				GameManager.instance.ShowMissEffectAt(transform.position);
			}

			if (box != null) {
				box.enabled = false;	
			}

			gameObject.SetActive(false);
		}
	}

	public virtual void CastRay()
	{
		
	}

	public virtual void Attack(bool showMuzzle = true)
	{
		if (twnScale != null) {
			twnScale.ResetToBeginning();
			twnScale.PlayForward();
		}

		if (box != null) {
			box.enabled = false;	
		}

		// Arming sets the hit-delay countdown that Update consumes. The collider stays off until
		// the delay ends unless the delay is already 0 or less.
		currentAttackHitDelay = attackHitDelay;

		gameObject.SetActive (true);

		if (box != null && currentAttackHitDelay <= 0) {
			box.enabled = true;	
		}

		if (showMuzzle && prefabMuzzle != null) {
			goMuzzle = PoolManager.GetObject (prefabMuzzle);
			goMuzzle.transform.parent = GameManager.instance.projectileContainer;
			goMuzzle.transform.position = transform.position;
			ParticleSystem ps = goMuzzle.GetComponent<ParticleSystem>();
			ps.Clear(true);
			ps.Play(true);
		}

		AutoAudio aa = gameObject.GetComponent<AutoAudio>();
		if (aa != null) {
			// A full-power attack lets its sound play out. A weaker one fades when disabled, and
			// AutoAudio stretches the fade by fadeMult (powerMult).
			if (this.powerMult >= maxPowerMult) {
				aa.useFadeOut = false;		
			} else {
				aa.useFadeOut = true;
				aa.fadeMult = powerMult;
			}
		}
	}

	public virtual void ShowFloorDetail(Vector3 hitPos = new Vector3())
	{
		int particlesPerPower = 2;
		GameObject go = PoolManager.GetObject ("Prefabs/Effects/GroundDirtHit");
		ParticleSystem ps = go.GetComponent<ParticleSystem> ();
		ps.transform.SetParent(GameManager.instance.projectileContainer);
		// A zero vector means no hit point was given, so a real hit at the exact origin uses the
		// box's own x instead. The height is always fixed at -2.5.
		if (hitPos == new Vector3 ()) {
			ps.transform.position = new Vector3 (transform.position.x, -2.5f, 0);
		} else {
			ps.transform.position = new Vector3 (hitPos.x, -2.5f, 0);
		}

		ParticleSystem[] pss = ps.GetComponentsInChildren<ParticleSystem> ();
		for (int i = 0; i < pss.Length; i++) {
			// The particle count grows with the truncated power. For example, powerMult 2.7 gives
			// 2 * 2 = 4 particles.
			pss [i].maxParticles = ((int)powerMult) * particlesPerPower;
		}
	}

	protected virtual void OnTriggerEnter2D(Collider2D col) {
		if (isHitEnabled) {
			ProcessCollision (col);
		}
	}

	public void OnHitFloor(bool useFloorDetail = true, Vector3 hitPos = new Vector3(), bool showEffect = true)
	{
		if (showEffect) {
			ShowHitEffect (null, hitPos, " Floor");
		}

		if (useFloorDetail) {
			ShowFloorDetail (hitPos);
		}

		if (isHiddenOnImpact) {
			gameObject.SetActive (false);
		}
	}

	public virtual void ProcessCollision(Collider2D col, Vector3 hitPos = new Vector3())
	{
		// Only ranged boxes that are not wall-protected react to an object named Floor. The dirt
		// detail is added only when its tag is also Floor.
		if (!isMelee && (col.gameObject.name == "Floor") && !isWallHitProtected) {
			if (col.gameObject.tag == "Floor") {
				OnHitFloor(true, hitPos, true);
			} else {
				OnHitFloor(false, hitPos, true);
			}
			return;
		}

		BaseCharacter bc = col.GetComponent<BaseCharacter>();
		if (bc != null) {
			if (owner.teamId != bc.teamId) {
				// Knocked-down targets can be hit only by ranged attacks. Melee also needs the
				// same height level and a target that is not changing height.
				if (!bc.isKnockdown || !isMelee) {
					if (isMelee) {
						if (bc.isChangingHeight || bc.heightLevel != owner.heightLevel) {
							return;
						}
					}


					bool isCrit = false;
					if (owner != null && owner.critRate > 0) {
						// A crit is rolled only when the hit gets past the block. Random.value
						// lies in 0 to 1, so a critRate of 1 or more always crits.
						if (!bc.isBlocking || hitType == HitType.Knockdown ||
						    					(hitType == HitType.Heavy && !bc.canBlockHeavy)) {
							if (owner.critRate >= Random.value) {
								isCrit = true;
								owner.totalCrits ++;
								owner.totalCritMult += owner.critMult;
							}
						}
					}

					// ranged attacks would scale
					float baseScale = 1;
					if (owner != null) {
						if (!isMelee) {
							baseScale = owner.skillPowerMult;
						}
					}

					// For example, damage 10, powerMult 2 and a crit with critMult 1.5 on a melee
					// hit give 30. A ranged hit is also multiplied by the owner's skillPowerMult.
					float finalDamage = bc.TakeHit(damage * powerMult * (isCrit ? owner.critMult : 1) * baseScale, this);
					owner.hitLand (bc, finalDamage, this);
					ShowHitEffect(bc, hitPos, " char " + bc.name, isCrit);

					if (isHiddenOnImpact) {
						gameObject.SetActive(false);
					}
					return;
				}
			}
		} 

		// This is reached when the collider is not a character, or when the character check did
		// not apply, such as a same-team target.
		AttackBox ab = col.GetComponent<AttackBox>();
		if (ab != null) {
			if (ab.owner.teamId != owner.teamId) {
				if (!isMelee) {
					// Only ranged boxes clash, and only with ranged boxes or charged melee boxes
					// (powerMult above 1). When the powers are equal, both boxes can be removed.
					if (!ab.isMelee || ab.powerMult > 1) {
						if (isForceDestroySmaller && ab.isDestroyedOnHitBigger && ab.powerMult <= powerMult) {
							ab.ShowHitEffect(null, hitPos, " bigger " + this.name);
							ab.gameObject.SetActive(false);
						}

						if (isDestroyedOnHitBigger && ab.powerMult >= powerMult) {
							
							if (ab.transform.parent.name.Contains("Sonic Blast")) {
								owner.bcEnemy.totalShieldBlocks ++;
							}

							ShowHitEffect (null, hitPos, " bigger " + ab.name);
							gameObject.SetActive(false);
						}
					}
				}
			}
		}
	}

	public void Shake(bool isCrit = false)
	{
		float camWidth = CameraFollow.instance.GetCamWidth() / 2;

		// A box more than half a camera width from the camera horizontally causes no shake.
		if (Mathf.Abs(transform.position.x - CameraFollow.instance.transform.position.x) > camWidth) {
			return;	
		}

		HitType ht = hitType;
		// A crit raises a Normal shake to Heavy. It does not change the damage type.
		if (ht == HitType.Normal && isCrit) {
			ht = HitType.Heavy;
		}
		switch (ht) {
		case HitType.Normal:
			CameraFollow.instance.ShakeCamera(0.1f, 0.05f);
			break;
		case HitType.Heavy:
			CameraFollow.instance.ShakeCamera(0.35f, 0.15f);
			break;
		case HitType.Knockdown:
			CameraFollow.instance.ShakeCamera(0.7f, 0.3f);
			break;
		default:
			break;
		}
	}

	public virtual void ShowHitEffect(BaseCharacter bc, Vector3 hitPos = new Vector3(), string debugOri = null, bool isCrit = false)
	{
		// This flag drives the hit-once cutoff in LateUpdate and suppresses the miss effect in
		// Update.
		isHitAlready = true;

		if (prefabHit != null) {
			goHit = PoolManager.GetObject (prefabHit);
			if (debugOri != null) {
				goHit.name += debugOri;
			}
			goHit.transform.parent = GameManager.instance.projectileContainer;
			if (hitPos == new Vector3()) {
				hitPos = transform.position;
			}
			goHit.transform.position = hitPos;
			
			if (impactMultScale > 0) {
				// For example, powerMult 3 with impactMultScale 0.5 gives 1.5, clamped between 1
				// and maxImpactScale.
				goHit.transform.localScale = Vector3.one * Mathf.Clamp(powerMult * impactMultScale, 1, maxImpactScale);
			} else {
				goHit.transform.localScale = Vector3.one;
			}

			if (isCrit) {
				GameManager.instance.ShowCritEffectAt(hitPos);
			}
		}

		Shake (isCrit);

		if (bc != null) {
			if (bc.isDead) {
				// This overwrites the field, so Knockdown stays in place until SetMult runs again.
				hitType = HitType.Knockdown;
			}
			switch (hitType) {
			case HitType.Normal:
				if (!bc.isBlocking) {
					bc.PlayAnimGetHit(animIndex);	
				} 
				else {
					bc.PlayAnimBlock();
				}
				break;
			case HitType.Heavy:
				if (!bc.isKnockdown) {
					if (!bc.isBlocking || !bc.canBlockHeavy) {
						bc.PlayAnimGetHitHeavy();	
					} 
					else {
						bc.PlayAnimBlock();
					}
				}
				else {
					bc.PlayAnimGetHit(animIndex);
				}
				break;
			case HitType.Knockdown:
				// Passes whether the target's x scale is negative.
				bc.PlayAnimGetHitKnockdown(bc.transform.localScale.x < 0);
				break;
			default:
				break;
			}
		}
	}

	protected virtual void OnEnable()
	{
		// Pooled reuse starts each activation able to hit again.
		isHitEnabled = true;
		isHitAlready = false;
	}

	protected virtual void OnDisable()
	{
		// Resetting the timers keeps a re-enabled box from resuming an old countdown.
		currentAttackLifeTime = -1;
		currentAttackHitDelay = -1;
	}
}
