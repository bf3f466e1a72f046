/*
 * Mirrors an AIController's timers and its character's mana onto debug sliders each frame, and
 * flashes the latest action name or an evade direction on request. Update first hooks the AI's
 * action callback if none is set, keeps the world sticker on the AI's character, and sets each
 * slider's max to the timer's reset value so the bar shows how far the timer has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class AIDebugger : MonoBehaviour {

	public TweenAlpha twnAlpha_evadeUp;
	public TweenAlpha twnAlpha_evadeDown;
	public AIController targetAI;
	public StickGUItoWorld sticker;
	public Slider sChangeHeight;
	public Slider sMeleePursuitTime;
	public Slider sSkillPursuitTime;
	public Slider sFocusTime;
	public RectTransform focusManaPointerStart;
	public RectTransform focusManaPointerStop;
	public TweenColor twnColor_Action;
	public Text txtAction;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (targetAI == null){
			return;
		}

		// The callback is claimed only when empty, so a handler already assigned elsewhere is
		// kept.
		if (targetAI.onAction == null){
			targetAI.onAction = onAction_targetAI;
		}

		if (sticker.targetWorldObject != targetAI.targetBC.transform){
			sticker.targetWorldObject = targetAI.targetBC.transform;
		}

		sChangeHeight.maxValue = targetAI.currentChangeHeightTimeR;
		sChangeHeight.value = targetAI.currentChangeHeightTime;

		sMeleePursuitTime.maxValue = targetAI.currentMeleePursuitTimeR;
		sMeleePursuitTime.value = targetAI.currentMeleePursuitTime;

		sSkillPursuitTime.maxValue = targetAI.currentSkillPursuitTimeR;
		sSkillPursuitTime.value = targetAI.currentSkillPursuitTime;

		// Mana thresholds are placed as fractions of the bar's width: a value of 0.3 on a
		// 200-unit-wide bar puts the marker at x = 60.
		focusManaPointerStart.anchoredPosition = new Vector2(targetAI.currentManaToStartFocus * sFocusTime.GetComponent<RectTransform>().sizeDelta.x,focusManaPointerStart.localPosition.y);
		focusManaPointerStop.anchoredPosition = new Vector2(targetAI.manaToStopFocus * sFocusTime.GetComponent<RectTransform>().sizeDelta.x,focusManaPointerStop.localPosition.y);
		sFocusTime.maxValue = targetAI.targetBC.maxMana;
		sFocusTime.value = targetAI.targetBC.mana;
	}

	void onAction_targetAI(string actionId){
		txtAction.text = actionId;
		twnColor_Action.ResetToBeginning();
		twnColor_Action.PlayForward();
	}

	public void Evade(bool isUp){
		if (isUp){
			twnAlpha_evadeUp.ResetToBeginning();
			twnAlpha_evadeUp.PlayForward();		
		}else{
			twnAlpha_evadeDown.ResetToBeginning();
			twnAlpha_evadeDown.PlayForward();			
		}
	}
}
