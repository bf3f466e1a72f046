/*
 * Runs the versus form, which picks an opponent by "rolling" through the base heroes. Open shows
 * the player's avatars and starts the roll. Update then runs two countdowns: a random total roll
 * time, and a short step delay that advances to the next hero without revealing it. When the total
 * time runs out, the current step is revealed and rolling stops; -1 marks either timer as idle.
 * Closing asks for confirmation, and the form only really closes when the player agrees, which
 * also deducts the reputation cost. Difficulty choices are saved at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FormVersus : FormBase
{
	public AudioClip acStartRolling;
	public AudioClip acFinishRolling;
	public AudioSource asStartRolling;
	
	public AvatarHighlight highlightPlayer;
	public TweenScale twnScale_vs;
	public TweenHeightU twnH_form;
	public TweenPosition twnPos_btnPlayer;
	public TweenPosition twnPos_btnEnemy;
	
	public TweenAlpha twnAlpha_char1add;
	public Image imgChar1;
	public Image imgChar1add;
	public Image imgChar0;
	
	/// <summary>
	/// Index into baseHeroIds of the opponent currently shown; RollHero advances from it.
	/// </summary>
	public int currentHeroIndex;
	
	public Toggle[] buttonDif;
	public Text[] difText;
	
	public int selectedDifLevel;
	
	public TweenAlpha twnAlpha_map;
	public CanvasGroup cgMap;
	public AvatarHighlight highlight;
	public ScrollSnapRect mapScroller;
	public TweenAlpha twnAlpha_text;
	
	public Image imgPlayer;
	public Image imgEnemy;
	public GameObject mapContainer;
	public GameObject heroContainer;
	public Button btnSelectMap;
	public Text txtDesc;
	public TweenAlpha twnAlpha_form;
	public GameObject selectPlayer;
	public GameObject selectEnemy;
	public Button[] buttons;
	public TweenScale[] twnScale_buttons;
	
	bool tmpForceClose;
	
	public int selectedMap;
	
	/// <summary>
	/// Each roll lasts a random time between 2.0 and 2.5 seconds.
	/// </summary>
	float minFixedRoll = 2.0f;
	float maxFixedRoll = 2.5f;
	/// <summary>
	/// -1 marks the roll timer as idle; any positive value means a roll is in progress.
	/// </summary>
	float currentFixedRoll = -1.0f;
	
	/// <summary>
	/// The step delay for each roll is set to minRollDelay.
	/// </summary>
	float minRollDelay = 0.03f;
	float maxRollDelay = 1.0f;
	
	float rollDelay = 0.05f;
	/// <summary>
	/// -1 stops the per-step advance in Update.
	/// </summary>
	float currentRollDelay = -1.0f;
	
	public void ShowChar1(int index, bool reveal)
	{
		currentHeroIndex = index;
		string id = ConfigManager.baseHeroIds[index];
		imgEnemy.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Square/" + id);
		imgEnemy.SetNativeSize();

		if (reveal)
		{
			RevealChar1(id);
		}
	}
	
	public void RevealChar1(string id)
	{
		Debug.Log("reveal char: " + id);
		imgChar1.gameObject.SetActive(true);
		imgChar1.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/" + id);
		imgChar1.SetNativeSize();

		imgChar1add.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/g/" + id);
		imgChar1add.SetNativeSize();
		twnAlpha_char1add.PlayFromStart();

		highlight.gameObject.SetActive(true);
		highlight.Play();
		highlightPlayer.Play();
		txtDesc.text = ConfigManager.CONFIG_CHARACTERS[id]["name"].ToString();
		GUIManager.instance.EnableStartButton();
		GUIManager.instance.DisableKeys(false);
		GUIManager.instance.ShowButtonBack(true);
		twnScale_vs.gameObject.SetActive(true);
		twnScale_vs.PlayFromStart();
		// Fades out the looping roll sound held in asStartRolling and plays the finish clip.
		AudioManager.instance.FadeOut(asStartRolling, 0.1f);
		AudioManager.instance.Play(acFinishRolling);
	}
	
	public void RollHero(bool reveal)
	{
		// Wraps around after the last hero. Example: with 5 heroes, index 4 goes to 0.
		int newIndex = currentHeroIndex < ConfigManager.baseHeroIds.Length - 1 ? currentHeroIndex + 1 : 0;
		ShowChar1(newIndex, reveal);
	}
	
	public void StartRollingHero()
	{
		currentFixedRoll = UnityEngine.Random.Range(minFixedRoll, maxFixedRoll);
		
		rollDelay = minRollDelay;
		
		currentRollDelay = rollDelay;
		
		imgChar1.gameObject.SetActive(false);
		highlight.gameObject.SetActive(false);
		txtDesc.text = "Searching...";
		GUIManager.instance.DisableStartButton();
		twnScale_vs.gameObject.SetActive(false);
		GUIManager.instance.DisableKeys(true);
		GUIManager.instance.ShowButtonBack(false);
		// Keeps the returned source so RevealChar1 can fade out this clip later.
		asStartRolling = AudioManager.instance.Play(acStartRolling);
	}
	
	protected override void Update()
	{
		base.Update();
		// Example: a roll of 2.2 s counts down each frame; on the first frame at or below zero it
		// sets -1, reveals the current step, and sets the step timer to -1 so the second block
		// does nothing further.
		if (currentFixedRoll > 0.0f)
		{
			currentFixedRoll -= Time.deltaTime;
		}
		else if (currentFixedRoll > -1.0f)
		{
			currentFixedRoll = -1.0f;
			RollHero(true);
			currentRollDelay = -1.0f;
		}
		
		// Until the reveal, the hero advances roughly every 0.03 s, and at most once per frame.
		if (currentRollDelay > 0.0f)
		{
			currentRollDelay -= Time.deltaTime;
		}
		else if (currentRollDelay > -1.0f)
		{
			currentRollDelay = rollDelay;
			RollHero(false);
		}
	}
	
	public void OnSetDif(int difLevel)
	{
		selectedDifLevel = difLevel;
		for (int i = 0; i < difText.Length; i ++)
		{
			// The chosen difficulty label turns white and the others turn grey and half
			// transparent.
			difText[i].color = i == difLevel ? Color.white : new Color(0.75f, 0.75f, 0.75f, 0.5f);
		}
		// Saved immediately, so the choice persists even if the match never starts.
		ConfigManager.DATA_GAMESAVE["difficulty"] = difLevel;
		ConfigManager.SaveGame();
	}
	
	void OnEnable()
	{
		int i = -1;
		for (int j = 0; j < ConfigManager.DATA_GAMESAVE["bosses"].Count; j ++)
			if (i < 0 && ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(j) == ConfigManager.DATA_GAMESAVE["character"].ToString())
				i = j;
	}
	
	
	public override void Close()
	{
		// Does not close at once: it shows the surrender popup, and OnQuitConfirm does the real
		// close.
		GUIManager.instance.popUpMisc.ShowPopUp("SURRENDER", "If you leave now, you will lose <color=yellow>" + ConfigManager.versusRepCost + " RP</color>. Do you still want to quit?", OnQuitConfirm, false, 1.0f);
		// Stores the forced-close state so OnQuitConfirm can skip reopening play mode after a
		// forced close.
		if (isForcingClose)
			tmpForceClose = true;
	}
	
	void OnQuitConfirm(bool answer)
	{
		if (answer)
		{
			base.Close();
			twnAlpha_form.PlayReverse();
			twnPos_btnPlayer.PlayReverse();
			twnPos_btnEnemy.PlayReverse();
			twnH_form.PlayReverse();
			// The reputation cost quoted in the popup is deducted only when the player confirms.
			ConfigManager.AddRep(-ConfigManager.versusRepCost, true);
			
			if (!tmpForceClose)
				GUIManager.instance.formPlayMode.Open();
			// Clears the flag so the next close starts out as non-forced.
			tmpForceClose = false;
		}
	}
	
	public override void Open()
	{
		base.Open();
		twnAlpha_form.PlayForward();
		
		imgPlayer.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Square/" + ConfigManager.DATA_GAMESAVE["character"].ToString());
		imgPlayer.SetNativeSize();
		
		imgChar0.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/" + ConfigManager.DATA_GAMESAVE["character"].ToString());
		imgChar0.SetNativeSize();
		
		GUIManager.instance.ShowChars(false);
		
		twnPos_btnPlayer.PlayForward();
		twnPos_btnEnemy.PlayForward();
		// Every open starts a fresh roll, so a new opponent is drawn each time.
		StartRollingHero();
		twnH_form.PlayForward();
		
		GUIManager.instance.imgBtnStartText.sprite = GUIManager.instance.spriteBtnFight;
	}
	
	public void OnFinishClose()
	{
		if (twnAlpha_form.GetComponent<CanvasGroup>().alpha <= 0.0f)
		{
			this.gameObject.SetActive(false);
		}
	}
	
	public void OnClickPlayer()
	{
	}
	
	public void OnClickEnemy()
	{
		
	}
}
