/*
 * Loads the JSON configs from Resources and the JSON save from PlayerPrefs into static fields at
 * Awake, then offers static helpers that read, change and persist them. LoadAll must finish before
 * anything reads a CONFIG_ or DATA_ field. It loads every config, then the save (missing keys are
 * filled from the GameSave config), then derived skill, story and level data, then ApplySettings.
 * Currency and progress changes edit DATA_GAMESAVE and are written back through SaveGame, and
 * several also report achievement progress through GPSManager. Audio and play-count settings live
 * directly in PlayerPrefs and get a default on first read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class ConfigManager : MonoBehaviour {
	public static JsonData CONFIG_ACHIEVEMENTS;
	public static JsonData AchievementClaims;
	public Color[] heroColors;
	public static ConfigManager instance;

	public static Dictionary<string, SkillData> CONFIG_SmallSkillData;
	public static JsonData CONFIG_Tutorials;
	public static JsonData CONFIG_Equips;
	public static JsonData CONFIG_Game;
	public static JsonData CONFIG_Maps;
	public static JsonData CONFIG_Upgrades;
	public static JsonData CONFIG_IAP;
	public static JsonData CONFIG_AI;
	public static JsonData CONFIG_CHARACTERS;
	public static JsonData CONFIG_SKILLS;
	public static JsonData DATA_GAMESAVE;
	/// <summary>
	/// refScreenHeight is the divisor used by sreenRate; for example, a 1080-pixel-high screen
	/// gives 1.5.
	/// </summary>
	public static float versusBonusIncr = .1f, maxVersusBonus = 2, maxStageLevel = 14, refScreenHeight = 720;
	public static int maxScreenHeight = 720;
	public static float versusRepCost = 30, fixedRepReward = 25, fixedRepRewardMin = 5, redoRepIncr = 1;
	public static float screenWidthFingerPercent = .05f;
	public static string[] skillTypes = new string[] { "throw", "kame", "bomb" };
	public static float emblemStageChanceBonus = .15f;
	/// <summary>
	/// Caps how many copies of one emblem id AddEmblem stores, and is also the count every emblem
	/// must reach for the completionist unlock.
	/// </summary>
	public static int maxEmblemQuantity = 21;
	/// <summary>
	/// The three level_ values are filled by LoadAll from CONFIG_AI StoryLevel;
	/// emblemQuantityAddPercent is the per-extra-copy bonus in GetPowerRating.
	/// </summary>
	public static float emblemQuantityAddPercent = 1, level_healthMultAdd, level_manaMultAdd, level_damageMultAdd;
	public static bool SETTING_Grass = false, SETTING_Leaf = true, SETTING_Distortion = false, SETTING_Lightshaft = false, SETTING_Lockfps = false;
	/// <summary>
	/// The first read writes 1, so music defaults to on; after that the HasKey test always passes.
	/// The setter only persists the flag, and RefreshAudio or SetBGM applies it to the mixer.
	/// </summary>
	public static bool SETTING_BGM { get {
			if (!PlayerPrefs.HasKey("BGM")) {
				PlayerPrefs.SetInt("BGM", 1);
				PlayerPrefs.Save();
			}
			return PlayerPrefs.HasKey("BGM") && PlayerPrefs.GetInt("BGM") == 1;
		}
		set {
			PlayerPrefs.SetInt("BGM", (value ? 1 : 0));
			PlayerPrefs.Save();
		}
	}
	/// <summary>
	/// Works like SETTING_BGM but uses the SFX key.
	/// </summary>
	public static bool SETTING_SFX { get {
			if (!PlayerPrefs.HasKey("SFX")) {
				PlayerPrefs.SetInt("SFX", 1);
				PlayerPrefs.Save();
			}
			return PlayerPrefs.HasKey("SFX") && PlayerPrefs.GetInt("SFX") == 1; }
		set {
			PlayerPrefs.SetInt("SFX", (value ? 1 : 0));
			PlayerPrefs.Save();
		}
	}
	public static float MediumChargeManaRate = .75f;
	public static float minDashRange = 1, maxDashRange = 4, minCharGap = .3f, dashCooldown = 0, stunTime = .2f, minHeavyAttackRange = 2;
	public static string storyId;
	public static float timePlayed;
	public static string[] difficulties = new string[] { "EASY", "NORMAL", "HARD", "INSANE" };
	/// <summary>
	/// The current arrays are replaced by the save's story bosses and maps in LoadAll, so these
	/// initial values only hold until Awake.
	/// </summary>
	public static string[] currentHeroIds = new string[] { "Goku", "Hulk", "Ironman", "Frieza", "Green Arrow" }, baseHeroIds = new string[] { "Goku", "Hulk", "Ironman", "Frieza", "Green Arrow" }, firstTimeHeroIds = new string[] { "Frieza", "Hulk", "Ironman", "Green Arrow", "Goku" };
	public static string[] currentMapIds = new string[] { "Map1", "Map2", "Map3", "Map4", "Map5" }, baseMapIds = new string[] { "Map1", "Map2", "Map3", "Map4", "Map5" };

	/// <summary>
	/// Stored in PlayerPrefs with a default of 0 and saved on every set.
	/// </summary>
	public static int PlayThrough { get {
			if (!PlayerPrefs.HasKey("PlayThrough")) {
				PlayerPrefs.SetInt("PlayThrough", 0);
				PlayerPrefs.Save();
			}
			return PlayerPrefs.GetInt("PlayThrough");
		}
		set {
			PlayerPrefs.SetInt("PlayThrough", value);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Maps each achievement's config "id" to its JSON key. BuildAchievements rebuilds it, and Add
	/// throws if two achievements share an id.
	/// </summary>
	public static Dictionary<string, string> achievementsKeys;
	/// <summary>
	/// Loading here means other components can read the static data from their Start.
	/// </summary>
	void Awake() {
		instance = this;
		LoadAll();
	}

	// Use this for initialization
	void Start() {
		StartCoroutine(CountTimePlayed());
	}

	// Update is called once per frame
	void Update() {

	}

	/// <summary>
	/// Reruns every 60 seconds by starting a fresh copy of itself. The total is the saved
	/// timePlayed plus Time.time, and the saved value only grows on quit, so a session is not
	/// counted twice. Each achievement gets a percent of its threshold in seconds.
	/// </summary>
	IEnumerator CountTimePlayed() {
		yield return new WaitForSeconds(60);
		timePlayed = DATA_GAMESAVE["timePlayed"].ToFloat() + Time.time;
		// With 1200 seconds as the target, 600 seconds played reports 50.
		SingletonGame<GPSManager>.Instance.SetProgressAchievement(Achievement.achievementGamer, Mathf.RoundToInt(100 * (timePlayed / 1200)));
		SingletonGame<GPSManager>.Instance.SetProgressAchievement(Achievement.achievementHardcoreGamer, Mathf.RoundToInt(100 * (timePlayed / 60000)));
		StartCoroutine(CountTimePlayed());
	}

	/// <summary>
	/// Loads claims from PlayerPrefs, treating a missing or empty string as an empty object. It
	/// then tags every config achievement with its key, a label and unlocked and revealed flags
	/// reset to false, saves the claims, and passes the GPSManager sync result to callback.
	/// </summary>
	public void BuildAchievements(Action<bool> callback) {
		achievementsKeys = new Dictionary<string, string>();

		if (PlayerPrefs.HasKey("AchievementClaims")) {
			string AchievementClaimsStr = PlayerPrefs.GetString("AchievementClaims");
			if (string.IsNullOrEmpty(AchievementClaimsStr)) {
				AchievementClaims = new JsonData();
			} else AchievementClaims = JsonMapper.ToObject(AchievementClaimsStr);
		} else AchievementClaims = new JsonData();

		for (int i = 0; i < CONFIG_ACHIEVEMENTS.Count; i++) {
			string idAchievement = CONFIG_ACHIEVEMENTS[i]["id"].ToString();
			string achievementKey = CONFIG_ACHIEVEMENTS.GetKeyByIndex(i);
			// The label is the key with "achievement" removed, passed through
			// ToUpperFirstLetterWithSpaces.
			CONFIG_ACHIEVEMENTS[i]["key"] = achievementKey;
			achievementsKeys.Add(idAchievement, achievementKey);
			CONFIG_ACHIEVEMENTS[i]["label"] = achievementKey.Replace("achievement", string.Empty).ToUpperFirstLetterWithSpaces();
			CONFIG_ACHIEVEMENTS[i]["isUnlocked"] = false;
			CONFIG_ACHIEVEMENTS[i]["isRevealed"] = false;
			// Only ids without a claim get false, so earlier claims survive each rebuild.
			if (!AchievementClaims.ContainsKey(idAchievement)) AchievementClaims[idAchievement] = false;
		}
		SaveAchievementClaims();

		SingletonGame<GPSManager>.Instance.SyncAchievements(success => {
			callback(success);
		});
	}

	public static void SaveAchievementClaims() {
		SaveData("AchievementClaims", AchievementClaims);
	}

	/// <summary>
	/// The order matters. CONFIG_Game must exist before CONFIG_Tutorials, CONFIG_SKILLS before
	/// LoadSkillData, DATA_GAMESAVE before the story arrays and ApplySettings, and CONFIG_AI before
	/// the level values.
	/// </summary>
	public void LoadAll() {
		CONFIG_ACHIEVEMENTS = LoadConfig("Achievements");
		CONFIG_Equips = LoadConfig("Equips");
		CONFIG_Game = LoadConfig("Game");
		CONFIG_Tutorials = CONFIG_Game["tutorial"];
		CONFIG_Maps = LoadConfig("Maps");
		CONFIG_Upgrades = LoadConfig("Upgrades");
		CONFIG_IAP = LoadConfig("IAP");
		CONFIG_AI = LoadConfig("AI");
		CONFIG_CHARACTERS = LoadConfig("Characters");
		CONFIG_SKILLS = LoadConfig("Skills");
		DATA_GAMESAVE = LoadData("GameSave");
		LoadSkillData();
		currentHeroIds = DATA_GAMESAVE["story"]["bosses"].ToArrayString();
		currentMapIds = DATA_GAMESAVE["story"]["maps"].ToArrayString();
		level_healthMultAdd = CONFIG_AI["StoryLevel"]["healthMultAdd"].ToFloat();
		level_manaMultAdd = CONFIG_AI["StoryLevel"]["manaMultAdd"].ToFloat();
		level_damageMultAdd = CONFIG_AI["StoryLevel"]["damageMultAdd"].ToFloat();
		ApplySettings();
	}

	/// <summary>
	/// 0 dB plays the group at full volume and -80 dB is the mixer's floor; AudioManager.instance
	/// must already exist.
	/// </summary>
	public static void SetBGM(bool isOn) {
		AudioManager.instance.mixerGroupBGM.audioMixer.SetFloat("BGM_Volume", isOn ? 0 : -80);
	}

	public static void SetSFX(bool isOn) {
		AudioManager.instance.mixerGroupSFX.audioMixer.SetFloat("SFX_Volume", isOn ? 0 : -80);
	}

	public static void RefreshAudio() {
		SetBGM(SETTING_BGM);
		SetSFX(SETTING_SFX);
	}

	/// <summary>
	/// An existing storyId is reused. If there is none but the save names a character, a new GUID
	/// is created and saved. Otherwise storyId keeps its current value. The frame cap is 35 when
	/// SETTING_Lockfps is set, else 60.
	/// </summary>
	public void ApplySettings() {
		if (DATA_GAMESAVE.ContainsKey("storyId")) storyId = DATA_GAMESAVE["storyId"].ToString();
		else if (!string.IsNullOrEmpty(DATA_GAMESAVE["character"].ToString())) {
			storyId = Guid.NewGuid().ToString();
			DATA_GAMESAVE["storyId"] = storyId;
			SaveGame();
		}
		Application.targetFrameRate = SETTING_Lockfps ? 35 : 60;
	}

	/// <summary>
	/// Keys each SkillData by its JSON key under "small", not by its id field.
	/// </summary>
	public static void LoadSkillData() {
		JsonData smallSkills = CONFIG_SKILLS["small"];
		CONFIG_SmallSkillData = new Dictionary<string, SkillData>();
		for (int i = 0; i < smallSkills.Count; i++) {
			CONFIG_SmallSkillData.Add(smallSkills.GetKeyByIndex(i), SkillData.FromJson(smallSkills[i]));
		}
	}

	/// <summary>
	/// A missing or empty save uses the config of the same name as the default and stores it at
	/// once. An existing save is parsed and then topped up with any keys the config gained.
	/// </summary>
	public static JsonData LoadData(string name) {
		string jstr = PlayerPrefs.GetString(name);
		if (string.IsNullOrEmpty(jstr)) {
			JsonData data = LoadConfig(name);
			SaveData(name, data);
			return data;
		} else {
			JsonData data = ValidateData(JsonMapper.ToObject(jstr), name);
			return data;
		}
	}

	public static JsonData ValidateData(JsonData data, string name) {
		return ValidateDataRecusive(data, LoadConfig(name));
	}

	/// <summary>
	/// Walks the reference keys. A missing key gets a clone of the reference value, and an existing
	/// object is merged recursively. Existing values that are not objects, and keys found only in
	/// the target, are kept. For example, saved {"gold":50} against {"gold":0,"upgrades":{"hp":0}}
	/// becomes {"gold":50,"upgrades":{"hp":0}}.
	/// </summary>
	public static JsonData ValidateDataRecusive(JsonData targetData, JsonData refData) {
		for (int i = 0; i < refData.Count; i++) {
			string key = refData.GetKeyByIndex(i);
			if (!targetData.ContainsKey(key)) {
				targetData[key] = refData[key].CloneData(false);
			} else if (targetData[key].IsObject) {
				targetData[key] = ValidateDataRecusive(targetData[key], refData[key]);
			}
		}
		return targetData;
	}

	public static void SaveData(string name, JsonData data) {
		PlayerPrefs.SetString(name, data.ToJson());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Reads the text asset Resources/Configs/&lt;name&gt;; ReadFile relies on the loaded asset's
	/// ToString returning its text.
	/// </summary>
	public static JsonData LoadConfig(string name) {
		return JsonMapper.ToObject(ReadFile("Configs/" + name));
	}

	public static string ReadFile(string path) {
		return Resources.Load(path).ToString();
	}

	public static void SaveGame() {
		SaveData("GameSave", DATA_GAMESAVE);
	}

	/// <summary>
	/// Rep never drops below zero: with rep at 10, AddRep(-25) stores 0. Passing save false lets
	/// callers batch several changes before one SaveGame.
	/// </summary>
	public static void AddRep(float amount, bool save = true) {
		float rep = DATA_GAMESAVE["rep"].ToFloat();
		rep += amount;
		if (rep < 0) rep = 0;
		DATA_GAMESAVE["rep"] = rep;
		if (GUIManager.instance != null) GUIManager.instance.RefreshRep();
		if (save) SaveGame();
	}

	/// <summary>
	/// Only positive amounts count toward the lifetime GoldGained, so spending never lowers it.
	/// Unlike rep, gold is not clamped.
	/// </summary>
	public static void AddGold(float amount, bool save = true) {
		if (amount > 0) AddGoldGained(amount);
		float gold = DATA_GAMESAVE["gold"].ToFloat();
		DATA_GAMESAVE["gold"] = gold + amount;
		if (GUIManager.instance != null) GUIManager.instance.RefreshGold();
		if (save) SaveGame();
	}
	/// <summary>
	/// Sums the first level entries of the upgrade's incr array; with incr [5,10,20] and level 2,
	/// the result is 15, and level 0 gives 0.
	/// </summary>
	public static float GetUpgradeAmount(string id, int level) {
		float stat = 0;
		for (int i = 0; i < level; i++) {
			float amtToAdd = CONFIG_Upgrades[id]["incr"][i].ToFloat();
			stat += amtToAdd;
		}
		return stat;
	}

	/// <summary>
	/// Uses the level stored for this upgrade in the save.
	/// </summary>
	public static float GetCurrentUpgradeAmount(string id) {
		return GetUpgradeAmount(id, DATA_GAMESAVE["upgrades"][id].ToInt());
	}

	/// <summary>
	/// Adds one copy of the emblem, or starts it at 1, while existing counts stop at
	/// maxEmblemQuantity. The shiny achievement is unlocked on every call, even at the cap. The
	/// collector and completionist checks only scan emblems already in the save's emblems object.
	/// </summary>
	public static void AddEmblem(string emblemId) {
		if (DATA_GAMESAVE["equipped"]["emblems"].ContainsKey(emblemId)) {
			int curNum = DATA_GAMESAVE["equipped"]["emblems"][emblemId].ToInt();
			if (curNum < maxEmblemQuantity) DATA_GAMESAVE["equipped"]["emblems"][emblemId] = curNum + 1;
			else Debug.Log("MAX EMBLEM REACHED, CANT TAKE MORE");
		} else DATA_GAMESAVE["equipped"]["emblems"][emblemId] = 1;
		SingletonGame<GPSManager>.Instance.UnLockAchievement(Achievement.achievementWoooShiny);

		bool hasAllOne = true, hasAllMax = true;
		for (int i = 0; i < DATA_GAMESAVE["equipped"]["emblems"].Count; i++) {
			int cnt = DATA_GAMESAVE["equipped"]["emblems"][i].ToInt();
			if (cnt <= 0) hasAllOne = false;
			if (cnt < maxEmblemQuantity) hasAllMax = false;
		}
		if (hasAllOne) SingletonGame<GPSManager>.Instance.UnLockAchievement(Achievement.achievementCollector);
		if (hasAllMax) SingletonGame<GPSManager>.Instance.UnLockAchievement(Achievement.achievementCompletionist);
	}

	public static float GetStoryScore() {
		float score = 0;
		for (int i = 0; i < DATA_GAMESAVE["story"]["score"].Count; i++) {
			score += DATA_GAMESAVE["story"]["score"][i].ToInt();
		}
		return score;
	}

	/// <summary>
	/// Starts at 100. Each upgrade adds its level times its first incr entry, not the per-level sum
	/// that GetUpgradeAmount uses. The equipped emblem adds each nonzero stat plus (copies-1) times
	/// emblemQuantityAddPercent, doubled for stat 0. Example: an upgrade at level 3 with incr[0]=5
	/// adds 15; emblem stats [4,0,2] with 3 copies add (4+4) and (2+2); the result is 127,
	/// truncated to int.
	/// </summary>
	public static int GetPowerRating() {
		float power = 100;
		for (int i = 0; i < DATA_GAMESAVE["upgrades"].Count; i++) {
			int level = DATA_GAMESAVE["upgrades"][i].ToInt();
			if (level == 0) continue;
			float amt = CONFIG_Upgrades[DATA_GAMESAVE["upgrades"].GetKeyByIndex(i)]["incr"][0].ToFloat();
			power += (amt * level);
		}
		string emblemId = DATA_GAMESAVE["equipped"]["emblem"].ToString();
		if (!string.IsNullOrEmpty(emblemId)) {
			for (int i = 0; i < CONFIG_Equips["emblem"][emblemId]["stats"].Count; i++) {
				float amt = CONFIG_Equips["emblem"][emblemId]["stats"][i].ToFloat();
				if (amt == 0) continue;
				power += (amt + ((DATA_GAMESAVE["equipped"]["emblems"][emblemId].ToInt() - 1) * emblemQuantityAddPercent * (i == 0 ? 2 : 1)));
			}
		}
		return (int)power;
	}

	/// <summary>
	/// Net worth is the lifetime gold gained, not the current gold.
	/// </summary>
	public static float GetNetWorth() {
		return GoldGained;
	}

	public static int GoldGained {
		get {
			if (!PlayerPrefs.HasKey("goldGained")) {
				PlayerPrefs.SetInt("goldGained", 0);
				PlayerPrefs.Save();
			}
			return PlayerPrefs.GetInt("goldGained");
		}
		set {
			PlayerPrefs.SetInt("goldGained", value);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// The fractional part of amount is dropped. Progress is a percent of 10k, 100k and 1M; for
	/// example, 20000 gained reports 200, 20 and 2.
	/// </summary>
	public static void AddGoldGained(float amount) {
		GoldGained += (int)amount;
		Debug.Log("ADDED GOLD GAINED: " + GoldGained);
		SingletonGame<GPSManager>.Instance.PutNetWorth();
		SingletonGame<GPSManager>.Instance.SetProgressAchievement(Achievement.achievementDealer, Mathf.RoundToInt(100 * (GoldGained / 10000f)));
		SingletonGame<GPSManager>.Instance.SetProgressAchievement(Achievement.achievementBroker, Mathf.RoundToInt(100 * (GoldGained / 100000f)));
		SingletonGame<GPSManager>.Instance.SetProgressAchievement(Achievement.achievementTycoon, Mathf.RoundToInt(100 * (GoldGained / 1000000f)));
	}

	/// <summary>
	/// This is the screen height relative to refScreenHeight.
	/// </summary>
	public static float sreenRate { get { return Screen.height / refScreenHeight; } }

	/// <summary>
	/// Adds this session's Time.time to the saved total and writes the save, which is the only
	/// place timePlayed is persisted.
	/// </summary>
	void OnApplicationQuit() {
		DATA_GAMESAVE["timePlayed"] = DATA_GAMESAVE["timePlayed"].ToFloat() + Time.time;
		SaveGame();
	}
}

/// <summary>
/// JsonMapper fills these fields by matching JSON member names.
/// </summary>
public class CharacterData {
	public string id;
	public string name;
	public float health;
	public float mana;
	public float damage;
	public float moveSpeed;
	public float focusManaPerSec;
	public float genManaPerSec;
	public float genUltiPerSec;
	public float maxUlti;
	public string smallSkill;
	public string ultiSkill;

	public static CharacterData FromJson(string jstr) {
		return LitJson.JsonMapper.ToObject<CharacterData>(jstr);
	}
}
public class SkillData {
	public string id;
	public float damage;
	public float multPerSec;
	public float maxMult;
	public float mana;
	public float moveSpeed;
	public float castTime;
	public bool trackable;
	public bool useProjectileAsCore;
	public float fireFinishingTime;
	public float trackingSpeed;
	public float trackingLossPerMult;
	public bool isInstant;
	public float rayHeight;
	public float spread;
	public float spreadPerMult;
	public float safeCastOffset;
	public float cooldown;
	public bool waitForFireEvent;
	public Color accentColor;
	public bool isFireFinishingTimeMult;
	public string type;


	/// <summary>
	/// Reads every field by name. accentColor is parsed from an HTML colour string only when the
	/// key exists, and otherwise keeps its default.
	/// </summary>
	public static SkillData FromJson(JsonData jdata) {
		SkillData sd = new SkillData();
		sd.id = jdata["id"].ToString();
		sd.damage = jdata["damage"].ToFloat();
		sd.multPerSec = jdata["multPerSec"].ToFloat();
		sd.maxMult = jdata["maxMult"].ToFloat();
		sd.mana = jdata["mana"].ToFloat();
		sd.moveSpeed = jdata["moveSpeed"].ToFloat();
		sd.castTime = jdata["castTime"].ToFloat();
		sd.trackable = jdata["trackable"].ToBool();
		sd.useProjectileAsCore = jdata["useProjectileAsCore"].ToBool();
		sd.fireFinishingTime = jdata["fireFinishingTime"].ToFloat();
		sd.trackingSpeed = jdata["trackingSpeed"].ToFloat();
		sd.trackingLossPerMult = jdata["trackingLossPerMult"].ToFloat();
		sd.isInstant = jdata["isInstant"].ToBool();
		sd.rayHeight = jdata["rayHeight"].ToFloat();
		sd.spread = jdata["spread"].ToFloat();
		sd.spreadPerMult = jdata["spreadPerMult"].ToFloat();
		sd.safeCastOffset = jdata["safeCastOffset"].ToFloat();
		sd.cooldown = jdata["cooldown"].ToFloat();
		if (jdata.ContainsKey("accentColor")) ColorUtility.TryParseHtmlString(jdata["accentColor"].ToString(), out sd.accentColor);
		sd.type = jdata["type"].ToString();
		sd.waitForFireEvent = jdata["waitForFireEvent"].ToBool();
		sd.isFireFinishingTimeMult = jdata["isFireFinishingTimeMult"].ToBool();
		return sd;
	}
}
