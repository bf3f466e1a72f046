/*
 * Draws a target lock: a two-line laser pointer between two points, and a power indicator that
 * shows either three levels of child tweens or a fill bar. SetLevel shows the indicator at full
 * alpha and picks which level tweens play; Hide fades it out through the canvas group tween and
 * removes the pointer.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetLock : MonoBehaviour {
	public LineRenderer lrPointerT;
	public LineRenderer lrPointerB;

	public Image imgPowerShadow;
	public Image imgLaserPointerST;
	public Image imgLaserPointerSB;
	public Image imgLaserPointer;
	public Image imgL1f;
	public Spin spnLevels;
	public CanvasGroup cgrp;
	TweenAlpha twnCgrp;
	public Image imgL1;
	public Image imgL2;
	public Image imgL3;

	UITweener[] twnL1;
	UITweener[] twnL2;
	UITweener[] twnL3;
	float currentLevel;

	/// <summary>
	/// Each line renderer is one edge of the pointer, built from the perpendicular points at both
	/// ends: the top edge runs from vA[0] to vB[1] and the bottom from vA[1] to vB[0]. A beam uses
	/// width at both ends, while a plain pointer uses 0.1 at the from end.
	/// </summary>
	public void LaserPoint(Vector3 from, Vector3 to, float width, bool isBeam){
		lrPointerT.gameObject.SetActive(true);
		lrPointerB.gameObject.SetActive(true);

		if(isBeam){
			var vA = Utils.CalcPerpendicularPoints2D (from, to, width);
			var vB = Utils.CalcPerpendicularPoints2D (to, from, width);

			lrPointerT.SetPosition(0, vA[0]);
			lrPointerT.SetPosition(1, vB[1]);
			lrPointerB.SetPosition(0, vA[1]);
			lrPointerB.SetPosition(1, vB[0]);

		}else{
			var vA = Utils.CalcPerpendicularPoints2D (from, to, 0.1f);
			var vB = Utils.CalcPerpendicularPoints2D (to, from, width);

			lrPointerT.SetPosition(0, vA[0]);
			lrPointerT.SetPosition(1, vB[1]);
			lrPointerB.SetPosition(0, vA[1]);
			lrPointerB.SetPosition(1, vB[0]);
		}
	}

	public void HideLaserPoint(){
		lrPointerT.gameObject.SetActive(false);
		lrPointerB.gameObject.SetActive(false);
	}

	// Use this for initialization
	void Awake () {
		twnL1 = imgL1.GetComponentsInChildren<UITweener>();
		twnL2 = imgL2.GetComponentsInChildren<UITweener>();
		twnL3 = imgL3.GetComponentsInChildren<UITweener>();

		twnCgrp = cgrp.GetComponent<TweenAlpha>();
	}

	void Start(){
	}
	
	// Update is called once per frame
	void Update () {
		// Mirrors the level indicator horizontally when this object's x is below half the screen
		// width, and writes the scale only when it has to change.
		if(transform.position.x >= Screen.width/2){
			if(spnLevels.transform.localScale.x < 0){
				spnLevels.transform.localScale = new Vector3(1, 1, 1);
			}
		}else{
			if(spnLevels.transform.localScale.x > 0){
				spnLevels.transform.localScale = new Vector3(-1, 1, 1);
			}
		}
	}

	/// <summary>
	/// Disabling the fade tween and resetting alpha cancels a pending Hide. With useProg the fill
	/// shows level / 2, so 1 is half and 2 is full. Otherwise each level plays its own tweens and
	/// stops those of higher levels, leaving lower ones as they are; values other than 0 to 3
	/// change no tweens.
	/// </summary>
	public void SetLevel(float level, bool useProg=false){
		twnCgrp.enabled = false;
		cgrp.alpha = 1;

		if(useProg){
			Utils.StopTweens(twnL1, true);
			Utils.StopTweens(twnL2, true);
			Utils.StopTweens(twnL3, true);

			imgL1f.SetAlpha(1f);
			imgL1f.fillAmount = level / 2f;

			imgL1f.gameObject.SetActive(true);
			imgPowerShadow.gameObject.SetActive(false);
		}else{
			imgL1f.gameObject.SetActive(false);
			imgPowerShadow.gameObject.SetActive(true);

			if(level == 0){
				Utils.StopTweens(twnL1, true);
				Utils.StopTweens(twnL2, true);
				Utils.StopTweens(twnL3, true);
			}else if(level == 1){
				Utils.PlayTweens(twnL1, isForward:true, recursive:true, setActive:true);
				Utils.StopTweens(twnL2, true);
				Utils.StopTweens(twnL3, true);
			}else if(level == 2){
				Utils.PlayTweens(twnL2, isForward:true, recursive:true, setActive:true);
				Utils.StopTweens(twnL3, true);
			}else if(level == 3){
				Utils.PlayTweens(twnL3, isForward:true, recursive:true, setActive:true);
			}
		}

		currentLevel = level;
	}

	public void Hide(){
		twnCgrp.PlayFromStart();
		currentLevel = 0;
		HideLaserPoint();
	}
}
