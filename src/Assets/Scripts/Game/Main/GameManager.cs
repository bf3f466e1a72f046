/*
 * Runs one-on-one fights as a singleton: setting up and spawning both fighters, counting down the
 * warm-up, timing each round, deciding the winner, and paying out rewards once a fighter reaches
 * winScore round wins. The loop is driven by countdown fields that Update ticks down with the -1
 * sentinel pattern: Start schedules StartGame, StartGame runs the warm-up, and SetWin leads to
 * EndGame. EndGame arms currentGameEndDelay, whose expiry calls ValidateScore. That call either
 * starts the next round or shows the score board, and the board's continue and close handlers call
 * NewGame and StartGame again. Static fields such as mapId, char0Id, char1Id, stageLevel and
 * isStory carry choices into the scene and between matches.
 */
#pragma warning disable 219 // variable assigned but not used.

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;

public class GameManager : BaseGameObject {

	#region VAR

	// CONFIG ---
	public string gameId;
	public Text txtWin;
	public TweenPosition twnPos_txtWin;
	public TweenScale twnScale_txtWin;
	public TweenAlpha twnAlpha_txtWin;

	/// <summary>
	/// Counts versus wins across matches, because it is static and NewGame does not reset it;
	/// ValidateScore turns it into the versus gold multiplier and then increments it.
	/// </summary>
	public static int versusGameIndex=0;

	/// <summary>
	/// Holds static tuning for a match; winScore is the number of round wins that ends the match,
	/// and gameEndDelay is the time between a round's end and ValidateScore.
	/// </summary>
	public static bool forceNoEmblem=false;
	public static float stageLevel=0f;
	public static int hitsPerComboLevel=3;
	public static float maxComboTime=1.5f;
	public static int winScore=2;
	public static float gameEndDelay=2.5f;
	/// <summary>
	/// Length of the warm-up countdown in seconds; DelayWarmUp shows it as the first number and
	/// feeds it to currentWarmUpTime.
	/// </summary>
	private static float warmUpTime=3f; // This doesn't change.
	public static string tutId;
	public bool isOnTutorialStage=false;
	public static bool isTutorial=false;
	//

	// PAUSE
	public GameObject pauseItem_restart;
	public TweenWidthU twnWU_resume;
	public TweenAlpha twnAlpha_resume;
	//

	public DialogBox dialogBox;

	public AudioClip acVictory;
	public AudioClip acDefeated;
	public AudioClip[] acMiniShieldHit;
	public AudioClip[] acGetHitLight;
	public AudioClip[] acGetHitHeavy;
	public AudioClip[] acDie;
	public bool isDebug=false;

	// STORY MODE ONLY
	public static bool isStory=false;
	public CanvasGroup cg_skillSlots;

	public bool isDroppingEmblem=false;
	public string emblemId0=null;
	public string emblemId1=null;

	public static string char0Id; // Player
	public static string char1Id; // Boss

	/// <summary>
	/// Holds the three vertical levels; StartGame places both fighters on height0, and heights is
	/// built from the values these fields have when the class initialises.
	/// </summary>
	public static float height0=-1.2f;
	public static float height1=0.8f;
	public static float height2=2.8f;
	public static float[] heights=new float[]{height0,height1,height2};

	public static float startCharDistance=5f;

	/// <summary>
	/// Starts at -1 as a "not yet computed" marker; the first StartGame measures it at the widest
	/// camera size and keeps it for the rest of the session.
	/// </summary>
	public static float maxCharDistance=-1f; // Set in StartGame()
	public static float medCamSize=3f;
	public static float minCamSize=2.7f;
	public static float maxCamSize=3.6f;

	public static float charDistanceThreshold=7f; // When to start zooming out

	public static float minCamHeight=0f; // Camera (viewpoint) height when closest

	public static float maxCamHeight=0.9f; // Camera (viewpoint) height when farthest

	public static float mapWidth=30f;
	public static float mapHeight=10f;
	public static float hMargin=12f; // in percentage (of the width)
	public static float flyHeightLimit=0.25f;
	public static float flyHeightPercentage=0.15f;
	public static float groundHeightPercentage=-0.25f;
	private static float oriHitZoneLevel0=-0.2f;
	/// <summary>
	/// The live hit-zone bounds are static and get rewritten by the EnlargeZone methods from the
	/// private originals, so repeated calls do not compound.
	/// </summary>
	public static float hitZoneLevel0=-0.2f;
	private static float oriHitZoneLevel1=1.8f;
	public static float hitZoneLevel1=1.8f;
	public static float flyZoneY=0f;
	public static float gameTime=90f;
	public static bool isGameStarted=false;

	// CONTROLS/HUD
	public TargetLock targetLock;
	public PowerMult uiPowerMult;
	public Color cSkillReady;
	public Color cSkillNotReady;
	public BombTarget objBombTarget0;
	public BombTarget objBombTarget1;
	public SpriteRenderer playerMark;
	//
	public TweenAlpha twnTight0;
	public TweenScale twnTight1;
	public TweenColor twnTight2;
	public Transform critContainer;
	public bool isBothAlive=false;

	public TutorialManager tutMan;

	public Text txtBtnEnv;
	public GameObject guiContainer;

	public Sprite sprite_melee_icon;
	public Sprite sprite_skill_icon;

	// HUD
	public Image rangeIndicator0;
	public Image rangeIndicator1;
	//

	public AudioSource asBgm;
	public AudioClip[] acWarmUps;

	// Combo
	public Text txtCombo;
	public TweenScale twnScale_combo;
	public TweenAlpha twnAlpha_combo;
	public int comboHitCount=0;
	//

	// GAME SCORES AND PROGRESS KEEPING
	private float comboTime=-1f;
	public Canvas canvasGUI; // Cache
	public Canvas canvasHUD;
	/// <summary>
	/// NewGame resets this to 0 and ValidateScore increments it at every round end, so it counts
	/// rounds in the current match.
	/// </summary>
	public int gameNumber=-1; // How many games has been played
	public float totalRemainingTime=0f;
	/// <summary>
	/// Set by ValidateScore from the versus multiplier, so a multiplier of 1.2 is stored as 20.
	/// </summary>
	public float versusBonusPercent=0f;
	/// <summary>
	/// Any value of zero or more replaces the computed win gold once; ValidateScore then sets it
	/// back to -1.
	/// </summary>
	public float goldRewardOverride=-1f;
	public float score=0f;
	public int maxCombo=0;
	/// <summary>
	/// Stays -1 while the match is undecided, including after a round that neither side needed to
	/// end the match.
	/// </summary>
	public int gameWinner=-1; // 0 = player; 1 = enemy
	public ScoreBoard scoreBoard;
	/// <summary>
	/// The delay is counted in scaled time by Update, so the slow motion that SetWin starts makes
	/// it last longer in real seconds.
	/// </summary>
	public float currentGameEndDelay=-1f; // Delay time between character death and timeout
	private float rewardGold=0f;
	private float rewardRep=0f;
	private float rewardGoldWin=0f;
	private float rewardGoldTime=0f;
	private float rewardGoldLastHit=0f;
	public float lastHitDamage=0f;
	public float totalLastHitDamage=0f;
	/// <summary>
	/// Reputation taken by Bet at match start in versus; a win refunds it and ValidateScore clears
	/// it at the end either way.
	/// </summary>
	public float betRep=0f;
	private int _char0Score=0;
	private int _char1Score=0; // Boss
	public bool isGameEnded=false;
	//

	// TIMERS
	public float _currentWarmUpTime=-1f;
	public bool canTimeout=true;
	/// <summary>
	/// Starts at -1 and is reset by StartGame; HandleTimeOut fires when the countdown in Update
	/// passes zero.
	/// </summary>
	private float _remainingGameTime=-1f;
	private float delayTimeStartGame=1f;
	private float currentDelayTimeStartGame=-1f;
	/// <summary>
	/// Cycles 2, 0, 1 via OnEnvClicked, meaning full, hidden and static environment.
	/// </summary>
	private int EnvStatus=2;
	//

	public AIDebugger aiDebugger;
	public Text btnDebugText;
	public SunShafts ieSunshaft;
	public GameObject pauseMenu;
	public bool isPaused=false;
	public Text btnAuto2Text;
	public Text btnAutoText;
	public List<SkillProjectile> projectiles;
	public UnityEngine.UI.Toggle[] skillSlots;
	public Image[] skillSlotIcons;
	public Text[] skillSlotTexts;
	public Image[] skillSlotProgs;
	public Color[] teamColors;
	public Transform floorDetails;
	public GameObject warmUpContainer;
	public Image imgFight;
	/// <summary>
	/// Guards the warm-up setter so DelayWarmUpFinish is started only once per countdown.
	/// </summary>
	private bool finishedWarmUp=false;
	public Text txtWarmUpTime;
	public CharController charCtrl;
	public AIController aiCtrl;
	public AIController aiCtrl2;
	public SpriteRenderer shadowPlayer;
	public SpriteRenderer shadowEnemy;
	public RectTransform rectClickTarget;
	public TweenAlpha twnAlpha_landingPlayer;
	public TweenAlpha twnAlpha_landingBoss;
	public Transform stageContainer;
	public Image imgClickTarget;
	private TweenAlpha twnAlpha_imgClickTarget;
	private TweenScale twnScale_imgClickTarget;

