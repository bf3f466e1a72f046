/*
 * Controls one of the two fighters in a side-on duel. It moves the fighter along x and between
 * three fixed heights, keeps the health, mana and ultimate meters, charges and fires the equipped
 * small skill, and reacts to hits, blocks, stuns and knockdowns. Input entry points such as
 * DashTo, ToZone0-2, TeleportTo, Attack, StartChargingMedium and ReleaseMedium, UseHeavyAttack,
 * UseSkillFocus and UseSkillSonicBlast mostly check guards and set state and animator triggers.
 * Update then advances every timer, moves the transform toward targetDashPos, settles height
 * changes and queued attacks on arrival, and regenerates the meters. Awake must run before Spawn,
 * which loads stats from config and save data on the first spawn, and almost every rule measures
 * against the opponent held in bcEnemy. Per-match counters build up during play and
 * GenerateAnalyticString writes them out as one string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;
using System.Linq;


/// <summary>
/// Most entry points are virtual, so a subclass can change movement, attacks, hit handling,
/// spawning, death and stat loading. The Unity callbacks Awake, Start, Update and LateUpdate are
/// protected virtual for the same reason.
/// </summary>
public class BaseCharacter : MonoBehaviour
{
	#region *** PUBLIC ***
	/*** Controllable ***/
	//Skills
	public bool canMove = true;
	public bool canMoveX = true;
	public bool canMoveY = true;
	public bool canMoveY0 = true;
	public bool canMoveY1 = true;
	public bool canMoveY2 = true;
	public bool canFocus = true;
	public bool canShield = true;
	public bool canHeavy = true;
	public bool canSkill0 = true;
	public bool canSkill1 = true;
	public bool canSkill2 = true;
	public bool canMoveFree = true; //Some skills can bypass the Clamped restriction, the Basic attack need this so the Throw Blow could reach the enemy
	public float voicePitch = 1;
	public float skillPowerMult = 1;
	public float critMult = 1;
	public bool canDie = true;
	public float spawnX;
	public float anchorX;

	public float minDashRangeOverride;

	public string bonePath_handLeft = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Spine3/Bip001 Neck/Bip001 L Clavicle/Bip001 L UpperArm/Bip001 L Forearm/Bip001 L Hand/Bip001 L Finger0/Bip001 L Finger0Nub";
	public string bonePath_handRight = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Spine3/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/Bip001 R Finger0/Bip001 R Finger0Nub";
	private float resetRotSpeed = 360;
	/// <summary>
	/// Largest x distance to the enemy at which an attack queued behind a dash still fires when the
	/// dash arrives. Update checks it.
	/// </summary>
	private float meleeReach = 1.5f;

	//Skill 2 Charging
	public AudioClip acChargeUp;
	public AudioSource asChargeUp;

	public Color mainColor;

	/// <summary>
	/// Added upward to the standing hit box offset while isFlying is true.
	/// </summary>
	public float flyHitBoxOffset;
	
	public delegate void EventOnKnockdownRecover();
	public EventOnKnockdownRecover onKnockdownRecover;

	public Transform scatterAimRot;



	public bool isImmortal;

	public ParticleSystem effectFocus;
	public ParticleSystem effectDash;
	public ParticleSystem effectMiniShield;
	public AttackBox ultiAB;

	public TweenPosition twnFly;

	public BombTarget objBombTarget;

	private TweenAlpha twnAlpha_Glasses;
	private TweenPosition twnPos_Glasses;

	//BODY
	public ParticleSystem[] effectFly;
	public SpriteRenderer bodySprite_Face;
	public SpriteRenderer bodySprite_Glasses;
	
	public Transform posMiniShieldStand;
	public Transform posMiniShieldFly;

	public BoxCollider2D hitBoxStand;
	public BoxCollider2D hitBoxKnockdown;

	/*** Skills START ***/
	[RangeAttribute(0, 2000)]
	public float moveSpeed = 1;
	public Transform bone_hip;
	public Transform rot_BoneHip;
	
	public AttackBox abHeavyAttack;
	
	//COOLDOWN
	public Dictionary<string, float> skillsCooldown;
	public Image rangeIndicator;
	

	//Medium Skills

	//Generic
	public float kameAngleOffset = 0;
	/// <summary>
	/// Extra pitch, in degrees, added to the charge aim for throw skills. Update scales it by
	/// maxDashRange divided by the horizontal distance to the aim point, as it does for
	/// kameAngleOffset.
	/// </summary>
	public float kiblastAngleOffset = 0;

	public float critRate;
	/*** Skills END ***/
	public ParticleSystem effect_preMiniKame;
	/*** Mount START ***/
	//Medium Charge
	public Transform mount_handLeft;
	public Transform mount_handRight;
	public Transform mount_bellyFront;
	public Transform mount_bellyBack;
	public Transform mount_headOver;
	
	/*** Mount END ***/
	
	public List<MediumCharge> mediumCharge; //Medium Charge
	
	
	/// <summary>
	/// Local position of the charge container, captured in Awake. EquipSmallSkill restores it when
	/// a bomb skill is equipped.
	/// </summary>
	private Vector3 oriAnimChargeContainerPos;
	public float dashCooldown;
	public float meleeRestTime = 0;
	public float hitStunTime;
	/// <summary>
	/// Seconds of stun left. SetStun keeps the longer of two stuns, and isStunned reads any
	/// positive value as stunned.
	/// </summary>
	public float currentStunTime = -1;

	/// <summary>
	/// -1 means no small skill is charging. From 0 upward it counts the seconds charged, and Update
	/// caps it at mediumChargeMaxTime.
	/// </summary>
	public float currentMediumChargeTime = -1;
	public ParticleSystem blood;
	/// <summary>
	/// Aim point at full distance, set by the targetFirePos setter. It places the target lock, the
	/// laser and the bomb marker.
	/// </summary>
	public Vector3 oriFirePos;

	/// <summary>
	/// Aim point one unit from the charge container at the clamped angle. The tracking rotation in
	/// Update looks at it.
	/// </summary>
	public Vector3 _targetFirePos;
	#endregion

	#region *** NON PUBLIC ***
	/// <summary>
	/// Team 0 drives the tutorial hooks, skill slot HUD and target lock. Team 1 takes stage scaling
	/// in LoadStats and adds to the score in TakeHit.
	/// </summary>
	public int _teamId = 1;
	//You
	public BaseCharacter bcEnemy;
	public BaseCharEvent bce;
	public Animator animator;
	public Animator animatorCharge;
	public Transform animChargeContainer;
	public SkillData skillDataSmall;
	public SkillData skillDataUlti;
	
	public Transform hardPoint_throw;
	public Transform hardPoint_kame;
	public Transform hardPoint_disc;
	public Transform hardPoint_bomb;
	public Transform currentHardPoint;
	
	public CharHud hud;
	public Transform dashContainer;
	
	public TweenAlpha twnAlpha_Landing;
	public TweenAlpha twnAlpha_Focus;
	public TweenScale twnScale_Focus;
	
	/// <summary>
	/// Replaced in LoadStats by the config health times healthMult, plus stage or upgrade and
	/// emblem scaling.
	/// </summary>
	public float maxHealth = 1000;
	public float maxMana = 50;
	
	//When melee attack a bigger enemy, it triggers its dash at the end of the attack frame so this is set to true prior to be remove on DashFinish
	public bool isAttackQueued = false;
	
	public AttackBox[] attackBoxes;
	public JsonData statData;
	public BoxCollider2D hitBox;
	public BoxCollider2D clickBox;
	public float maxUlti = 10;
	/// <summary>
	/// Mana gained by hitLand for each melee hit that lands.
	/// </summary>
	public float manaPerMeleeHit = 2;
	public float focusHealthRegenMult = 1;
	public float focusManaPerSec = 5;
	public float genUltiPerSec = 1;

	public float genHPPerSec;
	public float genManaPerSec = 2;
	public float flyManaPerSec = 2;
	public float genHPDelay = 1; //Delay when the hp regen starts to kick in after losing hp
	/// <summary>
	/// Counts down in Update after each hit. Passive health regen waits until it reaches zero, but
	/// regen while focusing ignores it.
	/// </summary>
	public float currentGenHPDelay = -1;

	public float baseDamage;

	private Vector3 oriAnimatorPos;
	
	public bool _isFlying = false; //This represent the positon in the tween. tweenPos.tweenFactor == 1 when it is true
	public bool _isDashing = false;
	//When you move from skywards to groundwards, you can't change your moving direction until you are on ground
	public bool isChangingHeight = false;
	/* 
	 * When a melee attack is inqueued for a bigger oppenent
	 * the attacker will dash to the enemy
	 * and trigger this boolean so an attack is auto fired
	 * on the dashFinish animation event is invoked
	 * */
	//When this char is going to change the height, but want to change target landing y
	
	public int queueHeightLevel = -1; //-1 means nothing is queued
	/// <summary>
	/// Each frame Update moves the transform toward this point. Once they match while isDashing is
	/// set, the dash finishes and a queued height level is applied.
	/// </summary>
	public Vector3 targetDashPos; //This is only used by the logic
	/// <summary>
	/// Backing field only; the heightLevel setter also copies the value into the animator's
	/// HeightLevel integer.
	/// </summary>
	private int _heightLevel;
	/// <summary>
	/// Frame countdown that clears the fly particles. A value of 2 gives clears on three
	/// consecutive Updates: 2 to 1, 1 to 0, then 0 to -1. At -1 nothing is pending.
	/// </summary>
	private int queuedForEffectFlyClear = -1;
	
	public float _health;
	public float _mana;
	public float _ulti;

	/// <summary>
	/// When true, a horizontal dash always covers exactly maxDashRange toward the clicked side,
	/// whatever the distance to the click.
	/// </summary>
	public bool isDashClamped = true;

	/*** Skills START ***/
	public float mediumChargeMaxTime = 1f;
	public float maxChargeEffectERate = 200; //This scales with mediumChargeTime
	public float minChargeEffectERate = 50; //This scales with mediumChargeTime
	/*** Skills END ***/
	
	public float[] dashXOverride = null;
	
	/// <summary>
	/// Set by UseSkillFocus and cleared by StopUsingFocus, by TakeHit and by StopAllActions. While
	/// set, health regen, mana gain and ultimate gain rise.
	/// </summary>
	public bool isUsingFocus;
	/// <summary>
	/// -1 when not focusing. Otherwise it holds the seconds spent in the current focus.
	/// </summary>
	public float focusedTime = -1;
	private float focusedStartedTime;
	/// <summary>
	/// Length of the block pose. currentBlockTime counts it down in Update and fires BlockEnd once
	/// it passes zero, then rests at -1.
	/// </summary>
	private float blockTime = 0.1f;
	private float currentBlockTime = -1;
	
	public bool isDead;
	/// <summary>
	/// -1 when idle. After a skill fires it holds the seconds left of the fire pose. Update fires
	/// FireSkillDone when it runs out, and while it is positive the hip rotation is held and
	/// controls stay blocked.
	/// </summary>
	public float currentFireFinishingTime = -1;
	/// <summary>
	/// Throws still to come in a charged throw burst, mirrored into the animator. -1 or 0 means
	/// none are queued, and a positive value blocks movement, focus and charging.
	/// </summary>
	private int _queuedSkillFireTimes = -1;
	public float currentFinishDashTime;
	/// <summary>
	/// Length of the post-dash window that currentFinishDashTime counts down after each arrival.
	/// </summary>
	private float finishDashTime = 0.3f;
	private float charGap = 1; //The least distance to a target character from standing or dashing

	//KNOCKDOWN
	public bool knockdownFlyToLeft = true;
	/// <summary>
	/// True from PlayAnimGetHitKnockdown until Update lands the character on the ground height.
	/// While true, Update slides the body sideways and lets it fall.
	/// </summary>
	public bool isKnockdownFlying;
	
	/// <summary>
	/// Rotation saved by SetHipRotation. LateUpdate applies it after animation has run, so the pose
	/// for that frame is overridden.
	/// </summary>
	private Quaternion lateHipRotation;
	private bool isLateHipRotNeeded = false;
	private float currentFallSpeed;
	private float knockdownFlyDistance = 2;
	private float knockdownFlySpeed = 20;
	private float currentKnockdownFlySpeed;
	private Vector3 knockdownOriPos;
	
	
	/// <summary>
	/// Time on the ground after a knockdown flight lands. Each light hit taken during recovery adds
	/// 0.1 s (see PlayAnimGetHit).
	/// </summary>
	private float knockdownRecoverTime = 1.2f;
	public float currentKnockdownRecoverTime = -1;
	/// <summary>
	/// Covers both the airborne flight and the ground recovery. Movement, height changes and
	/// teleports refuse to start while it is true.
	/// </summary>
	public bool isKnockdown {
		get {
			return isKnockdownFlying || currentKnockdownRecoverTime > 0;
		}
	}
	
	public delegate void OnGettingAttacked();
	public OnGettingAttacked onGettingAttacked;
	
	public delegate void OnTriggerAttack();
	public OnTriggerAttack onTriggerAttack;
	
	

	public delegate void OnDashFinish();
	public OnDashFinish onDashFinish;


	//MELEE ATTACK
	public float currentAttackRestTime = 0; //The cooldown btw attacks

	/*** Skills START ***/
	//SMALL SKILLS
	public int lastHandIndex = 0;
	/// <summary>
	/// Spread handed to the next launched projectile. _ReleaseMedium computes it from the charge
	/// level.
	/// </summary>
	private float currentSkillSpread;
	
	/*** Skills END ***/
	
	public bool isBreakingFireFinishingTime;
	
	/// <summary>
	/// Skill id read from the save's "sonic" entry. It names both the config entry and the pooled
	/// explosion prefab.
	/// </summary>
	public string sonicId;
	public SkillData sonicBlastData;
	public SkillData heavyAttackData;

	public bool isUsingHeavyAttack;

	
	public Emblem objEmblem;
	public float bonusArmor = 0;
	public float bonusResist = 0;
	public float bonusMelee = 0;
	public float bonusSpell = 0;
	public string emblemId;

	/// <summary>
	/// Share of blocked damage taken from mana instead of health. Overwritten from config in
	/// LoadStats.
	/// </summary>
	public float shieldHealthToMana = 0.5f;
	public float healthMult = 1;

	public bool canBlockHeavy;
	
	//ANALYTICS
	
	//Ulti
	public bool isUsingUlti;
	/// <summary>
	/// Seconds between the charge and fire triggers in the ultimate sequence. ultiAnimFireTime_kame
	/// gives how long the fire pose lasts before FireSkillDone.
	/// </summary>
	private float ultiAnimChargeTime_kame = 1;
	private float ultiAnimFireTime_kame = 1;
	public GameObject effectUltiInit;
	public GameObject effectUltiProjectile;

	/// <summary>
	/// Neutral rotation of the charge container. It is reset before every charge and every
	/// ultimate, because tracking skills turn the container while charging.
	/// </summary>
	private Quaternion oriAnimChargeRot = Quaternion.Euler(0, -90, 0);

	/// <summary>
	/// Written each Update before movement, so it holds the y from the start of the frame.
	/// </summary>
	public float prevFrameY;

	public AudioSource asFocus;

	private TweenAlpha twnAlphaAINotice;
	private TweenScale twnScaleAINotice;
	

	#endregion
	
	/// <summary>
	/// Looks up this character's saved small skill list by GameObject name and takes the config
	/// data for the id at the given slot.
	/// </summary>
	public SkillData GetSkillDataAt(int index) {
		return ConfigManager.CONFIG_SmallSkillData[ConfigManager.DATA_GAMESAVE["bosses"][this.name]["small"][index].ToString()];
	}

	/// <summary>
	/// Each skill type mounts its projectile on its own hard point. An unknown type leaves the
	/// previous hard point in place. The charge effects are then rebuilt for the new skill.
	/// </summary>
	public void EquipSmallSkill(string skillId) {
		this.skillDataSmall = ConfigManager.CONFIG_SmallSkillData[skillId];
		switch (skillDataSmall.type) {
		case "throw":
			this.currentHardPoint = hardPoint_throw;
			break;
		case "kame":
			this.currentHardPoint = hardPoint_kame;
			break;
		case "disc":
			this.currentHardPoint = hardPoint_disc;
			break;
		case "bomb":
			this.currentHardPoint = hardPoint_bomb;
			// Bomb skills do not aim, so any rotation or offset left on the container by a
			// tracking skill is undone here.
			animChargeContainer.transform.localRotation = oriAnimChargeRot;
			animChargeContainer.transform.localPosition = oriAnimChargeContainerPos;
			break;
		}
		
		SetMediumChargeGroup(skillDataSmall);
	}
	
	/// <summary>
	/// The setter clamps the aim to within 30 degrees of horizontal on either side. For example,
	/// with the container at the origin and value (2, 2), the raw angle is 45, which clamps to 30.
	/// oriFirePos then becomes about (2.45, 1.41) at the original distance of about 2.83, and
	/// _targetFirePos about (0.87, 0.5). Angles of 120 clamp to 150 the same way. Angles below 30
	/// or above 150 pass unchanged.
	/// </summary>
	public Vector3 targetFirePos {
		get {
			return _targetFirePos;
		}
		set {
			float maxAngle = 30;
			float angle = Vector3.Angle((value - animChargeContainer.position).normalized, Vector3.right);
			if (angle > maxAngle && angle < 90) {
				angle = maxAngle;
			}
			else if (angle < 180 - maxAngle && angle >= 90) {
				angle = 180 - maxAngle;
			}
			
			oriFirePos = animChargeContainer.position + Quaternion.Euler(0, 0, value.y > animChargeContainer.position.y ? angle : -angle)*Vector3.right * (value - animChargeContainer.position).magnitude; //This is where the charged effect aims at
			_targetFirePos = animChargeContainer.position + Quaternion.Euler(0, 0, value.y > animChargeContainer.position.y ? angle : -angle)*Vector3.right; //This is where the character aims at
		}
	}
	
	/// <summary>
	/// Returns the point one unit from oriPos at the given angle above (isTop) or below horizontal,
	/// on the left or right side. The rotation sign flips on the left side so that isTop still
	/// means upward.
	/// </summary>
	public Vector3 CalcPosByAngle(float angle, Vector3 oriPos, bool isLeft, bool isTop) {
		if (isLeft) {
			return oriPos + Quaternion.Euler(0, 0, isTop ? -angle : angle) * Vector3.left;
		}
		else {
			return oriPos + Quaternion.Euler(0, 0, isTop ? angle : -angle) * Vector3.right;
		}
	}
	
	public int teamId {
		get { return _teamId;}
		set {_teamId = value;}
	}
	
	/// <summary>
	/// Setting this moves the mini shield effect to its flying or standing mount. It picks the hit
	/// box offset in this order: flying, then knockdown, then standing. It also starts or stops the
	/// fly particles and the hover tween.
	/// </summary>
	public bool isFlying {
		get {
			return _isFlying;
		}
		set {
			_isFlying = value;
			effectMiniShield.transform.localPosition = _isFlying ? posMiniShieldFly.transform.localPosition : posMiniShieldStand.transform.localPosition;

			if (_isFlying) {
				hitBox.offset = hitBoxStand.offset + Vector2.up * flyHitBoxOffset;
			} else if (isKnockdown) {
				hitBox.offset = hitBoxKnockdown.offset;
			}
			else {
				hitBox.offset = hitBoxStand.offset;

			}
			
			if (effectFly != null) {
				for (int i = 0; i < effectFly.Length; i++) {
					if (!_isFlying) {
						effectFly[i].Stop(true);
					}
					else {
						effectFly[i].Play(true);
					}
				}
			}
			
			if (twnFly != null) {
				if (_isFlying) {
					twnFly.PlayForward();
				}
				else {
					// On landing the hover tween is stopped rather than reversed, and the animator
					// snaps back to the local position recorded in Awake.
					twnFly.enabled = false;
					animator.transform.localPosition = oriAnimatorPos;
				}
			}
		}
	}
	
	/// <summary>
	/// Clearing a dash stops the dash effect. It stops the fly particles only when the character is
	/// on the ground, since they keep playing while airborne.
	/// </summary>
	public bool isDashing {
		get {
			return this._isDashing;
		}
		set {
			_isDashing = value;
			if (!_isDashing) {
				effectDash.Stop();
				if (effectFly != null) {
					for (int i = 0; i < effectFly.Length; i++) {
						if (!_isFlying) {
							effectFly[i].Stop(true);
						}
					}
				}
			}
		}
	}
	
	public int heightLevel {
		get {
			return _heightLevel;
		}
		set {
			_heightLevel = value;
			animator.SetInteger("HeightLevel", _heightLevel);
		}
	}
	
	/// <summary>
	/// Adds through the health property, so clamping, death and the HUD update all apply.
	/// </summary>
	public void AddHealth(float val) {
		health += val;
	}
	
	public void AddMana(float val) {
		mana += val;
	}
	
	/// <summary>
	/// Clamps to 0..maxHealth and refreshes the HP bar. The first time it reaches 0, Die is called.
	/// Die itself writes 0 only when health is still positive, so it does not call back in here.
	/// </summary>
	public float health {
		get {
			return _health;
		}
		set {
			_health = value;
			if (this._health <= 0) {
				this._health = 0;
				if (!this.isDead) {
					Die();
				}
			}
			else if (_health > maxHealth) {
				this._health = maxHealth;
			}
			hud.progHP.progress = this._health / this.maxHealth;
		}
	}
	
	/// <summary>
	/// Clamps to 0..maxMana. Running out while flying shows the mana warning and tries to land
	/// through ToZone0, whose own guards may refuse the request.
	/// </summary>
	public float mana {
		get {
			return _mana;
		}
		set {
			_mana = value;
			if (this._mana <= 0) {
				this._mana = 0;
				if (this.isFlying) {
					ShowWarningMana();
					ToZone0(transform.position.x);
				}
			}
			else if (_mana > this.maxMana) {
				this._mana = this.maxMana;
			}
			hud.progMP.progress = this._mana / this.maxMana;
		}
	}
	
	/// <summary>
	/// Clamps to 0..maxUlti and shows the ready effect only while the meter is full, switching it
	/// only when its state changes.
	/// </summary>
	public float ulti {
		get {
			return _ulti;
		}
		set {
			_ulti = value;
			if (this._ulti <= 0) {
				this._ulti = 0;
			}
			
			if (this._ulti >= maxUlti) {
				this._ulti = maxUlti;
				if (!hud.effectUltiReady.activeSelf) {
					hud.effectUltiReady.SetActive(true);
				}
			} else {
				if (hud.effectUltiReady.activeSelf) {
					hud.effectUltiReady.SetActive(false);
				}
			}
			hud.progUltimate.progress = this._ulti / this.maxUlti;
		}
	}

	/// <summary>
	/// Clips in which the character counts as free: usable for isIdle, for skill changes, for auto
	/// spacing and, together with the light-hit clips, for the checks in isControlBlocked.
	/// </summary>
	public static string[] idleClipNames = new string[]{
		"IdleStay",
		"IdleFly"
	};

	/// <summary>
	/// The five light-hit clips. PlayAnimGetHit picks one at random with an index from 0 to 4.
	/// </summary>
	public static string[] lightHitClipNames = new string[]{
		"GetHit0",
		"GetHit1",
		"GetHit2",
		"GetHit3",
		"GetHit4"
	};

	public static string[] dashClipNames = new string[]{
		"DashForward",
		"DashBackward",
		"DashUp",
		"DashDown"
	};

	/// <summary>
	/// Attack refuses to trigger again while any of these clips plays.
	/// </summary>
	public static string[] clipNames_Attack = new string[]{
		"Attack",
		"Attack1",
		"Attack2",
		"Attack3"
	};

	/// <summary>
	/// Clips during which Update sets the second animator layer weight to 0.6 while flying.
	/// </summary>
	public static string[] lowerClipNames = new string[]{
		"IdleStay",
		"IdleFly",
		"KiBlast_fireL",
		"KiBlast_fireR",
		"KiBlast_charge",
		"SpiritBomb_fire",
		"SpiritBomb_charge",
		"Kame_fire_pre",
		"Kame_fire_channel",
		"Kame_charge",
		"PowerUp_channel",
		"PowerUp_pre"
	};

	
	/// <summary>
	/// The dashFinish trigger is reset first, so one left over from an earlier dash cannot end this
	/// one at once. Each call counts one height change.
	/// </summary>
	public void PlayAnimDashUp() {
		animator.ResetTrigger("dashFinish");
		animator.Play("DashUp");
		if (this.teamId == 0) {
			TutorialManager.OnFinishAction(TutorialAction.MoveUp);
		}
		totalHeightChanges++;
	}
	
	public void PlayAnimDashDown() {
		animator.ResetTrigger("dashFinish");
		animator.Play("DashDown");
		if (this.teamId == 0) {
			TutorialManager.OnFinishAction(TutorialAction.MoveDown);
		}
		totalHeightChanges++;
	}
	
	/// <summary>
	/// True when the two centres are no farther apart than the two half widths plus minCharGap. For
	/// example, two boxes 1 wide with a gap of 0.5 overlap whenever the x distance is at most 1.5.
	/// </summary>
	public bool isVertOverlapEnemy {
		get {
			return this.transform.position.x <= bcEnemy.transform.position.x + this.hitBox.size.x/2 + bcEnemy.hitBox.size.x/2 + ConfigManager.minCharGap && this.transform.position.x >= bcEnemy.transform.position.x - this.hitBox.size.x/2 - bcEnemy.hitBox.size.x/2 - ConfigManager.minCharGap;
		}
	}
	
	/// <summary>
	/// Moves this character to exactly the edge of that overlap band, on the chosen side of the
	/// enemy, keeping y and z.
	/// </summary>
	public void SolveVertOverlap(bool toLeft) {
		if (toLeft) {
			transform.position = new Vector3(bcEnemy.transform.position.x - this.hitBox.size.x/2 - bcEnemy.hitBox.size.x/2 - ConfigManager.minCharGap, transform.position.y, transform.position.z);
		}
		else {
			transform.position = new Vector3(bcEnemy.transform.position.x + this.hitBox.size.x/2 + bcEnemy.hitBox.size.x/2 + ConfigManager.minCharGap, transform.position.y, transform.position.z);
		}
	}
	
	/// <summary>
	/// Starts a dash down to the ground height. Before that it pushes the character aside if the
	/// enemy already stands there at an overlapping x, choosing the side of the click. isFlying
	/// stays true until Update applies queueHeightLevel on arrival.
	/// </summary>
	public virtual void ToZone0(float clickX) {
		string currentClipName = this.currentClipName;
		if (!canMoveY0 || !canMoveY || isChangingHeight || isKnockdown || isStunned || this.dashCooldown > 0 || queuedSkillFireTimes > 0 || this.isControlBlocked() || this.isDashing || this.isUsingHeavyAttack || effectDash.isPlaying) {
			return;
		}
		// A height change ends any queued throw burst.
		queuedSkillFireTimes = -1;

		if (isVertOverlapEnemy && bcEnemy.heightLevel == 0) {
			SolveVertOverlap(clickX < bcEnemy.transform.position.x);
		}

		PlayAnimDashDown();
		queueHeightLevel = 0;
		isChangingHeight = true;
		
		DashTo(new Vector3(this.transform.position.x, GameManager.height0, this.transform.position.z), false);
		
		// Makes Update play the landing dust effect when this dash arrives.
		isLandingQueued = true;
	}

	public bool isLandingQueued = false;
	
	/// <summary>
	/// Starts a rise to the middle height. isFlying is set at takeoff, so the flying hit box,
	/// particles and mana drain begin at once, unlike the landing case.
	/// </summary>
	public virtual void ToZone1(float clickX) {
		string currentClipName = this.currentClipName;
		if (!canMoveY1 || !canMoveY || isChangingHeight || isKnockdown || isStunned || this.dashCooldown > 0 || queuedSkillFireTimes > 0 || this.isControlBlocked() || this.isDashing || this.isUsingHeavyAttack || effectDash.isPlaying) {
			return;
		}
		queuedSkillFireTimes = -1;
		if (isVertOverlapEnemy && bcEnemy.heightLevel == 1) {
			SolveVertOverlap(clickX < bcEnemy.transform.position.x);
		}
		
		PlayAnimDashUp();
		isFlying = true;
		queueHeightLevel = 1;
		isChangingHeight = true;
		DashTo(new Vector3(this.transform.position.x, GameManager.height1, this.transform.position.z), false);
	}
	
	/// <summary>
	/// Same as ToZone1, but for the top height.
	/// </summary>
	public virtual void ToZone2(float clickX) {
		string currentClipName = this.currentClipName;
		if (!canMoveY2 || !canMoveY || isChangingHeight || isKnockdown || isStunned || this.dashCooldown > 0 || queuedSkillFireTimes > 0 || this.isControlBlocked() || this.isDashing || this.isUsingHeavyAttack || effectDash.isPlaying) {
			return;
		}
		queuedSkillFireTimes = -1;

		
		if (isVertOverlapEnemy && bcEnemy.heightLevel == 2) {
			SolveVertOverlap(clickX < bcEnemy.transform.position.x);
		}

		PlayAnimDashUp();
		isFlying = true;
		queueHeightLevel = 2;
		isChangingHeight = true;
		DashTo(new Vector3(this.transform.position.x, GameManager.height2, this.transform.position.z), false);
	}
	
	/// <summary>
	/// Also reports ApproachMelee to the tutorial, since forward dashes are the way to close in.
	/// </summary>
	public void PlayAnimDashForward() {
		animator.ResetTrigger("dashFinish");
		animator.Play("DashForward");
		if (this.teamId == 0) {
			TutorialManager.OnFinishAction (TutorialAction.MoveForward);
			TutorialManager.OnFinishAction(TutorialAction.ApproachMelee);
		}
	}
	
	public void PlayAnimDashBackward() {
		animator.ResetTrigger("dashFinish");
		animator.Play("DashBackward");
		if (this.teamId == 0) {
			TutorialManager.OnFinishAction (TutorialAction.MoveBackward);
		}
	}
	
	/// <summary>
	/// Places the character at once on the height nearest to targetPos.y, with no dash. A heavy
	/// attack blocks it. StopAllMovements runs before the remaining guards, so a refused teleport
	/// still cancels the current movement.
	/// </summary>
	public virtual void TeleportTo(Vector2 targetPos) {
		string currentClipName = this.currentClipName;
		Debug.Log("TP!!");
		if (isUsingHeavyAttack) {
			return;
		}
		
		StopAllMovements();
		
		if (isKnockdown || isStunned || queuedSkillFireTimes > 0 || currentFireFinishingTime > 0 || (!currentClipName.In(idleClipNames) && !currentClipName.In(lightHitClipNames) && !currentClipName.In(dashClipNames))) {
			return;
		}

		Debug.Log("TP!!2");
		
		
		// Picks the nearest of the three heights. Ties go to the lower level because the tests are
		// strict. For example, with heights 0, 3 and 6 and a target y of 4.5, the distances are
		// 4.5, 1.5 and 1.5, so level 1 is chosen.
		int heightLevel = 0;
		float smallestYDiff = Mathf.Abs(targetPos.y - GameManager.height0);
		float targetHeight = GameManager.height0;
		
		float tmpDiff = Mathf.Abs(targetPos.y - GameManager.height1);
		if (tmpDiff < smallestYDiff) {
			smallestYDiff = tmpDiff;
			targetHeight = GameManager.height1;
			heightLevel = 1;
		}
		
		tmpDiff = Mathf.Abs(targetPos.y - GameManager.height2);
		if (tmpDiff < smallestYDiff) {
			smallestYDiff = tmpDiff;
			targetHeight = GameManager.height2;
			heightLevel = 2;
		}

		isDashing = false;
		isChangingHeight = false;

		animator.ResetTrigger("dashFinish");
		targetPos = new Vector2(targetPos.x, targetHeight);
		this.heightLevel = heightLevel;
		this.queueHeightLevel = -1;
		switch (heightLevel) {
		case 0:
			animator.Play("IdleStay");
			this.isFlying = false;
			break;
		case 1:
		case 2:
			animator.Play("IdleFly");
			this.isFlying = true;
			break;
		}

		// The dash target is set to the same point, so Update sees no movement left to do.
		targetDashPos = targetPos;
		transform.position = targetPos;

	}
	
	/// <summary>
	/// Checks and clamps the destination, picks the facing and the dash animation, then stores
	/// targetDashPos. The movement itself happens later, in Update.
	/// </summary>
	public virtual void DashTo(Vector3 targetPos, bool showEffect = false) {
		// With canMoveFree off, only a dash that carries a queued attack, such as the heavy attack
		// dash, gets through.
		if (!canMoveFree) {
			if (!isAttackQueued) {
				return;
			}
		}


		string currentClipName = this.currentClipName;
		// The control block check is skipped for the heavy attack and for a dash already under
		// way. Both would otherwise be stopped by their own non-idle clips.
		if (!canMove || isKnockdown || isStunned || this.dashCooldown > 0 || queuedSkillFireTimes > 0 || (!isUsingHeavyAttack && !isDashing && this.isControlBlocked()) || effectDash.isPlaying) {
			return;
		}
		
		// While x is locked or a height change is in progress, only purely vertical targets are
		// accepted.
		if (!canMoveX) {
			if (targetPos.x != transform.position.x) {
				return;
			}
		}
		if (isChangingHeight) {
			if (targetPos.x != transform.position.x) {
				return;
			}
		}

		queuedForEffectFlyClear = 2;
		
		queuedSkillFireTimes = -1;
		// Update counts the cooldown down only while not dashing, so it starts only after this
		// dash arrives.
		this.dashCooldown = ConfigManager.dashCooldown;
		
		// A clamped horizontal dash goes the full maxDashRange toward the click. For example, from
		// x 0 with a range of 3, a click at x 1 goes to x 3. A click at exactly the current x
		// counts as leftward.
		if (!isUsingHeavyAttack) {
			if (!isChangingHeight && isDashClamped) {
				if (targetPos.x > transform.position.x) {
					targetPos.x = transform.position.x + ConfigManager.maxDashRange;
				}
				else {
					targetPos.x = transform.position.x - ConfigManager.maxDashRange;
				}
			}
		}

		// The clamps apply in order: stay within maxCharDistance of the enemy, then within the map
		// half widths, then within the optional dashXOverride pair as [min, max]. A nonzero
		// anchorX replaces the result entirely.
		targetPos.x = Mathf.Clamp(targetPos.x, bcEnemy.transform.position.x - GameManager.maxCharDistance, bcEnemy.transform.position.x + GameManager.maxCharDistance);
		
		targetPos.x = Mathf.Clamp(targetPos.x, -GameManager.mapWidth/2, GameManager.mapWidth/2);
		if (dashXOverride != null) {
			targetPos.x = Mathf.Clamp(targetPos.x, dashXOverride[0], dashXOverride[1]);
		}

		if (anchorX != 0) {
			targetPos.x = anchorX;
		}
		
		if (!isUsingHeavyAttack) {
			
			// Only horizontal, unobstructed, non-heavy dashes turn to face the enemy and choose an
			// animation. Moving toward the enemy's side plays DashForward, and moving away plays
			// DashBackward.
			if (targetPos.y == transform.position.y) {
				if (!isObstructedOn(targetPos - transform.position)) {
					
					Transform target = this.bcEnemy.transform;
					if (target.position.x <= transform.position.x) {
						if (transform.localScale.x < 0) {
							SetFacingDirection(true);
						}
					}
					else if (target.position.x > transform.position.x) {
						if (transform.localScale.x > 0) {
							SetFacingDirection(false);
						}
					}
					
					if (targetPos.x < transform.position.x) {
						if (transform.localScale.x > 0) { //Face right
							PlayAnimDashForward();
						}
						else { //Face left
							PlayAnimDashBackward();
						}
					}
					else { //to right
						if (transform.localScale.x > 0) { //Face right
							PlayAnimDashBackward();
						}
						else { //Face left
							PlayAnimDashForward();
						}
					}
				}
			}
		}

		// The dash effect shows for vertical moves, and for horizontal moves of at least
		// minDashRange. Its container looks at the target and is mirrored on y when the body is
		// flipped.
		if (showEffect) {
			if (targetPos.y != transform.position.y || ( targetPos.x <= transform.position.x - ConfigManager.minDashRange || targetPos.x >= transform.position.x + ConfigManager.minDashRange)) {	
				effectDash.Play();
				dashContainer.LookAt(targetPos, Vector3.right);
				if (transform.localScale.x < 0) {
					dashContainer.transform.localRotation = Quaternion.Euler(dashContainer.transform.localRotation.eulerAngles.x, dashContainer.transform.localRotation.eulerAngles.y*-1, dashContainer.transform.localRotation.eulerAngles.z);
				}
			}
		}
		
		// Fly particles play during every dash. The isDashing setter stops them again on arrival
		// when the character is on the ground.
		isDashing = true;
		
		if (effectFly != null) {
			for (int i = 0; i < effectFly.Length; i++) {
				effectFly[i].Play(true);
			}
		}
		
		this.targetDashPos = targetPos;
	}
	
	
	/// <summary>
	/// Finds the parts of the rig by child name: the animator under "Anim", the charge container
	/// "AnimCharge", the face sprite "SpriteFace" with its "Glasses" child, and "ClickBox". It then
	/// subscribes to the animation events raised by BaseCharEvent.
	/// </summary>
	protected virtual void Awake() {
		initAINotice();
		asFocus = effectFocus.GetComponent<AudioSource>();
		asFocus.playOnAwake = false;
		asFocus.Stop();
		animator = transform.Find("Anim").GetComponentInChildren<Animator>();
		// This local position is where the isFlying setter puts the animator back on landing.
		oriAnimatorPos = animator.transform.localPosition;
		twnFly = animator.GetComponent<TweenPosition>();
		animChargeContainer = this.transform.Find("AnimCharge");
		animatorCharge = this.animChargeContainer.GetComponentInChildren<Animator>();
		// The charge animator starts disabled.
		if (animatorCharge != null) {
			animatorCharge.enabled = false;
		}
		
		if (bone_hip == null) {
			bone_hip = animator.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1");	
		}
		

		SpriteRenderer[] sprites = animator.GetComponentsInChildren<SpriteRenderer>(true);
		for (int i = 0; i < sprites.Length; i++) {
			switch (sprites[i].gameObject.name) {
			case "SpriteFace":
				bodySprite_Face = sprites[i];
				break;
			}
		}
		
		if (bodySprite_Face != null) {
			bodySprite_Glasses = bodySprite_Face.transform.Find("Glasses").GetComponent<SpriteRenderer>();
			twnAlpha_Glasses = bodySprite_Glasses.GetComponent<TweenAlpha>();
			twnPos_Glasses = bodySprite_Glasses.GetComponent<TweenPosition>();
		}
		
		oriAnimChargeContainerPos = animChargeContainer.transform.localPosition;
		// Attack boxes are collected from children, including inactive ones, only when none were
		// assigned. Every box is then told its owner so that hits can be credited back.
		if (attackBoxes == null || attackBoxes.Length == 0) {
			attackBoxes = transform.GetComponentsInChildren<AttackBox>(true);
		}
		
		if (attackBoxes != null) {
			foreach (AttackBox ab in attackBoxes) {
				ab.owner = this;
			}
		}
		
		if (hitBox == null) {
			hitBox = this.GetComponent<BoxCollider2D>();
		}
		if (clickBox == null) {
			clickBox = transform.Find("ClickBox").GetComponent<BoxCollider2D>();
		}
		
		dashContainer = effectDash.transform.parent;
		
		effectDash.Stop();
		
		effectFocus.Stop();
		
		bce = animator.gameObject.GetComponent<BaseCharEvent>();
		bce.onAttack += onAttack;
		bce.onFinish1Throw += onFinish1Throw;
		bce.onFinishKameFire += onFinishKameFire;
		
		bce.onFire += onFire;
		
		bce.onKnockdownStart += onKnockdownStart;
		bce.onKnockdownEnd += onKnockdownEnd;
		bce.onBlockEnd += onBlockEnd;
	}
	
	public void onBlockEnd() {
		animator.ResetTrigger("Block");
	}
	
	/// <summary>
	/// Animation event at the start of a knockdown. It switches to the knockdown hit box shape.
	/// Knockdown recovery in Update switches back to the standing one.
	/// </summary>
	public void onKnockdownStart() {
		hitBox.offset = hitBoxKnockdown.offset;
		hitBox.size = hitBoxKnockdown.size;
	}
	
	public void onKnockdownEnd() {
		
	}
	
	/// <summary>
	/// Animation event used only by skills that wait for it. For throws, index 0 launches from the
	/// right hand and any other index from the left. The multiplier is the integer that
	/// _ReleaseMedium stored in queuedMult.
	/// </summary>
	public void onFire(int index) {
		if (skillDataSmall.waitForFireEvent) {
			
			if (skillDataSmall.type == "throw") {
				if (index == 0) {
					currentHardPoint.position = mount_handRight.position;
				} else {
					currentHardPoint.position = mount_handLeft.position;
				}
			}

			UseSkillMedium(queuedMult);						
		}
	}
	
	/// <summary>
	/// When a skill has no fire finishing time, the fire pose ends right on this event. Otherwise
	/// the countdown in Update ends it.
	/// </summary>
	public void onFinishKameFire() {
		if (!isUsingUlti) {
			if (skillDataSmall.fireFinishingTime <= 0) {
				SetAnimatorTrigger("FireSkillDone");
			}
		}
	}
	
	/// <summary>
	/// Chains a charged throw burst. For example, a charge of 3 sets the queue to 2 on the first
	/// release. Each end-of-throw event then releases again and lowers it: 2 becomes 1, then 0.
	/// Three throws fire, and the next event sets the queue to -1.
	/// </summary>
	public void onFinish1Throw() {
		if (queuedSkillFireTimes > 0) {
			SetAnimatorTrigger("UseThrow");
			ReleaseMedium();
		}
		else {
			queuedSkillFireTimes = -1;
		}
	}
	
	/// <summary>
	/// Animation event for melee frame number "frame". It restarts the rest time and fires the
	/// matching attack box if one exists. Landing the last box completes the tutorial's Attack
	/// step.
	/// </summary>
	public void onAttack(int frame) {
		currentAttackRestTime = meleeRestTime;
		if (attackBoxes != null && attackBoxes.Length >= frame + 1) {
			attackBoxes[frame].Attack(true);
			if (frame == attackBoxes.Length - 1) {
				TutorialManager.FinishTutorial("Attack");
			}
		}
	}
	
	protected virtual void Start() {
		this.targetDashPos = this.transform.position;
	}
	
	/// <summary>
	/// A raycast of length charGap against the other team's character layer blocks movement when it
	/// hits something. Team ids other than 0 and 1 skip the raycast. Moving away from the enemy is
	/// also blocked once the x gap has reached maxCharDistance.
	/// </summary>
	public bool isObstructedOn(Vector3 direction) {
		if (this.teamId == 0) {
			if (Physics2D.Raycast(this.transform.position, direction, charGap, 1<<LayerMask.NameToLayer("Char1"))) {
				return true;
			}
		}
		else if (this.teamId == 1) {
			if (Physics2D.Raycast(this.transform.position, direction, charGap, 1<<LayerMask.NameToLayer("Char0"))) {
				return true;
			}
		}

		if ((direction.x > 0 && bcEnemy.transform.position.x < transform.position.x) || (direction.x < 0 && bcEnemy.transform.position.x > transform.position.x)) {
			return (Mathf.Abs(bcEnemy.transform.position.x - transform.position.x) >= GameManager.maxCharDistance);
		}
		
		return false;
	}
	
	public void ClearEffectFly() {
		if (effectFly != null) {
			for (int i = 0; i < effectFly.Length; i++) {
				effectFly[i].Clear();
			}
		}
	}
	float prevHeightRate;
	/// <summary>
	/// The first part runs every frame, even during an ultimate: slot switching, focus timing, fly
	/// particle clearing, the regen delay and the hip copy. Cooldowns, movement, charging,
	/// knockdown, blocking, facing and regen follow the ultimate check.
	/// </summary>
	protected virtual void Update() {

		//This shit is necessary to update the slot animation (otherwise I might have blinking issue)
		if (this.teamId == 0 && GameManager.instance.charCtrl.enabled) {
			if (skillDataSmall != null) {
				if (_SelectedSkillSlot != tmpSelectedSkillSLot && this.isReadyToChangeSkill()) {
					_SelectedSkillSlot = tmpSelectedSkillSLot;
					EquipSmallSkill(ConfigManager.DATA_GAMESAVE["bosses"][this.name]["small"][_SelectedSkillSlot].ToString());
				}
			}
		}

		
		if (isUsingFocus) {
			focusedTime += Time.deltaTime;
			totalFocusDuration += Time.deltaTime;

			if (teamId == 0) {
				if (this.mana >= this.maxMana * 0.95f) {
					TutorialManager.OnFinishAction (TutorialAction.UseFocus);
				}
			}
		}

		// Works through the clear countdown set by DashTo and by the dashFinish trigger, then
		// parks it at -1.
		if (queuedForEffectFlyClear > 0) {
			queuedForEffectFlyClear--;
			ClearEffectFly();
		}
		else if (queuedForEffectFlyClear > -1) {
			queuedForEffectFlyClear = -1;
			ClearEffectFly();
		}
		
		if (currentGenHPDelay > 0) {
			this.currentGenHPDelay -= Time.deltaTime;
		}

		// The hip reference is copied before any SetHipRotation call below reads it.
		UpdateHipRelation();

		
		if (currentFinishDashTime > 0) {
			currentFinishDashTime -= Time.deltaTime;
		}
		
		if (GameManager.instance.isUsingUlti) {
			return;
		}
		
		// Keys are copied into a list so the cooldown values can be written while looping. Fill
		// amounts show time left over total cooldown. For example, 1 s left of a 4 s cooldown
		// gives 0.25.
		if (this.skillsCooldown != null && this.skillsCooldown.Count > 0) {
			List<string> keys = new List<string>(skillsCooldown.Keys);
			foreach (string skillId in keys) {
				if (this.teamId == 0) {
					Image img = null;
					if (ConfigManager.CONFIG_SmallSkillData[skillId].type == "throw") {
						img = GameManager.instance.skillSlotProgs[0];
					}
					else if (ConfigManager.CONFIG_SmallSkillData[skillId].type == "kame") {
						img = GameManager.instance.skillSlotProgs[1];
					}
					else if (ConfigManager.CONFIG_SmallSkillData[skillId].type == "bomb") {
						img = GameManager.instance.skillSlotProgs[2];
					}
					
					if (img != null) {
						float cooldown = ConfigManager.CONFIG_SmallSkillData[skillId].cooldown;
						img.fillAmount = this.skillsCooldown[skillId] / cooldown;
					}
				}
				
				if (this.skillsCooldown[skillId] > 0) {
					this.skillsCooldown[skillId] -= Time.deltaTime;
					if (ConfigManager.CONFIG_SmallSkillData[skillId].type == "shield") {
						if (hud.imgShieldCD != null) {
							float cd = ConfigManager.CONFIG_SmallSkillData[skillId].cooldown;
							hud.imgShieldCD1.fillAmount = this.skillsCooldown[skillId]/cd;
							// (cd - remaining) / cd reaches 1 only once the time left has dropped
							// to zero or below. That happens on the frame this decrement crosses
							// zero, and later frames skip this branch, so the ready pulse plays
							// once.
							if ((cd - this.skillsCooldown[skillId])/cd >= 1) {
								hud.imgShieldCD.SetAlpha(1);
								TweenScale twnScale = hud.imgShieldCD.GetComponent<TweenScale>();
								twnScale.ResetToBeginning();
								twnScale.PlayForward();
							}
							else {
								hud.imgShieldCD.SetAlpha(0.3f);
							}
						}
						
					}
					else if (ConfigManager.CONFIG_SmallSkillData[skillId].type == "break") {
						if (hud.imgDashCD != null) {
							float cd = ConfigManager.CONFIG_SmallSkillData[skillId].cooldown;
							hud.imgDashCD1.fillAmount = this.skillsCooldown[skillId]/cd;
							if ((cd - this.skillsCooldown[skillId])/cd >= 1) {
								hud.imgDashCD.SetAlpha(1);
								TweenScale twnScale = hud.imgDashCD.GetComponent<TweenScale>();
								twnScale.ResetToBeginning();
								twnScale.PlayForward();
							}
							else {
								hud.imgDashCD.SetAlpha(0.3f);
							}
						}
						
					}
				}
			}
		}
		
		// The range icon shows melee while the enemy is within maxDashRange on x, and the skill
		// icon otherwise.
		if (this.rangeIndicator != null && rangeIndicator.gameObject.activeSelf) {
			rangeIndicator.GetComponent<StickGUItoWorld>().targetWorldObject = this.gameObject.transform;
			rangeIndicator.sprite = Mathf.Abs(transform.position.x - bcEnemy.transform.position.x)<=ConfigManager.maxDashRange ? GameManager.instance.sprite_melee_icon : GameManager.instance.sprite_skill_icon;
		}
		string currentClipName = this.currentClipName;

		if (currentStunTime > 0) {
			currentStunTime -= Time.deltaTime;
		}
		
		// Dash cooldown is frozen during a dash.
		if (dashCooldown > 0 && !isDashing) {
			dashCooldown -= Time.deltaTime;
		}
		
		if (currentAttackRestTime > 0) {
			currentAttackRestTime -= Time.deltaTime;
		}
		
		float heightRate = (transform.position.y - GameManager.height0)/(GameManager.height2 - GameManager.height0);

		prevFrameY = transform.position.y;

		if (!this.isKnockdown) {
			if (!this.isDashing) {
				// A dash clip left playing after the dash state is cleared gets its finish trigger
				// here. A queued attack with no dash under way is dropped.
				if (currentClipName.Contains("Dash")) {
					SetAnimatorTrigger("dashFinish");
				}
				if (this.isAttackQueued) {
					this.isAttackQueued = false;
					animator.SetBool("IsAttackQueued", false);
				}
			}

			if (this.targetDashPos != this.transform.position) {
				// When the path is blocked, the x target is given up but the y target is kept, so
				// a vertical move still completes.
				if (isObstructedOn(targetDashPos - this.transform.position)) {
					targetDashPos.x = this.transform.position.x;
				}
				else {
					Vector3 prevPos = this.transform.position;
					// A heavy attack moves at 1.5 times moveSpeed. Only horizontal travel is added
					// to the analytics distance.
					this.transform.position = Vector3.MoveTowards(this.transform.position, this.targetDashPos, Time.deltaTime * this.moveSpeed * (isUsingHeavyAttack ? 1.5f : 1));
					totalMovedDistance += Mathf.Abs(this.transform.position.x - prevPos.x);
				}
			}
			else {
				// Arrival: run the onDashFinish callback, start the post-dash window, and apply
				// any queued height and the flying state that follows from it.
				if (isDashing) {
					if (onDashFinish != null) {
						onDashFinish();
					}

					SetAnimatorTrigger("dashFinish");

					currentFinishDashTime = finishDashTime;
					
					isDashing = false;
					if (queueHeightLevel >= 0) {
						this.heightLevel = queueHeightLevel;
						this.isFlying = heightLevel > 0;
						queueHeightLevel = -1;
					}
					if (isChangingHeight) {
						isChangingHeight = false;
					}
					
					if (this.isAttackQueued) {
						this.isAttackQueued = false;
						animator.SetBool("IsAttackQueued", false);
						// A melee attack queued behind the dash fires only when neither side is
						// changing height, both are on the same level, and the x gap is within
						// meleeReach.
						if (!bcEnemy.isChangingHeight && bcEnemy.heightLevel == this.heightLevel) { //When both characters are not in the middle of switching height level, and Goten's is fire free
							if ((Mathf.Abs(bcEnemy.transform.position.x - transform.position.x) <= meleeReach)) {
								Attack();
							}
						}
					}
					if (isLandingQueued) {
						isLandingQueued = false;

						// The landing dust appears 0.8 units below the character and only after a
						// queued landing from ToZone0.
						twnAlpha_Landing.transform.position = transform.position + Vector3.down * 0.8f;
						twnAlpha_Landing.ResetToBeginning();
						twnAlpha_Landing.PlayForward();
					}
					
					// Every arrival ends a heavy attack, since the heavy attack is a dash.
					StopHeavyAttack();

					if (this.teamId == 0) {
						if (Mathf.Abs (transform.position.x - bcEnemy.transform.position.x) >= ConfigManager.minHeavyAttackRange) {
							TutorialManager.OnFinishAction(TutorialAction.ApproachHeavy);
						}
					}
				}
			}
		}

		if (skillDataSmall != null && !isKnockdown) {
			// A tracking skill resets the hip's local rotation once, when the first charge clip
			// appears, and only then starts aiming.
			if (isQueuedInitRelRot) {
				bool hasBoneHip = false;
				if (bone_hip != null) {
					hasBoneHip = true;
				}
				if (hasBoneHip && currentClipName.Contains("charge")) {
					isQueuedInitRelRot = false;
					bone_hip.localRotation = new Quaternion();
					rot_BoneHip.rotation = bone_hip.rotation;
				}
			}

			// The charge time needed to reach maxMult. For example, maxMult 3 at 2 per second
			// gives 1 s.
			mediumChargeMaxTime = (skillDataSmall.maxMult - 1) / skillDataSmall.multPerSec;
			if (!this.isReleasingMedium) { //IF ISN'T CHARGING
				// While charging and not releasing, the body faces the aim point, and team 0's
				// target lock follows oriFirePos on screen.
				if (currentMediumChargeTime > 0) {
					//Rotate kame
					if (targetFirePos.x <= this.transform.position.x) {
						if (transform.localScale.x < 0) {
							SetFacingDirection(true);
						}
					}
					else if (targetFirePos.x > transform.position.x) {
						if (transform.localScale.x > 0) {
							SetFacingDirection(false);
						}
					}
					
					if (this.teamId == 0) {
						GameManager.instance.targetLock.transform.position = Camera.main.WorldToScreenPoint(oriFirePos);
						// The laser width grows with the charge fraction. For example, with
						// rayHeight 1, a multiplier of 2 and a maximum of 3, the width is 1.1 ×
						// (0.5 + 1) = 1.65. For throws the length also scales with the distance to
						// the aim point and the spread.
						if (skillDataSmall.type == "kame") {
							GameManager.instance.targetLock.LaserPoint(currentHardPoint.position, oriFirePos, 1.1f * skillDataSmall.rayHeight * ((this.totalMedChargeMult - 1)/(skillDataSmall.maxMult - 1) + 1), true);
						}
						else if (skillDataSmall.type == "throw") {
							GameManager.instance.targetLock.LaserPoint(scatterAimRot.position, oriFirePos, (skillDataSmall.spread + skillDataSmall.spreadPerMult * ((this.totalMedChargeMult - 1)/(skillDataSmall.maxMult - 1)) + 1) * 5 * (scatterAimRot.position - oriFirePos).magnitude, false);
						}
						else {
							GameManager.instance.targetLock.HideLaserPoint ();
						}
					}
					
					// Bomb skills aim at a spot on the ground instead of rotating. The marker
					// starts tracking whenever its first sprite's alpha is not exactly 0.25, and a
					// projectile already held is kept just in front of the hard point.
					if (skillDataSmall.type == "bomb") {
						this.bombTarget = oriFirePos;
						if (this.objBombTarget != null) {
							if (this.objBombTarget.srs[0].color.a != 0.25f) {
								this.objBombTarget.StartTracking();
							}
						}
						
						if (skillMediumProjectile != null) {
							skillMediumProjectile.transform.position = currentHardPoint.position + Vector3.back;
						}
					}
					else if (skillDataSmall.trackable && !isQueuedInitRelRot) {
						
						// The container looks at the aim point. Then a pitch offset is added that
						// shrinks with distance, angleOffset × maxDashRange / horizontal distance.
						// For example, an offset of 2, a range of 3 and a distance of 6 add 1
						// degree.
						Quaternion oriContainerRot = animChargeContainer.transform.localRotation;
						animChargeContainer.LookAt(targetFirePos, Vector3.right);
						
						float angleOffset = 0f; //Radius gets bigger as it gets farther, necessitating an angle offset for accuracy
						if (skillDataSmall.type == "kame") {
							angleOffset = this.kameAngleOffset * (ConfigManager.maxDashRange / Mathf.Abs(animChargeContainer.transform.position.x - oriFirePos.x));
						}
						else if (skillDataSmall.type == "throw") {
							angleOffset = this.kiblastAngleOffset * (ConfigManager.maxDashRange / Mathf.Abs(animChargeContainer.transform.position.x - oriFirePos.x));
						}
						
						// The yaw is negated when the body is flipped, so the aim mirrors with the
						// character.
						Quaternion targetContainerRot = Quaternion.Euler(animChargeContainer.transform.localRotation.eulerAngles.x + angleOffset, animChargeContainer.transform.localRotation.eulerAngles.y * (transform.localScale.x < 0 ? -1 : 1), 0);
						
						animChargeContainer.transform.localRotation = targetContainerRot;
						
						if (bone_hip != null) {
							this.SetHipRotation(rot_BoneHip.rotation);
						}
					}
				}
				
				// Charging drains mana × multPerSec × MediumChargeManaRate per second. When a
				// frame's drain exceeds the mana left, the charge time stops growing and the
				// warning shows. The multiplier is time × multPerSec + 1, floored by its setter.
				// For example, 0.7 s at 2 per second gives 2.4, which becomes 2.
				if (currentMediumChargeTime >= 0 && currentMediumChargeTime < mediumChargeMaxTime) {
					float manaDeduction = Time.deltaTime * skillDataSmall.mana * skillDataSmall.multPerSec * ConfigManager.MediumChargeManaRate;
					if (manaDeduction <= mana) {
						currentMediumChargeTime += Time.deltaTime;
						AddMana(-manaDeduction);
						totalMedChargeMult = currentMediumChargeTime * skillDataSmall.multPerSec + 1;
					}
					else {
						ShowWarningMana();
					}
				}
				else {
					if (currentMediumChargeTime > mediumChargeMaxTime) {
						currentMediumChargeTime = mediumChargeMaxTime;
					}
				}
			}
			else {
				// While a release coroutine runs, the hip keeps the aimed rotation.
				if (bone_hip != null) {
					this.SetHipRotation(rot_BoneHip.rotation);
				}
				
				
			}
			
			// The fire pose countdown ends with one FireSkillDone trigger and then rests at -1.
			if (currentFireFinishingTime > 0) {
				currentFireFinishingTime -= Time.deltaTime;
			}
			else if (currentFireFinishingTime > -1) {
				currentFireFinishingTime = -1;
				SetAnimatorTrigger("FireSkillDone");
			}
		}
		
		// Knockdown flight slides sideways. Passing a map edge turns it back inward at half speed.
		// Above ground it falls with a speed that grows 200 units per second each second, and it
		// is clamped to the ground height.
		if (isKnockdownFlying) {
			if (this.transform.position.x > GameManager.mapWidth/2) {
				knockdownFlyToLeft = true;
				currentKnockdownFlySpeed = knockdownFlySpeed*0.5f;
			}
			else if (this.transform.position.x < -GameManager.mapWidth/2) {
				knockdownFlyToLeft = false;
				currentKnockdownFlySpeed = knockdownFlySpeed*0.5f;
			}
			this.transform.position = this.transform.position + (knockdownFlyToLeft ? Vector3.left : Vector3.right) * currentKnockdownFlySpeed * Time.deltaTime;
			if (this.transform.position.y > GameManager.height0) {
				currentFallSpeed += Time.deltaTime * 200;
				this.transform.position = this.transform.position + Vector3.down * currentFallSpeed * Time.deltaTime;
			}
			if (this.transform.position.y < GameManager.height0) {
				this.transform.position = new Vector3(this.transform.position.x, GameManager.height0, this.transform.position.z);
			}
			
			// On touching the ground, the flight ends, the recovery countdown starts, and the dash
			// target and height are reset, so the body stays where it landed.
			if (this.transform.position.y <= GameManager.height0) {
				animator.SetBool("isKnockdown", false);
				ResetAnimatorTrigger("KnockdownRecover");
				SetAnimatorTrigger("KnockdownFlyEnd");
				isKnockdownFlying = false;
				currentKnockdownRecoverTime = knockdownRecoverTime;
				targetDashPos = transform.position;
				heightLevel = 0;
				isFlying = false;
			}
		}

		// The second animator layer gets weight 0.6 only while flying with a lower-body clip
		// playing or a skill charging or releasing. Otherwise it is 0.
		float layer1W = isFlying && (currentClipName.In(lowerClipNames) || currentMediumChargeTime > 0 || this.isReleasingMedium) ? 0.6f : 0;
		animator.SetLayerWeight(1, layer1W);

		// A dead character stops here, so blocking, facing, regen and knockdown recovery no longer
		// run.
		if (isDead) {
			return;
		}
		
		if (currentBlockTime > 0) {
			currentBlockTime -= Time.deltaTime;
		}
		else if (currentBlockTime > -1) {
			currentBlockTime = -1;
			animator.SetTrigger("BlockEnd");
		}
		
		// While idle, the face sprite is hidden unless it is locked or the character is focusing.
		// A character left more than maxCharDistance from the enemy dashes back to 0.5 inside that
		// limit. For example, with the enemy at x 10 and a limit of 8, a character at x 1 goes to
		// x 2.5.
		if (currentClipName.In(idleClipNames) || currentClipName == "PowerUp_channel") {
			if (currentClipName.In(idleClipNames)) {
				if (bodySprite_Face != null && bodySprite_Face.gameObject.activeSelf) {
					if (!isFaceLocked && !this.isUsingFocus) {
						bodySprite_Face.gameObject.SetActive(false);
					}
				}
				
				if (!this.isDashing) {
					if (Mathf.Abs(transform.position.x - bcEnemy.transform.position.x) > GameManager.maxCharDistance) {
						if (this.transform.position.x < bcEnemy.transform.position.x) {
							DashTo(new Vector3(bcEnemy.transform.position.x - GameManager.maxCharDistance + 0.5f, this.transform.position.y, this.transform.position.z), false);
						}
						else {
							DashTo(new Vector3(bcEnemy.transform.position.x + GameManager.maxCharDistance - 0.5f, this.transform.position.y, this.transform.position.z), false);
						}
					}
				}
			}
			
			// Outside a dash, idle characters turn to face the enemy, and so do characters in the
			// PowerUp_channel clip.
			if (!this.isDashing) {
				Transform target = this.bcEnemy.transform;
				
				//Look at each other
				
				if (target.position.x <= transform.position.x) {
					if (transform.localScale.x < 0) {
						SetFacingDirection(true);
					}
				}
				else if (target.position.x > transform.position.x) {
					if (transform.localScale.x > 0) {
						SetFacingDirection(false);
					}
				}
			}
		}
		
		// Regen runs only while both fighters are alive; Die clears the flag.
		if (GameManager.instance.isBothAlive) {
			if (genHPPerSec != 0) {
				if (isUsingFocus) {
					this.health += Time.deltaTime * genHPPerSec * focusHealthRegenMult;
				}
				else {
					if (currentGenHPDelay <= 0) {
						this.health += Time.deltaTime * genHPPerSec;
					}
				}
			}
			
			// Mana per second is -flyManaPerSec while flying, genManaPerSec on the ground when not
			// charging, and 0 while charging on the ground. focusManaPerSec is added on top while
			// focusing. For example, flying at 2 and focusing at 5 gives +3 per second. Focus also
			// triples the ultimate gain.
			this.mana += ((isFlying ? -flyManaPerSec : (currentMediumChargeTime <= -1 ? genManaPerSec : 0)) + (isUsingFocus ? focusManaPerSec : 0)) * Time.deltaTime;
			this.ulti += isUsingFocus ? Time.deltaTime * genUltiPerSec*3 : Time.deltaTime * genUltiPerSec ;
		}
		
		if (currentKnockdownRecoverTime > 0) {
			currentKnockdownRecoverTime -= Time.deltaTime;
		}
		else if (currentKnockdownRecoverTime > -1) {
			// When recovery ends, the character stands at ground height. A living character gets
			// the standing hit box back, the recover trigger and the onKnockdownRecover callback.
			currentKnockdownRecoverTime = -1;
			
			StopAllMovements();
			heightLevel = 0;
			isFlying = false;
			if (!isDead) {
				this.hitBox.offset = hitBoxStand.offset;
				this.hitBox.size = hitBoxStand.size;
				SetAnimatorTrigger("KnockdownRecover");
				if (this.onKnockdownRecover != null) {
					onKnockdownRecover();
				}
			}
		}
		
		// Holds the aimed hip for the rest of the fire pose.
		if (this.currentFireFinishingTime > 0) {
			this.SetHipRotation(rot_BoneHip.rotation);
		}
	}

	/// <summary>
	/// Keeps rot_BoneHip in step with the animated hip. It runs in Update and in LateUpdate.
	/// </summary>
	public void UpdateHipRelation() {
		rot_BoneHip.rotation = bone_hip.rotation;
	}
	
	/// <summary>
	/// Runs after animation has posed the bones. A hip rotation requested through SetHipRotation is
	/// applied once and then cleared, so it must be asked for again each frame to hold.
	/// </summary>
	protected virtual void LateUpdate() {
		UpdateHipRelation();
		
		if (isLateHipRotNeeded) {
			isLateHipRotNeeded = false;
			bone_hip.rotation = lateHipRotation;
		}
	}
	
	public void SetHipRotation(Quaternion rot) {
		lateHipRotation = rot;
		isLateHipRotNeeded = true;
	}
	
	/// <summary>
	/// Goes through GameManager's char0 or char1 HUD by team. It restarts the warning tweens only
	/// when the main tween is not already running.
	/// </summary>
	public void ShowWarningMana() {
		if (this.teamId == 0) {
			if (GameManager.instance.char0.hud.twnAlpha_manaWarning != null && !GameManager.instance.char0.hud.twnAlpha_manaWarning.enabled) {
				GameManager.instance.char0.hud.twnAlpha_manaWarning.ResetToBeginning();
				GameManager.instance.char0.hud.twnAlpha_manaWarning.PlayForward();
				GameManager.instance.char0.hud.twnAlpha_manaWarningT.ResetToBeginning();
				GameManager.instance.char0.hud.twnAlpha_manaWarningT.PlayForward();
			}
		}
		else {
			if (GameManager.instance.char1.hud.twnAlpha_manaWarning != null && !GameManager.instance.char1.hud.twnAlpha_manaWarning.enabled) {
				GameManager.instance.char1.hud.twnAlpha_manaWarning.ResetToBeginning();
				GameManager.instance.char1.hud.twnAlpha_manaWarning.PlayForward();
				GameManager.instance.char1.hud.twnAlpha_manaWarningT.ResetToBeginning();
				GameManager.instance.char1.hud.twnAlpha_manaWarningT.PlayForward();
			}
		}
	}
	
	/// <summary>
	/// Triggers the melee animation. The hits themselves come later from onAttack animation events,
	/// frame by frame.
	/// </summary>
	public virtual void Attack() {
		string currentClipName = this.currentClipName;
		if (currentClipName.In(clipNames_Attack) || currentAttackRestTime > 0) {
			return;
		}

		SetAnimatorTrigger("Attack");
		if (this.onTriggerAttack != null) {
			onTriggerAttack();
		}
		
		if (this.teamId == 0) {
			TutorialManager.OnFinishAction (TutorialAction.AttackMelee);
		}
	}
	
	/// <summary>
	/// Name of the first clip on animator layer 0, or null while no clip is active.
	/// </summary>
	public string currentClipName {
		get {
			AnimatorClipInfo[] clips = animator.GetCurrentAnimatorClipInfo (0);
			if (clips.Length > 0) {
				return clips [0].clip.name;
			}
			return null;
		}
	}
	
	/// <summary>
	/// Zero or negative durations do nothing. Any positive stun interrupts movement, focus and
	/// charging, even when it is shorter than the one already running.
	/// </summary>
	public void SetStun (float duration) {
		if (duration > 0) {
			if (duration > currentStunTime) {
				currentStunTime = duration;
			}
			this.StopAllActions();
		}
	}
	
	/// <summary>
	/// Applies one hit. It updates stun and analytics, cancels what the character was doing, scales
	/// the damage by the attacker's bonus minus this character's defence, splits blocked damage
	/// between mana and health, and returns the damage actually dealt before the split.
	/// </summary>
	public virtual float TakeHit(float damage, AttackBox sourceAttack) {
		// A null source skips the stun, tutorial, analytics and bonus scaling, and is always taken
		// as unblocked.
		if (sourceAttack != null) {
			if (sourceAttack.isMelee) {
				CameraFollow.instance.OnHit(this.transform.position);
				if (sourceAttack.powerMult > 1) {
					this.bcEnemy.totalHeavyAttackHits++;
				}
				else {
					this.bcEnemy.totalMeleeHits++;
				}
			}

			// Normal hits stun for half of ConfigManager.stunTime and heavy hits for 1.5 times.
			// Other hit types add no stun here.
			float defaultStunTime = ConfigManager.stunTime;
			switch (sourceAttack.hitType) {
			case AttackBox.HitType.Normal:
				this.SetStun (defaultStunTime * 0.5f);
				break;
			case AttackBox.HitType.Heavy:
				this.SetStun (defaultStunTime * 1.5f);
				break;
			}

			if (TutorialManager.instance != null) {
				if (TutorialManager.instance.isOn) {
					if (this.teamId == 1) {
						if (sourceAttack.skillData != null) {
							if (TutorialManager.instance.listeningTutAction == TutorialAction.Hit3Times) { //Kame blast
								if (sourceAttack.skillData.type == "kame" && !sourceAttack.isMelee) {
									TutorialManager.instance.kameHitTimes++;
									if (TutorialManager.instance.kameHitTimes == 3) {
										TutorialManager.OnFinishAction(TutorialAction.Hit3Times);
									}
								}
							}
							else {
								if (sourceAttack.skillData.type == "kame" && sourceAttack.powerMult == sourceAttack.maxPowerMult) { //Kame blast
									TutorialManager.OnFinishAction(TutorialAction.FireSkill2Full);
								}
								else if (sourceAttack.skillData.type == "bomb" && sourceAttack.powerMult == sourceAttack.maxPowerMult) {
									TutorialManager.OnFinishAction(TutorialAction.FireSkill3Full);
								}
								else if (sourceAttack.skillData.type == "throw") {
									TutorialManager.OnFinishAction(TutorialAction.FireSkill1Quick);
								}
							}
						}
					}
				}
			}
		}
		
		// Any hit restarts the regen delay and cancels charging, focus, a queued throw burst and a
		// running release coroutine.
		this.currentGenHPDelay = genHPDelay;
		if (currentMediumChargeTime > 0) {
			CancelMedium();
		}
		if (this.isUsingFocus) {
			StopUsingFocus();
		}
		
		queuedSkillFireTimes = -1;
		
		if (isReleasingMedium) {
			isReleasingMedium = false;
			StopCoroutine(releaseMedium);
		}
		
		// A hit during the fire pose cuts it short. The countdown is set to 0, so the next Update
		// sends FireSkillDone.
		if (this.currentFireFinishingTime > 0) {
			currentFireFinishingTime = 0;
			isBreakingFireFinishingTime = true;
		}
		
		// Melee damage is scaled by 1 + attacker bonusMelee - own bonusArmor, and skill damage by
		// 1 + bonusSpell - bonusResist. For example, a melee bonus of 0.2 against 0.1 armour
		// scales 100 damage to 110.
		float damageMult = 1f;
		if (sourceAttack != null && sourceAttack.isMelee) {
			damageMult *= (1 + sourceAttack.owner.bonusMelee - this.bonusArmor);
		}
		else if (sourceAttack != null) {
			damageMult *= (1 + sourceAttack.owner.bonusSpell - this.bonusResist);
		}
		
		float pureDamage = this.isImmortal ? 0 : damage * damageMult;

		if (onGettingAttacked != null) {
			onGettingAttacked();
		}

		//Ignore the taken damage
		hud.FadeHP(this.health / this.maxHealth);
		// Counts as blocked whenever the idle or Block clip plays, unless the hit is a knockdown.
		// For example, 100 damage at a ratio of 0.5 with 20 mana: 50 goes to mana and 50 to
		// health, and the 30 mana cannot cover is added to health, giving 80. Mana clamps at 0.
		if (this.isBlocking && sourceAttack != null && sourceAttack.hitType != AttackBox.HitType.Knockdown) {
			float mpDamage = pureDamage * shieldHealthToMana;
			float hpDamage = pureDamage - mpDamage;
			
			if (mpDamage > this.mana) {
				hpDamage += mpDamage - mana;
			}
			
			// The HP and MP fade bars are set to the values from before the damage is applied.
			hud.FadeMP(this.mana / this.maxMana, false);
			
			this.mana -= mpDamage;
			this.health -= hpDamage; //pushes the second text back
		}
		else {
			this.health -= pureDamage;
		}

		// Per-skill analytics are credited to bcEnemy, which is taken to be the attacker.
		if (sourceAttack != null) {
			if (sourceAttack.skillData != null) {
				switch (sourceAttack.skillData.type) {
				case "throw":
					this.bcEnemy.skill1totalHits++;
					this.bcEnemy.skill1totalDamage += pureDamage;
					break;
				case "kame":
					this.bcEnemy.skill2totalHits++;
					this.bcEnemy.skill2totalDamage += pureDamage;
					if (sourceAttack.powerMult == sourceAttack.maxPowerMult) {
						this.bcEnemy.skill2totalKnockdowns++;
					}
					break;
				case "bomb":
					this.bcEnemy.skill3totalHits++;
					this.bcEnemy.skill3totalDamage += pureDamage;
					if (sourceAttack.powerMult == sourceAttack.maxPowerMult) {
						this.bcEnemy.skill3totalKnockdowns++;
					}
					break;
				case "shield":
					this.bcEnemy.totalShieldKnockdowns++;
					break;
				}
			}

			if (sourceAttack.isMelee) {
				if (sourceAttack.powerMult > 1) {
					this.bcEnemy.totalHeavyAttackDamage += pureDamage;
				}
				else {
					this.bcEnemy.totalMeleeDamage += pureDamage;
				}
			}
		}

		// Damage to team 1 adds to the score with the combo bonus on top, and a fatal hit records
		// the last-hit damage.
		if (this.teamId == 1) {
			GameManager.instance.score += pureDamage + pureDamage*GameManager.instance.comboBonusRate;

			GameManager.instance.AddCombo();
			
			if (this.health <= 0) {
				GameManager.instance.lastHitDamage = pureDamage;
				GameManager.instance.totalLastHitDamage += pureDamage;
			}
		}
		
		return pureDamage;
	}

	/// <summary>
	/// Resets a fighter for a new round. Stats load only while statData is null, so an assigned or
	/// already loaded statData keeps its earlier values. Cooldowns, meters, movement, callbacks and
	/// height are reset each time.
	/// </summary>
	public virtual void Spawn() {
		canDie = true;
		if (statData == null) {
			LoadStats();
		}
		isDead = false;
		
		dashXOverride = null;
		
		skillsCooldown = new Dictionary<string, float>();
		ResetBlockerAnimTriggers();
		animator.SetBool("IsDead", false);
		hitBox.enabled = true;
		clickBox.enabled = true;
		health = maxHealth;
		mana = maxMana;
		
		this.targetDashPos = this.transform.position;
		isDashing = false;
		
		this.heightLevel = 0;
		this.isFlying = false;
		
		
		onTriggerAttack = null;
		onDashFinish = null;
		
		// Clears any movement, focus or charge left over from the last round.
		StopAllActions();
		
		spawnX = transform.position.x;
	}
	
	
	/// <summary>
	/// Relies on the glasses tweens found in Awake.
	/// </summary>
	public void PlayAnimWin() {
		twnAlpha_Glasses.ResetToBeginning();
		twnAlpha_Glasses.PlayForward();
		twnPos_Glasses.ResetToBeginning();
		twnPos_Glasses.PlayForward();
	}
	
	/// <summary>
	/// Does nothing when already dead or when canDie is off. Death stops regen for both fighters,
	/// knocks this one away from the enemy and declares the enemy the winner.
	/// </summary>
	public virtual void Die() {
		if (isDead || !canDie) {
			return;
		}
		GameManager.instance.isBothAlive = false;
		this.animator.SetBool("IsDead", true);
		PlayAnimGetHitKnockdown(this.bcEnemy.transform.position.x > transform.position.x);
		isDead = true;
		if (health > 0) {
			health = 0;
		}

		PlayDyingVoice();
		GameManager.instance.SetWin(bcEnemy);
	}

	public void PlayGetHitMiniShield() {
		PlaySound(GameManager.instance.acMiniShieldHit);
	}

	public void PlayDyingVoice() {
		PlayVoice(GameManager.instance.acDie);
	}

	public void PlayGetHitLightVoice() {
		PlayVoice(GameManager.instance.acGetHitLight);
	}

	public void PlayGetHitHeavyVoice() {
		PlayVoice(GameManager.instance.acGetHitHeavy);
	}

	/// <summary>
	/// Voices use this character's pitch and a linear rolloff whose minimum and maximum distance
	/// are both 50.
	/// </summary>
	public void PlayVoice(AudioClip[] acs) {
		AudioSource audioSource = PlaySound(acs);
		audioSource.outputAudioMixerGroup = AudioManager.instance.mixerGroupSFX_Voice;
		audioSource.pitch = this.voicePitch;
		audioSource.volume = 10;
		audioSource.rolloffMode = AudioRolloffMode.Linear;
		audioSource.maxDistance = 50;
		audioSource.minDistance = 50;
	}

	/// <summary>
	/// Picks one clip at random; the integer Random.Range excludes its upper bound, so every index
	/// can be chosen.
	/// </summary>
	public AudioSource PlaySound(AudioClip[] acs) {
		AudioClip ac = acs [Random.Range (0, acs.Length)];
		return AudioManager.instance.Play (ac, true, transform.position);
	}
	
	public virtual bool isBusyPlayingAnim() {
		return false;
	}
	
	/// <summary>
	/// Attaches a pooled emblem object and initialises it with the id and this transform.
	/// </summary>
	public void AttachEmblem(string id) {
		emblemId = id;
		objEmblem = PoolManager.GetObject("Prefabs/Effects/Emblem").GetComponent<Emblem>();
		objEmblem.Init(emblemId, transform);
	}


	
	/// <summary>
	/// Builds runtime stats in several layers: base values from the character config, then stage
	/// scaling for team 1 or upgrades for team 0, then emblem percentages raised by emblemBonus. It
	/// ends by equipping slot 0 and the ultimate, and by pushing damage into the attack boxes.
	/// </summary>
	public virtual void LoadStats() {
		float emblemMagnitude = 0;
		
		// Game number 0 uses the save for the player and a random roll for the AI. Any other game
		// number takes both emblems from GameManager.
		if (GameManager.instance.gameNumber == 0) { //Non tournament
			if (teamId == 0) {
				emblemId = ConfigManager.DATA_GAMESAVE["equipped"]["emblem"].ToString();
			}
			else {
				// The AI's chance to wear an emblem is 0 up to stage 4 and 0.2 + stage ×
				// emblemStageChanceBonus above that.
				float chanceToEquip = 0;
				if (GameManager.stageLevel > 4) {
					chanceToEquip = 0.2f + GameManager.stageLevel * ConfigManager.emblemStageChanceBonus;
				}
				
				float[] probByOrder = new float[ConfigManager.CONFIG_Equips["emblem"].Count];
				
				int myFavEmblemIndex = ConfigManager.CONFIG_Equips["emblem"].GetIndexByKey(ConfigManager.CONFIG_CHARACTERS[this.name]["favoriteEmblem"].ToString());
				for (int i = 0; i < probByOrder.Length; i++) {
					// The favourite emblem weighs Length / 4 in integer division and every other
					// emblem weighs 1. For example, 8 emblems give the favourite a weight of 2.
					// With fewer than 4 emblems it gets 0.
					probByOrder[i] = i == myFavEmblemIndex ? probByOrder.Length / 4 : 1;
				}
				
				int chosenIndex = Utils.RollChance(probByOrder);
				
				// The index is rolled before the chance check, and it is used only when the chance
				// succeeds.
				if (chanceToEquip >= Random.value) {
					emblemId = ConfigManager.CONFIG_Equips["emblem"].GetKeyByIndex(chosenIndex);
				}
			}
		}
		else {
			if (teamId == 0) {
				emblemId = GameManager.instance.emblemId0;
			}
			else {
				emblemId = GameManager.instance.emblemId1;
			}
		}
		
		if (GameManager.forceNoEmblem) {
			emblemId = null;
		}
		
		JsonData extraStats = null;
		if (!string.IsNullOrEmpty(emblemId)) {
			extraStats = ConfigManager.CONFIG_Equips ["emblem"] [emblemId] ["stats"];
			AttachEmblem(emblemId);
			
			if (teamId == 0) {
				GameManager.instance.emblemId0 = emblemId;
				emblemMagnitude = ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][this.emblemId].ToFloat();
			}
			else {
				GameManager.instance.emblemId1 = emblemId;
				// The AI's emblem amount is drawn from 0.2 × stage up to 0.2 + 0.2 × stage, then
				// multiplied by maxEmblemQuantity.
				float minEmblemMag = 0.2f;
				emblemMagnitude = UnityEngine.Random.Range(minEmblemMag * GameManager.stageLevel, minEmblemMag + minEmblemMag * GameManager.stageLevel) * ConfigManager.maxEmblemQuantity;
			}
		}
		
		// Amounts above 1 become a fraction through emblemQuantityAddPercent. For example, 10 at 1
		// percent gives 0.1. Amounts of 1 or less add nothing.
		if (emblemMagnitude > 1) {
			emblemMagnitude *= ConfigManager.emblemQuantityAddPercent * 0.01f;
		}
		else {
			emblemMagnitude = 0;
		}

		if (this.statData == null) {
			statData = ConfigManager.CONFIG_CHARACTERS[this.gameObject.name];
		}
		
		float emblemBonus = emblemMagnitude;
		
		sonicId = ConfigManager.DATA_GAMESAVE["bosses"][this.name]["sonic"].ToString();
		sonicBlastData = ConfigManager.CONFIG_SmallSkillData[sonicId];
		heavyAttackData = ConfigManager.CONFIG_SmallSkillData["Heavy Attack"];
		
		// Armour and resist are stored in the config as percentages and kept here as fractions.
		this.bonusArmor = statData["armor"].ToFloat() * 0.01f;
		this.bonusResist = statData["resist"].ToFloat() * 0.01f;
		
		//BASE STATS ONLY DEPENDENT ON STAGE LEVEL
		if (this.teamId == 1) {
			// The AI gets damage bonuses from the stage level alone. The player gets them from
			// purchased upgrades.
			this.bonusMelee = ConfigManager.level_damageMultAdd * GameManager.stageLevel * 0.01f;
			this.bonusSpell = ConfigManager.level_damageMultAdd * GameManager.stageLevel * 0.01f;
		}
		else {
			this.bonusArmor += ConfigManager.GetCurrentUpgradeAmount("Armor")*0.01f;
			this.bonusResist += ConfigManager.GetCurrentUpgradeAmount("Resist")*0.01f;

			this.bonusMelee = ConfigManager.GetCurrentUpgradeAmount("Melee")*0.01f;
			this.bonusSpell = ConfigManager.GetCurrentUpgradeAmount("Spell")*0.01f;
		}
		
		if (extraStats != null) { //By emblem
			float val = extraStats["Armor"].ToFloat() * 0.01f;
			// emblemBonus is added only to positive emblem stats. A zero or negative stat is
			// applied as it stands.
			if (val > 0) {
				val += emblemBonus;
			}
			bonusArmor += val;
			
			val = extraStats["Resist"].ToFloat() * 0.01f;
			if (val > 0) {
				val += emblemBonus;
			}
			bonusResist += val;
			
			val = extraStats["Melee"].ToFloat() * 0.01f;
			if (val > 0) {
				val += emblemBonus;
			}
			bonusMelee += val;
			
			val = extraStats["Spell"].ToFloat() * 0.01f;
			if (val > 0) {
				val += emblemBonus;
			}
			bonusSpell += val;
		}
		
		genHPPerSec = statData["genHPPerSec"].ToFloat();
		

		// Health starts at the config value times healthMult before any scaling.
		float healthMult = statData["healthMult"].ToFloat();
		this.healthMult = healthMult;
		maxHealth = statData["health"].ToFloat();
		maxHealth *= healthMult;


		// The last lastLevels.Count stages use their own listed rate. For example, with a maximum
		// stage of 20 and 3 entries, stages 18, 19 and 20 use entries 0, 1 and 2.
		bool isLastLevel = GameManager.stageLevel > ConfigManager.maxStageLevel - ConfigManager.CONFIG_AI["StoryLevel"]["lastLevels"].Count;
		int lastLevelIndex = 0;
		float lastLevelStatRate = 0;
		if (isLastLevel) {
			lastLevelIndex = (int)GameManager.stageLevel - 1 - ((int)ConfigManager.maxStageLevel - ConfigManager.CONFIG_AI["StoryLevel"]["lastLevels"].Count);
			lastLevelStatRate = ConfigManager.CONFIG_AI["StoryLevel"]["lastLevels"][lastLevelIndex].ToFloat();
		}
		
		// The AI's health and HP regen grow by either the last-level rate or level_healthMultAdd ×
		// stage. The player's health grows by the Health upgrade percentage.
		if (this.teamId == 1) {
			if (isLastLevel) {
				maxHealth += maxHealth * lastLevelStatRate;
				genHPPerSec += genHPPerSec * lastLevelStatRate;
			}
			else {
				float hpRate = ConfigManager.level_healthMultAdd * GameManager.stageLevel;
				print("non-last level rate: " + hpRate);
				maxHealth += maxHealth * hpRate;
				genHPPerSec += genHPPerSec * hpRate;
			}
		}
		else {
			maxHealth += maxHealth * ConfigManager.GetCurrentUpgradeAmount("Health") * 0.01f;
		}
		
		if (extraStats != null) {
			float val = extraStats["Health"].ToFloat() * 0.01f;
			if (val > 0) {
				// The player's emblem bonus counts twice for health.
				val += emblemBonus * (teamId == 0 ? 2 : 1);
			}
			maxHealth += maxHealth * val;
			
			val = extraStats["HP Regen"].ToFloat() * 0.01f;
			if (val > 0) {
				val += emblemBonus;
			}
			genHPPerSec += genHPPerSec * val;
		}
		
		// Filling health through the property also refreshes the HUD.
		health = maxHealth;
		
		focusHealthRegenMult = statData["focusHealthRegenMult"].ToFloat();
		focusManaPerSec = statData["focusManaPerSec"].ToFloat();
		genManaPerSec = statData["genManaPerSec"].ToFloat();
		flyManaPerSec = statData["flyManaPerSec"].ToFloat();
		
		maxMana = statData["mana"].ToFloat();
		
		// The AI's mana stats use half of the last-level rate, or level_manaMultAdd × stage on
		// other stages. The player uses the Mana upgrade.
		if (teamId == 1) {
			if (isLastLevel) {
				maxMana += maxMana * lastLevelStatRate * 0.5f;
				genManaPerSec += genManaPerSec * lastLevelStatRate * 0.5f;
				focusManaPerSec += focusManaPerSec * lastLevelStatRate * 0.5f;
			}
			else {
				maxMana += maxMana * ConfigManager.level_manaMultAdd * GameManager.stageLevel;
				genManaPerSec += genManaPerSec * ConfigManager.level_manaMultAdd * GameManager.stageLevel;
				focusManaPerSec += focusManaPerSec * ConfigManager.level_manaMultAdd * GameManager.stageLevel;
			}
		}
		else {
			maxMana += maxMana * ConfigManager.GetCurrentUpgradeAmount("Mana")*0.01f;
		}
		
		if (extraStats != null) {
			float val = extraStats["Mana"].ToFloat() * 0.01f;
			if (val > 0) {
				val += emblemBonus;
			}
			maxMana += maxMana * val;
			
			val = extraStats["MP Regen"].ToFloat() * 0.01f;
			if (val > 0) {
				val += emblemBonus;
			}
			genManaPerSec += genManaPerSec * val;
		}
		
		mana = maxMana;
		
		
		baseDamage = statData["damage"].ToFloat();
		
		moveSpeed = statData["moveSpeed"].ToFloat();
		manaPerMeleeHit = statData["manaPerMeleeHit"].ToFloat();
		genHPDelay = statData["genHPDelay"].ToFloat();
		
		genUltiPerSec = statData["genUltiPerSec"].ToFloat();
		maxUlti = statData ["maxUlti"].ToFloat ();
		hitStunTime = statData ["hitStunTime"].ToFloat ();
		meleeRestTime = statData ["meleeRestTime"].ToFloat ();
		
		this.critRate = statData["critRate"].ToFloat();
		this.critMult = statData["critMult"].ToFloat();
		
		if (extraStats != null) {
			float val = extraStats["Crit Rate"].ToFloat() * 0.01f;
			if (val > 0) {
				val += emblemBonus;
			}
			critRate += val;
			
			val = extraStats["Crit Power"].ToFloat() * 0.01f;
			if (val > 0) {
				val += emblemBonus;
			}
			critMult += val;
		}
		
		skillPowerMult = statData["skillPowerMult"].ToFloat();
		
		shieldHealthToMana = statData["shieldHealthToMana"].ToFloat();
		
		canBlockHeavy = statData["canBlockHeavy"].ToBool();

		// A new round starts with an empty ultimate meter.
		ulti = 0;

		
		
		// Slot 0 of the saved small skills is equipped by default, and the ultimate comes from the
		// save's "ulti" entry.
		string tmpSkillId = ConfigManager.DATA_GAMESAVE["bosses"][this.name]["small"][0].ToString();
		if (!string.IsNullOrEmpty(tmpSkillId)) {
			this.EquipSmallSkill(tmpSkillId);
		}
		
		tmpSkillId = ConfigManager.DATA_GAMESAVE["bosses"][this.name]["ulti"].ToString();
		if (!string.IsNullOrEmpty(tmpSkillId)) {
			this.skillDataUlti = SkillData.FromJson(ConfigManager.CONFIG_SKILLS["ulti"][tmpSkillId]);
		}
		
		// Every melee box deals baseDamage and stuns for hitStunTime. The heavy attack box deals
		// three times baseDamage.
		if (attackBoxes != null) {
			foreach(AttackBox ab in attackBoxes) {
				ab.stunTime = this.hitStunTime;
				ab.damage = this.baseDamage;
			}
		}
		
		if (this.abHeavyAttack != null) {
			abHeavyAttack.damage = this.baseDamage*3;
		}
	}
	
	public virtual void Run() {
		
	}
	
	/// <summary>
	/// Snaps y to the nearest of the three heights, with ties going to the lower one, and cancels
	/// any queued height. By default it also ends the dash. Flying is then set again from the level
	/// reached.
	/// </summary>
	public void SnapToClosestHeight(bool stopDash = true) {
		float smallestYDiff = Mathf.Abs (transform.position.y - GameManager.height0);
		int heightLevel = 0;
		
		float tmpDiff = Mathf.Abs (transform.position.y - GameManager.height1);
		if (tmpDiff < smallestYDiff) {
			smallestYDiff = tmpDiff;
			heightLevel = 1;
		}

		tmpDiff = Mathf.Abs (transform.position.y - GameManager.height2);
		if (tmpDiff < smallestYDiff) {
			heightLevel = 2;
		}
		
		this.heightLevel = heightLevel;
		this.queueHeightLevel = -1;
		transform.position = new Vector3(transform.position.x, GameManager.heights[heightLevel], transform.position.z);
		
		isChangingHeight = false;
		if (stopDash) {
			isDashing = false;
			targetDashPos = transform.position;
			SetAnimatorTrigger("dashFinish");
		}
		
		isFlying = heightLevel > 0;
		
		isLandingQueued = false;
	}
	
	/// <summary>
	/// Outside a height change this stops on the spot. During one it snaps to the nearest height
	/// instead of leaving the body between levels. Either way, queued attacks and the heavy attack
	/// are cancelled.
	/// </summary>
	public void StopAllMovements () {
		if (!isChangingHeight) {
			isDashing = false;
			targetDashPos = transform.position;
			SetAnimatorTrigger("dashFinish");
		}
		else {
			SnapToClosestHeight();
		}
		
		isAttackQueued = false;
		animator.SetBool("IsAttackQueued", false);
		StopHeavyAttack();
	}
	
	/// <summary>
	/// Does nothing unless a heavy attack is running. Otherwise it ends the animation and hides the
	/// heavy attack box.
	/// </summary>
	public void StopHeavyAttack() {
		if (isUsingHeavyAttack) {
			isUsingHeavyAttack = false;
			animator.ResetTrigger("AttackHeavy");
			animator.SetTrigger("AttackHeavyEnd");
			abHeavyAttack.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Needs a full ultimate meter and the skill's mana. It spends both, then fires a knockdown hit
	/// box placed on the enemy and reports whether it fired. The box is made once and reused. The
	/// animation is started separately through PlayUltiStartAnim.
	/// </summary>
	public bool UseSkillUltimate() {
		float manaNeed = skillDataUlti.mana;
		if (ulti >= maxUlti && mana >= manaNeed) {
			AddMana(-manaNeed);
			
			ulti = 0;
			
			if (this.ultiAB == null) {
				ultiAB = new GameObject().AddComponent<AttackBox>();
				ultiAB.box = ultiAB.gameObject.AddComponent<BoxCollider2D>();
				ultiAB.transform.SetParent(GameManager.instance.projectileContainer);
				ultiAB.transform.ZeroToParent(true, true, true);
				ultiAB.damage = skillDataUlti.damage;
				ultiAB.hitType = AttackBox.HitType.Knockdown;
				ultiAB.owner = this;
				ultiAB.attackLifeTime = 0.1f;
				ultiAB.isMelee = false;
				ultiAB.isDestroyedOnHitBigger = false;
				ultiAB.name = "UltiBox";
				ultiAB.box.isTrigger = true;
			}
			
			ultiAB.transform.position = bcEnemy.transform.position;
			
			ultiAB.Attack(true);
			
			return true;
		}
		return false;
	}
	
	public void PlayUltiStartAnim() {
		if (skillDataUlti != null) {
			StartCoroutine(PlayUltiAnimSeq());
		}
	}
	
	/// <summary>
	/// Only one ultimate id has a sequence here: charge for ultiAnimChargeTime_kame, fire for
	/// ultiAnimFireTime_kame, then FireSkillDone and both effects hidden. Any other id only resets
	/// the container rotation.
	/// </summary>
	private IEnumerator PlayUltiAnimSeq() {
		
		animChargeContainer.transform.localRotation = oriAnimChargeRot;
		if (skillDataUlti.id == "Kamehameha") {
			
			SetAnimatorTrigger("UseKame");
			effectUltiInit.SetActive(true);
			yield return new WaitForSeconds(this.ultiAnimChargeTime_kame);
			
			ResetAnimatorTrigger("FireSkillDone");
			SetAnimatorTrigger("FireSkill");
			effectUltiProjectile.SetActive(true);
			yield return new WaitForSeconds(this.ultiAnimFireTime_kame);
			
			SetAnimatorTrigger("FireSkillDone");
			effectUltiInit.SetActive(false);
			effectUltiProjectile.SetActive(false);
		}
	}
	
	/// <summary>
	/// Starts a block that lasts blockTime. While the Block clip plays, isStunned and isBlocking
	/// both read true.
	/// </summary>
	public void PlayAnimBlock() {
		animator.ResetTrigger("BlockEnd");
		animator.SetTrigger("Block");
		currentBlockTime = blockTime;
		effectMiniShield.Clear();
		effectMiniShield.Play();
		this.PlayGetHitMiniShield();
		
		if (this.teamId == 0) {
			TutorialManager.OnFinishAction (TutorialAction.UseBlock);
		}
		totalHandBlocks++;
	}
	
	/// <summary>
	/// During a knockdown the hit index is forced to -2 and recovery grows by 0.1 s. Otherwise an
	/// index below 0 is replaced with a random one from 0 to 4.
	/// </summary>
	public void PlayAnimGetHit(int hitIndex = -1) {
		if (isKnockdown) {
			hitIndex = -2;
			if (currentKnockdownRecoverTime > 0) {
				currentKnockdownRecoverTime += 0.1f;
			}
		}
		else {
			if (hitIndex < 0) {
				hitIndex = UnityEngine.Random.Range(0, 5);
			}
		}
		
		animator.SetInteger("HitIndex", hitIndex);
		SetAnimatorTrigger("GetHit");
		this.PlayGetHitLightVoice();
	}
	
	public void PlayAnimGetHitHeavy() {
		SetAnimatorTrigger("GetHitHeavy");
		this.PlayGetHitHeavyVoice();
	}
	
	/// <summary>
	/// Knocks the character toward toLeft, or to the right when it is false. It stops all movement
	/// and drops the height to 0 at once, and Update moves the body from its current position.
	/// </summary>
	public void PlayAnimGetHitKnockdown(bool toLeft) {
		this.PlayGetHitHeavyVoice();
		animator.ResetTrigger("Attack");
		animator.SetBool("isKnockdown", true);
		SetAnimatorTrigger("GetHitKnockdown");
		animator.Play("KnockdownFly");
		
		StopAllMovements();
		
		isKnockdownFlying = true;
		knockdownOriPos = this.transform.position;
		heightLevel = 0;
		isFlying = false;
		knockdownFlyToLeft = toLeft;
		currentFallSpeed = 0;
		currentKnockdownFlySpeed = knockdownFlySpeed;
	}
	
	/// <summary>
	/// Starts focus, which raises mana, ultimate and health regen until a hit, StopAllActions or
	/// StopUsingFocus ends it.
	/// </summary>
	public virtual void UseSkillFocus() {
		if (!canFocus || isStunned || queuedSkillFireTimes > 0 || isControlBlocked()) {
			return;
		}

		focusedTime = 0;
		queuedSkillFireTimes = -1;
		
		isUsingFocus = true;
		
		effectFocus.Play();
		asFocus.Play();
		ResetAnimatorTrigger("FocusEnd");
		SetAnimatorTrigger("Focus");
		totalFocusTimes++;
	}
	
	/// <summary>
	/// Ignored while the face is locked. A null id keeps the current sprite but still shows the
	/// face.
	/// </summary>
	public void SetFaceSprite(string spriteId) {
		if (bodySprite_Face == null || this.isFaceLocked) {
			return;
		}
		
		if (spriteId != null) {
			bodySprite_Face.sprite = Resources.Load<Sprite>("Prefabs/Characters/AddOn/Face/" + spriteId);
		}
		
		bodySprite_Face.gameObject.SetActive(true);
	}
	
	public bool isFaceLocked = false;
	
	public virtual void hitLand (BaseCharacter targetBC, float finalDamage, AttackBox sourceAB) {
		if (sourceAB.isMelee) {
			this.AddMana(manaPerMeleeHit);
		}
	}
	
	private bool isQueuedInitRelRot = false;
	
	/// <summary>
	/// Checks stun, queued throws, controls, cooldown and mana, then the per-type enable flag. It
	/// spends the skill's base mana up front and starts the charge at 0 s with a multiplier of 1.
	/// Update then grows the charge.
	/// </summary>
	public void StartChargingMedium() {
		if (this.isStunned || this.queuedSkillFireTimes > 0 || isControlBlocked() || CheckSkillCoolingDown(skillDataSmall.id, true)) {
			return;
		}
		
		if (this.mana < this.skillDataSmall.mana) {
			ShowWarningMana();
			return;
		}
		
		switch (skillDataSmall.type) {
		case "throw":
			if (!this.canSkill0) {
				return;
			}
			skill1totalUses++;
			break;
		case "kame":
			if (!this.canSkill1) {
				return;
			}
			skill2totalUses++;
			break;
		case "bomb":
			if (!this.canSkill2) {
				return;
			}
			skill3totalUses++;
			break;
		}
		animChargeContainer.transform.localRotation = oriAnimChargeRot;
		AddMana(-this.skillDataSmall.mana);
		
		currentMediumChargeTime = 0;
		
		animator.ResetTrigger("FireSkillPre");
		ResetAnimatorTrigger("FireSkill");
		ResetAnimatorTrigger("CancelCharging");
		
		switch (skillDataSmall.type) {
		case "throw":
			SetAnimatorTrigger("UseThrow");
			this.asChargeUp = AudioManager.instance.Play (acChargeUp, false, transform.position);
			this.asChargeUp.volume = 0.2f;
			break;
		case "kame":
			SetAnimatorTrigger("UseKame");
			this.asChargeUp = AudioManager.instance.Play (acChargeUp, false, transform.position);
			break;
		case "disc":
			SetAnimatorTrigger("UseDisc");
			break;
		case "bomb":
			SetAnimatorTrigger("UseBomb");
			this.bombTarget = Vector3.zero;

			// Only the two listed character names play a charge sound for bomb skills.
			if (ExtensionMethods.In(this.name, new string[]{"Ironman", "Green Arrow"})) {
				this.asChargeUp = AudioManager.instance.Play (acChargeUp, false, transform.position);
			}

			break;
		}
		
		foreach(MediumCharge mc in this.mediumCharge) {
			mc.StartCharging();
		}
		totalMedChargeMult = 1; //Medium Skills
		
		// Tracking skills wait for the charge clip before aiming; see the hip reset in Update.
		if (skillDataSmall.trackable) {
			isQueuedInitRelRot = true;
		}
	}
	
	/// <summary>
	/// Cache of charge effects keyed by skill and mount. Each skill has at most one effect per
	/// mount, and it is reused when the skill is equipped again.
	/// </summary>
	public Dictionary<KeyValuePair<SkillData, Transform>, MediumCharge> mediumCharges;
	
	private MediumCharge CreateMediumCharge(SkillData sd, Transform mount = null) {
		if (mediumCharges == null) {
			mediumCharges = new Dictionary<KeyValuePair<SkillData, Transform>, MediumCharge>();
		}
		
		if (mediumCharges.ContainsKey(new KeyValuePair<SkillData, Transform>(sd, mount))) {
			return mediumCharges[new KeyValuePair<SkillData, Transform>(sd, mount)];
		}
		else {
			// The prefab is loaded by skill id from the Charges folder. It starts with its main
			// effect stopped and, when given a mount, sits at the mount's zero offset.
			MediumCharge mc = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Charges/" + sd.id)).GetComponent<MediumCharge>();
			mediumCharges.Add(new KeyValuePair<SkillData, Transform>(sd, mount), mc);
			mc.name = "[Charge] " + sd.id;
			mc.owner = this;
			mc.sd = sd;
			mc.effectMain.Stop(true);
			if (mount != null) {
				mc.transform.SetParent(mount);
				mc.transform.ZeroToParent(true, true);
			}
			
			return mc;
		}
	}
	
	/// <summary>
	/// Hides the previous group, then builds the list for the new skill: both hands for throws and
	/// one mount for each other type.
	/// </summary>
	public void SetMediumChargeGroup (SkillData sd) {
		if (mediumCharge != null) {
			foreach(MediumCharge mc in mediumCharge) {
				mc.gameObject.SetActive(false);
			}
		}
		
		mediumCharge = new List<MediumCharge>();
		switch(sd.type) {
		case "throw":
			mediumCharge.Add(CreateMediumCharge(sd, mount_handLeft));
			mediumCharge.Add(CreateMediumCharge(sd, mount_handRight));
			break;
		case "kame":
			mediumCharge.Add(CreateMediumCharge(sd, mount_bellyFront));
			break;
		case "disc":
			mediumCharge.Add(CreateMediumCharge(sd, mount_headOver));
			break;
		case "bomb":
			mediumCharge.Add(CreateMediumCharge(sd, mount_headOver));
			break;
		}
	}
	
	public SkillProjectile skillMediumProjectile;
	/// <summary>
	/// Reuses a projectile already held, for example a bomb kept at the hard point while charging.
	/// Otherwise it takes one from the pool by skill id, at multiplier 1 and speed 0, so it stays
	/// put until launched.
	/// </summary>
	public void CreateSkillMediumProjectile() {
		if (this.skillMediumProjectile != null) {
			skillMediumProjectile.transform.position = currentHardPoint.position;
		}
		else {
			string skillId = skillDataSmall.id;
			// Within a throw burst, the prefab comes from save slot 0's skill id.
			if (queuedSkillFireTimes > 0) { //It means maximum queued kiblast have been cast before
				skillId = GetSkillDataAt(0).id;
			}
			skillMediumProjectile = PoolManager.GetObject("Prefabs/Effects/" + skillId).GetComponent<SkillProjectile>();
			skillMediumProjectile.skillData = skillDataSmall;
			skillMediumProjectile.transform.SetParent(GameManager.instance.projectileContainer);
			skillMediumProjectile.transform.position = (Vector2)currentHardPoint.position;
			skillMediumProjectile.owner = this;
			skillMediumProjectile.SetMult(1, skillDataSmall.maxMult);
			skillMediumProjectile.damage = skillDataSmall.damage;
			skillMediumProjectile.moveSpeed = 0;
		}
	}

	public Vector3 _bombTarget;
	/// <summary>
	/// The marker follows the new x only while its first sprite's alpha is exactly 0.25, and it
	/// keeps its own y and z.
	/// </summary>
	public Vector3 bombTarget {
		get {
			return this._bombTarget;
		}
		
		set {
			this._bombTarget = value;
			if (objBombTarget != null) {
				if (objBombTarget.transform.position.x != this._bombTarget.x) {
					if (objBombTarget.srs[0].color.a == 0.25f) {
						objBombTarget.transform.position = new Vector3(this._bombTarget.x, objBombTarget.transform.position.y, objBombTarget.transform.position.z);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Launches the current projectile. Bombs go straight up. Other skills go along the charge
	/// container's forward, with x negated when the body is flipped. The reference is then cleared,
	/// so the next use takes a fresh projectile.
	/// </summary>
	public void UseSkillMedium(float mult) {
		TutorialManager.FinishTutorial ("Technique");
		CreateSkillMediumProjectile();
		skillMediumProjectile.SetMult(mult, skillDataSmall.maxMult);
		skillMediumProjectile.moveSpeed = skillDataSmall.moveSpeed;
		skillMediumProjectile.spread = currentSkillSpread; //ONLY KAME
		skillMediumProjectile.bombTarget = this.bombTarget;
		
		if (skillDataSmall.type == "bomb") {
			skillMediumProjectile.Launch(Vector3.up, true);
		}
		else {
			skillMediumProjectile.Launch(transform.localScale.x > 0 ? this.animChargeContainer.transform.forward : Vector3.Reflect(animChargeContainer.transform.forward, Vector3.right), true);
		}
		skillMediumProjectile = null;
	}

	public float _totalMedChargeMult;
	/// <summary>
	/// Always stores a whole number. Each charge effect gets the new level, and for team 0 the
	/// power meter and bomb marker update, unless a throw burst is already queued.
	/// </summary>
	public float totalMedChargeMult {
		get {
			return _totalMedChargeMult;
		}
		set {
			_totalMedChargeMult = Mathf.Floor (value);
			foreach (MediumCharge mc in this.mediumCharge) {
				mc.SetChargeMult (this._totalMedChargeMult, skillDataSmall.maxMult);
			}
			
			if (this.teamId == 0) {
				if (_totalMedChargeMult > 0) {
					if (queuedSkillFireTimes <= 0) {
						
						GameManager.instance.uiPowerMult.Show(skillDataSmall.type);
						GameManager.instance.uiPowerMult.SetLevel(Mathf.FloorToInt(_totalMedChargeMult));
						
						if (skillDataSmall.type == "bomb") {
							objBombTarget.SetMult(_totalMedChargeMult);
						}
					}
				}
				else {
					GameManager.instance.uiPowerMult.Hide();
				}
			}
		}
	}
	
	/// <summary>
	/// Clickable colliders are ignored. A horizontal dash into the enemy on the same level stops
	/// 0.35 units outside its box. A height change that touches it is cancelled, and whichever AI
	/// controller targets this character is told.
	/// </summary>
	void OnTriggerEnter2D(Collider2D col) {
		if (LayerMask.LayerToName(col.gameObject.layer) == "Clickable") {
			return;
		}
		BaseCharacter other = col.gameObject.GetComponent<BaseCharacter>();
		if (other != null && other != this) {
			if (isDashing) {
				if (!isChangingHeight) {
					if (!other.isChangingHeight && this.heightLevel == other.heightLevel) {
						
						float tmpSepDistance = 0.35f;
						transform.position = new Vector3(this.transform.position.x <= other.transform.position.x ? other.transform.position.x - other.hitBox.size.x/2 - hitBox.size.x/2 - tmpSepDistance : other.transform.position.x + other.hitBox.size.x/2 + hitBox.size.x/2 + tmpSepDistance, transform.position.y, transform.position.z);
						targetDashPos.x = transform.position.x;
						
						
					}
				}
				else {
					StopAllMovements();
					if (GameManager.instance.aiCtrl.targetBC == this) {
						GameManager.instance.aiCtrl.OnCancelChangeHeight();
					} else if (GameManager.instance.aiCtrl2.targetBC == this) {
						GameManager.instance.aiCtrl2.OnCancelChangeHeight();
					}
				}
				
			}
		}
		
	}
	
	void OnTriggerStay2D(Collider2D col) {
	}
	
	/// <summary>
	/// Ends focus; focusedTime returns to -1.
	/// </summary>
	public void StopUsingFocus() {
		isUsingFocus = false;
		effectFocus.Stop();
		SetAnimatorTrigger("FocusEnd");
		focusedTime = -1;
	}
	
	/// <summary>
	/// Mirrors the value into the animator's queuedSkillFireTimes integer.
	/// </summary>
	public int queuedSkillFireTimes {
		get {
			return _queuedSkillFireTimes;
		}
		
		set {
			_queuedSkillFireTimes = value;
			animator.SetInteger("queuedSkillFireTimes", _queuedSkillFireTimes);
		}
	}
	
	/// <summary>
	/// Whole charge multiplier saved for onFire, used by skills that wait for the animation event
	/// before launching.
	/// </summary>
	int queuedMult = -1;
	
	/// <summary>
	/// Starts the release coroutine only when none is running. It is stored so that TakeHit can
	/// stop it.
	/// </summary>
	public void ReleaseMedium() {
		if (!this.isReleasingMedium) {
			StartCoroutine(releaseMedium = this._ReleaseMedium());
		}
	}
	
	public bool isReleasingMedium;
	IEnumerator releaseMedium;
	
	/// <summary>
	/// Fires the charged skill. It starts the cooldown, records the charge analytics, sets the
	/// burst count and spread for the skill type, and after any cast time triggers the fire
	/// animation. It launches at once or leaves the launch to onFire, then ends the charge.
	/// </summary>
	public IEnumerator _ReleaseMedium() {
		if (this.asChargeUp != null) {
			AudioManager.instance.FadeOut(this.asChargeUp, 0.2f);
		}
		this.AddSkillCooldown(skillDataSmall.id, skillDataSmall.cooldown);
		this.isReleasingMedium = true;
		int index = 0;

		switch (this.skillDataSmall.type) {
		case "throw":
			// A fresh throw release turns the charge into a burst of (multiplier - 1) more throws
			// and resets the multiplier to 1. A chained release only lowers the count.
			if (queuedSkillFireTimes <= 0) {
				//Calculate attributes
				if (totalMedChargeMult >= skillDataSmall.maxMult) {
					skill1maxCharges++;
				}
				else if (totalMedChargeMult == 1) {
					skill1minCharges++;
				}
				queuedSkillFireTimes = ((int)(totalMedChargeMult)) - 1;
				// Throw spread grows per multiplier above 1. Other types add spreadPerMult once
				// per full multiplier.
				currentSkillSpread = skillDataSmall.spread + (totalMedChargeMult - 1) * skillDataSmall.spreadPerMult;
				
				currentMediumChargeTime = 0.01f;
				totalMedChargeMult = 1;
			}
			else {
				queuedSkillFireTimes--;
			}
			// Throws alternate hands, and the index picks the fire animation variant.
			index = lastHandIndex == 0 ? 1 : 0;
			lastHandIndex = index;
			break;
		case "kame":
			if (totalMedChargeMult >= skillDataSmall.maxMult) {
				skill2maxCharges++;
			}
			else if (totalMedChargeMult == 1) {
				skill2minCharges++;
			}
			queuedSkillFireTimes = -1;
			currentSkillSpread = skillDataSmall.spread + totalMedChargeMult * skillDataSmall.spreadPerMult;
			break;
		case "disc":
			queuedSkillFireTimes = -1;
			currentSkillSpread = skillDataSmall.spread + totalMedChargeMult * skillDataSmall.spreadPerMult;
			break;
		case "bomb":
			if (totalMedChargeMult >= skillDataSmall.maxMult) {
				skill3maxCharges++;
				
			}
			else if (totalMedChargeMult == 1) {
				skill3minCharges++;
			}

			queuedSkillFireTimes = -1;
			currentSkillSpread = skillDataSmall.spread + totalMedChargeMult * skillDataSmall.spreadPerMult;
			break;
		}
		
		if (TutorialManager.instance != null) {
			if (TutorialManager.instance.isOn) {
				if (this.teamId == 0) {
					switch(this.skillDataSmall.type) {
					case "throw":
						// The full-charge throw step is reached when the queued count is at least
						// maxMult - 1.
						if (this.queuedSkillFireTimes >= skillDataSmall.maxMult - 1) {
							TutorialManager.OnFinishAction(TutorialAction.FireSkill1Full);
						}
						break;
					}
				}
			}
		}
		
		if (this.teamId == 0) {
			GameManager.instance.uiPowerMult.Hide();
		}

		// A cast time plays the pre-launch effects and waits. When isReleasingMedium has been
		// cleared by the end of the wait, nothing is fired.
		if (skillDataSmall.castTime > 0) {
			for (int i = 0; i < mediumCharge.Count; i++) {
				mediumCharge[i].PlayEffectPreLaunch();
			}
			ResetAnimatorTrigger("FireSkill");
			animator.SetTrigger("FireSkillPre");
			yield return new WaitForSeconds(skillDataSmall.castTime);
			
			if (!isReleasingMedium) {
				yield break;
			}
		}

		animator.SetInteger("FireSkillIndex", index);
		this.animatorCharge.SetInteger("FireSkillIndex", index);
		ResetAnimatorTrigger("FireSkillDone");
		SetAnimatorTrigger("FireSkill");
		
		// The fire pose lasts fireFinishingTime, times the multiplier when the skill asks for it.
		// For example, 0.5 s at ×3 gives 1.5 s.
		currentFireFinishingTime = skillDataSmall.fireFinishingTime * (this.skillDataSmall.isFireFinishingTimeMult ? totalMedChargeMult : 1);
		isBreakingFireFinishingTime = false;
		
		if (!this.skillDataSmall.waitForFireEvent) {
			UseSkillMedium(totalMedChargeMult);			
		}
		else {
			queuedMult = (int)totalMedChargeMult;
		}
		
		foreach (MediumCharge mc in mediumCharge) {
			mc.StopCharging();
		}
		
		// Returns to the not-charging state (-1), so ground mana regen resumes and the skill can
		// be changed.
		currentMediumChargeTime = -1;
		
		isReleasingMedium = false;
	}
	
	/// <summary>
	/// Stops the charge without firing. Mana already spent is not refunded.
	/// </summary>
	public void CancelMedium() {
		SetAnimatorTrigger("CancelCharging");
		if (this.asChargeUp != null) {
			AudioManager.instance.FadeOut(this.asChargeUp, 0.2f);
		}
		foreach(MediumCharge mc in this.mediumCharge) {
			mc.StopCharging();
		}
		
		currentMediumChargeTime = -1;
		if (this.teamId == 0) {
			GameManager.instance.uiPowerMult.Hide();
			if (this.objBombTarget != null) {
				this.objBombTarget.Hide();
			}
		}
	}
	
	/// <summary>
	/// A dashFinish trigger also clears the fly particles now and arranges three more clears over
	/// the following frames.
	/// </summary>
	public void SetAnimatorTrigger (string triggerName) {
		animator.SetTrigger (triggerName);
		if (triggerName == "dashFinish") {
			this.ClearEffectFly();
			queuedForEffectFlyClear = 2;
		}
	}
	
	public void ResetAnimatorTrigger (string triggerName) {
		animator.ResetTrigger (triggerName);
	}
	
	/// <summary>
	/// Called by Spawn so that triggers left over from the last round cannot fire in the new one.
	/// </summary>
	public void ResetBlockerAnimTriggers () {
		ResetAnimatorTrigger ("FireSkillDone");
		ResetAnimatorTrigger ("FireSkill");
		animator.ResetTrigger ("FireSkillPre");
		ResetAnimatorTrigger ("FocusEnd");
		ResetAnimatorTrigger ("CancelCharging");
		ResetAnimatorTrigger ("KnockdownRecover");
		animator.ResetTrigger("dashFinish");
		animator.SetBool("isKnockdown", false);
	}
	
	public void StopAllActions() {
		StopAllMovements();
		if (isUsingFocus) {
			StopUsingFocus();
		}
		
		if (currentMediumChargeTime > 0) {
			CancelMedium();
		}
	}
	
	/// <summary>
	/// true gives a positive x scale and false a negative one, keeping the magnitude.
	/// </summary>
	public void SetFacingDirection(bool isLeft) {
		transform.localScale = new Vector3(isLeft ? Mathf.Abs(transform.localScale.x) : -Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
	}
	
	#region Small Skills
	/// <summary>
	/// Needs no charge or release running and no queued throws. By default it also needs an idle or
	/// light-hit clip; passing false drops the clip condition.
	/// </summary>
	public bool isReadyToChangeSkill(bool mustBeIdle = true) {
		string currentClipName = this.currentClipName;
		return this.currentMediumChargeTime <= 0 && !this.isReleasingMedium && this.queuedSkillFireTimes < 0 && (currentClipName.In(BaseCharacter.idleClipNames) || currentClipName.In(BaseCharacter.lightHitClipNames) || !mustBeIdle);
	}
	
	/// <summary>
	/// The player's requested slot. Update equips it when the character becomes ready.
	/// </summary>
	public int tmpSelectedSkillSLot = -1; //Used here
	public int _SelectedSkillSlot = -1;
	/// <summary>
	/// Disabled slots are ignored. For the player, the wish is stored, equipped at once if ready,
	/// and the slot icons highlight the request even when equipping waits. Other teams switch only
	/// when ready.
	/// </summary>
	public int SelectedSkillSlot {
		get {
			return this._SelectedSkillSlot;
		}
		
		set {
			switch (value) {
			case 0:
				if (!this.canSkill0) {
					return;
				}
				break;
			case 1:
				if (!this.canSkill1) {
					return;
				}
				break;
			case 2:
				if (!this.canSkill2) {
					return;
				}
				break;
			}


			if (this.teamId == 0) {
				tmpSelectedSkillSLot = value;
				if (GameManager.instance.charCtrl.enabled && this.isReadyToChangeSkill()) {
					this._SelectedSkillSlot = value;
					EquipSmallSkill(ConfigManager.DATA_GAMESAVE["bosses"][this.name]["small"][this._SelectedSkillSlot].ToString());
				}
				else if (this.isReadyToChangeSkill(false)) { //if just casting the medim for example
					this._SelectedSkillSlot = value;
					EquipSmallSkill(ConfigManager.DATA_GAMESAVE["bosses"][this.name]["small"][this._SelectedSkillSlot].ToString());
				}
				
				for (int i = 0; i < GameManager.instance.skillSlotIcons.Length; i++) {
					if (GameManager.instance.skillSlotIcons[i].gameObject.activeSelf) {
						Color tmpColor = GameManager.instance.skillSlotIcons[i].color;
						tmpColor.a = i == value ? 1 : 0.3f;
						GameManager.instance.skillSlotIcons[i].color = tmpColor;
						GameManager.instance.skillSlots[i].isOn = i == value;
					}
				}
				
				TutorialManager.FinishTutorial ("Select");
			}
			else if (this.isReadyToChangeSkill(false)) { //if just casting the medim for example
				this._SelectedSkillSlot = value;
				EquipSmallSkill(ConfigManager.DATA_GAMESAVE["bosses"][this.name]["small"][this._SelectedSkillSlot].ToString());
			}
		}
	}
	
	/// <summary>
	/// Equips the slot at once, with no enable or readiness check, and syncs the pending slot and
	/// the slot icons.
	/// </summary>
	public void ForceEquipSkillSlot(int index) {
		this._SelectedSkillSlot = index;
		this.tmpSelectedSkillSLot = this._SelectedSkillSlot;
		for (int i = 0; i < GameManager.instance.skillSlotIcons.Length; i++) {
			if (GameManager.instance.skillSlotIcons[i].gameObject.activeSelf) {
				Color tmpColor = GameManager.instance.skillSlotIcons[i].color;
				tmpColor.a = i == _SelectedSkillSlot ? 1 : 0.3f;
				GameManager.instance.skillSlotIcons[i].color = tmpColor;

				GameManager.instance.skillSlots[i].isOn = i == _SelectedSkillSlot;
			}
		}

		EquipSmallSkill(ConfigManager.DATA_GAMESAVE["bosses"][this.name]["small"][this._SelectedSkillSlot].ToString());
		Debug.Log ("FORCE SET SLOT: " + this._SelectedSkillSlot);
	}
	#endregion
	
	/// <summary>
	/// Besides the stun timer, the Block clip also counts as stunned.
	/// </summary>
	public bool isStunned {
		get {
			return currentStunTime > 0 || this.currentClipName == "Block";
		}
	}
	
	public void CancelAllToIdle () {
		SetAnimatorTrigger("CancelAllToIdle");
	}
	
	/// <summary>
	/// Controls are blocked in any clip other than idle and light-hit, and during the fire pose.
	/// </summary>
	public bool isControlBlocked () {
		string currentClipName = this.currentClipName;
		if (!this.currentClipName.In(BaseCharacter.idleClipNames) && !this.currentClipName.In(BaseCharacter.lightHitClipNames)) {
			return true;
		}
		
		if (currentFireFinishingTime > 0) {
			return true;
		}
		return false;
	}
	
	public void PlayRangeIndicatorClick() {
		TweenAlpha twnAlpha = rangeIndicator.GetComponentInChildren<TweenAlpha>(true);
		TweenScale twnScale = rangeIndicator.GetComponentInChildren<TweenScale>(true);
		
		twnAlpha.ResetToBeginning();
		twnAlpha.PlayForward();
		twnScale.ResetToBeginning();
		twnScale.PlayForward();
	}
	
	/// <summary>
	/// Needs the shield enabled, no stun or knockdown, enough mana and no cooldown, checked in that
	/// order. It places a pooled explosion here, fires its attack box with the skill's damage, then
	/// spends the mana and starts the cooldown.
	/// </summary>
	public void UseSkillSonicBlast() {
		if (!this.canShield || isStunned || isKnockdown) {
			return;
		}
		
		if (this.mana < this.sonicBlastData.mana) {
			ShowWarningMana();
			return;
		}
		
		if (CheckSkillCoolingDown(this.sonicId, true)) {
			return;
		}
		
		Explosion ex = PoolManager.GetObject("Prefabs/Effects/" + this.sonicId).GetComponent<Explosion>();
		
		ex.transform.position = transform.position;
		AttackBox ab = ex.GetComponentInChildren<AttackBox>(true);
		ab.owner = this;
		ab.damage = this.sonicBlastData.damage;
		ab.Attack(true);
		
		AddMana(-this.sonicBlastData.mana);
		AddSkillCooldown(this.sonicId, this.sonicBlastData.cooldown);
		CameraFollow.instance.ShakeCamera(0.7f, 0.3f);
		
		if (this.teamId == 0) {
			TutorialManager.OnFinishAction (TutorialAction.UseShield);
		}
		totalShieldActivations++;
	}

	/// <summary>
	/// Standing in an idle clip counts as blocking as well as the Block clip, so TakeHit splits
	/// that damage into mana.
	/// </summary>
	public bool isBlocking {
		get {
			string currentClipName = this.currentClipName;
			return currentClipName.In(idleClipNames) || currentClipName == "Block";
		}
	}
	
	/// <summary>
	/// Before Spawn creates the dictionary, every skill reads as cooling down. An id that was never
	/// added reads as ready.
	/// </summary>
	public bool CheckSkillCoolingDown(string skillId, bool showWarning = false) {
		bool isCooling = false;
		if (this.skillsCooldown == null) {
			return true;
		}
		
		if (this.skillsCooldown.ContainsKey(skillId)) {
			isCooling = this.skillsCooldown[skillId] > 0;
		}
		
		return isCooling;
	}
	
	/// <summary>
	/// Non-positive cooldowns are not recorded. A repeat use overwrites the time left.
	/// </summary>
	public void AddSkillCooldown(string skillId, float cooldown) {
		if (cooldown <= 0 || this.skillsCooldown == null) {
			return;
		}
		
		if (this.skillsCooldown.ContainsKey(skillId)) {
			this.skillsCooldown[skillId] = cooldown;
		}
		else {
			this.skillsCooldown.Add(skillId, cooldown);
		}
	}
	
	/// <summary>
	/// The enemy must be at least minHeavyAttackRange away on x, and the shared "Heavy Attack"
	/// cooldown must be over.
	/// </summary>
	public bool isHeavyAttackReady {
		get {
			if (!isUsingHeavyAttack && Mathf.Abs (transform.position.x - bcEnemy.transform.position.x) >= ConfigManager.minHeavyAttackRange && !CheckSkillCoolingDown("Heavy Attack")) {
				return true;
			}
			return false;
		}
	}

	public void UseHeavyAttack() {
		if (!this.canHeavy || !isHeavyAttackReady) {
			return;
		}

		// A height change in progress is dropped, and y returns to the height of the level held
		// before it began.
		if (this.isChangingHeight) {
			queueHeightLevel = -1;
			transform.position = new Vector3(transform.position.x, GameManager.heights[heightLevel], transform.position.z);
			isChangingHeight = false;
			
			isFlying = heightLevel > 0;
			
			isLandingQueued = false;
		}

		StopAllMovements();
		
		string currentClipName = this.currentClipName;
		// These guards run after StopAllMovements, so a refused heavy attack still stops the
		// current movement.
		if (isKnockdown || isStunned || queuedSkillFireTimes > 0 || currentFireFinishingTime > 0 || (!currentClipName.In(idleClipNames) && !currentClipName.In(lightHitClipNames) && !currentClipName.In(dashClipNames))) {
			return;
		}
		
		AddSkillCooldown("Heavy Attack", heavyAttackData.cooldown);
		isUsingHeavyAttack = true;
		abHeavyAttack.gameObject.SetActive(true);
		abHeavyAttack.Attack(true);
		
		animator.ResetTrigger("dashFinish");
		animator.ResetTrigger("AttackHeavyEnd");
		animator.Play("AttackHeavy");
		
		// Dashes toward the map edge on the enemy's side with an attack queued. This passes
		// DashTo's canMoveFree check and skips the range clamp, and arrival ends the attack.
		Vector3 tarPos = new Vector3(bcEnemy.transform.position.x > transform.position.x ? GameManager.mapWidth/2 : -GameManager.mapWidth/2, transform.position.y, transform.position.z);
		isAttackQueued = true;
		DashTo(tarPos, true);
		
		if (teamId == 0) {
			TutorialManager.OnFinishAction(TutorialAction.UseHeavy);
		}

		totalHeavyAttacks++;
	}
	
	public bool isIdle {
		get {
			string currentClipName = this.currentClipName;
			if (currentClipName.In(BaseCharacter.idleClipNames)) {
				return true;
			}
			
			return false;
		}
	}
	
	/// <summary>
	/// Does nothing when the notice tweens were not found. Otherwise both play from the start.
	/// </summary>
	public void ShowAINotice() {
		if (twnAlphaAINotice == null) {
			return;
		}
		
		twnAlphaAINotice.PlayFromStart ();
		twnScaleAINotice.PlayFromStart ();
	}
	
	/// <summary>
	/// A pooled notice effect is parented to this character 2 units above its origin.
	/// </summary>
	private void initAINotice() {
		GameObject aiNoticeEffect = PoolManager.GetObject("Prefabs/Effects/NoticeEffect", true);
		aiNoticeEffect.transform.SetParent(this.transform);
		aiNoticeEffect.transform.localPosition = new Vector3(0, 2f, 0);
		twnAlphaAINotice = aiNoticeEffect.GetComponent<TweenAlpha>();
		twnScaleAINotice = aiNoticeEffect.GetComponent<TweenScale>();
	}
	
	public bool isEnemyOnTheLeft {
		get {
			return bcEnemy.transform.position.x < transform.position.x;
		}
	}
	
	#region fin assistor
	
	//Skill 1
	public float skill1totalDamage;
	/// <summary>
	/// Per-match counters. TakeHit adds hits, damage and knockdowns to the attacker through
	/// bcEnemy, and the action methods add their own use counts.
	/// </summary>
	public int skill1totalUses;
	public int skill1minCharges;
	public int skill1maxCharges;
	public int skill1totalHits;
	
	//Skill 2
	public float skill2totalDamage;
	public int skill2totalUses;
	public int skill2minCharges;
	public int skill2maxCharges;
	public int skill2totalHits;
	public int skill2totalKnockdowns;
	
	//Skill 3
	public float skill3totalDamage;
	public int skill3totalUses;
	public int skill3minCharges;
	public int skill3maxCharges;
	public int skill3totalHits;
	public int skill3totalKnockdowns;
	
	//General
	public float totalMovedDistance;
	public int totalHeightChanges;
	public int totalMeleeHits;
	public int totalHeavyAttacks;
	public int totalHeavyAttackHits;
	
	
	public float totalMeleeDamage;
	public float totalHeavyAttackDamage;
	
	public int totalFocusTimes;
	public float totalFocusDuration;
	
	public int totalShieldActivations;
	public int totalShieldKnockdowns;
	
	public int totalShieldBlocks;
	public int totalHandBlocks;
	
	public int totalCrits;
	public float totalCritMult;
	
	/// <summary>
	/// Writes every counter as "name: value; " in a fixed order, with a trailing separator.
	/// </summary>
	public string GenerateAnalyticString() {
		string analyticString = string.Empty;
		
		analyticString += "skill1totalDamage: " + this.skill1totalDamage + "; ";
		analyticString += "skill1totalUses: " + this.skill1totalUses + "; ";
		analyticString += "skill1minCharges: " + this.skill1minCharges + "; ";
		analyticString += "skill1maxCharges: " + this.skill1maxCharges + "; ";
		analyticString += "skill1totalHits: " + this.skill1totalHits + "; ";
		
		analyticString += "skill2totalDamage: " + this.skill2totalDamage + "; ";
		analyticString += "skill2totalUses: " + this.skill2totalUses + "; ";
		analyticString += "skill2minCharges: " + this.skill2minCharges + "; ";
		analyticString += "skill2maxCharges: " + this.skill2maxCharges + "; ";
		analyticString += "skill2totalHits: " + this.skill2totalHits + "; ";
		analyticString += "skill2totalKnockdowns: " + this.skill2totalKnockdowns + "; ";
		
		analyticString += "skill3totalDamage: " + this.skill3totalDamage + "; ";
		analyticString += "skill3totalUses: " + this.skill3totalUses + "; ";
		analyticString += "skill3minCharges: " + this.skill3minCharges + "; ";
		analyticString += "skill3maxCharges: " + this.skill3maxCharges + "; ";
		analyticString += "skill3totalHits: " + this.skill3totalHits + "; ";
		analyticString += "skill3totalKnockdowns: " + this.skill3totalKnockdowns + "; ";
		
		analyticString += "totalMovedDistance: " + this.totalMovedDistance + "; ";
		analyticString += "totalHeightChanges: " + this.totalHeightChanges + "; ";
		analyticString += "totalMeleeHits: " + this.totalMeleeHits + "; ";
		analyticString += "totalHeavyAttacks: " + this.totalHeavyAttacks + "; ";
		analyticString += "totalHeavyAttackHits: " + this.totalHeavyAttackHits + "; ";
		
		analyticString += "totalMeleeDamage: " + this.totalMeleeDamage + "; ";
		analyticString += "totalHeavyAttackDamage: " + this.totalHeavyAttackDamage + "; ";
		analyticString += "totalFocusTimes: " + this.totalFocusTimes + "; ";
		analyticString += "totalFocusDuration: " + this.totalFocusDuration + "; ";
		
		analyticString += "totalShieldActivations: " + this.totalShieldActivations + "; ";
		analyticString += "totalShieldKnockdowns: " + this.totalShieldKnockdowns + "; ";
		
		analyticString += "totalShieldBlocks: " + this.totalShieldBlocks + "; ";
		analyticString += "totalHandBlocks: " + this.totalHandBlocks + "; ";
		
		analyticString += "totalCrits: " + this.totalCrits + "; ";
		analyticString += "totalCritMult: " + this.totalCritMult + "; ";

		return analyticString;
	}
	#endregion
}
