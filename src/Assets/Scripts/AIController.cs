/*
 * Drives a computer-controlled fighter (the BaseCharacter in targetBC) against its opponent
 * (targetBC.bcEnemy) by turning timers, config weights and random rolls into calls on that
 * character. InitAI has to run first: it sizes the per-height probe colliders, loads per-character
 * weights and difficulty values, hooks the character's events and arms the first action timer.
 * Each Update counts down every positive timer. Each FixedUpdate scans for danger with
 * CheckIncomingDanger, which may react through TakeReaction, then runs TakeInstantAction for focus
 * stops, charge releases, height moves and pursuits. Only when none of these acted and the fighter
 * is idle or lightly hit does TakeAction pick a new plan. Timers use -1 for "not armed", a
 * positive value for "counting" and zero or below for "due", and onAction reports each chosen step
 * as a text label.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIController : MonoBehaviour {
    /// <summary>
    /// Receives labels such as "EVADE", "BLOCK" or "START MELEE PURSUIT" each time a step is
    /// chosen; every call site checks for a subscriber before invoking.
    /// </summary>
    public delegate void OnAction (string actionId);
    private bool isOnAction;
    public bool canShootAtAnyRange;
    /// <summary>
    /// Scaled in TakeReaction by how long the enemy has been focusing, relative to
    /// maxEnemyFocusedTime; for example 0.6 with 0.75 s focused gives a 0.6 * 0.5 = 0.3 chance to
    /// interrupt.
    /// </summary>
    public float stopEnemyFocusChance;
    /// <summary>
    /// Each min/max pair here is loaded by ApplyDifLevel, and the matching timer is drawn with
    /// Random.Range between them.
    /// </summary>
    private float minTimeTillNextAction;
    private float maxTimeTillNextAction;
    private float minTimeTillNextReaction;
    private float maxTimeTillNextReaction;
    private float minTimeTillNextDash;
    private float maxTimeTillNextDash;
    /// <summary>
    /// Lets TakeAction answer a knocked-down enemy with skill slot 1 at multiplier 3.
    /// </summary>
    public bool canUseMultiKnockdown;
    /// <summary>
    /// When set, recovering from a knockdown opens the knockdown escape window, in which an enemy
    /// charging its beam counts as a threat.
    /// </summary>
    public bool canDefMultiKnockdown;
    /// <summary>
    /// Divisor for the enemy's focusedTime in the chance to interrupt its focus; beyond this time
    /// the chance exceeds stopEnemyFocusChance itself.
    /// </summary>
    private float maxEnemyFocusedTime = 1.5f; // in seconds
    /// <summary>
    /// -1 means not armed; FixedUpdate arms it through QueueNextAction while idle and calls
    /// TakeAction once it has counted down to zero or below.
    /// </summary>
    private float currentTimeTillNextAction = -1f; // in seconds
    /// <summary>
    /// Armed with a random delay when a threat is first seen, and reset to -1 by
    /// CheckIncomingDanger once nothing is coming.
    /// </summary>
    private float currentTimeTillNextReaction = -1f; // in seconds
    /// <summary>
    /// Dash cooldown restarted by DashTo; isDashReady needs it at zero or below.
    /// </summary>
    private float currentTimeTillNextDash = -1f; // in seconds
    public bool canKnockdown;
    public bool canUseHeavyRange = true;
    public bool canUseHeavy;
    public bool canUseShield;
    public bool canUseSkill1;
    public bool canUseSkill2;
    public bool canUseSkill3;
    public float shieldBlockChance = 0.3f;
    /// <summary>
    /// Fraction of maxMana needed to fly; with maxMana 100, under 5 mana the fighter is sent or
    /// kept at height 0.
    /// </summary>
    private float safeFlyManaPerc = 0.05f;
    /// <summary>
    /// Length of the rays and box casts that look for incoming projectiles and beams.
    /// </summary>
    public float incomingDetectRange = 15f; // in units
    /// <summary>
    /// Multiplies ConfigManager.maxDashRange to give the x distance within which an enemy forward
    /// dash counts as a melee threat.
    /// </summary>
    public float dangerousMeleeDistance = 0.75f; // x
    /// <summary>
    /// Multiplies ConfigManager.maxDashRange to give the x distance within which the sonic blast
    /// shield is used against melee or during ranged pursuit.
    /// </summary>
    public float sonicBlastRange = 0.5f;
    public float evadeDelay;
    public bool enableSkills = true;
    public bool enableMelee = true;
    /// <summary>
    /// Zero-based index into the DifLevel config, derived from the stage's 1-based aiLevels entry.
    /// </summary>
    private int aiLevel = -1;

    private int lastEvadedHeight = -1;

    public float aiOffMeleeChance = 0.4f;

    private float minMeleePursuitTime = 1f; // in seconds
    private float maxMeleePursuitTime = 2f; // in seconds
    /// <summary>
    /// Counts down in Update while positive; the R copy keeps the length it started with.
    /// </summary>
    public float currentMeleePursuitTime = -1f; // in seconds
    public float currentMeleePursuitTimeR = -1f; // in seconds
    private float minChangePosTime = 0.2f; // in seconds
    private float maxChangePosTime = 0.5f; // in seconds
    private float minChangeHeightTime = 0.2f; // in seconds
    private float maxChangeHeightTime = 1f; // in seconds
    /// <summary>
    /// Parent of the probe colliders; FixedUpdate moves it to the fighter's x at y 0, so the probes
    /// follow horizontally only.
    /// </summary>
    public Transform tAiCol;
    /// <summary>
    /// One probe per height level, with the array index equal to the level; ray hits on a probe
    /// mark that level unsafe.
    /// </summary>
    public BoxCollider2D[] aiCols;
    public BaseCharacter targetBC;
    public float currentChangePosTime;
    public float currentChangePosTimeR;
    public float currentChangeHeightTime;
    public float currentChangeHeightTimeR;
    private float minAimOffsetY;
    private float maxAimOffsetY = 0.05f;
    private float currentAimOffsetY;
    /// <summary>
    /// Height the AI wants to be at; TakeInstantAction starts a move whenever it differs from the
    /// fighter's heightLevel.
    /// </summary>
    private int targetHeightLevel = 1;
    /// <summary>
    /// Charge multiplier at which TakeInstantAction releases the medium charge.
    /// </summary>
    private float targetMedMult;
    /// <summary>
    /// One-shot value: RangedPursuit copies it into targetMedMult when positive and then clears it
    /// to 0.
    /// </summary>
    public float targetMedMultOverride;
    private float minSkillPursuitTime = 1f; // in seconds
    private float maxSkillPursuitTime = 2f; // in seconds
    public float currentSkillPursuitTime = -1f; // in seconds
    public float currentSkillPursuitTimeR = -1f; // in seconds
    /// <summary>
    /// Mana fraction below which TakeAction starts focusing for mana; redrawn by CalcNextFocus on
    /// each focus.
    /// </summary>
    public float currentManaToStartFocus;
    private float minManaToStartFocus = 0.05f;
    public float currentHealthToStartFocus;
    private float minHealthToStartFocus = 0.01f;
    /// <summary>
    /// Mana fraction at which a mana focus stops; set by CalcNextFocus.
    /// </summary>
    public float manaToStopFocus;
    private float minAddedManaToStopFocus = 0.2f;
    public float healthToStopFocus;
    private float minAddedHealthToStopFocus = 0.025f;
    private float maxAddedHealthToStopFocus = 0.15f;
    /// <summary>
    /// Cooldown set to focusDelay when focusing stops; TakeAction won't start a focus until it
    /// reaches zero.
    /// </summary>
    private float currentFocusDelay;
    private float focusDelay = 2f;
    /// <summary>
    /// Starting length of the current skill pursuit, used to tell when less than half of it
    /// remains.
    /// </summary>
    private float rndSkillPursuitTime = -1f;
    /// <summary>
    /// Height chosen by the last evade; cleared to -1 when the character's dash finishes.
    /// </summary>
    public int evadeToHeight = -1;
    public List<string> availableSkills;
    /// <summary>
    /// Set by the onGettingAttacked event and cleared in every LateUpdate, so it only holds until
    /// the end of the frame in which the event fired.
    /// </summary>
    private bool isBeingAttacked;
    private float sonicBlastDur = 1f;
    /// <summary>
    /// Counts down in Update; height moves in TakeInstantAction wait until it is zero or below.
    /// </summary>
    private float sonicBlastWait = -1f;
    /// <summary>
    /// Defense and offense weights loaded by FetchConfig; defense weights feed Utils.RollChance,
    /// and offense weights are compared with Random.value.
    /// </summary>
    public float aiDefRanEvade = 1f;
    public float aiDefRanBlock = 1f;
    public float aiDefRanShield = 1f;
    public float aiDefMelEvade = 1f;
    public float aiDefMelBlock = 1f;
    public float aiDefMelShield = 1f;
    public float aiOffRanShield = 0.5f;
    public float aiOffRanBeam = 1f;
    public float aiOffRanScatter = 1f;
    public float aiOffRanBall = 1f;
    public float aiOffRanUlti = 1f;
    public float aiOffMelQuick = 1f;
    public float aiOffMelHeavy = 1f;
    /// <summary>
    /// Chance per random move that ToRandomHeight changes height rather than dashing sideways.
    /// </summary>
    public float randomHeightChance = 0.5f; // 0-1
    public OnAction onAction;
    private bool isIncomingMelee;
    private bool isIncomingRanged;
    /// <summary>
    /// Highest hitType among the projectiles found heading at a probe; compared with "&gt;", so it
    /// relies on the enum's order.
    /// </summary>
    private AttackBox.HitType incomingRangedType;
    /// <summary>
    /// Length of the escape window opened by OnKnockdownRecover, counted down in
    /// currentKnockdownEscapeTime.
    /// </summary>
    private float knockdownEscapeTime = 1f;
    private float currentKnockdownEscapeTime = -1f;
    /// <summary>
    /// Chooses which stop threshold TakeInstantAction checks: mana when true, health when false.
    /// </summary>
    private bool isFocusingForMana = true;
    /// <summary>
    /// A melee pursuit is aborted after this many height changes made to follow the enemy.
    /// </summary>
    private int maxPursuitHeightChanges = 2;
    /// <summary>
    /// Refreshed by CheckIncomingDanger on each FixedUpdate in which the fighter isn't dashing;
    /// TakeReaction and ToRandomHeight read these last values.
    /// </summary>
    private int closestSafeLevel;
    private bool[] unsafeLevels;
    /// <summary>
    /// True while the enemy's selected slot is 1 and it is charging or releasing its medium skill.
    /// </summary>
    private bool isEnemyChargingBeam;
    private int pursuitHeightChanges;
    /// <summary>
    /// Set when the AI dashes away to make room for a heavy attack, so the next melee step forces
    /// the heavy attack.
    /// </summary>
    private bool isQueuedForHeavyAttack;

    /// <summary>
    /// Copies the difficulty settings for the current stage into the timer ranges and capability
    /// flags, replacing the field defaults; it needs targetBC to be set.
    /// </summary>
    public void ApplyDifLevel () {
        // The aiLevels entry is 1-based; an entry of 3 selects DifLevel[2].
        aiLevel = ConfigManager.CONFIG_AI["StoryLevel"]["aiLevels"][(int)GameManager.stageLevel].ToInt() - 1;
        // Debug output for team 1 only.
        if (targetBC.teamId == 1) {
            Debug.Log ("aiLevel: " + aiLevel);
        }
        stopEnemyFocusChance = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["stopEnemyFocusChance"].ToFloat();

        minTimeTillNextAction = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["timeTillNextAction"][0].ToFloat();
        maxTimeTillNextAction = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["timeTillNextAction"][1].ToFloat();
        minTimeTillNextReaction = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["timeTillNextReaction"][0].ToFloat();
        maxTimeTillNextReaction = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["timeTillNextReaction"][1].ToFloat();
        minTimeTillNextDash = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["timeTillNextDash"][0].ToFloat();
        maxTimeTillNextDash = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["timeTillNextDash"][1].ToFloat();

        minMeleePursuitTime = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["meleePursuitTime"][0].ToFloat();
        maxMeleePursuitTime = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["meleePursuitTime"][1].ToFloat();

        minSkillPursuitTime = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["skillPursuitTime"][0].ToFloat();
        maxSkillPursuitTime = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["skillPursuitTime"][1].ToFloat();

        minChangeHeightTime = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["changeHeightTime"][0].ToFloat();
        maxChangeHeightTime = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["changeHeightTime"][1].ToFloat();

        minAimOffsetY = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["aimOffsetY"][0].ToFloat();
        maxAimOffsetY = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["aimOffsetY"][1].ToFloat();

        canUseSkill1 = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["canUseSkill1"].ToBool();
        canUseSkill2 = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["canUseSkill2"].ToBool();
        canUseSkill3 = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["canUseSkill3"].ToBool();
        canKnockdown = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["canKnockdown"].ToBool();
        canUseHeavy = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["canUseHeavy"].ToBool();
        canUseShield = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["canUseShield"].ToBool();
        canDefMultiKnockdown = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["canDefMultiKnockdown"].ToBool();
        canUseMultiKnockdown = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["canUseMultiKnockdown"].ToBool();

        // These two also bound the random mana thresholds drawn in InitAI and CalcNextFocus.
        minManaToStartFocus = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["minManaToStartFocus"].ToFloat();
        minAddedManaToStopFocus = ConfigManager.CONFIG_AI["DifLevel"][aiLevel]["minAddedManaToStopFocus"].ToFloat();
    }

    /// <summary>
    /// Awake and Start do no setup; that happens in InitAI.
    /// </summary>
    private void Awake () {
        
    }

    // Use this for initialization
    void Start () {
        
    }

    public void InitAI () {
        // Every probe takes the hitbox size; probe 0 uses the hitbox offset as is, and every later
        // probe gets the same extra upward shift of flyHitBoxOffset.
        if (aiCols != null) {
            for (int i = 0; i < aiCols.Length; i++) {
                aiCols[i].size = targetBC.hitBox.size;
                if (i == 0) {
                    aiCols[i].offset = targetBC.hitBox.offset;
                } else {
                    aiCols[i].offset = targetBC.hitBox.offset + (Vector2.up * targetBC.flyHitBoxOffset);
                }
            }
        }

        // FetchConfig and ApplyDifLevel have to run before the draws below, which use
        // minManaToStartFocus and minAddedManaToStopFocus from the difficulty config.
        FetchConfig ();

        ApplyDifLevel ();
        // Event hooks: being hit flags isBeingAttacked, starting an attack ends melee pursuit, and
        // a finished dash clears evadeToHeight.
        targetBC.onGettingAttacked += onGettingAttacked;
        targetBC.onTriggerAttack += onTriggerAttack;
        targetBC.onDashFinish += onDashFinish;
        // Arms the first action delay.
        QueueNextAction ();
        // The starting timers are random, and each R copy records the value drawn.
        currentChangeHeightTime = Random.Range (minChangeHeightTime, maxChangeHeightTime);
        currentChangeHeightTimeR = currentChangeHeightTime;
        currentChangePosTime = Random.Range (minChangePosTime, maxChangePosTime);
        currentChangePosTimeR = currentChangePosTime;
        targetHeightLevel = targetBC.heightLevel;

        // With minMana 0.05 and minAdded 0.2 the threshold falls in 0.05 to 0.8, which leaves room
        // to gain at least the minimum before full mana.
        currentManaToStartFocus = Random.Range (minManaToStartFocus, 1f - minAddedManaToStopFocus);
        currentHealthToStartFocus = Random.Range (minHealthToStartFocus, 1f - minAddedHealthToStopFocus);

        availableSkills = new List<string> ();
        // The skill list comes from the save data's "small" entry for this character's name; list
        // positions become the slot numbers used by SelectRandomSkill.
        for (int i = 0; i < ConfigManager.DATA_GAMESAVE["bosses"][targetBC.name]["small"].Count; i++) {
            availableSkills.Add (ConfigManager.DATA_GAMESAVE["bosses"][targetBC.name]["small"][i].ToString ());
        }
    }

    private void LateUpdate () {
        isBeingAttacked = false;
    }

    /// <summary>
    /// Handler for targetBC.onGettingAttacked.
    /// </summary>
    private void onGettingAttacked () {
        isBeingAttacked = true;
    }

    private void onDashFinish () {
        evadeToHeight = -1;
    }

    /// <summary>
    /// Sets -1 rather than 0, so MeleePursuit ends silently, without the "STOP MELEE PURSUIT"
    /// label.
    /// </summary>
    private void onTriggerAttack () {
        currentMeleePursuitTime = -1f;
    }

    /// <summary>
    /// Draws the delay before FixedUpdate calls TakeAction.
    /// </summary>
    public void QueueNextAction () {
        currentTimeTillNextAction = Random.Range (minTimeTillNextAction, maxTimeTillNextAction);
    }

    /// <summary>
    /// Picks uniformly among the skills that are not cooling down; with three skills and slot 1
    /// cooling, the result is 0 or 2. If every skill is cooling, SelectedSkillSlot stays unchanged.
    /// </summary>
    public void SelectRandomSkill () {
        List<int> availableIndexes = new List<int> ();
        for (int i = 0; i < availableSkills.Count; i++) {
            bool isSkillCooldown = targetBC.CheckSkillCoolingDown (availableSkills[i]);
            if (!isSkillCooldown) {
                availableIndexes.Add (i);
            }
        }
        if (availableIndexes.Count > 0) {
            targetBC.SelectedSkillSlot = availableIndexes[Random.Range (0, availableIndexes.Count)];
        }
    }

    /// <summary>
    /// Also resets the height-change count that can abort the pursuit.
    /// </summary>
    public void StartMeleePursuit () {
        pursuitHeightChanges = 0;
        currentMeleePursuitTime = Random.Range (minMeleePursuitTime, maxMeleePursuitTime);
        currentMeleePursuitTimeR = currentMeleePursuitTime;
    }

    /// <summary>
    /// The pursuit length is kept in rndSkillPursuitTime for the half-time shield check in
    /// RangedPursuit.
    /// </summary>
    public void StartSkillPursuit () {
        currentSkillPursuitTime = Random.Range (minSkillPursuitTime, maxSkillPursuitTime);
        rndSkillPursuitTime = currentSkillPursuitTime;
        currentSkillPursuitTimeR = currentSkillPursuitTime;
    }

    /// <summary>
    /// Returns one flag per probe collider, true where an enemy beam or projectile would hit that
    /// height. As a side effect it resets incomingRangedType to Normal and raises it to the highest
    /// hitType among projectiles that hit a probe; instant beams don't change it.
    /// </summary>
    public bool[] GetRangedUnsafeHeightLevels () {
        bool[] unsafeHeightLevels = new bool[aiCols.Length];
        incomingRangedType = AttackBox.HitType.Normal;

        if (targetBC.bcEnemy.skillDataSmall.isInstant) {
            // An instant skill only counts while the enemy is releasing it or still within its
            // fire finishing time.
            if (targetBC.bcEnemy.isReleasingMedium || targetBC.bcEnemy.currentFireFinishingTime > 0f) {
                // When the enemy's x scale is negative the charge container's forward vector is
                // reflected across the x axis, which negates its x, so the cast follows the way
                // the enemy faces.
                Vector3 instantDir = targetBC.bcEnemy.transform.localScale.x < 0f ? Vector3.Reflect (targetBC.bcEnemy.animChargeContainer.transform.forward, Vector3.right) : targetBC.bcEnemy.animChargeContainer.transform.forward;
                // The box is 0.1 wide and as tall as the ray height times the enemy's current
                // charge multiplier, so a bigger charge endangers more levels; only the "AI
                // Collider" layer is hit.
                RaycastHit2D[] hitUnits = Physics2D.BoxCastAll (targetBC.bcEnemy.currentHardPoint.position, new Vector2 (0.1f, targetBC.bcEnemy.skillDataSmall.rayHeight * targetBC.bcEnemy.totalMedChargeMult), 0f, instantDir, incomingDetectRange, 1 << LayerMask.NameToLayer ("AI Collider"));
                if (hitUnits != null) {
                    for (int i = 0; i < hitUnits.Length; i++) {
                        for (int j = 0; j < aiCols.Length; j++) {
                            if (hitUnits[i].collider.gameObject == aiCols[j].gameObject) {
                                unsafeHeightLevels[j] = true;
                            }
                        }
                    }
                }
            }
        }

        foreach (var proj in GameManager.instance.projectiles) {
            // Only active projectiles from the other team with an enabled hit box are tested.
            if (proj.gameObject.activeSelf && proj.box != null && proj.box.enabled && proj.owner.teamId != targetBC.teamId) {
                Collider2D tempCol = proj.GetComponent<Collider2D> ();
                if (tempCol == null) {
                    continue;
                }

                // Two more ray origins are built from the projectile position, its direction and
                // its collider's vertical half-size, so the three rays cover more than the centre
                // line.
                Vector2[] colBounds = Utils.CalcPerpendicularPoints2D (proj.transform.position, proj.transform.position + proj.targetDirection, tempCol.bounds.extents.y);

                RaycastHit2D hitUnit = Physics2D.Raycast (proj.transform.position, proj.targetDirection, incomingDetectRange, 1 << LayerMask.NameToLayer ("AI Collider"));

                RaycastHit2D hitUnit2 = Physics2D.Raycast (colBounds[0], proj.targetDirection, incomingDetectRange, 1 << LayerMask.NameToLayer ("AI Collider"));

                RaycastHit2D hitUnit3 = Physics2D.Raycast (colBounds[1], proj.targetDirection, incomingDetectRange, 1 << LayerMask.NameToLayer ("AI Collider"));

                if (hitUnit.collider != null || hitUnit2.collider != null || hitUnit3.collider != null) {
                    // Raised only for projectiles that hit at least one probe.
                    if (proj.hitType > incomingRangedType) {
                        incomingRangedType = proj.hitType;
                    }
                    if (hitUnit.collider != null) {
                        for (int j = 0; j < aiCols.Length; j++) {
                            if (hitUnit.collider.gameObject == aiCols[j].gameObject) {
                                unsafeHeightLevels[j] = true;
                            }
                        }
                    }
                    if (hitUnit2.collider != null) {
                        for (int j = 0; j < aiCols.Length; j++) {
                            if (hitUnit2.collider.gameObject == aiCols[j].gameObject) {
                                unsafeHeightLevels[j] = true;
                            }
                        }
                    }
                    if (hitUnit3.collider != null) {
                        for (int j = 0; j < aiCols.Length; j++) {
                            if (hitUnit3.collider.gameObject == aiCols[j].gameObject) {
                                unsafeHeightLevels[j] = true;
                            }
                        }
                    }
                }
            }
        }

        return unsafeHeightLevels;
    }

    /// <summary>
    /// Returns the safe level nearest to the level the fighter is at or heading to, or -1 when
    /// every level is unsafe. Because the test is a strict "&lt;", ties keep the lower index: with
    /// levels [safe, unsafe, safe] and target 1, both 0 and 2 are 1 away and 0 wins.
    /// </summary>
    public int GetClosestSafeHeight (bool[] unsafeLevels = null) {
        if (unsafeLevels == null) {
            unsafeLevels = GetRangedUnsafeHeightLevels ();
        }
        int closestSafeHeight = -1;

        // While a height change is in progress, the queued level counts as the current one.
        int targetLevel = (targetBC.isChangingHeight) ? targetBC.queueHeightLevel : targetBC.heightLevel;
        int closestDif = unsafeLevels.Length;

        for (int i = 0; i < unsafeLevels.Length; i++) {
            if (!unsafeLevels[i]) { // safe
                if (closestSafeHeight < 0 || Mathf.Abs (i - targetLevel) < closestDif) { // first or closest
                    closestDif = Mathf.Abs (i - targetLevel);
                    closestSafeHeight = i;
                }
            }
        }

        return closestSafeHeight;
    }

    public bool isEnemyCharging () {
        if (targetBC.bcEnemy.currentMediumChargeTime > 0f) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Loads this character's AI weights by name; it overwrites the field defaults.
    /// </summary>
    public void FetchConfig () {
        aiDefRanEvade = ConfigManager.CONFIG_CHARACTERS[targetBC.name]["AI"]["Defense"]["Ranged"]["Evade"].ToFloat ();
        aiDefRanBlock = ConfigManager.CONFIG_CHARACTERS[targetBC.name]["AI"]["Defense"]["Ranged"]["Block"].ToFloat ();
        aiDefRanShield = ConfigManager.CONFIG_CHARACTERS[targetBC.name]["AI"]["Defense"]["Ranged"]["Shield"].ToFloat ();
        aiDefMelEvade = ConfigManager.CONFIG_CHARACTERS[targetBC.name]["AI"]["Defense"]["Melee"]["Evade"].ToFloat ();
        aiDefMelBlock = ConfigManager.CONFIG_CHARACTERS[targetBC.name]["AI"]["Defense"]["Melee"]["Block"].ToFloat ();
        aiDefMelShield = ConfigManager.CONFIG_CHARACTERS[targetBC.name]["AI"]["Defense"]["Melee"]["Shield"].ToFloat ();
        aiOffRanShield = ConfigManager.CONFIG_CHARACTERS[targetBC.name]["AI"]["Offense"]["Ranged"]["Shield"].ToFloat ();
        aiOffRanBeam = ConfigManager.CONFIG_CHARACTERS[targetBC.name]["AI"]["Offense"]["Ranged"]["Beam"].ToFloat ();
        aiOffRanScatter = ConfigManager.CONFIG_CHARACTERS[targetBC.name]["AI"]["Offense"]["Ranged"]["Scatter"].ToFloat ();
        aiOffRanBall = ConfigManager.CONFIG_CHARACTERS[targetBC.name]["AI"]["Offense"]["Ranged"]["Ball"].ToFloat ();
        aiOffRanUlti = ConfigManager.CONFIG_CHARACTERS[targetBC.name]["AI"]["Offense"]["Ranged"]["Ulti"].ToFloat ();
        aiOffMelQuick = ConfigManager.CONFIG_CHARACTERS[targetBC.name]["AI"]["Offense"]["Melee"]["Quick"].ToFloat ();
        aiOffMelHeavy = ConfigManager.CONFIG_CHARACTERS[targetBC.name]["AI"]["Offense"]["Melee"]["Heavy"].ToFloat ();
        aiOffMeleeChance = ConfigManager.CONFIG_CHARACTERS[targetBC.name]["AI"]["Offense"]["MeleeChance"].ToFloat ();
    }

    /// <summary>
    /// Either picks a height or dashes sideways, and returns whether a move was set up. A height
    /// change only sets targetHeightLevel; TakeInstantAction performs the move later. Level 0 is
    /// always eligible if safe, higher levels only with enough mana for flight. It reads the
    /// unsafeLevels last computed by CheckIncomingDanger.
    /// </summary>
    public bool ToRandomHeight () {
        if (randomHeightChance > Random.value) {
            if (!targetBC.canMoveY) {
                return false;
            }
            List<int> safeHeightLevels = new List<int> ();
            for (int i = 0; i < unsafeLevels.Length; i++) {
                if (!unsafeLevels[i]) {
                    if (i == 0 || targetBC.mana >= safeFlyManaPerc * targetBC.maxMana) {
                        safeHeightLevels.Add (i);
                    }
                }
            }
            // With no eligible level the method falls through and returns false without dashing.
            if (safeHeightLevels.Count > 0) {
                targetHeightLevel = safeHeightLevels[Random.Range (0, safeHeightLevels.Count)];
                if (onAction != null) {
                    onAction.Invoke ("CHANGE HEIGHT");
                }
                return true;
            }
        } else if (!targetBC.isChangingHeight) {
            if (!targetBC.canMoveX) {
                return false;
            }
            // If the chosen side's wall is closer than minDashRange, the direction flips, so the
            // dash of minDashRange to maxDashRange goes the other way.
            bool isGoingLeft = Random.value > 0.5f;
            if (isGoingLeft) {
                if (Mathf.Abs (targetBC.transform.position.x - EnvironmentManager.instance.wallLeft.transform.position.x) < ConfigManager.minDashRange) {
                    isGoingLeft = false;
                }
            } else {
                if (Mathf.Abs (targetBC.transform.position.x - EnvironmentManager.instance.wallRight.transform.position.x) < ConfigManager.minDashRange) {
                    isGoingLeft = true;
                }
            }

            if (isGoingLeft) {
                DashTo (new Vector3 (targetBC.transform.position.x + Random.Range (-ConfigManager.maxDashRange, -ConfigManager.minDashRange), targetBC.transform.position.y));
            } else {
                DashTo (new Vector3 (targetBC.transform.position.x + Random.Range (ConfigManager.maxDashRange, ConfigManager.minDashRange), targetBC.transform.position.y));
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Recomputes the ranged and melee threat flags, and starts or fires a delayed reaction through
    /// TakeReaction.
    /// </summary>
    public void CheckIncomingDanger () {
        // Uses the flags from the previous call: if nothing was coming then and the enemy isn't
        // focusing, the reaction timer resets so the next threat gets a fresh delay.
        if (!isIncomingMelee && !isIncomingRanged && !(isEnemyChargingBeam && currentKnockdownEscapeTime > 0f)) {
            if (!targetBC.bcEnemy.isUsingFocus) {
                currentTimeTillNextReaction = -1f;
            }
        }

        string currentClip = targetBC.currentClipName;

        isIncomingMelee = false;
        isIncomingRanged = false;

        unsafeLevels = GetRangedUnsafeHeightLevels ();
        closestSafeLevel = GetClosestSafeHeight (unsafeLevels);
        // The closest safe level differs from the current or queued level exactly when the current
        // level is unsafe, including when all levels are unsafe and -1 is returned.
        isIncomingRanged = closestSafeLevel != ((targetBC.isChangingHeight) ? targetBC.queueHeightLevel : targetBC.heightLevel);

        bool isEnemyInRange = Mathf.Abs (targetBC.bcEnemy.transform.position.x - targetBC.transform.position.x) <= ConfigManager.maxDashRange * dangerousMeleeDistance;
        // A melee threat needs the enemy within dangerous range, dashing forward or using a heavy
        // attack at the same height, and facing this fighter: positive x scale with this fighter
        // on its left, or negative with it on the right.
        if (isEnemyInRange && targetBC.bcEnemy.isDashing && targetBC.bcEnemy.heightLevel == targetBC.heightLevel) {
            if (targetBC.bcEnemy.currentClipName == "DashForward" || targetBC.bcEnemy.isUsingHeavyAttack) {
                if ((targetBC.bcEnemy.transform.localScale.x > 0f && targetBC.transform.position.x < targetBC.bcEnemy.transform.position.x) || (targetBC.bcEnemy.transform.localScale.x < 0f && targetBC.transform.position.x > targetBC.bcEnemy.transform.position.x)) {
                    isIncomingMelee = true;
                    // Marks the current level unsafe too, so the closest safe level moves away
                    // from the melee.
                    unsafeLevels[targetBC.heightLevel] = true;
                    closestSafeLevel = GetClosestSafeHeight (unsafeLevels);
                }
            }
        }

        isEnemyChargingBeam = ((targetBC.bcEnemy.SelectedSkillSlot == 1) && (targetBC.bcEnemy.currentMediumChargeTime > 0f || targetBC.bcEnemy.isReleasingMedium));

        // A threat only counts while no skill fire is queued, but a focusing enemy always counts.
        // The first sighting arms the delay; once it has run out, the reaction fires only while
        // idle, lightly hit, in the escape window or facing a focusing enemy.
        if (((isIncomingMelee || isIncomingRanged || (isEnemyChargingBeam && currentKnockdownEscapeTime > 0f)) && targetBC.queuedSkillFireTimes < 0) || targetBC.bcEnemy.isUsingFocus) { // is something coming
            if (currentTimeTillNextReaction == -1f) {
                currentTimeTillNextReaction = Random.Range (minTimeTillNextReaction, maxTimeTillNextReaction);
            } else if (currentTimeTillNextReaction <= 0f) {
                if (currentClip.In (BaseCharacter.idleClipNames) || currentClip.In (BaseCharacter.lightHitClipNames) || currentKnockdownEscapeTime > 0f || targetBC.bcEnemy.isUsingFocus) {
                    if (TakeReaction ()) {
                        // A successful reaction cancels the pending action timer.
                        currentTimeTillNextAction = -1f; // cancel action
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tries a defense first, rolling between evade, block and shield with Utils.RollChance, and
    /// then falls back to a counterattack; it returns true when something was started. tempPrio 10
    /// marks a non-instant enemy beam charging during the knockdown escape window and multiplies
    /// the ranged shield weight.
    /// </summary>
    public bool TakeReaction () {
        targetBC.ShowAINotice ();
        float tempPrio = 1f;
        if (currentKnockdownEscapeTime > 0f && isEnemyChargingBeam && !targetBC.bcEnemy.GetSkillDataAt (1).isInstant) {
            tempPrio = 10f;
        }
        // Ongoing pursuits are cancelled before any reaction is chosen.
        currentMeleePursuitTime = -1f;
        currentSkillPursuitTime = -1f;

        if (isIncomingRanged || isIncomingMelee || tempPrio > 1f) {
            bool isEnemyInRange = Mathf.Abs (targetBC.bcEnemy.transform.position.x - targetBC.transform.position.x) <= ConfigManager.maxDashRange * sonicBlastRange;
            float blockWeight = 0f;
            // Blocking is ruled out while charging or releasing a medium skill, against ranged
            // Knockdown hits, and against melee heavy attacks.
            if (!targetBC.isReleasingMedium && targetBC.currentMediumChargeTime <= 0f) {
                if (isIncomingRanged) {
                    if (incomingRangedType != AttackBox.HitType.Knockdown) {
                        blockWeight = aiDefRanBlock;
                    }
                } else if (!targetBC.bcEnemy.isUsingHeavyAttack) {
                    blockWeight = aiDefMelBlock;
                }
            }

            float shieldWeight = 0f;
            if (canUseShield) {
                // No shield without enough mana for the sonic blast, or while it is cooling down.
                if (targetBC.sonicBlastData.mana > targetBC.mana || targetBC.CheckSkillCoolingDown (targetBC.sonicId)) {
                    shieldWeight = 0f;
                } else {
                    if (isIncomingRanged || tempPrio > 1f) {
                        // The ranged shield weight is 0 when the enemy's skill is instant; the
                        // melee shield needs the enemy within sonic blast range and is weighted
                        // tenfold against heavy attacks.
                        shieldWeight = !targetBC.bcEnemy.skillDataSmall.isInstant ? aiDefRanShield * tempPrio : 0f;
                    } else {
                        shieldWeight = isEnemyInRange ? aiDefMelShield : 0f;
                        if (targetBC.bcEnemy.isUsingHeavyAttack) {
                            shieldWeight *= 10f;
                        }
                    }
                }
            }

            float evadeWeight = 0f;
            // Evading needs a safe level and a ready dash.
            if (closestSafeLevel >= 0 && isDashReady) {
                if (isIncomingRanged) {
                    evadeWeight = aiDefRanEvade;
                } else {
                    evadeWeight = aiDefMelEvade;
                }
            }

            // Index 0 is evade, 1 block and 2 shield; any other result falls through to the
            // counterattack logic.
            int result = Utils.RollChance (new float[] { evadeWeight, blockWeight, shieldWeight });
            if (result == 0) { // evade
                evadeToHeight = closestSafeLevel;

                if (targetBC.teamId == 1) {
                    GameManager.instance.aiDebugger.Evade (evadeToHeight > targetBC.heightLevel);
                }

                // The evade only sets the target height and restarts the random-height timer;
                // TakeInstantAction carries out the move.
                targetHeightLevel = evadeToHeight;
                currentChangeHeightTime = Random.Range (minChangeHeightTime, maxChangeHeightTime);
                currentChangeHeightTimeR = currentChangeHeightTime;

                if (onAction != null) {
                    onAction.Invoke ("EVADE");
                }
                return true;
            } else if (result == 1) { // block
                targetBC.StopAllActions ();
                if (onAction != null) {
                    onAction.Invoke ("BLOCK");
                }
                return true;
            } else if (result == 2) { // shield
                targetBC.UseSkillSonicBlast ();
                if (onAction != null) {
                    onAction.Invoke ("SHIELD");
                }
                return true;
            }
        }

        // Fixed 0.5 here, unlike TakeAction: a skill counter is tried when a random value exceeds
        // it and the enemy is at least maxDashRange away.
        float meleeChance = 0.5f; // x value (0-1)

        // With stopEnemyFocusChance 0.5 and an enemy focused for 1.5 s, the chance is 0.5 * 1 =
        // 0.5.
        bool isStoppingEnemyFocus = Random.value < stopEnemyFocusChance * (targetBC.bcEnemy.focusedTime / maxEnemyFocusedTime);
        bool isEnemyNearby = Mathf.Abs (targetBC.transform.position.x - targetBC.bcEnemy.transform.position.x) < ConfigManager.maxDashRange;

        if (enableSkills && meleeChance < Random.value && !isEnemyNearby) {
            if (isStoppingEnemyFocus && targetBC.mana > targetBC.maxMana * 0.2f) {
                // Integer Random.Range excludes the maximum, so the slot is 0 or 1 (1 only with
                // canUseSkill2) and the override is 2 or 3 (3 only with canKnockdown). This needs
                // more than 20% of max mana.
                targetBC.SelectedSkillSlot = Random.Range (0, canUseSkill2 ? 2 : 1);
                targetMedMultOverride = Random.Range (2, canKnockdown ? 4 : 3);
                StartSkillPursuit ();
                if (onAction != null) {
                    onAction.Invoke ("START SKILL PURSUIT");
                }
                return true;
            } else {
                bool isReady = false;
                // During the escape window against a charging beam, a counter shot with slot 0 at
                // multiplier 2 is set up if the enemy is within 70% of maxCharDistance.
                if (isEnemyChargingBeam && currentKnockdownEscapeTime > 0f) {
                    if (Mathf.Abs (targetBC.bcEnemy.transform.position.x - targetBC.transform.position.x) < GameManager.maxCharDistance * 0.7f) {
                        targetBC.SelectedSkillSlot = 0;
                        targetMedMultOverride = 2f;
                        isReady = true;
                    }
                }
                if (isReady && !targetBC.CheckSkillCoolingDown (targetBC.skillDataSmall.id)) {
                    StartSkillPursuit ();
                    if (onAction != null) {
                        onAction.Invoke ("START SKILL PURSUIT");
                    }
                    return true;
                }
            }
        } else if (enableMelee) {
            if (isStoppingEnemyFocus) {
                StartMeleePursuit ();
                if (onAction != null) {
                    onAction.Invoke ("START MELEE PURSUIT");
                }
                return true;
            } else if (isEnemyChargingBeam && currentKnockdownEscapeTime > 0f && targetBC.isHeavyAttackReady) {
                targetBC.UseHeavyAttack ();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Picks the next plan in priority order: land when flying on low mana, focus for mana, an
    /// offensive roll (melee preferred, else a skill), and otherwise focus for health. It returns
    /// true when one was started.
    /// </summary>
    public bool TakeAction () {
        float meleeChance = aiOffMeleeChance; // x value (0-1)

        if (targetBC.isFlying && targetBC.mana < safeFlyManaPerc * targetBC.maxMana) {
            if (isDashReady) {
                // Only sets the target height; the move happens in TakeInstantAction, and no label
                // is raised.
                targetHeightLevel = 0;
                return true;
            }
        }

        if (targetBC.mana < targetBC.maxMana * currentManaToStartFocus && currentFocusDelay <= 0f) { // balance Health/Mana
            UseFocus (true);
            if (onAction != null) {
                onAction.Invoke ("START FOCUSING");
            }
            return true;
        } else {
            // offensePrio rises with this fighter's health lead, so a fighter ahead on health
            // attacks more often; attacks also need minManaToStartFocus of max mana.
            if (offensePrio >= Random.value && targetBC.mana >= minManaToStartFocus * targetBC.maxMana) { // offense prio
                SelectRandomSkill ();
                // Melee is skipped against a knocked-down enemy, leaving the skill branch to
                // follow up.
                if (meleeChance >= Random.value && enableMelee && !targetBC.bcEnemy.isKnockdown) { // always prefer melee to save resources
                    StartMeleePursuit ();
                    if (onAction != null) {
                        onAction.Invoke ("START MELEE PURSUIT");
                    }
                    return true;
                }

                if (enableSkills) {
                    if (targetBC.bcEnemy.isKnockdown && canKnockdown && canUseMultiKnockdown) {
                        targetBC.SelectedSkillSlot = 1;
                        targetMedMultOverride = 3f;
                    }
                    // If the chosen skill is cooling down, nothing starts and the health-focus
                    // branch isn't tried either.
                    bool isSkillCooldown = targetBC.CheckSkillCoolingDown (targetBC.skillDataSmall.id);
                    if (!isSkillCooldown) {
                        StartSkillPursuit ();
                        if (onAction != null) {
                            onAction.Invoke ("START SKILL PURSUIT");
                        }
                        return true;
                    }
                }
            } else if (targetBC.health < targetBC.maxHealth * currentHealthToStartFocus && currentFocusDelay <= 0f) { // focus to gain health
                UseFocus (false);
                if (onAction != null) {
                    onAction.Invoke ("START FOCUSING");
                }
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sets the point the charged skill aims at. Bombs aim at a random x within 2 units of the
    /// enemy, clamped to 1 unit inside the map: with mapWidth 20 and the enemy at x 9.5, the range
    /// 7.5 to 11.5 is capped at 9. Other skills aim at the enemy's hitbox centre plus the random
    /// vertical error drawn when charging started.
    /// </summary>
    public void TrackTarget () { //FIRE DIRECTION UPDATE
        if (targetBC.skillDataSmall.type == "bomb") {
            float tempX = Mathf.Clamp (Random.Range (targetBC.bcEnemy.transform.position.x - 2f, targetBC.bcEnemy.transform.position.x + 2f), -GameManager.mapWidth / 2f + 1f, GameManager.mapWidth / 2f - 1f);
            targetBC.targetFirePos = new Vector3 (tempX, targetBC.bcEnemy.transform.position.y, targetBC.bcEnemy.transform.position.z);
        } else {
            targetBC.targetFirePos = targetBC.bcEnemy.transform.position + (Vector3)targetBC.bcEnemy.hitBox.offset + (Vector3.up * currentAimOffsetY);
        }
    }

    /// <summary>
    /// Runs at most one immediate step per call, in this order: stop focusing, release the charge,
    /// change height, ranged pursuit, melee pursuit; the first step that acts returns true and ends
    /// the call.
    /// </summary>
    public bool TakeInstantAction () {
        if (targetBC.isUsingFocus) {
            // Focusing stops on reaching the target for its purpose, or as soon as any threat or
            // hit is detected; focusDelay then blocks a new focus for 2 s.
            if ((targetBC.mana >= targetBC.maxMana * manaToStopFocus && isFocusingForMana) || (!isFocusingForMana && targetBC.health >= targetBC.maxHealth * healthToStopFocus) || isIncomingRanged || isIncomingMelee || isBeingAttacked) { // stop focusing
                targetBC.StopUsingFocus ();
                currentFocusDelay = focusDelay;
                if (onAction != null) {
                    onAction.Invoke ("STOP FOCUSING");
                }
                return true;
            }
        }

        if (targetBC.currentMediumChargeTime > 0f && !targetBC.isReleasingMedium) { // charging stopper
            TrackTarget ();
            // Estimates the mana drain per frame with a factor-2 margin; with deltaTime 0.02, mana
            // 10, multPerSec 1 and rate 1 it is 0.4, so the charge is released once mana is at or
            // below 0.4.
            float deductedMana = Time.deltaTime * targetBC.skillDataSmall.mana * targetBC.skillDataSmall.multPerSec * ConfigManager.MediumChargeManaRate * 2f;
            // Release happens when the target multiplier is reached, when mana nearly runs out, or
            // when a threat is present and the reaction delay is over.
            if ((targetBC.totalMedChargeMult >= targetMedMult) || targetBC.mana <= deductedMana || ((isIncomingRanged || isIncomingMelee) && currentTimeTillNextReaction <= 0f)) {
                targetBC.ReleaseMedium ();
                if (onAction != null) {
                    onAction.Invoke ("RELEASE CHARGING");
                }
                return true;
            }
        }

        // Height moves wait for a ready dash and for the sonic blast wait to run out. Levels 1 and
        // 2 need flight mana; without it the target drops to 0, and the move happens on a later
        // call. The call counts as acted even then.
        if ((targetBC.heightLevel != targetHeightLevel) && isDashReady && sonicBlastWait <= 0f) {
            switch (targetHeightLevel) {
                case 0:
                    ToZone (0, targetBC.transform.position.x);
                    break;
                case 1:
                    if (targetBC.mana < safeFlyManaPerc * targetBC.maxMana) {
                        // not enough mana
                        targetHeightLevel = 0;
                    } else {
                        ToZone (1, targetBC.transform.position.x);
                    }
                    break;
                case 2:
                    if (targetBC.mana < safeFlyManaPerc * targetBC.maxMana) {
                        // not enough mana
                        targetHeightLevel = 0;
                    } else {
                        ToZone (2, targetBC.transform.position.x);
                    }
                    break;
            }
            return true;
        }

        if (RangedPursuit ()) {
            return true;
        }
        if (MeleePursuit ()) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Drives a melee pursuit while its timer is positive: it aborts when the enemy is knocked down
    /// or too many height changes were made. When a dash is ready it first matches the enemy's
    /// height, then, once attack rest is over, attacks. A timer between -1 and 0, which includes
    /// the 0 set on knockdown recovery, ends the pursuit with the stop label.
    /// </summary>
    public bool MeleePursuit () {
        if (currentMeleePursuitTime > 0f) { //TIMER UPDATE + FIRE CONTROLLER + DASH TIMER
            if (targetBC.bcEnemy.isKnockdown || pursuitHeightChanges >= maxPursuitHeightChanges) {
                currentMeleePursuitTime = -1f;
                if (onAction != null) {
                    onAction.Invoke ("STOP MELEE PURSUIT");
                }
                return true;
            }

            if (isDashReady) {
                if (!targetBC.bcEnemy.isChangingHeight && targetBC.bcEnemy.heightLevel != targetBC.heightLevel) {
                    targetHeightLevel = targetBC.bcEnemy.heightLevel;
                    // Each change made to follow the enemy counts toward maxPursuitHeightChanges.
                    pursuitHeightChanges++;
                    return true;
                }

                if (targetBC.currentAttackRestTime <= 0f && !targetBC.bcEnemy.isChangingHeight) {
                    // -1 can never exceed Random.value, so heavy attacks are off without
                    // canUseHeavy; otherwise a blocking or charging enemy triggers one half the
                    // time.
                    float heavyChance = canUseHeavy ? 0.5f : -1f;
                    if (((targetBC.bcEnemy.isBlocking || isEnemyCharging ()) && heavyChance > Random.value) || isQueuedForHeavyAttack) {
                        if (isQueuedForHeavyAttack) {
                            isQueuedForHeavyAttack = false;
                        }
                        if (targetBC.isHeavyAttackReady) {
                            targetBC.UseHeavyAttack ();
                            return true;
                        } else {
                            // If the heavy attack isn't ready, the fighter dashes away by
                            // minHeavyAttackRange and queues it: at x 0 with the enemy at -1 and a
                            // range of 2, it dashes to x 2. If that point is off the map, it falls
                            // through to a normal attack.
                            bool isLeftDir = targetBC.bcEnemy.transform.position.x < targetBC.transform.position.x;
                            Vector3 newPos = targetBC.transform.position;
                            newPos.x += (isLeftDir ? 1 : -1) * ConfigManager.minHeavyAttackRange;
                            if (newPos.x > -GameManager.mapWidth / 2f && newPos.x < GameManager.mapWidth / 2f) {
                                if (isDashReady) {
                                    DashTo (newPos);
                                    isQueuedForHeavyAttack = true;
                                }
                                return true;
                            }
                        }
                    }

                    targetBC.isAttackQueued = true;
                    targetBC.animator.SetBool ("IsAttackQueued", true);
                    Vector3 MeleePos = new Vector3 (targetBC.transform.position.x, targetBC.transform.position.y, 0f);
                    // The dash target is the near edge of the enemy's hitbox: with the enemy at x
                    // 4 and a hitbox width of 1, a fighter on its left aims for x 3.5.
                    if (targetBC.transform.position.x < targetBC.bcEnemy.transform.position.x) {
                        MeleePos.x = targetBC.bcEnemy.transform.position.x - targetBC.bcEnemy.hitBox.size.x / 2f;
                    } else {
                        MeleePos.x = targetBC.bcEnemy.transform.position.x + targetBC.bcEnemy.hitBox.size.x / 2f;
                    }
                    if (isDashReady) {
                        DashTo (MeleePos);
                    }
                    if (onAction != null) {
                        onAction.Invoke ("ATTACK");
                    }
                    return true;
                }
            }
        } else if (currentMeleePursuitTime > -1f) {
            currentMeleePursuitTime = -1f; // timer end
            if (onAction != null) {
                onAction.Invoke ("STOP MELEE PURSUIT");
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Drives a skill pursuit: unless canShootAtAnyRange, it first keeps at least maxDashRange plus
    /// safeCastOffset from the enemy, then starts charging once mana covers the skill cost. If mana
    /// is short it returns false and the pursuit timer keeps running.
    /// </summary>
    public bool RangedPursuit () {
        if (currentSkillPursuitTime > 0f) {
            if (!canShootAtAnyRange) {
                // Too close: the fighter has to gain distance before casting, and this branch
                // returns true even when no dash could be made.
                if (Mathf.Abs (targetBC.transform.position.x - targetBC.bcEnemy.transform.position.x) <= ConfigManager.maxDashRange + targetBC.skillDataSmall.safeCastOffset) {
                    bool isLeftDir = targetBC.bcEnemy.transform.position.x < targetBC.transform.position.x;
                    bool isEnemyInRange = Mathf.Abs (targetBC.bcEnemy.transform.position.x - targetBC.transform.position.x) <= ConfigManager.maxDashRange * sonicBlastRange;
                    // The fighter is cornered when standing the cast distance beyond the enemy on
                    // this fighter's side would leave the map: with mapWidth 20, maxDashRange 3,
                    // safeCastOffset 1 and the enemy at x 7 to the left of this fighter, 7 + 4 =
                    // 11 exceeds 10.
                    if ((isLeftDir && targetBC.bcEnemy.transform.position.x + ConfigManager.maxDashRange + targetBC.skillDataSmall.safeCastOffset > GameManager.mapWidth / 2f) || (!isLeftDir && targetBC.bcEnemy.transform.position.x - ConfigManager.maxDashRange - targetBC.skillDataSmall.safeCastOffset < -GameManager.mapWidth / 2f)) {
                        if (canUseShield && aiOffRanShield >= Random.value && isEnemyInRange) { // shield
                            targetBC.UseSkillSonicBlast ();
                            if (onAction != null) {
                                onAction.Invoke ("SHIELD");
                            }
                            return true;
                        } else if (targetBC.bcEnemy.heightLevel == targetBC.heightLevel) {
                            if (isDashReady) {
                                switch (targetBC.heightLevel) {
                                    case 0:
                                    case 2:
                                        targetHeightLevel = 1;
                                        break;
                                    case 1:
                                        if (Random.value > 0.5f) {
                                            targetHeightLevel = 0;
                                        } else {
                                            targetHeightLevel = 2;
                                        }
                                        break;
                                }
                            }
                        } else {
                            Vector3 newPos = targetBC.transform.position;
                            newPos.x += (isLeftDir ? -1 : 1) * (ConfigManager.maxDashRange + targetBC.skillDataSmall.safeCastOffset);
                            if (isDashReady) {
                                DashTo (newPos);
                            }
                        }
                        return true;
                    } else if (canUseShield && currentSkillPursuitTime / rndSkillPursuitTime < 0.5f && aiOffRanShield >= Random.value && isEnemyInRange) { // shield
                        targetBC.UseSkillSonicBlast ();
                        if (onAction != null) {
                            onAction.Invoke ("SHIELD");
                        }
                        return true;
                    }

                    // Otherwise the fighter dashes straight away from the enemy by the cast
                    // distance.
                    Vector3 awayPos = targetBC.transform.position;
                    awayPos.x += (isLeftDir ? 1 : -1) * (ConfigManager.maxDashRange + targetBC.skillDataSmall.safeCastOffset);
                    if (isDashReady) {
                        DashTo (awayPos);
                    }
                    return true;
                }
            }

            if (targetBC.mana >= targetBC.skillDataSmall.mana) { // start charging
                currentSkillPursuitTime = -1f;
                if (targetMedMultOverride > 0f) {
                    targetMedMult = targetMedMultOverride;
                    targetMedMultOverride = 0f;
                } else {
                    // Without an override, the multiplier is a rounded random value from 2 to
                    // maxMult (3.4 becomes 3). It is capped at 2 without canKnockdown, except for
                    // "throw" skills, and forced to 1 when heavy range is off.
                    targetMedMult = Mathf.Round (Random.Range (2f, targetBC.skillDataSmall.maxMult));
                    if (!canKnockdown && targetMedMult > 2 && targetBC.skillDataSmall.type != "throw") {
                        targetMedMult = 2;
                    }
                    if (!canUseHeavyRange) {
                        targetMedMult = 1;
                    }
                }

                targetBC.StartChargingMedium ();
                // The vertical aim error gets a random magnitude in the difficulty range and a
                // random sign.
                currentAimOffsetY = Random.Range (minAimOffsetY, maxAimOffsetY) * ((Random.value > 0.5f) ? 1 : -1);
                TrackTarget ();
                if (onAction != null) {
                    onAction.Invoke ("START CHARGING");
                }
                return true;
            }
        } else if (currentSkillPursuitTime > -1f) {
            currentSkillPursuitTime = -1f; // timer end
            if (onAction != null) {
                onAction.Invoke ("STOP SKILL PURSUIT");
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Every AI dash goes through here, so the dash cooldown restarts each time.
    /// </summary>
    public void DashTo (Vector3 pos) {
        targetBC.DashTo (pos, false);
        currentTimeTillNextDash = Random.Range (minTimeTillNextDash, maxTimeTillNextDash);
    }

    /// <summary>
    /// Maps a level to the character's zone call; any level outside 0 to 2 is ignored.
    /// </summary>
    public void ToZone (int heightLevel, float posX) {
        switch (heightLevel) {
            case 0:
                targetBC.ToZone0 (posX);
                break;
            case 1:
                targetBC.ToZone1 (posX);
                break;
            case 2:
                targetBC.ToZone2 (posX);
                break;
        }
    }

    // Update is called once per frame
    void Update () {
        // Timers only decrease while positive, so they stop just below zero. As long as a frame
        // lasts under a second they stay above -1, which keeps "not armed" distinct from "due".
        if (!GameManager.isGameStarted || !targetBC.gameObject.activeSelf || targetBC.isDead) {
            return;
        }

        if (currentTimeTillNextAction > 0f) {
            currentTimeTillNextAction -= Time.deltaTime;
        }

        if (currentTimeTillNextReaction > 0f) {
            currentTimeTillNextReaction -= Time.deltaTime;
        }

        if (currentTimeTillNextDash > 0f) {
            currentTimeTillNextDash -= Time.deltaTime;
        }

        if (currentSkillPursuitTime > 0f) {
            currentSkillPursuitTime -= Time.deltaTime;
        }

        if (currentMeleePursuitTime > 0f) {
            currentMeleePursuitTime -= Time.deltaTime;
        }

        if (sonicBlastWait > 0f) {
            sonicBlastWait -= Time.deltaTime;
        }

        if (currentChangeHeightTime > 0f) {
            currentChangeHeightTime -= Time.deltaTime;
        }

        if (currentKnockdownEscapeTime > 0f) {
            currentKnockdownEscapeTime -= Time.deltaTime;
        }

        if (currentFocusDelay > 0f) {
            currentFocusDelay -= Time.deltaTime;
        }

        // Subscribes the knockdown recovery handler whenever the event has no subscribers;
        // OnDisable removes it.
        if (targetBC != null && targetBC.onKnockdownRecover == null) {
            targetBC.onKnockdownRecover += OnKnockdownRecover;
        }

        // Debug output of the health fraction while focusing for health.
        if (targetBC.isUsingFocus && targetBC.teamId == 0 && !isFocusingForMana) {
            Debug.Log ("current health: " + targetBC.health / targetBC.maxHealth);
        }
    }

    /// <summary>
    /// Sets both pursuit timers to 0 rather than -1, so the next pursuit call ends each pursuit
    /// with its stop label. It also sends the fighter toward ground level and, if allowed, opens
    /// the escape window.
    /// </summary>
    void OnKnockdownRecover () { // reset timer so aiController can catch it up quickly
        targetHeightLevel = 0;
        currentMeleePursuitTime = 0f;
        currentSkillPursuitTime = 0f;
        if (canDefMultiKnockdown) {
            currentKnockdownEscapeTime = knockdownEscapeTime;
        }
    }

    private void FixedUpdate () {
        if (!GameManager.isGameStarted || !targetBC.gameObject.activeSelf || targetBC.isDead) {
            return;
        }

        string currentClip = targetBC.currentClipName;

        // Keeps the probe colliders level with the fighter's x, at y 0.
        tAiCol.position = new Vector3 (targetBC.transform.position.x, 0f, 0f);

        // No danger scan while dashing; the threat flags keep their last values.
        if (!targetBC.isDashing) {
            CheckIncomingDanger ();
        }

        bool isInstantAction = TakeInstantAction ();

        if (!isInstantAction) {
            // New actions are only taken while idle or lightly hit and with no pursuit running: an
            // unarmed timer is armed, and a due timer is cleared before TakeAction runs.
            if (currentClip.In (BaseCharacter.idleClipNames) || currentClip.In (BaseCharacter.lightHitClipNames)) { // prevent pursuit overriding other anims
                if (currentSkillPursuitTime == -1f && currentMeleePursuitTime == -1f) {
                    if (currentTimeTillNextAction == -1f) {
                        QueueNextAction ();
                    } else if (currentTimeTillNextAction <= 0f) {
                        currentTimeTillNextAction = -1f;
                        TakeAction ();
                    }
                }
            }
        }

        // With nothing else going on, the fighter moves at random; the height timer is redrawn
        // after every attempt, whether or not ToRandomHeight moved.
        if (!isInstantAction && isDashReady && currentSkillPursuitTime == -1f && currentMeleePursuitTime == -1f && currentChangeHeightTime <= 0f) {
            ToRandomHeight ();
            currentChangeHeightTime = Random.Range (minChangeHeightTime, maxChangeHeightTime);
            currentChangeHeightTimeR = currentChangeHeightTime;
        }
    }

    /// <summary>
    /// Draws new focus thresholds, scaled by 1 - offensePrio, which lies between 0.15 and 0.85: a
    /// fighter ahead on health gets low start thresholds and so focuses less.
    /// </summary>
    public void CalcNextFocus () {
        float tempPrio = 1f - offensePrio;
        currentManaToStartFocus = Mathf.Clamp (Random.Range (minManaToStartFocus, 1f - minAddedManaToStopFocus) * tempPrio, minManaToStartFocus, 1f - minAddedManaToStopFocus);
        // The stop level is the current fraction plus a random gain of at least minAdded: with 30%
        // mana and minAdded 0.2, it lands between 0.5 and 1.0.
        manaToStopFocus = Mathf.Clamp (Mathf.Clamp (targetBC.mana / targetBC.maxMana + Random.Range (minAddedManaToStopFocus, 1f - (targetBC.mana / targetBC.maxMana)), 0f, 1f), minAddedManaToStopFocus, 1f);

        // Unlike the mana threshold this one isn't clamped, so it can fall below
        // minHealthToStartFocus.
        currentHealthToStartFocus = Random.Range (minHealthToStartFocus, 1f - minAddedHealthToStopFocus) * tempPrio;
        healthToStopFocus = Mathf.Clamp (targetBC.health / targetBC.maxHealth + Random.Range (minAddedHealthToStopFocus, 1f - (targetBC.health / targetBC.maxHealth)), 0f, 1f);
        // Caps the gain at maxAddedHealthToStopFocus: at 40% health the stop level is 0.425 to 1.0
        // before the cap and at most 0.55 after it.
        healthToStopFocus = Mathf.Clamp (healthToStopFocus, 0f, targetBC.health / targetBC.maxHealth + maxAddedHealthToStopFocus);
    }

    /// <summary>
    /// Own health fraction divided by the enemy's, clamped to 0.15 to 0.85; the 0.001 avoids
    /// dividing by zero when the enemy has no health. At 50% against 100% the result is about 0.5;
    /// at 80% against 40% it is about 2, capped to 0.85.
    /// </summary>
    public float offensePrio {
        get {
            return Mathf.Clamp (((targetBC.health / targetBC.maxHealth) / ((targetBC.bcEnemy.health / targetBC.bcEnemy.maxHealth) + 0.001f)), 0.15f, 0.85f);
        }
    }

    /// <summary>
    /// Records the purpose and redraws the thresholds from the current values before the focus
    /// starts.
    /// </summary>
    public void UseFocus (bool isMana) {
        isFocusingForMana = isMana;
        CalcNextFocus ();

        targetBC.UseSkillFocus ();
    }

    /// <summary>
    /// Resets the target to the actual level so TakeInstantAction doesn't retry the cancelled move.
    /// </summary>
    public void OnCancelChangeHeight () { // change target height back to current
        targetHeightLevel = targetBC.heightLevel;
    }

    private void OnDisable () {
        if (targetBC != null) {
            targetBC.onKnockdownRecover -= OnKnockdownRecover;
        }
    }

    /// <summary>
    /// A dash is ready when the previous dash is fully finished, the clip is idle or a light hit,
    /// the AI dash cooldown is over and the dash effect isn't playing.
    /// </summary>
    bool isDashReady {
        get {
            string currentClip = targetBC.currentClipName;
            return targetBC.currentFinishDashTime <= 0f && (currentClip.In (BaseCharacter.idleClipNames) || currentClip.In (BaseCharacter.lightHitClipNames)) && currentTimeTillNextDash <= 0f && !targetBC.effectDash.isPlaying;
        }
    }
}
