/*
 * Runs the in-game pause menu, the gate that closes over the stage, and the hand-off back to scene
 * 1 through a logo loader. Closing the gate with ToggleGate(false) comes before
 * OnCloseGateComplete, which starts LoadGame; that sets async, and Update then drains logoLoader
 * in step with load progress. When the fill reaches zero the emblem fades, and
 * OnHideEmblemComplete finally lets the loaded scene activate. Show and hide of the pause menu
 * share isMenuShown and isGateClosed, so a hide reopens the gate only if a show or quit closed it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;


public class IngameGUIManager : MonoBehaviour {
	public Text txtBtnAnalog;	
	public GameObject btnSkipTut;

	public PopUpMisc popUpMisc;

	public TweenAlpha twnAlpha_pauseMenu;
	public CanvasGroup cg_pauseMenu;
	public UITweener[] twnUIShowStage;	

	public GameObject blocker;	
	public TweenAlpha twnAlpha_emblem;	
	public Image logoLoader;

	/// <summary>
	/// Set in Awake to the last instance that woke, with no duplicate check.
	/// </summary>
	public static IngameGUIManager instance = null;

	public ParticleSystem[] particles_closeGateSmoke;	
	public bool isGateClosed = false;
	public TweenPosition twnPos_TopBar, twnPos_BottomBar;
	TweenPosition twnPos_OpenGate;
	public TweenPosition twnPos_CloseGate;	
	public FormSettings formSettings;


	/// <summary>
	/// Fill drained per second of RealTime, so a full loader empties in no less than 0.5 seconds.
	/// </summary>
	private float maxLoadSpeed = 2.0f;

	bool isEmblemPlaying;
	public bool isMenuShown=true;
	
	/// <summary>
	/// Stays null until LoadGame runs, which keeps the loader logic in Update idle during play.
	/// </summary>
	private AsyncOperation async;

	
	public TweenAlpha twnAlpha_btnStart;
	public TweenColor twnColor_btnStartText;	
	public Image imgBtnStartText;
	public Button btnStart;
	public TweenAlpha twnAlpha_btnStartAdd;
	public TweenAlpha twnAlpha_btnStartRing;
	public TweenScale twnScale_btnStartRing;
	

	#region UNITY

	void Awake(){
		instance = this;


		// The open tween is added to the same object as the close tween, so both drive one
		// transform; ToggleGate disables whichever one is not playing so they never fight.
		twnPos_OpenGate = twnPos_CloseGate.gameObject.AddComponent<TweenPosition>();
		twnPos_OpenGate.from = new Vector3(0,794,0);
		twnPos_OpenGate.to = new Vector3(0,2500,0);
		twnPos_OpenGate.duration = 0.4f;
		twnPos_OpenGate.animationCurve = AnimationCurve.EaseInOut(0,0,1,1);
		twnPos_OpenGate.enabled = false;

		for(int i = 0; i<twnUIShowStage.Length; i ++){
			twnUIShowStage[i].delay = 0.1f;
		}
	}

	void Start () {

		DisableStartButton();
	}
	
	// Update is called once per frame
	void Update () {


	    //menu loading
	    if (async != null && !isEmblemPlaying)
	    {
	      	// Unity holds progress at 0.9 while allowSceneActivation is false, so anything from
	      	// 0.89 upward counts as fully loaded.
	      	float targetFillAmount = async.progress;
	     	if(async.progress>=0.89f){targetFillAmount = 1;}
	      

	      	// Drains only while the emptied part (1 - fill) is no more than progress. With
	      	// progress 0.5, a fill of 0.7 keeps draining, since 0.5 >= 0.3, but a fill of 0.4
	      	// waits, since 0.5 < 0.6.
	      	if(targetFillAmount >= 1f-logoLoader.fillAmount){
	        	logoLoader.fillAmount -= RealTime.deltaTime * maxLoadSpeed;
			}
	
			// isEmblemPlaying stops the Update block afterwards, so the emblem fade is started
			// only once.
			if(logoLoader.fillAmount <= 0f){
				twnAlpha_emblem.PlayForward();
				isEmblemPlaying = true;
			}
	    }
	}

	#endregion	
	
	public void ToggleGate(bool isOpened){

		// An open settings form is closed first, so it is not left over the gate.
		if(formSettings.isOpened)formSettings.Close();

		if(isOpened){
			twnPos_CloseGate.enabled = false;
			// Starting from the current position lets a gate reversed mid-move continue from where
			// it is instead of jumping.
			twnPos_OpenGate.from = twnPos_OpenGate.transform.localPosition;
			twnPos_OpenGate.ResetToBeginning();
			twnPos_OpenGate.PlayForward( );
			isGateClosed = false;
		}
		else{
			twnPos_OpenGate.enabled = false;
			twnPos_CloseGate.from = twnPos_CloseGate.transform.localPosition;
			twnPos_CloseGate.ResetToBeginning();
			twnPos_CloseGate.PlayForward( );
			
			isGateClosed = true;

			// Closing the gate also fades the pause menu out and stops it taking clicks or
			// raycasts.
			twnAlpha_pauseMenu.PlayReverse();
			cg_pauseMenu.interactable = false;
			cg_pauseMenu.blocksRaycasts = false;
		}
	}

	/// <summary>
	/// PlayReverse brings the bars back in; ActuallyHideMenu plays them forward to hide them.
	/// </summary>
	public void ShowPauseMenu(bool closeGate = false){
		GameManager.instance.guiContainer.gameObject.SetActive(true);
		isMenuShown = true;
		twnPos_TopBar.PlayReverse( );
		twnPos_BottomBar.PlayReverse( );
		


		if(closeGate)ToggleGate(false);

		// The skip button shows only while a tutorial id is set.
		btnSkipTut.SetActive(GameManager.tutId != null);
	}

	public void HidePauseMenu(){

		EnableStartButton();
		isMenuShown = false;
		
		if(formSettings.isOpened){
			formSettings.Close();
			
			// Waits for the settings form's closing tween before moving the bars.
			StartCoroutine( HideMenu( formSettings.twnWidthU_inner.duration ) );
		}
		else {
			ActuallyHideMenu();
		}
		
		PlayAnimShowStage();		

	}

	IEnumerator HideMenu (float delay) {
		yield return new WaitForSeconds(delay);

		ActuallyHideMenu();

	}

	void ActuallyHideMenu(){

		twnPos_TopBar.PlayForward();
		twnPos_BottomBar.PlayForward();
		
		// The gate is reopened only if a show with closeGate or a quit closed it.
		if(isGateClosed)ToggleGate(true);
	}
	
	public void OnClickQuit(){//quit and immediately play next battle
		popUpMisc.ShowPopUp("SURRENDER", 
			"If you leave now, you" + (GameManager.instance.betRep > 0 ? " will lose <color=yellow>"+GameManager.instance.betRep+" RP</color> and" : string.Empty) + " won't get any reward. Do you still want to quit?", 
			OnQuitConfirm, false, 1.0f);
	}

	/// <summary>
	/// A false answer does nothing.
	/// </summary>
	void OnQuitConfirm(bool answer){
		if(answer){
			if(GameManager.isStory){
				ConfigManager.DATA_GAMESAVE["winStreak7"] = 0;//make next story battle playing normally
			}
			Quit();
		}
	}
	
	public void Quit(){
		ToggleGate(false);
		blocker.SetActive(true);
		DisableStartButton();

		// Zeroing the streak and saving at once records the match as lost even before the next
		// scene loads.
		ConfigManager.DATA_GAMESAVE["winStreakVS"] = 0;//immediately count as being lose

		ConfigManager.SaveGame();
	}
	
	public void Exit(){
		Application.Quit();
	}
	
	public void OnClickExit(){ 
		popUpMisc.ShowPopUp("SURRENDER", 
			"If you leave now, you" + (GameManager.instance.betRep > 0 ? " will lose <color=yellow>"+GameManager.instance.betRep+" RP</color> and" : string.Empty) + " won't get any reward. Do you still want to quit?", 
			OnExitConfirm, false, 1.0f);
	}

	void OnExitConfirm(bool answer){
		if(answer){
			Exit();
		}
	}
	
	public void OnSwitchCtrl(){
		GameManager.instance.charCtrl.isAnalog = !GameManager.instance.charCtrl.isAnalog;
	}
	
	public void OnCloseGateComplete(){
		StartCoroutine( LoadGame() );

		GameManager.instance.char0.gameObject.SetActive(false);
		GameManager.instance.char1.gameObject.SetActive(false);
		// Restores normal time before loading, as the pause may have changed the time scale.
		Time.timeScale = 1f;

		foreach (ParticleSystem ps in particles_closeGateSmoke){
			ps.Play(true);
		}

	}

	/// <summary>
	/// Checking the flag keeps a menu shown again during the hide animation from being deactivated.
	/// </summary>
	public void OnHideMenuComplete(){
		if(!isMenuShown){
			GameManager.instance.guiContainer.gameObject.SetActive(false);
		}
	}
	
	IEnumerator LoadGame () {

        GUIManager.isReturningFromIngame = true;
		async = SceneManager.LoadSceneAsync(1);
		// Holds the loaded scene back until OnHideEmblemComplete lets it activate.
		async.allowSceneActivation = false;
		yield return async;
	}

	public void OnHideEmblemComplete(){
		if(async!=null){
			async.allowSceneActivation = true;
		}
	}	
	
	/// <summary>
	/// Passing true restarts each tween from its start; false plays them back from wherever they
	/// are.
	/// </summary>
	public void PlayAnimShowStage(bool isShown = true){
		for(int i = 0; i<twnUIShowStage.Length; i ++){
			if(isShown){
				twnUIShowStage[i].ResetToBeginning();
				twnUIShowStage[i].PlayForward();
			}
			else{
				twnUIShowStage[i].PlayReverse();
			}
		}

	}
	
	public void EnableStartButton(){
		twnAlpha_btnStart.PlayForward();		
		twnColor_btnStartText.PlayForward();

		btnStart.interactable = true;

	}
	public void DisableStartButton(){
		twnAlpha_btnStart.PlayReverse();
		twnColor_btnStartText.PlayReverse();
		btnStart.interactable = false;
	}

	public void PlayBtnStartRing(){
		twnAlpha_btnStartRing.PlayFromStart();
		twnAlpha_btnStartAdd.PlayFromStart();
	}
	public void OnClickButtonStart(){
		PlayBtnStartRing();
		GameManager.instance.ShowPauseMenu();


	}

	public void OnClickSkipTut(){
		popUpMisc.ShowPopUp("SKIP TUTORIAL", 
			"It's <color=yellow>highly recommended</color> that you go through the whole tutorial if you have not already. Do you still want to skip?", 
			OnAnswerSkipTut, false, 1.0f);
	}

	void OnAnswerSkipTut (bool answer) {

		if(answer){
			GoogleAnalyticManager.Instance.ReportEvent(EventCategory.TutorialSkipped, "currentTut: "+TutorialManager.instance.currentTutId );
			ConfigManager.DATA_GAMESAVE["skippedTutorial"]=true;
			TutorialManager.FinishTutorial(TutorialManager.instance.currentTutId);
			GameManager.instance.dialogBox.HideDialog();
			btnSkipTut.SetActive(false);
		}
	}
}
