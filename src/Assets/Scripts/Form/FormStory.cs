/*
 * Runs the story-mode form across three tabs: picking the player's hero, a hero intro page, and
 * picking an enemy stage. OnSelectPlayerHero goes through selectedPlayerHeroIndex, which updates
 * the title, glow and lens tinted in that hero's color. ShowHeroIntro then fills the intro tab
 * from the character config. Entering the enemy tab refreshes lock and difficulty icons from the
 * save data, resets the scroller to page 0 and, after a short delay, scrolls to the saved stage.
 * Scroller changes and button clicks both route through selectedEnemy, which toggles the highlight
 * and the start button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;

public class FormStory : FormBase
{
	public TweenScale twnScale_lens;
	public Text txtTitle;
	public UITweener[] twns_heroIntro;
	public Image imgHeroIntro;
	public Text txtHeroIntroDesc;
	public Text txtHeroIntroStats;
	
	//Tab: Select Player
	public TweenPosition twnPos_storySep;
	public Image imgPlayer;
	public TweenAlpha twnAlpha_playerHeroGlow;
	public StoryHeroButton[] storyHeroButtons;
	/// <summary>
	/// -1 means no hero is chosen; both branches of the setter skip any index below zero.
	/// </summary>
	int _selectedPlayerHeroIndex = -1;
	public int selectedPlayerHeroIndex
	{
		get
		{
			return _selectedPlayerHeroIndex;
		}
		set
		{
			// Clears the previous hero's button, title and lens before applying the new one, so at
			// most one button shows as selected; assigning -1 leaves the form in this cleared
			// state.
			if (_selectedPlayerHeroIndex >= 0)
			{
				storyHeroButtons[_selectedPlayerHeroIndex].isSelected = false;
				txtTitle.text = "SELECT YOUR HERO";
				twnScale_lens.gameObject.SetActive(false);
			}

			_selectedPlayerHeroIndex = value;
			if (_selectedPlayerHeroIndex >= 0)
			{
				storyHeroButtons[_selectedPlayerHeroIndex].isSelected = true;
				twnAlpha_playerHeroGlow.transform.position = storyHeroButtons[_selectedPlayerHeroIndex].transform.position;
				twnAlpha_playerHeroGlow.PlayFromStart();
				// The same index addresses storyHeroButtons, CONFIG_CHARACTERS and heroColors, so
				// all three must list heroes in the same order.
				txtTitle.text = ConfigManager.CONFIG_CHARACTERS[_selectedPlayerHeroIndex]["name"].ToString();
				txtTitle.GetComponent<TweenScale>().PlayFromStart();
				if (!twnScale_lens.gameObject.activeSelf)
					twnScale_lens.gameObject.SetActive(true);
				// Blends the outline's current color with the hero's color rather than replacing
				// it outright.
				txtTitle.GetComponent<Outline>().effectColor = Utils.TintColor(txtTitle.GetComponent<Outline>().effectColor, ConfigManager.instance.heroColors[_selectedPlayerHeroIndex]);
				twnScale_lens.GetComponent<Image>().color = ConfigManager.instance.heroColors[_selectedPlayerHeroIndex];
				twnScale_lens.PlayFromStart();
				twnScale_lens.GetComponent<TweenAlpha>().PlayFromStart();
			}
		}
	}
	
	//Tab: Select Enemy
	public ScrollSnapRect ssrChars;
	public TweenAlpha twnAlpha_map;
	public AvatarHighlight highlight;
	public TweenAlpha twnAlpha_text;
	public Text txtDesc;
	
	public TweenAlpha twnAlpha_form;
	public StoryBtnEnemy[] buttons;
	public TweenScale[] twnScale_buttons;
	
	/// <summary>
	/// Stays -1 until the enemy tab is first shown, where OnSelectNewTab falls back to index 0.
	/// </summary>
	int _selectedEnemy = -1;
	public int selectedMap;
	
	public int selectedEnemy
	{
		get
		{
			return _selectedEnemy;
		}
		set
		{
			// A negative value is stored but changes nothing on screen.
			_selectedEnemy = value;
			if (_selectedEnemy >= 0)
			{
				// RefreshStage shows the lock image on buttons below the saved stage; those same
				// indices take the else branch and disable start. Example: with stage 2, indices 0
				// and 1 disable start, while 2 and above highlight and enable it.
				if (_selectedEnemy >= ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt())
				{
					if (!highlight.gameObject.activeSelf)
						highlight.gameObject.SetActive(true);
					
					// Moves the single shared highlight under the chosen button and zeroes its
					// local offset so it sits on that button.
					highlight.transform.SetParent(buttons[_selectedEnemy].transform);
					highlight.transform.ZeroToParent();
					highlight.Play();
					
					// twnChangeChar[1] shows the full-size avatar of the enemy, looked up by
					// currentHeroIds at the same index as the button.
					GUIManager.instance.twnChangeChar[1].GetComponent<Image>().sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/" + ConfigManager.currentHeroIds[_selectedEnemy]);
					GUIManager.instance.twnChangeChar[1].GetComponent<Image>().SetNativeSize();
					GUIManager.instance.twnChangeChar[1].PlayFromStart();
					GUIManager.instance.EnableStartButton();
				}
				else
				{
					highlight.gameObject.SetActive(false);
					GUIManager.instance.twnChangeChar[1].PlayReverse();
					GUIManager.instance.DisableStartButton();
				}
			}
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		// Lets snapping the scroller by hand update selectedEnemy, not just button clicks.
		ssrChars.onSelectionChange += onSelectionChange_chars;
		// Collects the intro tweeners once so ShowHeroIntro can replay all of them together.
		twns_heroIntro = formTabs[(int)Tab.HERO_INTRO].transform.Find("Container").GetComponentsInChildren<UITweener>();
	}
	
	void onSelectionChange_chars()
	{
		selectedEnemy = ssrChars.selectedIndex;
	}
	
	//Methods
	public override void OnSelectNewTab()
	{
		base.OnSelectNewTab();
		if (selectedTabIndex == (int)Tab.SELECT_OWN_HERO)
		{
			// The start button shows the "next" sprite on the two hero tabs and the "fight" sprite
			// on the enemy tab.
			GUIManager.instance.imgBtnStartText.sprite = GUIManager.instance.spriteBtnNext;
			
			for (int i = 0; i < storyHeroButtons.Length; i ++)
				storyHeroButtons[i].PlayHeroIntro();

			twnPos_storySep.PlayFromStart();
		}
		else if (selectedTabIndex == (int)Tab.HERO_INTRO)
		{
			GUIManager.instance.imgBtnStartText.sprite = GUIManager.instance.spriteBtnNext;
		}
		else if (selectedTabIndex == (int)Tab.SELECT_ENEMY)
		{
			GUIManager.instance.imgBtnStartText.sprite = GUIManager.instance.spriteBtnFight;
			
			GUIManager.instance.twnChangeChar[0].PlayForward();
			GUIManager.instance.twnVS[0].PlayForward();
			GUIManager.instance.twnVS[1].PlayForward();
			
			// Runs before paging the scroller because RefreshStage can create the enemy buttons
			// when none exist yet.
			RefreshStage();
			// Jumps to page 0 first so the delayed lerp in SetToCurrentLevel starts from the first
			// page.
			if (ssrChars.selectedIndex != 0)
				ssrChars.SetPage(0);

			StartCoroutine(SetToCurrentLevel());
			
			// Selects the first enemy only when nothing is selected, keeping an earlier choice
			// across reopenings.
			if (selectedEnemy < 0)
				selectedEnemy = 0;
		}
	}
	
	public override void Close()
	{
		base.Close();
		twnAlpha_form.PlayReverse();
		
		// A normal close returns to the play-mode form; a forced close does not.
		if (!isForcingClose)
			GUIManager.instance.formPlayMode.Open();
		
		GUIManager.instance.twnVS[0].PlayReverse();
		GUIManager.instance.twnVS[1].PlayReverse();
	}
	
	public override void Open()
	{
		base.Open();
		twnAlpha_form.PlayForward();
		// Only the first open chooses a tab, based on isNewStory; later opens reassign the
		// remembered tab.
		if (selectedTabIndex < 0)
		{
			if (GUIManager.isNewStory)
				selectedTabIndex = (int)Tab.SELECT_OWN_HERO;
			else
				selectedTabIndex = (int)Tab.SELECT_ENEMY;
		}
		else
		{
			selectedTabIndex = selectedTabIndex;
		}
	}
	
	IEnumerator SetToCurrentLevel()
	{
		// Waits 0.3 s after the reset to page 0, then lerps to the page whose index equals the
		// saved story stage.
		yield return new WaitForSeconds(0.3f);
		ssrChars.LerpToPage(ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt(), 3.0f);
	}
	
	public void OnFinishClose()
	{
		// Deactivates only once the canvas group's alpha has reached zero, so a call while the
		// form is still visible leaves it active.
		if (twnAlpha_form.GetComponent<CanvasGroup>().alpha <= 0.0f)
		{
			this.gameObject.SetActive(false);
		}
	}
	
	public void OnClickButton(int index)
	{
		Debug.Log("clicked button " + index);
		highlight.PlaySelectEffect();
		selectedEnemy = index;
		ssrChars.LerpToPage(index, 3.0f);
	}
	
	public void OnSelectPlayerHero(int index)
	{
		selectedPlayerHeroIndex = index;
	}
	
	public void OnClickNewGame()
	{
		GUIManager.ShowPopUp("RESET DATA", "Your current progress will be <color=yellow>deleted</color>, but any previous purchases from the store will <color=yellow>remain</color>. Do you still want to proceed?", OnNewGameAnswer);
	}
	
	public void OnNewGameAnswer(bool answer)
	{
		if (answer)
		{
			// Gold and reputation are read before the save is replaced, because the reload
			// discards them.
			float oriGold = ConfigManager.DATA_GAMESAVE["gold"].ToFloat();
			float oriRep = ConfigManager.DATA_GAMESAVE["rep"].ToFloat();
			// Replaces the whole save with the data loaded from the "GameSave" config, wiping
			// story progress.
			ConfigManager.DATA_GAMESAVE = ConfigManager.LoadConfig("GameSave");
			// Keeps the larger of the default and the previous value. Example: default gold 0 and
			// saved gold 500 give 500 after the reset.
			if (ConfigManager.DATA_GAMESAVE["gold"].ToFloat() < oriGold)
				ConfigManager.DATA_GAMESAVE["gold"] = oriGold;
			if (ConfigManager.DATA_GAMESAVE["rep"].ToFloat() < oriRep)
				ConfigManager.DATA_GAMESAVE["rep"] = oriRep;
			ConfigManager.SaveGame();
			
			GUIManager.instance.ReloadScene();
		}
	}
	
	public void RefreshStage()
	{
		// Asks GUIManager to create the enemy buttons when none are assigned yet.
		if (buttons == null || buttons.Length == 0)
			GUIManager.instance.InitStoryEnemyBtns();
		
		for (int i = 0; i < buttons.Length; i ++)
		{
			buttons[i].imgLock.enabled = i < ConfigManager.DATA_GAMESAVE["story"]["stage"].ToInt();
			string id = ConfigManager.currentHeroIds[i];
			// Reads the boss's "defeated" value: a negative value hides the icon, otherwise it
			// picks a sprite by number, so 2 loads "DifIcon2".
			int dif = ConfigManager.DATA_GAMESAVE["bosses"][id]["defeated"].ToInt();
			buttons[i].imgDif.gameObject.SetActive(dif >= 0);
			buttons[i].imgDif.sprite = Resources.Load<Sprite>("Prefabs/GUI/Shared/DifIcon" + dif);
		}
		// Shows the square avatar of the saved character in the player slot.
		imgPlayer.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Square/" + ConfigManager.DATA_GAMESAVE["character"].ToString());
		imgPlayer.SetNativeSize();
	}
	
	public void ShowHeroIntro()
	{
		selectedTabIndex = (int)Tab.HERO_INTRO;
		// Needs a hero to be selected first; the index maps into baseHeroIds to get the id used
		// for the sprite and the config text.
		string id = ConfigManager.baseHeroIds[selectedPlayerHeroIndex];
		imgHeroIntro.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/2/" + id);
		imgHeroIntro.SetNativeSize();
		txtHeroIntroDesc.text = ConfigManager.CONFIG_CHARACTERS[id]["introDesc"].ToString();
		txtHeroIntroStats.text = ConfigManager.CONFIG_CHARACTERS[id]["introStats"].ToString();
		Utils.PlayTweens(twns_heroIntro);
	}
	
	public override bool ProcessKey(KeyCode key)
	{
		// Escape on the intro tab goes back to hero selection; every other key is passed on to the
		// base form.
		if (key == KeyCode.Escape && selectedTabIndex == (int)Tab.HERO_INTRO)
		{
			selectedTabIndex = (int)Tab.SELECT_OWN_HERO;
			return true;
		}
		return base.ProcessKey(key);
	}
}
