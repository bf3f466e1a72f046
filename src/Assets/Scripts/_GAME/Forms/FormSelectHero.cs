/*
 * Handles hero selection across two tabs: tab 0 lists the heroes and tab 1 shows the chosen hero's
 * intro. Selecting a hero through selectedPlayerHeroIndex highlights its button, sets the title
 * and lens colour from the config, and enables the start button. OnSelectNewTab swaps the
 * start-button sprite and back-button visibility for each tab. Escape returns from the intro to
 * the list, or asks to exit from the list.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class FormSelectHero : FormBase {

	public TweenScale twnScale_lens;
	public Text txtTitle;
	
	public UITweener[] twns_heroIntro;
	public Image imgHeroIntro;
	public Text txtHeroIntroDesc;
	public Text txtHeroIntroStats;

	public TweenPosition twnPos_storySep;
	public TweenAlpha twnAlpha_playerHeroGlow;

	public StoryHeroButton[] storyHeroButtons;

	/// <summary>
	/// -1 means no hero is chosen. Any other value indexes storyHeroButtons, CONFIG_CHARACTERS and
	/// heroColors.
	/// </summary>
	private int _selectedPlayerHeroIndex = -1;

	public TweenAlpha twnAlpha_form;

	protected override void Awake()
	{
		base.Awake();

		// Caches every tweener under tab 1's "Container" child, so formTabs needs at least two
		// entries by Awake.
		twns_heroIntro = formTabs[1].transform.Find("Container").GetComponentsInChildren<UITweener>();
	}

	public int selectedPlayerHeroIndex {
		get {
			return _selectedPlayerHeroIndex;
		}
		set {
			// Deselecting resets the title and hides the lens, so assigning -1 leaves the form
			// with no hero chosen.
			if (_selectedPlayerHeroIndex >= 0) {
				storyHeroButtons[_selectedPlayerHeroIndex].isSelected = false;
				txtTitle.text = "SELECT YOUR HERO";
				twnScale_lens.gameObject.SetActive(false);
			}

			_selectedPlayerHeroIndex = value;

			if (_selectedPlayerHeroIndex >= 0) {
				storyHeroButtons[_selectedPlayerHeroIndex].isSelected = true;
				twnAlpha_playerHeroGlow.transform.position = storyHeroButtons[_selectedPlayerHeroIndex].transform.position;
				twnAlpha_playerHeroGlow.PlayFromStart();
				// The config is looked up by position here, but by hero id in ShowHeroIntro.
				txtTitle.text = ConfigManager.CONFIG_CHARACTERS[_selectedPlayerHeroIndex]["name"].ToString();

				txtTitle.GetComponent<TweenScale>().PlayFromStart();
				if (twnScale_lens.gameObject.activeSelf == false) {
					twnScale_lens.gameObject.SetActive(true);
				}

				txtTitle.GetComponent<Outline>().effectColor = Utils.TintColor(txtTitle.GetComponent<Outline>().effectColor, ConfigManager.instance.heroColors[_selectedPlayerHeroIndex]);
				twnScale_lens.GetComponent<Image>().color = ConfigManager.instance.heroColors[_selectedPlayerHeroIndex];
				twnScale_lens.PlayFromStart();
				twnScale_lens.GetComponent<TweenAlpha>().PlayFromStart();
				
				GUIManager.instance.EnableStartButton();
			}
		}
	}

	public override void OnSelectNewTab ()
	{
		base.OnSelectNewTab ();

		if (selectedTabIndex == 0) {
			// Tab 0 replays every hero button's intro and the separator tween, and hides the back
			// button.
			GUIManager.instance.imgBtnStartText.sprite = GUIManager.instance.spriteBtnNext;

			for (int i = 0; i < storyHeroButtons.Length; i++) {
				storyHeroButtons[i].PlayHeroIntro();
			}

			twnPos_storySep.PlayFromStart();

			GUIManager.instance.ShowButtonBack(false);
		}
		else if (selectedTabIndex == 1) {
			GUIManager.instance.imgBtnStartText.sprite = GUIManager.instance.spriteBtnSelect;
			
			GUIManager.instance.ShowButtonBack(true);
		}
	}

	public override void Close()
	{	
		base.Close();
	
		GUIManager.instance.topButtonsGrp.SetActive(true);
       
		twnAlpha_form.PlayReverse();

		GUIManager.instance.twnVS[0].PlayReverse();
		GUIManager.instance.twnVS[1].PlayReverse();

		GUIManager.instance.ShowChars(true);
	}
	
	public override void Open()
    {
        base.Open();

		GUIManager.instance.topButtonsGrp.SetActive(false);
		
		twnAlpha_form.PlayForward();
		
		GUIManager.instance.DisableStartButton();

		// The first open selects tab 0. Later opens reassign the current tab, which closes and
		// reopens it and reruns OnSelectNewTab, replaying the tab's setup.
		if (selectedTabIndex < 0) {
			selectedTabIndex = 0;
		} else {
			selectedTabIndex = selectedTabIndex;
		}

		GUIManager.instance.ShowChars(false);
    }

	public void OnFinishClose() {
		if (twnAlpha_form.GetComponent<CanvasGroup>().alpha <= 0f) {
			gameObject.SetActive(false);
		}
	}

	public void OnSelectPlayerHero(int index) {
		selectedPlayerHeroIndex = index;
	}

	/// <summary>
	/// On a yes answer, the save data is replaced with what LoadConfig returns for "GameSave",
	/// written, and the scene is reloaded.
	/// </summary>
	public void OnNewGameAnswer(bool answer) {
		if (answer) {
			ConfigManager.DATA_GAMESAVE = ConfigManager.LoadConfig("GameSave");
			ConfigManager.SaveGame();
			GUIManager.instance.ReloadScene();
		}
	}

	public void ShowHeroIntro() {
		selectedTabIndex = 1;

		// Needs a hero to be selected, because -1 would index baseHeroIds out of range.
		string heroId = ConfigManager.baseHeroIds[selectedPlayerHeroIndex];
		imgHeroIntro.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/Full/2/" + heroId);
		imgHeroIntro.SetNativeSize();

		txtHeroIntroDesc.text = ConfigManager.CONFIG_CHARACTERS[heroId]["introDesc"].ToString();
		txtHeroIntroStats.text = ConfigManager.CONFIG_CHARACTERS[heroId]["introStats"].ToString();

		Utils.PlayTweens(twns_heroIntro, true, true, false);
	}

	public override bool ProcessKey (KeyCode key)
	{
		// Unlike FormBase, this does not check enabled. From tab 0, the exit prompt runs and the
		// key still falls through to the base handler.
		if (key == KeyCode.Escape) {
			if (selectedTabIndex == 1) {
				selectedTabIndex = 0;
				return true;
			} else if (selectedTabIndex == 0) {
				GUIManager.instance.ConfirmExit();
			}
		}

		return base.ProcessKey (key);
	}
}