	// TIGHT
	public Text textTimer;
	//

	public Transform projectileContainer;

	public static GameManager instance;
	public RectTransform uiRoot;
	public BaseCharacter char0;
	public BaseCharacter char1;
	public UIRoot nguiRoot;
	public UnityEngine.UI.Image imgFlyHitZone;
	public UnityEngine.UI.Image imgGroundHitZone;
	public GameObject effectUltiBG;
	public CharHud charHudLeft;
	public CharHud charHudRight;
	private bool isAttachedAudio=false; // For inputting into scene UI, since it is not part of base GUI

	/// <summary>
	/// Set and cleared in Update from button down and up; the click effect keeps replaying only
	/// while it is true.
	/// </summary>
	private bool isMouseDown;

	/// <summary>
	/// When true, Update does not ease Time.timeScale back to 1, so a debug slow motion chosen by
	/// key persists.
	/// </summary>
	public bool isSloMoRecoverPrevented=false;

	// ULTIMATE SLOMO
	public float slomoDur=-1f;
	//

	public float oSize_ulti=100f;
	public float oSize_ori=300f;
	public bool isAuto=false;
	public bool isAuto2=true;


	// FPS COUNTER
	private float fps_updateInterval=0.5f;
	public float fps_average=0f;
	private float fps_accum=0f; // FPS accumulated over the interval
	private float fps_frames=0f; // Frames drawn over the interval
	private float fps_timeleft; // Left time for current interval
	public bool isUsingUlti=false;
	public bool blockNextTouch=false;
	public TweenAlpha twnAlpha_Dim;
	public TweenOrthoSize twnOSize_MainCam;
	public static string mapId; // Static variable because we cannot pass values when loading new scene.
	//

	#endregion

	#region METHODS

	public void ShowTxtWin(string content) {

		// The label is activated here and hidden again by OnShowTxtWinFinish, which the tweens are
		// expected to call.
		txtWin.gameObject.SetActive(true);

		txtWin.text=content;
		twnPos_txtWin.PlayFromStart();
		twnScale_txtWin.PlayFromStart();
		twnAlpha_txtWin.PlayFromStart();

		// Any text other than exactly "VICTORY" gets the losing outline colour, which covers
		// "DEFEATED".
		txtWin.GetComponent<Outline>().effectColor=(content=="VICTORY") ? scoreBoard.cWin : scoreBoard.cLose;
	}

	public void OnShowTxtWinFinish() {
		txtWin.gameObject.SetActive(false);
	}

	/// <summary>
	/// Handles the score board's continue button: in story mode it advances to the next boss or
	/// shows credits, and in versus it picks a new opponent near the player's story level, then
	/// both paths rebuild the match.
	/// </summary>
	private IEnumerator DelayClickContinue() {

		// In this scene, isGameEnded is TRUE
		yield return new WaitForSeconds(0.05f);

		if (isStory) {
			// The last stage needs two clicks: the first swaps the score panel for credits, and
			// the second quits through CloseScoreBoard.
			if (stageLevel >= ConfigManager.maxStageLevel) { // Game finished
				if (!scoreBoard.containerCredit.activeSelf) {

					scoreBoard.containerScore.SetActive(false);
					scoreBoard.containerCredit.SetActive(true);
					scoreBoard.btnUpgradeContainer.SetActive(false);

				} else {
					CloseScoreBoard(true);
				}
			}
			else { // Go to next boss
				if (!isOnTutorialStage) {
					Singleton<AdmobManager>.Instance.ShowInterstitial();
				}

				scoreBoard.gameObject.SetActive(false);
				
				// The bound check keeps stageLevel from passing maxStageLevel even though this
				// branch is only reached below it.
				if (stageLevel<ConfigManager.maxStageLevel) {
					stageLevel++;
				}
				
				// Both lists are read from the end, so the index falls as stageLevel rises; with
				// maxStageLevel 10, moving from stage 3 to 4 reads index 6.
				mapId=ConfigManager.currentMapIds[(int)ConfigManager.maxStageLevel - (int)stageLevel];
				char1Id=ConfigManager.currentHeroIds[ (int)ConfigManager.maxStageLevel - (int)stageLevel ];

				// Destroying the environment and clearing its instance makes StartGame load the
				// newly chosen mapId instead of reusing the old map.
				DestroyImmediate(EnvironmentManager.instance.gameObject);
				EnvironmentManager.instance=null;
				NewGame();
				StartGame();
			}
		}
		// Versus
		else {
			
			scoreBoard.gameObject.SetActive(false);
			
			// The saved story stage counts down as stages are cleared, so max minus it is the
			// player's current story level.
			stageLevel=ConfigManager.maxStageLevel - ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt();
			Debug.Log("stageLevel before randomize: " + stageLevel);
			// Random.Range with integer bounds excludes the upper one, so this adds -1, 0 or +1
			// before clamping to the valid stage range.
			stageLevel=Mathf.Clamp(stageLevel + UnityEngine.Random.Range(-1,2) , 0 , ConfigManager.maxStageLevel);
			Debug.Log("> stageLevel after randomize: " + stageLevel);

			// Copying the base list and removing the current opponent means the next pick differs
			// from the last one whenever another hero is listed.
			List<string> hIds=new List<string>(ConfigManager.baseHeroIds);
			hIds.Remove(char1Id);
			char1Id=hIds[UnityEngine.Random.Range(0,hIds.Count)];
			Debug.Log("> char1Id " + char1Id);
			
			
			NewGame();
			StartGame();
		}
	}
	
	/// <summary>
	/// Defers the work to a coroutine so the short wait happens before any scene objects are
	/// rebuilt.
	/// </summary>
	public void OnClickContinue() {
		Debug.Log("CLICKED CONTINUE");
		StartCoroutine(DelayClickContinue());

	}

	/// <summary>
	/// comboHitCount and hitsPerComboLevel are both ints, so the division truncates before Floor;
	/// with 3 hits per level, 7 hits give level 2.
	/// </summary>
	public float comboLevel {
		get {
			// Show combo level for every X hits:
			return Mathf.Floor(comboHitCount / hitsPerComboLevel);
		}
	}

	/// <summary>
	/// Returns the combo level unchanged, so 7 hits at 3 per level give a rate of 2.
	/// </summary>
	public float comboBonusRate {
		get {
			return this.comboLevel ;
		}
	}

	/// <summary>
	/// Returns true only outside story mode when the enemy has an emblem id. The emblem then drops
	/// either by a random roll at or under its configured dropChance, so a value of 0.3 hits about
	/// 30% of the time, or unconditionally while the save records that no emblem has dropped yet.
	/// </summary>
	public bool GetChanceDropEmblem() {
		return emblemId1!=null && !isStory && 
			(ConfigManager.CONFIG_Equips["emblem"][emblemId1]["dropChance"].ToFloat() >= UnityEngine.Random.value || !ConfigManager.DATA_GAMESAVE["droppedEmblem"].ToBool());
	}

