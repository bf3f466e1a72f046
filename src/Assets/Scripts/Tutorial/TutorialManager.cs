/*
 * Runs scripted, step-by-step tutorials over a live match. ShowTut snapshots the AI and character
 * settings, makes both fighters regenerate fast and unable to die, then ShowDialog walks the
 * configured dialog list. Each step locks most player abilities, can spotlight a target and show a
 * hand gesture, and unlocks only the action it waits for. Gameplay reports actions through
 * OnFinishAction and the dialog box calls OnDialogNext; either moves to the next step, and after
 * the last step FinishTutorial restores the snapshot, marks the tutorial done and saves. One
 * tutorial runs at a time, and the static entry points act only once the singleton instance
 * exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class TutorialManager : MonoBehaviour {

	public HandTarget hand;
	public BoxedMask focusBox;
	public GameObject rangeMeasurer;
	public GameObject heavyAttackHint;
	public Transform heavyAttackHintAnchor;

	public ListBase lstChecklist;

	public static float slomoDuration = 5;
	/// <summary>
	/// Uses -1 as its idle value; any other value makes ShowTut refuse until Update counts it back
	/// down and resets it to -1.
	/// </summary>
	public float currentSlomoDuration = -1;
	public static float slomoTimeScale = 0.01f;
	public static float tutGap = 5;
	/// <summary>
	/// Counts down while positive; ShowTut refuses to start a tutorial while it is above zero.
	/// </summary>
	float currentTutGap = -1;

	public bool isOn;
	/// <summary>
	/// Snapshot slots filled by SaveOriSettings and read back by RestoreOriSettings. Each index
	/// maps to one AI or character flag, so both methods must keep the same order; oriSettingsF
	/// holds the regen rates and the AI height chance the same way.
	/// </summary>
	public bool[] oriSettings = new bool[18];
	float[] oriSettingsF = new float[5];
	public Image imgMain;
	TweenAlpha twnAlpha_main;
	TweenScale twnScale_main;
	TweenAlpha twnAlpha_tut;

	public static TutorialManager instance;
	/// <summary>
	/// Id of the running tutorial, or null or empty when none is active; ShowTut, OnDialogNext and
	/// OnFinishAction all key off it.
	/// </summary>
	public string currentTutId;
	public bool usedSkill;
	int currentDialogIndex = -1;
	/// <summary>
	/// Taken from the saved isDone flag when a tutorial starts, so replays show a step's textRedo
	/// where it has one.
	/// </summary>
	bool isRedo;
	JsonData dialogData;
	/// <summary>
	/// The action the current step waits for; OnFinishAction only advances when the reported action
	/// equals it, and OnDialogNext clears it to None.
	/// </summary>
	public TutorialAction listeningTutAction;
	/// <summary>
	/// char0's mana regen saved by the ManaBar focus step, so completing the UseFocus step can put
	/// it back.
	/// </summary>
	float oriManaRegen;

	/// <summary>
	/// Reset to zero when a Hit3Times step starts.
	/// </summary>
	public int kameHitTimes;

	// Use this for initialization
	void Awake () {
		// Registers the singleton that the static calls such as ShowTutorial and OnFinishAction go
		// through, and caches the tweens that fade and scale the main image and this panel.
		instance = this;
		twnAlpha_main = imgMain.GetComponent<TweenAlpha>();
		twnScale_main = imgMain.GetComponent<TweenScale>();
		twnAlpha_tut = GetComponent<TweenAlpha>();
	}

	void Start(){
	}

	// Update is called once per frame
	void Update () {
		// The gap counts down in scaled game time, so it advances more slowly while the time scale
		// is lowered.
		if(currentTutGap > 0){
			currentTutGap -= Time.deltaTime;
		}

		// The slow-motion countdown uses RealTime.deltaTime. Once it reaches zero or below (0.02
		// left with a 0.03 frame gives -0.01) the else branch runs once: it snaps to -1, hides the
		// main image and fades this panel out, and later frames do nothing until a new countdown
		// is set.
		if(currentSlomoDuration > 0){
			currentSlomoDuration -= RealTime.deltaTime;
		}else if(currentSlomoDuration > -1){
			currentSlomoDuration = -1;
			imgMain.transform.localScale = Vector3.zero;
			imgMain.SetAlpha(0f);
			twnAlpha_tut.PlayReverse();
		}
	}
 
	/// <summary>
	/// Copies the current AI toggles, character permissions and regen rates into the snapshot
	/// arrays. ShowTut calls it before changing anything, and since ShowTut refuses while a
	/// tutorial runs, the snapshot is not overwritten mid-tutorial.
	/// </summary>
	public void SaveOriSettings(){
		oriSettings[0] = GameManager.instance.aiCtrl.enableMelee;
		oriSettings[1] = GameManager.instance.aiCtrl.enableSkills;
		oriSettings[2] = GameManager.instance.aiCtrl.canUseHeavyRange;
		oriSettings[3] = GameManager.instance.aiCtrl.canKnockdown;
		oriSettings[4] = GameManager.instance.aiCtrl.canShootAtAnyRange;
		oriSettings[5] = GameManager.instance.char1.canSkill2;
		oriSettings[6] = GameManager.instance.char1.canMoveY;
		oriSettings[7] = GameManager.instance.charCtrl.enabled;
		oriSettings[8] = GameManager.instance.char0.canMoveX;
		oriSettings[9] = GameManager.instance.char0.canMoveY0;
		oriSettings[10] = GameManager.instance.char0.canMoveY1;
		oriSettings[11] = GameManager.instance.char0.canMoveY2;
		oriSettings[12] = GameManager.instance.char0.canFocus;
		oriSettings[13] = GameManager.instance.char0.canShield;
		oriSettings[14] = GameManager.instance.char0.canHeavy;
		oriSettings[15] = GameManager.instance.char0.canSkill0;
		oriSettings[16] = GameManager.instance.char0.canSkill1;
		oriSettings[17] = GameManager.instance.char0.canSkill2;

		oriSettingsF[0] = GameManager.instance.char0.genHPPerSec;
		oriSettingsF[1] = GameManager.instance.char1.genHPPerSec;
		oriSettingsF[2] = GameManager.instance.char0.genManaPerSec;
		oriSettingsF[3] = GameManager.instance.char1.genManaPerSec;
		oriSettingsF[4] = GameManager.instance.aiCtrl.randomHeightChance;
	}

	/// <summary>
	/// Puts the snapshot back after a tutorial and resets the round: both fighters are refilled to
	/// max health and mana, the timer restarts from GameManager.gameTime, timeouts are off, char0
	/// cannot die while char1 can, and the AI is reactivated and reinitialised. Player control is
	/// switched on and unblocked directly.
	/// </summary>
	public void RestoreOriSettings(){
		GameManager.instance.isOnTutorialStage = true;
		GameManager.instance.aiCtrl.enableMelee = oriSettings[0];
		GameManager.instance.aiCtrl.enableSkills = oriSettings[1];
		GameManager.instance.aiCtrl.canUseHeavyRange = oriSettings[2];
		GameManager.instance.aiCtrl.canKnockdown = oriSettings[3];
		GameManager.instance.aiCtrl.canShootAtAnyRange = oriSettings[4];
		GameManager.instance.char1.canSkill2 = oriSettings[5];
		GameManager.instance.char1.canMoveY = oriSettings[6];
		GameManager.instance.charCtrl.enabled = true;
		GameManager.instance.charCtrl.isBlocked = false;
		GameManager.instance.char0.canMoveX = oriSettings[8];
		GameManager.instance.char0.canMoveY0 = oriSettings[9];
		GameManager.instance.char0.canMoveY1 = oriSettings[10];
		GameManager.instance.char0.canMoveY2 = oriSettings[11];
		GameManager.instance.char0.canFocus = oriSettings[12];
		GameManager.instance.char0.canShield = oriSettings[13];
		GameManager.instance.char0.canHeavy = oriSettings[14];
		GameManager.instance.char0.canSkill0 = oriSettings[15];
		GameManager.instance.char0.canSkill1 = oriSettings[16];
		GameManager.instance.char0.canSkill2 = oriSettings[17];
		GameManager.instance.char0.health = GameManager.instance.char0.maxHealth;
		GameManager.instance.char1.health = GameManager.instance.char1.maxHealth;
		GameManager.instance.char0.mana = GameManager.instance.char0.maxMana;
		GameManager.instance.char1.mana = GameManager.instance.char1.maxMana;
		GameManager.instance.remainingGameTime = GameManager.gameTime;
		// char0's HP regen comes back at ten times its saved rate, so a saved 2 per second becomes
		// 20.
		GameManager.instance.char0.genHPPerSec = oriSettingsF[0] * 10f;
		GameManager.instance.char1.genHPPerSec = oriSettingsF[1];
		GameManager.instance.char0.genManaPerSec = oriSettingsF[2];
		GameManager.instance.char1.genManaPerSec = oriSettingsF[3];
		GameManager.instance.char0.canDie = false;
		GameManager.instance.char1.canDie = true;
		GameManager.instance.char1.isDashClamped = true;
		GameManager.instance.canTimeout = false;
		GameManager.instance.aiCtrl.randomHeightChance = oriSettingsF[4];
		GameManager.instance.aiCtrl.gameObject.SetActive(true);
		GameManager.instance.aiCtrl.InitAI();
	}

	/// <summary>
	/// Ends the tutorial with this id; an id other than the running one, or a missing instance,
	/// does nothing.
	/// </summary>
	public static void FinishTutorial(string tutId){
		if(instance != null){
			if(tutId != instance.currentTutId){
				return;
			}

			// Analytics and the achievement are reported only when the save says tutorials were
			// not skipped.
			if(!ConfigManager.DATA_GAMESAVE["skippedTutorial"].ToBool()){
				Singleton<GoogleAnalyticManager>.Instance.ReportEvent(EventCategory.TutorialFinished, "currentTut: " + instance.currentTutId);

				if(tutId == "Level4"){
					SingletonGame<GPSManager>.Instance.UnLockAchievement(Achievement.achievementReady);
				}
			}

			Debug.Log ("FINISH TUT: " + tutId);
			
			// The active id is cleared before restoring, so ShowTut can accept a new tutorial and
			// OnFinishAction stops advancing this one.
			instance.currentTutId = null;
			GameManager.isTutorial = false;
			GameManager.tutId = null;
			instance.RestoreOriSettings();

			// Marks the tutorial done in the save data and writes it, so a later replay sets
			// isRedo.
			ConfigManager.DATA_GAMESAVE["tutorial"][tutId]["isDone"] = true;
			ConfigManager.SaveGame();

			instance.focusBox.Hide();
			// With isOn off, ShowTut and OnFinishAction ignore calls until something turns it back
			// on.
			instance.isOn = false;
		}
	}

	/// <summary>
	/// Starts a tutorial from ConfigManager.CONFIG_Tutorials. Unknown ids are logged and ignored,
	/// and asking again for the running id does nothing.
	/// </summary>
	public void ShowTut(string tutId){
		if(!ConfigManager.CONFIG_Tutorials.ContainsKey(tutId)){
			Debug.Log("TUTORIAL NOT EXIST: " + tutId);
			return;
		}
		if(currentTutId == tutId){
			return;
		}

		if(instance != null){
			// Refuses while tutorials are off, a slow-motion countdown is live, the gap has not
			// run out, or another tutorial is active.
			if(!isOn || 
				currentSlomoDuration != -1 || 
				currentTutGap > 0 ||
				!String.IsNullOrEmpty(currentTutId)){
				
				return;
			}

			// The snapshot has to be taken before the overrides below, or RestoreOriSettings would
			// bring back the tutorial values.
			SaveOriSettings();

			currentTutId = tutId;

			isRedo = ConfigManager.DATA_GAMESAVE["tutorial"][tutId]["isDone"].ToBool();

			twnAlpha_main.PlayFromStart();
			twnScale_main.PlayFromStart();
			twnAlpha_tut.PlayFromStart();


			// A regen of 100 per second with canDie off keeps both fighters alive and topped up
			// for the whole tutorial; RestoreOriSettings undoes this.
			GameManager.instance.char0.genHPPerSec = 100;
			GameManager.instance.char1.genHPPerSec = 100;
			GameManager.instance.char0.genManaPerSec = 100;
			GameManager.instance.char1.genManaPerSec = 100;
			GameManager.instance.char0.canDie = false;
			GameManager.instance.char1.canDie = false;

			ShowDialog(0);

			// Level1 is played with the first skill slot, so that slot is forced when another one
			// is selected.
			if(tutId == "Level1" && GameManager.instance.char0.SelectedSkillSlot != 0){
				GameManager.instance.char0.ForceEquipSkillSlot(0);
			}
		}
	}

	/// <summary>
	/// Shows one step of the current tutorial. It first locks char0 out of movement and skills and
	/// hides the AI. The step's optional keys (pos, block, focus, hand, action, text or textRedo)
	/// then open only what that step needs, so nothing carries over from the previous step.
	/// </summary>
	public void ShowDialog(int dialogIndex){
		currentDialogIndex = dialogIndex;
		
		// The index must lie within the tutorial's dialogs array; OnDialogNext checks the count
		// before stepping.
		dialogData = ConfigManager.CONFIG_Tutorials[currentTutId]["dialogs"][currentDialogIndex];

		// Without a pos key the dialog is placed at (0, 0).
		Vector2 dialogPos = new Vector2();
		if(dialogData.ContainsKey("pos")){
			dialogPos = new Vector2(dialogData["pos"][0].ToFloat(), dialogData["pos"][1].ToFloat());
		}

		// Input is blocked only when block is present and true.
		bool isBlockInput = false;
		if(dialogData.ContainsKey("block") && dialogData["block"].ToBool()){
			isBlockInput = true;
		}

		if(GameManager.instance != null){
			GameManager.instance.charCtrl.isBlocked = isBlockInput;
			if(heavyAttackHint.activeSelf) heavyAttackHint.SetActive(false);
			if(rangeMeasurer.activeSelf) rangeMeasurer.SetActive(false);

			GameManager.instance.aiCtrl.gameObject.SetActive(false);
			GameManager.instance.aiCtrl.canShootAtAnyRange = true;
			GameManager.instance.char0.canMoveX = false;
			GameManager.instance.char0.canMoveFree = true;
			GameManager.instance.char0.canMoveY0 = false;
			GameManager.instance.char0.canMoveY1 = false;
			GameManager.instance.char0.canMoveY2 = false;
			GameManager.instance.char0.canFocus = false;
			GameManager.instance.char0.canShield = false;
			GameManager.instance.char0.canHeavy = false;
			GameManager.instance.char0.canSkill0 = false;
			GameManager.instance.char0.canSkill1 = false;
			GameManager.instance.char0.canSkill2 = false;
			GameManager.instance.char0.dashXOverride = null;
		}

		// The previous step's spotlight is cleared before this step may set a new one.
		focusBox.Hide();

		bool isUseBG = true;
		// Any focus key turns off the dialog background, even a value that matches none of the
		// targets below.
		if(dialogData.ContainsKey("focus")){
			isUseBG = false;
			string focusString = dialogData["focus"].ToString();
			if(focusString== "RangeIndicator0"){
				focusBox.FocusOn (GameManager.instance.char1.rangeIndicator.transform.position, new Vector2(150, 150));
			}else if(focusString== "RangeIndicator1"){
				focusBox.FocusOn (GameManager.instance.char1.rangeIndicator.transform.position, new Vector2(150, 150));
				rangeMeasurer.SetActive(true);
			}else if(focusString== "ManaBar"){
				focusBox.FocusOn (GameManager.instance.char0.hud.progMP.transform.position, new Vector2(500, 100), offset:(Vector3.right*132 + Vector3.down*6));

				// Drops mana to 20% of max (100 becomes 20) and stops regen so the bar stays low;
				// the old rate is kept in oriManaRegen for the UseFocus step.
				GameManager.instance.char0.mana = GameManager.instance.char0.maxMana * 0.2f;
				oriManaRegen = GameManager.instance.char0.genManaPerSec;
				GameManager.instance.char0.genManaPerSec = 0f;
			}
		}

		// A hand key shows the hand; a type other than tap, hold or doubletap leaves it visible
		// without starting an animation.
		if(dialogData.ContainsKey("hand")){
			hand.gameObject.SetActive(true);

			var handType = dialogData["hand"].ToString();

			if(handType == "tap"){
				hand.PlayAnimTap();
			}else if(handType == "hold"){
				hand.PlayAnimHold();
			}else if(handType == "doubletap"){
				hand.PlayAnimTap(isDouble:true);
			}
		}else{
			hand.gameObject.SetActive(false);
		}

		if(dialogData.ContainsKey("action")){
			// Enum.Parse throws ArgumentException if the action text names no TutorialAction
			// member.
			listeningTutAction = (TutorialAction)Enum.Parse(typeof(TutorialAction), dialogData["action"].ToString());

			// Each case unlocks only the ability its step tests, and most also spotlight where to
			// act.
			switch (listeningTutAction) {
				case TutorialAction.MoveBackward:
					GameManager.instance.char0.canMoveX = true;
					// Both dashXOverride entries hold the same x, 1.5 below the spawn x, and the
					// spotlight marks that spot.
					GameManager.instance.char0.dashXOverride = new float[2]{GameManager.instance.char0.spawnX-1.5f, GameManager.instance.char0.spawnX-1.5f};
					focusBox.FocusOn (new Vector3(GameManager.instance.char0.spawnX-1.5f, GameManager.instance.char0.transform.position.y, 0), new Vector2(200, 200));
					break;
				case TutorialAction.MoveForward:
					GameManager.instance.char0.canMoveX = true;
					GameManager.instance.char0.dashXOverride = new float[2]{GameManager.instance.char0.spawnX, GameManager.instance.char0.spawnX};
					focusBox.FocusOn (new Vector3(GameManager.instance.char0.spawnX, GameManager.instance.char0.transform.position.y, 0), new Vector2(200, 200));
					break;
				case TutorialAction.MoveUp:
					GameManager.instance.char0.canMoveY1 = true;
					focusBox.FocusOn (new Vector3(GameManager.instance.char0.spawnX, GameManager.height1, 0), new Vector2(200, 200));
					break;
				case TutorialAction.MoveDown:
					GameManager.instance.char0.canMoveY0 = true;
					focusBox.FocusOn (new Vector3(GameManager.instance.char0.spawnX, GameManager.height0, 0), new Vector2(200, 200));
					break;
				case TutorialAction.SelectSkill1:
					GameManager.instance.char0.canSkill0 = true;
					break;
				case TutorialAction.FireSkill1Quick:
				case TutorialAction.FireSkill1Full:
					GameManager.instance.char0.canSkill0 = true;
					focusBox.FocusOn (GameManager.instance.char1.transform, new Vector2(400, 500), offset:(Vector3.up * 0.2f));
					break;
				case TutorialAction.SelectSkill2:
					focusBox.FocusOn (GameManager.instance.skillSlotIcons[1].transform.position + Vector3.down*6.2f, new Vector2(250, 180));
					GameManager.instance.char0.canSkill1 = true;
					break;
				case TutorialAction.FireSkill2Full:
					GameManager.instance.char0.canSkill1 = true;
					focusBox.FocusOn (GameManager.instance.char1.transform, new Vector2(400, 500), offset:(Vector3.up * 0.2f));
					break;
				// Brings in an AI with melee and skills off and randomHeightChance 1, and restarts
				// the kameHitTimes count for this step.
				case TutorialAction.Hit3Times:
					GameManager.instance.char0.canSkill1 = true;
					focusBox.FocusOn (GameManager.instance.char1.transform, new Vector2(400, 500), offset:(Vector3.up * 0.2f));
					
					kameHitTimes = 0;
					GameManager.instance.aiCtrl.enableMelee = false;
					GameManager.instance.aiCtrl.enableSkills = false;
					GameManager.instance.aiCtrl.randomHeightChance = 1;
					GameManager.instance.aiCtrl.InitAI();
					GameManager.instance.aiCtrl.gameObject.SetActive(true);
					break;
				case TutorialAction.SelectSkill3:
					GameManager.instance.char0.canSkill2 = true;
					focusBox.FocusOn (GameManager.instance.skillSlotIcons[2].transform.position + Vector3.down*6.2f + Vector3.left*4.14f, new Vector2(250, 180));
					break;
				case TutorialAction.FireSkill3Full:
					GameManager.instance.char0.canSkill2 = true;
					focusBox.FocusOn (GameManager.instance.char1.transform, new Vector2(400, 500), offset:(Vector3.up * 0.2f));

					// The target is first moved to height zone 0 when it sits at another height
					// level.
					if(GameManager.instance.char1.heightLevel != 0){
						GameManager.instance.char1.ToZone0(GameManager.instance.char1.transform.position.x);
					}
					break;
				case TutorialAction.UseShield:
					GameManager.instance.char0.canShield = true;
					focusBox.FocusOn (GameManager.instance.char0.transform, new Vector2(350, 580), offset:(Vector3.up * 0.2f));
					break;
				case TutorialAction.UseFocus:
					GameManager.instance.char0.canFocus = true;
					focusBox.FocusOn (GameManager.instance.char0.transform, new Vector2(350, 580), offset:(Vector3.up * 0.2f));
					break;
				// Brings in an AI that only fires skills, without heavy range or knockdown. char1
				// dashes back to its spawn x with slot 0 selected before its skill pursuit starts,
				// and its other skills and vertical moves are locked.
				case TutorialAction.UseBlock:
					GameManager.instance.aiCtrl.enableMelee = false;
					GameManager.instance.aiCtrl.enableSkills = true;
					GameManager.instance.aiCtrl.canUseHeavyRange = false;
					GameManager.instance.aiCtrl.randomHeightChance = 1;
					GameManager.instance.aiCtrl.InitAI();
					GameManager.instance.aiCtrl.canKnockdown = false;
					GameManager.instance.aiCtrl.gameObject.SetActive(true);
					GameManager.instance.char1.isDashClamped = false;
					GameManager.instance.char1.DashTo (new Vector3(GameManager.instance.char1.spawnX, GameManager.instance.char1.transform.position.y, GameManager.instance.char1.transform.position.z), false);
					GameManager.instance.char1.SelectedSkillSlot = 0;
					GameManager.instance.aiCtrl.targetMedMultOverride = 2;
					GameManager.instance.aiCtrl.StartSkillPursuit();
					GameManager.instance.char1.canSkill2 = false;
					GameManager.instance.char1.canSkill1 = false;
					GameManager.instance.char1.canMoveY = false;
					break;
				case TutorialAction.ApproachMelee:
					GameManager.instance.char0.canMoveX = true;
					// The dash distance is half the gap between the fighters, and the dash target
					// lies that far ahead of char0: char0 at x -4 and char1 at 4 give 8 / 2 = 4,
					// so the target is x 0.
					GameManager.instance.char0.minDashRangeOverride = Mathf.Abs(GameManager.instance.char0.transform.position.x - GameManager.instance.char1.transform.position.x) / 2;
					GameManager.instance.char0.dashXOverride = new float[2]{GameManager.instance.char0.transform.position.x + GameManager.instance.char0.minDashRangeOverride, GameManager.instance.char0.transform.position.x + GameManager.instance.char0.minDashRangeOverride};

					if(GameManager.instance.char1.heightLevel != 0){
						GameManager.instance.char1.ToZone0(GameManager.instance.char1.transform.position.x);
					}
					focusBox.FocusOn (new Vector3(GameManager.instance.char0.spawnX + GameManager.instance.char0.minDashRangeOverride, GameManager.instance.char0.transform.position.y, 0), new Vector2(200, 200));
					break;
				case TutorialAction.AttackMelee:
					GameManager.instance.char0.canMoveX = true;
					GameManager.instance.char0.canMoveFree = false;

					// The dash range runs from char0's spawn to char1's current x, with free
					// movement off.
					GameManager.instance.char0.dashXOverride = new float[2]{GameManager.instance.char0.spawnX, GameManager.instance.char1.transform.position.x};

					if(GameManager.instance.char1.heightLevel != 0){
						GameManager.instance.char1.ToZone0(GameManager.instance.char1.spawnX);
					}
					focusBox.FocusOn (GameManager.instance.char1.transform, new Vector2(400, 500), offset: (Vector3.up*0.2f));
					
					break;
				case TutorialAction.ApproachHeavy:
					GameManager.instance.char0.canMoveX = true;
					GameManager.instance.char0.dashXOverride = new float[2]{GameManager.instance.char0.spawnX, GameManager.instance.char0.spawnX};

					if(GameManager.instance.char1.heightLevel != 0){
						GameManager.instance.char1.ToZone0(GameManager.instance.char1.spawnX);
					}
					focusBox.FocusOn (new Vector3(GameManager.instance.char0.spawnX + 1, GameManager.instance.char0.transform.position.y, 0), new Vector2(200, 200));
					break;
				case TutorialAction.UseHeavy:
					GameManager.instance.char0.canMoveX = true;
					GameManager.instance.char0.canMoveFree = false;
					GameManager.instance.char0.canHeavy = true;

					if(GameManager.instance.char1.heightLevel != 0){
						GameManager.instance.char1.ToZone0(GameManager.instance.char1.transform.position.x);
					}

					// Shows the heavy-attack hint, plays a swipe between the hand tween's own
					// start and end points, and spotlights the hint anchor.
					heavyAttackHint.SetActive(true);
					hand.PlayAnimSwipe(hand.twnPos_hand.from, hand.twnPos_hand.to);
					focusBox.FocusOn (heavyAttackHintAnchor, new Vector2(500, 200));
					break;
			}
		}

		// textRedo replaces text only on a replay and only when the step defines it. OnDialogNext
		// is handed to the dialog box as the callback that moves on.
		string text = (isRedo && dialogData.ContainsKey("textRedo"))? dialogData ["textRedo"].ToString() : dialogData ["text"].ToString();
		GameManager.instance.dialogBox.ShowDialog(text, OnDialogNext, dialogPos, isBlockInput, isUseBG);
	}

	/// <summary>
	/// Static entry point that does nothing when no TutorialManager has woken yet.
	/// </summary>
	public static void ShowTutorial(string tutId){
		if(instance == null){
			return;
		}

		instance.ShowTut(tutId);
	}

	/// <summary>
	/// Moves to the next dialog, or finishes after the last one: with 3 dialogs, index 1 goes to 2
	/// because 2 &gt; 1, while index 2 ends because 2 &gt; 2 is false. The listened action is
	/// cleared first, so a late report of the old action cannot advance a next step that listens
	/// for nothing.
	/// </summary>
	public void OnDialogNext(){
		
		listeningTutAction = TutorialAction.None;

		if(ConfigManager.CONFIG_Tutorials[currentTutId]["dialogs"].Count-1 > currentDialogIndex){
			ShowDialog(currentDialogIndex+1);
		}else{
			FinishTutorial(currentTutId);
			GameManager.instance.dialogBox.HideDialog();
		}
	}

	public static bool isTutDone(string tutId) {
		return false;
	}

	/// <summary>
	/// Called by gameplay when the player performs an action. It advances the dialog only while
	/// tutorials are on, a tutorial is active and the action is the one the step listens for, so
	/// unrelated actions are ignored.
	/// </summary>
	public static void OnFinishAction(TutorialAction tutAction){
		if(instance != null){
			if(instance.isOn && 
				instance.listeningTutAction == tutAction &&
				instance.currentTutId != null){

				switch (tutAction) {
					case TutorialAction.None:
					case TutorialAction.MoveBackward:
					case TutorialAction.MoveForward:
					case TutorialAction.MoveUp:
					case TutorialAction.MoveDown:
					case TutorialAction.SelectSkill1:
					case TutorialAction.FireSkill1Quick:
					case TutorialAction.FireSkill1Full:
					case TutorialAction.SelectSkill2:
					case TutorialAction.FireSkill2Full:
					case TutorialAction.Hit3Times:
					case TutorialAction.SelectSkill3:
					case TutorialAction.FireSkill3Full:
					case TutorialAction.UseShield:
					break;
					// Completing the focus step gives back the mana regen the ManaBar step saved;
					// the other actions only advance.
					case TutorialAction.UseFocus:
						GameManager.instance.char0.genManaPerSec = instance.oriManaRegen;
					break;
					case TutorialAction.UseBlock:
					case TutorialAction.ApproachMelee:
					case TutorialAction.AttackMelee:
					case TutorialAction.ApproachHeavy:
					case TutorialAction.UseHeavy:
					break;
				}

				instance.OnDialogNext();
			}
		}
	}
}
