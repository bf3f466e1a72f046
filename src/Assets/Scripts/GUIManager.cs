/*
 * Runs the main menu scene. It sizes and zooms the camera onto canvas rectangles, opens a gate
 * animation on entry, and routes the start button according to which form is open. It also writes
 * new story runs into the save data. Starting a match sets GameManager statics, plays start
 * tweens, then loads scene 2 with activation held until the logo loader fills and the emblem tween
 * ends. Shared state includes the static instance, formStack with lastFormName, and the static
 * isReturningFromIngame flag that Start reads.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GooglePlayGames;

public class GUIManager : BaseGameObject {

    /// <summary>
    /// Static, so it outlives the scene. AddToFormStack and RemoveFromFormStack set it to the top
    /// form's name, and Start reopens FormStory or FormStats from it after returning from play.
    /// </summary>
    public static string lastFormName;
    public Text txtVersion;
    public GameObject topButtonsGrp;
    public FormAchievement formAchievement;
    public Text[] txtPowerRating;
    public Transform listEnemy;
    public Color colorEquipped;
    public Color colorEquipUnavailable;
    public ButtonGift btnGift;
    public PopUpGift popUpGift;
    public FormGift formGift;
    public TweenAlpha twnAlpha_titleGlow;
    public Sprite spriteBtnSelect;
    public Sprite spriteBtnFight;
    public Text txtRep;
    public TweenPosition twnPos_btnRep;
    public FormSelectHero formSelectHero;
    public DialogBox dialogBox;
    public AudioClip acFlyIn;
    public PopUpMisc popUpMisc;
    public PopUpEquip popUpEquip;

    /// <summary>
    /// The one gold label that animates through TweenNumber; RefreshGold writes every other label
    /// in txtGolds directly.
    /// </summary>
    private Text _txtGold;
    public Text[] txtGolds;
    public bool isBtnGoldShown = true;
    public TweenPosition twnButtonBack;
    public TweenAlpha[] twnChangeChar;
    public TweenPosition[] twnVS;
    public TweenAlpha twnAlpha_btnStartAdd, twnAlpha_btnStartRing;
    public TweenScale twnScale_btnStartRing;
    public Sprite spriteBtnStart, spriteBtnNext;
    public FormStory formStory;
    public FormVersus formVersus;
    public FormPlayMode formPlayMode;
    public Transform mainContainer;
    public PopUpUpgrade popUpUpgrade;
    public PopUpGold popUpGold;
    public TweenPosition twnPos_formStats, twnPos_formEquip, twnPos_btnGold;
    public GameObject blocker;
    /// <summary>
    /// Not assigned in the inspector: Awake adds it at runtime on the close-gate object.
    /// </summary>
    TweenPosition twnPos_OpenGate;
    public TweenPosition twnPos_CloseGate;
    /// <summary>
    /// Static flag that Start reads and then clears, so the last form is reopened only once per
    /// return.
    /// </summary>
    public static bool isReturningFromIngame;
    public ParticleSystem[] particles_closeGateSmoke;
    public TweenImageFill twnImgFill_logoLoader;
    public Image logoLoader;
    public TweenAlpha twnAlpha_emblem;
    public UITweener[] collapseAllTweens, startGameTweens;
    public ParticleSystem[] startGameDisableParticles;
    /// <summary>
    /// Seconds OpenGate waits after resetting the gate before the open tween plays.
    /// </summary>
    private float delayBeforeOpenGate = 0.7f;

    /// <summary>
    /// Open forms in order, with the top form last. When it is empty, Escape asks to exit, OpenGate
    /// enables the start button, and OnFinishedOpenGate restarts particles.
    /// </summary>
    public List<FormBase> formStack;
    public static GUIManager instance;

    /// <summary>
    /// Setting this runs RefreshGold, so the newly chosen label tweens from the number it shows to
    /// the saved gold.
    /// </summary>
    public Text txtGold
    {
        get
        {
            return _txtGold;
        }
        set
        {
            _txtGold = value;
            RefreshGold();
        }
    }

    /// <summary>
    /// Orthographic size per canvas unit of height, set once in Awake. For example, 540 / 1080
    /// gives 0.5, and ZoomTo multiplies a rect height by it.
    /// </summary>
    public static float ortSizeOnHeight;
    public Camera mainCamera;
    public Canvas mainCanvas;
    public RectTransform mainRectT;
    public TweenOrthoSize twnOrtSize;
    public TweenPosition twnPos_camera;
    public RectTransform focusedRect;
    public FormSettings formSettings;
    public FormStats formStats;
    public FormEquip formEquip;
    public FormGold formGold;
    public FormMap formMap;

    /// <summary>
    /// Width over height in pixels; for example, 1920x1080 gives about 1.778.
    /// </summary>
    public float camRatio
    {
        get
        {
            return (float)mainCamera.pixelWidth / (float)mainCamera.pixelHeight;
        }
    }
    /// <summary>
    /// Starts at 0, so the first Update always resizes the canvas.
    /// </summary>
    float lastCamRatio;
    public static bool isNewStory;

    /// <summary>
    /// Writes the same rating to every label in txtPowerRating.
    /// </summary>
    public void UpdatePowerRating()
    {
        int powerRating = ConfigManager.GetPowerRating();
        for (int i = 0; i < txtPowerRating.Length; i++)
        {
            txtPowerRating[i].text = powerRating.ToString();
        }
    }

    public void SetRez()
    {
        // Fixed 1280x720 in windowed mode (the false argument).
        Screen.SetResolution(1280, 720, false);
    }

    protected override void Awake()
    {
        // Set before anything else so that other objects reading GUIManager.instance find this
        // object.
        instance = this;
        // Resets time scale so WaitForSeconds delays and scaled tweens run at normal speed
        // whatever value it had before.
        Time.timeScale = 1;
        if (mainCanvas == null)
        {
            mainCanvas = UnityEngine.Object.FindObjectOfType<Canvas>();
        }

        focusedRect = mainRectT;
        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }
        // The camera starts at full size; RefreshCanvasSize later changes only the canvas width,
        // so the ratio computed next stays valid.
        mainCamera.orthographicSize = maxOrtSize;
        ortSizeOnHeight = maxOrtSize / mainRectT.sizeDelta.y;

        twnOrtSize = mainCamera.GetComponent<TweenOrthoSize>();
        twnPos_camera = mainCamera.GetComponent<TweenPosition>();

        formStack = new List<FormBase>();

        // Moves the gate from y 794 to 2500 in 0.4 s with ease-in-out. It stays disabled until
        // OpenGate plays it, and on finishing it calls OnFinishedOpenGate.
        twnPos_OpenGate = twnPos_CloseGate.gameObject.AddComponent<TweenPosition>();
        twnPos_OpenGate.from = new Vector3(0, 794, 0);
        twnPos_OpenGate.to = new Vector3(0, 2500, 0);
        twnPos_OpenGate.duration = 0.4f;
        twnPos_OpenGate.animationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        twnPos_OpenGate.enabled = false;
        twnPos_OpenGate.AddOnFinished(OnFinishedOpenGate);

        GameManager.forceNoEmblem = false;

        base.Awake();
    }

    /// <summary>
    /// Static initializer, so it is already 540 when Awake uses it.
    /// </summary>
    public static float maxOrtSize = 540;

    /// <summary>
    /// Passing true includes inactive children, so controls hidden at call time also get sounds.
    /// Calling this twice on the same parent adds each listener twice.
    /// </summary>
    public static void AttachUIAudio(GameObject targetParent)
    {
        var btns = targetParent.GetComponentsInChildren<Button>(true);
        for (int i = 0; i < btns.Length; i++)
        {
            btns[i].onClick.AddListener(AudioManager.instance.OnButtonClick);
        }

        var toggles = targetParent.GetComponentsInChildren<Toggle>(true);
        for (int i = 0; i < toggles.Length; i++)
        {
            toggles[i].onValueChanged.AddListener(AudioManager.instance.OnToggleClick);
        }
    }

    protected override void Start()
    {
        // Runs before base.Start so every button and toggle on the canvas has sounds before forms
        // are used.
        AttachUIAudio(mainCanvas.gameObject);

        base.Start();
        GameManager.mapId = null;
        txtVersion.text = "v" + Application.version;

        // The gate opens on every entry to the scene; ZoomTo calls made meanwhile wait for it.
        StartCoroutine(OpenGate());

        if (isReturningFromIngame)
        {
            isReturningFromIngame = false;
            if (lastFormName != null)
            {
                switch (lastFormName)
                {
                    case "FormStory":
                        formStory.Open();
                        break;
                    case "FormStats":
                        formStats.Open();
                        break;
                }
            }
        }

        // An empty saved character means no hero has been picked. In that case the first two base
        // heroes are shown and hero selection opens; otherwise the boss is the story hero at the
        // saved stage index.
        string heroId = ConfigManager.DATA_GAMESAVE["character"].ToString();
        string bossId = null;

        if (heroId == null || heroId.Length == 0)
        {
            heroId = ConfigManager.baseHeroIds[0];
            bossId = ConfigManager.baseHeroIds[1];
            isNewStory = true;
            formSelectHero.Open();
        }
        else
        {
            // InitNewStory sets stage to the last index of currentHeroIds, so this index points
            // into that array.
            bossId = ConfigManager.currentHeroIds[ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt()];
            isNewStory = false;
        }

        // Full-size avatars are loaded from Resources by hero id, and SetNativeSize resizes each
        // Image to its sprite.
        twnChangeChar[0].GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/" + heroId);
        twnChangeChar[0].GetComponent<Image>().SetNativeSize();

        twnChangeChar[1].GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/" + bossId);
        twnChangeChar[1].GetComponent<Image>().SetNativeSize();

        StartCoroutine(DelayFlyIn());

        // Assigned through the field, not the property, so RefreshGold runs once here instead of
        // twice.
        _txtGold = txtGolds[0];

        RefreshGold();
        RefreshRep();
        UpdatePowerRating();
    }

    IEnumerator DelayFlyIn()
    {
        // Waits half a second, then plays the fly-in clip twice; the second call passes an extra
        // 0.3f.
        yield return new WaitForSeconds(0.5f);
        AudioManager.instance.Play(acFlyIn, false, Vector3.zero, 0.7f);
        AudioManager.instance.Play(acFlyIn, false, Vector3.zero, 0.7f, 0.3f);
    }

    /// <summary>
    /// Fits targetRect on screen. If the rect is wider than the screen, the height needed is its
    /// width over camRatio. Example: a 1600x600 rect at ratio 1.778 has rectRatio 2.67, so
    /// maxHeight = 900, and with ortSizeOnHeight 0.5 the size is 450. The tweens are only prepared
    /// here; ApplyZoomTo plays them.
    /// </summary>
    public void ZoomTo(RectTransform targetRect, float time = 0.2f)
    {
        float rectRatio = targetRect.sizeDelta.x / targetRect.sizeDelta.y;
        float orthoSize = 0;
        float maxHeight = targetRect.sizeDelta.y;

        if (rectRatio > camRatio)
        {
            maxHeight = targetRect.sizeDelta.x / camRatio;
        }
        orthoSize = ortSizeOnHeight * maxHeight;

        twnOrtSize.from = mainCamera.orthographicSize;
        twnOrtSize.to = orthoSize;
        twnOrtSize.duration = time;
        twnOrtSize.ResetToBeginning();
        twnOrtSize.enabled = false;

        Vector3 targetPos = targetRect.transform.position;

        float halfWidth = maxHeight * camRatio / 2;
        // Keeps the camera's half view width inside the main canvas, scaled by the container
        // scale, so no area past the canvas edge shows.
        targetPos.x = Mathf.Clamp(targetPos.x, (-mainRectT.sizeDelta.x / 2 + halfWidth) * mainContainer.localScale.y, (mainRectT.sizeDelta.x / 2 - halfWidth) * mainContainer.localScale.y);
        targetPos.z = -900;

        twnPos_camera.from = mainCamera.transform.position;
        twnPos_camera.to = targetPos;
        twnPos_camera.duration = time;
        twnPos_camera.ResetToBeginning();
        twnPos_camera.enabled = false;

        StartCoroutine(ApplyZoomTo(targetRect));
    }

    /// <summary>
    /// Polls every 0.01 s until the gate finishes so the zoom never overlaps it. focusedRect
    /// changes only once playback starts.
    /// </summary>
    IEnumerator ApplyZoomTo(RectTransform targetRect)
    {
        while (isOpeningGate)
        {
            yield return new WaitForSeconds(0.01f);
        }
        twnOrtSize.PlayForward();
        twnPos_camera.PlayForward();
        focusedRect = targetRect;
    }

    /// <summary>
    /// Keeps the height and sets width = height × camRatio; for example, 1080 at 4:3 gives 1440.
    /// </summary>
    public void RefreshCanvasSize()
    {
        mainRectT.sizeDelta = new Vector2(mainRectT.sizeDelta.y * camRatio, mainRectT.sizeDelta.y);
    }



    /// <summary>
    /// Fill units per second, so a full bar takes at least 0.5 s.
    /// </summary>
    float maxLoadSpeed = 2;
    protected override void Update()
    {
        float camRatio = this.camRatio;
        if (lastCamRatio != camRatio)
        {
            RefreshCanvasSize();
            lastCamRatio = camRatio;
        }

        // Runs only while a scene load is pending and the emblem has not started. Unity holds
        // progress near 0.9 while activation is off, so 0.89 and above counts as done. The bar
        // grows at a fixed speed up to the progress value, and at 1 the emblem fades in once.
        if (async != null && !isShowingEmblem)
        {
            float p = async.progress;
            if (async.progress >= .89f)
            {
                p = 1;
            }

            if (p > logoLoader.fillAmount)
            {
                logoLoader.fillAmount += RealTime.deltaTime * maxLoadSpeed;
            }

            if (logoLoader.fillAmount >= 1)
            {
                twnAlpha_emblem.PlayForward();
                isShowingEmblem = true;
            }
        }

        base.Update();
    }

    bool isShowingEmblem;

    /// <summary>
    /// The only place activation is allowed; without this call the loaded scene never takes over.
    /// </summary>
    public void OnShowEmblemComplete()
    {
        if (async != null)
        {
            async.allowSceneActivation = true;
        }
    }

    public void OnCloseGateComplete()
    {
        foreach (var item in particles_closeGateSmoke)
        {
            item.Play(true);
        }
    }

    public override bool ProcessKey(KeyCode key)
    {
        // Escape with no form open asks to exit; every other case goes to the base handler.
        if (key == KeyCode.Escape && formStack.Count <= 0)
        {
            ConfirmExit();
            return true;
        }
        return base.ProcessKey(key);
    }

    public void ConfirmExit()
    {
        popUpMisc.ShowPopUp("EXIT GAME", "Do you want to exit the game?", OnExitConfirm, true);
    }

    public void OnExitConfirm(bool answer)
    {
        if (answer)
        {
            Exit();
        }
    }

    public void Exit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Shown maps to the reverse tween and hidden to forward; ShowBtnRep uses the opposite mapping.
    /// </summary>
    public void ShowBtnGold(bool isShown = true)
    {
        isBtnGoldShown = isShown;
        if (isShown)
        {
            twnPos_btnGold.PlayReverse();
        }
        else
        {
            twnPos_btnGold.PlayForward();
        }
    }

    public bool isBtnRepShown = false;

    public void ShowBtnRep(bool isShown = true)
    {
        isBtnRepShown = isShown;
        if (isShown)
        {
            twnPos_btnRep.PlayForward();
        }
        else
        {
            twnPos_btnRep.PlayReverse();
        }
    }

    /// <summary>
    /// The "Training" map id is what OnCollapsedAll checks once the collapse tweens end.
    /// </summary>
    public void OnClickTraining()
    {
        GameManager.mapId = "Training";
        CollapseAll();
    }

    /// <summary>
    /// Which form is open decides the action. Hero select tab 0 shows the intro, and tab 1 asks for
    /// confirmation. Versus starts a random-map match. Story tab 0 shows the intro, tab 2 starts a
    /// new story, and tab 1 starts a fight. With no form open, play mode opens.
    /// </summary>
    public void OnClickStart()
    {
        PlayBtnStartRing();

        if (formSelectHero.isOpened)
        {
            if (formSelectHero.selectedTabIndex == 0)
            {
                if (formSelectHero.selectedPlayerHeroIndex >= 0)
                {
                    formSelectHero.ShowHeroIntro();
                }
            }
            else if (formSelectHero.selectedTabIndex == 1)
            {
                if (formSelectHero.selectedPlayerHeroIndex >= 0)
                {
                    string message = "You won't be able to re-pick another hero till you choose to <color=yellow>reset</color> game data. Do you want to proceed?";
                    ShowPopUp("SELECT HERO: " + ConfigManager.CONFIG_CHARACTERS[formSelectHero.selectedPlayerHeroIndex]["name"].ToString().ToUpper(), message, OnConfirmHero);
                }
            }
        }
        else if (formVersus.isOpened)
        {
            // Integer Random.Range(-1, 2) yields -1, 0 or 1. Example: max 10 and stage 4 gives 6,
            // then 5, 6 or 7, clamped to 0..max.
            GameManager.stageLevel = ConfigManager.maxStageLevel - ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt();
            Debug.Log("stageLevel before randomize: " + GameManager.stageLevel);
            GameManager.stageLevel = Mathf.Clamp(GameManager.stageLevel + UnityEngine.Random.Range(-1, 2), 0f, ConfigManager.maxStageLevel);

            Debug.Log("> stageLevel after randomize: " + GameManager.stageLevel);

            // The integer Range upper bound is exclusive, so any index in baseMapIds can be drawn.
            string mapId = ConfigManager.baseMapIds[UnityEngine.Random.Range(0, ConfigManager.baseMapIds.Length)];
            StartGame(mapId, ConfigManager.DATA_GAMESAVE["character"].ToString(), ConfigManager.baseHeroIds[formVersus.currentHeroIndex], false);
        }
        else if (formStory.isOpened)
        {
            if (formStory.selectedTabIndex == 0)
            {
                if (formStory.selectedPlayerHeroIndex >= 0)
                {
                    formStory.ShowHeroIntro();
                }
            }
            else if (formStory.selectedTabIndex == 2)
            {
                if (formStory.selectedPlayerHeroIndex >= 0)
                {
                    InitNewStory(ConfigManager.baseHeroIds[formStory.selectedPlayerHeroIndex]);
                    // Switches to the fight tab after the new story is created.
                    formStory.selectedTabIndex = 1;
                }
            }
            else
                if (formStory.selectedTabIndex == 1 && formStory.selectedEnemy >= ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt())
            {
                // Example: 8 heroes and selectedEnemy 7 give stageLevel 0, while selectedEnemy 0
                // gives 7.
                GameManager.stageLevel = ConfigManager.currentHeroIds.Length - 1 - formStory.selectedEnemy;
                StartGame(ConfigManager.currentMapIds[formStory.selectedEnemy], ConfigManager.DATA_GAMESAVE["character"].ToString(), ConfigManager.currentHeroIds[formStory.selectedEnemy], true);
            }
        }
        else
        {
            GameManager.mapId = null;

            formPlayMode.Open();

        }
    }

    /// <summary>
    /// Declining returns hero selection to tab 0.
    /// </summary>
    void OnConfirmHero(bool answer)
    {
        if (answer)
        {
            InitNewStory(ConfigManager.baseHeroIds[formSelectHero.selectedPlayerHeroIndex]);
            formSelectHero.Close();
        }
        else
        {
            formSelectHero.selectedTabIndex = 0;
        }
    }

    /// <summary>
    /// Builds the run: heroes and maps from config indices, saved stage set to the last hero index,
    /// and the chosen character unlocked. It then saves, updates both avatars, saves again with a
    /// new story id, and reports the event.
    /// </summary>
    public void InitNewStory(string heroId)
    {
        isNewStory = false;

        #region Init Heroes
        List<string> tempIds = new List<string>();
            for (int i = 0; i < ConfigManager.CONFIG_Game["storyHeroes"].Count; i++)
            {
                tempIds.Add(ConfigManager.baseHeroIds[ConfigManager.CONFIG_Game["storyHeroes"][i].ToInt()]);
            }
        ConfigManager.currentHeroIds = tempIds.ToArray();
        // Replaced with a fresh JSON array so bosses from an earlier story do not remain.
        ConfigManager.DATA_GAMESAVE["story"]["bosses"] = LitJson.JsonMapper.ToObject("[]");
        for (int i = 0; i < ConfigManager.currentHeroIds.Length; i++)
        {
            ConfigManager.DATA_GAMESAVE["story"]["bosses"].Add(ConfigManager.currentHeroIds[i]);
        }
        #endregion

        #region Init Maps
        ConfigManager.currentMapIds = new string[ ConfigManager.CONFIG_Game["storyMaps"].Count];
        ConfigManager.DATA_GAMESAVE["story"]["maps"] = LitJson.JsonMapper.ToObject("[]");
        for (int i = 0; i < ConfigManager.CONFIG_Game["storyMaps"].Count; i++)
        {
            // Config indices are zero-based while names start at 1; for example, 0 becomes "Map1".
            ConfigManager.currentMapIds[i] = "Map" + (ConfigManager.CONFIG_Game["storyMaps"][i].ToInt() + 1);
            ConfigManager.DATA_GAMESAVE["story"]["maps"].Add(ConfigManager.currentMapIds[i]);
        }
        #endregion

        // Matches Start, which reads the boss at this index.
        ConfigManager.DATA_GAMESAVE["story"]["stage"] = ConfigManager.currentHeroIds.Length - 1;
        ConfigManager.DATA_GAMESAVE["character"] = heroId;

        ConfigManager.DATA_GAMESAVE["bosses"][heroId]["unlocked"] = true;

        ConfigManager.SaveGame();

        twnChangeChar[0].GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/" + heroId);
        twnChangeChar[0].GetComponent<Image>().SetNativeSize();

        twnChangeChar[1].GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/" + ConfigManager.currentHeroIds[ConfigManager.currentHeroIds.Length - 1]);
        twnChangeChar[1].GetComponent<Image>().SetNativeSize();

        ConfigManager.storyId = Guid.NewGuid().ToString();
        ConfigManager.DATA_GAMESAVE["storyId"] = ConfigManager.storyId;
        ConfigManager.SaveGame();
        Singleton<GoogleAnalyticManager>.Instance.ReportEvent(EventCategory.NewStory,
            "char: "+ heroId + "; gold: "+ ConfigManager.DATA_GAMESAVE["gold"].ToInt() + "; rep: "+ ConfigManager.DATA_GAMESAVE["rep"].ToInt() + "; playThrough: "+ ConfigManager.PlayThrough);
        // Incremented after the report, so the event carries the count before this story.
        ConfigManager.PlayThrough++;
    }

    /// <summary>
    /// Guarded by isAllCollapsed, so a repeat call does nothing. It reverses the collapse tweens
    /// and shows gold again, but settings stay closed.
    /// </summary>
    public void ExpandAll()
    {
        if (!isAllCollapsed)
        {
            return;
        }
        isAllCollapsed = false;
        foreach (var item in collapseAllTweens)
        {
            item.PlayReverse();
        }

        if (!isBtnGoldShown)
        {
            ShowBtnGold();
        }

        foreach (var item in startGameDisableParticles)
        {
            item.Play(true);
        }
    }

    /// <summary>
    /// Only the first call acts. It closes settings, hides gold, and stops and clears the particles
    /// so none stay on screen.
    /// </summary>
    public void CollapseAll()
    {
        if (isAllCollapsed)
        {
            return;
        }

        isAllCollapsed = true;
        foreach (var item in collapseAllTweens)
        {
            item.PlayForward();
        }

        if (formSettings.isOpened)
        {
            formSettings.Close();
        }

        if (isBtnGoldShown)
        {
            ShowBtnGold(false);
        }

        foreach (var item in startGameDisableParticles)
        {
            item.Stop(true);
            item.Clear(true);
        }
    }

    /// <summary>
    /// Starts Training only when mapId is "Training" and the first collapse tween's object is off x
    /// = 0.
    /// </summary>
    public void OnCollapsedAll()
    {
        if (GameManager.mapId == "Training")
        {
            if (collapseAllTweens[0].transform.localPosition.x != 0)
            {
                GameManager.stageLevel = 0;
                StartGame("Training", null, null);
            }
        }
    }

    public bool isAllCollapsed = false;

    /// <summary>
    /// Sets the GameManager statics for the next scene, shows the blocker, plays the start tweens
    /// and hides Back. Scene loading begins in OnAnimStartComplete.
    /// </summary>
    public void StartGame(string mapId, string char0Id = null, string char1Id = null, bool isStory = false)
    {
        DisableStartButton();

        GameManager.isTutorial = false;
        GameManager.isStory = isStory;
        GameManager.versusGameIndex = 1;
        GameManager.mapId = mapId;
        GameManager.char0Id = char0Id;
        GameManager.char1Id = char1Id;
        blocker.SetActive(true);
        if (formSettings.isOpened)
        {
            formSettings.Close();
        }
        foreach (var item in startGameTweens)
        {
            item.PlayForward();
        }
        ShowButtonBack(false);
    }

    UnityEngine.AsyncOperation async = null; // When assigned, load is in progress.

    public void OnAnimStartComplete()
    {
        // Builds index 2 while smoke plays; activation waits on Update and OnShowEmblemComplete.
        StartCoroutine(LoadGame(2));
        OnCloseGateComplete();
    }

    IEnumerator LoadGame(int index)
    {
        async = SceneManager.LoadSceneAsync(index, LoadSceneMode.Single);
        // Activation is held so the loader and emblem can finish first; Update reads async from
        // here.
        async.allowSceneActivation = false;

        yield return async;
    }

    public void ReloadScene()
    {
        // Loads scene index 1 synchronously.
        SceneManager.LoadScene(1);
    }

    public void BackToMainScreen()
    {
        // Undoes a form's zoom and hides, then restores main-screen controls. Setting txtGold to
        // the first label runs RefreshGold through the setter.
        ZoomTo(mainRectT, 0.2f);
        instance.ShowButtonBack(false);
        ShowChars(true);
        instance.imgBtnStartText.sprite = instance.spriteBtnStart;
        instance.ExpandAll();
        txtGold = txtGolds[0];
        EnableStartButton();
        ShowBtnRep(false);
        ShowButtonGift(true);
    }

    public void AddToFormStack(FormBase form)
    {
        // Removing first keeps each form in the list at most once and moves a reopened form to the
        // top.
        RemoveFromFormStack(form);
        formStack.Add(form);
        lastFormName = formStack[formStack.Count - 1].name;
    }

    /// <summary>
    /// Afterwards lastFormName names the new top form, or is null when no form is open.
    /// </summary>
    public void RemoveFromFormStack(FormBase form)
    {
        if (formStack.Contains(form))
        {
            formStack.Remove(form);
        }
        if (formStack.Count > 0)
        {
            lastFormName = formStack[formStack.Count - 1].name;
        }
        else
        {
            lastFormName = null;
        }
    }

    /// <summary>
    /// isOpeningGate holds pending zooms until OnFinishedOpenGate. If gold is flagged shown, its
    /// show tween is applied again. The start button enables only when no form is open.
    /// </summary>
    public IEnumerator OpenGate()
    {
        isOpeningGate = true;
        if (formSettings.isOpened)
        {
            formSettings.Close();
        }

        if (isBtnGoldShown)
        {
            ShowBtnGold();
        }

        twnPos_formStats.PlayReverse();
        twnPos_formEquip.PlayReverse();

        twnPos_CloseGate.enabled = false;
        twnPos_OpenGate.ResetToBeginning();
        yield return new WaitForSeconds(delayBeforeOpenGate);
        twnPos_OpenGate.PlayForward();
        isGateClosed = false;
        AudioManager.instance.OnOpenGate();

        if (formStack.Count <= 0)
        {
            EnableStartButton();
        }
    }

    public bool isOpeningGate;
    public bool isGateClosed;

    /// <summary>
    /// Clearing the flag releases any waiting ApplyZoomTo. Particles and the gift button return
    /// only on the main screen.
    /// </summary>
    public void OnFinishedOpenGate()
    {
        isOpeningGate = false;
        if (formStack.Count == 0)
        {
            foreach (var item in startGameDisableParticles)
            {
                item.Play(true);
            }

            btnGift.twnAlpha_btn.PlayForward();
        }
    }

    public void OnClickFormGold()
    {
        formGold.Open();
    }

    public void PlayBtnStartRing()
    {
        twnAlpha_btnStartRing.PlayFromStart();
        twnScale_btnStartRing.PlayFromStart();
        twnAlpha_btnStartAdd.PlayFromStart();
    }

    public void ShowButtonBack(bool isShown = true)
    {
        if (isShown)
        {
            twnButtonBack.PlayForward();
        }
        else
        {
            twnButtonBack.PlayReverse();
        }
    }

    public void OnClickButtonBack()
    {
        InputManager.instance.ProcessKey(KeyCode.Escape);
    }

    public void ShowChars(bool isShown)
    {
        if (isShown)
        {
            Utils.PlayTweens(twnChangeChar, false, true, false);
        }
        else
        {
            Utils.PlayTweens(twnChangeChar, false, false, false);
        }
    }

    public TweenAlpha twnAlpha_btnStart;
    public TweenColor twnColor_btnStartText;
    public Image imgBtnStartText;

    /// <summary>
    /// float.Parse throws on non-numeric text. When the value differs, the label tweens over 1 s;
    /// other labels show the floor, so 120.7 shows "120".
    /// </summary>
    public void RefreshGold()
    {
        float oriGold = float.Parse(txtGold.text);
        float newGold = ConfigManager.DATA_GAMESAVE["gold"].ToFloat();
        if (oriGold != newGold)
        {
            TweenNumber twn = txtGold.GetComponent<TweenNumber>();
            twn.from = oriGold;
            twn.to = newGold;
            twn.duration = 1;
            twn.PlayFromStart();
        }
        for (int i = 0; i < txtGolds.Length; i++)
        {
            if (txtGolds[i] != txtGold)
            {
                txtGolds[i].text = Mathf.FloorToInt(newGold).ToString();
            }
        }
    }

    public void RefreshRep()
    {
        // Rounds up, so 12.1 shows "13".
        txtRep.text = Mathf.CeilToInt(ConfigManager.DATA_GAMESAVE["rep"].ToFloat()).ToString();
    }

    /// <summary>
    /// Static shortcut through instance; it needs Awake to have run.
    /// </summary>
    public static void ShowPopUp(string title, string desc, Action<bool> callback)
    {
        instance.popUpMisc.ShowPopUp(title, desc, callback);
    }

    public Button btnStart;
    /// <summary>
    /// Fades the button in and makes it clickable; DisableStartButton reverses both.
    /// </summary>
    public void EnableStartButton()
    {
        twnAlpha_btnStart.PlayForward();
        twnColor_btnStartText.PlayForward();
        btnStart.interactable = true;
    }

    public void DisableStartButton()
    {
        twnAlpha_btnStart.PlayReverse();
        twnColor_btnStartText.PlayReverse();
        btnStart.interactable = false;
    }

    public PopUpVersus popupVersus;

    /// <summary>
    /// Opens Versus only when reputation reaches the cost, then closes play mode if it is open.
    /// </summary>
    public void OpenFormVersus()
    {
        if (ConfigManager.DATA_GAMESAVE["rep"].ToFloat() >= ConfigManager.versusRepCost)
        {
            formVersus.Open();

            if (formPlayMode.isOpened)
            {
                formPlayMode.Close();
            }
        }
        else
        {
            ShowPopUp("NOT ENOUGH REPUTATION", "You need <color=yellow>"+ ConfigManager.versusRepCost+"</color> reputation points to place the wager for a Versus match. You can earn RP by playing <color=yellow>Story Mode</color>.", null);
        }
    }

    public void OnClickBtnGift()
    {
        formGift.Open();
    }

    /// <summary>
    /// Hiding only fades the button; it stays active.
    /// </summary>
    public void ShowButtonGift(bool isShown)
    {
        if (isShown)
        {
            btnGift.gameObject.SetActive(true);
            btnGift.twnAlpha_btn.PlayForward();
        }
        else
        {
            btnGift.twnAlpha_btn.PlayReverse();
        }
    }

    public EventSystem eventSystem;
    /// <summary>
    /// Turns off both key input and the EventSystem, so UI clicks also stop.
    /// </summary>
    public void DisableKeys(bool isDisabled)
    {
        InputManager.isKeysEnabled = !isDisabled;
        eventSystem.enabled = !isDisabled;
    }

    /// <summary>
    /// Rebuilds one button per story hero, labelled Length − i, so with 8 heroes the first reads
    /// "8".
    /// </summary>
    public void InitStoryEnemyBtns()
    {
        GameObject enemyBtnObj = Resources.Load("Prefabs/GUI/StoryEnemyButton") as GameObject;
        NGUITools.DestroyChildren(listEnemy);
        formStory.buttons = new StoryBtnEnemy[ConfigManager.currentHeroIds.Length];
        for (int i = 0; i < ConfigManager.currentHeroIds.Length; i++)
        {
            StoryBtnEnemy eBtn = Instantiate(enemyBtnObj).GetComponent<StoryBtnEnemy>();
            eBtn.imgAvatar.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Square/" + ConfigManager.currentHeroIds[i]);
            eBtn.txtNumber.text = (ConfigManager.currentHeroIds.Length - i).ToString();
            eBtn.transform.SetParent(listEnemy);
            eBtn.transform.ZeroToParent(true, true, true);
            formStory.buttons[i] = eBtn;
            // A per-iteration copy, so each listener gets its own index instead of the loop's
            // final value.
            int tempI = i;
            eBtn.btn.onClick.AddListener(() => { formStory.OnClickButton(tempI); });
        }
    }

    public void OnClickInviteFB()
    {
        RenbeDor.BF.InviteFB();
    }

    public void OnClickAchievement()
    {
        formAchievement.Open();
    }

    public void OnClickLeaderboard()
    {
        // Opens the Google Play Games leaderboard screen.
        PlayGamesPlatform.Instance.ShowLeaderboardUI();
    }
}