	/// <summary>
	/// Called by Update once the end delay after a round runs out. If neither side has reached
	/// winScore, it starts the next round. Otherwise it records the match in the save, unlocks and
	/// advances achievements, computes gold and reputation, and opens the score board. The
	/// analytics report and gameNumber increment happen on every call, before that decision.
	/// </summary>
	public void ValidateScore() {

		Singleton<GoogleAnalyticManager>.Instance.ReportEvent( EventCategory.LevelEnds, "gameId: " + gameId + "; gameNumber: " + gameNumber
			+ "; stageLevel: " + stageLevel + "; P1: " + char0Id + "; STATS:: " + char0.GenerateAnalyticString() );

		gameNumber++; // Change this position if temporarily changed.

		// Adjust rep&gold reward depending on stage level
		float stageMult=ConfigManager.CONFIG_Game["reward"]["difMult"].ToFloat() * stageLevel + 1;
		// Only a decided match scales the score; for example, a difMult of 0.2 at stageLevel 3
		// gives a factor of 1.6.
		if (char0Score >= winScore || char1Score >= winScore) {
			score*=stageMult;
		}

		string droppedEmblem=null;

		// Remaining time is summed over all rounds, and on a win this total becomes the time part
		// of the gold reward.
		totalRemainingTime+=remainingGameTime;

		// Player match win: update the win counters and streaks, then pay out.
		if (char0Score >= winScore) {
			gameWinner=0;
			ConfigManager.DATA_GAMESAVE["wins"]=ConfigManager.DATA_GAMESAVE["wins"].ToInt() + 1;
			int wins=ConfigManager.DATA_GAMESAVE["wins"].ToInt();

			// A win with under 5% of maximum health left unlocks an extra achievement.
			if (char0.health/char0.maxHealth < 0.05f) {
				SingletonGame<GPSManager>.Instance.UnLockAchievement(Achievement.achievementDeadOrAlive);
			}
			SingletonGame<GPSManager>.Instance.UnLockAchievement(Achievement.achievementFirstBlood);
			SingletonGame<GPSManager>.Instance.SetProgressAchievement(Achievement.achievementMercenary,Mathf.RoundToInt(100f*wins/20f));
			SingletonGame<GPSManager>.Instance.SetProgressAchievement(Achievement.achievementBountyHunter,Mathf.RoundToInt(100f*wins/50f));
			SingletonGame<GPSManager>.Instance.SetProgressAchievement(Achievement.achievementMeatGrinder,Mathf.RoundToInt(100f*wins/100f));

			// Per-boss defeat counts are kept in the save; for the listed bosses, the count
			// divided by 3 gives the achievement progress as a percentage.
			int bossWins = ConfigManager.DATA_GAMESAVE["bosses"][char1Id]["defeatedTimes"].ToInt() + 1;
			ConfigManager.DATA_GAMESAVE["bosses"][char1Id]["defeatedTimes"]=bossWins;
			switch (char1Id)
			{
			case "Goku":
				SingletonGame<GPSManager>.Instance.SetProgressAchievement(Achievement.achievementDragonSlayer,Mathf.RoundToInt(100f*bossWins/3f));
				break;
			case "Hulk":
				SingletonGame<GPSManager>.Instance.SetProgressAchievement(Achievement.achievementAngerControl,Mathf.RoundToInt(100f*bossWins/3f));
				break;
			case "Ironman":
				SingletonGame<GPSManager>.Instance.SetProgressAchievement(Achievement.achievementMeltDown,Mathf.RoundToInt(100f*bossWins/3f));
				break;
			case "Frieza":
				SingletonGame<GPSManager>.Instance.SetProgressAchievement(Achievement.achievementDefrost,Mathf.RoundToInt(100f*bossWins/3f));
				break;
			case "Green Arrow":
				SingletonGame<GPSManager>.Instance.SetProgressAchievement(Achievement.achievementArrowDeflector,Mathf.RoundToInt(100f*bossWins/3f));
				break;
			}

			// Any player win resets the lose streak; the seven-win streak only grows at stage
			// level 6 and above.
			ConfigManager.DATA_GAMESAVE["loseStreak"]=0;
			if (stageLevel >= 6) {
				ConfigManager.DATA_GAMESAVE["winStreak7"]=ConfigManager.DATA_GAMESAVE["winStreak7"].ToInt() + 1;
				Debug.Log(">>> WINSTREAK 7: " + ConfigManager.DATA_GAMESAVE["winStreak7"].ToInt());
				if ( ConfigManager.DATA_GAMESAVE["winStreak7"].ToInt() >= 7 ) {
					SingletonGame<GPSManager>.Instance.UnLockAchievement(Achievement.achievement777);
				}
			}			
			
			// The versus streak unlocks the higher achievement at 10 wins and otherwise the lower
			// one from 5 wins.
			if (!isStory) {
				ConfigManager.DATA_GAMESAVE["loseStreakVS"]=0;
				int prevWinStreak=ConfigManager.DATA_GAMESAVE["winStreakVS"].ToInt();
				ConfigManager.DATA_GAMESAVE["winStreakVS"]=prevWinStreak+1;
				if (prevWinStreak+1 >= 10) {
					SingletonGame<GPSManager>.Instance.UnLockAchievement(Achievement.achievementDuelist);
				} else if (prevWinStreak+1 >= 5) {
					SingletonGame<GPSManager>.Instance.UnLockAchievement(Achievement.achievementWarrior);
				}
			}

			// The stage level equal to max minus the saved stage is the first uncleared one.
			// Winning it gives the fixed reputation, lowers the saved stage by one and unlocks
			// this boss. At saved stage 0 that win completes the story.
			int storyStage=ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt();

			// This should happen even when reattempting
			if(isStory) // Don't need to track missions win/lose for Story mode
			{
				// Completed levels should not be worth so much
				if (stageLevel==ConfigManager.maxStageLevel-storyStage) {
					rewardRep=ConfigManager.fixedRepReward;

					if (storyStage>0) {
						if (stageLevel>=10) {
							SingletonGame<GPSManager>.Instance.UnLockAchievement(Achievement.achievementShadowCaptain);
						} else if (stageLevel>=5) {
							SingletonGame<GPSManager>.Instance.UnLockAchievement(Achievement.achievementShadowApprentice);
						}

						ConfigManager.DATA_GAMESAVE["story"]["stage"]=storyStage-1;
						ConfigManager.DATA_GAMESAVE["bosses"][char1Id]["unlocked"]=true;

					} else { // This should be the winning state
						SingletonGame<GPSManager>.Instance.UnLockAchievement(Achievement.achievementShadowMaster);
						Debug.Log("WON THE GAME");
					}

				} else { // This is superlow currently
					// Replaying a cleared stage gives the minimum reputation plus a per-level
					// increment, for example the minimum plus 3 increments at stageLevel 3.
					rewardRep=ConfigManager.fixedRepRewardMin + stageLevel * ConfigManager.redoRepIncr;
				}
			}

			// For example, with an increment of 0.1, a versusGameIndex of 2 gives 1.2, clamped
			// between 1 and the configured maximum; story mode keeps 1.
			float versusBonusMult=1f;
			if (!isStory) {

				versusBonusMult=Mathf.Clamp( 1 + (versusGameIndex * ConfigManager.versusBonusIncr) , 1 , ConfigManager.maxVersusBonus );
				versusBonusPercent=(versusBonusMult - 1) * 100 ;
				versusGameIndex++;
			}

			if (goldRewardOverride >= 0) {
				rewardGold=goldRewardOverride;
				goldRewardOverride=-1;
			} else {
				// Win gold is the rounded-up total of base win gold, summed remaining time,
				// last-hit damage and score times goldPerScore, then multiplied by the versus
				// bonus.
				rewardGoldLastHit=totalLastHitDamage;
				rewardGoldTime=totalRemainingTime;
				rewardGoldWin=ConfigManager.CONFIG_Game["reward"]["baseWin"].ToFloat();

				rewardGold=Mathf.CeilToInt(
					(rewardGoldWin +
					 rewardGoldTime +
					 rewardGoldLastHit +
					 ConfigManager.CONFIG_Game["reward"]["goldPerScore"].ToFloat() * score)
					 	* (isStory ? 1f : versusBonusMult)
				);
			}
			
			// isDroppingEmblem is set by EndGame when the emblem was captured; the emblem's price
			// is also credited as gold, and the id is passed to the score board.
			if (isDroppingEmblem) {

				isDroppingEmblem=false;

				Debug.Log("EMBLEM DROPPED!! "+emblemId1);
				ConfigManager.AddGoldGained( ConfigManager.CONFIG_Equips["emblem"][emblemId1]["price"].ToFloat() );
				ConfigManager.DATA_GAMESAVE["droppedEmblem"]=true;

				ConfigManager.AddEmblem(emblemId1);

				droppedEmblem=emblemId1;
			}

			// Returning the versus bet on a win, then zeroing betRep, means the score board's
			// rewardRep - betRep shows the full reward.
			if (betRep>0) {
				ConfigManager.AddRep(betRep);
				betRep=0;
			}
				ConfigManager.AddRep(rewardRep);
				ConfigManager.AddGold(rewardGold,true);

		} else if (char1Score >= winScore) {
			// Enemy match win: reset the win streaks and advance the lose streaks.
			gameWinner=1;
			ConfigManager.DATA_GAMESAVE["winStreak7"]=0;
			ConfigManager.DATA_GAMESAVE["loseStreak"]=ConfigManager.DATA_GAMESAVE["loseStreak"].ToInt() + 1;
			if (ConfigManager.DATA_GAMESAVE["loseStreak"].ToInt() >= 6) {
				SingletonGame<GPSManager>.Instance.UnLockAchievement(Achievement.achievement666);
			}

			if (!isStory) { // Only track lose streak in Versus mode
				ConfigManager.DATA_GAMESAVE["winStreakVS"]=0;
				ConfigManager.DATA_GAMESAVE["loseStreakVS"]=ConfigManager.DATA_GAMESAVE["loseStreakVS"].ToInt() + 1;
				if (ConfigManager.DATA_GAMESAVE["loseStreakVS"].ToInt() >= 3) {
					SingletonGame<GPSManager>.Instance.UnLockAchievement(Achievement.achievementCarebear);
				}
			}
			
			// A story loss still pays 10% of the score-based gold, while a versus loss pays 0.
			rewardGold=Mathf.CeilToInt( ConfigManager.CONFIG_Game["reward"]["goldPerScore"].ToFloat() * score * (isStory ? 0.1f : 0f) );
			ConfigManager.AddGold(rewardGold,true);
		} else {
			// Reached when no one has winScore yet, after a timeout draw or after a round that
			// does not decide the match, so the next round starts at once.
			gameWinner=-1;
			StartGame(); // It is a game auto-recorded as DRAW. Retry.
			return;
		}

		// On a loss betRep is still set and rewardRep is 0 from NewGame, so the board shows the
		// lost bet as a negative value.
		scoreBoard.Show(
			gameWinner==0,
			score,
			maxCombo,
			rewardGold,
			droppedEmblem,
			rewardRep - betRep, // Don't show bet rep
			rewardGoldLastHit,
			rewardGoldTime,
			rewardGoldWin
		);

		// Clearing the bet here keeps a lost versus bet from being counted again in a later match.
		betRep=0;
	}

	/// <summary>
	/// With quit, it pauses and leaves through the GUI manager; otherwise it hides the board and
	/// starts a fresh match.
	/// </summary>
	public void CloseScoreBoard(bool quit) {

		if (!isOnTutorialStage) {
			Singleton<AdmobManager>.Instance.ShowInterstitial();
		}
		if (quit) {
			ShowPauseMenu(true);
			IngameGUIManager.instance.Quit();
		} else {
			scoreBoard.gameObject.SetActive(false);
			NewGame();
			StartGame();
		}
	}

	/// <summary>
	/// The setter also lights the first N score marks on the left HUD, so a score of 1 lights index
	/// 0 only.
	/// </summary>
	public int char0Score {
		get {
			return _char0Score;
		}
		set {
			_char0Score=value;
			for (int i=0;i<charHudLeft.scoreMarks.Length;i++) {
				charHudLeft.scoreMarks[i].SetActive(i<_char0Score);
			}
		}
	}

	public int char1Score {
		get {
			return _char1Score;
		}
		set {
			_char1Score=value;
			for (int i=0;i<charHudRight.scoreMarks.Length;i++) {
				charHudRight.scoreMarks[i].SetActive(i<_char1Score);
			}
		}
	}

	/// <summary>
	/// Time.timeScale 0 freezes everything driven by scaled time, including every countdown in
	/// Update.
	/// </summary>
	public void Pause(bool _isPaused=true) {
		isPaused=_isPaused;
		Time.timeScale=(isPaused ? 0 : 1);
	}

	/// <summary>
	/// Shows or hides the pause menu and keeps the HUD canvas visible only while the menu is
	/// hidden.
	/// </summary>
	public void ShowPauseMenu(bool isShown=true) {

		// Do it first, or Admob interstitial will break
		Pause(isShown);

		// The canvas group accepts input only while shown, so a fading-out menu cannot be clicked.
		IngameGUIManager.instance.cg_pauseMenu.interactable=isShown;
		IngameGUIManager.instance.cg_pauseMenu.blocksRaycasts=isShown;
		if (isShown) {
			IngameGUIManager.instance.twnAlpha_pauseMenu.PlayForward();

		} else {
			IngameGUIManager.instance.twnAlpha_pauseMenu.PlayReverse();
		}

		canvasHUD.gameObject.SetActive(!isShown);

		if (isShown) {
			IngameGUIManager.instance.ShowPauseMenu(false);
		} else {
			IngameGUIManager.instance.HidePauseMenu();
		}
	}

	public void OnChange_SettingBackground(bool val) {
		EnvironmentManager.instance.backgroundContainer.gameObject.SetActive(val);
	}

	public void OnChange_SettingForeground(bool val) {
		EnvironmentManager.instance.foregroundContainer.gameObject.SetActive(val);
	}

	public void OnChange_SettingGrass(bool val) {
		ConfigManager.SETTING_Grass=val;
		EnvironmentManager.instance.grassContainer.gameObject.SetActive(val);
	}
	
	public void OnChange_SettingLeaf(bool val) {
		ConfigManager.SETTING_Leaf=val;
		EnvironmentManager.instance.effectLeaf.gameObject.SetActive(val);
	}
	
	public void OnChange_SettingDistortion(bool val) {
		ConfigManager.SETTING_Distortion=val;
	}
	
	/// <summary>
	/// The sun-shaft image effect and the environment's static light-shaft objects are mutually
	/// exclusive.
	/// </summary>
	public void OnChange_SettingLightshaft(bool val) {
		ConfigManager.SETTING_Lightshaft=val;
		ieSunshaft.enabled=ConfigManager.SETTING_Lightshaft;
		foreach (GameObject go in EnvironmentManager.instance.staticLightShafts) {
			go.SetActive(!ConfigManager.SETTING_Lightshaft);
		}
	}
	
	/// <summary>
	/// Locking caps the frame rate at 35 instead of 60.
	/// </summary>
	public void OnChange_SettingLockfps(bool val) {
		ConfigManager.SETTING_Lockfps=val;
		Application.targetFrameRate=(ConfigManager.SETTING_Lockfps ? 35 : 60);
	}

	/// <summary>
	/// The setter reacts only when the value crosses into a lower whole second. Counting down from
	/// 3, values 2 and 1 show their digits and replay the pop animation. The first value at or
	/// under 0 starts DelayWarmUpFinish once. When Update then sets -1 after 0, the ceiling falls
	/// again, but finishedWarmUp blocks a second start.
	/// </summary>
	public float currentWarmUpTime {
		get {
			return _currentWarmUpTime;
		}
		set {
			if (Mathf.Ceil(_currentWarmUpTime) > Mathf.Ceil(value)) {
				if (Mathf.Ceil(value) > 0) {
					txtWarmUpTime.text=Mathf.Ceil(value).ToString();

					PlayAnimWarmUpText();
					finishedWarmUp=false;
				} else if (!finishedWarmUp) {
					finishedWarmUp=true;
					StartCoroutine(DelayWarmUpFinish());
				}
			}
			_currentWarmUpTime=value;
		}
	}

	/// <summary>
	/// Ends the warm-up: after 0.3 s it shows the fight image, starts any pending tutorial, marks
	/// the game started, gives control to the player unless auto mode is on, and restarts the music
	/// from the beginning.
	/// </summary>
	private IEnumerator DelayWarmUpFinish() {

		yield return new WaitForSeconds(0.3f);

		// Show FIGHT!
		TweenAlpha twnAlpha=imgFight.gameObject.GetComponent<TweenAlpha>();
		twnAlpha.ResetToBeginning();
		twnAlpha.PlayForward();
		TweenScale twnScale=imgFight.gameObject.GetComponent<TweenScale>();
		twnScale.ResetToBeginning();
		twnScale.PlayForward();

		if (isTutorial) {
			InitTut();
		}

		// Update only runs the round timer and click handling once this is true.
		isGameStarted=true;
		charCtrl.enabled=!isAuto;

		asBgm.time=0;
		asBgm.volume=0.5f;
		asBgm.Play();
	}

	/// <summary>
	/// Restarts both tweens from the beginning so each new digit animates even while the previous
	/// animation is still running.
	/// </summary>
	public void PlayAnimWarmUpText() {
		TweenAlpha twnAlpha=txtWarmUpTime.gameObject.GetComponent<TweenAlpha>();
		twnAlpha.ResetToBeginning();
		twnAlpha.PlayForward();
		TweenScale twnScale=txtWarmUpTime.gameObject.GetComponent<TweenScale>();
		twnScale.ResetToBeginning();
		twnScale.PlayForward();
	}
	
	public void OnWarmUpComplete() {
		// Hide "Warm up" label
		warmUpContainer.SetActive(false);
	}

	/// <summary>
	/// The timer text is the ceiling padded to two digits, so 5.3 shows "06" and 90 shows "90".
	/// </summary>
	public float remainingGameTime {
		get {
			return _remainingGameTime;
		}
		set {
			_remainingGameTime=value;
			textTimer.text=Mathf.Ceil(_remainingGameTime).ToString();

			if (textTimer.text.Length==1) {
				textTimer.text="0" + textTimer.text;
			}
		}
	}
	
	/// <summary>
	/// Converts the top-right screen corner to world space and doubles it, which equals the visible
	/// width and height when the camera is centred on the origin.
	/// </summary>
	public Vector3 worldSize {
		get {
			return Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight)) * 2;
		}
	}

	/// <summary>
	/// A share of the visible world height, for example 0.15 of 10 units gives 1.5.
	/// </summary>
	public float flyHeight {
		get {
			return instance.worldSize.y * flyHeightPercentage;
		}
	}
	
	/// <summary>
	/// Enforces a single instance by destroying any later copy, caches the camera size and combo
	/// tweens, and clears the combo label.
	/// </summary>
	protected override void Awake() {

		guiContainer.gameObject.SetActive(true);

		// Make sure static is unique.
		if (instance!=null && instance!=this) {
			Destroy(this.gameObject);
			return;
		}
		instance=this;

		isGameStarted=false;
		isGameEnded=false;

		oSize_ori=Camera.main.orthographicSize;

		// Cache combo stuff
		twnAlpha_imgClickTarget=imgClickTarget.GetComponent<TweenAlpha>();
		twnScale_imgClickTarget=imgClickTarget.GetComponent<TweenScale>();
		twnScale_combo=txtCombo.gameObject.GetComponent<TweenScale>();
		twnAlpha_combo=txtCombo.gameObject.GetComponent<TweenAlpha>();
		txtCombo.text=string.Empty;
		//

		base.Awake();
	}

	/// <summary>
	/// Adds one hit through ShowCombo, which also refreshes the combo timer.
	/// </summary>
	public void AddCombo() {
		// Will also update the hit count
		ShowCombo(comboHitCount+1);
	}

	/// <summary>
	/// A positive count updates maxCombo, builds the label, restarts the 1.5 s timer and pops the
	/// text. 7 hits at 3 per level read "7 HITS x3", and 1 hit reads "1 HIT". A count of 0 fades
	/// the label from its current alpha to 0.
	/// </summary>
	public void ShowCombo(int count) {

		comboHitCount=count;

		if (comboHitCount > 0) {
			if (maxCombo < comboHitCount) {
				maxCombo=comboHitCount; // For score purposes
			}

			float _comboLevel=comboLevel;
			txtCombo.text=comboHitCount + " HIT" + (comboHitCount>1 ? "S":string.Empty)
				+ (_comboLevel>0 ? " x"+(comboLevel+1) : string.Empty);
			comboTime=maxComboTime; // Reset combo timer

			// Setting both alpha ends to 1 keeps the label fully visible while the pop plays.
			twnAlpha_combo.from=1; // alpha; to always be visible...
			twnAlpha_combo.to=1; // alpha; to always be visible...

			twnAlpha_combo.ResetToBeginning();
			twnAlpha_combo.PlayForward();
			twnScale_combo.ResetToBeginning();
			twnScale_combo.PlayForward();

		} else {
			twnAlpha_combo.from=txtCombo.color.a;
			twnAlpha_combo.to=0;

			twnAlpha_combo.ResetToBeginning();
			twnAlpha_combo.PlayForward();
		}
	}

	/// <summary>
	/// Debug path that shows the score board after a delay with zeroed reward details.
	/// </summary>
	private IEnumerator TestSB(float delay) {
		scoreBoard.gameObject.SetActive(false);
		yield return new WaitForSeconds(delay+0.01f);
		scoreBoard.Show(
			gameWinner==0,
			score,
			maxCombo,
			rewardGold,
			"0",
			0,
			0,
			0,
			0
			);
	}

	/// <summary>
	/// In debug mode it only schedules the score board test. Otherwise it attaches UI audio once,
	/// resets match state, and arms the one-second delay after which Update calls StartGame.
	/// </summary>
	protected override void Start() {

		if (isDebug) {
			Time.timeScale=1;
			StartCoroutine(TestSB(1));
			return;
		}

		fps_timeleft=fps_updateInterval;
			
		if (!isAttachedAudio) {
			// Load UI audio for in-scene stuff. First time UI will load audio.:
			GUIManager.AttachUIAudio(canvasHUD.gameObject);
			GUIManager.AttachUIAudio(canvasGUI.gameObject);
			isAttachedAudio=true;
		}

		currentDelayTimeStartGame=delayTimeStartGame;
		NewGame();
		scoreBoard.gameObject.SetActive(false);

		base.Start();
	}
	
	/// <summary>
	/// Horizontal margin in world units from the centre; with a world width of 20 and hMargin 12,
	/// it is 10 - 2.4 = 7.6.
	/// </summary>
	public static float hMarginAbs {
		get {
			return instance.worldSize.x/2f - instance.worldSize.x * (hMargin/100f);
		}
	}

	/// <summary>
	/// Deactivates the fighters and every child of the projectile container rather than destroying
	/// them.
	/// </summary>
	public void CleanScene() {
		if (char0!=null) {
			char0.gameObject.SetActive(false);
		}
		if (char1!=null) {
			char1.gameObject.SetActive(false);
		}

		foreach (Transform t in projectileContainer) {
			t.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Resets match-wide state such as scores, rewards and emblem ids, and gives the match a new
	/// id. Round state is reset separately in StartGame, so NewGame must run before StartGame when
	/// starting a match.
	/// </summary>
	public void NewGame() {

		gameId=Guid.NewGuid().ToString();

		isOnTutorialStage=false;
		score=0;
		maxCombo=0;
		gameWinner=-1;
		char0Score=0;
		char1Score=0;
		// Resets the round counter to 0 for each new match.
		gameNumber=0; // Keep this as consecutive

		emblemId0=null;
		emblemId1=null;

		rewardGoldLastHit=0;
		rewardGoldTime=0;
		rewardGoldWin=0;
		rewardGold=0;
		rewardRep=0;
		totalRemainingTime=0;
		totalLastHitDamage=0;

		fps_average=0;

		// Only versus matches charge the reputation bet.
		if (isStory) {
		} else {
			Bet(ConfigManager.versusRepCost);
		}

		Singleton<AdmobManager>.Instance.RequestInterstitial();
	}

	/// <summary>
	/// No bet is placed when the saved reputation is zero or less; otherwise the amount is deducted
	/// right away and remembered in betRep.
	/// </summary>
	public void Bet(float rep) {
		if (ConfigManager.DATA_GAMESAVE["rep"].ToFloat() <= 0) {
			return;
		}

		betRep=rep;
		ConfigManager.AddRep(-rep,true);
	}

	/// <summary>
	/// Sets up one round: it resets the HUD and timers, loads the map if needed, spawns both
	/// fighters from the pool, wires up their HUDs, AI and enemies, and resets the camera. It then
	/// unpauses and starts the warm-up coroutine. Player control stays off until DelayWarmUpFinish.
	/// </summary>
	public void StartGame() {
		
		canTimeout=true;
		isGameStarted=false;
		isGameEnded=false;
		lastHitDamage=0;

		ResetHUD();

		// The camera is set to its widest size only while worldSize is sampled for
		// maxCharDistance, then restored.
		float origOSize=CameraFollow.instance.cam.orthographicSize;
		CameraFollow.instance.cam.orthographicSize=maxCamSize;
		
		if (maxCharDistance<0) {
			maxCharDistance=worldSize.x - ConfigManager.screenWidthFingerPercent*worldSize.x*4;
		}
		
		CameraFollow.instance.cam.orthographicSize=origOSize;

		// Make sure nothing existed before
		PoolManager.Clear();

		// Check if have incomplete tutorial
		if (!ConfigManager.DATA_GAMESAVE["skippedTutorial"].ToBool()) {
			// The first tutorial in config order that is not marked done becomes the pending one;
			// none are picked if the tutorial was skipped.
			string incTutId=null;
			for (int i=0;i<ConfigManager.CONFIG_Tutorials.Count;i++) {
				string id=ConfigManager.CONFIG_Tutorials.GetKeyByIndex(i);
				if (!ConfigManager.DATA_GAMESAVE["tutorial"][id]["isDone"].ToBool()) {
					incTutId=id;
					break;
				}
			}
			
			if (incTutId!=null) {
				isTutorial=true;
				tutId=incTutId;
			}
		}
		
		// With no environment loaded, the training map is used when mapId is empty, otherwise
		// mapId.
		if (EnvironmentManager.instance==null && string.IsNullOrEmpty(mapId)) {
			LoadMap("Training"); // Make sure it is initialized.
		}
		if (EnvironmentManager.instance==null && !string.IsNullOrEmpty(mapId)) {
			LoadMap(mapId); // Make sure it is initialized.
		}
		if (mapId==null && string.IsNullOrEmpty(mapId)) {
			LoadMap(EnvironmentManager.instance.name);
		}
		
		textTimer.color=Color.white;
		
		// Walls sit half a unit beyond each map edge; a map width of 30 puts them at x = ±15.5.
		EnvironmentManager.instance.wallLeft.transform.localPosition=Vector3.left * (mapWidth/2f + 0.5f);
		EnvironmentManager.instance.wallRight.transform.localPosition=Vector3.right * (mapWidth/2f + 0.5f);

		projectiles=new List<SkillProjectile>();

		Color c=imgFight.color;
		c.a=0;
		imgFight.color=c;
		
		CleanScene();
			
		// Spawn player
		if (char0Id==null) {
			// The player id falls back to the saved character and then to a random base hero.
			char0Id=ConfigManager.DATA_GAMESAVE["character"].ToString();
		}
		if (char0Id==null || char0Id.Length==0) {
			char0Id=ConfigManager.baseHeroIds[ UnityEngine.Random.Range(0,ConfigManager.baseHeroIds.Length) ];
		}
		// Pooled characters are reused across rounds, so every field set below has to be set on
		// each spawn.
		char0=PoolManager.GetObject("Prefabs/Characters/" + char0Id,false).GetComponent<BaseCharacter>();
		char0.teamId=0;
		char0.gameObject.layer=LayerMask.NameToLayer("Char0");
		
		char0.transform.parent=stageContainer;
		char0.twnAlpha_Landing=twnAlpha_landingPlayer;
		char0.hud=charHudLeft;
		charHudLeft.owner=char0;
		charHudLeft.imgAvatar.sprite=Resources.Load<Sprite>("Prefabs/GUI/Avatar/"+char0.name);
		
		char0.rangeIndicator=rangeIndicator0;
		char0.rangeIndicator.gameObject.SetActive(false);
		
		char0.SelectedSkillSlot=0;
		
		char0.objBombTarget=objBombTarget0;
		
		char0.clickBox.size=new Vector2(2.2f,2.8f);
		char0.clickBox.offset=new Vector2(0,0f);

		// The opponent comes from the map's configured enemy, or a random base hero when that
		// entry is empty.
		if (char1Id==null) {
			char1Id=ConfigManager.CONFIG_Maps[mapId]["enemyId"].ToString();
			if (char1Id==null || char1Id.Length==0) {
				char1Id=ConfigManager.baseHeroIds[ UnityEngine.Random.Range(0,ConfigManager.baseHeroIds.Length) ];
			}
		}
		
		if (char1Id==null) {
			char1Id=ConfigManager.DATA_GAMESAVE["character"].ToString();
		}
		char1=PoolManager.GetObject("Prefabs/Characters/" + char1Id,false).GetComponent<BaseCharacter>();
		char1.teamId=1;
		char1.gameObject.layer=LayerMask.NameToLayer("Char1");
		
		char1.transform.parent=stageContainer;
		char1.twnAlpha_Landing=twnAlpha_landingBoss;
		char1.hud=charHudRight;
		charHudRight.owner=char1;
		charHudRight.imgAvatar.sprite=Resources.Load<Sprite>("Prefabs/GUI/Avatar/"+char1.name);
		
		char1.rangeIndicator=rangeIndicator1;
		char1.rangeIndicator.gameObject.SetActive(true);
		
		char1.SetFacingDirection(true);

		char1.clickBox.size=new Vector2(2.8f,2.8f);
		char1.clickBox.offset=new Vector2(0,0f);

		// Fighters start symmetric about x = 0; with a distance of 5 they stand at -2.5 and 2.5.
		char0.transform.position=new Vector3(-startCharDistance/2,height0,0);
		char1.transform.position=new Vector3(startCharDistance/2 ,height0,0);

		// Each round starts with the zone 0 hit-zone adjustment applied.
		EnlargeZone0();

		// Going through the property also refreshes the timer text.
		remainingGameTime=gameTime;
		
		charCtrl.targetBC=char0;
		charCtrl.enabled=true;
		
		aiCtrl.targetBC=char1;
		aiCtrl2.targetBC=char0;
		
		char1.transform.Find("ClickBox").localPosition=new Vector3(0,0,-0.1f);
		
		char0.bcEnemy=char1;
		char1.bcEnemy=char0;
		
		char0.Spawn();
		char1.Spawn();
		
		aiCtrl.InitAI();
		aiCtrl.gameObject.SetActive(true);
		
		aiCtrl2.InitAI();
		aiCtrl2.gameObject.SetActive(isAuto);
		
		// Control stays off through the warm-up; DelayWarmUpFinish turns it back on unless auto
		// mode is on.
		charCtrl.enabled=false; // Disable player control to show tutorials


		aiDebugger.gameObject.SetActive(isDebug);
		aiDebugger.targetAI=aiCtrl;

		// On the training map, both fighters regenerate 300 health per second and cannot die.
		if (mapId=="Training") {
			char0.genHPPerSec=300f;
			char1.genHPPerSec=300f;
			char0.canDie=false;
			char1.canDie=false;
		}
		
		// The camera returns to its original position and medium size, and its size tween is
		// stopped so a tween left over from the previous round cannot override it.
		CameraFollow.instance.zoomLevel=1;
		CameraFollow.instance.targetPos=CameraFollow.instance.oriPos;
		CameraFollow.instance.transform.position=CameraFollow.instance.oriPos;
		CameraFollow.instance.cam.orthographicSize=medCamSize;
		CameraFollow.instance.twnOSize.enabled=false; // Disable orthosize, as NewGame() might have been performed during tween
		
		// Update only runs the round timer while this is true; SetWin clears it.
		isBothAlive=true;
		
		// Hiding the pause menu also unpauses, so the warm-up runs at normal speed.
		ShowPauseMenu(false);
		
		// Warm up!/Fight stuff
		StartCoroutine(DelayWarmUp());
	}

	/// <summary>
	/// Shows the tutorial named by tutId, or turns the tutorial manager off when there is none.
	/// </summary>
	public void InitTut() {
		
		if (tutId!=null) {
			tutMan.gameObject.SetActive(true);
			tutMan.isOn=true;
			TutorialManager.ShowTutorial(tutId);
		} else {
			tutMan.isOn=false;
			tutMan.gameObject.SetActive(false);
		}
	}

	private IEnumerator DelayWarmUp() {

		// Start the warm up
		AudioManager.instance.Play(acWarmUps[0]);
		// After the warm-up sound and a half-second wait, it shows the first digit and starts the
		// countdown that Update ticks down.
		yield return new WaitForSeconds(0.5f);

		txtWarmUpTime.text=warmUpTime.ToString();
		PlayAnimWarmUpText();

		Color c=txtWarmUpTime.color;
		c.a=1;
		txtWarmUpTime.color=c;

		warmUpContainer.SetActive(true);
		currentWarmUpTime=warmUpTime;
	}
	
	/// <summary>
	/// Each variant shifts both hit-zone bounds by fractions of the original span of 2.0. Zone 0
	/// gives 0.0 to 1.9, zone 1 gives -0.4 to 2.0, and zone 2 gives -0.3 to 1.6.
	/// </summary>
	public static void EnlargeZone0() {
		hitZoneLevel0=oriHitZoneLevel0 + (oriHitZoneLevel1-oriHitZoneLevel0)*0.1f;
		hitZoneLevel1=oriHitZoneLevel1 + (oriHitZoneLevel1-oriHitZoneLevel0)*0.05f;
	}

	public static void EnlargeZone1() {
		hitZoneLevel0=oriHitZoneLevel0 - (oriHitZoneLevel1-oriHitZoneLevel0)*0.1f;
		hitZoneLevel1=oriHitZoneLevel1 + (oriHitZoneLevel1-oriHitZoneLevel0)*0.1f;
	}
	
	public static void EnlargeZone2() {
		hitZoneLevel0=oriHitZoneLevel0 - (oriHitZoneLevel1-oriHitZoneLevel0)*0.05f;
		hitZoneLevel1=oriHitZoneLevel1 - (oriHitZoneLevel1-oriHitZoneLevel0)*0.1f;
	}

	/// <summary>
	/// Expected as the click tween's finish callback; it loops the effect for as long as the button
	/// is held.
	/// </summary>
	public void OnFinish_twnAlpha_imgClickTarget() {
		if (isMouseDown) {
			PlayClickEffect();
		}
	}

	private void PlayClickEffect() {

		twnAlpha_imgClickTarget.ResetToBeginning();
		twnAlpha_imgClickTarget.PlayForward();
		twnScale_imgClickTarget.ResetToBeginning();
		twnScale_imgClickTarget.PlayForward();
	}

	/// <summary>
	/// Toggles between 0.1 and normal speed, and blocks the automatic recovery while slowed.
	/// </summary>
	public void DebugSlowMo() {
		Time.timeScale=Time.timeScale!=0.1f ? 0.1f : 1;
		isSloMoRecoverPrevented=(Time.timeScale==0.1f);
	}

	/// <summary>
	/// F2 and F3 toggle debug slow motion. While a round is running, Escape is swallowed when the
	/// score board is open, closes an open pop-up, and otherwise toggles pause. Returning true
	/// marks the key as handled; other keys go to the base class.
	/// </summary>
	public override bool ProcessKey(KeyCode key) {

		if (key == KeyCode.F2) {
			DebugSlowMo();
			return true;
		}
		if (key == KeyCode.F3) {
			Time.timeScale=Time.timeScale!=0.5f ? 0.5f : 1;
			isSloMoRecoverPrevented=(Time.timeScale==0.5f);
			return true;
		}
		if (key == KeyCode.Escape) {


			if (isGameStarted) {
				if (scoreBoard.gameObject.activeSelf) {
					return true;
				}

				if (IngameGUIManager.instance.popUpMisc.isOpened) {
					IngameGUIManager.instance.popUpMisc.Close();
				} else {
					ShowPauseMenu(!isPaused);
				}
				return true;
			}
					
		}
		return base.ProcessKey(key);
	}
	
	/// <summary>
	/// Each frame it drives the countdowns, using the same pattern for all of them: tick down while
	/// above 0, then at the first value at or under 0 set -1 and act once, leaving -1 as idle.
	/// </summary>
	protected override void Update() {

		if (isDebug) {
			if (Input.GetMouseButtonDown(0)) {
				StartCoroutine(TestSB(0));
			}

			return;
		}

		// FPS COUNTER
		fps_timeleft-=Time.deltaTime;
		// Time.timeScale divided by the scaled delta gives frames per real second. Each
		// half-second interval averages its frames, then is blended half-and-half with the
		// previous average; intervals of 30 and then 50 yield 40.
		fps_accum+=Time.timeScale/Time.deltaTime;
		++fps_frames;
		
		// Interval ended - start new interval
		if (fps_timeleft<=0) {
			if (fps_average > 0) {
				fps_average=(fps_average + fps_accum/fps_frames) / 2;
			} else {
				fps_average=fps_accum/fps_frames;
			}
			
			fps_timeleft = fps_updateInterval;
			fps_accum = 0;
			fps_frames = 0;
		}
		//

		// This variable cannot be static because it should never be persistent
		if (slomoDur>0) {
			// slomoDur counts down in real time so slow motion lasts its full duration regardless
			// of the time scale.
			slomoDur-=RealTime.deltaTime;
		} else if(!isPaused && Time.timeScale<1 && !isSloMoRecoverPrevented) {
			// While a tutorial is on, recovery waits until it has no slow motion of its own
			// running.
			if (!tutMan.isOn || tutMan.currentSlomoDuration==-1f) {
				// Adding 5 per real second takes the time scale from 0.1 back to 1 in about 0.18
				// s.
				Time.timeScale+=RealTime.deltaTime*5;
				if(Time.timeScale>1)
					Time.timeScale=1;
			}
		}

		// End-of-round delay set by EndGame; when it expires, the round is marked ended and
		// scored.
		if (currentGameEndDelay>0) {
			currentGameEndDelay-=Time.deltaTime;
		} else if (currentGameEndDelay>-1) {
			currentGameEndDelay=-1;
			isGameEnded=true;

			ValidateScore();
		}

		// One-shot delay armed by Start so the first StartGame runs about one second after the
		// scene begins.
		if (currentDelayTimeStartGame>0) {
			currentDelayTimeStartGame-=Time.deltaTime;
		} else if (currentDelayTimeStartGame>-1) {
			currentDelayTimeStartGame=-1;
			StartGame();
		}

		if (currentWarmUpTime>0) {
			currentWarmUpTime-=Time.deltaTime;
		} else if (currentWarmUpTime>-1) {
			currentWarmUpTime=-1;
		}
		
		if (isGameStarted) {

			if (InputManager.GetMouseButtonUp(0)) {
				isMouseDown=false;
			}
			if (InputManager.GetMouseButtonDown(0)) {
				isMouseDown=true;
				rectClickTarget.position=Input.mousePosition;
				PlayClickEffect();
			}

			// The round clock stops once a fighter has won and while a tutorial is being shown.
			if (isBothAlive) {
				if (TutorialManager.instance==null || TutorialManager.instance.currentTutId==null || !TutorialManager.instance.isOn) {

					if (canTimeout) {
						if (remainingGameTime > 0) {
							remainingGameTime-=Time.deltaTime;
						} else if (remainingGameTime > -1) {
							remainingGameTime=-1;
							HandleTimeOut();
						}
					}
				}
			}
		}

		if (char0!=null) {
			// The marker eases toward the player's x position at rate 20 per second and keeps its
			// own y and z.
			playerMark.transform.position=Vector3.Lerp(playerMark.transform.position,new Vector3(char0.transform.position.x,playerMark.transform.position.y,playerMark.transform.position.z),Time.deltaTime*20);
		}

		// Combo
		if (comboTime > 0) {
			// The combo clears itself when its timer runs out; every new hit resets the timer
			// through ShowCombo.
			comboTime-=Time.deltaTime;
		} else if (comboTime > -1) { // Execute once.
			comboTime=-1;

			ShowCombo(0);
		}
		//
		
		base.Update();
	}

	/// <summary>
	/// The higher health fraction wins; for example, 40/100 beats 300/1000. An exact tie calls
	/// SetWin(null), so no one scores and ValidateScore starts another round.
	/// </summary>
	public void HandleTimeOut() {
		textTimer.text="00";
		if (char0.health/char0.maxHealth > char1.health/char1.maxHealth) {
			SetWin(char0);
		} else if (char0.health/char0.maxHealth < char1.health/char1.maxHealth) {
			SetWin(char1);
		} else {
			Debug.Log("TIGHT!");
			SetWin(null);
		}

		// "TIGHT" STUFF:
		twnTight0.GetComponent<Text>().SetAlpha(1);
		twnTight0.ResetToBeginning();
		twnTight0.PlayForward();
		twnTight1.ResetToBeginning();
		twnTight1.PlayForward();
		twnTight2.ResetToBeginning();
		twnTight2.PlayForward();
	}

	/// <summary>
	/// Ends a round. A winner makes both fighters immortal with hit and click boxes off so nothing
	/// can change the result, adds the point, and plays the sound. The text announcement only
	/// appears when that point does not end the match, leaving the final result to the score board.
	/// A null winner skips all of that but still starts slow motion and EndGame.
	/// </summary>
	public void SetWin(BaseCharacter bc) {
		// Make both characters immortal:
		if (bc!=null) {
			bc.isImmortal=true;
			bc.hitBox.enabled=false;
			bc.clickBox.enabled=false;
			
			// Prevent any projectile/special cooldown gameplay
			bc.skillsCooldown=null;

			bc.bcEnemy.isImmortal=true;
			bc.bcEnemy.hitBox.enabled=false;
			bc.bcEnemy.clickBox.enabled=false;
			
			// Prevent any projectile/special cooldown gameplay
			bc.bcEnemy.skillsCooldown=null;
			
			// The team id decides which side's score property gets the point, which also updates
			// that side's score marks.
			if (bc.teamId==1) {
				char1Score++;
				AudioManager.instance.Play(acDefeated, false, default(Vector3), 0.6f, 0.25f, AudioManager.instance.mixerGroupSFX_Voice);
				if (char1Score < winScore) {
					ShowTxtWin("DEFEATED");
				}
			} else {
				char0Score++;
				AudioManager.instance.Play(acVictory, false, default(Vector3), 0.6f, 0.25f, AudioManager.instance.mixerGroupSFX_Voice);
				if (char0Score < winScore) {
					ShowTxtWin("VICTORY");
				}
			}

			// The camera shake is delayed 0.45 s so it lands after the result is announced.
			StartCoroutine(DelayShakeAddScore());

		}

		// 0.1 time scale for 70% of gameEndDelay in real seconds (1.75 s), during which the scaled
		// end delay barely advances.
		GameManager.instance.PlaySlowMotionEffect(0.1f,gameEndDelay*0.7f);
		isBothAlive=false;

		EndGame();
	}

	/// <summary>
	/// Waits 0.45 s of scaled time, then shakes the camera.
	/// </summary>
	private IEnumerator DelayShakeAddScore() {
		yield return new WaitForSeconds(0.45f);
		
		// Effects
		CameraFollow.instance.ShakeCamera(0.35f,0.15f);
	}
	
	/// <summary>
	/// The start animation only plays if the ultimate was actually used.
	/// </summary>
	public void onMouseDown_Ultimate() {
		if (char0.UseSkillUltimate()) {
			char0.PlayUltiStartAnim();
		}
	}
	
	public void ShowUltiScreen(bool isLeft) {
	}

	// DIM
	public void DimScreen(bool isDimmed=true) {
		// The dim fades from its current alpha so reversing mid-fade does not jump.
		twnAlpha_Dim.from=twnAlpha_Dim.GetComponent<Image>().color.a;
		twnAlpha_Dim.to=isDimmed ? 1 : 0;

		twnAlpha_Dim.ResetToBeginning();
		twnAlpha_Dim.PlayForward();
	}
	
	/// <summary>
	/// The camera moves instantly, and only the orthographic size is tweened over dur seconds.
	/// </summary>
	public void ZoomTo(Vector3 pos, float zoomSize, float dur=0.5f) {
		Camera.main.transform.position=new Vector3(pos.x,pos.y,Camera.main.transform.position.z);

		twnOSize_MainCam.from=Camera.main.orthographicSize;
		twnOSize_MainCam.to=zoomSize;
		twnOSize_MainCam.duration=dur;

		twnOSize_MainCam.ResetToBeginning();
		twnOSize_MainCam.PlayForward();
	}

	/// <summary>
	/// Arms the end delay, stops all control and AI, halts both fighters' actions, and fades the
	/// music. When the player has won the match and the dead enemy carries an emblem, the emblem is
	/// captured or exploded according to GetChanceDropEmblem.
	/// </summary>
	public void EndGame() {

		currentGameEndDelay=gameEndDelay;
		charCtrl.enabled=false;
		charCtrl.isAnalogOffBtnDown=false;
		charCtrl.isAutoTrack=false;
		aiCtrl.gameObject.SetActive(false);
		aiCtrl2.gameObject.SetActive(false);
		
		// Pause hit detection
		char0.StopAllActions();
		char1.StopAllActions();

		AudioManager.instance.FadeOut(asBgm, 0.5f);

		// Drop emblem stuff
		if (char1.objEmblem!=null && char1.isDead && char0Score >= winScore) {

			// isDroppingEmblem tells ValidateScore to grant the emblem once the end delay expires.
			if (GetChanceDropEmblem()) {
				isDroppingEmblem=true;

				char1.objEmblem.Capture();
				
				
			} else {
				char1.objEmblem.Explode();
			}

		}
	}
	
	/// <summary>
	/// Clicks are ignored while the player controller is off during a running round; outside a
	/// round, slots can still be chosen.
	/// </summary>
	public void OnClickSkillSlot0() {
		if (!charCtrl.enabled && isGameStarted) {
			return;
		}
		char0.SelectedSkillSlot=0;
		TutorialManager.OnFinishAction(TutorialAction.SelectSkill1);
	}
	
	public void OnClickSkillSlot1() {
		if (!charCtrl.enabled && isGameStarted) {
			return;
		}
		char0.SelectedSkillSlot=1;
		TutorialManager.OnFinishAction(TutorialAction.SelectSkill2);
	}
	
	public void OnClickSkillSlot2() {
		if (!charCtrl.enabled && isGameStarted) {
			return;
		}
		char0.SelectedSkillSlot=2;
		TutorialManager.OnFinishAction(TutorialAction.SelectSkill3);
	}
	
	/// <summary>
	/// Auto mode hands the player fighter to the second AI and disables manual control.
	/// </summary>
	public void OnAutoClicked(bool val) {
		isAuto=val;
		charCtrl.enabled=!isAuto; // Adjust initial values
		aiCtrl2.gameObject.SetActive(isAuto); // Adjust initial values
		
		btnAutoText.SetAlpha(isAuto ? 1f : 0.5f);
	}
	
	/// <summary>
	/// Turns the opponent's AI on or off.
	/// </summary>
	public void OnAuto2Clicked(bool val) {
		isAuto2=val;
		aiCtrl.gameObject.SetActive(isAuto2); // Adjust initial values

		btnAuto2Text.SetAlpha(isAuto2 ? 1f : 0.5f);
	}
	
	/// <summary>
	/// Toggles the debug flag, its button label and the AI debugger.
	/// </summary>
	public void OnDebugClicked() {
		isDebug=!isDebug;
		btnDebugText.text="DEBUG: " + (isDebug ? "ON" : "OFF");
		btnDebugText.color=(isDebug ? Color.green : Color.grey);
		
		aiDebugger.gameObject.SetActive(isDebug);
	}
	
	/// <summary>
	/// Cycles 0, 1, 2: hide the environment, keep it visible with its component disabled, or run it
	/// fully.
	/// </summary>
	public void OnEnvClicked() {
		if (EnvStatus < 2) {
			EnvStatus++;
		} else {
			EnvStatus=0;
		}
		
		txtBtnEnv.text="ENV " + EnvStatus;
		
		switch (EnvStatus) {
		case 0: // Hide
			EnvironmentManager.instance.gameObject.SetActive(false);
			break;
		case 1: // Static
			EnvironmentManager.instance.gameObject.SetActive(true);
			EnvironmentManager.instance.enabled=false;
			break;
		case 2: // Full
			EnvironmentManager.instance.gameObject.SetActive(true);
			EnvironmentManager.instance.enabled=true;
			break;
		}
	}

	/// <summary>
	/// Flips each fighter's active state separately, so they only stay in sync if they started that
	/// way.
	/// </summary>
	public void DebugToggleCharacters() {
		char0.gameObject.SetActive(!char0.gameObject.activeSelf);
		char1.gameObject.SetActive(!char1.gameObject.activeSelf);
	}
	
	/// <summary>
	/// Applies the scale now; Update then holds it for the given real-time duration before easing
	/// back to 1.
	/// </summary>
	public void PlaySlowMotionEffect(float timeScale,float duration) {
		Time.timeScale=timeScale;
		slomoDur=duration;
	}

	/// <summary>
	/// Instantiates the map prefab only when no environment exists, but always reloads the map's
	/// width and height from config.
	/// </summary>
	public void LoadMap(string mId) {
		
		mapId=mId;
		if (EnvironmentManager.instance==null) {
			GameObject go=Instantiate(Resources.Load<GameObject>("Prefabs/Environment/Maps/"+mapId));
			go.name=mapId;
		}
		
		mapWidth=ConfigManager.CONFIG_Maps[mapId]["mapWidth"].ToFloat();
		mapHeight=ConfigManager.CONFIG_Maps[mapId]["mapHeight"].ToFloat();
	}

	/// <summary>
	/// Takes a pooled crit effect, places it at the world position, and tweens it 0.5 units upward
	/// while fading and scaling. The tilt comes from integer Random.Range, so it is a whole angle
	/// from -20 to 19 degrees.
	/// </summary>
	public void ShowCritEffectAt(Vector3 pos) {
		
		GameObject go=PoolManager.GetObject("Prefabs/Effects/CritEffect",false);
		go.transform.SetParent(critContainer);
		go.transform.ZeroToParent(scale:true);
		go.transform.position=pos;
		go.GetComponent<TweenAlpha>().ResetToBeginning();
		go.GetComponent<TweenAlpha>().PlayForward();
		go.GetComponent<TweenScale>().ResetToBeginning();
		go.GetComponent<TweenScale>().PlayForward();
		TweenPosition twnPos=go.GetComponent<TweenPosition>();
		twnPos.from=go.transform.localPosition;
		twnPos.to=go.transform.localPosition + Vector3.up * 0.5f;
		twnPos.ResetToBeginning();
		twnPos.PlayForward();
		
		// Rotate rand
		go.transform.localRotation=Quaternion.Euler(0,0,UnityEngine.Random.Range(-20,20));
	}

	/// <summary>
	/// Same pooled float-up-and-fade as the crit effect, using the miss prefab.
	/// </summary>
	public void ShowMissEffectAt(Vector3 pos) {
		
		GameObject go=PoolManager.GetObject("Prefabs/Effects/MissEffect",false);
		go.transform.SetParent(critContainer);
		go.transform.ZeroToParent(scale:true);
		go.transform.position=pos;
		go.GetComponent<TweenAlpha>().ResetToBeginning();
		go.GetComponent<TweenAlpha>().PlayForward();
		go.GetComponent<TweenScale>().ResetToBeginning();
		go.GetComponent<TweenScale>().PlayForward();
		TweenPosition twnPos=go.GetComponent<TweenPosition>();
		twnPos.from=go.transform.localPosition;
		twnPos.to=go.transform.localPosition + Vector3.up * 0.5f;
		twnPos.ResetToBeginning();
		twnPos.PlayForward();
		
		// Rotate rand
		go.transform.localRotation=Quaternion.Euler(0,0,UnityEngine.Random.Range(-20,20));
	}

	/// <summary>
	/// Clears skill progress fills and both character HUDs, and hides the target lock if it is
	/// visible.
	/// </summary>
	public void ResetHUD() {
		for (int i=0;i<skillSlotProgs.Length;i++) {
			skillSlotProgs[i].fillAmount=0;
		}
		
		charHudLeft.ResetAll();
		charHudRight.ResetAll();
		
		if (targetLock.cgrp.alpha>0) {
			targetLock.Hide();
		}
	}

	/// <summary>
	/// Fades out the resume overlay and unpauses the game.
	/// </summary>
	public void OnFinishResume() {
		twnAlpha_resume.PlayFromStart();
		Pause(false);
	}

	public void OnFinishHideResume() {
		twnAlpha_resume.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the resume overlay at full alpha and starts its width tween; OnFinishResume does the
	/// unpausing.
	/// </summary>
	public void StartResuming() {
		twnAlpha_resume.gameObject.SetActive(true);
		twnAlpha_resume.GetComponent<CanvasGroup>().alpha=1;
		twnWU_resume.PlayFromStart();
	}
	#endregion
}
